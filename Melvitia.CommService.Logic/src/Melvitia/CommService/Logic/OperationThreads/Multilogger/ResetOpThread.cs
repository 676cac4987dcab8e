/*
 * Sends multilogger command code 6 with no data, waits for the device to acknowledge, and marks
 * the operation done with no result. Request data may be null because nothing from it is read.
 * Command code 6 is also the final command that MultiloggerWriteConfigurationOpThread sends when
 * measured data is not to be deleted.
 */
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  internal class ResetOpThread : MultiloggerOpThread
  {
    protected override bool CanOpRequestDataBeNull()
    {
      return true;
    }

    //==================================================================================
    // Constructor ResetOpThread.
    //==================================================================================
    public ResetOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    //==================================================================================
    // Method Body.
    //==================================================================================
    protected override void Body()
    {
      Command cmd = CreateCmdForOkResponse(6);

      // True means the error is already on the operation, so it must not also be marked as
      // succeeded.
      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
        return;

      SetOpSuccDone();
    }

    //==================================================================================
    // Method GetThreadName.
    //==================================================================================
    protected override string GetThreadName()
    {
      return "Reset";
    }
  }
}
