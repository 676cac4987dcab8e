/*
 * Supplies the MS base table names to the generic builders. Both use the common aggregation
 * intervals, and the aggregation builder also adds a name per allowed IntEval ident.
 */
using CalleLia.Consts;

namespace CalleLia.TableNames.Aggregations.MS
{
    public class MSPrecompStateTableNamesBuilder : PrecompStateTableNamesBuilder
    {
        public MSPrecompStateTableNamesBuilder()
        : base("MSReportPrecompState", CommonConsts.AggregationIntervals)
        { }
    }
    public class MSAggregationTableNamesBuilder : AggregationTableNamesBuilder
    {
        public MSAggregationTableNamesBuilder()

        : base("MSReportAggregations", CommonConsts.AggregationIntervals, CommonConsts.AllowedIntEvalIdents)
        {
        }
    }
}
