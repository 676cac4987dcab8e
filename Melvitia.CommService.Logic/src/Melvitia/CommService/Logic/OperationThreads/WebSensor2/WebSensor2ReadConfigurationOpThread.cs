/*
 * Reads the selected sections of a WebSensor2 configuration memory into one buffer and pairs it
 * with details from a follow-up ping. Body passes its own command factories and progress reporter
 * to the static ReadConfigration. That method issues one read command for each block that
 * WebS2ConfMemHelper lists for the requested SectionsMask, then calls
 * WebSensor2PingOpThread.PingWithLogin to get NConf and the firmware bytes. Progress is reported
 * in sub-bands of the given ProgressBounds, and a true result from any wait or progress update
 * stops the read at once.
 */
using Melvitia.CommService.Common.OperationThreads.WebSensor2;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommService.Logic;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.Utils.ConvertUtils;
using System;
using System.Linq;

namespace Melvitia.CommService.Logic.OperationThreads.WebSensor2 {
    public class WebSensor2ReadConfigurationOpThread : WebSensor2OpThread {
        public WebSensor2ReadConfigurationOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device) {
        }

        /// <summary>
        /// Typed view of the base class request data, matching the type that GetOpRequestDataType
        /// declares.
        /// </summary>
        private WebSensor2ReadConfRequestData RequestData => (WebSensor2ReadConfRequestData)requestData;
        protected override Type GetOpRequestDataType() => typeof(WebSensor2ReadConfRequestData);

        protected override void Body() {
            // Progress runs within a default ProgressBounds, and setOpToDone is true, so a true
            // result has already ended the operation and Body just returns.
            if (ReadConfigration(GetLastStartCommResponseData, RequestData, GetTerminated, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateStartCommCmd, CreateTightlyCoupledHandlerOnlyCmd, null, SetOpProgressRatio, new(), true, out var WebSensor2ReadConfResponseData)) {
                return;
            }

            SetOpSuccDone(WebSensor2ReadConfResponseData);
        }

        protected override string GetThreadName() => "WebSensor2ReadConfiguration";

        /// <summary>
        /// Returns true when a wait or progress update says to stop, and false with readConfData
        /// filled on success.
        /// </summary>
        public static bool ReadConfigration(GetLastStartCommResponseDataDelegate getLastStartCommResponseData, WebSensor2ReadConfRequestData requestData, GetTerminatedDelegate getTerminated, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd, CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData, CreateStartCommCmdDelegate createStartCommCmd, CreateTightlyCoupledHandlerOnlyCmdDelegate createTightlyCoupledHandlerOnlyCmd, RefreshSetupActKeepingDelegate refreshSetupActKeeping, SetOpProgressRatioDelegate setOpProgressRatio, ProgressBounds progressBounds, bool setOpToDone, out WebSensor2ReadConfResponseData readConfData) {
            Command cmd = null;
            readConfData = null;
            // Each section is copied into this 7936-byte buffer at its own offset, so the bytes of
            // sections that are not read stay zero.
            byte[] readConfData1 = new byte[7936];
            // Before any reading, the first step reports only the upper end of the 0.05–0.1
            // sub-band of progressBounds.
            ProgressBounds tmpBounds = progressBounds.TransformBounds(0.05, 0.1);
            if (setOpProgressRatio(tmpBounds.TransformRatioToBounds(1))) {
                return true;
            }
            tmpBounds = progressBounds.TransformBounds(0.1, 0.9);
            var readsDts = WebS2ConfMemHelper.GetListOfReads(requestData.SectionsMask);
            for (int i = 0; i < readsDts.Count; i++) {
                var readsDt = readsDts[i];
                // Each read sends the block address as bytes and its length as a single data byte,
                // and expects NToResponse bytes back.
                cmd = createCmd((byte)WebSensor2Protocol.RequestCmdCode.ReadConfiguration, Numerics.IntToBytes(readsDt.Address, true), [readsDt.Length], readsDt.NToResponse);
                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) {
                    return true;
                }
                // NToResponse reply bytes land at OffsetSectionInBuffer in the shared buffer.
                Array.Copy(((WebSensor2ProtocolResponse)cmd.Response).Packet.Data, 0, readConfData1, (int)readsDt.OffsetSectionInBuffer, readsDt.NToResponse);
                // After read i of n, the ratio (i+1)/n is placed in the 0.1–0.9 sub-band; with
                // four reads, the second read reports 2/4 = 0.5.
                if (setOpProgressRatio(tmpBounds.TransformRatioToBounds((double)(i + 1) / readsDts.Count))) {
                    return true;
                }
            }
            // The ping with login runs after the reads, without a serial-number check, and its
            // data supplies NConf and FW for the result. requestData also provides the login
            // credentials.
            if (WebSensor2PingOpThread.PingWithLogin(requestData, createStartCommCmd, createTightlyCoupledHandlerOnlyCmd, createCmd, waitUntilCmdDoneWithSetErrorToOperation, setOpToDone, out var respDt, out var loginResult, false, 0)) {
                return true;
            }
            readConfData = new WebSensor2ReadConfResponseData(respDt.NConf, readConfData1, respDt.FW.ToArray());
            return false;
        }
    }
}
