/*
 * Runs the Multilogger EEPROM round trip by sections with ConfigurationBuilderMultilogger. Model
 * builds a full configuration, and the image is sized to reach the end of the Channels_Set
 * section, with factory bytes written by hand into the global and factory data sections. The image
 * is encoded and decoded whole, then the global section is decoded with device times, and
 * re-encoding is checked to leave the image unchanged. The global section is edited alone with
 * EncodeEx/DecodeEx at its own offset, and DecodeForRecord reads the record view. All steps share
 * one image, so the edit made by EncodeEx is also in the image that DecodeForRecord reads.
 */
using System;
using System.Linq;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Builder.Multilogger;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.Multilogger;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.Configuration.Example
{
    internal static class MultiloggerExample
    {
        // 2. Multilogger: Encode/Decode by EEPROM sections, EncodeEx/DecodeEx, DecodeForRecord
        public static void Run()
        {
            Console.WriteLine("== Multilogger (EEPROM image, by sections)");
            FirmwareMelvitiaType fw = new FirmwareMelvitiaType(5, 3, 0, 0);
            ConfigurationMultiLogger conf = Model(fw);
            SectionAddressInfo all = EepromSectionPagesHelper.GetSectionAddressInfo(EepromSectionsEnum.eepromSectionV_Channels_Set);
            // Index plus Length of the Channels_Set section gives the byte just past its end.
            byte[] image = new byte[all.Index + all.Length];
            // the factory part of the global section: kind, dealer, model
            SectionAddressInfo global = EepromSectionPagesHelper.GetSectionAddressInfo(EepromSectionsEnum.eepromSectionV_Global_Conf);
            image[global.Index + 4] = (byte)conf.Kind;
            image[global.Index + 7] = conf.DealerID;
            // Written at fixed offsets from the section start: kind at +4, dealer at +7 and the
            // model's ASCII bytes from +8 on.
            System.Text.Encoding.ASCII.GetBytes(conf.Model).CopyTo(image, global.Index + 8);
            // and of the factory data section: the manufacture date
            DateTimeConverts.DateTimeToBytes(conf.ServiceInfo.ManufacturInfo.ManufactureDate, image, EepromSectionPagesHelper.GetSectionAddressInfo(EepromSectionsEnum.eepromSectionV_Factory_Data).Index + 48);

            ConfigurationBuilderMultilogger builder = new ConfigurationBuilderMultilogger(Program.Log);
            ConfigurationBuilderError err;
            // The calls labelled "all sections" pass eepromSectionV_Channels_Set and offset 0,
            // writing into the prefilled image.
            bool ok = builder.Encode(conf, image, 0, EepromSectionsEnum.eepromSectionV_Channels_Set, out err);
            Program.Check("Encode(all sections) -> " + image.Length + " bytes " + err, ok);

            ConfigurationMultiLogger decoded = new ConfigurationMultiLogger();
            ok = builder.Decode(image, 0, decoded, EepromSectionsEnum.eepromSectionV_Channels_Set, fw, out err);
            Program.Check("Decode(all sections): SN " + Program.Hex(decoded.SerialNumber.Data, 0, 4) + ", model " + decoded.Model + ", \"" + decoded.DeviceDescription + "\", "
                + decoded.Security.Users.Count + " user(s), e-mail server " + decoded.XPort.Email.Address + " " + err, ok);
            foreach (ChannelMultilogger ch in decoded.Channels)
                Console.WriteLine("    ch" + ch.Number + " input " + ch.Input + " type " + ch.Type.DataValue + " \"" + ch.Description + "\" [" + ch.PhysicalUnit + "], alarm 1 " + ch.Alarms[0].Enabled + " " + ch.Alarms[0].Direction
                    + " " + ch.Alarms[0].Limit + ", e-mail to " + string.Join(",", ch.Alarms[0].AlarmEmailSending.SendOnBeginning.Select(r => r.Address)));
            Program.Diff("Decode gives the encoded model", conf, decoded);

            DateTime deviceTime = new DateTime(2026, 4, 5, 6, 7, 8);
            ConfigurationMultiLogger timed = new ConfigurationMultiLogger();
            // The check requires this overload to set DeviceTime to exactly the given device time
            // and to report LowVoltage; the system time is one second later.
            ok = builder.Decode(image, 0, timed, EepromSectionsEnum.eepromSectionV_Global_Conf, deviceTime, deviceTime.AddSeconds(1), true, fw, out err);
            Program.Check("Decode(global section) with times: device time " + timed.DeviceTime.ToString("s") + ", low voltage " + timed.LowVoltage + ", \"" + timed.DeviceDescription + "\"",
                ok && timed.DeviceTime == deviceTime && timed.LowVoltage);

            // A copy, so the comparison shows whether encoding the decoded model rewrites any
            // byte.
            byte[] again = (byte[])image.Clone();
            builder.Encode(decoded, again, 0, EepromSectionsEnum.eepromSectionV_Channels_Set, out err);
            Program.Check("Encode(Decode(image)) into the image leaves it as it was", again.SequenceEqual(image));

            // one section on its own, at its place in the image
            ConfigurationMultiLogger edited = new ConfigurationMultiLogger();
            // Section values are combined with |, so only the global and user sections are decoded
            // into edited.
            builder.Decode(image, 0, edited, EepromSectionsEnum.eepromSectionV_Global_Conf | EepromSectionsEnum.eepromSectionV_SEC_Users_Set, fw, out err);
            edited.DeviceDescription = "Warehouse B";
            ConfigurationBuilderMultiloggerError exErr = new ConfigurationBuilderMultiloggerError();
            // Offset global.Index writes the global section at its own place in the image; exErr
            // is shared by both calls, so the check sees errors from either.
            builder.EncodeEx(edited, image, global.Index, EepromSectionsEnum.eepromSectionV_Global_Conf, exErr);
            ConfigurationMultiLogger globalOnly = new ConfigurationMultiLogger();
            builder.DecodeEx(image, global.Index, globalOnly, EepromSectionsEnum.eepromSectionV_Global_Conf, exErr);
            // TimeZone was not edited, so it must survive the section round trip with the value 8
            // from Model.
            Program.Check("EncodeEx/DecodeEx(global section): \"" + globalOnly.DeviceDescription + "\", time zone " + globalOnly.TimeZone.DataValue + " " + exErr,
                !exErr.IsError && globalOnly.DeviceDescription == "Warehouse B" && globalOnly.TimeZone.DataValue == conf.TimeZone.DataValue);

            ConfigurationMultiLogger forRecord = new ConfigurationMultiLogger();
            ConfigurationBuilderMultiloggerError recErr;
            // DecodeForRecord takes no offset or section list, and the check compares ConfNumber
            // and the first channel's description with the model.
            ok = builder.DecodeForRecord(image, forRecord, out recErr);
            Program.Check("DecodeForRecord: switched on " + forRecord.SwitchedOn + ", conf number " + forRecord.ConfNumber + ", \"" + forRecord.DeviceDescription + "\", " + forRecord.Channels.Count + " channels " + recErr,
                ok && forRecord.ConfNumber == conf.ConfNumber && forRecord.Channels[0].Description == "Hall");
        }

        /// <summary>
        /// Builds the Multilogger model used by Run: device and security settings with one
        /// administrator, one input, calibration and service data for 7 inputs, network and e-mail
        /// settings, and one channel whose first alarm sends e-mail to the single recipient. Run
        /// reads its Kind, DealerID, Model and manufacture date to prefill the image.
        /// </summary>
        private static ConfigurationMultiLogger Model(FirmwareMelvitiaType fw)
        {
            ConfigurationMultiLogger conf = new ConfigurationMultiLogger
            {
                Firmware = fw,
                Kind = 3,
                DevKind = 3,
                DealerID = 2,
                Model = "MS6D",
                AlarmOutIncluded = true,
                DeviceDescription = "Warehouse",
                SwitchedOn = true,
                ConfNumber = 5,
                RecordOn = true,
                MenuPIN = 4321,
                GeneralAlarmAcoustic = true,
                GeneralAlarmAlarmOut = true,
                GeneralAlarmLED = true,
                DelayedStartTime = new DateTime(2026, 1, 1, 6, 0, 0),
                CalibrationExpiration = new DateTime(2027, 1, 1),
            };
            conf.SerialNumber.Data = Program.SerialBcd(15001234);
            conf.TimeZone.Enabled = true;
            conf.TimeZone.DataValue = 8;
            conf.RecordInterval.DataValue = 6;

            conf.Security.Enabled = true;
            User admin = new User(conf) { Name = "admin", Pin = 1234 };
            admin.UserPermissions.Permission = UserPermissionsEnum.Administrator | UserPermissionsEnum.CalibratorOfDevice;
            admin.Password[0] = 0x11;
            conf.Security.Users.Add(admin);

            DeviceInput input = new DeviceInput(conf) { Number = 1, Description = "Probe A" };
            input.Input.DataValue = 2;
            input.Probe.DataValue = 3;
            conf.Inputs.Add(input);

            // factory calibration and service data of the 7 inputs
            conf.CalibConsts = new CalibrationConstants(conf) { PressureHW = 1 };
            // ServiceInfo is replaced here, so the manufacture date must be set after this line,
            // or it would be lost.
            conf.ServiceInfo = new ServiceInformation(conf) { CalibrationDate = new DateTime(2025, 6, 1) };
            conf.ServiceInfo.ManufacturInfo.ManufactureDate = new DateTime(2025, 5, 20);
            // All 7 inputs get the same A-point calibration, and only the first four (i < 4) get
            // nonzero B-point values.
            for (int i = 0; i < 7; i++)
            {
                conf.CalibConsts.Inputs.Add(new InputCalibrationConstants(conf) { CalA_K = 1.5f, CalA_Q = -0.25f, CalB_K = i < 4 ? 1 : 0 });
                conf.ServiceInfo.Inputs.Add(new InputServiceInformation(conf) { Value1_A = -20, ADC1_A = 1200, Value2_A = 80, ADC2_A = 64000, Value2_B = i < 4 ? 50 : 0, ADC2_B = i < 4 ? 30000u : 0 });
            }

            conf.XPort.IPAddr = "192.168.1.20";
            conf.XPort.NetMask = "255.255.255.0";
            conf.XPort.Email.Enabled = true;
            conf.XPort.Email.Address = "smtp.example.com";
            conf.XPort.Email.Port = 25;
            // The same recipient object goes into the e-mail recipient list and into the alarm's
            // SendOnBeginning list below, which links the alarm to that recipient.
            MsgRecipient duty = new MsgRecipient(conf, MsgSendingType.Email) { ID = 0, Address = "alarm@example.com", Alias = "Duty", Enabled = true };
            conf.XPort.Email.Recipients.Add(duty);

            // Input = 1 is the same number as the DeviceInput added above, and the description
            // "Hall" is what the DecodeForRecord check in Run expects.
            ChannelMultilogger ch = new ChannelMultilogger(1, conf) { Input = 1, Measuring = true, Recording = true, Description = "Hall", PhysicalUnit = "C", Decimals = 1 };
            ch.Type.DataValue = 1;
            ch.Alarms[0].Enabled = true;
            ch.Alarms[0].Limit = 30;
            ch.Alarms[0].AlarmEmailSending.SendOnBeginning.Add(duty);
            conf.Channels.Add(ch);
            return conf;
        }
    }
}
