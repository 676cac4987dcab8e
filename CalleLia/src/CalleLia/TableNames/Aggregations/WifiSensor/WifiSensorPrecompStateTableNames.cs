/*
 * Sets the WifiSensor base table names for the generic builders. Both rely on the shared
 * aggregation intervals, and the aggregation builder also creates one table name per allowed
 * IntEval ident.
 */
using CalleLia.Consts;

namespace CalleLia.TableNames.Aggregations.WifiSensor
{
    public class WifiSensorPrecompStateTableNamesBuilder : PrecompStateTableNamesBuilder
    {
        public WifiSensorPrecompStateTableNamesBuilder()
        : base("WifiSensorReportPrecompState", CommonConsts.AggregationIntervals)
        { }
    }


    public class WifiSensorAggregationTableNamesBuilder : AggregationTableNamesBuilder
    {
        public WifiSensorAggregationTableNamesBuilder()

        : base("WifiSensorReportAggregations", CommonConsts.AggregationIntervals, CommonConsts.AllowedIntEvalIdents)
        {
        }
    }
}
