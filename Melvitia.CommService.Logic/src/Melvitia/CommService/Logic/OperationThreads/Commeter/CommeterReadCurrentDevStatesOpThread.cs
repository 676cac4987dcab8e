/*
 * Collects a device's current state into one response. It copies the ping data that StartComm left
 * in LastStartCommResponseData and derives the record type from byte 2 of the 0x1f10 record. From
 * the last-written-record command (0x10) it takes either memory occupancy or a sample count, and
 * it reads the firmware version with 0x1f. Any failed wait returns without SetOpSuccDone.
 */
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.Configuration.Types.Commeter;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.CommeterProtocol;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Logic.OperationThreads.Commeter
{
    public class CommeterReadCurrentDevStatesOpThread : CommeterOpThread
    {
        public CommeterReadCurrentDevStatesOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "ReadCurrentDevStates";
        }

        protected override void Body()
        {
            // The ping data is copied before any command runs, so this depends on StartComm having
            // run first.
            CommeterReadCurrentDevStatesResponseData resp = new CommeterReadCurrentDevStatesResponseData();

            resp.PingResponseData = LastStartCommResponseData;

            Command cmd = CreateCmd(0x10);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
            {
                return;
            }

            // Kept for later: which of its bytes are decoded depends on the mode byte read next.
            byte[] dataLastWrittenRecord = (cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data;

            cmd = CreateCmd(0x05, 0x1f, 0x10);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
            {
                return;
            }

            byte[] data = (cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data;

            // Only 0x02 maps to Ssd; every other value maps to Dn.
            if (data[2] == 0x02)
            {
                resp.RecordType = RecordTypeCommeterEnum.Ssd;
            }
            else
            {
                resp.RecordType = RecordTypeCommeterEnum.Dn;
            }

            // Below 0x02, occupancy comes from bytes 1 and 0 of the 0x10 answer, passed to
            // BcdToInt in that swapped order and divided by 10. A decoded 423 gives 42.3. The
            // sample count is zero.
            if (data[2] < 0x02)
            {
                resp.SampleCnt = (int)0;

                byte[] lastWrittenRecordBytes = new byte[] { dataLastWrittenRecord[1],
                    dataLastWrittenRecord[0] };

                resp.MemOccupacy = (float)(Numerics.BcdToInt(lastWrittenRecordBytes, 0, sizeof(ushort))) / 10f;
            }
            else
            {
                // At 0x02 and above, occupancy is zero and the sample count is decoded as BCD from
                // bytes 3 and 2, also in swapped order.
                resp.MemOccupacy = (float)0;

                byte[] storedValuesOffsetBytes = new byte[] { dataLastWrittenRecord[3],
                    dataLastWrittenRecord[2] };

                resp.SampleCnt = Numerics.BcdToInt(storedValuesOffsetBytes, 0, sizeof(ushort));
            }

            cmd = CreateCmd(0x1f);

            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
            {
                return;
            }

            resp.FwVer = (cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data[0];

            SetOpSuccDone(resp);
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }
    }
}
