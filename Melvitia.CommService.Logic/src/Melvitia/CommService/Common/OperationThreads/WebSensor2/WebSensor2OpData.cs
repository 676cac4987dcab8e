using System;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Common.OperationThreads.WebSensor2
{
    /// <summary>
    /// Request data of every WebSensor2 operation (the credentials are used when the device asks for a login).
    /// </summary>
    public class WebSensor2RequestData : OpRequestDataWithSecureCommCredentials
    {
    }

    public class WebSensor2LoginRequestData : WebSensor2RequestData
    {
    }

    public class WebSensor2ReadConfRequestData : WebSensor2RequestData
    {
        /// <summary>
        /// Configuration sections to read (see WebS2ConfMemHelper.GetListOfReads).
        /// </summary>
        public WebS2ConfSectionsEnum SectionsMask { get; set; }
    }

    public class WebSensor2ReadCurrentMeasuredDataRequestData : WebSensor2RequestData
    {
        public bool BasicVariantRequested { get; set; }
    }

    /// <summary>
    /// Answer to PING (87 bytes):
    /// 0-3: SerialNumber (4 BCD bytes, highest digits first), 4-5: FW, 6: HwId, 7: SwApi, 8: NConf,
    /// 9: WhatSetupActSays (SetupActEnum value), 10: SecureCommRequested (not 0 = login required), 11-26: NB, 27-86: reserved.
    /// </summary>
    public class WebSensor2PingResponseData : BeltevoProtocolDevicePingResponseData
    {
        /// <summary>
        /// Bytes up to 10 are indexed directly and the NB segment needs bytes 11-26, so data
        /// shorter than 27 bytes throws. Only FW is zero-filled.
        /// </summary>
        public WebSensor2PingResponseData(byte[] data)
        {
            SerialNumber = Numerics.BcdSnToInt(data, 0);
            FW = ResponseDataHelper.Slice(data, 4, 2);
            HwId = data[6];
            SwApi = data[7];
            NConf = data[8];
            // Not range-checked: a byte with no named member still becomes an enum value.
            WhatSetupActSays = (SetupActEnum)data[9];
            SecureCommRequested = data[10] != 0;
            // The segment refers to data without copying it. Later changes to data show in NB, and
            // NB keeps the whole array alive.
            NB = new ArraySegment<byte>(data, 11, 16);
        }

        public int SerialNumber { get; private set; }

        public bool SecureCommRequested { get; private set; }

        /// <summary>
        /// Random bytes of the device (16), the salt of the login.
        /// </summary>
        public ArraySegment<byte> NB { get; private set; }

        public SetupActEnum WhatSetupActSays { get; private set; }
    }

    public class WebSensor2LoginResponseData : OpResponseData
    {
        /// <summary>
        /// Authentication type of the login answer (byte 0).
        /// </summary>
        public byte LogUser { get; set; }

        /// <summary>
        /// Password type / user rights of the login answer (byte 1).
        /// </summary>
        public byte UserR { get; set; }
    }

    public class WebSensor2ReadConfResponseData : OpResponseData
    {
        /// <summary>
        /// data: configuration buffer (7936 bytes, each read at its OffsetSectionInBuffer).
        /// </summary>
        public WebSensor2ReadConfResponseData(byte nConf, byte[] data, byte[] fw)
        {
            NConf = nConf;
            // Stored, not copied.
            ConfData = data;
            FW = fw;
        }

        public byte NConf { get; private set; }

        public byte[] ConfData { get; private set; }

        /// <summary>
        /// Unlike the ULogger and sensor read answers, only the firmware bytes are kept here, not
        /// HwId and SwApi.
        /// </summary>
        public byte[] FW { get; private set; }
    }

    /// <summary>
    /// Answer to ReadCurrentDevStates, kept as read.
    /// </summary>
    public class WebSensor2ReadCurrentDevStatesResponseData : OpResponseData
    {
        public WebSensor2ReadCurrentDevStatesResponseData(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        /// <summary>
        /// Null unless set after construction.
        /// </summary>
        public WebSensor2PingResponseData PingResponseData { get; set; }
    }

    /// <summary>
    /// Answer to ReadCurrentMeasuredData (basic or full variant), kept as read.
    /// </summary>
    public class WebSensor2ReadCurrentMeasuredDataResponseData : OpResponseData
    {
        public WebSensor2ReadCurrentMeasuredDataResponseData(byte[] data, bool basicVariant)
        {
            Data = data;
            // The flag is kept with data; the length of data is not checked against the variant.
            BasicVariant = basicVariant;
        }

        public byte[] Data { get; private set; }

        public bool BasicVariant { get; private set; }
    }
}
