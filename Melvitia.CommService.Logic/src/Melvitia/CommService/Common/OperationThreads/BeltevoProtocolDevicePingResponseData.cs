namespace Melvitia.CommService.Common.OperationThreads
{
    /// <summary>
    /// Device information common to the start-communication (ping) responses of the Beltevo protocol devices
    /// (Multilogger, ULogger, SgxSensor, LoraSensor, WebSensor2); returned by GetLastStartCommResponseDataDelegate.
    /// </summary>
    public abstract class BeltevoProtocolDevicePingResponseData : OpResponseData
    {
        /// <summary>
        /// Firmware version (at least 2 bytes).
        /// </summary>
        public byte[] FW { get; protected set; }
        /// <summary>
        /// Only derived classes set these values (the setters are protected).
        /// MultiloggerPingResponseData takes HwId, SwApi and NConf from answer bytes 6, 7 and 8.
        /// </summary>
        public byte HwId { get; protected set; }
        public byte SwApi { get; protected set; }
        /// <summary>
        /// Configuration number.
        /// </summary>
        public byte NConf { get; protected set; }
    }
}
