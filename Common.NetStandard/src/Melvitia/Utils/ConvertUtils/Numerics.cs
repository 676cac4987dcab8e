using System;
using System.Globalization;

namespace Melvitia.Utils.ConvertUtils
{
    /// <summary>
    /// BCD, bit, byte-order and float conversions of device data.
    /// Multi-byte BCD values (BcdToInt, IntToBcd) keep the lowest two digits in the first byte;
    /// serial numbers (BcdSnToInt) come from the devices with the highest digits first.
    /// </summary>
    public static class Numerics
    {
        /// <summary>
        /// Serial number held in 4 BCD bytes, highest digits first: 12 34 56 78 -> 12345678.
        /// </summary>
        public static int BcdSnToInt(byte[] data, int index)
        {
            int result = 0;
            for (int i = 0; i < 4; i++)
                result = result * 100 + BcdToInt(data[index + i]);
            return result;
        }

        /// <summary>
        /// Two BCD digits: 0x59 -> 59.
        /// </summary>
        public static byte BcdToInt(byte bcd)
        {
            // Nibbles above 9 are not checked: 0xFF gives 15*10+15 = 165, with no exception.
            return (byte)(((bcd >> 4) & 0x0F) * 10 + (bcd & 0x0F));
        }

        /// <summary>
        /// length BCD bytes from data[index], lowest two digits first: 78 56 34 12 -> 12345678.
        /// </summary>
        public static int BcdToInt(byte[] data, int index, int length)
        {
            int result = 0;
            // Five or more bytes can exceed the int range; unchecked arithmetic (the C# default)
            // then wraps without an error.
            for (int i = length - 1; i >= 0; i--)
                result = result * 100 + BcdToInt(data[index + i]);
            return result;
        }

        /// <summary>
        /// Two lowest decimal digits of value as one BCD byte: 59 -> 0x59.
        /// </summary>
        public static byte IntToBcd(int value)
        {
            // The sign is dropped and only the last two digits are kept: -123 gives 0x23.
            value = Math.Abs(value) % 100;
            return (byte)(((value / 10) << 4) | (value % 10));
        }

        /// <summary>
        /// value as length BCD bytes into dest[index], lowest two digits first (the reverse of BcdToInt(byte[], int, int)).
        /// </summary>
        public static void IntToBcd(int value, byte[] dest, int index, int length)
        {
            // Digits beyond length bytes are lost: 123456 with length 2 gives 56 34.
            value = Math.Abs(value);
            for (int i = 0; i < length; i++)
            {
                dest[index + i] = IntToBcd(value % 100);
                value /= 100;
            }
        }

        /// <summary>
        /// The 4 bytes of value, most significant first when bigEndian.
        /// </summary>
        public static byte[] IntToBytes(int value, bool bigEndian)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            // The bytes are reversed only when the requested order differs from the machine's
            // order.
            if (bigEndian == BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// The 4 bytes of value, most significant first.
        /// </summary>
        public static byte[] GetBytesBigEndian(this uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// Sets (value true) or clears bit number bit (0 = least significant) of b.
        /// </summary>
        public static void SetBit(ref byte b, int bit, bool value)
        {
            if (value)
                b = (byte)(b | (1 << bit));
            else
                b = (byte)(b & ~(1 << bit));
        }

        /// <summary>
        /// Bit number bit (0 = least significant) of b.
        /// </summary>
        public static bool GetBit(byte b, int bit)
        {
            return (b & (1 << bit)) != 0;
        }

        /// <summary>
        /// IEEE 754 single stored little-endian (as the MSP430 stores it) at data[index].
        /// </summary>
        /// <param name="value">The number; 0 when the state is not Normal.</param>
        /// <param name="rawValue">The 4 bytes as an unsigned integer, whatever the state.</param>
        public static FloatStateEnum BytesToFloat(this byte[] data, int index, out float value, out uint rawValue)
        {
            rawValue = (uint)(data[index] | (data[index + 1] << 8) | (data[index + 2] << 16) | (data[index + 3] << 24));
            return RawToFloat(rawValue, out value);
        }

        internal static FloatStateEnum RawToFloat(uint rawValue, out float value)
        {
            // The bits are reinterpreted, not converted. 0x7F800000 is PositiveInfinity,
            // 0xFF800000 is NegativeInfinity, and any all-ones exponent with a nonzero fraction is
            // NaN.
            float f = BitConverter.Int32BitsToSingle((int)rawValue);
            value = 0f;
            if (float.IsNaN(f))
                return FloatStateEnum.NaN;
            if (float.IsPositiveInfinity(f))
                return FloatStateEnum.PositiveInfinity;
            if (float.IsNegativeInfinity(f))
                return FloatStateEnum.NegativeInfinity;
            value = f;
            return FloatStateEnum.Normal;
        }

        /// <summary>
        /// Net mask as the number of host bits (as the XPort stores it): "255.255.255.0" -> 8.
        /// </summary>
        public static byte NetMaskIPToHostByte(string netMask)
        {
            string[] parts = netMask.Trim().Split('.');
            if (parts.Length != 4)
                throw new FormatException(string.Format("Invalid net mask: {0}", netMask));
            uint mask = 0;
            foreach (string part in parts)
                mask = (mask << 8) | byte.Parse(part, CultureInfo.InvariantCulture);
            byte hostBits = 0;
            while ((hostBits < 32) && ((mask & (1u << hostBits)) == 0))
                hostBits++;
            if ((hostBits < 32) && ((~mask >> hostBits) != 0))
                throw new FormatException(string.Format("Net mask is not contiguous: {0}", netMask));
            return hostBits;
        }

        /// <summary>
        /// Number of host bits as a net mask: 8 -> "255.255.255.0".
        /// </summary>
        public static string NetMaskHostByteToIPString(byte hostBits)
        {
            uint mask = (hostBits >= 32) ? 0u : (0xFFFFFFFFu << hostBits);
            return string.Format("{0}.{1}.{2}.{3}", (mask >> 24) & 0xFF, (mask >> 16) & 0xFF, (mask >> 8) & 0xFF, mask & 0xFF);
        }
    }

    /// <summary>
    /// Extension forms of the Numerics bit helpers (data[i].SetBit(...), b.GetBit(...)). They are apart from Numerics because
    /// callers also call Numerics.SetBit/GetBit by their simple names through "using static", which does not reach extension methods.
    /// </summary>
    public static class NumericsBitExtensions
    {
        /// <summary>
        /// ref this needs a variable or array element as the receiver: data[i].SetBit(0, true)
        /// changes data[i] itself.
        /// </summary>
        public static void SetBit(ref this byte b, int bit, bool value)
        {
            Numerics.SetBit(ref b, bit, value);
        }

        public static bool GetBit(this byte b, int bit)
        {
            return Numerics.GetBit(b, bit);
        }
    }
}
