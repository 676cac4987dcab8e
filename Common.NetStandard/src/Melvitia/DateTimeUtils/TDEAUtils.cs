/*
 * Checks and decodes access-window strings such as "08:30-17:45 1111100": a start time, an end
 * time, then seven 0/1 flags for Monday through Sunday. Both methods apply the same regular
 * expression and then the same two rules: the start must be strictly before the end, and the
 * window must last at least ten minutes. ParseTDEAExpr also turns the flags into localized day
 * names in week order. Because of these rules, a window cannot run past midnight, so 22:00-02:00
 * is rejected. A new Regex is built on each call.
 */
using Common.NetStandard.Utils.DateTimeUtils.Resources;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Melvitia.DateTimeUtils
{
    // TDEA - это Time dependent emergency access
    // "XX:YY-PP:QQ 1101010"
    // От часа:минуты до часа:минуты, затем маска дней недели с понедельника по воскресенье, например 1100000
    // Интервал должен быть не короче 10 минут, начало раньше конца

    public class TDEAUtils
    {
        /// <summary>
        /// The shortest allowed window, 10 minutes. It is compared against to minus from.
        /// </summary>
        private static readonly TimeSpan _10m = new TimeSpan(0, 10, 0);

        /// <summary>
        /// Returns true only if the text is well formed and also passes both time rules.
        /// </summary>
        public static bool CheckTDEAExpr(string expr)
        {
            if (string.IsNullOrEmpty(expr))
            {
                return false;
            }

            // Hours may be 00 to 23 and minutes 00 to 59, with exactly one space and exactly seven
            // 0/1 characters, and nothing before or after.
            const string FORMAT = @"^([0-1][0-9]|2[0-3]):[0-5][0-9]-([0-1][0-9]|2[0-3]):[0-5][0-9] [0-1]{7}$";
            // format to RegExp
            var regex = new Regex(FORMAT);
            if (!regex.IsMatch(expr))
            {
                return false;
            }

            // The fixed layout lets the code use Substring positions: the hour at 0, the minute at
            // 3, the end hour at 6, the end minute at 9 and the flags from 12.
            var from = new TimeSpan(int.Parse(expr.Substring(0, 2)), int.Parse(expr.Substring(3, 2)), 0);
            var to = new TimeSpan(int.Parse(expr.Substring(6, 2)), int.Parse(expr.Substring(9, 2)), 0);

            if (from >= to)
            {
                return false;
            }

            // For example, 08:30-08:35 gives 5 minutes and is rejected, while 08:30-08:40 is
            // accepted.
            if (to - from < _10m)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Преобразует выражения TDEA в элементы UI
        /// </summary>
        public static bool ParseTDEAExpr(string expr, out TimeSpan from, out TimeSpan to, out List<String> days)
        {
            from = new TimeSpan();
            to = new TimeSpan();
            days = new List<string>();

            if (string.IsNullOrEmpty(expr))
            {
                return false;
            }

            const string FORMAT = @"^([0-1][0-9]|2[0-3]):[0-5][0-9]-([0-1][0-9]|2[0-3]):[0-5][0-9] [0-1]{7}$";
            // format to RegExp
            var regex = new Regex(FORMAT);
            if (!regex.IsMatch(expr))
            {
                return false;
            }

            from = new TimeSpan(int.Parse(expr.Substring(0, 2)), int.Parse(expr.Substring(3, 2)), 0);
            to = new TimeSpan(int.Parse(expr.Substring(6, 2)), int.Parse(expr.Substring(9, 2)), 0);

            if (from >= to)
            {
                return false;
            }

            if (to - from < _10m)
            {
                return false;
            }

            // The flags run from index 12 to the end, and the regex has already fixed their count
            // at seven.
            var flags = expr.Substring(12);
            if (flags.Length != 7)
            {
                return false;
            }

            // i is the day index, with 0 for Monday through 6 for Sunday, so "1010001" gives
            // Monday, Wednesday and Sunday in that order.
            var i = 0;
            foreach (var ch in flags)
            {
                if (ch == '1')
                {
                    if (i == 0)
                    {
                        days.Add(StrLocal.Monday);
                    }
                    else if (i == 1)
                    {
                        days.Add(StrLocal.Tuesday);
                    }
                    else if (i == 2)
                    {
                        days.Add(StrLocal.Wednesday);
                    }
                    else if (i == 3)
                    {
                        days.Add(StrLocal.Thursday);
                    }
                    else if (i == 4)
                    {
                        days.Add(StrLocal.Friday);
                    }
                    else if (i == 5)
                    {
                        days.Add(StrLocal.Saturday);
                    }
                    else if (i == 6)
                    {
                        days.Add(StrLocal.Sunday);
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (ch != '0')
                {
                    return false;
                }
                i++;
            }
            return true;
        }
    }
}
