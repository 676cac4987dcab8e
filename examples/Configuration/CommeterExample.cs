/*
 * Runs the Commeter configuration round trip through ConfigurationBuilderCommeter. A model with
 * two channels is encoded into a 256-byte block that already holds the factory bytes, then decoded
 * again and compared member by member. Re-encoding the decoded model must give the identical
 * block. The same block is then decoded from MSX entries, and decoding RS-logger entries must fail
 * with an error. The image array and the times object are shared by these steps.
 */
using System;
using System.Linq;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Builder.Commeter;
using Melvitia.Configuration.Types.Commeter;
using Melvitia.MSXUtils.Commeter;
using Melvitia.MSXUtils.RSLogger;
using Melvitia.Types;

namespace Melvitia.Configuration.Example
{
    internal static class CommeterExample
    {
        // 4. Commeter: Encode/Decode through the Commeter D library, Decode from MSX entries
        public static void Run()
        {
            Console.WriteLine("== Commeter (256-byte configuration block through CommeterDLibrary)");

            // The factory part of a block as CommeterReadConfOpThread reads it from the device: serial number, record type, firmware
            // (and no production date); the model says the same.
            byte[] image = new byte[256];
            // conf.SerialNumber gets the same SerialBcd value below, so the serial number matches
            // in block and model.
            Program.SerialBcd(20251234).CopyTo(image, 0xF0);
            image[0xF4] = 0x1F;
            image[0xF5] = 3;

            ConfigurationCommeter conf = new ConfigurationCommeter
            {
                Firmware = new FirmwareMelvitiaType(3, 0, 0, 0),
                ProductionDate = DateTime.FromOADate(0),
                Kind = 1792 + 2,
                DevKind = 2,
                DeviceDescription = "Lab 12",
                Recording = true,
                RecordMode = RecordTypeCommeterEnum.Continual,
                RecordInterval = 300,
                RecordWriteMethod = RecordWriteMethodEnum.Cyclic,
                PressureOffset = -1.5,
                TemperatureInputsType = CommeterTemperatureProbeTypeEnum.External,
            };
            conf.SerialNumber.Data = Program.SerialBcd(20251234);
            conf.Security.Enabled = true;
            conf.Security.PasswordHash[0] = 0x5A;
            // SystemRelatedTime lies two seconds after DeviceTime; the same times object is passed
            // to Decode later, so both sides of the comparison use one pair of times.
            ConfigurationTimeProperties times = new ConfigurationTimeProperties { DeviceTime = new DateTime(2026, 1, 20, 10, 0, 0) };
            times.SystemRelatedTime = times.DeviceTime.AddSeconds(2);
            conf.SetTime(times.DeviceTime, times.SystemRelatedTime);
            // Two channels are built with conf as their owner: channel 1 is Temperature with its
            // alarm enabled, and channel 2 is DewPoint with its alarm disabled but the same limits
            // and calibration.
            for (byte n = 1; n <= 2; n++)
            {
                ChannelCommeter ch = new ChannelCommeter(conf) { Number = n, InputType = n == 1 ? InputTypeEnum.Temperature : InputTypeEnum.DewPoint, Recording = true };
                ch.Alarm.Enabled = n == 1;
                ch.Alarm.LimitUpper = 30.5;
                ch.Alarm.LimitBottom = 10;
                ch.ServiceCalibration.ConstK = 1.125;
                ch.ServiceCalibration.ConstQ = 0.5;
                ch.ServiceCalibration.ADCForBottomPoint = 100;
                ch.ServiceCalibration.ADCForUpperPoint = 4000;
                conf.Channels.Add(ch);
            }

            ConfigurationBuilderCommeter builder = new ConfigurationBuilderCommeter();
            // The block is passed by ref, so Encode receives the prefilled factory bytes; the
            // printed length is that of the array left in image.
            bool ok = builder.Encode(conf, ref image);
            Program.Check("Encode into the device block -> " + image.Length + " bytes " + builder.ErrorSummary, ok);

            ConfigurationCommeter decoded = new ConfigurationCommeter();
            ok = builder.Decode(image, decoded, times);
            Program.Check("Decode: SN " + Program.Hex(decoded.SerialNumber.Data, 0, 4) + ", fw " + decoded.Firmware + ", kind " + decoded.Kind + ", \"" + decoded.DeviceDescription + "\", " + decoded.RecordMode + " "
                + decoded.RecordWriteMethod + " every " + decoded.RecordInterval + " s, pressure offset " + decoded.PressureOffset + ", inputs " + decoded.TemperatureInputsType, ok);
            foreach (ChannelCommeter ch in decoded.Channels)
                Console.WriteLine("    ch" + ch.Number + " " + ch.InputType + " rec " + ch.Recording + ", alarm " + ch.Alarm.Enabled + " " + ch.Alarm.LimitBottom + ".." + ch.Alarm.LimitUpper + ", K " + ch.ServiceCalibration.ConstK);
            Program.Diff("Decode gives the encoded model", conf, decoded);

            // A copy, so re-encoding the decoded model cannot change image; SequenceEqual then
            // requires every byte to match.
            byte[] again = (byte[])image.Clone();
            builder.Encode(decoded, ref again);
            Program.Check("Encode(Decode(block)) == block", again.SequenceEqual(image));

            MSXEntriesCommeter entries = new MSXEntriesCommeter();
            // RecInfoBlock gets an 8-byte header, and DevConfBlock gets the encoded block itself,
            // as the same array reference.
            entries.RecInfoBlock.Data = new byte[] { (byte)'R', (byte)'I', 3, 0, 0, 0, 0, 0 };
            entries.DevConfBlock.Data = image;
            ConfigurationCommeter fromMsx = new ConfigurationCommeter();
            // This overload takes device time and system time as separate arguments instead of a
            // ConfigurationTimeProperties.
            ok = builder.Decode(entries, fromMsx, times.DeviceTime, times.SystemRelatedTime);
            Program.Check("Decode(MSX entries): device time " + fromMsx.DeviceTime.ToString("yyyy-MM-dd HH:mm:ss") + " " + builder.ErrorSummary, ok);
            Program.Diff("Decode(MSX entries) gives the encoded model", conf, fromMsx);

            ok = builder.Decode(new MSXEntriesRSLogger(), new ConfigurationCommeter());
            // Passes only when Decode returns false and ErrorSummary reports an error, so a silent
            // success here counts as a failure.
            Program.Check("Decode(RS-logger MSX entries) -> " + builder.ErrorSummary, !ok && builder.ErrorSummary.IsError);
        }
    }
}
