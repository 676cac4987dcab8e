/*
 * Writes the request's data bytes to device memory at the request's address with a WriteRAM
 * command that expects an OK response. It reports success with no result data.
 */
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
    public class LoraSensorServiceWriteOpThread : LoraSensorOpThread
    {
        public LoraSensorServiceWriteOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override void Body()
        {
            UInt32 address = (this.requestData as LoraSensorServiceWriteRequestData).Address;
            // The address is split most significant byte first, as in the service read. The
            // request is cast twice with as, so a request of another type fails with
            // NullReferenceException.
            Command cmd = CreateCmdForOkResponse((byte)LoraSensorCmdCode.WriteRAM, new byte[] { (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)(address >> 0) },
                (this.requestData as LoraSensorServiceWriteRequestData).Data);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd)) return; 


            this.SetOpSuccDone();
        }

        protected override string GetThreadName()
        {
            return nameof(LoraSensorServiceWriteOpThread);
        }
    }
}
