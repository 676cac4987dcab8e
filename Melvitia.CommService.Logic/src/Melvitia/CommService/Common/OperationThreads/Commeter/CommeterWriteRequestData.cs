using System;

namespace Melvitia.CommService.Common.OperationThreads.Commeter
{
    /// <summary>
    /// Request data of the Commeter OpWriteRTC operation.
    /// </summary>
    public class CommeterWriteRTCRequestData : OpRequestData
    {
        /// <summary>
        /// Time to write into the device RTC, valid at DtCommService.
        /// </summary>
        public DateTime DtDevice { get; set; }

        /// <summary>
        /// Local time of the service when DtDevice was taken; the time elapsed since then is added to DtDevice.
        /// </summary>
        public DateTime DtCommService { get; set; }
    }

    /// <summary>
    /// Request data of the Commeter OpWriteConfiguration operation.
    /// </summary>
    public class CommeterWriteConfRequestData : OpRequestData
    {
        public bool ReadMeasuredDataRequested { get; set; }
        public bool WriteToRTCRequested { get; set; }
        /// <summary>
        /// Goes with WriteToRTCRequested. The time elapsed since DtCommService is added to
        /// DtDevice. Example: DtDevice 10:00:00 taken at 09:59:50 and written at 09:59:55 gives
        /// 10:00:05.
        /// </summary>
        public CommeterWriteRTCRequestData WriteToRtcData { get; set; }

        /// <summary>
        /// Configuration page (256 bytes, EEPROM 0x1F00..0x1FFF) as CommeterReadConfResponseData.ConfData gives it.
        /// </summary>
        public byte[] ConfData { get; set; }

        public bool DeleteMeasuredDataRequested { get; set; }
    }

    /// <summary>
    /// Response data of the Commeter OpWriteConfiguration operation.
    /// </summary>
    public class CommeterWriteConfResponseData : OpResponseData
    {
        /// <summary>
        /// Keeps the reference it is given, null included, and does not copy it.
        /// </summary>
        public CommeterWriteConfResponseData(CommeterReadDataMemoryResponseData readDataMemoryResponseData)
        {
            ReadDataMemoryResponseData = readDataMemoryResponseData;
        }

        /// <summary>
        /// Measured data read before the write (null when not requested).
        /// </summary>
        public CommeterReadDataMemoryResponseData ReadDataMemoryResponseData { get; private set; }
    }
}
