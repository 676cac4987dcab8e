/*
 * Round-trip tests for the configuration builders of several device families, run under xUnit.
 * Each test builds a configuration model, encodes it into a byte image (or prepares an image by
 * hand), decodes that image into a fresh model and checks that the fields come back. Shared
 * helpers produce serial numbers in packed BCD and ready-made U-Logger and Multilogger fixtures.
 * Other tests damage one byte to check the checksum errors, encode at a nonzero offset to check
 * that decode reads from the same place, and feed MSX entry blocks to the RS-Logger and Commeter
 * decoders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.NetStandard.DeviceSpecific.LoraSensor.DeviceConf;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Builder.Commeter;
using Melvitia.Configuration.Builder.LoraSensor;
using Melvitia.Configuration.Builder.Multilogger;
using Melvitia.Configuration.Builder.RSLogger;
using Melvitia.Configuration.Builder.SgxSensor;
using Melvitia.Configuration.Builder.ULogger;
using Melvitia.Configuration.Types.Commeter;
using Melvitia.Configuration.Types.LoraSensor;
using Melvitia.Configuration.Types.Multilogger;
using Melvitia.Configuration.Types.RSLogger;
using Melvitia.Configuration.Types.Sonds;
using Melvitia.Configuration.Types.SgxSensor;
using Melvitia.Configuration.Types.ULogger;
using Melvitia.ConfigurationBuilder.Sonds;
using Melvitia.DelphiToDotNetUtils.RSLogger;
using Melvitia.MSXUtils.Commeter;
using Melvitia.MSXUtils.RSLogger;
using Melvitia.Types;
using Melvitia.Utils.CalcUtils;
using Xunit;
using ConfTypes = Melvitia.Configuration.Types;

namespace Melvitia.Tests
{
    /// <summary>
    /// Holds no instance state. Every test builds its own image and builder, so the tests do not
    /// depend on the order they run in.
    /// </summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// Firmware version passed to every U-Logger encode and decode. The fixture and the decoder
        /// must agree on this version for the asserted layout to hold.
        /// </summary>
        private static readonly FirmwareMelvitiaType UL_FW = new FirmwareMelvitiaType(3, 2, 0, 0);

        /// <summary>
        /// Packs the lowest eight decimal digits of serial into four bytes, two digits per byte,
        /// most significant pair first. For example, 23456789 gives 0x23, 0x45, 0x67, 0x89, and any
        /// digits above the eighth are dropped.
        /// </summary>
        private static byte[] Bcd(int serial)
        {
            // Each pass of the loop divides serial by 100, so index 3 gets the last two digits and
            // index 0 the first two. Within a byte, the tens digit goes in the high nibble and the
            // units digit in the low nibble.
            byte[] bcd = new byte[4];
            for (int i = 3; i >= 0; i--, serial /= 100)
                bcd[i] = (byte)((serial % 100 / 10) << 4 | serial % 10);
            return bcd;
        }

        /// <summary>A U-Logger image with its factory part (serial number, kind 6, channels temperature and binary 1) and one encoded configuration.</summary>
        private static byte[] ULoggerImage(int start = 0)
        {
            // The factory fields and the encoded configuration are both placed relative to start,
            // so a caller can test a configuration embedded at an offset inside a larger buffer.
            byte[] image = new byte[start + 0xE00];
            // The serial number is stored at factory offset 48 in the BCD form produced by Bcd.
            Bcd(23456789).CopyTo(image, start + 48);
            image[start + 112] = 6;
            image[start + 116] = (byte)ConfTypes.ULogger.ChannelTypeEnum.Temperature;
            image[start + 117] = (byte)ConfTypes.ULogger.ChannelTypeEnum.Binary1;
            // The CRC covers bytes 0 to 125 of the factory block and is stored high byte first in
            // bytes 126 and 127, so the factory block carries a valid checksum.
            ushort crc = Crc16.CalcCRC16(image, start, 126);
            image[start + 126] = (byte)(crc >> 8);
            image[start + 127] = (byte)crc;

            // The model holds two channels: a temperature channel with its first alarm enabled at
            // limit 8, and a binary channel with an "on" description. It also enables the
            // battery-mode GPRS day limit at 250. The decode tests assert each of these values.
            ConfigurationULogger conf = new ConfigurationULogger { Firmware = UL_FW, DeviceDescription = "Fridge 2", RecordInterval = 9 };
            ChannelULogger t = new ChannelULogger(conf) { Number = 1, Type = ConfTypes.ULogger.ChannelTypeEnum.Temperature, Measuring = true, Recording = true, Description = "Air", PhysicalUnit = "C" };
            t.Alarms[0].Enabled = true;
            t.Alarms[0].Limit = 8;
            conf.Channels.Add(t);
            conf.Channels.Add(new ChannelULogger(conf) { Number = 2, Type = ConfTypes.ULogger.ChannelTypeEnum.Binary1, Measuring = true, BinarDescriptionOn = "open" });
            conf.Modem.Gprs.SettingsOfBatteryMode.DayLimitEnabled = true;
            conf.Modem.Gprs.SettingsOfBatteryMode.DayLimit = 250;
            ConfigurationBuilderError err;
            // Encode takes the image by ref, so the array returned below is whatever array Encode
            // leaves in the variable. The assert message shows the builder error if encoding
            // fails.
            Assert.True(new ConfigurationBuilderULogger(null).Encode(conf, ref image, start, out err), err.ToString());
            return image;
        }

        /// <summary>
        /// Encodes the fixture at offset 0x80 and decodes from the same offset. If either side
        /// ignored start, the description would not come back.
        /// </summary>
        [Fact]
        public void ULoggerEncodeAtOffsetDecodesAtSameOffset()
        {
            ConfigurationULogger decoded = new ConfigurationULogger();
            ConfigurationBuilderError err;
            Assert.True(new ConfigurationBuilderULogger(null).Decode(ULoggerImage(0x80), 0x80, decoded, UL_FW, out err), err.ToString());
            Assert.Equal("Fridge 2", decoded.DeviceDescription);
        }

        /// <summary>
        /// Full U-Logger round trip at offset 0. It also covers the static helper DecodeConf, the
        /// configuration-id parser and the time-zone conversion in both directions.
        /// </summary>
        [Fact]
        public void ULoggerEncodeDecodeAndHelpers()
        {
            byte[] image = ULoggerImage();

            ConfigurationULogger decoded = new ConfigurationULogger();
            ConfigurationBuilderError err;
            DateTime deviceTime = new DateTime(2026, 2, 3, 4, 5, 6);
            // This overload also receives the device time, and the test expects exactly that value
            // back in DeviceTime.
            Assert.True(new ConfigurationBuilderULogger(null).Decode(image, 0, decoded, deviceTime, deviceTime, true, UL_FW, out err), err.ToString());
            // The serial comes from the hand-written factory bytes, not from the model, which
            // proves the decoder reads the factory part.
            Assert.Equal(new byte[] { 0x23, 0x45, 0x67, 0x89 }, decoded.SerialNumber.Data);
            // Kind is not set on the model; the test expects 2310 to be derived from the factory
            // kind byte 6 written at offset 112.
            Assert.Equal(2310, decoded.Kind);
            Assert.Equal("Fridge 2", decoded.DeviceDescription);
            Assert.Equal(9, decoded.RecordInterval);
            Assert.Equal(8f, decoded.Channels[0].Alarms[0].Limit);
            Assert.Equal("open", decoded.Channels[1].BinarDescriptionOn);
            Assert.True(decoded.Modem.Gprs.SettingsOfBatteryMode.DayLimitEnabled);
            Assert.Equal(250, decoded.Modem.Gprs.SettingsOfBatteryMode.DayLimit);
            // Only the battery-mode day limit was enabled, so the power-mode flag must stay false.
            // This shows the two GPRS modes are stored separately.
            Assert.False(decoded.Modem.Gprs.SettingsOfPowerMode.DayLimitEnabled);
            Assert.True(decoded.LowVoltage);
            Assert.Equal(deviceTime, decoded.DeviceTime);

            // DecodeConf takes no offset, so it reads the image from position 0, where this
            // fixture was encoded.
            Assert.Equal("Fridge 2", ConfigurationBuilderHelper.DecodeConf(UL_FW, image).DeviceDescription);

            ConfigurationBuilderULogger.ConfId_WhoEncodedEnum who;
            DateTimeOffset when;
            byte nonce;
            // The configuration id is read straight from the image at 0x200 + 168 and should
            // report Melvitia Vision as the encoder.
            ConfigurationBuilderULogger.ParseConfId(image, 0x200 + 168, out who, out when, out nonce);
            Assert.Equal(ConfigurationBuilderULogger.ConfId_WhoEncodedEnum.MelvitiaVision, who);
            // BitConverter.ToString gives uppercase hex pairs joined by dashes. Removing the
            // dashes should give exactly the ConfIdHexaStr exposed by the decoded model.
            Assert.Equal(decoded.ConfIdHexaStr, BitConverter.ToString(image, 0x200 + 168, ConfigurationBuilderULogger.LEN_CONF_ID).Replace("-", ""));
            // −3.75 h is −15 quarter hours, and 241 is 256 − 15, that is −15 held in one unsigned
            // byte. The next line checks the reverse conversion on the same pair.
            Assert.Equal(241, ConfigurationBuilderULogger.OffsetToTz15(TimeSpan.FromHours(-3.75)));
            Assert.Equal(TimeSpan.FromHours(-3.75), ConfigurationBuilderULogger.Tz15ToOffset(241));
        }

        /// <summary>
        /// Flips one bit inside the global section of an otherwise valid image. Both the builder
        /// and the helper must reject it.
        /// </summary>
        [Fact]
        public void ULoggerDecodeOfDamagedImageReportsCrcError()
        {
            byte[] image = ULoggerImage();
            // Byte 0x200 + 16 lies in the range that the expected error names as the global
            // section, so its CRC no longer matches.
            image[0x200 + 16] ^= 0x20;

            ConfigurationBuilderError err;
            Assert.False(new ConfigurationBuilderULogger(null).Decode(image, 0, new ConfigurationULogger(), UL_FW, out err));
            Assert.Equal("globalSectionCRCDecodeError", err.ToString());
            // Assert.Throws requires the exact type Exception, so DecodeConf must throw the base
            // type, not a subclass.
            Assert.Throws<Exception>(() => ConfigurationBuilderHelper.DecodeConf(UL_FW, image));
        }

        /// <summary>
        /// Multilogger model with a serial number, a time zone, one channel on input 1 with alarm
        /// limit 30, and seven service-information inputs. Each input has Value2_A 80 and ADC2_A
        /// 64000, so the service-data section can be checked input by input.
        /// </summary>
        private static ConfigurationMultiLogger MultiloggerModel()
        {
            ConfigurationMultiLogger conf = new ConfigurationMultiLogger { DeviceDescription = "Warehouse", SwitchedOn = true, ConfNumber = 5 };
            conf.SerialNumber.Data = Bcd(15001234);
            conf.TimeZone.Enabled = true;
            conf.TimeZone.DataValue = 8;
            ChannelMultilogger ch = new ChannelMultilogger(1, conf) { Input = 1, Measuring = true, Description = "Hall" };
            ch.Alarms[0].Enabled = true;
            ch.Alarms[0].Limit = 30;
            conf.Channels.Add(ch);
            conf.ServiceInfo = new ServiceInformation(conf);
            for (int i = 0; i < 7; i++)
                conf.ServiceInfo.Inputs.Add(new InputServiceInformation(conf) { Value2_A = 80, ADC2_A = 64000 });
            return conf;
        }

        /// <summary>
        /// Encodes the whole channel set at 0 and decodes only the global, channel 1–4 and factory
        /// sections. It then rewrites the global section through EncodeEx and reads the image back
        /// with DecodeForRecord.
        /// </summary>
        [Fact]
        public void MultiloggerEncodeDecodeBySectionsExAndForRecord()
        {
            FirmwareMelvitiaType fw = new FirmwareMelvitiaType(5, 3, 0, 0);
            byte[] image = new byte[0xE00];
            ConfigurationBuilderMultilogger builder = new ConfigurationBuilderMultilogger(null);
            ConfigurationBuilderError err;
            // Bcd(15001234) gives 0x15, 0x00, 0x12, 0x34, which the decode below expects to read
            // back.
            Assert.True(builder.Encode(MultiloggerModel(), image, 0, EepromSectionsEnum.eepromSectionV_Channels_Set, out err), err.ToString());

            ConfigurationMultiLogger decoded = new ConfigurationMultiLogger();
            // The flags are combined with bitwise OR, so the decoder reads only these three
            // sections and skips the rest.
            EepromSectionsEnum sections = EepromSectionsEnum.eepromSectionV_Global_Conf | EepromSectionsEnum.eepromSectionV_ChannelSet_1to4 | EepromSectionsEnum.eepromSectionV_Factory_Data;
            Assert.True(builder.Decode(image, 0, decoded, sections, fw, out err), err.ToString());
            Assert.Equal(new byte[] { 0x15, 0x00, 0x12, 0x34 }, decoded.SerialNumber.Data);
            Assert.Equal("Warehouse", decoded.DeviceDescription);
            Assert.Equal(8, decoded.TimeZone.DataValue);
            ChannelMultilogger ch = Assert.Single(decoded.Channels);
            Assert.Equal("Hall", ch.Description);
            Assert.Equal(30f, ch.Alarms[0].Limit);
            // Every one of the seven inputs must keep ADC2_A 64000, and the last one, index 6, its
            // Value2_A 80.
            Assert.All(decoded.ServiceInfo.Inputs, input => Assert.Equal(64000u, input.ADC2_A));
            Assert.Equal(80f, decoded.ServiceInfo.Inputs[6].Value2_A);

            decoded.DeviceDescription = "Warehouse B";
            ConfigurationBuilderMultiloggerError exErr = new ConfigurationBuilderMultiloggerError();
            // Only the global section is rewritten, at offset 0x100, and neither the result nor
            // exErr is checked here. The assertions below are what show the write took effect.
            builder.EncodeEx(decoded, image, 0x100, EepromSectionsEnum.eepromSectionV_Global_Conf, exErr);
            ConfigurationMultiLogger forRecord = new ConfigurationMultiLogger();
            ConfigurationBuilderMultiloggerError recErr;
            // DecodeForRecord takes no offset. It is expected to see the new description, while
            // ConfNumber 5 and the channel description still come from the image encoded at 0.
            Assert.True(builder.DecodeForRecord(image, forRecord, out recErr), recErr.ToString());
            Assert.Equal("Warehouse B", forRecord.DeviceDescription);
            Assert.Equal(5, forRecord.ConfNumber);
            Assert.Equal("Hall", forRecord.Channels[0].Description);
        }

        /// <summary>
        /// Two checks in one test. The email repetition intervals of 43200 s (12 × 3600, twelve
        /// hours) must survive a round trip of the Ethernet section, and a damaged channel block
        /// must be reported by its own CRC error.
        /// </summary>
        [Fact]
        public void MultiloggerDecodeKeepsTwelveHourIntervalsAndChecksEachChannelBlock()
        {
            FirmwareMelvitiaType fw = new FirmwareMelvitiaType(5, 3, 0, 0);
            ConfigurationMultiLogger conf = MultiloggerModel();
            conf.XPort.Email.ChannelAlarmRepetitionInterval = 43200;
            conf.XPort.Email.KeepAliveRepetitionInterval = 43200;
            byte[] image = new byte[0xE00];
            ConfigurationBuilderMultilogger builder = new ConfigurationBuilderMultilogger(null);
            ConfigurationBuilderError err;
            Assert.True(builder.Encode(conf, image, 0, EepromSectionsEnum.eepromSectionV_Channels_Set, out err), err.ToString());

            ConfigurationMultiLogger decoded = new ConfigurationMultiLogger();
            // Only the Ethernet section is decoded; that is enough to read the two intervals.
            Assert.True(builder.Decode(image, 0, decoded, EepromSectionsEnum.eepromSectionV_Ethernet_Config, fw, out err), err.ToString());
            Assert.Equal(43200, decoded.XPort.Email.ChannelAlarmRepetitionInterval);
            Assert.Equal(43200, decoded.XPort.Email.KeepAliveRepetitionInterval);

            // This byte lies in the block the expected error names as channels 5–8. Decoding just
            // the 1–4 set is still expected to fail with that block's CRC error.
            image[0x200 + 256 + 16] ^= 1;
            Assert.False(builder.Decode(image, 0, new ConfigurationMultiLogger(), EepromSectionsEnum.eepromSectionV_ChannelSet_1to4, fw, out err));
            Assert.Equal("channel5_8CRCError", err.ToString());
        }

        /// <summary>
        /// Encodes only the global section at 0x40 into a buffer exactly 0x200 bytes longer than
        /// that offset, then decodes it from the same offset.
        /// </summary>
        [Fact]
        public void MultiloggerEncodeAtOffsetDecodesAtSameOffset()
        {
            byte[] file = new byte[0x40 + 0x200];
            ConfigurationBuilderMultilogger builder = new ConfigurationBuilderMultilogger(null);
            ConfigurationBuilderError err;
            Assert.True(builder.Encode(MultiloggerModel(), file, 0x40, EepromSectionsEnum.eepromSectionV_Global_Conf, out err), err.ToString());

            ConfigurationMultiLogger decoded = new ConfigurationMultiLogger();
            Assert.True(builder.Decode(file, 0x40, decoded, EepromSectionsEnum.eepromSectionV_Global_Conf, new FirmwareMelvitiaType(5, 3, 0, 0), out err), err.ToString());
            Assert.Equal("Warehouse", decoded.DeviceDescription);
        }

        /// <summary>
        /// Encodes an RS-Logger model into a fresh array and decodes it from MSX entries. In those
        /// entries, the encoded image is the device-configuration block, next to a hand-built
        /// record-info block.
        /// </summary>
        [Fact]
        public void RSLoggerEncodeDecodeThroughLibraryAndMsx()
        {
            ConfigurationRSLogger conf = new ConfigurationRSLogger
            {
                Firmware = new FirmwareMelvitiaType(BitConverter.GetBytes(540)),
                Kind = (int)RSLoggers.rsSGX,
                DeviceDescription = "Cold store",
                RecordInterval = 600,
                RecordWriteMethod = ConfTypes.RecordWriteMethodEnum.Linear,
                LowPowerConsumption = true,
            };
            // Bcd(12345678) gives 0x12, 0x34, 0x56, 0x78; the decode must return the same four
            // bytes.
            conf.SerialNumber.Data = Bcd(12345678);
            ChannelRSLogger ch = new ChannelRSLogger(conf) { Number = 1, InputType = ConfTypes.RSLogger.InputTypeEnum.Pt100, Description = "Air", Recording = true };
            ch.Alarm.Enabled = true;
            ch.Alarm.LimitUpper = 8.5;
            conf.Channels.Add(ch);

            ConfigurationBuilderRSLogger builder = new ConfigurationBuilderRSLogger();
            RSLoggerConfigurationTimeProperties times = new RSLoggerConfigurationTimeProperties();
            byte[] image = null;
            // The image starts as null, and the builder creates a 512-byte array through the ref
            // parameter.
            Assert.True(builder.Encode(conf, ref image, times), builder.ErrorSummary.ToString());
            Assert.Equal(512, image.Length);

            MSXEntriesRSLogger entries = new MSXEntriesRSLogger();
            // Bytes 0x1C and 0x02 read little-endian give 0x021C = 540, the firmware value the
            // test expects after decoding.
            entries.RecInfoBlock.Data = new byte[] { (byte)'R', (byte)'I', 0x1C, 0x02, 0, 0, 0, 0 };
            entries.DevConfBlock.Data = image;
            ConfigurationRSLogger decoded = new ConfigurationRSLogger();
            Assert.True(builder.Decode(entries, decoded), builder.ErrorSummary.ToString());

            Assert.Equal(conf.SerialNumber.Data, decoded.SerialNumber.Data);
            Assert.Equal(540, BitConverter.ToInt32(decoded.Firmware.Data, 0));
            Assert.Equal("Cold store", decoded.DeviceDescription);
            Assert.Equal(600, decoded.RecordInterval);
            Assert.Equal(ConfTypes.RecordWriteMethodEnum.Linear, decoded.RecordWriteMethod);
            Assert.True(decoded.LowPowerConsumption);
            Assert.Equal(8.5, Assert.Single(decoded.Channels).Alarm.LimitUpper);
            // User calibration is never set on the model, but the test expects it to come back
            // enabled.
            Assert.True(decoded.Channels[0].UserCalibration.Enabled);
        }

        /// <summary>
        /// Commeter round trip. The 256-byte image already holds factory data at 0xF0, which Encode
        /// must keep. The test also checks that an entries object of the wrong device type is
        /// refused.
        /// </summary>
        [Fact]
        public void CommeterEncodeDecodeThroughLibraryAndMsx()
        {
            byte[] image = new byte[256];
            // The serial is written in BCD at 0xF0 and is expected back unchanged, since the model
            // never sets it.
            Bcd(20251234).CopyTo(image, 0xF0);
            image[0xF4] = 0x1F;
            // This byte, like the third byte of the record-info block below, is 3, the value the
            // test expects as the first firmware byte.
            image[0xF5] = 3;
            ConfigurationCommeter conf = new ConfigurationCommeter { Kind = 1794, DeviceDescription = "Lab", RecordMode = RecordTypeCommeterEnum.Manual, PressureOffset = -1.5 };
            ChannelCommeter ch = new ChannelCommeter(conf) { Number = 2, InputType = ConfTypes.Commeter.InputTypeEnum.DewPoint };
            ch.ServiceCalibration.ConstK = 1.125;
            conf.Channels.Add(ch);

            ConfigurationBuilderCommeter builder = new ConfigurationBuilderCommeter();
            Assert.True(builder.Encode(conf, ref image), builder.ErrorSummary.ToString());

            MSXEntriesCommeter entries = new MSXEntriesCommeter();
            entries.RecInfoBlock.Data = new byte[] { (byte)'R', (byte)'I', 3, 0, 0, 0, 0, 0 };
            entries.DevConfBlock.Data = image;
            ConfigurationCommeter decoded = new ConfigurationCommeter();
            Assert.True(builder.Decode(entries, decoded), builder.ErrorSummary.ToString());

            Assert.Equal(new byte[] { 0x20, 0x25, 0x12, 0x34 }, decoded.SerialNumber.Data);
            Assert.Equal(3, decoded.Firmware.Data[0]);
            Assert.Equal(1794, decoded.Kind);
            Assert.Equal("Lab", decoded.DeviceDescription);
            Assert.Equal(RecordTypeCommeterEnum.Manual, decoded.RecordMode);
            Assert.Equal(-1.5, decoded.PressureOffset);
            ChannelCommeter dc = Assert.Single(decoded.Channels);
            Assert.Equal(ConfTypes.Commeter.InputTypeEnum.DewPoint, dc.InputType);
            // Recording is not set on the channel, yet the test expects it true after decoding.
            Assert.True(dc.Recording);
            Assert.Equal(1.125, dc.ServiceCalibration.ConstK);

            // Passing RS-Logger entries to the Commeter builder must fail and add
            // InvalidEntriesType to its error summary, rather than throw.
            Assert.False(builder.Decode(new MSXEntriesRSLogger(), new ConfigurationCommeter()));
            Assert.Contains(ConfigurationBuilderCommeterErrorEnum.InvalidEntriesType, builder.ErrorSummary.Errors);
        }

        /// <summary>
        /// Runs twice, at start 0 and start 256, so that both encode and decode are shown to honour
        /// the offset.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(256)]
        public void SgxSensorEncodeDecode(int start)
        {
            ConfigurationSgxSensor conf = new ConfigurationSgxSensor { Kind = SgxSensorChannelHelper.KIND_BASE + 3, MsgSendingInterval = 10, PressureCorrection = -12, RecordMode = ConfTypes.SgxSensor.RecordModeEnum.rmContinuous };
            ChannelSgxSensor ch = new ChannelSgxSensor { Number = 1, Type = SgxSensorChannelTypeEnum.chanTemperature, Recording = true, DataFormat = 10, CableResistance = -0.5f };
            ch.Alarms[0].Enabled = true;
            ch.Alarms[0].Limit = 25.5f;
            conf.Channels.Add(ch);
            byte[] image = new byte[start + 512];
            // Byte 3 is written at start + 4 before encoding, matching the 3 added to KIND_BASE in
            // the model's Kind.
            image[start + 4] = 3;

            ConfigurationBuilderSgxSensor builder = new ConfigurationBuilderSgxSensor(null);
            ConfigurationBuilderError err;
            Assert.True(builder.Encode(conf, ref image, start, out err), err.ToString());
            ConfigurationSgxSensor decoded = new ConfigurationSgxSensor();
            Assert.True(builder.Decode(image, start, decoded, new FirmwareMelvitiaType(1, 4, 0, 0), out err), err.ToString());

            Assert.Equal(SgxSensorChannelHelper.KIND_BASE + 3, decoded.Kind);
            Assert.Equal(10, decoded.MsgSendingInterval);
            Assert.Equal(-12, decoded.PressureCorrection);
            Assert.Equal(ConfTypes.SgxSensor.RecordModeEnum.rmContinuous, decoded.RecordMode);
            // Only channel 1 is in the model, yet decoding is expected to yield channels numbered
            // 1, 2 and 4.
            Assert.Equal(new[] { 1, 2, 4 }, decoded.Channels.Select(c => (int)c.Number));
            Assert.True(decoded.Channels[0].Recording);
            Assert.True(decoded.Channels[0].Alarms[0].Enabled);
            Assert.Equal(25.5f, decoded.Channels[0].Alarms[0].Limit);
            Assert.Equal(-0.5f, decoded.Channels[0].CableResistance);
        }

        /// <summary>
        /// Builds a LoRa sensor image with the device-level encoder and decodes it through the
        /// configuration builder. This checks how the raw device fields map to the model.
        /// </summary>
        [Fact]
        public void LoraSensorDecode()
        {
            FirmwareMelvitiaType fw = new FirmwareMelvitiaType(1, 1, 0, 0);
            LoraSensorDeviceConfModel device = new LoraSensorDeviceConfModel
            {
                Kind = 12,
                SendInt = 10,
                Channels = new List<LoraSensorDeviceConfModel.Channel>
                {
                    new LoraSensorDeviceConfModel.Channel { ChNum = 1, ChON = true, Alarms = new List<LoraSensorDeviceConfModel.Alarm> { new LoraSensorDeviceConfModel.Alarm { AlNum = 1, On = true, Dir = true, IntVal = 85 } } },
                },
                ExtPt1000ProbeCfgs = new List<LoraSensorDeviceConfModel.ExtPt1000ProbeCfg>
                {
                    new LoraSensorDeviceConfModel.ExtPt1000ProbeCfg { ChNum = 1, Probe = 241, RCab = 12, CableL = 5, CableS = 25 },
                    new LoraSensorDeviceConfModel.ExtPt1000ProbeCfg { ChNum = 2, Probe = 240 },
                },
            };
            byte[] image = new byte[512];
            // Bcd(21000042) gives 0x21, 0x00, 0x00, 0x42. The kind byte 12 follows at offset 4.
            Bcd(21000042).CopyTo(image, 0);
            image[4] = 12;
            new LoraSensorDeviceConfEncDec().Encode(device, image, fw, true);

            ConfigurationLoraSensor decoded = new ConfigurationLoraSensor();
            ConfigurationBuilderError err;
            Assert.True(new ConfigurationBuilderLoraSensor(null).Decode(image, 0, decoded, fw, out err), err.ToString());

            Assert.Equal(new byte[] { 0x21, 0x00, 0x00, 0x42 }, decoded.SerialNumber.Data);
            Assert.Equal(LoraSensorChannelHelper.KIND_BASE + 12, decoded.Kind);
            Assert.Equal(10, decoded.MsgSendingInterval);
            // The device model lists one channel and two probe configs, but the decoded model is
            // expected to hold three channels.
            Assert.Equal(3, decoded.Channels.Count);
            ChannelLoraSensor c1 = decoded.Channels[0];
            Assert.True(c1.Recording);
            Assert.False(decoded.Channels[1].Recording);
            Assert.True(c1.Alarms[0].Enabled);
            Assert.Equal(ConfTypes.LoraSensor.AlarmDirectionEnum.Wideout, c1.Alarms[0].Direction);
            // The alarm's integer value 85 comes back as 8.5, one tenth of it. Likewise RCab 12
            // becomes the cable resistance 1.2 asserted below.
            Assert.Equal(8.5f, c1.Alarms[0].Limit);
            // The test expects probe code 241 to decode as OneWire cable correction, and probe
            // code 240, on channel 2, as Own.
            Assert.Equal(ConfTypes.LoraSensor.CableCorrectionModeEnum.OneWire, c1.CableCorrectionMode);
            Assert.Equal(1.2f, c1.CableResistance);
            Assert.Equal(ConfTypes.LoraSensor.CableCorrectionModeEnum.Own, decoded.Channels[1].CableCorrectionMode);
        }

        /// <summary>
        /// Encodes a DigiSond EEPROM image, then rewrites only the calibration block at offset 80.
        /// The decode must show the new calibration values alongside the untouched name, serial and
        /// backup fields.
        /// </summary>
        [Fact]
        public void DigiSondEncodeEncodeCalibDecode()
        {
            DigiSondConfiguration conf = new DigiSondConfiguration { DevName = "DigiSond T+RH", ManufSer = "MS-42", Kind = 4, CalibTK = 1.0025f, ProbeVersion = 2, BackupCalibTK = 1, BackupProbeVersion = 1 };
            conf.SerialNumber.Data = Bcd(30001234);
            DigiSondConfigurationBuilder builder = new DigiSondConfigurationBuilder();
            byte[] eeprom;
            builder.Encode(conf, out eeprom);
            // Encode creates the array itself through the out parameter, and it is 255 bytes long.
            Assert.Equal(255, eeprom.Length);

            conf.CalibTQ = 0.25f;
            conf.ProbeVersion = 3;
            builder.EncodeCalib(conf, ref eeprom, 80);
            // The calibration CRC covers the 18 bytes from 80 to 97 and sits high byte first at 98
            // and 99.
            ushort crc = Crc16.CalcCRC16(eeprom, 80, 18);
            Assert.Equal(new[] { (byte)(crc >> 8), (byte)crc }, eeprom.Skip(98).Take(2));

            DigiSondConfiguration decoded = new DigiSondConfiguration();
            builder.Decode(eeprom, decoded);
            Assert.Equal("DigiSond T+RH", decoded.DevName);
            Assert.Equal("MS-42", decoded.ManufSer);
            Assert.Equal(conf.SerialNumber.Data, decoded.SerialNumber.Data);
            Assert.Equal(4, decoded.Kind);
            Assert.Equal(1.0025f, decoded.CalibTK);
            Assert.Equal(0.25f, decoded.CalibTQ);
            Assert.Equal(3, decoded.ProbeVersion);
            // The backup calibration and probe version keep their original values because
            // EncodeCalib changed only the working calibration fields.
            Assert.Equal(1f, decoded.BackupCalibTK);
            Assert.Equal(1, decoded.BackupProbeVersion);
        }
    }
}
