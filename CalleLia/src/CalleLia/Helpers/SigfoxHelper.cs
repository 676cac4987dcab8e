/*
 * Builds a Sigfox key identifier as hex text from one to four bytes, and tests whether a sample
 * value marks missing data.
 */
using System;
using System.Text;
using Melvitia.Utils.ConvertUtils;

namespace CalleLia.Helpers
{
    public class SigfoxHelper
    {
        public static string GetKeyIdent(byte[] arr)
        {
            if (arr.Length < 1 || arr.Length > 4) throw new ArgumentOutOfRangeException(nameof(arr), "Sigfox KeyIdent as array must be of length 1..4.");
            StringBuilder sb = new StringBuilder();
            // Leading zero bytes are skipped, so only bytes from the first non-zero one onward are
            // appended. Any leading '0' characters are then trimmed from the text.
            foreach (var x in arr) if (x != 0 || sb.Length != 0) sb.Append(Hexa.ByteToString(x));
            if (sb.Length == 0) throw new ArgumentException("Argument arr has all bytes set to zero.");
            return sb.ToString().TrimStart('0');
        }

        /// <summary>
        /// True only when error is set and the value truncates to 100 or 101. For example, 100.7
        /// counts and 99.9 does not.
        /// </summary>
        public static bool IsSampleValueNotAvailable(bool error, double val)
        {
            return error && ((int)val == 100 || (int)val == 101);
        }
    }
}
