/*
 * Decodes data that is Base64 twice over: the outer layer decodes to text containing a "base64,"
 * marker, and everything after the first marker is decoded again into the returned bytes. Search
 * finds where the marker starts by comparing bytes.
 */
using System;
using System.Text;

namespace Common.NetStandard.Utils.StringUtils
{
    public static class Base64Helper
    {
        static string EM_NO_BASE64_TAG = "Invalid input data: Cannot find \"base64\" tag.";
        static readonly byte[] BYTES_DATA_HEAD_PATTERN = Encoding.ASCII.GetBytes("base64,");

        /// <summary>
        /// Linear scan; after a partial match fails it restarts one past where that partial match
        /// began, and res tracks that start. For source xbase64,AAA it returns 1; if the pattern is
        /// absent it returns -1.
        /// </summary>
        static int Search<T>(T[] source, T[] pattern) where T : IComparable
        {
            var i = 0;
            var j = 0;
            var res = 0;
            while (i < source.Length && j < pattern.Length)
            {
                if (source[i].CompareTo(pattern[j]) == 0)
                {
                    i++;
                    j++;
                }
                else
                {
                    if (j > 0)
                    {
                        i = i - j;
                        j = 0;
                    }

                    i++;
                    res = i;
                }
            }
            var isFound = (j == pattern.Length);
            return (isFound) ? res : -1;
        }
        /// <summary>
        /// Null or empty input returns null. A missing marker throws ArgumentException, and invalid
        /// Base64 at either stage throws from Convert.FromBase64String.
        /// </summary>
        public static byte[] DecodeAsBytes(string base64Data)
        {
            byte[] res = null;
            if (!string.IsNullOrEmpty(base64Data))
            {
                var data = Convert.FromBase64String(base64Data);
                var ix = Search<byte>(data, BYTES_DATA_HEAD_PATTERN);
                if (ix >= 0)
                {
                    ix += BYTES_DATA_HEAD_PATTERN.Length;
                    res = Convert.FromBase64String(Encoding.UTF8.GetString(data, ix, data.Length - ix));
                }
                else
                {
                    throw new ArgumentException(EM_NO_BASE64_TAG);
                }
            }
            return res;
        }
    }

}
