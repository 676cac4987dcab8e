using System;
using System.Collections;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.ULogger
{
    /// <summary>
    /// Value sent as the 4th sub-address byte of the clear command.
    /// </summary>
    public enum ULoggerClearCounterAndMinMaxSwitchEnum : byte
    {
        /// <summary>
        /// The values are explicit because the byte itself goes to the device; renumbering changes
        /// what is sent.
        /// </summary>
        NO = 0,
        ONCE = 1,
        CONTINUAL = 2
    }

    /// <summary>
    /// Like the other enums here without explicit values, members take 0, 1, 2 and so on in
    /// declaration order, so reordering them changes their values.
    /// </summary>
    public enum ULoggerControlDeviceEnum
    {
        ShutDown,
        Reboot,
        QuickIdleFreeze,
        QuickIdle
    }

    public enum ULoggerDeactAlarmSwitchEnum
    {
        SP1,
        SP2,
        SPX
    }

    public enum ULoggerEnterServiceModeEnum
    {
        StandardFunctioning,
        ShowingLockedHw,
        OverrideLockedHw
    }

    public enum ULoggerFlashErasePartEnum
    {
        Hw,
        AppSw,
        BootSw,
        Configuration,
        Bootloader
    }

    /// <summary>
    /// Request data of every ULogger operation (the credentials are used when the device asks for a login).
    /// </summary>
    public class ULoggerRequestData : OpRequestDataWithSecureCommCredentials
    {
    }

    /// <summary>
    /// Answer to the start of communication (57 bytes, or 56 from devices that keep the last serial number byte
    /// in their configuration, 0x82000080 byte 3, which the caller passes as sn3B):
    /// 0-1: FW, 2: DevState, 3-5: Reserve, 6: Scom, 7: NConf, 8: SetupAct, 9: SwApi, 10: HwId,
    /// 11: WhatSetupActSays (SetupActEnum value), 12: SecureCommRequested (not 0 = login required), 13-20: NB,
    /// 21-52: reserved, 53-56: SerialNumber (4 BCD bytes, highest digits first; byte 56 = sn3B when 56 bytes came).
    /// </summary>
    public class ULoggerPingResponseData : BeltevoProtocolDevicePingResponseData
    {
        /// <summary>
        /// Bytes 2-12 are indexed directly, so data needs at least 13 bytes. FW, Reserve, NB and
        /// the serial number are zero-filled when it is shorter.
        /// </summary>
        public ULoggerPingResponseData(byte[] data, byte sn3B)
        {
            FW = ResponseDataHelper.Slice(data, 0, 2);
            DevState = data[2];
            Reserve = ResponseDataHelper.Slice(data, 3, 3);
            Scom = data[6];
            NConf = data[7];
            SetupAct = data[8];
            SwApi = data[9];
            HwId = data[10];
            // Not range-checked: a byte with no named SetupActEnum member still becomes an enum
            // value.
            WhatSetupActSays = (SetupActEnum)data[11];
            SecureCommRequested = data[12] != 0;
            NB = ResponseDataHelper.Slice(data, 13, 8);
            // Slice gives a fresh array, so writing sn3B into it leaves data untouched.
            byte[] sn = ResponseDataHelper.Slice(data, 53, 4);
            // Any answer under 57 bytes takes the last serial byte from sn3B. For 56 bytes, bytes
            // 53-55 come from data and the zero Slice put in sn[3] is overwritten. Shorter answers
            // also leave zeros among the other serial bytes.
            if (data.Length < 57)
                sn[3] = sn3B;
            SerialNumber = Numerics.BcdSnToInt(sn, 0);
        }

        public int SerialNumber { get; private set; }

        public bool SecureCommRequested { get; private set; }

        /// <summary>
        /// Random bytes of the device (8), the salt of the login and the key of the service mode entry.
        /// </summary>
        public byte[] NB { get; private set; }

        public SetupActEnum WhatSetupActSays { get; private set; }

        public byte DevState { get; private set; }

        public byte[] Reserve { get; private set; }

        public byte Scom { get; private set; }

        public byte SetupAct { get; private set; }
    }

    public class ULoggerLoginRequestData : ULoggerRequestData
    {
    }

    public class ULoggerLoginResponseData : OpResponseData
    {
        /// <summary>
        /// User the device logged in (first byte of the login answer).
        /// </summary>
        public byte LogUser { get; set; }
    }

    public class ULoggerReadConfRequestData : ULoggerRequestData
    {
        public MemSectionsEnum SectionsMask { get; set; }

        public bool ReadFromRtcRequested { get; set; }

        public bool ReadDeviceInfoData { get; set; }
    }

    public class ULoggerReadConfResponseData : OpResponseData
    {
        /// <summary>
        /// data: configuration image (66048 bytes: info blocks below 0x200, page i of 0x81000000 at 0x200 + i * 256);
        /// application: FW[0], FW[1], HwId, SwApi.
        /// </summary>
        public ULoggerReadConfResponseData(byte nConf, byte[] data, byte[] application)
        {
            // The arrays are stored, not copied.
            NConf = nConf;
            ConfData = data;
            Application = application;
        }

        public byte NConf { get; private set; }

        public byte[] ConfData { get; private set; }

        public byte[] Application { get; private set; }

        /// <summary>
        /// Null unless set after construction; the constructor does not fill it.
        /// </summary>
        public ULoggerReadFromRtcResponseData ReadFromRtcResponseData { get; set; }

        /// <summary>
        /// Device information block (512 bytes) of ULoggerReadConfigurationOpThread.ReadDeviceInfo.
        /// </summary>
        public byte[] DeviceInfoData { get; private set; }

        /// <summary>
        /// DeviceInfoData stays null until this is called; a later call replaces the earlier block.
        /// </summary>
        public void JoinDeviceInfoData(byte[] deviceInfoData)
        {
            DeviceInfoData = deviceInfoData;
        }
    }

    /// <summary>
    /// Answer to the RTC read (8 bytes): 0-6: time as WriteRTCHelper writes it (BCD second, minute, hour,
    /// day, day of week, month, year - 2000), 7: reserved.
    /// </summary>
    public class ULoggerReadFromRtcResponseData : OpResponseData
    {
        public ULoggerReadFromRtcResponseData(byte[] data)
        {
            // Needs at least 7 bytes. Byte 7 is not read, and fields outside DateTime ranges make
            // the DateTime constructor throw.
            DtDevice = ResponseDataHelper.BcdRtcToDateTime(data, 0);
        }

        public DateTime DtDevice { get; private set; }
    }

    /// <summary>
    /// Answer to command 0x20 (30 bytes): 0-1: AState (as AStateHelper.ByteArrayToAState reads it),
    /// 2: A2, 3: A1, 4: A0 (record pointer address A2:A1:A0, highest byte first), 5-6: PageId (highest byte first),
    /// 7-10: IntTemp, 11-29: reserved.
    /// </summary>
    public class ULoggerReadCurrentDevStatesResponseData : OpResponseData
    {
        /// <summary>
        /// Bytes 2-6 are indexed directly, so data needs at least 7 bytes; IntTemp is zero-filled
        /// past the end.
        /// </summary>
        public ULoggerReadCurrentDevStatesResponseData(byte[] data)
        {
            AState = AStateHelper.ByteArrayToAState(data, 0);
            A2 = data[2];
            A1 = data[3];
            A0 = data[4];
            // For example, A2 0x01, A1 0x23 and A0 0x45 give 0x012345. The result never exceeds
            // 0xFFFFFF.
            RecordPointerAddr = (uint)((A2 << 16) | (A1 << 8) | A0);
            // For example, bytes 0x12 and 0x34 give PageId 0x1234.
            PageId = (ushort)((data[5] << 8) | data[6]);
            IntTemp = ResponseDataHelper.Slice(data, 7, 4);
        }

        public ushort AState { get; private set; }

        public byte A2 { get; private set; }

        public byte A1 { get; private set; }

        public byte A0 { get; private set; }

        public uint RecordPointerAddr { get; private set; }

        public ushort PageId { get; private set; }

        public byte[] IntTemp { get; private set; }

        /// <summary>
        /// Null unless set after construction.
        /// </summary>
        public ULoggerPingResponseData PingResponseData { get; set; }
    }

    public class ULoggerReadCurrentMeasuredDataRequestData : ULoggerRequestData
    {
        public bool BasicVariantRequested { get; set; }
    }

    /// <summary>
    /// Answer to command 0x11: 212 bytes (full) or 116 bytes (basic variant):
    /// 0-1: AState (as AStateHelper.ByteArrayToAState reads it), 2: MemOccP, 3-6: ATime, 7: Alarm1, 8: Alarm2, 9: BattP,
    /// 10: Aux0, 11: Aux1, 12: DevON, 13-15: reserved; then 8 channels c:
    /// full: 16 + c * 24: Value, Min, Max, ClrTime, MinTime, MaxTime (4 bytes each), 208-211: SlfBat;
    /// basic: 16 + c * 12: Value, Min, Max (4 bytes each), 112-115: SlfBat (ClrTimes, MinTimes, MaxTimes are zero).
    /// </summary>
    public class ULoggerReadCurrentMeasuredDataResponseData : OpResponseData
    {
        const int CHANNELS = 8;

        /// <summary>
        /// basicVariant, not data.Length, picks the channel stride, so the flag must match the
        /// answer. Bytes 0-12 are indexed directly; everything after them is zero-filled when data
        /// is short.
        /// </summary>
        public ULoggerReadCurrentMeasuredDataResponseData(byte[] data, bool basicVariant)
        {
            AState = AStateHelper.ByteArrayToAState(data, 0);
            MemOccP = data[2];
            ATime = ResponseDataHelper.Slice(data, 3, 4);
            Alarm1 = data[7];
            Alarm2 = data[8];
            BattP = data[9];
            Aux0 = data[10];
            Aux1 = data[11];
            DevON = data[12];
            int channelLength = basicVariant ? 12 : 24;
            // Each of the six arrays always has CHANNELS entries, whatever the answer length.
            Values = new byte[CHANNELS][];
            MinValues = new byte[CHANNELS][];
            MaxValues = new byte[CHANNELS][];
            ClrTimes = new byte[CHANNELS][];
            MinTimes = new byte[CHANNELS][];
            MaxTimes = new byte[CHANNELS][];
            for (int c = 0; c < CHANNELS; c++)
            {
                // For example, channel 3 starts at 16 + 3 * 24 = 88 in the full variant and at 16
                // + 3 * 12 = 52 in the basic one.
                int offset = 16 + c * channelLength;
                Values[c] = ResponseDataHelper.Slice(data, offset, 4);
                MinValues[c] = ResponseDataHelper.Slice(data, offset + 4, 4);
                MaxValues[c] = ResponseDataHelper.Slice(data, offset + 8, 4);
                // The basic variant gets a fresh 4-byte zero array per channel, so these entries
                // are never null and never shared.
                ClrTimes[c] = basicVariant ? new byte[4] : ResponseDataHelper.Slice(data, offset + 12, 4);
                MinTimes[c] = basicVariant ? new byte[4] : ResponseDataHelper.Slice(data, offset + 16, 4);
                MaxTimes[c] = basicVariant ? new byte[4] : ResponseDataHelper.Slice(data, offset + 20, 4);
            }
            // This is 16 + 8 * 24 = 208 for the full variant and 16 + 8 * 12 = 112 for the basic
            // one.
            SlfBat = ResponseDataHelper.Slice(data, 16 + CHANNELS * channelLength, 4);
        }

        public ushort AState { get; private set; }
        public byte MemOccP { get; private set; }
        public byte[] ATime { get; private set; }
        public byte Alarm1 { get; private set; }
        public byte Alarm2 { get; private set; }
        public byte BattP { get; private set; }
        public byte Aux0 { get; private set; }
        public byte Aux1 { get; private set; }
        public byte DevON { get; private set; }
        public byte[][] Values { get; private set; }
        public byte[][] MinValues { get; private set; }
        public byte[][] MaxValues { get; private set; }
        public byte[][] ClrTimes { get; private set; }
        public byte[][] MinTimes { get; private set; }
        public byte[][] MaxTimes { get; private set; }
        public byte[] SlfBat { get; private set; }
    }

    public class ULoggerReadDataMemoryResponseData : OpResponseData
    {
        public ULoggerReadDataMemoryResponseData(byte[] data, ULoggerReadConfResponseData readConfData, byte[] additionalData, byte[] serviceMemoryData)
        {
            // References are stored as given; nothing is copied or checked here.
            Data = data;
            ReadConfData = readConfData;
            AdditionalData = additionalData;
            ServiceMemoryData = serviceMemoryData;
        }

        /// <summary>
        /// Data flash pages (4096 bytes each) of the last unbroken page sequence.
        /// </summary>
        public byte[] Data { get; private set; }

        public ULoggerReadConfResponseData ReadConfData { get; private set; }

        /// <summary>
        /// 64 blocks of 256 bytes from 0x82002400.
        /// </summary>
        public byte[] AdditionalData { get; private set; }

        /// <summary>
        /// 65536 bytes from 0x8E1B0000.
        /// </summary>
        public byte[] ServiceMemoryData { get; private set; }
    }

    public class ULoggerKeepEditConfFromPcModeRequestData : ULoggerRequestData
    {
        /// <summary>
        /// Read the configuration even when the device NConf equals NConf.
        /// </summary>
        public bool ReadConfNoMatterNConfEquals { get; set; }

        /// <summary>
        /// Configuration number the client holds.
        /// </summary>
        public byte NConf { get; set; }

        /// <summary>
        /// A public field, not a property; null unless the caller sets it.
        /// </summary>
        public ULoggerReadConfRequestData readConfRequestData;
    }

    public class ULoggerKeepEditConfFromPcModeResponseData : OpResponseData, IOpChainAncestorResponseData
    {
        public byte NConf { get; set; }

        /// <summary>
        /// Configuration read (null when the device NConf was the expected one).
        /// </summary>
        public ULoggerReadConfResponseData readConfResponseData;
    }

    public class ULoggerWriteToRtcRequestData : ULoggerRequestData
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

    public class ULoggerWriteConfRequestData : ULoggerRequestData, IOpChainSuccessorRequestData
    {
        public uint AncestorTicket { get; set; }

        public IOpChainAncestorResponseData AncestorResponseData { get; set; }

        public bool ReadMeasuredDataRequested { get; set; }

        public bool WriteToRTCRequested { get; set; }

        public ULoggerWriteToRtcRequestData WriteToRtcData { get; set; }

        public MemSectionsEnum SectionsMask { get; set; }

        /// <summary>
        /// Configuration image (66048 bytes) as ULoggerReadConfResponseData.ConfData gives it.
        /// </summary>
        public byte[] ConfData { get; set; }

        public bool DeleteMeasuredDataRequested { get; set; }
    }

    public class ULoggerWriteConfResponseData : OpResponseData
    {
        public ULoggerWriteConfResponseData(ULoggerReadDataMemoryResponseData readDataMemoryResponseData)
        {
            ReadDataMemoryResponseData = readDataMemoryResponseData;
        }

        /// <summary>
        /// Measured data read before the write (null when not requested).
        /// </summary>
        public ULoggerReadDataMemoryResponseData ReadDataMemoryResponseData { get; private set; }
    }

    public class ULoggerClearCounterAndMinMaxValuesRequestData : ULoggerRequestData
    {
        public ULoggerClearCounterAndMinMaxSwitchEnum Switch { get; set; }

        /// <summary>
        /// Channels (up to 8) to clear.
        /// </summary>
        public BitArray ChannelsMask { get; set; }
    }

    public class ULoggerControlDeviceRequestData : ULoggerRequestData
    {
        public ULoggerControlDeviceEnum Action { get; set; }
    }

    public class ULoggerDeactAlarmsRequestData : ULoggerRequestData
    {
        public ULoggerDeactAlarmSwitchEnum Switch { get; set; }

        public uint Pin { get; set; }
    }

    public class ULoggerEnterServiceModeRequestData : ULoggerRequestData
    {
        public ULoggerEnterServiceModeEnum Mode { get; set; }
    }

    public class ULoggerFlashEraseRequestData : ULoggerRequestData
    {
        public ULoggerFlashErasePartEnum Switch { get; set; }
    }

    /// <summary>
    /// For example, NumPages 4 covers 4 * 256 = 1024 bytes from Address.
    /// </summary>
    public class ULoggerServiceReadRequestData : ULoggerRequestData
    {
        public uint Address { get; set; }

        /// <summary>
        /// Number of 256-byte pages to read from Address.
        /// </summary>
        public int NumPages { get; set; }
    }

    public class ULoggerServiceReadResponseData : OpResponseData
    {
        public byte[] Data { get; set; }
    }

    public class ULoggerServiceWriteRequestData : ULoggerRequestData
    {
        public uint Address { get; set; }

        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Answer to the raw read of the software (CMDRAW_SW), kept as read.
    /// </summary>
    public class ULoggerReadRawDataResponseData : OpResponseData
    {
        /// <summary>
        /// Stored as given, without a length check.
        /// </summary>
        public ULoggerReadRawDataResponseData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
