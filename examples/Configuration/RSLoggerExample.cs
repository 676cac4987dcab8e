/*
 * Builds an RS logger configuration with four channels and encodes it into a byte image with
 * ConfigurationBuilderRSLogger. It then decodes the image into a fresh model, compares it with the
 * original, and re-encodes the decoded model to check that the bytes match. Next it wraps the same
 * image in hand-built MSX entries, decodes those, and compares again. Finally it decodes entries
 * with a record information block that is too short, where failure is the expected result. One
 * times object is handed to Encode and to the first Decode, and it also fills the MSX device
 * information block, so the order of these steps matters.
 */
using System;
using System.Linq;
using Melvitia.Configuration.Builder.RSLogger;
using Melvitia.Configuration.Types.RSLogger;
using Melvitia.DelphiToDotNetUtils.RSLogger;
using Melvitia.MSXUtils.RSLogger;
using Melvitia.Types;

namespace Melvitia.Configuration.Example
{
    internal static class RSLoggerExample
    {
        // 3. RS logger: Encode/Decode through the RS logger library, Decode from MSX entries
        public static void Run()
        {
            Console.WriteLine("== RS logger (512-byte EEPROM image through RSLoggerLibrary)");
            // The firmware number is used in three places: as the four bytes of Firmware, as the
            // int given to Decode, and copied into the record information block at offset 2; the
            // decode check reads it back with BitConverter.ToInt32.
            const int fw = 540;
            ConfigurationRSLogger conf = new ConfigurationRSLogger
            {
                Firmware = new FirmwareMelvitiaType(BitConverter.GetBytes(fw)),
                Kind = (int)RSLoggers.rsSGX,
                DevKind = (int)RSLoggers.rsSGX,
                DeviceDescription = "Cold store 3",
                ProductionDate = new DateTime(2024, 3, 15),
                SwitchedOn = true,
                SwitchOnByMagnet = true,
                LowPowerConsumption = true,
                AutoStart = true,
                AutoStartTime = DateTime.Today.AddDays(1).AddHours(6).AddMinutes(30),
                BatteryDateOfReplace = new DateTime(2025, 11, 2),
                BatteryCapacityNominal = 2400,
                BatteryCapacityActual = 1800,
                BatteryCapacityActualPercent = 75,
                BatteryCalibrationConstant = 1.25,
                BatteryCyclesCount = 123456,
                RecordMode = RecordTypeRSLoggerEnum.MinimumMaximumMean,
                RecordInterval = 600,
                RecordWriteMethod = Types.RecordWriteMethodEnum.Linear,
                ExternalSignalPolarity = ExternalSignalPolarityEnum.Rising,
                DisplayIsSwitchedOn = true,
                ShowMinMax = true,
                ShowDewPoint = true,
                ADCLinearization = true,
            };
            // Serial number 12345678 is printed again from image offset 0x100 (four bytes) and
            // from the decoded model.
            conf.SerialNumber.Data = Program.SerialBcd(12345678);
            conf.Security.Enabled = true;
            // Bytes 0xA0, 0xA1, 0xA2 and so on make every hash byte different, so a swapped or
            // shifted byte shows up in the comparison.
            for (int i = 0; i < conf.Security.PasswordHash.Length; i++)
                conf.Security.PasswordHash[i] = (byte)(0xA0 + i);
            // Index 0 gets -4, index 4 gets 0, and later indexes are positive, so the corrections
            // include negative, zero and positive values.
            for (int i = 0; i < conf.ADCLinearizationCorrection.Length; i++)
                conf.ADCLinearizationCorrection[i] = i - 4;

            ChannelRSLogger t = new ChannelRSLogger(conf) { Number = 1, Description = "Air", InputType = InputTypeEnum.Pt100, Decimals = 1, PhysicalUnit = "C", Recording = true, ExternalProbe = true };
            t.Alarm.Enabled = true;
            t.Alarm.LimitUpper = 8.5;
            t.Alarm.LimitBottom = -2.25;
            t.UserCalibration.Enabled = true;
            t.UserCalibration.PointASource = 0;
            t.UserCalibration.PointBSource = 100;
            t.UserCalibration.PointATarget = 0.5f;
            t.UserCalibration.PointBTarget = 99.5f;
            t.UserCalibration_K = 0.75;
            t.CableLenCorrectionValueQ = 0.5;
            // The chained assignment gives ServiceCalibration.ConstK and the channel's
            // Calibration_K the same 1.5; the next line does the same with -0.25 for Q.
            t.ServiceCalibration.ConstK = t.Calibration_K = 1.5;
            t.ServiceCalibration.ConstQ = t.Calibration_Q = -0.25;
            t.ServiceCalibration.PointBottom = -40;
            t.ServiceCalibration.PointUpper = 125;
            t.ServiceCalibration.ADCForBottomPoint = 1200;
            t.ServiceCalibration.ADCForUpperPoint = 60000;
            t.ServiceCalibration.ADCReferenceForBottomPoint = 1100;
            t.ServiceCalibration.ADCReferenceForUpperPoint = 59000;
            conf.Channels.Add(t);
            // Channel 2 is the only d1_ON input; the decode printout shows its OPEN/SHUT
            // descriptions only for that input type.
            conf.Channels.Add(new ChannelRSLogger(conf) { Number = 2, Description = "Door", InputType = InputTypeEnum.d1_ON, Recording = true, CanSwitchedOff = true, BinarStateOnDescription = "OPEN", BinarStateOffDescription = "SHUT" });
            // Channels are numbered 1, 2, 5 and 6, with no channels 3 or 4.
            conf.Channels.Add(new ChannelRSLogger(conf) { Number = 5, Description = "Diff", InputType = InputTypeEnum.diff, Decimals = 1, PhysicalUnit = "C", Recording = true });
            conf.Channels.Add(new ChannelRSLogger(conf) { Number = 6, Description = "Dew", InputType = InputTypeEnum.dewpoint, Decimals = 1, PhysicalUnit = "C", Recording = true });

            ConfigurationBuilderRSLogger builder = new ConfigurationBuilderRSLogger();
            // The device time is 2026-01-20 10:00:00 and the system-related time is three seconds
            // later; the model gets the same pair through SetTime before Encode.
            RSLoggerConfigurationTimeProperties times = new RSLoggerConfigurationTimeProperties { DeviceTime = new DateTime(2026, 1, 20, 10, 0, 0) };
            times.SystemRelatedTime = times.DeviceTime.AddSeconds(3);
            conf.SetTime(times.DeviceTime, times.SystemRelatedTime);
            byte[] image = null;
            // The image starts as null and is passed by ref, so Encode supplies the array; the
            // check prints 0 bytes if it is still null.
            bool ok = builder.Encode(conf, ref image, times);
            Program.Check("Encode -> " + (image == null ? 0 : image.Length) + " bytes " + builder.ErrorSummary, ok);
            // Everything below reads the image, so a failed Encode ends the example here.
            if (!ok)
                return;
            // Prints two bytes at 0x004, four at 0x100, and twelve ASCII characters at 0x110;
            // "Cold store 3" is exactly twelve characters.
            Console.WriteLine("  kind [0x004] " + Program.Hex(image, 4, 2) + ", serial [0x100] " + Program.Hex(image, 0x100, 4) + ", description [0x110] \"" + System.Text.Encoding.ASCII.GetString(image, 0x110, 12) + "\"");

            ConfigurationRSLogger decoded = new ConfigurationRSLogger();
            // This Decode form takes the firmware number as an argument instead of reading it from
            // the image.
            ok = builder.Decode(image, fw, decoded, times);
            Program.Check("Decode: SN " + Program.Hex(decoded.SerialNumber.Data, 0, 4) + ", kind " + (RSLoggers)decoded.Kind + ", fw " + BitConverter.ToInt32(decoded.Firmware.Data, 0) + ", \"" + decoded.DeviceDescription + "\", interval " + decoded.RecordInterval + " s, "
                + decoded.RecordMode + ", " + decoded.RecordWriteMethod + ", auto start " + decoded.AutoStart + " " + decoded.AutoStartTime.ToString("yyyy-MM-dd HH:mm"), ok);
            foreach (ChannelRSLogger ch in decoded.Channels)
                Console.WriteLine("    ch" + ch.Number + " " + ch.InputType + " \"" + ch.Description + "\" [" + ch.PhysicalUnit + "] rec " + ch.Recording + ", alarm " + ch.Alarm.Enabled + " " + ch.Alarm.LimitBottom + ".." + ch.Alarm.LimitUpper
                    + (ch.UserCalibration.Enabled ? ", user cal " + ch.UserCalibration.PointATarget + "/" + ch.UserCalibration.PointBTarget : "") + (ch.InputType == InputTypeEnum.d1_ON ? ", " + ch.BinarStateOnDescription + "/" + ch.BinarStateOffDescription : ""));
            Program.Diff("Decode gives the encoded model", conf, decoded);

            byte[] again = null;
            // Re-encodes the decoded model with the same times; the comparison below requires the
            // result to equal the first image byte for byte.
            builder.Encode(decoded, ref again, times);
            Program.Check("Encode(Decode(image)) == image", again.SequenceEqual(image));

            MSXEntriesRSLogger entries = new MSXEntriesRSLogger();
            // The record information block is eight bytes: 'R', 'I', four firmware bytes written
            // by the next line, and two zero bytes.
            entries.RecInfoBlock.Data = new byte[] { (byte)'R', (byte)'I', 0, 0, 0, 0, 0, 0 };
            BitConverter.GetBytes(fw).CopyTo(entries.RecInfoBlock.Data, 2);
            // This assigns the encoded image array itself, not a copy.
            entries.DevConfBlock.Data = image;
            entries.DevInfoBlock.Data = new byte[32];
            // Device information layout: DeviceTime.ToBinary at 0..7, SystemRelatedTime.ToBinary
            // at 8..15, then the auto-start minute, hour and day at 16, 17 and 18.
            BitConverter.GetBytes(times.DeviceTime.ToBinary()).CopyTo(entries.DevInfoBlock.Data, 0);
            BitConverter.GetBytes(times.SystemRelatedTime.ToBinary()).CopyTo(entries.DevInfoBlock.Data, 8);
            entries.DevInfoBlock.Data[16] = times.AutoStartMinute;
            entries.DevInfoBlock.Data[17] = times.AutoStartHour;
            entries.DevInfoBlock.Data[18] = times.AutoStartDay;
            ConfigurationRSLogger fromMsx = new ConfigurationRSLogger();
            // This overload gets no firmware or times arguments, so they come only from the blocks
            // filled above.
            ok = builder.Decode(entries, fromMsx);
            Program.Check("Decode(MSX entries): device time " + fromMsx.DeviceTime.ToString("yyyy-MM-dd HH:mm:ss") + " " + builder.ErrorSummary, ok);
            Program.Diff("Decode(MSX entries) gives the encoded model", conf, fromMsx);

            // A two-byte block cannot hold the firmware number at offset 2, so the check expects
            // Decode to fail and ErrorSummary.IsError to be set.
            entries.RecInfoBlock.Data = new byte[2];
            ok = builder.Decode(entries, new ConfigurationRSLogger());
            Program.Check("Decode(MSX entries) with a bad record information block -> " + builder.ErrorSummary, !ok && builder.ErrorSummary.IsError);
        }
    }
}
