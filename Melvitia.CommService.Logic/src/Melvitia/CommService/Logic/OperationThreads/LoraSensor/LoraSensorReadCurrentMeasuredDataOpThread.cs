/*
 * Sends one ReadCurrentMeasuredData command at sub-address zero with 0x1E as its last argument,
 * and on success wraps the response packet's data bytes in the result object.
 * CanOpRequestDataBeNull returns true, so the operation needs no request data.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
    class LoraSensorReadCurrentMeasuredDataOpThread : LoraSensorOpThread
    {
        public LoraSensorReadCurrentMeasuredDataOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "ReadCurrentMeasuredData";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {
            var cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse((byte)LoraSensorCmdCode.ReadCurrentMeasuredData, Consts.ADDRESS_ZERO, 0x1E);
            // A true result ends Body without reporting success.
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd)) return;
            this.SetOpSuccDone(new LoraSensorReadCurrentMeasuredDataResponseData(((LoraSensorProtocolResponse)cmd.Response).Packet.Data));
        }
    }
}
