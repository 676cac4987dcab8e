/*
 * Holds a ULogger in the edit-configuration-from-PC setup state for as long as the operation runs.
 * After entering that state and restarting communication, it reads the configuration only when the
 * request forces it or the device's NConf differs from the caller's. It then reports success with
 * NConf and that configuration, which is null when the read is skipped, and keeps polling. The
 * finally block handles cleanup: clients are cancelled when the flag is set, otherwise the setup
 * state is cancelled on the device and a failed operation is moved to done.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using System;
using System.Threading;
using Melvitia.CommService.Logic.OperationThreads.Common;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger {
	public class ULoggerKeepEditConfFromPcModeOpThread : ULoggerSetupActKeeperOpThread {
		public ULoggerKeepEditConfFromPcModeOpThread(uint operationId, CmdsTable cmdsTable,
			DeviceIdent device) : base(operationId, cmdsTable, device) {
		}

		private ULoggerKeepEditConfFromPcModeRequestData RequestData =>
			(ULoggerKeepEditConfFromPcModeRequestData)requestData;

		protected override Type GetOpRequestDataType() =>
			typeof(ULoggerKeepEditConfFromPcModeRequestData);

		protected override void Body() {
			if (StartSetupActKeeping(SetupActEnum.EditConfFromPCInProgressAndInformPC))
				return;

			bool dobreUkonceni = false;
			bool zrusitSetupAct = false;

			try {
				if (StartComm(false))
					return;

				ULoggerReadConfResponseData readConfResponseData = null;
				// For example, caller NConf 5, device NConf 5 and no forcing flag skip the read,
				// so readConfResponseData stays null.
				if (RequestData.ReadConfNoMatterNConfEquals || LastStartCommResponseData.NConf != RequestData.NConf) {
					RequestData.readConfRequestData.SecureCommCredentials = RequestData?.SecureCommCredentials;
					if (ULoggerReadConfigurationOpThread.ReadConfigration(
						GetLastStartCommResponseData,
						RequestData.readConfRequestData,
						GetTerminated,
						WaitUntilCmdDoneWithSetErrorToOperation,
						CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
						CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
						CreateStartCommCmd,
						CreateTightlyCoupledHandlerOnlyCmd,
						RefreshSetupActKeeping,
						SetOpProgressRatio,
						new ProgressBounds(),
						false,
						out readConfResponseData))
						return;
				}

				var od = new ULoggerKeepEditConfFromPcModeResponseData();
				od.NConf = LastStartCommResponseData.NConf;
				od.readConfResponseData = readConfResponseData;
				SetOpSuccDone(od);

				dobreUkonceni = true;

				// Every 20 ms the setup state is refreshed. The loop ends on termination, or when
				// IsOpUndertakenBySuccessorOp returns false with its out flag true, since a true
				// return clears the flag again.
				while (!Terminated && !zrusitSetupAct) {
					Thread.Sleep(20);
					if (RefreshSetupActKeeping())
						return;

					if (IsOpUndertakenBySuccessorOp(out zrusitSetupAct)) {
						zrusitSetupAct = false;
					}
				}
			}
			catch (Exception e) {
				SetOpFailed(e);
			}
			finally {
				if (zrusitSetupAct)
					CancelAllOpClients();
				else {
					try {
						if (!zrusitSetupAct) {
							CancelSetupActKeeping();
						}
					}
					catch (Exception ex) {
						SetOpFailed(ex);
					}
					finally {
						if (!dobreUkonceni) {
							SetFailedOpToDone();
						}
					}
				}
			}
		}

		protected override string GetThreadName() => "ULoggerKeepEditConfFromPcMode";
	}
}
