using System;
using Melvitia.Configuration.Types.Commeter;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Filled by CommeterPingOpThread.Ping from the status word and the EEPROM.
    /// </summary>
    public class CommeterPingResponseData : OpResponseData
    {
        public byte StatusWordHi { get; set; }
        public byte StatusWordLo { get; set; }
        public int SerialNumber { get; set; }
        public string DeviceDescription { get; set; }
        public byte Kind { get; set; }
    }

    public class CommeterReadConfRequestData : OpRequestData
    {
        public bool ReadRTCRequested { get; set; }
    }

    /// <summary>
    /// ConfData is created with the object and has a private setter. It is never null, always 256
    /// bytes (0x1F00..0x1FFF), and is filled in place.
    /// </summary>
    public class CommeterReadConfResponseData : OpResponseData
    {
        /// <summary>
        /// EEPROM 0x1F00..0x1FFF; byte 245 holds FwVer.
        /// </summary>
        public byte[] ConfData { get; private set; } = new byte[256];

        public byte FwVer { get; set; }

        public CommeterReadRTCResponseData RTCResponseData { get; set; }
    }

    /// <summary>
    /// Answer to the RTC read (command 0x01): 0-6: time as WriteRTCHelper writes it (BCD second, minute, hour,
    /// day, day of week, month, year - 2000).
    /// </summary>
    public class CommeterReadRTCResponseData : OpResponseData
    {
        /// <summary>
        /// Only bytes 0-6 are decoded, so data needs at least 7 bytes. The BCD byte 0x59 means 59
        /// seconds, not 89. Decoding happens once, here.
        /// </summary>
        public CommeterReadRTCResponseData(byte[] data)
        {
            DtDevice = ResponseDataHelper.BcdRtcToDateTime(data, 0);
        }

        public DateTime DtDevice { get; private set; }
    }

    public class CommeterReadDataMemoryResponseData : OpResponseData
    {
        public CommeterReadConfResponseData ReadConfData { get; set; }

        /// <summary>
        /// EEPROM lines (16 bytes each) from 0x0000 up to the trailing empty lines, without the configuration lines 0x1F00..0x1FFF.
        /// </summary>
        public byte[] Data { get; set; }

        public byte StatusWordHi { get; set; }
        public byte StatusWordLo { get; set; }
    }

    public class CommeterReadCurrentDevStatesResponseData : OpResponseData
    {
        public CommeterPingResponseData PingResponseData { get; set; }
        /// <summary>
        /// RecordType decides which value is meaningful: SampleCnt for Ssd, MemOccupacy for Dn.
        /// </summary>
        public RecordTypeCommeterEnum RecordType { get; set; }

        /// <summary>
        /// Stored values (Ssd record type).
        /// </summary>
        public int SampleCnt { get; set; }

        /// <summary>
        /// Memory occupancy in percent (Dn record type).
        /// </summary>
        public float MemOccupacy { get; set; }

        public byte FwVer { get; set; }
    }
}
