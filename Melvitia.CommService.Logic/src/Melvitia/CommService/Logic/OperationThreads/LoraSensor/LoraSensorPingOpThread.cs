/*
 * Pings a LoRa sensor by sending the start-communication command and returns the parsed reply as
 * the operation result. Request data may be null, and automatic start-communication is switched
 * off because Body sends that command itself. The static Ping takes the command builder and the
 * wait step as delegates, so code other than this thread can run the same exchange.
 */
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;

using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
  public class LoraSensorPingOpThread : LoraSensorOpThread
  {
    public LoraSensorPingOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    protected override bool CanOpRequestDataBeNull()
    {
      return true;
    }

    protected override bool IsAutoStartCommNeeded()
    {
      return false;
    }

    protected override void Body()
    {
      LoraSensorPingResponseData data;
      // True means the failure is already recorded and, with true passed in, the operation is
      // done.
      if (Ping(CreateStartCommCmd, WaitUntilCmdDoneWithSetErrorToOperation, out data, true))
        return;

      SetOpSuccDone(data);
    }

    /// <summary>
    /// Returns true on failure, leaving responseData null, or false with the parsed reply. Unlike
    /// StartComm, it neither checks the serial number nor updates LastStartCommResponseData.
    /// </summary>
    public static bool Ping(CreateStartCommCmdDelegate createStartCommCmd, 
      WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
      out LoraSensorPingResponseData responseData, bool setOpToDone)
    {
      responseData = null;

      Command cmd = createStartCommCmd();

      if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
        return true;

      responseData = new LoraSensorPingResponseData(((LoraSensorProtocolResponse)cmd.Response).Packet.Data);
      return false;
    }

    protected override string GetThreadName()
    {
      return "LoraSensorPing";
    }
  }
}
