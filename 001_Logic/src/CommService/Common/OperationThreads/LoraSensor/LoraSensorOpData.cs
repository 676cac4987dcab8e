using System;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.LoraSensor
{
    public enum LoraSensorEnterServiceModeEnum
    {
        ZeroLevelMeasuring,
        LevelMeasuring,
        DigitalAndAnalogueOutput,
        MasterResetLaserIsTurnedOff
    }

    /// <summary>
    /// Answer to the start of communication (21 bytes; older devices send 18 or 20, the missing fields read 0):
    /// 0-3: SerialNumber (4 BCD bytes, highest digits first), 4-11: NB, 12-13: FW, 14: HwId, 15: SwApi, 16: Scom,
    /// 17: NConf, 18: BattP, 19: CustId, 20: reserved.
    /// </summary>
    public class LoraSensorPingResponseData : BeltevoProtocolDevicePingResponseData
    {
        public LoraSensorPingResponseData(byte[] data)
        {
            SerialNumber = Numerics.BcdSnToInt(data, 0);
            NB = ResponseDataHelper.Slice(data, 4, 8);
            FW = ResponseDataHelper.Slice(data, 12, 2);
            HwId = data[14];
            SwApi = data[15];
            Scom = data[16];
            NConf = data[17];
            BattP = ResponseDataHelper.ByteAt(data, 18);
            CustId = ResponseDataHelper.ByteAt(data, 19);
        }

        public int SerialNumber { get; private set; }

        /// <summary>
        /// Random bytes of the device (8), the key of the service mode entry.
        /// </summary>
        public byte[] NB { get; private set; }

        public byte Scom { get; private set; }

        /// <summary>
        /// Battery state in percent.
        /// </summary>
        public byte BattP { get; private set; }

        /// <summary>
        /// Customer identification.
        /// </summary>
        public byte CustId { get; private set; }
    }

    public class LoraSensorReadConfRequestData : OpRequestData
    {
        public bool ReadDeviceInfoData { get; set; }
    }

    public class LoraSensorReadConfResponseData : OpResponseData
    {
        /// <summary>
        /// data: configuration image (512 bytes: 0x82001000 page, then 0x81000000 page); application: FW[0], FW[1], HwId, SwApi.
        /// </summary>
        public LoraSensorReadConfResponseData(byte nConf, byte[] data, byte[] application)
        {
            NConf = nConf;
            ConfData = data;
            Application = application;
        }

        public byte NConf { get; private set; }

        public byte[] ConfData { get; private set; }

        public byte[] Application { get; private set; }

        /// <summary>
        /// Device information block (256 bytes) of LoraSensorReadConfOpThread.ReadDeviceInfo.
        /// </summary>
        public byte[] DeviceInfoData { get; private set; }

        public void JoinDeviceInfoData(byte[] deviceInfoData)
        {
            DeviceInfoData = deviceInfoData;
        }
    }

    public class LoraSensorEnterServiceModeRequestData : OpRequestData
    {
        public LoraSensorEnterServiceModeEnum Mode { get; set; }
    }

    public class LoraSensorServiceReadRequestData : OpRequestData
    {
        public uint Address { get; set; }
    }

    public class LoraSensorServiceReadResponseData : OpResponseData
    {
        /// <summary>
        /// 256 bytes from Address.
        /// </summary>
        public byte[] Data { get; set; }
    }

    public class LoraSensorServiceWriteRequestData : OpRequestData
    {
        public uint Address { get; set; }

        public byte[] Data { get; set; }
    }

    public class LoraSensorWriteConfRequestData : OpRequestData
    {
        /// <summary>
        /// Configuration image (512 bytes) as LoraSensorReadConfResponseData.ConfData gives it; bytes 256-495 are written.
        /// </summary>
        public byte[] ConfData { get; set; }

        public override void Verify()
        {
            if (ConfData == null || ConfData.Length < 512)
                throw new ArgumentException("ConfData must hold 512 bytes.");
        }
    }

    /// <summary>
    /// Answer to ReadCurrentMeasuredData (30 bytes), kept as read.
    /// </summary>
    public class LoraSensorReadCurrentMeasuredDataResponseData : OpResponseData
    {
        public LoraSensorReadCurrentMeasuredDataResponseData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    /// <summary>
    /// Answer to ReadRawData (24 bytes), kept as read.
    /// </summary>
    public class LoraSensorReadRawDataResponseData : OpResponseData
    {
        public LoraSensorReadRawDataResponseData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
