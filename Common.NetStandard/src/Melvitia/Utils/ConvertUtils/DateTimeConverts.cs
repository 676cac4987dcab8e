/*
 * Converts between DateTime values and 4-byte unsigned counts of whole seconds since 2000-01-01
 * 00:00. It also converts a TimeSpan to and from a signed 4-byte count of seconds. The plain
 * methods copy bytes in BitConverter's order. The MSP pair swaps the two 16-bit halves of that
 * order.
 */
using System;
using System.Text;

namespace Melvitia.Utils.ConvertUtils
{
    public static class DateTimeConverts
    {
        //DateTime  MSPBytesToDateTime
        public static DateTime MSPBytesToDateTime(byte[] aBytes,int aIndex)
        {
            var dt = new DateTime(2000,1,1);
            var tmpBytes = new byte[] { aBytes[aIndex + 2], aBytes[aIndex + 3], aBytes[aIndex + 0], aBytes[aIndex + 1] };
            var UINT_DT = BitConverter.ToUInt32(tmpBytes, 0);
            return dt.AddSeconds(UINT_DT);
        }
        
        /// <summary>
        /// Writes the BitConverter bytes in the order 2, 3, 0, 1. On a little-endian machine,
        /// 0x00010002 seconds is written as 01 00 02 00. Fractional seconds are cut off by the
        /// cast.
        /// </summary>
        public static void DateTimeToMSPBytes(DateTime aDt,byte[] aBytes,int aIndex)
        {
            var standartDT = new DateTime(2000, 1, 1);
            var t = aDt - standartDT;
            var mspBytes = BitConverter.GetBytes((UInt32)t.TotalSeconds);
            aBytes[aIndex] = mspBytes[2];
            aBytes[aIndex+1] = mspBytes[3];
            aBytes[aIndex+2] = mspBytes[0];
            aBytes[aIndex+3] = mspBytes[1];
        }

        /// <summary>
        /// The result has DateTimeKind.Unspecified, as does the epoch it is built from.
        /// </summary>
        public static DateTime BytesToDateTime(byte[] aBytes,int aIndex)
        {
            var dt = new DateTime(2000, 1, 1);
            var tmpBytes = new byte[4];
            for(int i = 0; i < 4; i++)
            {
                tmpBytes[i] = aBytes[i + aIndex];
            }
            var UINT_DT = BitConverter.ToUInt32(tmpBytes, 0);
            return dt.AddSeconds(UINT_DT);
        }

        public static void DateTimeToBytes(DateTime aDt,byte[] aBytes,int aIndex)
        {
            var standartDT = new DateTime(2000, 1, 1);
            var t = aDt - standartDT;
            var bytes = BitConverter.GetBytes((UInt32)t.TotalSeconds);
            for(int i = 0; i < 4; i++)
            {
                aBytes[i + aIndex] = bytes[i];
            }
        }

        /// <summary>
        /// Returns a new 4-byte array in the same layout that BytesToDateTime reads.
        /// </summary>
        public static byte[] DateTimeToBytes(DateTime aDt)
        {
            var aBytes = new byte[4];
            DateTimeToBytes(aDt, aBytes, 0);
            return aBytes;
        }

        //TimeSpan 
        public static TimeSpan BytesToTimeSpan(byte[] aBytes,int aIndex)
        {
            var tmpBytes = new byte[4];
            for(int i = 0; i < 4; i++)
            {
                tmpBytes[i] = aBytes[i + aIndex];
            }
            // The value is signed, so negative durations round-trip, and it is limited to whole
            // seconds.
            var intTS = BitConverter.ToInt32(tmpBytes, 0);
            return new TimeSpan(0,0,intTS);
        }

        public static void TimeSpanToBytes(TimeSpan aDt,byte[] aBytes,int aIndex)
        {
            var bytes = BitConverter.GetBytes((int)aDt.TotalSeconds);
            for(int i = 0; i < 4; i++)
            {
                aBytes[i + aIndex] = bytes[i];
            }
        }
    }
}
