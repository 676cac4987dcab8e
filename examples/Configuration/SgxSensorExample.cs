/*
 * Builds an SGX sensor model whose channels come from SgxSensorChannelHelper for the chosen kind,
 * with two alarms each. It writes the factory fields into a 512-byte image by hand, lets
 * ConfigurationBuilderSgxSensor encode the model into that same array, then decodes it into a
 * fresh model and compares the two. The firmware object is shared by the model and the Decode
 * call.
 */
using System;
using System.Linq;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Builder.SgxSensor;
using Melvitia.Configuration.Types.SgxSensor;
using Melvitia.Types;

namespace Melvitia.Configuration.Example
{
    internal static class SgxSensorExample
    {
        // 5. SGX (Sigfox) sensor: Encode/Decode
        public static void Run()
        {
            Console.WriteLine("== SGX sensor (512-byte configuration)");
            FirmwareMelvitiaType fw = new FirmwareMelvitiaType(1, 4, 0, 0);
            ConfigurationSgxSensor conf = new ConfigurationSgxSensor
            {
                Firmware = fw,
                Kind = SgxSensorChannelHelper.KIND_BASE + 3,
                DevKind = 3,
                CustomerID = 9,
                SigfoxModulID = 0x0012ABCD,
                PressureCorrection = -12,
                RecordMode = RecordModeEnum.rmContinuous,
                MeasInterval = SgxSensorMeasurementIntervalEnum.t10s,
                MsgSendingEnabled = true,
                RemoteSettingsEnabled = true,
                TransmitterPerformance = 3,
                MsgSendingInterval = 10,
            };
            conf.SerialNumber.Data = Program.SerialBcd(19000123);
            conf.BoardSN.Data = Program.SerialBcd(88000001);
            // Numbers 1 to 4 are tried; a number the kind maps to chanNone is skipped, so the
            // channel count depends on Kind.
            for (byte n = 1; n <= 4; n++)
            {
                SgxSensorChannelTypeEnum type = SgxSensorChannelHelper.GetChannelType(conf.Kind, n);
                if (type == SgxSensorChannelTypeEnum.chanNone)
                    continue;
                // DataFormat is set in the initializer, so the next line can derive Decimals from
                // it.
                ChannelSgxSensor ch = new ChannelSgxSensor { Number = n, Type = type, Recording = true, DataFormat = SgxSensorChannelHelper.GetChannelValuesFormat(type) };
                ch.Decimals = SgxSensorChannelHelper.GetChannelDecimals(ch.DataFormat);
                ch.BinaryInputType = BinaryInputTypeEnum.Second;
                ch.CableCorrectionMode = CableCorrectionModeEnum.ccmNone;
                ch.ServiceAdjustment.CalibConstK = 1;
                // Each channel gets two alarms: alarm 0 Up at 25.5 and alarm 1 Down at -5, both
                // with hysteresis 5 and delay 2. Only channel 1 has them enabled, and each alarm
                // copies the channel's DataFormat.
                for (int a = 0; a < 2; a++)
                {
                    ch.Alarms[a].DataFormat = ch.DataFormat;
                    ch.Alarms[a].Enabled = n == 1;
                    ch.Alarms[a].Direction = a == 0 ? AlarmDirectionEnum.Up : AlarmDirectionEnum.Down;
                    ch.Alarms[a].Limit = a == 0 ? 25.5f : -5;
                    ch.Alarms[a].Hysteresis = 5;
                    ch.Alarms[a].Delay = 2;
                }
                conf.Channels.Add(ch);
            }

            // the factory part: serial number, kind, board serial number, customer, Sigfox module id
            byte[] image = new byte[512];
            // Factory layout: serial number at 0, DevKind at 4, board serial number at 8, customer
            // ID (9) at 12, module ID at 128.
            conf.SerialNumber.Data.CopyTo(image, 0);
            image[4] = (byte)conf.DevKind;
            conf.BoardSN.Data.CopyTo(image, 8);
            image[12] = conf.CustomerID;
            image[128] = 0x00; image[129] = 0x12; image[130] = 0xAB; image[131] = 0xCD;

            ConfigurationBuilderSgxSensor builder = new ConfigurationBuilderSgxSensor(Program.Log);
            ConfigurationBuilderError err;
            // Encode writes into the pre-filled array at offset 0, so the factory bytes above are
            // already in place.
            bool ok = builder.Encode(conf, ref image, 0, out err);
            Program.Check("Encode -> " + image.Length + " bytes " + err, ok);

            ConfigurationSgxSensor decoded = new ConfigurationSgxSensor();
            // Decodes from offset 0 with the same firmware object used for encoding.
            ok = builder.Decode(image, 0, decoded, fw, out err);
            Program.Check("Decode: SN " + Program.Hex(decoded.SerialNumber.Data, 0, 4) + ", kind " + decoded.Kind + ", module " + decoded.SigfoxModulID.ToString("X8") + ", " + decoded.RecordMode + ", "
                + decoded.MeasInterval + ", sending every " + decoded.MsgSendingInterval + ", pressure correction " + decoded.PressureCorrection + " " + err, ok);
            foreach (ChannelSgxSensor ch in decoded.Channels)
                Console.WriteLine("    ch" + ch.Number + " " + ch.Type + " rec " + ch.Recording + ", alarms " + string.Join(", ", ch.Alarms.Select(a => a.Enabled + " " + a.Direction + " " + a.Limit)));
            Program.Diff("Decode gives the encoded model", conf, decoded);
        }
    }
}
