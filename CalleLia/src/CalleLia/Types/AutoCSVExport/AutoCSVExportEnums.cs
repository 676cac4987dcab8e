using System;

namespace CalleLia.Types.AutoCSVExport
{
    /// <summary>
    /// Days of an auto CSV export; bit layout as in AutoCSVExportDaysConverter.Relations (Sunday is the lowest bit),
    /// the 8th bit marks a range that runs over midnight.
    /// </summary>
    [Flags]
    public enum AutoCSVExportDays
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
        /// <summary>
        /// Not a day. ToList clears it before reading days, and FromList sets it only when the
        /// first day of the pair comes after the second.
        /// </summary>
        Overflow = 128
    }

    /// <summary>
    /// None exports each selected day; the other types keep only the first and the last day of the range
    /// (AutoCSVExportDaysConverter.ToList).
    /// </summary>
    public enum AutoCSVExportType
    {
        None,
        Weekly,
        Monthly
    }
}
