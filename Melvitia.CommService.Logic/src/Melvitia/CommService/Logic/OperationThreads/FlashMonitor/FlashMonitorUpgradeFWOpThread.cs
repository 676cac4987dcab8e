/*
 * Reprograms device firmware through a text-command session in which each command expects a fixed
 * echo of a given length. In order, it sends q, E, a 1100 page select, an FBFF block erase and U
 * to unlock. It then uploads the masked firmware image as "@address" lines followed by hex data
 * lines of up to 16 bytes, ends the session with q and restarts the CPU with G. A failed command
 * calls SetOpFailed with that command's exception and stops the sequence. Progress moves in fixed
 * steps from 0.1 to 0.3, spans 0.3 to 0.8 during the upload, then 0.8, 0.9 and 1.0.
 */
using System;
using System.Text;

using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.FlashMonitor;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using Melvitia.StringUtils;

namespace Melvitia.CommService.Logic.OperationThreads.FlashMonitor
{
	internal class FlashMonitorUpgradeFWOpThread: FlashMonitorOpThread
	{
		public FlashMonitorUpgradeFWOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
			: base(operationId, cmdsTable, device)
		{
		}

		protected override string GetThreadName()
		{
			return "FlashMonitorUpgradeFWOpThread";
		}

		protected override Type GetOpRequestDataType()
		{
			return typeof(FlashMonitorUpgradeFWRequestData);
		}

		private FlashMonitorUpgradeFWRequestData RequestData
		{
			get
			{
				return requestData as FlashMonitorUpgradeFWRequestData;
			}
		}

		protected override void Body()
		{
			// Send "q" to terminate running data request (if any)
			Command cmd = CreateCmd(Encoding.ASCII.GetBytes("q"), Encoding.ASCII.GetBytes("q\r\n?"), 4);
			// A failure here stops before E, so no erase starts while an earlier data request may
			// still be running.
			WaitUntilCmdDone(cmd);
			if (!cmd.SuccDone)
			{
				SetOpFailed(cmd.CommException);
				return;
			}

			SetOpProgressRatio(0.1);

			// Send "E"
			cmd = CreateCmd(Encoding.ASCII.GetBytes("E"), Encoding.ASCII.GetBytes("E "), 2);
			WaitUntilCmdDone(cmd);
			if (!cmd.SuccDone)
			{
				SetOpFailed(cmd.CommException);
				return;
			}

			SetOpProgressRatio(0.13);

			// Select page 0x11
			cmd = CreateCmd(Encoding.ASCII.GetBytes("1100"), Encoding.ASCII.GetBytes("1100 "), 5);
			WaitUntilCmdDone(cmd);
			if (!cmd.SuccDone)
			{
				SetOpFailed(cmd.CommException);
				return;
			}

			SetOpProgressRatio(0.16);

			// Erase block at address 0xfbff
			int eraseReceiveCnt = 118;
			// The expected echo is FBFF, 118 dots, CR LF and '?', so the expected length is 4 +
			// 118 + 3 = 125.
			string eraseReceive = "FBFF" + new string('.', eraseReceiveCnt) + "\r\n?";

			cmd = CreateCmd(Encoding.ASCII.GetBytes("FBFF"), Encoding.ASCII.GetBytes(eraseReceive), eraseReceive.Length);
			WaitUntilCmdDone(cmd);
			if (!cmd.SuccDone)
			{
				SetOpFailed(cmd.CommException);
				return;
			}

			SetOpProgressRatio(0.2);

			// Unlock access to FlashMonitor program area
			cmd = CreateCmd(Encoding.ASCII.GetBytes("U"), Encoding.ASCII.GetBytes("U@?"), 3);
			WaitUntilCmdDone(cmd);
			if (!cmd.SuccDone)
			{
				SetOpFailed(cmd.CommException);
				return;
			}

			SetOpProgressRatio(0.3);

			// Upgrade FW
			if (UpgradeFW(RequestData.Fw, RequestData.FwMask, new ProgressBounds(0.3, 0.8)))
			{
				return;
			}

			SetOpProgressRatio(0.8);

			// Send "q" to end FlashMonitor session
			cmd = CreateCmd(Encoding.ASCII.GetBytes("q"), Encoding.ASCII.GetBytes("q\r\n?"), 4);
			WaitUntilCmdDone(cmd);
			if (!cmd.SuccDone)
			{
				SetOpFailed(cmd.CommException);
				return;
			}

			SetOpProgressRatio(0.9);

			// Reset CPU with a new FW
			cmd = CreateCmd(Encoding.ASCII.GetBytes("G"), null, 0);
			WaitUntilCmdDone(cmd);
			if (!cmd.SuccDone)
			{
				SetOpFailed(cmd.CommException);
				return;
			}

			SetOpProgressRatio(1.0);
			
			SetOpSuccDone();
		}

		// Upgrade FW
		private bool UpgradeFW(byte[] data, bool[] mask, ProgressBounds progressBounds)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data", "data must not be null.");
			}

			if (mask == null)
			{
				throw new ArgumentNullException("mask", "mask must not be null.");
			}

			// Image and mask must both be exactly 64512 bytes; mask[k] says whether data[k] is
			// sent.
			if (data.Length != 64512)
			{
				throw new ArgumentOutOfRangeException("data");
			}

			if (mask.Length != 64512)
			{
				throw new ArgumentOutOfRangeException("mask");
			}

			// Calc blockCnt
			int i = 0x1100;

			// Counts the data lines the upload loop will send, starting at 0x1100, so lower
			// addresses are never written. Each run of set mask bits is cut into chunks of up to
			// 16. For example, a run of 36 bytes gives 16, 16 and 4, which is 3 blocks.
			int blockCnt = 0;
			while (i < 64512)
			{
				if (mask[i])
				{
					// The loop only advances i within a run and stops at the first unset mask bit
					// without consuming it; the else branch then steps over that bit.
					for (int j = 0; j < 16 && i < 64512 && mask[i]; j++, i++)
					{
						// Pri "for" cykle je dulezity iba inkrement cnt, vsetko ostatne je v pripade "while" cyklu
					}

					blockCnt++;
				}
				else
				{
					i++;
				}
			}

			// Builds a space-separated two-digit lowercase hex text of the first cnt bytes. For
			// example, {0x0a, 0xff} with cnt 2 gives "0a ff".
			Func<byte[], int, string> IsBlockEmpty = (byte[] byteArr, int cnt) =>
				{
					StringBuilder strSB = new StringBuilder();

					if (byteArr.Length > 0 && cnt > 0)
					{
						strSB.Append(byteArr[0].ToString("x2"));
					}

					for (int j = 1; j < byteArr.Length && j < cnt; j++)
					{
						strSB.Append(" ").Append(byteArr[j].ToString("x2"));
					}

					return strSB.ToString();
				};
		
			i = 0x1100;
			// True when the next data line must be preceded by an "@address" line: at the start
			// and after any gap in the mask.
			bool writeAddr = true;
			int blockIdx = 0;
			while (i < 64512)
			{
				if (mask[i])
				{
					// Write address to Flash only if at least one block is "empty" or if it is the first block
					if (writeAddr)
					{
						// Example: i = 0x1100 gives "@1100\r\n", and the echo is expected to match
						// the sent text.
						String strToSend = "@" + i.ToString("x4").ToUpper() + "\r\n";
						Command cmd = CreateCmd(Encoding.ASCII.GetBytes(strToSend), Encoding.ASCII.GetBytes(strToSend), strToSend.Length);
						WaitUntilCmdDone(cmd);
						if (!cmd.SuccDone)
						{
							SetOpFailed(cmd.CommException);
							return true;
						}
					}

					writeAddr = false;

					int size = 0;

					int blockCellCnt = 0;
					byte[] blockBytes = new byte[16];
					// Copies consecutive masked bytes, at most 16. Unlike the counting loop, it
					// also consumes the first unmasked byte, and that byte sets writeAddr. For
					// example, if 0x1100 to 0x1104 are masked and 0x1105 is not, size is 5 and i
					// ends at 0x1106, so both loops still count the same blocks.
					for (; blockCellCnt < 16 && i < 64512 && size == blockCellCnt; i++, blockCellCnt++)
					{
						if (mask[i])
						{
							blockBytes[blockCellCnt] = data[i];
							size++;
						}
						else
						{
							writeAddr = true;
						}
					}

					// Upper-cased with CR LF, for example "0A FF\r\n"; the device is expected to
					// echo the line unchanged.
					String strToSend2 = IsBlockEmpty(blockBytes, size).ToUpper() + "\r\n";
					Command cmd2 = CreateCmd(Encoding.ASCII.GetBytes(strToSend2), Encoding.ASCII.GetBytes(strToSend2), strToSend2.Length);
					WaitUntilCmdDone(cmd2);
					if (!cmd2.SuccDone)
					{
						SetOpFailed(cmd2.CommException);
						return true;
					}

					blockIdx++;

					// Example: with 3 blocks in total, the first block reports 0.3 + 0.5/3 ≈
					// 0.467.
					SetOpProgressRatio(progressBounds.TransformRatioToBounds((double)blockIdx / (double)blockCnt));
				}
				else
				{
					i++;
					// A gap means the next masked byte is not at the device's current write
					// address, so a new "@address" line is needed.
					writeAddr = true;
				}
			}

			return false;
		}
	}
}
