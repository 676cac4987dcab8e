using CalleLia.Enums;

namespace CalleLia.Consts
{
    /// <summary>
    /// Both arrays are static readonly references only; their elements stay writable, so code
    /// reading them must not assign into them.
    /// </summary>
    public static class CommonConsts
    {
        /// <summary>
        /// Intervals for which the report precomp-state and aggregation tables exist.
        /// </summary>
        public static readonly AggregationIntervalEnum[] AggregationIntervals = new AggregationIntervalEnum[]
        {
            AggregationIntervalEnum.OneDay,
            AggregationIntervalEnum.OneHour
        };

        /// <summary>
        /// Interval evaluation idents with an aggregation table each (as SigfoxConsts/LoraSensorConsts.AllowedIntEvalValues).
        /// </summary>
        public static readonly int[] AllowedIntEvalIdents = new int[] { 0, 1, 2, 3 };
    }
}
