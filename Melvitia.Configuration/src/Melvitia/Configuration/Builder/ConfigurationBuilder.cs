using System;
using System.Linq;
using System.Text;
using Melvitia.Utils.CalcUtils;
using Melvitia.ServiceUtils.EventHandlers;

namespace Melvitia.Configuration.Builder
{
    public abstract class ConfigurationBuilder
    {
        /// <summary>
        /// Based on configuration from MSW
        /// </summary>
        public void SetConfCRC16(byte[] aData, int aIndex)
        {
            var bytes = new byte[2];

            // Calculate CRC16 of first 254 bytes
            var crc16 = Crc16.CalcCRC16(aData, aIndex, 254);

            // copy into byte array and revert order
            bytes = BitConverter.GetBytes(crc16);
            // Reversing BitConverter's little-endian host order stores the high CRC byte first.
            Array.Reverse(bytes);

            // write bytes at correct doc position (254-255)
            Array.Copy(bytes, 0, aData, aIndex + 254, 2);
        }


        public event LogMessageEventHandler LogMessageEvent;
        protected void OnLogMessageEvent(object sender, LogMessageEventArgs e)
        {
            // The event is null when nobody subscribed, and invoking it then would throw.
            if(LogMessageEvent != null)
            {
                LogMessageEvent(sender, e);
            }
        }

        /// <summary>
        /// The handler is optional; with null, OnLogMessageEvent does nothing until someone
        /// subscribes.
        /// </summary>
        public ConfigurationBuilder(LogMessageEventHandler aLogMessageEvent = null)
        {
            this.LogMessageEvent = aLogMessageEvent;
        }
    }
}
