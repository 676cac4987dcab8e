/*
 * Chooses a culture name from a language code and a Windows time zone id. This changes only the
 * "en" language, and only for the listed zones.
 */
using System;

namespace Melvitia.Utils.ConvertUtils
{
    public class CultureInfoUtils
    {
        /// <summary>
        /// Any other language, or any time zone not listed, returns localization unchanged, for
        /// example ("en", "Pacific Standard Time") gives "en". localization must not be null,
        /// because ToLower is called on it. The check is case-insensitive, so "EN" is treated like
        /// "en" but is returned unchanged when no zone matches.
        /// </summary>
        public static string GetCultureInfoId(string localization, string timeZoneInfo)
        {
            if (localization.ToLower() == "en")
            {
                // The time zone ids must match exactly, including case and spacing.
                if (
                    timeZoneInfo == "Central Europe Standard Time"
                    || timeZoneInfo == "Central European Standard Time"
                    || timeZoneInfo == "E. Europe Standard Time"
                    || timeZoneInfo == "GMT Standard Time"
                    || timeZoneInfo == "GTB Standard Time"
                    || timeZoneInfo == "Romance Standard Time"
                    || timeZoneInfo == "W. Europe Standard Time"
                    || timeZoneInfo == "UTC"
                    )
                {
                    return "en-GB";
                }
                else if (timeZoneInfo == "Belarus Standard Time")
                {
                    return "be-BY";
                }
                else if (timeZoneInfo == "E. Africa Standard Time" || timeZoneInfo == "South Africa Standard Time")
                {
                    return "en-ZA";
                }
                else if (timeZoneInfo == "Israel Standard Time")
                {
                    return "he-IL";
                }
            }
            return localization;
        }
    }
}
