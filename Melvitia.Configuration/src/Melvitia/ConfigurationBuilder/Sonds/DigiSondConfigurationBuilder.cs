using System;
using Melvitia.Configuration.Types.Sonds;
using Melvitia.StringUtils;
using Melvitia.Utils;
using Melvitia.Utils.CalcUtils;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.ConfigurationBuilder.Sonds
{
    public class DigiSondConfigurationBuilder
    {
        /// <summary>
        /// Encode input into aOutput
        /// </summary>
        /// <param name="aInput"></param>
        /// <param name="aOutput">is created with length of 255</param>
        public void Encode(DigiSondConfiguration aInput, out byte[] aOutput)
        {
            // Layout: 16-47 name, 48-63 manufacturer serial, 64-67 serial, 68 kind, 80-99
            // calibration with CRC, 160-179 backup with CRC; unused bytes stay zero.
            aOutput = new byte[255];

            // encode strings
            System.Text.Encoding.Default.GetBytes(aInput.DevName.PadRight(32, ' '), 0, 32, aOutput, 16);
            // The string is padded to 32 chars but only the first 16 are encoded, filling 48-63 up
            // to the serial number at 64.
            System.Text.Encoding.Default.GetBytes(aInput.ManufSer.PadRight(32, ' '), 0, 16, aOutput, 48);

            Array.Copy(aInput.SerialNumber.Data, 0, aOutput, 64, 4);

            aOutput[68] = aInput.Kind;

            this.EncodeCalib(aInput, ref aOutput, 80);

            // Now encode backup calibration data
            Array.Copy(BitConverter.GetBytes(aInput.BackupCalibTK), 0, aOutput, 160 + 0, 4);
            Array.Copy(BitConverter.GetBytes(aInput.BackupCalibTQ), 0, aOutput, 160 + 4, 4);
            Array.Copy(BitConverter.GetBytes(aInput.BackupCalibRHK), 0, aOutput, 160 + 8, 4);
            Array.Copy(BitConverter.GetBytes(aInput.BackupCalibRHQ), 0, aOutput, 160 + 12, 4);
            aOutput[176] = aInput.BackupProbeVersion;

            // CRC covers 160-177 and is written to 178-179.
            this.SetCrc16Bytes(aOutput, 160, 18);
        }

        /// <summary>
        /// Encode only calibration, including probe version and its CRC
        /// </summary>
        /// <param name="aInput"></param>
        /// <param name="aOutput">must be initialized long enough to hold the calibration from startIndex</param>
        /// <param name="startIndex">index, when to start copying bytes</param>
        public void EncodeCalib(DigiSondConfiguration aInput, ref byte[] aOutput, byte startIndex)
        {
            // startIndex is a byte, and aOutput needs 20 bytes from it: 17 data bytes plus the CRC
            // slot. With 80, the fields fill 80-96.
            Array.Copy(BitConverter.GetBytes(aInput.CalibTK), 0, aOutput, startIndex + 0, 4);
            Array.Copy(BitConverter.GetBytes(aInput.CalibTQ), 0, aOutput, startIndex + 4, 4);
            Array.Copy(BitConverter.GetBytes(aInput.CalibRHK), 0, aOutput, startIndex + 8, 4);
            Array.Copy(BitConverter.GetBytes(aInput.CalibRHQ), 0, aOutput, startIndex + 12, 4);
            aOutput[startIndex + 16] = aInput.ProbeVersion;

            // The CRC covers 18 bytes (80-97 for index 80), so byte 97 is included, and the CRC
            // goes to 98-99.
            this.SetCrc16Bytes(aOutput, startIndex, 18);
        }

        /// <summary>
        /// Decode configuration bytes into aOutput
        /// </summary>
        /// <param name="aInput">Should be 255 length according to specification</param>
        /// <param name="aOutput"></param>
        public void Decode(byte[] aInput, DigiSondConfiguration aOutput)
        {
            // Trailing NULs and then spaces are stripped, undoing the space padding added by
            // Encode.
            aOutput.DevName = aInput.GetTerminatedString(16, 32, 255).TrimEnd('\0').TrimEnd();
            aOutput.ManufSer = aInput.GetTerminatedString(48, 16, 255).TrimEnd('\0').TrimEnd();
            Array.Copy(aInput, 64, aOutput.SerialNumber.Data, 0, 4);
            aOutput.Kind = aInput[68];

            float value;
            uint undt;
            // A field whose bytes are not a VALID float keeps whatever value aOutput already held.
            if (aInput.BytesToFloat(80, out value, out undt) == FloatStateEnum.VALID) { aOutput.CalibTK = value; }
            if (aInput.BytesToFloat(84, out value, out undt) == FloatStateEnum.VALID) { aOutput.CalibTQ = value; }
            if (aInput.BytesToFloat(88, out value, out undt) == FloatStateEnum.VALID) { aOutput.CalibRHK = value; }
            if (aInput.BytesToFloat(92, out value, out undt) == FloatStateEnum.VALID) { aOutput.CalibRHQ = value; }
            // Offset 96 matches EncodeCalib's startIndex 80 plus 16.
            aOutput.ProbeVersion = aInput[96];

            if (aInput.BytesToFloat(160, out value, out undt) == FloatStateEnum.VALID) { aOutput.BackupCalibTK = value; }
            if (aInput.BytesToFloat(164, out value, out undt) == FloatStateEnum.VALID) { aOutput.BackupCalibTQ = value; }
            if (aInput.BytesToFloat(168, out value, out undt) == FloatStateEnum.VALID) { aOutput.BackupCalibRHK = value; }
            if (aInput.BytesToFloat(172, out value, out undt) == FloatStateEnum.VALID) { aOutput.BackupCalibRHQ = value; }
            aOutput.BackupProbeVersion = aInput[176];
        }

        /// <param name="aData"></param>
        /// <param name="aIndex">Index Start Position (inclusive)</param>
        /// <param name="length">Length of input to 'SetCrc16Bytes' (w.r.t. index)</param>
        private void SetCrc16Bytes(byte[] aData, int aIndex, int length)
        {
            var bytes = new byte[2];

            // Calculate CRC16 of given range
            var crc16 = Crc16.CalcCRC16(aData, aIndex, length);

            // copy into byte arrary and revert order
            bytes = BitConverter.GetBytes(crc16);
            // The CRC lands right after the covered range at aIndex+length, so aData needs
            // length+2 bytes from aIndex.
            Array.Reverse(bytes);

            // Copy bytes at index
            Array.Copy(bytes, 0, aData, aIndex + length, 2);
        }
    }
}
