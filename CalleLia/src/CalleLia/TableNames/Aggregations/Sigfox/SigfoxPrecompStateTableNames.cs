/*
 * Binds the Sigfox report base names to the generic builders. Both take the shared aggregation
 * intervals, and the aggregation variant also produces one table name per allowed IntEval ident.
 */
using CalleLia.Consts;

namespace CalleLia.TableNames.Aggregations.Sigfox
{
    public class SigfoxPrecompStateTableNamesBuilder : PrecompStateTableNamesBuilder
    {
        public SigfoxPrecompStateTableNamesBuilder()
        : base("SigfoxReportPrecompState", CommonConsts.AggregationIntervals)
        { }
    }
    public class SigfoxAggregationTableNamesBuilder : AggregationTableNamesBuilder
    {
        public SigfoxAggregationTableNamesBuilder()

        : base("SigfoxReportAggregations", CommonConsts.AggregationIntervals, CommonConsts.AllowedIntEvalIdents)
        {
        }
    }
}
