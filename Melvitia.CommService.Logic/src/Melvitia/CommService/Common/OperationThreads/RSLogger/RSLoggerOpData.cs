using System;
using System.Collections.Generic;
using Melvitia.Types;

namespace Melvitia.CommService.Common.OperationThreads.RSLogger
{
    /// <summary>
    /// Measuring channels of the RS logger (flags); the channel number sent to the device is ChannelEnumToNumber.
    /// </summary>
    [Flags]
    public enum RSLoggerChannelsEnum
    {
        /// <summary>
        /// These are bit flags. Channel1 | Channel3 is 0x05 and All is 0x3F; Undefined (0) means no
        /// channel.
        /// </summary>
        Undefined = 0,
        Channel1 = 0x01,
        Channel2 = 0x02,
        Channel3 = 0x04,
        Channel4 = 0x08,
        Channel5 = 0x10,
        Channel6 = 0x20,
        All = Channel1 | Channel2 | Channel3 | Channel4 | Channel5 | Channel6
    }

    public static class RSLoggerChannelsEnumExtensions
    {
        /// <summary>
        /// Number (1..6) of a single channel.
        /// </summary>
        public static int ChannelEnumToNumber(this RSLoggerChannelsEnum channel)
        {
            // Only single-channel values map to a number; Undefined, All and any combination throw
            // ArgumentException. Channel n is bit n - 1, so Channel5 (0x10) gives 5.
            switch (channel)
            {
                case RSLoggerChannelsEnum.Channel1:
                    return 1;
                case RSLoggerChannelsEnum.Channel2:
                    return 2;
                case RSLoggerChannelsEnum.Channel3:
                    return 3;
                case RSLoggerChannelsEnum.Channel4:
                    return 4;
                case RSLoggerChannelsEnum.Channel5:
                    return 5;
                case RSLoggerChannelsEnum.Channel6:
                    return 6;
                default:
                    throw new ArgumentException("Not a single channel: " + channel, "channel");
            }
        }
    }

    public enum RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum
    {
        /// <summary>
        /// Counters is 0, so an unset WhatToClear selects Counters.
        /// </summary>
        Counters,
        Alarms,
        CountersAndAlarms
    }

    public enum RSLoggerWriteRTCWhatToWriteEnum
    {
        /// <summary>
        /// Clock is 0, so an unset WhatToWrite selects Clock. The StartDelay* fields of
        /// RSLoggerWriteRTCRequestData go with StartDelay and ClockAndStartDelay.
        /// </summary>
        Clock,
        StartDelay,
        ClockAndStartDelay
    }

    /// <summary>
    /// Request data of every RS logger operation.
    /// </summary>
    public class RSLoggerRequestData : OpRequestData
    {
        /// <summary>
        /// Every RS logger request inherits these two fields, so each operation carries its own
        /// company-code setting.
        /// </summary>
        public bool SkipCompanyCodeCheck { get; set; }

        /// <summary>
        /// Company code (4 bytes) expected at EEPROM 0x7C..0x7F; null expects an unset code (FF FF FF FF).
        /// </summary>
        public byte[] CompanyCode { get; set; }
    }

    /// <summary>
    /// Filled by RSLoggerPingOpThread.Ping from the status word and the EEPROM.
    /// </summary>
    public class RSLoggerPingResponseData : OpResponseData
    {
        public byte StatusWordHi { get; set; }
        public byte StatusWordLo { get; set; }
        public int SerialNumber { get; set; }
        public string DeviceDescription { get; set; }
        public ushort Kind { get; set; }
    }

    public class RSLoggerReadConfRequestData : RSLoggerRequestData
    {
        public bool ReadFwVerRequested { get; set; }

        public bool ReadRTCRequested { get; set; }
    }

    /// <summary>
    /// ConfData is created with the object and has a private setter. It is never null, always 512
    /// bytes (0x000..0x1FF), and is filled in place.
    /// </summary>
    public class RSLoggerReadConfResponseData : OpResponseData
    {
        /// <summary>
        /// EEPROM 0x000..0x1FF.
        /// </summary>
        public byte[] ConfData { get; private set; } = new byte[512];

        public ushort FwVer { get; set; }

        public RSLoggerReadRTCResponseData RTCResponseData { get; set; }
    }

    /// <summary>
    /// Answer to CMD_REALTIME_CLOCK_READ: 0-6: RTC registers 2..8 as RSLoggerWriteRTCOpThread writes them
    /// (BCD second, minute, hour, day, day of week, month, year - 2000).
    /// </summary>
    public class RSLoggerReadRTCResponseData : OpResponseData
    {
        /// <summary>
        /// Only bytes 0-6 are decoded. The BCD minute byte 0x30 means 30 minutes, not 48.
        /// </summary>
        public RSLoggerReadRTCResponseData(byte[] data)
        {
            DtDevice = ResponseDataHelper.BcdRtcToDateTime(data, 0);
        }

        public DateTime DtDevice { get; private set; }
    }

    public class RSLoggerReadCurrentDevStatesResponseData : OpResponseData
    {
        public RSLoggerPingResponseData PingResponseData { get; set; }
        public ushort RecordPointer { get; set; }
        public ushort FwVer { get; set; }
    }

    public class RSLoggerReadCurrentMeasuredDataRequestData : RSLoggerRequestData
    {
        /// <summary>
        /// Channels whose max and min values are read.
        /// </summary>
        public RSLoggerChannelsEnum MinMaxRequestedForChannels { get; set; }
    }

    /// <summary>
    /// All three dictionaries are created with the object and cannot be replaced, so they are never
    /// null; they stay empty until filled.
    /// </summary>
    public class RSLoggerReadCurrentMeasuredDataResponseData : OpResponseData
    {
        /// <summary>
        /// Answer to CMD_ADC_READ.
        /// </summary>
        public byte[] Adc { get; set; }

        /// <summary>
        /// Answer to CMD_DAT_READ per channel: 0-3 max, 4-7 min (MSPFloat).
        /// </summary>
        public Dictionary<RSLoggerChannelsEnum, byte[]> MaxMinRawData { get; private set; } = new Dictionary<RSLoggerChannelsEnum, byte[]>();

        public Dictionary<RSLoggerChannelsEnum, MSPFloat> Maxs { get; private set; } = new Dictionary<RSLoggerChannelsEnum, MSPFloat>();

        public Dictionary<RSLoggerChannelsEnum, MSPFloat> Mins { get; private set; } = new Dictionary<RSLoggerChannelsEnum, MSPFloat>();
    }

    public class RSLoggerReadDataMemoryResponseData : OpResponseData
    {
        public RSLoggerReadConfResponseData ReadConfData { get; set; }

        /// <summary>
        /// EEPROM pages (256 bytes each) from 0x200 up to the trailing empty pages.
        /// </summary>
        public byte[] Data { get; set; }

        public byte StatusWordHi { get; set; }
        public byte StatusWordLo { get; set; }
    }

    public class RSLoggerWriteRTCRequestData : RSLoggerRequestData
    {
        public RSLoggerWriteRTCWhatToWriteEnum WhatToWrite { get; set; }

        /// <summary>
        /// Time to write into the device RTC, valid at DtCommService.
        /// </summary>
        public DateTime DtDevice { get; set; }

        /// <summary>
        /// Local time of the service when DtDevice was taken; the time elapsed since then is added to DtDevice.
        /// </summary>
        public DateTime DtCommService { get; set; }

        public byte StartDelayMinute { get; set; }
        public byte StartDelayHour { get; set; }
        public byte StartDelayDayOfMonth { get; set; }
    }

    /// <summary>
    /// Every bool here defaults to false. A request that sets only ConfData asks for nothing else
    /// and leaves AllowWriteToReadOnlyArea off.
    /// </summary>
    public class RSLoggerWriteConfRequestData : RSLoggerRequestData
    {
        public bool ReadMeasuredDataRequested { get; set; }

        public bool WriteToRTCRequested { get; set; }

        public RSLoggerWriteRTCRequestData WriteToRtcData { get; set; }

        /// <summary>
        /// Also write the bytes outside the user-writable EEPROM ranges.
        /// </summary>
        public bool AllowWriteToReadOnlyArea { get; set; }

        /// <summary>
        /// EEPROM 0x000..0x1FF as RSLoggerReadConfResponseData.ConfData gives it; only the changed bytes are written.
        /// </summary>
        public byte[] ConfData { get; set; }

        public bool DeleteMeasuredDataRequested { get; set; }

        public bool ClearCounterRequested { get; set; }
    }

    public class RSLoggerWriteConfResponseData : OpResponseData
    {
        /// <summary>
        /// Keeps the reference it is given, null included, and does not copy it.
        /// </summary>
        public RSLoggerWriteConfResponseData(RSLoggerReadDataMemoryResponseData readDataMemoryResponseData)
        {
            ReadDataMemoryResponseData = readDataMemoryResponseData;
        }

        /// <summary>
        /// Measured data read before the write (null when not requested).
        /// </summary>
        public RSLoggerReadDataMemoryResponseData ReadDataMemoryResponseData { get; private set; }
    }

    public class RSLoggerSetBaterryExchangeRequestData : RSLoggerRequestData
    {
        public bool WriteToRTCRequested { get; set; }

        public RSLoggerWriteRTCRequestData WriteToRtcData { get; set; }
    }

    public class RSLoggerClearCounterMinMaxAlarmIndicationRequestData : RSLoggerRequestData
    {
        public RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum WhatToClear { get; set; }
    }
}
