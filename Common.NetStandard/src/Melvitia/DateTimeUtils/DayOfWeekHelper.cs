using Common.NetStandard.Utils.DateTimeUtils.Resources;
using System;
using System.Collections.Generic;

namespace Melvitia.DateTimeUtils
{
    // Помощник для работы с System.DayOfWeek
    // Для этого сопоставляем имена/флаги дней недели
    public static class DayOfWeekHelper
    {
        // Flagged дни недели от первого до последнего с их локализованными именами
        public static readonly Dictionary<DayOfWeekFlaggedEnum, string> DAYS_OF_WEEK = new Dictionary<DayOfWeekFlaggedEnum, string>()
        {
            { DayOfWeekFlaggedEnum.Monday, StrLocal.Monday },
            { DayOfWeekFlaggedEnum.Tuesday, StrLocal.Tuesday },
            { DayOfWeekFlaggedEnum.Wednesday, StrLocal.Wednesday },
            { DayOfWeekFlaggedEnum.Thursday, StrLocal.Thursday },
            { DayOfWeekFlaggedEnum.Friday, StrLocal.Friday },
            { DayOfWeekFlaggedEnum.Saturday, StrLocal.Saturday },
            { DayOfWeekFlaggedEnum.Sunday, StrLocal.Sunday }
        };

        // Flagged DayOfWeek to System DayOfWeek
        private static readonly Dictionary<DayOfWeekFlaggedEnum, DayOfWeek> DAYS_OF_WEEK_TO_SYSTEM = new Dictionary<DayOfWeekFlaggedEnum, DayOfWeek>()
        {
            { DayOfWeekFlaggedEnum.Monday, DayOfWeek.Monday },
            { DayOfWeekFlaggedEnum.Tuesday, DayOfWeek.Tuesday },
            { DayOfWeekFlaggedEnum.Wednesday, DayOfWeek.Wednesday },
            { DayOfWeekFlaggedEnum.Thursday, DayOfWeek.Thursday },
            { DayOfWeekFlaggedEnum.Friday, DayOfWeek.Friday },
            { DayOfWeekFlaggedEnum.Saturday, DayOfWeek.Saturday },
            { DayOfWeekFlaggedEnum.Sunday, DayOfWeek.Sunday }
        };

        // System DayOfWeek to Flagged DayOfWeek
        private static readonly Dictionary<DayOfWeek, DayOfWeekFlaggedEnum> DAYS_OF_WEEK_TO_FLAGGED = new Dictionary<DayOfWeek, DayOfWeekFlaggedEnum>()
        {
            { DayOfWeek.Monday, DayOfWeekFlaggedEnum.Monday },
            { DayOfWeek.Tuesday, DayOfWeekFlaggedEnum.Tuesday },
            { DayOfWeek.Wednesday, DayOfWeekFlaggedEnum.Wednesday },
            { DayOfWeek.Thursday, DayOfWeekFlaggedEnum.Thursday },
            { DayOfWeek.Friday, DayOfWeekFlaggedEnum.Friday },
            { DayOfWeek.Saturday, DayOfWeekFlaggedEnum.Saturday },
            { DayOfWeek.Sunday, DayOfWeekFlaggedEnum.Sunday },
        };

        public static DayOfWeek ToSystemDayOfWeek(DayOfWeekFlaggedEnum day)
        {
            // x & (x-1) clears the lowest set bit, so a nonzero result means more than one flag is
            // set.
            if ((day & (day - 1)) != 0) //Проверка, что установлен только 1 флаг (Enum::HasFlag() примерно с той же производительностью)
            {
                throw new ArgumentException("WeekDaysHelper.ToSystemDayOfWeek argument day can have only one flag set!");
            }
            return DAYS_OF_WEEK_TO_SYSTEM[day];
        }

        public static DayOfWeekFlaggedEnum ToFlaggedDayOfWeek(DayOfWeek day)
        {
            return DAYS_OF_WEEK_TO_FLAGGED[day];
        }

        public static DayOfWeek GetNextDay(DayOfWeek day)
        {
            // System.DayOfWeek numbers Sunday as 0, so Saturday (6) wraps to Sunday.
            return (DayOfWeek)(((int)day + 1) % 7);
        }

        /// <summary>
        /// Ищем ближайший отмеченный день недели, начиная с nowDay
        /// </summary>
        public static bool FindNearestDayInDay(DayOfWeek nowDay, DayOfWeekFlaggedEnum days, out DayOfWeek foundDay)
        {
            // Checks at most seven days, starting with nowDay itself. It returns false only when
            // no day in the mask is set, and foundDay is then nowDay.
            foundDay = nowDay;
            var find = false;
            do
            {
                if (days.HasFlag(ToFlaggedDayOfWeek(foundDay)))
                {
                    find = true;
                    break;
                }

                foundDay = GetNextDay(foundDay);
            } while (foundDay != nowDay && !find);
            return find;
        }

        /// <summary>
        /// Сдвигает startDT вперёд на ближайший заданный день недели
        /// </summary>
        public static DateTime ShiftDTToNearestDayOfWeek(DateTime startDT, DayOfWeek day)
        {
            // Разность порядковых номеров дней недели
            var num = ((int)day - (int)startDT.DayOfWeek + 7) % 7;

            // Add days
            return startDT.AddDays(num);
        }

        public static bool FindNearestPoint(DateTime start, DayOfWeekFlaggedEnum days, TimeSpan timeOfDay, out DateTime nearestPointDT)
        {
            // MaxValue is what the caller sees when no day is flagged.
            nearestPointDT = DateTime.MaxValue;

            //Находим ближайший отмеченный день недели, начиная с дня start
            DayOfWeek day;
            if (!FindNearestDayInDay(start.DayOfWeek, days, out day))
            {
                return false;
            }
            // When day equals start's weekday, the shift is zero days and the point is on start's
            // own date.
            nearestPointDT = ShiftDTToNearestDayOfWeek(start, day).Date + timeOfDay;
            // A point exactly at start is accepted.
            if (nearestPointDT >= start)
            {
                return true;
            }

            //Если у точки, привязанной к найденному дню недели, DT меньше чем start, то ищем следующий день недели

            FindNearestDayInDay(GetNextDay(start.DayOfWeek), days, out day);
            // The first search already proved a flag exists, so the second search cannot fail. It
            // starts from tomorrow's weekday and shifts from start+1 day. If only today is
            // flagged, this gives the same weekday seven days later.
            nearestPointDT = ShiftDTToNearestDayOfWeek(start.AddDays(1), day).Date + timeOfDay;
            return true;
        }
    }
}
