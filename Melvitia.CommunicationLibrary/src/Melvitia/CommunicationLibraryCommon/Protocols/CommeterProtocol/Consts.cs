using System.Collections.Generic;

namespace Melvitia.CommunicationLibraryCommon.Protocols.CommeterProtocol
{
    /// <summary>
    /// Lengths count the command, length and checksum bytes (3) plus the payload. 0x05 carries two
    /// address bytes, so its length is 5; 0x06 adds a data byte, giving 6.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Whole length of a request per command code: [cmd][len][payload][sum]; payload: 5 read EEPROM addrH addrL,
        /// 6 write EEPROM addrH addrL data, 2 load the RTC register; the others carry none
        /// (1 read RTC, 7 erase data memory, 0x0A status, 0x10 last written record, 0x1F firmware version).
        /// </summary>
        public static readonly IDictionary<byte, int> REQ_CMD_LENS = new Dictionary<byte, int>()
        {
            { 0x01, 3 },
            { 0x02, 4 },
            { 0x05, 5 },
            { 0x06, 6 },
            { 0x07, 3 },
            { 0x0A, 3 },
            { 0x10, 3 },
            { 0x1F, 3 },
        };
    }
}
