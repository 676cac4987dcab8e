using System;

namespace CalleLia.Types.AutoReport
{
    /// <summary>
    /// Pozn.: Cas se pocita od nulteho snimku aktualniho dne v UTC, ovsem pouze pro urceni prvu a posledniho cteneho snimku.
    /// Dany rozsah pak aplikuji na celou sadu snimku, ktera zahrnuje pripadny priznak Overflow.
    /// Takze napr. pondeli Overflow trvajici 11 hodin se urci jako <21:00; 08:00> a pak se pridaji dny Ut, St, Ct, Pa, So pro celkove nastaveni.
    /// </summary>
    public struct AutoReportTime
    {
        public static readonly TimeSpan Min = new TimeSpan(0, 00, 00, 00, 000);
        /// <summary>
        /// Inclusive upper bound 23:59:59.999. A value of a full 24 h is rejected.
        /// </summary>
        public static readonly TimeSpan Max = new TimeSpan(0, 23, 59, 59, 999);

        public readonly bool IsValid;
        public readonly long Ticks;
        public readonly TimeSpan Adjusted;

        public AutoReportTime(TimeSpan value, TimeSpan adjusted)
        {
            // Checks the original value, so an out-of-range input is still reported even though
            // Adjusted was clamped.
            IsValid = value >= Min && value <= Max;
            // Raw ticks as given, possibly negative or beyond one day.
            Ticks = value.Ticks;
            Adjusted = adjusted;
        }
    }

    /// <summary>
    /// Rozsah start-stop casu v ramci dne.
    /// </summary>
    public class AutoReportTimes
    {
        public readonly bool IsValid;
        public readonly AutoReportTime From;
        public readonly AutoReportTime Till;

        public AutoReportTimes(bool isAllDayRange, TimeSpan fromTime, TimeSpan tillTime)
        {
            TimeSpan fromAdjusted = fromTime;
            TimeSpan tillAdjusted = tillTime;

            // All-day ranges start at 00:00:00.000. Otherwise the start is clamped into [Min,
            // Max], e.g. 30 h becomes 23:59:59.999.
            if (isAllDayRange || fromAdjusted < AutoReportTime.Min)
            {
                fromAdjusted = AutoReportTime.Min;
            }
            else if (fromAdjusted > AutoReportTime.Max)
            {
                fromAdjusted = AutoReportTime.Max;
            }

            // All-day ranges end at 23:59:59.999. Otherwise the end is clamped, e.g. -2 h becomes
            // 00:00.
            if (isAllDayRange || tillAdjusted > AutoReportTime.Max)
            {
                tillAdjusted = AutoReportTime.Max;
            }
            else if (tillAdjusted < AutoReportTime.Min)
            {
                tillAdjusted = AutoReportTime.Min;
            }

            // Raw and clamped values are stored together. Validity follows the raw ones even when
            // isAllDayRange replaced them.
            From = new AutoReportTime(fromTime, fromAdjusted);
            Till = new AutoReportTime(tillTime, tillAdjusted);
            // Start and end order is not compared, so ranges that cross midnight pass.
            IsValid = From.IsValid && Till.IsValid;
        }

        /// <summary>
        /// Umozni zadat hodnoty primo v DB, napr. ve zdrojaku.
        /// </summary>
        /// <param name="isAllDayRange"></param>
        /// <param name="fromTimeAsTicks"></param>
        /// <param name="tillTimeAsTicks"></param>
        public AutoReportTimes(bool isAllDayRange, long fromTimeAsTicks, long tillTimeAsTicks)
            : this(isAllDayRange, new TimeSpan(fromTimeAsTicks), new TimeSpan(tillTimeAsTicks))
        { }
    }
}
