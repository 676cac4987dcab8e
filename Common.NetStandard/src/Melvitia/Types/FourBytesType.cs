namespace Melvitia.Types
{
    /// <summary>
    /// Value held as 4 bytes in device order.
    /// </summary>
    public class FourBytesType
    {
        public FourBytesType()
        {
            // Starts as 4 zero bytes; the setter lets a caller replace the whole array.
            Data = new byte[4];
        }

        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Serial number as the device stores it (4 BCD bytes).
    /// </summary>
    public class SerialNumberType : FourBytesType
    {
    }
}
