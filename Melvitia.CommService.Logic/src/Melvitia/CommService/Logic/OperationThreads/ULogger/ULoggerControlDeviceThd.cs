/*
 * Sends one control command, code 0x1f, to a ULogger and marks the operation successful once the
 * device answers OK. The requested action picks a four-byte sub-address and a payload. Shut down
 * and reboot share sub-address 0,0,0,2 and differ only in the payload byte (1 versus 0). The two
 * quick idle actions share 0,0,0,3 and differ in the first payload byte (1 versus 3). An unknown
 * action throws before anything is sent.
 */
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger {
	public class ULoggerControlDeviceThd : ULoggerOpThread {
		public ULoggerControlDeviceThd(uint operationId, CmdsTable cmdsTable,
			DeviceIdent device) : base(operationId, cmdsTable, device) {
		}

		private ULoggerControlDeviceRequestData RequestData => (ULoggerControlDeviceRequestData)requestData;

		protected override Type GetOpRequestDataType() =>
			typeof(ULoggerControlDeviceRequestData);

		protected override string GetThreadName() => "ULoggerControlDevice";

		protected override void Body() {
			byte[] res0CmdSubAddress = null, res0CmdRequestData = null;

			switch (RequestData.Action) {
				case ULoggerControlDeviceEnum.ShutDown:
					res0CmdSubAddress = new byte[] { 0, 0, 0, 0x02 };
					res0CmdRequestData = new byte[] { 0x01 };
					break;
				case ULoggerControlDeviceEnum.Reboot:
					res0CmdSubAddress = new byte[] { 0, 0, 0, 0x02 };
					res0CmdRequestData = new byte[] { 0x00 };
					break;
				case ULoggerControlDeviceEnum.QuickIdleFreeze:
					res0CmdSubAddress = new byte[] { 0, 0, 0, 3 };
					res0CmdRequestData = new byte[] { 1, 0x00 };
					break;
				case ULoggerControlDeviceEnum.QuickIdle:
					res0CmdSubAddress = new byte[] { 0, 0, 0, 3 };
					res0CmdRequestData = new byte[] { 3, 0x00 };
					break;
				default:
					throw new InvalidOperationException("ULoggerControlDeviceThd.Body: unexpected RequestData.Action value");
			}

			var rq0 = CreateCmdForOkResponse(0x1f, res0CmdSubAddress, res0CmdRequestData);
			// A true result means the command failed and the wait has already set the error on the
			// operation, so success is not reported.
			if (WaitUntilCmdDoneWithSetErrorToOperation(rq0))
				return;

			SetOpSuccDone();
		}
	}
}
