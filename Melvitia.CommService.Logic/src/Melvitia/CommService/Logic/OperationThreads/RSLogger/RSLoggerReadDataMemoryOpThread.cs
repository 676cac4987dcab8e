/*
 * Downloads the logger's recorded measurement memory together with its configuration.
 * ReadDataMemory first calls ReadConf, with firmware and clock reads, in the first tenth of the
 * progress range. It then reads 256-byte record pages from address 0x200 upward, stopping at the
 * page limit or after two consecutive pages that contain only 0xff, and joins the pages into one
 * array with the trailing empty pages dropped. Body supplies the status data held from the last
 * communication start, and a bit in that data sets the page limit.
 */
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.CommService.Logic.OperationThreads.Common;
using System.Collections.Generic;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
	internal class RSLoggerReadDataMemoryOpThread : RSLoggerOpThread
	{
		public RSLoggerReadDataMemoryOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
		{
		}

		protected override string GetThreadName()
		{
			return "RSLoggerReadDataMemory";
		}

		protected override bool CanOpRequestDataBeNull()
		{
			return true;
		}

		protected override void Body()
		{
			RSLoggerReadDataMemoryResponseData responseData = null;

			bool terminatedOrErr = ReadDataMemory(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, SetOpProgressRatio, new ProgressBounds(), LastStartCommResponseData, true, out responseData);

			if (terminatedOrErr)
				return;

			SetOpSuccDone(responseData);
		}

		public static bool ReadDataMemory(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, CreateCmdDelegate createCmd, CreateCmdDefByteNDelegate createCmdDefByteN, SetOpProgressRatioDelegate setOpProgressRatio, ProgressBounds progressBounds, RSLoggerPingResponseData lastStartCommResponseData, bool setOpToDone, out RSLoggerReadDataMemoryResponseData responseData)
		{
			responseData = null;
            Command cmd;

			// nejprve vycteme konfiguraci
			RSLoggerReadConfResponseData confResponse;

			bool terminatedOrErr = RSLoggerReadConfOpThread.ReadConf(waitUntilCmdDoneWithSetErrorToOperation, createCmd, createCmdDefByteN, setOpProgressRatio, progressBounds.TransformBounds(0, 0.1), setOpToDone, true, true, out confResponse);
		    if (terminatedOrErr)
			    return true;

		    ProgressBounds hlpProgressBounds = progressBounds.TransformBounds(0.1, 1);

			// nyni zjistime pocet bajtu ze kterych budeme cist
			// podle nastaveni SIZE18 (RS T-auto/H-auto)
		    bool isSize18 = (lastStartCommResponseData.StatusWordLo & 0b0010_0000) > 0;

		    int numOfPages = 126;
		    if (isSize18)
			    numOfPages = 254;

			// ted vycteme postupne data ze zaznamove oblasti
            int pageNum=0;
			int emptyPagesConseq = 0;
			List<byte[]> responsesList = new List<byte[]>();
			while (pageNum < numOfPages && emptyPagesConseq < 2)
			{
				// Page 3, for example, is at 3 * 256 + 0x200 = 0x500 and is requested with address
				// bytes 0x05 and 0x00.
				int address = pageNum * 256 + 0x200;
				cmd = createCmd(ProtocolCommands.CMD_EEMEM_READ, (byte)(address >> 8), (byte)(address & 0xff), 0xff);
				terminatedOrErr = waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone);
				if (terminatedOrErr)
					return true;

				byte[] respData = (cmd.Response as RSLoggerProtocolResponse).Packet.Data;
				responsesList.Add(respData);

				// zjistime, zda v tomto dotazu precteny byly same 0xff
				bool isRespFull = true;
				// Only the first 256 bytes are checked, and any byte other than 0xff resets the
				// run of empty pages.
				for (int i = 0; i < 256 && isRespFull; i++)
				{
					if (respData[i] != 0xff)
						isRespFull = false;
				}
				if (isRespFull)
					emptyPagesConseq++;
				else
					emptyPagesConseq = 0;				

				pageNum++;

			    // Progress is measured as a fraction of the page limit, so an early stop leaves it
			    // short of the top of the slice.
			    terminatedOrErr = setOpProgressRatio(hlpProgressBounds.TransformRatioToBounds((double)pageNum / (double)numOfPages));
			    if (terminatedOrErr)
			        return true;
			}

			// setrizeni nactenych dat do jedineho bytoveho pole
			byte[] data = null;

			// Example: reading pages 0 to 4, with pages 3 and 4 empty, ends with pageNum 5 and a
			// run of 2, so only 3 pages (768 bytes) are kept. A single trailing empty page at the
			// page limit is dropped the same way.
			int numOfPagesWithoutConseqEpty = pageNum - emptyPagesConseq;
			data = new byte[numOfPagesWithoutConseqEpty * 256];
			
			for (pageNum = 0; pageNum < numOfPagesWithoutConseqEpty; pageNum++)
		        Array.Copy(responsesList[pageNum], 0, data, pageNum * 256, 256);

		    responseData = new RSLoggerReadDataMemoryResponseData()
		    {
			    ReadConfData = confResponse,
				Data = data,
				StatusWordHi = lastStartCommResponseData.StatusWordHi,
				StatusWordLo = lastStartCommResponseData.StatusWordLo,
			};
			
		    return false;
		}
	}
}
