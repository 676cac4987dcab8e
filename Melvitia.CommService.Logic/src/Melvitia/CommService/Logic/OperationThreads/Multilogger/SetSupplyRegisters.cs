/*
 * Writes two supply register bytes, Aux0 followed by Aux1, with multilogger command code 31 at the
 * zero sub-address. Once the device acknowledges, the operation is marked done with no result.
 */
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  public class SetSupplyRegisters : MultiloggerOpThread
  {
    public SetSupplyRegisters(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    protected override string GetThreadName()
    {
      return "SetSupplyRegisters";
    }

    protected override bool CanOpRequestDataBeNull()
    {
      return true;
    }

    protected override void Body()
    {
      // The device receives the bytes in this order: Aux0 first, then Aux1.
      byte[] data = new byte[] {
        (this.requestData as MultiloggerSetSupplyRegistersRequestData).Aux0,
        (this.requestData as MultiloggerSetSupplyRegistersRequestData).Aux1
      };

      Command cmd = CreateCmdForOkResponse(31,  CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts.ADDRESS_ZERO, data);
      // On failure the error is already recorded, so this returns without marking success.
      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
        return;

      SetOpSuccDone();
    }
  }
}
