namespace Melvitia.Utils.ConvertUtils
{
    /// <summary>
    /// State of a 4-byte IEEE 754 single read from a device (Numerics.BytesToFloat, MSPFloat).
    /// Normal, Ok and VALID are one state: the bytes hold a usable number.
    /// </summary>
    public enum FloatStateEnum
    {
        /// <summary>
        /// These are fixed numbers. A switch can name only one of Normal, Ok and VALID, and
        /// ToString may print any of the three.
        /// </summary>
        Normal = 0,
        Ok = Normal,
        VALID = Normal,
        /// <summary>Not a number, e.g. erased memory (FF FF FF FF).</summary>
        NaN = 1,
        PositiveInfinity = 2,
        NegativeInfinity = 3,
    }
}
