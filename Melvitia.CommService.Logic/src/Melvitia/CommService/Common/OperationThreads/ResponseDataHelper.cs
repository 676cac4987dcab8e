using System;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads
{
    /// <summary>
    /// Decoding helpers shared by the response data classes built from device bytes.
    /// </summary>
    internal static class ResponseDataHelper
    {
        /// <summary>
        /// Byte at index, 0 when the device sent a shorter answer.
        /// </summary>
        public static byte ByteAt(byte[] data, int index)
        {
            // Only the upper end is guarded; a negative index still throws.
            return index < data.Length ? data[index] : (byte)0;
        }

        /// <summary>
        /// Copy of length bytes from offset, zero-filled past the end of data.
        /// </summary>
        public static byte[] Slice(byte[] data, int offset, int length)
        {
            byte[] result = new byte[length];
            // An offset at or past the end leaves all zeros. For example, with 18 bytes, offset 12
            // and length 8, 6 bytes are copied and the last 2 stay zero.
            if (offset < data.Length)
                Array.Copy(data, offset, result, 0, Math.Min(length, data.Length - offset));
            return result;
        }

        /// <summary>
        /// RTC value in the format WriteRTCHelper.PrepareWriteRtcData writes (7 BCD bytes from offset):
        /// +0 second, +1 minute, +2 hour, +3 day of month, +4 day of week (ignored), +5 month, +6 year - 2000.
        /// </summary>
        public static DateTime BcdRtcToDateTime(byte[] data, int offset)
        {
            // Unlike ByteAt and Slice, nothing is zero-filled here, so data needs offset + 7
            // bytes. A field outside DateTime ranges (month 0, say) makes the constructor throw.
            // Byte +4 is not read.
            return new DateTime(2000 + Numerics.BcdToInt(data[offset + 6]), Numerics.BcdToInt(data[offset + 5]),
                Numerics.BcdToInt(data[offset + 3]), Numerics.BcdToInt(data[offset + 2]), Numerics.BcdToInt(data[offset + 1]),
                Numerics.BcdToInt(data[offset]));
        }
    }
}
