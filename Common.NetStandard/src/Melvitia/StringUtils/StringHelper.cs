using System;
using System.Text;
using Melvitia.Exceptions;

namespace Melvitia.StringUtils
{
    public static class StringHelper
    {
        private const string INDENT = "  ";

        /// <summary>
        /// Device strings are single-byte: each byte is one character (Latin-1), so decoding and encoding round-trip.
        /// </summary>
        private static readonly Encoding deviceEncoding = Encoding.Latin1;

        /// <summary>
        /// Appends each line of text to sb, indented.
        /// </summary>
        public static void AppendWithIndent(this string text, StringBuilder sb)
        {
            sb.AppendTextWithIndent(text);
        }

        /// <summary>
        /// Appends each line of text, indented; returns sb for chaining.
        /// </summary>
        public static StringBuilder AppendTextWithIndent(this StringBuilder sb, string text)
        {
            if (text == null)
                return sb;
            // Normalizing \r\n first keeps Windows line ends from leaving a stray \r on each line;
            // a lone \r is kept.
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            int count = lines.Length;
            // A trailing line break splits into an empty last element, which is dropped so no
            // blank indented line is added. Empty text still yields one indented empty line.
            if ((count > 1) && (lines[count - 1].Length == 0))
                count--;
            for (int i = 0; i < count; i++)
                sb.Append(INDENT).AppendLine(lines[i]);
            return sb;
        }

        /// <summary>
        /// String of at most maxLen bytes from buffer[offset], ending before the first zero byte.
        /// </summary>
        public static string GetTerminatedString(this byte[] buffer, int offset, int maxLen)
        {
            return GetTerminatedString(buffer, offset, maxLen, (byte)0);
        }

        /// <summary>
        /// String of at most maxLen bytes from buffer[offset], ending before the first terminator byte.
        /// </summary>
        public static string GetTerminatedString(this byte[] buffer, int offset, int maxLen, byte terminator)
        {
            return GetTerminatedString(buffer, offset, maxLen, new byte[] { terminator });
        }

        /// <summary>
        /// String of at most maxLen bytes from buffer[offset], ending before the first byte that is one of terminators.
        /// </summary>
        public static string GetTerminatedString(this byte[] buffer, int offset, int maxLen, byte[] terminators)
        {
            // end is capped at the buffer length, so a maxLen past the end shortens the read
            // instead of throwing. Example: 41 42 00 43 with maxLen 4 gives "AB".
            int end = Math.Min(offset + maxLen, buffer.Length);
            int i = offset;
            while ((i < end) && (Array.IndexOf(terminators, buffer[i]) < 0))
                i++;
            return deviceEncoding.GetString(buffer, offset, i - offset);
        }

        /// <summary>
        /// Writes text into data[offset .. offset + maxLen - 1]: its bytes (cut to maxLen), the rest zeros.
        /// data grows when it is too short.
        /// </summary>
        public static void GetZeroTerminatedBytes(string text, ref byte[] data, int offset, int maxLen)
        {
            // data may be null or too short. A new or resized array comes back through ref, and
            // bytes outside the field are kept.
            if (data == null)
                data = new byte[offset + maxLen];
            else if (data.Length < offset + maxLen)
                Array.Resize(ref data, offset + maxLen);
            // Null text writes only zeros, and characters outside Latin-1 become '?'. Text of
            // maxLen bytes or more fills the field with no zero byte; GetTerminatedString with the
            // same maxLen still reads it back.
            byte[] bytes = deviceEncoding.GetBytes(text ?? string.Empty);
            int n = Math.Min(bytes.Length, maxLen);
            Array.Copy(bytes, 0, data, offset, n);
            Array.Clear(data, offset + n, maxLen - n);
        }

        /// <summary>
        /// Bytes data[index .. index + length - 1] as hexadecimal digits, e.g. "0A1BFF".
        /// </summary>
        public static string ByteArrayToString(this byte[] data, int index, int length)
        {
            // Two upper-case digits per byte with no separator; length 0 gives an empty string.
            return Convert.ToHexString(data, index, length);
        }

        public static string ExceptionToDebugStr(Exception exception)
        {
            return new ExcExplorer(exception).FullDebug;
        }
    }
}
