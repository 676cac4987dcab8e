/*
 * Reads the current device states of a WebSensor2 with one command and returns them together with
 * the data from the last start-communication reply. The static ReadCurrentDevStates only sends the
 * command and decodes the payload, so other threads can call it. Body adds
 * LastStartCommResponseData to the result before it reports success.
 */
using Melvitia.CommService.Common.OperationThreads.WebSensor2;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommService.Logic;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol;

namespace Melvitia.CommService.Logic.OperationThreads.WebSensor2 {
    class WebSensor2ReadCurrentDevStatesOpThread : WebSensor2OpThread {
        public WebSensor2ReadCurrentDevStatesOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device) {
        }

        protected override string GetThreadName() => "ReadCurrentDevStates";

        /// <summary>
        /// No request parameters are used, so null request data is accepted.
        /// </summary>
        protected override bool CanOpRequestDataBeNull() => true;

        protected override void Body() {
            // A true result means the operation was stopped during the wait, so Body reports no
            // response.
            if (ReadCurrentDevStates(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, out var responseData, true)) {
                return;
            }
            //  Pokud by tohle doběhlo, tak bude vždy PingResponseData:
            responseData.PingResponseData = LastStartCommResponseData;
            SetOpSuccDone(responseData);
        }

        /// <summary>
        /// Returns true to stop, with responseData still null, or false with the decoded states.
        /// </summary>
        public static bool ReadCurrentDevStates(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData, out WebSensor2ReadCurrentDevStatesResponseData responseData, bool setOpToDone) {
            responseData = null;
            // The command carries no data, uses the zero address and expects the basic
            // device-states response length.
            var cmd = createCmdNoData((byte)WebSensor2Protocol.RequestCmdCode.ReadCurrentDevStates, Consts.ADDRESS_ZERO, (byte)WebS2PingLengthsEnum.ReadDeviceStatesNRespBasic);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) {
                return true;
            }

            byte[] decodedData = ((WebSensor2ProtocolResponse)cmd.Response).Packet.Data;

            // Ok, měl by být dekódován, chci tady ale získat i surová dat, pokud by se dekódování nepovedlo. Nebudu žádné chyby řešit:
            responseData = new(decodedData);

            return false;
        }
    }
}
