/*
 * Sends command 0x1a to a ULogger while it is held in the flash-erase setup state. The setup state
 * is cancelled only when that command did not finish well; after a good finish it is left in
 * place.
 */
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger {
	public class ULoggerQuickFlashEraseOpThread : ULoggerSetupActKeeperOpThread {
		public ULoggerQuickFlashEraseOpThread(uint operationId, CmdsTable cmdsTable,
			CommunicationLibrary.DeviceIdentification.DeviceIdent device)
			: base(operationId, cmdsTable, device) {
		}

		protected override string GetThreadName() => "ULoggerQuickFlashErase";

		protected override bool CanOpRequestDataBeNull() => true;

		protected override void Body() {
			if (StartSetupActKeeping(SetupActEnum.FlashEraseInProgressAndInformPC))
				return;

			bool dobreUkonceni = false;
			bool zrusitSetupAct = false;
			try {
				var rq0 = CreateCmdForOkResponse(0x1a);
				// An early return here still passes through the finally block below.
				if (WaitUntilCmdDoneWithSetErrorToOperation(rq0))
					return;

				dobreUkonceni = true;
			}
			catch (Exception e) {
				SetOpFailed(e);
			}
			finally {
				try {
					if (!dobreUkonceni) {
						CancelSetupActKeeping();
					}
				}
				catch (Exception ex) {
					SetOpFailed(ex);
				}
				finally {
					// This runs in every case. Its out flag, like termination, suppresses the
					// success report that otherwise follows.
					SetOpToDoneIfOpInFailedState(out zrusitSetupAct);
				}
			}

			if (zrusitSetupAct || Terminated)
				return;

			SetOpSuccDone();
		}
	}
}
