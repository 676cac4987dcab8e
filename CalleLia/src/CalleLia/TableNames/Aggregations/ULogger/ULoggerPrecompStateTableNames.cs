/*
 * Provides the ULogger base table names to the generic builders. Both use the common aggregation
 * intervals, and the aggregation builder adds one name for each allowed IntEval ident.
 */
using CalleLia.Consts;

namespace CalleLia.TableNames.Aggregations.ULogger
{
    public class ULoggerPrecompStateTableNamesBuilder : PrecompStateTableNamesBuilder
    {
        public ULoggerPrecompStateTableNamesBuilder()
        : base("ULoggerReportPrecompState", CommonConsts.AggregationIntervals)
        { }
    }

    public class ULoggerAggregationTableNamesBuilder : AggregationTableNamesBuilder
    {
        public ULoggerAggregationTableNamesBuilder()

        : base("ULoggerReportAggregations", CommonConsts.AggregationIntervals, CommonConsts.AllowedIntEvalIdents)
        {
        }
    }
}
