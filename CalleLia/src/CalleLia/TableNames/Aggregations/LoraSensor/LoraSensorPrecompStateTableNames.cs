/*
 * Fixes the LoraSensor base table names for the generic builders. Both builders use the shared
 * aggregation intervals, and the aggregation builder also makes one table per allowed IntEval
 * ident.
 */
using CalleLia.Consts;

namespace CalleLia.TableNames.Aggregations.LoraSensor
{
    public class LoraSensorPrecompStateTableNamesBuilder : PrecompStateTableNamesBuilder
    {
        public LoraSensorPrecompStateTableNamesBuilder()
        : base("LoraSensorReportPrecompState", CommonConsts.AggregationIntervals)
        { }
    }


    public class LoraSensorAggregationTableNamesBuilder : AggregationTableNamesBuilder
    {
        public LoraSensorAggregationTableNamesBuilder()

        : base("LoraSensorReportAggregations", CommonConsts.AggregationIntervals, CommonConsts.AllowedIntEvalIdents)
        {
        }
    }
}
