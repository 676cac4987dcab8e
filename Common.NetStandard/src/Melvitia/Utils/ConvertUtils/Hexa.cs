namespace Melvitia.Utils.ConvertUtils
{
    public static class Hexa
    {
        /// <summary>
        /// Two hexadecimal digits: 0x0A -> "0A".
        /// </summary>
        public static string ByteToString(byte b)
        {
            return b.ToString("X2");
        }
    }
}
