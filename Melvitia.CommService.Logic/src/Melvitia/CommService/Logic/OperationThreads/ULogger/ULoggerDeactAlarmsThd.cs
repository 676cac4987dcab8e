/*
 * Sends command 0x19 to a ULogger to deactivate alarms for one switch selection and marks the
 * operation successful once the device answers OK. SP1, SP2 and SPX map to the last sub-address
 * byte 1, 2 and 3, and any other value throws before anything is sent.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Utils.ConvertUtils;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger {
	public class ULoggerDeactAlarmsThd : ULoggerOpThread {
		public ULoggerDeactAlarmsThd(uint operationId, CmdsTable cmdsTable,
			DeviceIdent device) : base(operationId, cmdsTable, device) {
		}

		private ULoggerDeactAlarmsRequestData RequestData => (ULoggerDeactAlarmsRequestData)requestData;

		protected override Type GetOpRequestDataType() =>
			typeof(ULoggerDeactAlarmsRequestData);

		protected override string GetThreadName() => "ULoggerDeactAlarms";

		protected override void Body() {
			byte[] res0CmdSubAddress = null;

			switch (RequestData.Switch) {
				case ULoggerDeactAlarmSwitchEnum.SP1:
					res0CmdSubAddress = new byte[] { 0, 0, 0, 0x01 };
					break;
				case ULoggerDeactAlarmSwitchEnum.SP2:
					res0CmdSubAddress = new byte[] { 0, 0, 0, 0x02 };
					break;
				case ULoggerDeactAlarmSwitchEnum.SPX:
					res0CmdSubAddress = new byte[] { 0, 0, 0, 0x03 };
					break;
				default:
					throw new InvalidOperationException("ULoggerDeactAlarmsThd.Body: unexpected RequestData.Switch value");
			}

			// The PIN from the request is sent as the payload in big-endian byte order, most
			// significant byte first.
			var rq0 = CreateCmdForOkResponse(0x19, res0CmdSubAddress,
				Numerics.GetBytesBigEndian(RequestData.Pin));
			// On a true result the error is already set on the operation, so the method leaves
			// without reporting success.
			if (WaitUntilCmdDoneWithSetErrorToOperation(rq0))
				return;

			SetOpSuccDone();
		}
	}
}
