using System;
using System.Collections.Generic;
namespace CalleLia.Types.AutoCSVExport
{
    /// <summary>
    /// Rozsahy dnu ukladaji v souboru pro dnesek 11111111, kde vlevo je nejnizsi rad (nedele)
    /// a vpravo je nejvyssi rad (sobota). Na 8 mista je tam proto, ze back-endu na toto misto
    /// na toto misto pridava priznak intervalu cez pulku noci, ktery nemuzu zkomolit.
    /// </summary>
    public static class AutoCSVExportDaysConverter
    {
        #region Relation AutoCSVExportDay <-> DayOfWeek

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
        /// Without Overflow the days come out Sunday first. With Overflow the scan runs Saturday
        /// down to Sunday, so 194 (Saturday|Monday|Overflow) yields Saturday, Monday. None gives an
        /// empty list.
        /// </summary>
        public static List<DayOfWeek> ToList(AutoCSVExportDays days, AutoCSVExportType type)
        {
            List<DayOfWeek> ret = new List<DayOfWeek>();
            int start, end, step;

            // Specialni pripad - pokud je nastaven priznak, ze interval cez pulku noci,
            // test se pojede indexem od konce
            if (days.HasFlag(AutoCSVExportDays.Overflow))
            {
                // Cleared so that a mask holding only Overflow counts as None below.
                days ^= AutoCSVExportDays.Overflow;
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
            if (days != AutoCSVExportDays.None)
            {
                for (int i = start; i != end; i += step)
                {
                    if ((Relations[i][1] & (int)days) != 0)
                    {
                        ret.Add((DayOfWeek)Relations[i][0]);
                    }
                }
                // Ponecha se pouze prvni a posledni den rozsahu
                if (type != AutoCSVExportType.None)
                {
                    // For any type but None only the first and last day stay; a single day is
                    // doubled, so a pair is always returned.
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
        /// Null or empty input gives None. Overflow is set only when days[0] lies later in the week
        /// than days[1]; a single day never sets it.
        /// </summary>
        public static AutoCSVExportDays FromList(List<DayOfWeek> days)
        {
            AutoCSVExportDays ret = AutoCSVExportDays.Default;

            if (days != null)
            {
                int step = Relations.Length;
                int lastIndex = Relations.Length;
                // Runs backwards, so after the loop step is the index of days[0] and lastIndex
                // that of days[1]; both start at 7, one past Saturday.
                for (var i = days.Count - 1; i >= 0; i--)
                {
                    lastIndex = step;
                    step = Array.FindIndex(Relations, x => x[0] == (int)days[i]);
                    ret |= (AutoCSVExportDays)Relations[step][1];
                }
                // Neschodne pribeh, kdyz malem index bude vetsi - v ten okamzik
                // pouzil nejaky jump naruby az k nulte pozici
                if (step > lastIndex)
                {
                    ret |= AutoCSVExportDays.Overflow;
                }
            }
            return ret;
        }
    }
}
