/*
 * Dumps a Commeter device's data memory. It first reads the configuration, with RTC, in the first
 * 10% of the progress range. It then reads 16-byte blocks from address 0 upward, skipping block
 * indexes 496 to 511, until 2032 indexes are reached or two blocks in a row are all 0xff. Trailing
 * empty blocks are trimmed, and the result combines the data, the configuration and the status
 * word from StartComm's ping. Body passes LastStartCommResponseData, so StartComm must have run
 * before this method.
 */
using System;
using System.Collections.Generic;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Logic.OperationThreads.Commeter
{
    internal class CommeterReadDataMemoryOpThread : CommeterOpThread
    {
        public CommeterReadDataMemoryOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "CommeterReadDataMemory";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {
            // Executed on request
            CommeterReadDataMemoryResponseData resp = null;

            if (ReadDataMemory(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, SetOpProgressRatio, new ProgressBounds(),
                LastStartCommResponseData, true, out resp))
            {
                return;
            }

            SetOpSuccDone(resp);
        }

        public static bool ReadDataMemory(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdDelegate createCmd, CreateCmdReadEEDelegate createCmdReadEE, SetOpProgressRatioDelegate setOpProgressRatio,
            ProgressBounds progressBounds, CommeterPingResponseData lastStartCommResponseData,
            bool setOpToDone, out CommeterReadDataMemoryResponseData responseData)
        {
            responseData = null;
            //read conf + fw
            Command cmd;

            CommeterReadConfResponseData confResponseData;

            // A true result from ReadConf stops here with responseData still null.
            if (CommeterReadConfOpThread.ReadConf(waitUntilCmdDoneWithSetErrorToOperation, createCmd,
                createCmdReadEE, setOpProgressRatio, progressBounds.TransformBounds(0.0, 0.1),
                setOpToDone, true, out confResponseData))
            {
                return true;
            }

            ProgressBounds dataReadProgressBounds = progressBounds.TransformBounds(0.1, 1.0);

            //read data
            int memCnt = 0;
            // Counts blocks in a row whose 16 bytes are all 0xff; two in a row end the read, and a
            // non-empty block resets the count.
            int consecutiveEmptyMemCnt = 0;
            // Holds one entry per block actually read; skipped indexes add nothing, so list
            // positions and memCnt differ after the jump.
            List<byte[]> dataCell = new List<byte[]>();
            while (memCnt < 2032 && consecutiveEmptyMemCnt < 2)
            {
                // Indexes 496 to 511 cover addresses 0x1f00 to 0x1fff, the same range ReadConf
                // reads, so the jump avoids reading that area as data.
                if (memCnt == 496)
                {
                    memCnt = 512;
                }

                // The highest index is 2031, which gives 32496 (0x7ef0), so the address fits in
                // the ushort.
                ushort mdsAddress = (ushort)(/*Data_MDS_Address*/ memCnt * 16);
                cmd = createCmdReadEE(0x05, (byte)((mdsAddress >> 8) & 0xff), (byte)(mdsAddress & 0xff));

                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                {
                    return true;
                }

                byte[] datag = (cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data;
                dataCell.Add(datag);

                bool sumz = true;
                // The scan stops at the first byte that isn't 0xff.
                for (int ii = 0; ii < 16 && sumz; ii++)
                {
                    if (datag[ii] != 0xff)
                    {
                        sumz = false;
                    }
                }

                if (sumz)
                {
                    consecutiveEmptyMemCnt++;
                }
                else
                {
                    consecutiveEmptyMemCnt = 0;
                }

                memCnt++;

                // The ratio is always taken against 2032, even when the read ends early. For
                // example, memCnt 1016 gives 0.5, which maps to 0.1 + 0.9 × 0.5 = 0.55.
                if (setOpProgressRatio(dataReadProgressBounds.TransformRatioToBounds(memCnt / 2032.0)))
                {
                    return true;
                }
            }

            byte[] respData = null;

            // Blocks read minus the trailing empty ones. For example, stopping at memCnt 300 after
            // two empty blocks keeps 298 blocks.
            int respDataLength = memCnt - consecutiveEmptyMemCnt;

            // After the jump memCnt includes 16 indexes that were never read, so they are
            // subtracted as well. Stopping at memCnt 602 with two empty blocks means 586 list
            // entries, and 602 − 2 − 16 = 584 are kept.
            if (memCnt > 496)
            {
                respDataLength = memCnt - consecutiveEmptyMemCnt - 16;
            }

            // 16 bytes per kept block; zero kept blocks gives an empty array.
            respData = new byte[respDataLength * 16];

            for (int i = 0; i < respDataLength; i++)
            {
                Array.Copy(dataCell[i], // what
                    0, // start Idx => from
                    respData, //to
                    i * 16, //startIdx, => to
                    16); // data len
            }

            responseData = new CommeterReadDataMemoryResponseData()
            {
                ReadConfData = confResponseData,
                Data = respData,
                StatusWordHi = lastStartCommResponseData.StatusWordHi,
                StatusWordLo = lastStartCommResponseData.StatusWordLo
            };

            return false;
        }
    }
}
