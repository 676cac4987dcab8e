using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads
{
    /// <summary>
    /// Answer of an SgxSensor or LoraSensor to the start of communication (21 bytes; older devices send 18 or 20, the missing
    /// fields read 0): 0-3: SerialNumber (4 BCD bytes, highest digits first), 4-11: NB, 12-13: FW, 14: HwId, 15: SwApi, 16: Scom,
    /// 17: NConf, 18: BattP, 19: CustId, 20: reserved.
    /// </summary>
    public abstract class SensorPingResponseData : BeltevoProtocolDevicePingResponseData
    {
        /// <summary>
        /// Bytes 14-17 are indexed directly, so answers shorter than 18 bytes throw. Only the
        /// slices and bytes 18-19 fall back to 0. Byte 20 is never read.
        /// </summary>
        protected SensorPingResponseData(byte[] data)
        {
            SerialNumber = Numerics.BcdSnToInt(data, 0);
            // Slice always returns a new array, so NB and FW do not share storage with data.
            NB = ResponseDataHelper.Slice(data, 4, 8);
            FW = ResponseDataHelper.Slice(data, 12, 2);
            HwId = data[14];
            SwApi = data[15];
            Scom = data[16];
            NConf = data[17];
            // An 18-byte answer gives BattP and CustId 0, which cannot be told apart from a real 0
            // value.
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

    public abstract class SensorReadConfRequestData : OpRequestData
    {
        public bool ReadDeviceInfoData { get; set; }
    }

    public abstract class SensorReadConfResponseData : OpResponseData
    {
        /// <summary>
        /// data: configuration image (512 bytes: 0x82001000 page, then 0x81000000 page); application: FW[0], FW[1], HwId, SwApi.
        /// </summary>
        protected SensorReadConfResponseData(byte nConf, byte[] data, byte[] application)
        {
            NConf = nConf;
            // The arrays are stored, not copied, so the caller and this object see the same bytes.
            ConfData = data;
            Application = application;
        }

        public byte NConf { get; private set; }

        public byte[] ConfData { get; private set; }

        public byte[] Application { get; private set; }

        /// <summary>
        /// Device information block (256 bytes) of the family's ReadConfOpThread.ReadDeviceInfo.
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

    public abstract class SensorServiceReadRequestData : OpRequestData
    {
        public uint Address { get; set; }
    }

    public abstract class SensorServiceReadResponseData : OpResponseData
    {
        /// <summary>
        /// 256 bytes from Address.
        /// </summary>
        public byte[] Data { get; set; }
    }

    public abstract class SensorServiceWriteRequestData : OpRequestData
    {
        public uint Address { get; set; }

        public byte[] Data { get; set; }
    }

    public abstract class SensorWriteConfRequestData : OpRequestData
    {
        /// <summary>
        /// Configuration image (512 bytes) as the family's ReadConfResponseData.ConfData gives it; bytes 256-495 are written.
        /// </summary>
        public byte[] ConfData { get; set; }
    }

    /// <summary>
    /// A measurement answer of an SgxSensor or LoraSensor, kept as read.
    /// </summary>
    public abstract class SensorRawResponseData : OpResponseData
    {
        protected SensorRawResponseData(byte[] data)
        {
            // Stored as given, without a length check; the derived classes document the expected
            // lengths.
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
