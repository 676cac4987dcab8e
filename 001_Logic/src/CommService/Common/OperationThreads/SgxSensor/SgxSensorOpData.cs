using System;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.SgxSensor
{
    public enum SgxSensorEnterServiceModeEnum
    {
        BothActsOff,
        ActForwardOn,
        ActTurnedOnInBackAndForthDirections,
        ActAtFullPowerOnInBackAndForthDirections
    }

    /// <summary>
    /// Answer to the start of communication (21 bytes; older devices send 18 or 20, the missing fields read 0):
    /// 0-3: SerialNumber (4 BCD bytes, highest digits first), 4-11: NB, 12-13: FW, 14: HwId, 15: SwApi, 16: Scom,
    /// 17: NConf, 18: BattP, 19: CustId, 20: reserved.
    /// </summary>
    public class SgxSensorPingResponseData : BeltevoProtocolDevicePingResponseData
    {
        public SgxSensorPingResponseData(byte[] data)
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

    public class SgxSensorReadConfRequestData : OpRequestData
    {
        public bool ReadDeviceInfoData { get; set; }
    }

    public class SgxSensorReadConfResponseData : OpResponseData
    {
        /// <summary>
        /// data: configuration image (512 bytes: 0x82001000 page, then 0x81000000 page); application: FW[0], FW[1], HwId, SwApi.
        /// </summary>
        public SgxSensorReadConfResponseData(byte nConf, byte[] data, byte[] application)
        {
            NConf = nConf;
            ConfData = data;
            Application = application;
        }

        public byte NConf { get; private set; }

        public byte[] ConfData { get; private set; }

        public byte[] Application { get; private set; }

        /// <summary>
        /// Device information block (256 bytes) of SgxSensorReadConfOpThread.ReadDeviceInfo.
        /// </summary>
        public byte[] DeviceInfoData { get; private set; }

        public void JoinDeviceInfoData(byte[] deviceInfoData)
        {
            DeviceInfoData = deviceInfoData;
        }
    }

    public class SgxSensorEnterServiceModeRequestData : OpRequestData
    {
        public SgxSensorEnterServiceModeEnum Mode { get; set; }
    }

    public class SgxSensorServiceReadRequestData : OpRequestData
    {
        public uint Address { get; set; }
    }

    public class SgxSensorServiceReadResponseData : OpResponseData
    {
        /// <summary>
        /// 256 bytes from Address.
        /// </summary>
        public byte[] Data { get; set; }
    }

    public class SgxSensorServiceWriteRequestData : OpRequestData
    {
        public uint Address { get; set; }

        public byte[] Data { get; set; }
    }

    public class SgxSensorWriteConfRequestData : OpRequestData
    {
        /// <summary>
        /// Configuration image (512 bytes) as SgxSensorReadConfResponseData.ConfData gives it; bytes 256-495 are written.
        /// </summary>
        public byte[] ConfData { get; set; }

        public override void Verify()
        {
            if (ConfData == null || ConfData.Length < 512)
                throw new ArgumentException("ConfData must hold 512 bytes.");
        }
    }

    /// <summary>
    /// Answer to command 0x11 (30 bytes), kept as read.
    /// </summary>
    public class SgxSensorReadCurrentMeasuredDataResponseData : OpResponseData
    {
        public SgxSensorReadCurrentMeasuredDataResponseData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }

    /// <summary>
    /// Answer to command 0x12 (24 bytes), kept as read.
    /// </summary>
    public class SgxSensorReadRawDataResponseData : OpResponseData
    {
        public SgxSensorReadRawDataResponseData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
