/*
 * Base for ULogger operations that hold the device in a setup state through command 0x1c.
 * StartSetupActKeeping refuses a device that already reports a setup state, sends the entering
 * value (0 for edit configuration, 6 for flash erase) and then runs StartComm.
 * RefreshSetupActKeeping resends that value at most once per interval. CancelSetupActKeeping sends
 * the leaving value, 1 or 7. Both pick their value from WhatSetupActSays of the last start-comm
 * response and throw for any other state.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger {
	public abstract class ULoggerSetupActKeeperOpThread : ULoggerOpThread {
		/// <summary>
		/// SetupAct mode refresh interval in milliseconds.
		/// </summary>
		private const int SETUPACT_MODE_REFRESH_INTERVAL = 60000;

		/// <summary>
		/// Tick count of the last 0x1c send, set by start and refresh; the refresh interval is
		/// measured from it.
		/// </summary>
		private int lastRecordReadActiveRefreshTicks;

		public ULoggerSetupActKeeperOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) :
			base(operationId, cmdsTable, device) {
		}

		protected bool StartSetupActKeeping(SetupActEnum mode) {
			if (LastStartCommResponseData.WhatSetupActSays != SetupActEnum.None)
				throw DevCommException.Create(SetupActHelper.SetupActEnumToOperationErrorEnum(
					LastStartCommResponseData.WhatSetupActSays));

			byte pConfValue;
			switch (mode) {
				case SetupActEnum.EditConfFromPCInProgressAndInformPC:
					pConfValue = 0;
					break;
				case SetupActEnum.FlashEraseInProgressAndInformPC:
					pConfValue = 6;
					break;
				default:
					throw new ArgumentException();
			}

			// The timestamp is taken before sending, so the first refresh comes about one interval
			// after the start.
			lastRecordReadActiveRefreshTicks = Environment.TickCount;
			if (SetSetupAct(pConfValue, true))
				return true;

			return StartComm();
		}

		protected bool RefreshSetupActKeeping() {
			byte pConfValue;
			switch (LastStartCommResponseData.WhatSetupActSays) {
				case SetupActEnum.EditConfFromPCInProgressAndInformPC:
					pConfValue = 0;
					break;
				case SetupActEnum.FlashEraseInProgressAndInformPC:
					pConfValue = 6;
					break;
				default:
					throw new InvalidOperationException();
			}

			// A resend happens only once more than 60000 ms have elapsed: 61000 ms gives 60000 -
			// 61000 < 0 and resends, while exactly 60000 ms does not.
			if (SETUPACT_MODE_REFRESH_INTERVAL -
				Communication.GetElapsedTime(
					Environment.TickCount,
					lastRecordReadActiveRefreshTicks) < 0) {
				lastRecordReadActiveRefreshTicks = Environment.TickCount;
				return SetSetupAct(pConfValue, false);
			} else
				return false;
		}

		/// <summary>
		/// Returns true when the command failed and the wait has set the error on the operation.
		/// </summary>
		protected bool SetSetupAct(byte pConf, bool setToDone) {
			var cmd = CreateCmdForOkResponse(0x1c, Consts.ADDRESS_ZERO, new byte[] { pConf });
			return WaitUntilCmdDoneWithSetErrorToOperation(cmd, setToDone);
		}

		protected void CancelSetupActKeeping() {
			byte pConfValue;
			switch (LastStartCommResponseData.WhatSetupActSays) {
				case SetupActEnum.EditConfFromPCInProgressAndInformPC:
					pConfValue = 1;
					break;
				case SetupActEnum.FlashEraseInProgressAndInformPC:
					pConfValue = 7;
					break;
				default:
					throw new InvalidOperationException();
			}

			var cmd = CreateCmdForOkResponse(0x1c, Consts.ADDRESS_ZERO, new byte[] { pConfValue });
			// Waits without putting the error on the operation. A failure becomes an exception
			// with a mode-specific error code that wraps the command's own exception.
			WaitUntilCmdDone(cmd);

			if (!cmd.SuccDone) {
				switch (pConfValue) {
					case 1:
						throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.
							restoring_device_to_normal_mode_has_failed_its_recomended_to_turn_the_device_off_and_then_on);
					case 7:
						throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.
							restoring_device_to_normal_mode_with_loaded_configuration_has_failed);
					default:
						throw new InvalidOperationException();
				}
			}
		}
	}
}
