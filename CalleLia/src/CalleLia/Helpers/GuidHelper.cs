/*
 * Shortens a Guid to 22 Base64 characters by dropping the two '=' padding characters from the
 * 24-character encoding of its 16 bytes. The reverse method appends the padding again before
 * decoding.
 */
using System;

namespace CalleLia.Helpers
{
    public static class GuidHelper
    {
        public static string GuidToShortGuidStr(Guid g)
        {
            return Convert.ToBase64String(g.ToByteArray()).Substring(0, 22);
        }

        public static Guid ShortGuidStrToGuid(string shortGuidStr)
        {
            return new Guid(Convert.FromBase64String(shortGuidStr + "=="));
        }
    }
}
