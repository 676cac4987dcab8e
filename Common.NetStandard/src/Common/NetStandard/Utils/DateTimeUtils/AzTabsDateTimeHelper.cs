using System;

namespace Common.NetStandard.Utils.DateTimeUtils
{
    /*
     azure Table service min date
    Ref https://stackoverflow.com/questions/13673737/what-is-a-reasonable-value-to-represent-no-date-in-azure-table/13714966#13714966
    According to the documentation, Azure table storage DateTime supports a range from 1601-01-01T00:00:00Z to 9999-12-31T23:59:59Z.

     */
    public static class AzTabsDateTimeHelper
    {
        public static readonly DateTime MIN_AZ_TABS_DT = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Only the lower bound is checked. Local and Unspecified kinds throw, and that includes
        /// DateTime.MinValue and default(DateTime).
        /// </summary>
        public static bool IsStoreSafe(DateTime dt)
        {
            if (dt.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("DateTime kind must be Utc", nameof(dt));
            }

            return dt >= MIN_AZ_TABS_DT;
        }

        /// <summary>
        /// Returns null for UTC dates before 1601-01-01. Other kinds throw.
        /// </summary>
        public static DateTime? GetStoreSafe(DateTime dt) => IsStoreSafe(dt) ? dt : new DateTime?();
    }
}
