using System;

namespace Melvitia.DateTimeUtils
{
    // Помощник для работы с System.DateTime
    public static class DateTimeHelper
    {
        /// <summary>
        /// Rounds up to the next multiple of span, counted in ticks from DateTime.MinValue. Adding
        /// span-1 before the integer division leaves values already on a boundary unchanged. With
        /// span 10 ticks, 21 gives 30 and 20 stays 20. A zero span throws DivideByZeroException.
        /// The result's Kind is Unspecified.
        /// </summary>
        public static DateTime RoundUp(DateTime date, TimeSpan span)
        {
            return new DateTime((date.Ticks+span.Ticks-1) / span.Ticks * span.Ticks);
        }

        public static DateTime RoundDown(DateTime date, TimeSpan span)
        {
            // Integer division truncates to the multiple at or below the value, e.g. 29 ticks with
            // span 10 gives 20.
            return new DateTime(date.Ticks / span.Ticks * span.Ticks);
        }

        public static DateTime RoundUpMidpoint(DateTime date, TimeSpan span)
        {
            // Adds span/2+1 before truncating. With span 10 ticks, 26 gives 30 and 13 gives 10.
            return new DateTime((date.Ticks + span.Ticks / 2 + 1) / span.Ticks * span.Ticks);
        }

        /// <summary>
        /// По идее это тоже что и AddTicks :)
        /// </summary>
        public static DateTime DTPlusTicks(DateTime date, long ticks)
        {
            // Unlike AddTicks, this builds a new value, so the result always has Kind Unspecified.
            return new DateTime(date.Ticks + ticks);
        }

        public static DateTime ShiftToFirstDay(DateTime dt)
        {
            // Keeps the time of day down to milliseconds and drops sub-millisecond ticks and Kind.
            return new DateTime(dt.Year, dt.Month, 1, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
        }

        public static DateTime ShiftToLastDay(DateTime dt)
        {
            // Day 1 plus one month minus one day always lands on the month's last day, e.g.
            // February 2024 gives February 29.
            return ShiftToFirstDay(dt).AddMonths(1).AddDays(-1);
        }



        /// <summary>
        /// Находит точку, ближайшую к заданному времени startDT, находящуюся в первом дне месяца (прибито гвоздями в первый день месяца)
        /// </summary>
        public static DateTime GetFirstDayOfMonthNearestPoint(DateTime startDT, TimeSpan timeOfDay)
        {
            // The result is the first-of-month point at or after startDT; a point equal to startDT
            // counts as found.
            var tmpDt = ShiftToFirstDay(startDT);

            //Находим DT в первый день месяца с заданным временем суток
            tmpDt = tmpDt.Date + timeOfDay;
            //Если DT в первый день месяца меньше времени startDT - прыгаем на следующий месяц
            if (tmpDt >= startDT)
            {
                return tmpDt;
            }
            // Starting from day 1, AddMonths(1) lands on day 1 of the next month at the same time
            // of day.
            return tmpDt.AddMonths(1);
        }

        /// <summary>
        /// Находит дату/время точки в разрезе месяца, ближайшую к startDT и находящуюся в последнем дне месяца (Аналогично прибито гвоздями в последний день месяца)
        /// </summary>
        public static DateTime GetLastDayOfMonthNearestPoint(DateTime startDT, TimeSpan timeOfDay)
        {
            // The result is the last-day-of-month point at or after startDT; equality counts as
            // found.
            var tmpDt = ShiftToLastDay(startDT);

            //Находим DT в последний день месяца с заданным временем суток
            tmpDt = tmpDt.Date + timeOfDay;
            //Если DT в последний день месяца меньше времени startDT - прыгаем на следующий месяц
            if (tmpDt >= startDT)
            {
                return tmpDt;
            }
            // AddMonths keeps the day number where it can, so February 28 becomes March 28.
            // Shifting again moves it to March 31.
            return ShiftToLastDay(tmpDt.AddMonths(1));
        }

        /// <summary>
        /// Указанный день месяца должен существовать. Если не существует - используется последний день этого месяца
        /// </summary>
        public static DateTime GetNDayOfMonthNearestPoint(DateTime startDT, int dayN, TimeSpan timeOfDay)
        {
            // Days below 1 are treated as 1. Days beyond the month's length use the last day.
            if (dayN < 1)
            {
                dayN = 1;
            }
            //Находим DT в N-й день месяца с заданным временем суток
            var n = dayN;
            // The month's length is checked per month, so dayN 31 gives April 30 in April.
            if (n > DateTime.DaysInMonth(startDT.Year, startDT.Month))
            {
                n = DateTime.DaysInMonth(startDT.Year, startDT.Month);
            }
            var tmpDt = new DateTime(startDT.Year, startDT.Month, n).Date + timeOfDay;
            //Если DT в N-й день месяца меньше времени startDT - прыгаем на следующий месяц
            if (tmpDt >= startDT)
            {
                return tmpDt;
            }

            // The clamp starts again from the original dayN for the next month. Example: dayN 31,
            // timeOfDay 10:00, startDT January 31 15:00 in 2023 gives February 28 10:00.
            startDT = startDT.AddMonths(1);
            n = dayN;
            if (n > DateTime.DaysInMonth(startDT.Year, startDT.Month))
            {
                n = DateTime.DaysInMonth(startDT.Year, startDT.Month);
            }
            return new DateTime(startDT.Year, startDT.Month, n).Date + timeOfDay;
        }


        /// <summary>
        /// Two nulls count as close; a single null never does. The bound is inclusive and compares
        /// absolute milliseconds, so the order of the arguments does not matter.
        /// </summary>
        public static bool AreDatesCloseEnough(DateTime? dt1, DateTime? dt2, TimeSpan maxDifference)
        {
            if (!dt1.HasValue && !dt2.HasValue)
            {
                return true;
            }
            if (!dt1.HasValue || !dt2.HasValue)
            {
                return false;
            }
            return Math.Abs((dt1.Value - dt2.Value).TotalMilliseconds) <= maxDifference.TotalMilliseconds;
        }
    }
}
