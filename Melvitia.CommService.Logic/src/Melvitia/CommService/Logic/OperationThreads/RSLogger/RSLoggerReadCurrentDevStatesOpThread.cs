/*
 * Collects a snapshot of the logger's current state: the status data kept from the last
 * communication start, the record pointer and the firmware revision. Body sends the two reads in
 * order, builds each value as a big-endian 16-bit number, and returns without marking success as
 * soon as a wait reports an error or termination.
 */
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
    public class RSLoggerReadCurrentDevStatesOpThread : RSLoggerOpThread
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="operationId">Id operace</param>
        /// <param name="cmdsTable">Prikazovachka</param>
        /// <param name="device"></param>
        public RSLoggerReadCurrentDevStatesOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }  

        protected override string GetThreadName()
        {
            return "ReadCurrentDevStates";
        }

        protected override void Body()
        {
            RSLoggerReadCurrentDevStatesResponseData responseData = new RSLoggerReadCurrentDevStatesResponseData();

            // No status command is sent here; the ping data comes from the inherited
            // LastStartCommResponseData.
            responseData.PingResponseData = LastStartCommResponseData;            

            // radek 8
            Command cmd = CreateCmd(ProtocolCommands.CMD_RECPTR_READ);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            byte[] responseDataLine8 = (cmd.Response as RSLoggerProtocolResponse).Packet.Data;

            //Byte 0 – HIBYTE(zaznam)
            //Byte 1 – LOBYTE(zaznam)

            responseData.RecordPointer = (ushort)((responseDataLine8[0] << 8) + responseDataLine8[1]);

            // radek 9
            cmd = CreateCmd(ProtocolCommands.CMD_FWREV_READ);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            byte[] responseDataLine9 = (cmd.Response as RSLoggerProtocolResponse).Packet.Data;

            //Byte 0 – HIBYTE(FW Rev)
            //Byte 1 – LOBYTE(FW Rev)

            responseData.FwVer = (ushort)((responseDataLine9[0] << 8) + responseDataLine9[1]);

            SetOpSuccDone(responseData);
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }
    }
}
