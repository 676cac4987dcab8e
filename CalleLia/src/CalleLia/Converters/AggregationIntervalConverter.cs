/*
 * Maps each aggregation interval to a pair of a table-name suffix and a time span, and offers that
 * pair through three public lookups. All three go through the private Get. Get first checks that
 * the value is a declared enum member and then that the table has a row for it. It throws
 * NotImplementedException when either check fails, so an enum member added without a row fails at
 * call time instead of yielding a default.
 */
using System;
using System.Collections.Generic;
using Melvitia.Utils;
using CalleLia.Enums;

namespace CalleLia.Converters
{
    public static class AggregationIntervalConverter
    {
        /// <summary>
        /// Two rows: OneDay with a span of one day, and OneHour with suffix "1h" and a span of one
        /// hour.
        /// </summary>
        private static readonly DataTable dataTable = new DataTable
        {
            { AggregationIntervalEnum.OneDay, new Tuple<string,TimeSpan>("",new TimeSpan(1,0,0,0)) },
            { AggregationIntervalEnum.OneHour, new Tuple<string,TimeSpan>("1h",new TimeSpan(0,1,0,0)) }
        };
        /// <summary>
        /// A named subclass of Dictionary, so the field can be declared and collection-initialized
        /// with this shorter type name.
        /// </summary>
        class DataTable : Dictionary<AggregationIntervalEnum, Tuple<string, TimeSpan>>
        {
        }

        private static Tuple<string, TimeSpan> Get(AggregationIntervalEnum interval)
        {
            // Cast numbers that the enum does not declare reach the outer throw. Declared members
            // that have no row reach the inner throw, which names the member.
            if (Enum.IsDefined(typeof(AggregationIntervalEnum), interval))
            {
                Tuple<string, TimeSpan> tuple;
                if (AggregationIntervalConverter.dataTable.TryGetValue(interval, out tuple))
                {
                    return tuple;
                }
                throw new NotImplementedException(string.Format("'{0}.{1}' doesn't contain an entry for the value '{2}'.",
                    nameof(AggregationIntervalConverter),
                    nameof(AggregationIntervalConverter.dataTable),
                    Enum.GetName(typeof(AggregationIntervalEnum), interval)));
            }
            throw new NotImplementedException(string.Format("'{0}' doesn't contain a member for the value '{1}'.",
                nameof(AggregationIntervalEnum), interval));
        }

        public static string GetAzureTableSuffix(AggregationIntervalEnum interval)
        {
            return AggregationIntervalConverter.Get(interval).Item1;
        }

        public static TimeSpan GetIntervalRange(AggregationIntervalEnum interval)
        {
            return AggregationIntervalConverter.Get(interval).Item2;
        }

        /// <summary>
        /// Does a single lookup and hands back both items, instead of calling the two single-value
        /// getters.
        /// </summary>
        public static void GetValues(
            AggregationIntervalEnum interval,
            out string azureTableSuffix, out TimeSpan intervalRange)
        {
            Tuple<string, TimeSpan> tuple = AggregationIntervalConverter.Get(interval);
            azureTableSuffix = tuple.Item1;
            intervalRange = tuple.Item2;
        }
    }
}
