/*
 * Runs the DigiSond probe round trip. A model is encoded into a 255-byte EEPROM, and the check
 * requires that length and a valid CRC on the blocks at 80 and 160. The EEPROM is then decoded and
 * compared. Changed calibration values are written back with EncodeCalib into the block at 80
 * only, and the check requires the new values, a valid CRC and the device name unchanged.
 */
using System;
using Melvitia.Configuration.Types.Sonds;
using Melvitia.ConfigurationBuilder.Sonds;
using Melvitia.Utils.CalcUtils;

namespace Melvitia.Configuration.Example
{
    internal static class DigiSondExample
    {
        // 8. DigiSond probe EEPROM: Encode, EncodeCalib, Decode
        public static void Run()
        {
            Console.WriteLine("== DigiSond probe (255-byte EEPROM)");
            DigiSondConfiguration conf = new DigiSondConfiguration
            {
                DevName = "DigiSond T+RH",
                ManufSer = "MS-2025-0042",
                Kind = 4,
                CalibTK = 1.0025f,
                CalibTQ = -0.15f,
                CalibRHK = 0.98f,
                CalibRHQ = 1.5f,
                ProbeVersion = 2,
                BackupCalibTK = 1,
                BackupCalibRHK = 1,
                BackupProbeVersion = 1,
            };
            conf.SerialNumber.Data = Program.SerialBcd(30001234);

            DigiSondConfigurationBuilder builder = new DigiSondConfigurationBuilder();
            byte[] eeprom;
            builder.Encode(conf, out eeprom);
            Program.Check("Encode -> " + eeprom.Length + " bytes, calibration CRC " + Program.Hex(eeprom, 98, 2) + ", backup CRC " + Program.Hex(eeprom, 178, 2),
                eeprom.Length == 255 && CrcOk(eeprom, 80) && CrcOk(eeprom, 160));

            DigiSondConfiguration decoded = new DigiSondConfiguration();
            builder.Decode(eeprom, decoded);
            Console.WriteLine("  Decode: \"" + decoded.DevName + "\", \"" + decoded.ManufSer + "\", SN " + Program.Hex(decoded.SerialNumber.Data, 0, 4) + ", kind " + decoded.Kind + ", T " + decoded.CalibTK + "/" + decoded.CalibTQ
                + ", RH " + decoded.CalibRHK + "/" + decoded.CalibRHQ + ", probe v" + decoded.ProbeVersion + ", backup v" + decoded.BackupProbeVersion);
            Program.Diff("Decode gives the encoded probe", conf, decoded);

            // Only CalibTQ and ProbeVersion change before EncodeCalib rewrites the block at offset
            // 80 of the existing eeprom.
            conf.CalibTQ = 0.25f;
            conf.ProbeVersion = 3;
            builder.EncodeCalib(conf, ref eeprom, 80);
            DigiSondConfiguration recal = new DigiSondConfiguration();
            builder.Decode(eeprom, recal);
            Program.Check("EncodeCalib(at 80) -> T offset " + recal.CalibTQ + ", probe v" + recal.ProbeVersion + ", calibration CRC " + Program.Hex(eeprom, 98, 2) + ", name kept \"" + recal.DevName + "\"",
                recal.CalibTQ == 0.25f && recal.ProbeVersion == 3 && CrcOk(eeprom, 80) && recal.DevName == conf.DevName);
        }

        private static bool CrcOk(byte[] data, int index)
        {
            // CRC16 over the 18 bytes from index, stored high byte first in the next two bytes;
            // for index 80 the data is bytes 80..97 and the CRC is 98..99 (a CRC 0x1234 gives
            // 0x12, 0x34), for 160 the CRC is 178..179.
            ushort crc = Crc16.CalcCRC16(data, index, 18);
            return data[index + 18] == (byte)(crc >> 8) && data[index + 19] == (byte)crc;
        }
    }
}
