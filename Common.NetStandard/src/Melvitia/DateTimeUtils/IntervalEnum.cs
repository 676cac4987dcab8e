namespace Melvitia.DateTimeUtils
{
    /// <summary>
    /// There are variety of "intervals" device works on.
    /// </summary>
    public enum IntervalEnum : int
    {
        /// <summary>
        /// Values are implicit, 0 through 24 in declaration order. Inserting or reordering a member
        /// shifts every value after it.
        /// </summary>
        _1s,
        _2s,
        _3s,
        _4s,
        _5s,
        _10s,
        _15s,
        _20s,
        _30s,
        _1min,
        _2min,
        _3min,
        _4min,
        _5min,
        _10min,
        _15min,
        _20min,
        _30min,
        _1hour,
        _2hour,
        _3hour,
        _4hour,
        _6hour,
        _8hour,
        _12hour
    }
}
