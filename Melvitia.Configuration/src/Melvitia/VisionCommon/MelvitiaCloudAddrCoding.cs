using System;
using System.Text;

namespace Melvitia.VisionCommon
{
    /// <summary>
    /// Coding of the Melvitia cloud addresses into the fixed-size URL fields of the device configuration.
    /// </summary>
    public static class MelvitiaCloudAddrCoding
    {
        /// <summary> ASCII bytes of the address, zero-terminated and zero-padded to aLength bytes. </summary>
        public static byte[] Encode(string aAddress, int aLength)
        {
            byte[] address = Encoding.ASCII.GetBytes(aAddress);
            // Using >= keeps at least one zero byte, so the field is always terminated; an address
            // of exactly aLength bytes throws.
            if (address.Length >= aLength)
            {
                throw new ArgumentException("Address does not fit into the field", "aAddress");
            }
            byte[] result = new byte[aLength];
            Array.Copy(address, result, address.Length);
            return result;
        }
    }
}
