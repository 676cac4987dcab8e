/*
 * Builds per-year object names from a configured prefix, optional separator and year, and works
 * out the inclusive range of years treated as active. GetActiveYearsBounds starts from
 * cfg.FromYear and the current UTC year plus cfg.FutureYearsCnt, then narrows that range by
 * optional from and to dates. Creation names and range checks both go through it.
 */
namespace Common.NetStandard.Helpers {
    using Common.NetStandard.VM;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class YearCompoundObjectNameHelper {

        public static List<string> GetObjectNamesForCreation(YearCompoundObjectNameCfg cfg) {
            var tableNames = new List<string>();
            var activeYearsBounds = GetActiveYearsBounds(cfg);
            // Counts down from one past the upper bound to the lower bound, so names come newest
            // first and include one extra year. For example, bounds (2020, 2022) yield names for
            // 2023, 2022, 2021 and 2020.
            for (int year = activeYearsBounds.Item2 + 1; year >= activeYearsBounds.Item1; year--) {
                tableNames.Add(GetTableName(cfg, year));
            }
            return tableNames;
        }

        public static (int, int) GetActiveYearsBounds(YearCompoundObjectNameCfg cfg, DateTime? from = null, DateTime? to = null) {
            var minYear = cfg.FromYear;
            if (from != null) {
                var fromYear = from.Value.Year;
                // A from date on 1 January counts as the previous year, so 2021-01-01 gives a from
                // year of 2020. It only raises minYear, never lowers it below cfg.FromYear.
                if (IsFirstDayOfYear(from.Value)) fromYear--; // last day of previous year
                if (fromYear > minYear) minYear = fromYear;
            }
            // The upper bound moves with the clock, because it depends on DateTime.UtcNow rather
            // than on the local year.
            var maxYear = DateTime.UtcNow.Year + cfg.FutureYearsCnt;
            if (to != null) {
                var toYear = to.Value.Year;
                // A to date on 31 December counts as the next year, so 2021-12-31 gives 2022. It
                // can only lower maxYear.
                if (IsLastDayOfYear(to.Value)) toYear++; // first day of next year
                if (toYear < maxYear) maxYear = toYear;
            }
            // This is reached when from and to narrow the range until it is empty. Equal bounds
            // still pass as a single active year.
            if (minYear > maxYear)
                throw new ArgumentException("YearCompoundObjectNameHelper.GetActiveYearsBounds: Minimaly one year must be active");
            return (minYear, maxYear);
        }

        public static bool IsYearInBounds(int year, (int, int) yearBounds) {
            return (yearBounds.Item1 <= year && year <= yearBounds.Item2);
        }

        public static bool IsYearInActiveYearsBounds(int year, YearCompoundObjectNameCfg cfg, DateTime? from = null, DateTime? to = null) {
            var activeYearsBounds = GetActiveYearsBounds(cfg, from, to);
            return IsYearInBounds(year, activeYearsBounds);
        }

        public static string GetTableName(YearCompoundObjectNameCfg cfg, int year) {
            // A null, empty or whitespace separator is dropped. For example, prefix "T" with
            // separator " " and year 2021 gives "T2021".
            return $"{cfg.Prefix}{(string.IsNullOrWhiteSpace(cfg.Separator) ? "" : cfg.Separator)}{year}";
        }

        public static bool IsLastDayOfYear(DateTime dt) {
            return dt.Year != dt.AddDays(1).Year;
        }

        public static bool IsFirstDayOfYear(DateTime dt) {
            return dt.Year != dt.AddDays(-1).Year;
        }

    }

}
