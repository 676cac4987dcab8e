namespace CalleLia.Enums
{
    /// <summary>
    /// Aggregation intervals of the report tables (suffix and range in AggregationIntervalConverter).
    /// </summary>
    public enum AggregationIntervalEnum
    {
        /// <summary>
        /// Implicit values: OneDay is 0 and OneHour is 1; reordering renumbers them.
        /// </summary>
        OneDay,
        OneHour
    }
}
