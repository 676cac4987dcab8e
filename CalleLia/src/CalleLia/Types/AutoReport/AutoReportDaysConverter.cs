using System;
using System.Collections.Generic;
using System.Linq;

namespace CalleLia.Types.AutoReport
{
    /// <summary>
    /// Rozsahy dnu ukladaji v souboru pro dnesek 11111111, kde vlevo je nejnizsi rad (nedele)
    /// a vpravo je nejvyssi rad (sobota). Na 8 mista je tam proto, ze back-endu na toto misto
    /// na toto misto pridava priznak intervalu cez pulku noci, ktery nemuzu zkomolit.
    /// </summary>
    public static class AutoReportDaysConverter
    {
        #region Relation AutoReportDay <-> DayOfWeek

        /// <summary>
        /// Row index equals the DayOfWeek number (Sunday 0 to Saturday 6); column 1 is that day's
        /// bit, 1 &lt;&lt; index.
        /// </summary>
        private static readonly int[][] Relations =
        {
           new int[]{ (int)DayOfWeek.Sunday,    1 },
           new int[]{ (int)DayOfWeek.Monday,    2 },
           new int[]{ (int)DayOfWeek.Tuesday,   4 },
           new int[]{ (int)DayOfWeek.Wednesday, 8 },
           new int[]{ (int)DayOfWeek.Thursday,  16 },
           new int[]{ (int)DayOfWeek.Friday,    32 },
           new int[]{ (int)DayOfWeek.Saturday,  64 }
        };

        #endregion

        /// <summary>
        /// Days come out Sunday first, or Saturday down to Sunday when Overflow is set. Daily keeps
        /// every selected day. Weekly and Monthly keep only the first and last day, e.g.
        /// Monday..Friday gives Monday, Friday.
        /// </summary>
        public static List<DayOfWeek> ToList(AutoReportDays days, AutoReportType type)
        {
            List<DayOfWeek> ret = new List<DayOfWeek>();
            int start, end, step;

            // Specialni pripad - pokud je nastaven priznak, ze interval cez pulku noci,
            // test se pojede indexem od konce
            if (days.HasFlag(AutoReportDays.Overflow))
            {
                // Cleared so that a mask holding only Overflow counts as None below.
                days ^= AutoReportDays.Overflow;
                start = Relations.Length - 1;
                end = -1;
                step = -1;
            }
            // Default pripad - test se pojede indexem v normalnim smeru
            else
            {
                start = 0;
                end = Relations.Length;
                step = 1;
            }
            if (days != AutoReportDays.None)
            {
                for(int i = start; i != end; i += step)
                {
                    if((Relations[i][1] & (int)days) != 0)
                    {
                        ret.Add((DayOfWeek)Relations[i][0]);
                    }
                }
                // Mimo denni report se ponecha pouze prvni a posledni den rozsahu
                if(type != AutoReportType.Daily)
                {
                    // A single day is doubled so IsDayInDayReport can always read First and Last.
                    int cnt = ret.Count;
                    if (cnt == 1)
                        ret.Add(ret[0]);
                    else if (cnt > 2)
                        ret.RemoveRange(1, cnt - 2);
                }
            }
            return ret;
        }

        /// <summary>
        /// Null or empty input gives None. Overflow is set only when days[0] comes later in the
        /// week than days[1], e.g. Friday, Monday gives 32|2|128 = 162.
        /// </summary>
        public static AutoReportDays FromList(List<DayOfWeek> days)
        {
            AutoReportDays ret = AutoReportDays.Default;

            if(days != null)
            {
                int step = Relations.Length;
                int lastIndex = Relations.Length;
                // Runs backwards, so after the loop step is the index of days[0] and lastIndex
                // that of days[1]; both start at 7, one past Saturday.
                for (var i = days.Count - 1; i >= 0; i--)
                {
                    lastIndex = step;
                    step = Array.FindIndex(Relations, x => x[0] == (int)days[i]);
                    ret |= (AutoReportDays)Relations[step][1];
                }
                // Neschodne pribeh, kdyz malem index bude vetsi - v ten okamzik
                // pouzil nejaky jump naruby az k nulte pozici
                if (step > lastIndex)
                {
                    ret |= AutoReportDays.Overflow;
                }
            }
            return ret;
        }

        /// <summary>
        /// Zjisti, zda dany den spada do dnu reportu.
        /// </summary>
        /// <param name="day"></param>
        /// <param name="autoReportDays"></param>
        /// <param name="autoReportType"></param>
        /// <returns></returns>
        public static bool IsDayInDayReport(DayOfWeek day, AutoReportDays autoReportDays, AutoReportType autoReportType)
        {
            // Checked before Monthly, so a report with no days never matches, whatever its type.
            if(autoReportDays == AutoReportDays.None)
            {
                return false;
            }

            // Monthly matches every weekday and ignores which bits are set.
            if(autoReportType == AutoReportType.Monthly)
            {
                return true;
            }

            List<DayOfWeek> days = ToList(autoReportDays, autoReportType);

            if(autoReportType == AutoReportType.Daily)
            {
                return days.Contains(day);
            }

            if(autoReportType == AutoReportType.Weekly)
            {
                // Compares DayOfWeek numbers, Sunday 0. Without Overflow the span is inclusive:
                // Monday..Friday matches 1 to 5. With Overflow the pair is reversed:
                // Friday..Monday matches 5 and above or 1 and below.
                int firstDayOfWeek = (int)days.First();
                int lastDayOfWeek = (int)days.Last();
                int dayOfWeek = (int)day;

                return autoReportDays.HasFlag(AutoReportDays.Overflow) ? (
                    // pr. ponedeli >= ponedeli nebo <= nedele
                    (firstDayOfWeek <= dayOfWeek || dayOfWeek <= lastDayOfWeek)
                ) : (
                    // pr. >= nebo <=
                    (firstDayOfWeek <= dayOfWeek && dayOfWeek <= lastDayOfWeek)
                );
            }

            // Reached only for a type value outside Daily, Weekly and Monthly.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ziska de dne v tydnu, ktery byl vybran v report days jako posledni
        /// (zajima nas jen firstDayOfWeek odkud se vychazi)
        /// </summary>
        /// <param name="firstDayOfWeek"></param>
        /// <param name="autoReportDays"></param>
        /// <returns></returns>
        public static DayOfWeek GetLastDayOfWeekInReport(DayOfWeek firstDayOfWeek, AutoReportDays autoReportDays)
        {
            // Weekly makes ToList return only the first/last pair. Days are ordered by their
            // distance after firstDayOfWeek: from Wednesday, the pair Monday, Friday has offsets 5
            // and 2, so Monday is returned.
            List<DayOfWeek> days = ToList(autoReportDays, AutoReportType.Weekly);

            // An empty list comes from None or from a mask holding only Overflow.
            if (days == null || days.Count == 0)
            {
                throw new ArgumentException("AutoReportDays neobsahuje žádný den", nameof(autoReportDays));
            }

            /* (d - firstDayOfWeek + 7) % 7 normalizuje posunuti dnu vuci prvnimu dni tydne.
             * Pokud d = 0 a firstDayOfWeek = 2, pak se tam objevi -2, ktere se pricte k 7.
             * Pokud d = 6 a firstDayOfWeek = 2, pak se tam objevi 4.
             * V rozmezi <0; 6> pak vzdy projde v kodu rozdil mezi nimi.
             */

            return days.OrderBy(d => (d - firstDayOfWeek + 7) % 7).ToList().Last();
        }
    }
}
