/*
 * Sends the logger a single CMD_RESET_CLOCK command and, once it completes, marks the operation
 * successful with no response data; a failed or terminated wait ends Body without success.
 */
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
    internal class RSLoggerResetDeviceOpThread : RSLoggerOpThread
    {
        public RSLoggerResetDeviceOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "RSLoggerResetDevice";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {            
            Command cmd = CreateCmd(ProtocolCommands.CMD_RESET_CLOCK);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            // Nothing from the reply is read; only the completion of the command matters.
            SetOpSuccDone();
        }
    }
}
