namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol
{
    /// <summary>
    /// Sub-addresses and marks of the Multilogger. Space 0x81 is the configuration EEPROM, 0x82 the RAM,
    /// 0x00 the data flash (as the op threads address them).
    /// </summary>
    public static class Consts
    {
        /// <summary>RTC (read 16 bytes with 0x13, written with 0x14). Nothing in the code fixes the RAM address.</summary>
        public static readonly byte[] ADDRESS_RTC = new byte[] { 0x82, 0x00, 0x01, 0x00 };

        /// <summary>Record pointer (0x13 with data 0x00, 7 bytes: AState, pointer high..low, page id).
        /// Nothing in the code fixes the RAM address.</summary>
        public static readonly byte[] ADDRESS_RECORD_POINTER = new byte[] { 0x82, 0x00, 0x00, 0x00 };

        /// <summary>Time marks of the min/max values, times only (192 bytes, the reference timestamps of
        /// ReadMinMaxTimeMarks, which sends sub-address 0).</summary>
        public static readonly byte[] ADDRESS_READ_TIME_MARKS_OF_MIN_MAX_VALUES_TIMESONLY = new byte[4];

        /// <summary>Bytes 2-3 of a valid data flash page. Nothing in the code fixes the values.</summary>
        public static readonly byte[] DATAFLASH_EXTENDED_HEADER_MARK = new byte[] { 0xA5, 0x5A };
        /// <summary>
        /// Bytes 2-3 of a page in the simple layout. These are the extended mark's two bytes
        /// swapped, so byte order alone tells the two layouts apart.
        /// </summary>
        public static readonly byte[] DATAFLASH_SIMPLE_HEADER_MARK = new byte[] { 0x5A, 0xA5 };
    }
}
