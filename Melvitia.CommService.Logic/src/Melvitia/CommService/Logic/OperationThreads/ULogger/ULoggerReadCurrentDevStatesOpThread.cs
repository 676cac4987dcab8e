/*
 * Reads a ULogger's current device states with a single no-data command and returns them as parsed
 * response data. The static ReadCurrentDevStates does the device work through delegates and is
 * also called by ReadDeviceInfo. Body runs it as a standalone operation, which needs no request
 * data.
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

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    internal class ULoggerReadCurrentDevStatesOpThread : ULoggerOpThread
    {
        public ULoggerReadCurrentDevStatesOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : 
            base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName() => "ReadCurrentDevStates";
        protected override bool CanOpRequestDataBeNull() => true;

        protected override void Body()
        {
            var result = ReadCurrentDevStates(WaitUntilCmdDoneWithSetErrorToOperation,
                CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                out ULoggerReadCurrentDevStatesResponseData responseData,
                true);
            if (result)
                return;

            // Standalone results also carry the last start-communication response; the static
            // method does not set this.
            responseData.PingResponseData = LastStartCommResponseData;
            SetOpSuccDone(responseData);
        }

        public static bool ReadCurrentDevStates(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData,
            out ULoggerReadCurrentDevStatesResponseData responseData,
            bool setOpToDone)
        {
            responseData = null;
            // Command 0x20 at address zero with size argument 30. A true wait result means
            // failure, and responseData stays null.
            Command cmd = createCmdNoData(0x20, Consts.ADDRESS_ZERO, 30);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                return true;

            // The raw response bytes are parsed by the response-data constructor.
            responseData = new ULoggerReadCurrentDevStatesResponseData(((ULoggerProtocolResponse)cmd.Response).Packet.Data);
            return false;
        }
    }
}
