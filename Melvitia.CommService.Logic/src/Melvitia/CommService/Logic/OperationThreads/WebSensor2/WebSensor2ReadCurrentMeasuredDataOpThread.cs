/*
 * Reads the current measured values of a WebSensor2 in a basic or a full variant. Body derives the
 * variant from optional request data and passes it to the static ReadCurrentMeasuredData. That
 * method picks the address and the expected length, sends one command and decodes the reply with
 * the same flag, so the layout matches the request.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.WebSensor2;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommService.Logic;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.WebSensor2 {
    class WebSensor2ReadCurrentMeasuredDataOpThread:WebSensor2OpThread {
        public WebSensor2ReadCurrentMeasuredDataOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device) {
        }
        protected override bool CanOpRequestDataBeNull() => true;
        protected override Type GetOpRequestDataType() => typeof(WebSensor2ReadCurrentMeasuredDataRequestData);

        protected override string GetThreadName() => "WebSensor2ReadCurrentMeasuredData";

        protected override void Body() {
            // Without request data the full variant is read; only BasicVariantRequested set to
            // true selects the basic one.
            bool basicVariant = false;
            if (requestData != null) {
                if ((requestData as WebSensor2ReadCurrentMeasuredDataRequestData).BasicVariantRequested) {
                    basicVariant = true;
                }
            }
            // setOpToDone is true, so a true result has already ended the operation and Body just
            // returns.
            if (ReadCurrentMeasuredData(basicVariant, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, out var responseData, true)) {
                return;
            }

            SetOpSuccDone(responseData);
        }

        /// <summary>
        /// Returns true to stop, leaving responseData null, or false with the decoded values.
        /// </summary>
        public static bool ReadCurrentMeasuredData(bool basicVariantRequested, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData, out WebSensor2ReadCurrentMeasuredDataResponseData responseData, bool setOpToDone) {
            responseData = null;
            
            // The basic variant uses the zero address and the AllValuesNRespBasic length; the full
            // variant uses address bytes 00 00 00 01 and the AllValuesNRespFull length.
            Command cmd = createCmdNoData((byte)WebSensor2Protocol.RequestCmdCode.ReadCurrentMeasuredData, basicVariantRequested ? Consts.ADDRESS_ZERO : new byte[] { 0x00, 0x00, 0x00, 0x01 }, basicVariantRequested ? (byte)WebS2PingLengthsEnum.AllValuesNRespBasic : (byte)WebS2PingLengthsEnum.AllValuesNRespFull);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) {
                return true;
            }

            // The payload is parsed with the same variant flag, because basic and full replies are
            // requested with different expected lengths.
            byte[] decodedData = ((WebSensor2ProtocolResponse)cmd.Response).Packet.Data;

            // Ok, měl by být dekódován, chci tady ale získat i surová dat, pokud by se dekódování nepovedlo. Nebudu žádné chyby řešit:
            responseData = new(decodedData, basicVariantRequested);
            return false;
        }
    }
}
