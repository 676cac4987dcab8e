using System;
using System.Collections.Generic;
using Melvitia.Configuration.Builder.MSUnit;
using Melvitia.ServiceUtils.EventHandlers;

namespace Melvitia.Configuration.Example
{
    /// <summary>
    /// Example of the configuration builders: for each device kind it makes a configuration, encodes it into the device image,
    /// decodes the image back and prints the round trip, then shows the builder's error for a damaged image.
    /// Run: dotnet run --project examples/Configuration
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Check counts failures across every example; Main turns the count into the exit code.
        /// </summary>
        private static int failures;

        private static int Main()
        {
            ULoggerExample.Run();
            MultiloggerExample.Run();
            RSLoggerExample.Run();
            CommeterExample.Run();
            SgxSensorExample.Run();
            LoraSensorExample.Run();
            MSUnit();
            DigiSondExample.Run();
            Console.WriteLine();
            Console.WriteLine(failures == 0 ? "All round trips passed." : failures + " check(s) failed.");
            // Exit code 1 on any failed check lets a script running the example tell that
            // something failed.
            return failures == 0 ? 0 : 1;
        }

        // 7. MS unit: Decode
        private static void MSUnit()
        {
            Console.WriteLine("== MS unit");
            ConfigurationBuilderMSUnitError err;
            Types.Configuration conf = new Types.Configuration();
            bool ok = new ConfigurationBuilderMSUnit().Decode(new byte[256], 0, conf, out err);
            Check("Decode -> " + ok + ", errors: " + (err.IsError ? err.ToString() : "none") + " (the builder holds no MS unit fields)", ok && !err.IsError);
        }

        public static void Check(string what, bool ok)
        {
            Console.WriteLine("  " + (ok ? "ok   " : "FAIL ") + what);
            if (!ok)
                failures++;
        }

        public static void Diff(string what, object a, object b)
        {
            List<string> d = DeepDiff.Compare(a, b);
            Check(what + (d.Count == 0 ? "" : ": " + d.Count + " differences"), d.Count == 0);
            foreach (string s in d)
                Console.WriteLine("        " + s);
        }

        public static void Log(object sender, LogMessageEventArgs e)
        {
            Console.WriteLine("  builder log: " + e.Message);
        }

        public static string Hex(byte[] data, int index, int length)
        {
            // BitConverter.ToString joins bytes with '-', e.g. 12-34-56; the replace gives 12 34
            // 56.
            return BitConverter.ToString(data, index, length).Replace("-", " ");
        }

        /// <summary>Serial number as 4 BCD bytes, highest digits first (12345678 -> 12 34 56 78).</summary>
        public static byte[] SerialBcd(int serial)
        {
            byte[] bcd = new byte[4];
            // Each pass takes the two lowest decimal digits: 12345678 gives 0x78 at index 3, then
            // 0x56, 0x34 and 0x12. Digits past the eighth are dropped.
            for (int i = 3; i >= 0; i--, serial /= 100)
                bcd[i] = (byte)((serial % 100 / 10) << 4 | serial % 10);
            return bcd;
        }
    }
}
