namespace Melvitia.DateTimeUtils
{
    /// <summary>
    /// UH-419: This is same like System.DayOfWeek, only declared with [Flags] attribute.
    /// 
    /// Problem: we need only some dow's as a combination (e.g.: Monday | Thursday)
    /// but all we had were enum members which can be combined, but can not be turned
    /// on and off because there is no [Flags]. Therefore, we have created a copy with
    /// [Flags] and then we've converted it to the native enum.
    /// </summary>
    [System.Flags]
    public enum DayOfWeekFlaggedEnum : int
    {
        None = 0,

        /// <summary>
        /// Bit 0 is Monday. System.DayOfWeek has Sunday = 0, so converting needs a mapping per day;
        /// a plain cast gives the wrong days.
        /// </summary>
        Monday = 1 << 0,       /* bit 0 */
        Tuesday = 1 << 1,      /* bit 1 */
        Wednesday = 1 << 2,    /* bit 2 */
        Thursday = 1 << 3,     /* bit 3 */
        Friday = 1 << 4,    /* bit 4 */
        Saturday = 1 << 5,     /* bit 5 */
        Sunday = 1 << 6,       /* bit 6 */

        /// <summary>
        /// 0b_0111_1111 is 127, all seven day bits. A member added above bit 6 would not be part of
        /// All.
        /// </summary>
        All = 0b_0111_1111     /* everything */
    }
}
