using System;

namespace CalleLia.Types.AutoReport
{
    /// <summary>
    /// Days of an auto report; bit layout as in AutoReportDaysConverter.Relations (Sunday is the lowest bit),
    /// the 8th bit marks a range that runs over midnight.
    /// </summary>
    [Flags]
    public enum AutoReportDays
    {
        None = 0,
        Default = None,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        Overflow = 128
    }

    /// <summary>
    /// Daily reports each selected day; Weekly and Monthly use only the first and last selected
    /// day.
    /// </summary>
    public enum AutoReportType
    {
        Daily,
        Weekly,
        Monthly
    }
}
