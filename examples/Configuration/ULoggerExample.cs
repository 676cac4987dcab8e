/*
 * Builds a U-Logger model, writes the factory part of a 0xE00-byte image by hand with its CRC,
 * encodes the rest, and decodes the image in three ways. It re-encodes the decoded model and
 * compares everything except the conf id, which it copies back from the original before restoring
 * the section CRC. It then shows that one changed byte makes the global section CRC fail. The last
 * part generates and parses a conf id and round-trips the time-zone and seconds-since-2000
 * helpers.
 */
using System;
using System.Linq;
using System.Text;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Builder.ULogger;
using Melvitia.Configuration.Types.ULogger;
using Melvitia.Types;
using Melvitia.Utils.CalcUtils;

namespace Melvitia.Configuration.Example
{
    internal static class ULoggerExample
    {
        /// <summary>
        /// 0xE00 is 3584 bytes.
        /// </summary>
        private const int LEN_IMAGE = 0xE00;
        /// <summary>
        /// 0x200 + 168 = 0x2A8, inside the section at 0x200 whose CRC covers 254 bytes.
        /// </summary>
        private const int IDX_CONF_ID = 0x200 + 168;

        // 1. U-Logger: Encode, both Decode forms, ConfigurationBuilderHelper.DecodeConf, the static conf-id and time-zone helpers
        public static void Run()
        {
            Console.WriteLine("== U-Logger (0xE00-byte flash image)");
            FirmwareMelvitiaType fw = new FirmwareMelvitiaType(3, 2, 0, 0);
            ConfigurationULogger conf = Model(fw);
            byte[] image = FactoryPart(conf);

            ConfigurationBuilderULogger builder = new ConfigurationBuilderULogger(Program.Log);
            ConfigurationBuilderError err;
            bool ok = builder.Encode(conf, ref image, 0, out err);
            Program.Check("Encode -> " + image.Length + " bytes, conf id " + conf.ConfIdHexaStr + " " + err, ok);

            ConfigurationULogger decoded = new ConfigurationULogger();
            ok = builder.Decode(image, 0, decoded, fw, out err);
            Program.Check("Decode: SN " + Program.Hex(decoded.SerialNumber.Data, 0, 4) + ", kind " + decoded.Kind + ", model " + decoded.Model + ", \"" + decoded.DeviceDescription + "\", interval code "
                + decoded.RecordInterval + ", time zone " + decoded.TimeZone.DataValue + ", conf id " + decoded.ConfIdHexaStr + " " + err, ok);
            foreach (ChannelULogger ch in decoded.Channels)
                Console.WriteLine("    ch" + ch.Number + " " + ch.Type + " \"" + ch.Description + "\" [" + ch.PhysicalUnit + "] " + ch.Decimals + " dec, alarm 1 " + ch.Alarms[0].Enabled + " "
                    + ch.Alarms[0].Direction + " " + ch.Alarms[0].Limit + (ch.IsBinar ? ", " + ch.BinarDescriptionOn + "/" + ch.BinarDescriptionOff : ""));
            Program.Diff("Decode gives the encoded model", conf, decoded);

            DateTime deviceTime = new DateTime(2026, 2, 3, 4, 5, 6);
            ConfigurationULogger decoded2 = new ConfigurationULogger();
            // After passing true here, the check expects LowVoltage on the decoded model; the
            // system time is two seconds after the device time.
            ok = builder.Decode(image, 0, decoded2, deviceTime, deviceTime.AddSeconds(2), true, fw, out err);
            Program.Check("Decode with times: device time " + decoded2.DeviceTime.ToString("s") + ", system time " + decoded2.RelatedSystemTime.ToString("s") + ", low voltage " + decoded2.LowVoltage, ok && decoded2.LowVoltage);

            ConfigurationULogger helper = ConfigurationBuilderHelper.DecodeConf(fw, image);
            // Only the description is compared; the channel count is printed.
            Program.Check("ConfigurationBuilderHelper.DecodeConf: \"" + helper.DeviceDescription + "\", " + helper.Channels.Count + " channels", helper.DeviceDescription == conf.DeviceDescription);

            byte[] again = new byte[LEN_IMAGE];
            // Copies the first 0x100 bytes, which include the factory part, because Encode leaves
            // it to the caller.
            Array.Copy(image, again, 0x100);
            builder.Encode(decoded, ref again, 0, out err);
            // The new Encode produces its own conf id, so the original one is copied back to make
            // the images comparable.
            Array.Copy(image, IDX_CONF_ID, again, IDX_CONF_ID, ConfigurationBuilderULogger.LEN_CONF_ID);
            // The conf id at 0x2A8 lies in the CRC range 0x200..0x2FD, so after the copy the CRC
            // at 0x2FE..0x2FF must be recomputed.
            Crc(again, 0x200, 254);
            Program.Check("Encode(Decode(image)) == image (but the new conf id)", again.SequenceEqual(image));

            byte[] damaged = (byte[])image.Clone();
            // Flips bit 0x20 of byte 0x210, inside the CRC range, so Decode must report
            // globalSectionCRCDecodeError.
            damaged[0x200 + 16] ^= 0x20;
            ok = builder.Decode(damaged, 0, new ConfigurationULogger(), fw, out err);
            Program.Check("Decode of a damaged image (one byte of the global section changed) -> " + ok + ", " + err, !ok && err.ToString().Contains("globalSectionCRCDecodeError"));

            ConfigurationBuilderULogger.ConfId_WhoEncodedEnum who;
            DateTimeOffset when;
            byte nonce;
            ConfigurationBuilderULogger.ParseConfId(image, IDX_CONF_ID, out who, out when, out nonce);
            Console.WriteLine("  conf id in the image: " + who + ", " + when.ToString("yyyy-MM-dd HH:mm:ss zzz") + ", nonce " + nonce);

            byte[] id = new byte[ConfigurationBuilderULogger.LEN_CONF_ID];
            // The time is 07:08:09 at +05:30, which is 01:38:09 UTC.
            DateTimeOffset at = new DateTimeOffset(2026, 5, 6, 7, 8, 9, TimeSpan.FromHours(5.5));
            ConfigurationBuilderULogger.GenConfId(id, 0, ConfigurationBuilderULogger.ConfId_WhoEncodedEnum.MelvitiaCloud, at, 42);
            ConfigurationBuilderULogger.ParseConfId(id, 0, out who, out when, out nonce);
            // DateTimeOffset equality compares instants, so the parsed time passes whatever offset
            // it carries.
            Program.Check("GenConfId " + Program.Hex(id, 0, id.Length) + " -> ParseConfId " + who + ", " + when.ToString("yyyy-MM-dd HH:mm:ss zzz") + ", nonce " + nonce,
                who == ConfigurationBuilderULogger.ConfId_WhoEncodedEnum.MelvitiaCloud && when == at && nonce == 42);

            // -3:45 is -15 quarter hours; as a byte that is 256 - 15 = 241, the value the check
            // expects.
            byte tz = ConfigurationBuilderULogger.OffsetToTz15(TimeSpan.FromHours(-3.75));
            // Tz15ToOffset(128) is only printed, not checked.
            Program.Check("OffsetToTz15(-03:45) = " + tz + ", Tz15ToOffset(" + tz + ") = " + ConfigurationBuilderULogger.Tz15ToOffset(tz) + ", Tz15ToOffset(128) = " + ConfigurationBuilderULogger.Tz15ToOffset(128),
                tz == 241 && ConfigurationBuilderULogger.Tz15ToOffset(tz) == TimeSpan.FromHours(-3.75));
            uint secs = ConfigurationBuilderULogger.DtoToSecs2000(at, false);
            // Converts back at +00:00, which gives 01:38:09; this still equals the original,
            // because the comparison is by instant.
            Program.Check("DtoToSecs2000(" + at.ToString("s") + " +05:30) = " + secs + " -> Secs2000ToDto = " + ConfigurationBuilderULogger.Secs2000ToDto(secs, TimeSpan.Zero).ToString("yyyy-MM-dd HH:mm:ss zzz"),
                ConfigurationBuilderULogger.Secs2000ToDto(secs, TimeSpan.Zero) == at);
        }

        /// <summary>The factory part (0x000-0x07F) as production writes it: serial number, model, kind, options, channel types, CRC.</summary>
        private static byte[] FactoryPart(ConfigurationULogger conf)
        {
            // Layout: battery K float at 32, serial number at 48, model ASCII at 64, per-channel
            // flags at 80 + 4i, computed sources at 83 + 4i, DevKind at 112, option bits at 113,
            // channel types at 116 + i, dealer at 124, CRC at 126..127.
            byte[] image = new byte[LEN_IMAGE];
            conf.SerialNumber.Data.CopyTo(image, 48);
            Encoding.ASCII.GetBytes(conf.Model).CopyTo(image, 64);
            image[112] = (byte)conf.DevKind;
            // The acoustic signaling option is bit 6, value 0x40.
            image[113] = (byte)(conf.AcousticSignalingIncluded ? 1 << 6 : 0);
            image[124] = conf.DealerID;
            BitConverter.GetBytes((float)conf.CalibrationBatteryK).CopyTo(image, 32);
            foreach (ChannelULogger ch in conf.Channels)
            {
                // Channel numbers start at 1, so channel 4 gets index 3 and its type goes to byte
                // 119.
                int i = ch.Number - 1;
                image[116 + i] = (byte)ch.Type;
                // Bit 0 marks user calibration and bit 1 marks decimals and physical unit; channel
                // 1 sets both, giving 3.
                image[80 + 4 * i] = (byte)((ch.UserCalibrationAvailable ? 1 : 0) | (ch.DecimalsAndPhysicalUnitAvailable ? 2 : 0));
                // Shift binds tighter than |, so source 0 is the low nibble and source 1 the high
                // nibble; the dew channel (index 2) gives 1 | 2 << 4 = 0x21 at byte 91.
                image[83 + 4 * i] = (byte)(ch.ComputedSource[0] | ch.ComputedSource[1] << 4);
            }
            // 126 bytes from 0 place the CRC at 126 and 127, ending the factory part at 0x7F.
            Crc(image, 0, 126);
            return image;
        }

        /// <summary>
        /// Stores the CRC16 of length bytes high byte first just after them, so the array needs
        /// length + 2 bytes from index.
        /// </summary>
        public static void Crc(byte[] image, int index, int length)
        {
            ushort crc = Crc16.CalcCRC16(image, index, length);
            image[index + length] = (byte)(crc >> 8);
            image[index + length + 1] = (byte)crc;
        }

        private static ConfigurationULogger Model(FirmwareMelvitiaType fw)
        {
            ConfigurationULogger conf = new ConfigurationULogger
            {
                Firmware = fw,
                Kind = 2304 + 6,
                DevKind = 6,
                Model = "U3631M",
                DealerID = 7,
                AcousticSignalingIncluded = true,
                CalibrationBatteryK = 1.5,
                BatteryReplacedTime = new DateTime(2025, 10, 1),
                RecordAlarmChangesAndBinar = true,
                DeviceDescription = "Pharmacy fridge",
                RecordInterval = 9,
                RecordWriteMethod = Types.RecordWriteMethodEnum.Cyclic,
                AutoStart = true,
                AutoStartTime = new DateTime(2026, 3, 1, 8, 0, 0),
                CalibrationDate = new DateTime(2025, 9, 1),
                CalibrationExpirationDate = new DateTime(2026, 9, 1),
                CalibrationInterval = 12,
                PressureDefaultAtmospheric = 1013.25,
            };
            conf.TimeZone.Enabled = true;
            conf.TimeZone.DataValue = 4;
            conf.DeviceTerminal.LCDEnabled = true;
            conf.Alarms.SystemAlarmDelay = 15;
            conf.Alarms.AlarmMemoryLimitEnabled = true;
            conf.Alarms.AlarmMemoryLimit = 90;
            conf.SerialNumber.Data = Program.SerialBcd(23456789);
            conf.Modem.SMSSendingLimitEnabled = true;
            conf.Modem.SMSSendingMaxPerDay = 100;
            conf.Modem.SMSSendingBattLimitEnabled = true;
            conf.Modem.SMSSendingMaxPerDayWithBattery = 20;
            conf.Modem.KeepAliveSMS.SettingsWithExternalPower.Interval = 8;
            conf.Modem.KeepAliveSMS.SettingsWithBattery.Interval = 8;
            // The power-mode and battery-mode GPRS settings get identical values.
            foreach (GprsModeSettings mode in new[] { conf.Modem.Gprs.SettingsOfPowerMode, conf.Modem.Gprs.SettingsOfBatteryMode })
            {
                mode.Interval = 1;
                mode.DayLimit = 1000;
                mode.BufferSize = 1;
            }

            ChannelULogger t = new ChannelULogger(conf) { Number = 1, Type = ChannelTypeEnum.Temperature, Measuring = true, Recording = true, Description = "Air", Decimals = 1, PhysicalUnit = "C",
                UserCalibrationAvailable = true, DecimalsAndPhysicalUnitAvailable = true };
            t.Alarms[0].Enabled = true;
            t.Alarms[0].Limit = 8;
            t.Alarms[0].Hysteresis = 0.5f;
            t.Alarms[0].Delay = 60;
            t.Alarms[1].Enabled = true;
            t.Alarms[1].Limit = 2;
            t.Alarms[1].Direction = AlarmDirectionEnum.Negative;
            conf.Channels.Add(t);
            conf.Channels.Add(new ChannelULogger(conf) { Number = 2, Type = ChannelTypeEnum.Humidity, Measuring = true, Recording = true, Description = "RH", Decimals = 1, PhysicalUnit = "%RH" });
            ChannelULogger dew = new ChannelULogger(conf) { Number = 3, Type = ChannelTypeEnum.Dewpoint, Measuring = true, Description = "Dew point", Decimals = 1, PhysicalUnit = "C" };
            dew.Recalculation.Enabled = true;
            // The source values 1 and 2 are the numbers of the air and RH channels; FactoryPart
            // packs them into byte 91.
            dew.ComputedSource[0] = 1;
            dew.ComputedSource[1] = 2;
            conf.Channels.Add(dew);
            ChannelULogger door = new ChannelULogger(conf) { Number = 4, Type = ChannelTypeEnum.Binary1, InputNumber = 1, Measuring = true, Recording = true, Description = "Door", BinarDescriptionOn = "open", BinarDescriptionOff = "closed" };
            door.Alarms[0].Limit = door.Alarms[1].Limit = 0.5f;
            conf.Channels.Add(door);
            return conf;
        }
    }
}
