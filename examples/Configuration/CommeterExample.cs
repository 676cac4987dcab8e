using System;
using System.Linq;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Builder.Commeter;
using Melvitia.Configuration.Types.Commeter;
using Melvitia.MSXUtils.Commeter;
using Melvitia.MSXUtils.RSLogger;

namespace Melvitia.Configuration.Example
{
    internal static class CommeterExample
    {
        // 4. Commeter: Encode/Decode through the Commeter D library, Decode from MSX entries
        public static void Run()
        {
            Console.WriteLine("== Commeter (256-byte configuration block through CommeterDLibrary)");

            // The factory part of a block as CommeterReadConfOpThread reads it from the device: serial number, record type, firmware.
            byte[] image = new byte[256];
            Program.SerialBcd(20251234).CopyTo(image, 0xF0);
            image[0xF4] = 0x1F;
            image[0xF5] = 3;

            ConfigurationCommeter conf = new ConfigurationCommeter
            {
                Kind = 1792 + 2,
                DeviceDescription = "Lab 12",
                Recording = true,
                RecordMode = RecordTypeCommeterEnum.Continual,
                RecordInterval = 300,
                RecordWriteMethod = RecordWriteMethodEnum.Cyclic,
                PressureOffset = -1.5,
                TemperatureInputsType = CommeterTemperatureProbeTypeEnum.External,
            };
            conf.Security.Enabled = true;
            conf.Security.PasswordHash[0] = 0x5A;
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
            bool ok = builder.Encode(conf, ref image);
            Program.Check("Encode into the device block -> " + image.Length + " bytes " + builder.ErrorSummary, ok);

            ConfigurationCommeter decoded = new ConfigurationCommeter();
            ok = builder.Decode(image, decoded, new ConfigurationTimeProperties());
            Program.Check("Decode: SN " + Program.Hex(decoded.SerialNumber.Data, 0, 4) + ", fw " + decoded.Firmware + ", kind " + decoded.Kind + ", \"" + decoded.DeviceDescription + "\", " + decoded.RecordMode + " "
                + decoded.RecordWriteMethod + " every " + decoded.RecordInterval + " s, pressure offset " + decoded.PressureOffset + ", inputs " + decoded.TemperatureInputsType, ok);
            foreach (ChannelCommeter ch in decoded.Channels)
                Console.WriteLine("    ch" + ch.Number + " " + ch.InputType + " rec " + ch.Recording + ", alarm " + ch.Alarm.Enabled + " " + ch.Alarm.LimitBottom + ".." + ch.Alarm.LimitUpper + ", K " + ch.ServiceCalibration.ConstK);
            Program.Diff("Decode gives the encoded model", conf, decoded);

            byte[] again = (byte[])image.Clone();
            builder.Encode(decoded, ref again);
            Program.Check("Encode(Decode(block)) == block", again.SequenceEqual(image));

            MSXEntriesCommeter entries = new MSXEntriesCommeter();
            entries.RecInfoBlock.Data = new byte[] { (byte)'R', (byte)'I', 3, 0, 0, 0, 0, 0 };
            entries.DevConfBlock.Data = image;
            ConfigurationCommeter fromMsx = new ConfigurationCommeter();
            ok = builder.Decode(entries, fromMsx);
            Program.Check("Decode(MSX entries): same configuration " + Same(conf, fromMsx), ok && Same(conf, fromMsx));

            ok = builder.Decode(new MSXEntriesRSLogger(), new ConfigurationCommeter());
            Program.Check("Decode(RS-logger MSX entries) -> " + builder.ErrorSummary, !ok && builder.ErrorSummary.IsError);
        }

        private static bool Same(ConfigurationCommeter a, ConfigurationCommeter b)
        {
            if (a.Kind != b.Kind || a.DeviceDescription != b.DeviceDescription || a.Recording != b.Recording || a.RecordMode != b.RecordMode || a.RecordInterval != b.RecordInterval
                || a.RecordWriteMethod != b.RecordWriteMethod || a.PressureOffset != b.PressureOffset || a.TemperatureInputsType != b.TemperatureInputsType
                || a.Security.Enabled != b.Security.Enabled || !a.Security.PasswordHash.SequenceEqual(b.Security.PasswordHash) || a.Channels.Count != b.Channels.Count)
                return false;
            for (int i = 0; i < a.Channels.Count; i++)
            {
                ChannelCommeter x = a.Channels[i], y = b.Channels[i];
                if (x.Number != y.Number || x.InputType != y.InputType || x.Recording != y.Recording || x.Alarm.Enabled != y.Alarm.Enabled || x.Alarm.LimitUpper != y.Alarm.LimitUpper
                    || x.Alarm.LimitBottom != y.Alarm.LimitBottom || x.ServiceCalibration.ConstK != y.ServiceCalibration.ConstK || x.ServiceCalibration.ConstQ != y.ServiceCalibration.ConstQ
                    || x.ServiceCalibration.ADCForUpperPoint != y.ServiceCalibration.ADCForUpperPoint)
                    return false;
            }
            return true;
        }
    }
}
