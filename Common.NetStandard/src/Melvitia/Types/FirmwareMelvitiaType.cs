using System;

namespace Melvitia.Types
{
    /// <summary>
    /// Firmware version of a device: 4 bytes, the first two are the major and minor numbers.
    /// </summary>
    public class FirmwareMelvitiaType
    {
        public FirmwareMelvitiaType(byte b0, byte b1, byte b2, byte b3)
        {
            Data = new byte[] { b0, b1, b2, b3 };
        }

        /// <summary>
        /// The first 4 bytes of data (missing ones are 0).
        /// </summary>
        public FirmwareMelvitiaType(byte[] data)
        {
            Data = new byte[4];
            Array.Copy(data, Data, Math.Min(4, data.Length));
        }

        public byte[] Data { get; private set; }

        public override string ToString()
        {
            // Each byte is printed in decimal, not hex: 0x0A prints as 10.
            return string.Format("{0}.{1}.{2}.{3}", Data[0], Data[1], Data[2], Data[3]);
        }
    }
}
