/*
 * Logs in to a ULogger over secure communication without the automatic start-comm. PingWithLogin
 * runs the ping and the login as one command and, unless the request asks to skip it, checks the
 * device's serial number, using -1 when the device identity has none. A device that does not ask
 * for secure communication makes the operation throw; otherwise the logged-in user byte is
 * returned.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger {
	public class ULoggerLoginOpThread : ULoggerOpThread {
		public ULoggerLoginOpThread(uint operationId, CmdsTable cmdsTable,
			DeviceIdent device) : base(operationId, cmdsTable, device) {
		}

		private ULoggerLoginRequestData RequestData => (ULoggerLoginRequestData)requestData;

		protected override Type GetOpRequestDataType() => typeof(ULoggerLoginRequestData);

		protected override string GetThreadName() => "ULoggerLoginOpThread";

		protected override bool IsAutoStartCommNeeded() => false;

		protected override void Body() {
			var optReqDt = RequestData;

			if (ULoggerPingOpThread.PingWithLogin(
				optReqDt,
				CreateStartCommCmd,
				CreateTightlyCoupledHandlerOnlyCmd,
				CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
				WaitUntilCmdDoneWithSetErrorToOperation,
				true,
				out ULoggerPingResponseData pingResponseData,
				out byte logedInUser,
				(requestData == null || !requestData.StartCommSNCheckSkipRequested),
				DeviceIdent.SerialNumber ?? -1
				)) {
				// True means the wait already recorded a failure on the operation.
				return;
			}

			if (!pingResponseData.SecureCommRequested) {
				throw DevCommException.Create(DevCommErrorEnum.ULogger_device_doesnt_support_secure_comm);
			}

			var od = new ULoggerLoginResponseData();
			od.LogUser = logedInUser;
			SetOpSuccDone(od);
		}
	}
}
