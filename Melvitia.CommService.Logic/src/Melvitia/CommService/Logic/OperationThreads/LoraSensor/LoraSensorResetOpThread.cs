/*
 * Sends a LoRa sensor Reset command that expects an OK response, then reports success with no
 * result data. Request data may be null.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
    public class LoraSensorResetOpThread : LoraSensorOpThread
    {
        public LoraSensorResetOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {
            Command cmd = CreateCmdForOkResponse((byte)LoraSensorCmdCode.Reset);
            // A true result ends Body without reporting success.
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd)) return; 

            this.SetOpSuccDone();
        }

        protected override string GetThreadName()
        {
            return "LoraSensorReset";
        }
    }
}
