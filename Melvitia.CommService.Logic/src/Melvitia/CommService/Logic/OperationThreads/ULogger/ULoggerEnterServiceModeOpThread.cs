/*
 * Switches a ULogger into one of three service modes with command 0x04 at the zero address. The
 * 9-byte payload is built from the NB bytes of the last start-comm response and the chosen mode,
 * so that response must be present when Body runs.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger {
	public class ULoggerEnterServiceModeOpThread : ULoggerOpThread {
		public ULoggerEnterServiceModeOpThread(uint operationId, CmdsTable cmdsTable,
			DeviceIdent device) :
			base(operationId, cmdsTable, device) {
		}

		protected override string GetThreadName() => "ULoggerEnterServiceMode";

		protected override Type GetOpRequestDataType() =>
			typeof(ULoggerEnterServiceModeRequestData);

		/// <summary>
		/// The as cast yields null for request data of another type, and reading Mode below then
		/// throws.
		/// </summary>
		private ULoggerEnterServiceModeRequestData RequestData =>
			requestData as ULoggerEnterServiceModeRequestData;

		protected override void Body() {
			var res0CmdRequestData = new byte[9];
			// Bytes 0 to 7 are the first eight NB bytes, each XORed with 0xa3, so 0x00 becomes
			// 0xa3 and 0xa3 becomes 0x00; NB must hold at least eight bytes. Byte 8 is the mode:
			// 1, 2 or 3.
			for (int i = 0; i < 8; i++)
				res0CmdRequestData[i] = (byte)(LastStartCommResponseData.NB[i] ^ 0xa3);
			switch (RequestData.Mode) {
				case ULoggerEnterServiceModeEnum.StandardFunctioning:
					res0CmdRequestData[8] = 0x01;
					break;
				case ULoggerEnterServiceModeEnum.ShowingLockedHw:
					res0CmdRequestData[8] = 0x02;
					break;
				case ULoggerEnterServiceModeEnum.OverrideLockedHw:
					res0CmdRequestData[8] = 0x03;
					break;
				default:
					throw new InvalidOperationException(string.Format(
						"ULoggerEnterServiceModeOpThread.Body: Not supported RequestData.Mode: {0}", RequestData.Mode));
			}

			var scmd = CreateCmdForOkResponse(0x04,
				Consts.ADDRESS_ZERO, // Address
				res0CmdRequestData);

			if (WaitUntilCmdDoneWithSetErrorToOperation(scmd))
				return;

			SetOpSuccDone();
		}
	}
}
