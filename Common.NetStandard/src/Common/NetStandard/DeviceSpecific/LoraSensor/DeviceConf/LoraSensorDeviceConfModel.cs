/*
 * Holds the LoraSensor settings that LoraSensorDeviceConfEncDec.Decode fills and Encode writes
 * back into a byte image. The base class carries the flags, send interval, pressure correction,
 * channels with their alarms, and Pt1000 probe settings. The derived class adds identity fields
 * read from the image, and of these Encode uses only Kind, to select the device spec.
 */
using Common.NetStandard.DeviceSpecific.LoraSensor.DeviceConf;
using System.Collections.Generic;

namespace Common.NetStandard.DeviceSpecific.LoraSensor.DeviceConf
{
    public class LoraSensorDeviceConfModel : LoraSensorDeviceConfModelBase
    {
        public int SerNum { get; set; }
        public byte Kind { get; set; }
        public byte HWOpt { get; set; }
        public byte HWPress { get; set; }
        public byte HWCO2 { get; set; }
        public int ProductID { get; set; }
        public byte CustID { get; set; }
    }

    public class LoraSensorDeviceConfModelBase
    {
        public bool OFFButtonEn { get; set; }
        public bool DisplayServiceScreen { get; set; }
        public bool RFPwrMax { get; set; }
        public bool AuditTrailMode { get; set; }

        /// <summary>
        /// Encode accepts only values from 0 to 15.
        /// </summary>
        public byte SendInt { get; set; }
        public short IntCorPress { get; set; }

        public List<Channel> Channels { get; set; }
        public List<ExtPt1000ProbeCfg> ExtPt1000ProbeCfgs { get; set; }


        #region Sub-classes
        public class ChannelIdent
        {
            public byte ChNum { get; set; }
        }
        public class Channel : ChannelIdent
        {
            public bool ChON { get; set; }
            public List<Alarm> Alarms { get; set; }
        }

        public class Alarm
        {
            public byte AlNum { get; set; }
            /// <summary>
            /// Encode stores this as on only if the owning channel's ChON is also true.
            /// </summary>
            public bool On { get; set; }
            public bool Dir { get; set; }
            public short IntVal { get; set; }
            /// <summary>
            /// Hyst and Del must each be 0 to 31, or Encode throws.
            /// </summary>
            public byte Hyst { get; set; }
            public byte Del { get; set; }
        }

        public class ExtPt1000ProbeCfg : ChannelIdent
        {
            public byte RCab { get; set; }
            public byte Probe { get; set; }
            public byte CableL { get; set; }
            public byte CableS { get; set; }
        }
        #endregion Sub-classes
    }
}
