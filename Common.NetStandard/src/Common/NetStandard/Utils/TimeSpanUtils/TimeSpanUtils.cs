/*
 * Formats a TimeSpan as space-separated parts with localized short unit suffixes from
 * TimeSpanResStr, starting at the largest nonzero unit and keeping every smaller unit after it
 * down to minutes.
 */
using Common.NetStandard.Utils.TimeSpanUtils.Resources;
using System;
using System.Collections.Generic;

namespace Common.NetStandard.Utils.TimeSpanUtils
{
    public static class TimeSpanUtils
    {
        public static string ToCustomString(TimeSpan ts)
        {
            var visibleParts = new List<string>();
            if (ts.Days > 0) visibleParts.Add($"{ts.Days}{TimeSpanResStr.DaysShort}");
            if (ts.Hours > 0 || visibleParts.Count > 0) visibleParts.Add($"{ts.Hours}{TimeSpanResStr.HoursShort}");
            if (ts.Minutes > 0 || visibleParts.Count > 0) visibleParts.Add($"{ts.Minutes}{TimeSpanResStr.MinutesShort}");
            // Seconds appear when nonzero or when no other part was added. So a zero span gives a
            // single 0-seconds part, exactly 2 hours gives hours and 0 minutes without seconds,
            // and a negative span shows only its seconds component.
            if (ts.Seconds > 0 || visibleParts.Count == 0) visibleParts.Add($"{ts.Seconds}{TimeSpanResStr.SecondsShort}");
            return string.Join(" ", visibleParts);
        }
    }
}
