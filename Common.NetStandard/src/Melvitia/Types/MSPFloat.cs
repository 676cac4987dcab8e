using Melvitia.Utils.ConvertUtils;

namespace Melvitia.Types
{
    /// <summary>
    /// IEEE 754 single as the MSP loggers send it: two 16-bit words, the high word first, each word
    /// low byte first (the same word order as DateTimeConverts.MSPBytesToDateTime).
    /// </summary>
    public class MSPFloat
    {
        public MSPFloat(byte[] data, int index)
        {
            // The low word comes from bytes 2 and 3 and the high word from bytes 0 and 1. Example:
            // 80 3F 00 00 gives raw 0x3F800000, which is 1.0.
            uint rawValue = (uint)((data[index + 2] | (data[index + 3] << 8)) | ((data[index] | (data[index + 1] << 8)) << 16));
            float value;
            State = Numerics.RawToFloat(rawValue, out value);
            Value = value;
        }

        /// <summary>
        /// The number (0 when State is not Normal).
        /// </summary>
        public float Value { get; private set; }

        public FloatStateEnum State { get; private set; }

        public override string ToString()
        {
            return (State == FloatStateEnum.Normal) ? Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : State.ToString();
        }
    }
}
