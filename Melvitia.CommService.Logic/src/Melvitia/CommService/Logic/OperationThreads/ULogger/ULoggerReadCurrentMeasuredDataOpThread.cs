/*
 * Reads a ULogger's current measured data in a basic or a full variant and returns it parsed. Body
 * takes the variant from the optional request data and passes it to the static
 * ReadCurrentMeasuredData. ReadDeviceInfo also calls that method, always asking for the full
 * variant. The variant chooses both the command address and the size argument, and the same flag
 * is handed to the response parser.
 */
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Consts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    internal class ULoggerReadCurrentMeasuredDataOpThread : ULoggerOpThread
    {
        public ULoggerReadCurrentMeasuredDataOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : 
            base(operationId, cmdsTable, device)
        {
        }

        protected override bool CanOpRequestDataBeNull() => true;

        protected override Type GetOpRequestDataType() => typeof(ULoggerReadCurrentMeasuredDataRequestData);

        protected override string GetThreadName() => "ULoggerReadCurrentMeasuredData";

        protected override void Body()
        {
            // Missing request data, or a request without BasicVariantRequested, gives the full
            // variant.
            var basicVariantRequested = false;
            if (requestData != null && ((ULoggerReadCurrentMeasuredDataRequestData)requestData).BasicVariantRequested)
                basicVariantRequested = true;

            var result = ReadCurrentMeasuredData(basicVariantRequested,
                WaitUntilCmdDoneWithSetErrorToOperation,
                CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                out ULoggerReadCurrentMeasuredDataResponseData responseData,
                true);
            if (result)
                return;

            SetOpSuccDone(responseData);
        }

        public static bool ReadCurrentMeasuredData(bool basicVariantRequested, 
            WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData,
            out ULoggerReadCurrentMeasuredDataResponseData responseData,
            bool setOpToDone)
        {
            responseData = null;
            // Command 0x11: basic uses address zero and size 0x74 (116); full uses address 00 00
            // 00 01 and size 0xD4 (212).
            Command cmd = createCmdNoData(0x11,
                basicVariantRequested ? Consts.ADDRESS_ZERO : new byte[] { 0x00, 0x00, 0x00, 0x01 },
                basicVariantRequested ? 0x74 : 0xD4);
            // True means the command failed and responseData stays null, so callers return without
            // reading it.
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                return true;

            // The parser gets the same variant flag, because the two variants differ in size.
            responseData = new ULoggerReadCurrentMeasuredDataResponseData(((ULoggerProtocolResponse)cmd.Response).Packet.Data, basicVariantRequested);
            return false;
        }
    }
}
