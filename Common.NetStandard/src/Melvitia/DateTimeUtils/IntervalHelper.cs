/*
 * Keeps two lookup tables with the same 25 IntervalEnum keys, from 1 second up to 12 hours: one
 * gives the localized label to show for each interval, the other gives its length as a TimeSpan.
 * INTERVALS is public so a UI can list every choice with its label. The two getters read only the
 * TimeSpan table. A value outside these 25 keys makes a getter throw KeyNotFoundException from the
 * dictionary indexer. A new interval has to be added to both tables, or it will have a label but
 * no length, or a length but no label.
 */
using System.Collections.Generic;
using System;
using Common.NetStandard.Utils.DateTimeUtils.Resources;

namespace Melvitia.DateTimeUtils
{
    /// <summary>
    /// Для интервалов - помощник.
    /// Создаём словарь, сопоставляющий интервал и его строковое представление
    /// </summary>
    public static class IntervalHelper
    {
        /// <summary>
        /// Все возможные интервалы с их строковым представлением
        /// </summary>
        public static readonly Dictionary<IntervalEnum, string> INTERVALS = new Dictionary<IntervalEnum, string>
        {
            { IntervalEnum._1s, StrLocal._1s },
            { IntervalEnum._2s, StrLocal._2s },
            { IntervalEnum._3s, StrLocal._3s },
            { IntervalEnum._4s, StrLocal._4s },
            { IntervalEnum._5s, StrLocal._5s },
            { IntervalEnum._10s, StrLocal._10s },
            { IntervalEnum._15s, StrLocal._15s },
            { IntervalEnum._20s, StrLocal._20s },
            { IntervalEnum._30s, StrLocal._30s },
            { IntervalEnum._1min, StrLocal._1min },
            { IntervalEnum._2min, StrLocal._2min },
            { IntervalEnum._3min, StrLocal._3min },
            { IntervalEnum._4min, StrLocal._4min },
            { IntervalEnum._5min, StrLocal._5min },
            { IntervalEnum._10min, StrLocal._10min },
            { IntervalEnum._15min, StrLocal._15min },
            { IntervalEnum._20min, StrLocal._20min },
            { IntervalEnum._30min, StrLocal._30min },
            { IntervalEnum._1hour, StrLocal._1hour },
            { IntervalEnum._2hour, StrLocal._2hour },
            { IntervalEnum._3hour, StrLocal._3hour },
            { IntervalEnum._4hour, StrLocal._4hour },
            { IntervalEnum._6hour, StrLocal._6hour },
            { IntervalEnum._8hour, StrLocal._8hour },
            { IntervalEnum._12hour, StrLocal._12hour }
        };

        /// <summary>
        /// Интервалы в соответствии с их константами
        /// </summary>
        private static readonly Dictionary<IntervalEnum, TimeSpan> INTERVAL_TIMESPANS = new Dictionary<IntervalEnum, TimeSpan>()
        {
            { IntervalEnum._1s, new TimeSpan(0, 0, 1) },
            { IntervalEnum._2s, new TimeSpan(0, 0, 2) },
            { IntervalEnum._3s, new TimeSpan(0, 0, 3) },
            { IntervalEnum._4s, new TimeSpan(0, 0, 4) },
            { IntervalEnum._5s, new TimeSpan(0, 0, 5) },
            { IntervalEnum._10s, new TimeSpan(0, 0, 10) },
            { IntervalEnum._15s, new TimeSpan(0, 0, 15) },
            { IntervalEnum._20s, new TimeSpan(0, 0, 20) },
            { IntervalEnum._30s, new TimeSpan(0, 0, 30) },
            { IntervalEnum._1min, new TimeSpan(0, 1, 0) },
            { IntervalEnum._2min, new TimeSpan(0, 2, 0) },
            { IntervalEnum._3min, new TimeSpan(0, 3, 0) },
            { IntervalEnum._4min, new TimeSpan(0, 4, 0) },
            { IntervalEnum._5min, new TimeSpan(0, 5, 0) },
            { IntervalEnum._10min, new TimeSpan(0, 10, 0) },
            { IntervalEnum._15min, new TimeSpan(0, 15, 0) },
            { IntervalEnum._20min, new TimeSpan(0, 20, 0) },
            { IntervalEnum._30min, new TimeSpan(0, 30, 0) },
            { IntervalEnum._1hour, new TimeSpan(1, 0, 0) },
            { IntervalEnum._2hour, new TimeSpan(2, 0, 0) },
            { IntervalEnum._3hour, new TimeSpan(3, 0, 0) },
            { IntervalEnum._4hour, new TimeSpan(4, 0, 0) },
            { IntervalEnum._6hour, new TimeSpan(6, 0, 0) },
            { IntervalEnum._8hour, new TimeSpan(8, 0, 0) },
            { IntervalEnum._12hour, new TimeSpan(12, 0, 0) }
        };

        /// <summary>
        /// Returns the interval's length as a TimeSpan, for example _15min gives 00:15:00. It
        /// throws KeyNotFoundException if the value has no entry in INTERVAL_TIMESPANS.
        /// </summary>
        public static TimeSpan GetIntervalTimeSpan(IntervalEnum interval)
        {
            // The indexer is used on purpose, so an unmapped value fails with an exception instead
            // of returning a zero TimeSpan.
            return INTERVAL_TIMESPANS[interval];
        }

        /// <summary>
        /// Returns the interval's length in whole seconds, for example _2hour gives 7200 and
        /// _12hour, the largest entry, gives 43200.
        /// </summary>
        public static int GetIntervalSeconds(IntervalEnum interval)
        {
            // Every table entry is a whole number of seconds, so the cast to int drops nothing and
            // can never overflow.
            return (int)INTERVAL_TIMESPANS[interval].TotalSeconds;
        }
    }
}
