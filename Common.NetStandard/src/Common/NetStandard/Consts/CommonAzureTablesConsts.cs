/*
 * Defines five shared static YearCompoundObjectNameCfg settings, one for each log table name
 * prefix. Each one sets its own Prefix, a FromYear of 2025 and a FutureYearsCnt of 0. As static
 * readonly fields, they are created once, before the class is first used, and the references
 * cannot be replaced.
 */
using Common.NetStandard.VM;

namespace Common.NetStandard.Consts
{
    public class CommonAzureTablesConsts
    {
        /// <summary>
        /// The five entries differ only in Prefix, so a new entry built on this pattern needs a
        /// prefix string that is distinct from the others.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_AT_REPORT_REQ_LISTENER = new YearCompoundObjectNameCfg
        {
            Prefix = "ATReportReqListenerLog",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_AT_REPORT_DISPATCHER = new YearCompoundObjectNameCfg
        {
            Prefix = "ATReportDispatcherLog",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_AT_REPORT_WORKER = new YearCompoundObjectNameCfg
        {
            Prefix = "ATReportWorkerLog",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_AT_REPORT_STORAGE_MANAGAER = new YearCompoundObjectNameCfg
        {
            Prefix = "ATReportStorageManagerLog",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_AT_AUTO_REPORT_MANAGAER = new YearCompoundObjectNameCfg
        {
            Prefix = "ATAutoReportManagerLog",
            FromYear = 2025,
            FutureYearsCnt = 0
        };
    }
}
