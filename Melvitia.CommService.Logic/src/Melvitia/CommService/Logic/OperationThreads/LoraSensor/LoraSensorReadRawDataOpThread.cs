/*
 * Sends a single ReadRawData command and, on success, reports the response packet's data bytes as
 * the operation result. This command uses the overload that takes no sub-address.
 * CanOpRequestDataBeNull returns true, so no request data is needed.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
    class LoraSensorReadRawDataOpThread : LoraSensorOpThread
    {
        public LoraSensorReadRawDataOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }
        protected override string GetThreadName()
        {
            return nameof(LoraSensorReadRawDataOpThread);
        }

        protected override void Body()
        {
            var cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse((byte)LoraSensorCmdCode.ReadRawData, 0x18);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd)) return;


            // The response is read through the base BeltevoProtocolResponse type, which gives
            // access to its Packet.Data.
            LoraSensorReadRawDataResponseData responseData = new LoraSensorReadRawDataResponseData(((BeltevoProtocolResponse)cmd.Response).Packet.Data);

            this.SetOpSuccDone(responseData);
        }
    }
}
