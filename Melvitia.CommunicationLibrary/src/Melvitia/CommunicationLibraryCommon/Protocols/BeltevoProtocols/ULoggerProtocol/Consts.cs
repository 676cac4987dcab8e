namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol
{
    /// <summary>
    /// Sub-addresses, marks and command codes of the ULogger. Space 0x81 is the flash of the processor
    /// (64 KiB, the configuration at 0x7600..0x83FF, the information memory D, C, B, A at 0x1800..0x19FF),
    /// 0x82 the RAM.
    /// </summary>
    public static class Consts
    {
        /// <summary>RTC (8 bytes, read with CMD_READ, written with CMD_WRITE). Nothing in the code fixes the RAM address.</summary>
        public static readonly byte[] ADDRESS_RTC = new byte[] { 0x82, 0x00, 0x01, 0x00 };

        /// <summary>Segments of the information memory, erased with 0x15 before they are written (128 bytes each).</summary>
        public static readonly byte[] ADDRESS_DEL_INFO_B = new byte[] { 0x81, 0x00, 0x19, 0x00 };
        /// <summary>
        /// The segments lie 128 bytes apart: D at 0x1800, C at 0x1880, B at 0x1900. Each
        /// sub-address is the space, 0x00, then the high and low byte of the flash address.
        /// </summary>
        public static readonly byte[] ADDRESS_DEL_INFO_C = new byte[] { 0x81, 0x00, 0x18, 0x80 };
        public static readonly byte[] ADDRESS_DEL_INFO_D = new byte[] { 0x81, 0x00, 0x18, 0x00 };

        /// <summary>Bytes 2-3 of a valid data flash page. Nothing in the code fixes the values.</summary>
        public static readonly byte[] DATAFLASH_EXTENDED_HEADER_MARK = new byte[] { 0xA5, 0x5A };
        public static readonly byte[] DATAFLASH_SIMPLE_HEADER_MARK = new byte[] { 0x5A, 0xA5 };

        public enum CmdCodeEnum : byte
        {
            /// <summary>
            /// These are the same codes the Multilogger reads and writes its RTC with.
            /// </summary>
            CMD_READ = 0x13,
            CMD_WRITE = 0x14,
            /// <summary>Raw read (SgxSensor and LoraSensor read their raw data with the same code).</summary>
            CMD_READ_RAW = 0x12
        }

        public enum CmdRawSubaddressEnum : byte
        {
            /// <summary>Raw data of the software; ULoggerReadRawDataOpThread expects this many bytes in the answer (24,
            /// the length of the raw data of the sensors).</summary>
            CMDRAW_SW = 0x18
        }
    }
}
