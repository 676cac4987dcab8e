/*
 * Erases one flash region of a ULogger block by block. It sends command 0x17 once per 0x10000-byte
 * block, with the block's start address as a big-endian sub-address and an empty payload. The
 * region choice sets the first and last block start addresses, and both are erased. Progress is
 * set to 0 before the first block and advanced after each acknowledged block. The first failed
 * block stops the operation with its error set.
 */
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger {
	internal class ULoggerFlashEraseOpThread : ULoggerOpThread {
		public ULoggerFlashEraseOpThread(uint operationId, CmdsTable cmdsTable,
			DeviceIdent device) : base(operationId, cmdsTable, device) {
		}

		private ULoggerFlashEraseRequestData RequestData =>
			requestData as ULoggerFlashEraseRequestData;

		protected override void Body() {
			uint dataBegin = 0, dataEnd = 0;
			ULoggerFlashErasePartEnum eraseRegionEnum = RequestData.Switch;

			switch (eraseRegionEnum) {
				case ULoggerFlashErasePartEnum.Hw:
					dataBegin = 0x8E000000;
					dataEnd = 0x8E1B0000;
					break;
				case ULoggerFlashErasePartEnum.AppSw:
					dataBegin = 0x8E1C0000;
					dataEnd = 0x8E1D0000;
					break;
				case ULoggerFlashErasePartEnum.BootSw:
					dataBegin = 0x8E1E0000;
					dataEnd = 0x8E1E0000;
					break;
				case ULoggerFlashErasePartEnum.Configuration:
					dataBegin = 0x8E030000;
					dataEnd = 0x8E1A0000;
					break;
				case ULoggerFlashErasePartEnum.Bootloader:
					dataBegin = 0x8E1B0000;
					dataEnd = 0x8E1B0000;
					break;
				default:
					throw new InvalidOperationException("ULoggerFlashEraseOpThread.Body: unexpected RequestData.Switch value");
			}

			uint wholeBlockSize = 0x10000;
			// Both ends count: for Hw, (0x8E1B0000 - 0x8E000000) / 0x10000 = 27, plus 1 gives 28
			// blocks. BootSw and Bootloader have equal ends, so each erases exactly one block.
			uint blocksCount = 1 + (dataEnd - dataBegin) / wholeBlockSize;

			SetOpProgressRatio(0);

			for (int n = 0; n < blocksCount; n++) {
				uint offset = (uint)(dataBegin + wholeBlockSize * n);
				var rq0 = CreateCmdForOkResponse(0x17,
					new byte[] { (byte)(offset >> 24), (byte)(offset >> 16), (byte)(offset >> 8), (byte)(offset) },
					new byte[0]);
				if (WaitUntilCmdDoneWithSetErrorToOperation(rq0))
					return;

				// With 28 blocks the ratio reads 1/28 after the first block and 1.0 after the
				// last.
				SetOpProgressRatio((n + 1) / (double)blocksCount);
			}

			SetOpSuccDone();
		}

		protected override string GetThreadName() => "ULoggerFlashEraseOpThread";
	}
}
