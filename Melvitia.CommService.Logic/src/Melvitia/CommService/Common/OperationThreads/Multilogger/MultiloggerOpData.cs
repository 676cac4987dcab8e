using System;
using System.Collections;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.Multilogger
{
    /// <summary>
    /// NoSwitch is 0, so a request whose Switch is never set means no switch.
    /// </summary>
    public enum MultiloggerClearCounterAndMinMaxSwitchEnum
    {
        NoSwitch,
        Switch
    }

    /// <summary>
    /// NoSwitch is 0 here too, so an unset Switch is NoSwitch.
    /// </summary>
    public enum MultiloggerDeactAlarmSwitchEnum
    {
        NoSwitch,
        Switch
    }

    /// <summary>
    /// GetReferenceTimestamp (0, the default) asks for the 192-byte answer of command 33;
    /// GetRTCCalibrationData asks for the 320-byte one.
    /// </summary>
    public enum ReadMinMaxTimeMarkBehaviourEnum
    {
        GetReferenceTimestamp,
        GetRTCCalibrationData
    }

    /// <summary>
    /// Answer to the Ping command (56 bytes):
    /// 0-3: SerialNumber (4 BCD bytes, highest digits first), 4-5: FW, 6: HwId, 7: SwApi, 8: NConf,
    /// 9: WhatSetupActSays (SetupActEnum value), 10-17: NB, 18-55: reserved.
    /// </summary>
    public class MultiloggerPingResponseData : BeltevoProtocolDevicePingResponseData
    {
        /// <summary>
        /// The fields come from bytes 0-17, so data needs at least 18 bytes; the reserved bytes
        /// 18-55 are not read. Example: SN bytes 12 34 56 78 give 12345678.
        /// </summary>
        public MultiloggerPingResponseData(byte[] data)
        {
            SerialNumber = Numerics.BcdSnToInt(data, 0);
            FW = ResponseDataHelper.Slice(data, 4, 2);
            HwId = data[6];
            SwApi = data[7];
            NConf = data[8];
            // The cast does no range check, so a byte outside SetupActEnum still becomes an enum
            // value.
            WhatSetupActSays = (SetupActEnum)data[9];
            NB = ResponseDataHelper.Slice(data, 10, 8);
        }

        public int SerialNumber { get; private set; }

        /// <summary>
        /// Random bytes of the device (8), the key of the service mode entry.
        /// </summary>
        public byte[] NB { get; private set; }

        public SetupActEnum WhatSetupActSays { get; private set; }
    }

    /// <summary>
    /// Answer to CMD_DSP (26 bytes), kept as read.
    /// </summary>
    public class MultiloggerReadCurrentDevStatesResponseData : OpResponseData
    {
        /// <summary>
        /// Stores the array reference as read, with no length check.
        /// </summary>
        public MultiloggerReadCurrentDevStatesResponseData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        /// <summary>
        /// Set after construction, so it is null until assigned.
        /// </summary>
        public MultiloggerPingResponseData PingResponseData { get; set; }
    }

    /// <summary>
    /// Answer to CMD_DAT (213 bytes), kept as read; MultiloggerReadConfigurationOpThread.ReadDeviceInfo picks
    /// 0, 2: pgm, 3: ee, 4: prog serial number, 6-13, 14 + i * 12 (12 bytes of channel i, 16 channels), 206-211.
    /// </summary>
    public class MultiloggerReadCurrentMeasuredDataResponseData : OpResponseData
    {
        public MultiloggerReadCurrentMeasuredDataResponseData(byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Channel i starts at 14 + i * 12. Channel 5 starts at 74, and channel 15 takes 194-205,
        /// just before 206-211.
        /// </summary>
        public byte[] data;
    }

    /// <summary>
    /// PagesMask bit i selects page i, which sits at offset i * 256 of the 65536-byte ConfData
    /// (page 31 at 7936).
    /// </summary>
    public class MultiloggerReadConfRequestData : OpRequestData
    {
        /// <summary>
        /// Configuration pages (256 of 256 bytes) to read.
        /// </summary>
        public BitArray PagesMask { get; set; }

        public bool ReadDevicePcTime { get; set; }

        public bool ReadDeviceInfoData { get; set; }
    }

    public class MultiloggerReadConfResponseData : OpResponseData
    {
        /// <summary>
        /// data: configuration memory (65536 bytes, page i at i * 256); version: FW[0], FW[1], 0, SwApi.
        /// </summary>
        public MultiloggerReadConfResponseData(byte[] data, byte[] version)
        {
            ConfData = data;
            // Example: FW 02 05 with SwApi 3 gives the version 02 05 00 03.
            Version = version;
        }

        public byte[] ConfData { get; private set; }

        public byte[] Version { get; private set; }

        public MultiloggerReadFromRtcResponseData ReadFromRtcRespData { get; set; }

        /// <summary>
        /// Device information block (512 bytes) of MultiloggerReadConfigurationOpThread.ReadDeviceInfo.
        /// </summary>
        public byte[] DeviceInfoData { get; private set; }

        /// <summary>
        /// This is the only way to set DeviceInfoData. A second call replaces the earlier block,
        /// and the reference is stored without copying.
        /// </summary>
        public void JoinDeviceInfoData(byte[] deviceInfoData)
        {
            DeviceInfoData = deviceInfoData;
        }
    }

    /// <summary>
    /// Answer to the RTC read (16 bytes): 0-6: time as WriteRTCHelper writes it (BCD second, minute, hour,
    /// day, day of week, month, year - 2000), 7-15: reserved.
    /// </summary>
    public class MultiloggerReadFromRtcResponseData : OpResponseData
    {
        /// <summary>
        /// Only bytes 0-6 are decoded; reserved bytes 7-15 are ignored.
        /// </summary>
        public MultiloggerReadFromRtcResponseData(byte[] data)
        {
            DtDevice = ResponseDataHelper.BcdRtcToDateTime(data, 0);
        }

        public DateTime DtDevice { get; private set; }
    }

    public class MultiloggerReadDataMemoryResponseData : OpResponseData
    {
        public MultiloggerReadDataMemoryResponseData(byte[] data, MultiloggerReadConfResponseData readConfData)
        {
            Data = data;
            ReadConfData = readConfData;
        }

        /// <summary>
        /// Data flash pages (4096 bytes each) of the last unbroken page sequence.
        /// </summary>
        public byte[] Data { get; private set; }

        public MultiloggerReadConfResponseData ReadConfData { get; private set; }
    }

    public class MultiloggerKeepEditConfFromPcModeRequestData : OpRequestData
    {
        /// <summary>
        /// Read the configuration even when the device NConf equals NConf.
        /// </summary>
        public bool ReadConfNoMatterNConfEquals { get; set; }

        /// <summary>
        /// Configuration number the client holds.
        /// </summary>
        public byte NConf { get; set; }

        public MultiloggerReadConfRequestData readConfRequestData;
    }

    /// <summary>
    /// As an IOpChainAncestorResponseData, this can be handed by Operations.AddOp to a successor's
    /// AncestorResponseData, such as that of MultiloggerWriteConfRequestData.
    /// </summary>
    public class MultiloggerKeepEditConfFromPcModeResponseData : OpResponseData, IOpChainAncestorResponseData
    {
        public byte NConf { get; set; }

        /// <summary>
        /// Configuration read (null when the device NConf was the expected one).
        /// </summary>
        public MultiloggerReadConfResponseData readConfResponseData;
    }

    /// <summary>
    /// Example: DtDevice 08:30:00 taken at DtCommService 08:29:00 and written at 08:29:02 puts
    /// 08:30:02 into the RTC.
    /// </summary>
    public class MultiloggerWriteToRtcRequestData : OpRequestData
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
    /// The client supplies AncestorTicket. AncestorResponseData is filled in by Operations.AddOp,
    /// not by the client.
    /// </summary>
    public class MultiloggerWriteConfRequestData : OpRequestData, IOpChainSuccessorRequestData
    {
        public uint AncestorTicket { get; set; }

        public IOpChainAncestorResponseData AncestorResponseData { get; set; }

        public bool ReadMeasuredDataRequested { get; set; }

        public bool WriteToRTCRequested { get; set; }

        public MultiloggerWriteToRtcRequestData WriteToRtcData { get; set; }

        /// <summary>
        /// Configuration pages (256 of 256 bytes) to write; page 0 is never written.
        /// </summary>
        public BitArray PagesMask { get; set; }

        /// <summary>
        /// Configuration memory (65536 bytes, page i at i * 256) as MultiloggerReadConfResponseData.ConfData gives it.
        /// </summary>
        public byte[] ConfData { get; set; }

        public bool DeleteMeasuredDataRequested { get; set; }
    }

    public class MultiloggerWriteConfResponseData : OpResponseData
    {
        /// <summary>
        /// Keeps the reference it is given, null included, and does not copy it.
        /// </summary>
        public MultiloggerWriteConfResponseData(MultiloggerReadDataMemoryResponseData readDataMemoryResponseData)
        {
            ReadDataMemoryResponseData = readDataMemoryResponseData;
        }

        /// <summary>
        /// Measured data read before the write (null when not requested).
        /// </summary>
        public MultiloggerReadDataMemoryResponseData ReadDataMemoryResponseData { get; private set; }
    }

    public class MultiloggerClearCounterAndMinMaxValuesRequestData : OpRequestData
    {
        /// <summary>
        /// When Switch is NoSwitch (the default, 0), ClearMinMaxChannelsMask is not used for
        /// clearing.
        /// </summary>
        public MultiloggerClearCounterAndMinMaxSwitchEnum Switch { get; set; }

        /// <summary>
        /// Channels (up to 16) whose min/max values are cleared when Switch is Switch.
        /// </summary>
        public BitArray ClearMinMaxChannelsMask { get; set; }
    }

    public class MultiloggerDeactAlarmsRequestData : OpRequestData
    {
        public MultiloggerDeactAlarmSwitchEnum Switch { get; set; }

        public uint Pin { get; set; }
    }

    public class MultiloggerReadMinMaxTimeMarksRequestData : OpRequestData
    {
        public ReadMinMaxTimeMarkBehaviourEnum Behaviour { get; set; }
    }

    /// <summary>
    /// Answer to command 33 (192 bytes of reference timestamps or 320 bytes of RTC calibration data), kept as read.
    /// </summary>
    public class MultiloggerReadMinMaxTimeMarksResponseData : OpResponseData
    {
        public MultiloggerReadMinMaxTimeMarksResponseData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    public class MultiloggerSetSupplyRegistersRequestData : OpRequestData
    {
        public byte Aux0 { get; set; }

        public byte Aux1 { get; set; }
    }

    public class MultiloggerReadEEPROMDigiSondRequestData : OpRequestData
    {
        public byte InputIndex { get; set; }
    }

    public class MultiloggerReadEEPROMDigiSondResponseData : OpResponseData
    {
        /// <summary>
        /// inputIndex: input of the DigiSond (sub-address byte 2 of the answer); data: its EEPROM (256 bytes).
        /// </summary>
        public MultiloggerReadEEPROMDigiSondResponseData(byte inputIndex, byte[] data)
        {
            InputIndex = inputIndex;
            Data = data;
        }

        public byte InputIndex { get; private set; }

        public byte[] Data { get; private set; }
    }

    /// <summary>
    /// Example: 20 data bytes go to 0x50..0x63, and 0xFF fills the remaining 12 bytes, 0x64..0x6F.
    /// </summary>
    public class MultiloggerWriteEEPROMDigiSondRequestData : OpRequestData
    {
        public byte InputIndex { get; set; }

        /// <summary>
        /// EEPROM bytes (16 to 32) written at 0x50; missing bytes of the second 16 are written as 0xFF.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
