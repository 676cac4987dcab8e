/*
 * Runs a decode-only test for the LoRa sensor. A device-level model is built, the factory fields
 * are written into a 512-byte image by hand, and LoraSensorDeviceConfEncDec encodes the rest.
 * ConfigurationBuilderLoraSensor then decodes the image into a ConfigurationLoraSensor with the
 * same firmware. The final check compares the decoded values with those of the device model.
 */
using System;
using System.Linq;
using Common.NetStandard.DeviceSpecific.LoraSensor.DeviceConf;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Builder.LoraSensor;
using Melvitia.Configuration.Types.LoraSensor;
using Melvitia.Types;

namespace Melvitia.Configuration.Example
{
    internal static class LoraSensorExample
    {
        // 6. LoRa sensor: Decode (of an image made by LoraSensorDeviceConfEncDec)
        public static void Run()
        {
            Console.WriteLine("== LoRa sensor (512-byte configuration, decode only)");
            FirmwareMelvitiaType fw = new FirmwareMelvitiaType(1, 1, 0, 0);
            LoraSensorDeviceConfModel device = new LoraSensorDeviceConfModel
            {
                SerNum = 21000042,
                Kind = 12,
                ProductID = 77000001,
                CustID = 3,
                SendInt = 10,
                Channels = new System.Collections.Generic.List<LoraSensorDeviceConfModel.Channel>(),
                ExtPt1000ProbeCfgs = new System.Collections.Generic.List<LoraSensorDeviceConfModel.ExtPt1000ProbeCfg>(),
            };
            // Three channels, with channel 2 switched off; only channel 1 has its two alarms
            // enabled, one with Dir true at 85 and one with Dir false at -20.
            for (byte n = 1; n <= 3; n++)
            {
                device.Channels.Add(new LoraSensorDeviceConfModel.Channel
                {
                    ChNum = n,
                    ChON = n != 2,
                    Alarms = new System.Collections.Generic.List<LoraSensorDeviceConfModel.Alarm>
                    {
                        new LoraSensorDeviceConfModel.Alarm { AlNum = 1, On = n == 1, Dir = true, IntVal = 85, Hyst = 5, Del = 1 },
                        new LoraSensorDeviceConfModel.Alarm { AlNum = 2, On = n == 1, Dir = false, IntVal = -20, Hyst = 5, Del = 1 },
                    },
                });
            }
            device.ExtPt1000ProbeCfgs.Add(new LoraSensorDeviceConfModel.ExtPt1000ProbeCfg { ChNum = 1, Probe = 241, RCab = 12, CableL = 5, CableS = 25 });
            device.ExtPt1000ProbeCfgs.Add(new LoraSensorDeviceConfModel.ExtPt1000ProbeCfg { ChNum = 2, Probe = 240, RCab = 3, CableL = 0, CableS = 0 });

            // Serial number at 0, kind at 4, product ID at 8 and customer ID at 12 are placed
            // before Encode fills in the rest of the same array.
            byte[] image = new byte[512];
            Program.SerialBcd(device.SerNum).CopyTo(image, 0);
            image[4] = device.Kind;
            Program.SerialBcd(device.ProductID).CopyTo(image, 8);
            image[12] = device.CustID;
            new LoraSensorDeviceConfEncDec().Encode(device, image, fw, true);

            ConfigurationLoraSensor decoded = new ConfigurationLoraSensor();
            ConfigurationBuilderError err;
            // Decodes from offset 0 with the firmware used for encoding; err carries the builder's
            // error report, which is printed with the check.
            bool ok = new ConfigurationBuilderLoraSensor(Program.Log).Decode(image, 0, decoded, fw, out err);
            Program.Check("Decode: SN " + Program.Hex(decoded.SerialNumber.Data, 0, 4) + ", board " + Program.Hex(decoded.BoardSN.Data, 0, 4) + ", kind " + decoded.Kind + ", customer " + decoded.CustomerID
                + ", sending every " + decoded.MsgSendingInterval + " " + err, ok);
            foreach (ChannelLoraSensor ch in decoded.Channels)
                Console.WriteLine("    ch" + ch.Number + " " + ch.Type + " rec " + ch.Recording + ", cable " + ch.CableCorrectionMode + " " + ch.CableResistance + " ohm " + ch.CableLength + " m " + ch.CableCross + " mm2, alarms "
                    + string.Join(", ", ch.Alarms.Select(a => a.Enabled + " " + a.Direction + " " + a.Limit)));
            ChannelLoraSensor c1 = decoded.Channels.FirstOrDefault(c => c.Number == 1);
            // The expected numbers show the mapping: kind 12 becomes KIND_BASE + 12, alarm values
            // 85 and -20 become limits 8.5 and -2, and cable value 12 becomes 1.2 ohm. Channels[1]
            // is channel 2, which is off, and c1 is tested for null before its alarms are indexed.
            Program.Check("Decode gives the device values", decoded.SerialNumber.Data.SequenceEqual(Program.SerialBcd(21000042)) && decoded.Kind == LoraSensorChannelHelper.KIND_BASE + 12
                && decoded.Channels.Count == 3 && !decoded.Channels[1].Recording && c1 != null && c1.Alarms[0].Enabled && c1.Alarms[0].Limit == 8.5f && c1.Alarms[1].Limit == -2f
                && c1.CableCorrectionMode == CableCorrectionModeEnum.OneWire && c1.CableResistance == 1.2f && decoded.Channels[1].CableCorrectionMode == CableCorrectionModeEnum.Own);
        }
    }
}
