/*
 * Converts DateTime values to and from 19-digit tick strings used as table row keys, in ascending
 * and descending order. It also converts Unix seconds, Unix milliseconds and seconds since 2000
 * into DateTime values and back.
 */
using System;

namespace CalleLia.Helpers
{
    public static class AzTablesTimeHelper
    {
        /// <summary>Get datetime row key.</summary>
        public static string DtToAscRowKey(DateTime dt) =>
            string.Format("{0:d19}", dt.Ticks);

        /// <summary>
        /// Subtracting from DateTime.MaxValue.Ticks gives later times smaller numbers, so an
        /// ordinal string sort lists the newest first. The zero padding to 19 digits keeps string
        /// order the same as numeric order.
        /// </summary>
        public static string DtToDescRowKey(DateTime dt) =>
            string.Format("{0:D19}", DateTime.MaxValue.Ticks - dt.Ticks);

        /// <summary>
        /// The DateTime built from a parsed key has Unspecified kind, whatever kind was used to
        /// make the key.
        /// </summary>
        public static DateTime AscRowKeyToDt(string ascRowKey) =>
            new DateTime(long.Parse(ascRowKey));

        public static DateTime DescRowKeyToDt(string descRowKey) =>
            new DateTime(DateTime.MaxValue.Ticks - long.Parse(descRowKey));

        public static string AscRowKeyToDescRowKey(string ascRowKey) =>
            DtToDescRowKey(AscRowKeyToDt(ascRowKey));

        public static string UtcNowDtToDescRowKey() => DtToDescRowKey(DateTime.UtcNow);

        public static string UtcNowDtToAscRowKey() => DtToAscRowKey(DateTime.UtcNow);

        /// <summary>
        /// The result has Utc kind.
        /// </summary>
        public static DateTime UnixTimeToDt(uint unixTime) =>
            new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds((uint)unixTime);

        /// <summary>
        /// The epoch here has Unspecified kind, so dt's kind is not taken into account. The cast to
        /// uint drops fractions of a second, so 1.9 s becomes 1.
        /// </summary>
        public static uint DtToUnixTime(DateTime dt) =>
            (uint)(dt - new DateTime(1970, 1, 1)).TotalSeconds;

        public static DateTime UnixTimeInMillisecondsToUtcDt(long unixTimeStamp)
        {
            DateTimeOffset dto = DateTimeOffset.FromUnixTimeMilliseconds(unixTimeStamp);
            return dto.UtcDateTime;
        }

        public static string UnixTimeToAscRowKey(uint unixTime) =>
            DtToAscRowKey(UnixTimeToDt(unixTime));

        public static string UnixTimeToDescRowKey(uint unixTime) =>
            DtToDescRowKey(UnixTimeToDt(unixTime));

        /// <summary>
        /// Convert seconds since "2000-01-01Z" to DateTime (UTC). NB: used for example for Evranix ULogger.
        /// </summary>
        public static DateTime SecondsSinceY2000ToDt(uint seconds) =>
            new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
        /// <summary>
        /// Convert DateTime to seconds since "2000-01-01Z".
        /// </summary>
        public static uint DtToSecondsSinceY2000(DateTime dt) =>
            (uint)(dt - new DateTime(2000, 1, 1)).TotalSeconds;
    }
}
