/*
 * Fixes the WebSensor base table names for the generic builders. Both builders use the shared
 * aggregation intervals, and the aggregation builder also makes one table per allowed IntEval
 * ident.
 */
using CalleLia.Consts;

namespace CalleLia.TableNames.Aggregations.WebSensor
{
    public class WebSensorPrecompStateTableNamesBuilder : PrecompStateTableNamesBuilder
    {
        public WebSensorPrecompStateTableNamesBuilder()
        : base("WebSensorReportPrecompState", CommonConsts.AggregationIntervals)
        { }
    }

    public class WebSensorAggregationTableNamesBuilder : AggregationTableNamesBuilder
    {
        public WebSensorAggregationTableNamesBuilder()

        : base("WebSensorReportAggregations", CommonConsts.AggregationIntervals, CommonConsts.AllowedIntEvalIdents)
        {
        }
    }
}
