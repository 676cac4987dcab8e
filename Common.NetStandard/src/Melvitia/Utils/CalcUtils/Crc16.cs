namespace Melvitia.Utils.CalcUtils
{
    /// <summary>
    /// CRC-16-CCITT: polynomial 0x1021, most significant bit first, no final XOR; from 0xFFFF by default.
    /// This is the CRC that the MSP430 BSL computes for its "CRC check" command and that the configuration pages carry.
    /// </summary>
    public static class Crc16
    {
        private const ushort INIT = 0xFFFF;

        public static ushort CalcCRC16(byte[] data, int index, int length)
        {
            return CalcCRC16WithInit(INIT, data, index, length);
        }

        public static ushort CalcCRC16WithInit(ushort init, byte[] data, int index, int length)
        {
            ushort crc = init;
            // length 0 returns init unchanged.
            for (int i = index; i < index + length; i++)
            {
                // A table-free byte step for polynomial 0x1021; the shifts 12, 5 and 0 are its
                // terms x^12, x^5 and 1. With init 0xFFFF, "123456789" gives 0x29B1.
                int x = ((crc >> 8) ^ data[i]) & 0xFF;
                x ^= x >> 4;
                crc = (ushort)((crc << 8) ^ (x << 12) ^ (x << 5) ^ x);
            }
            return crc;
        }
    }
}
