/*
 * Reads the Multilogger's current device states with one CMD_DSP command expecting 26 bytes, and
 * wraps the payload in MultiloggerReadCurrentDevStatesResponseData. Body calls the static
 * ReadCurrentDevStates with the thread's own creator and waiter. Before reporting success it
 * attaches the last start-communication response as ping data. No request data is required.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  internal class MultiloggerReadCurrentDevStatesOpThread : MultiloggerOpThread
  {
    public MultiloggerReadCurrentDevStatesOpThread(uint operationId, CmdsTable cmdsTable,
      DeviceIdent device) :
      base(operationId, cmdsTable, device)
    {
    }

    #region override methods

    protected override string GetThreadName()
    {
      return "ReadCurrentDevStates";
    }

    protected override bool CanOpRequestDataBeNull()
    {
      return true;
    }

    protected override void Body()
    {
      MultiloggerReadCurrentDevStatesResponseData responseData = null;
      if (ReadCurrentDevStates(WaitUntilCmdDoneWithSetErrorToOperation,
        CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, out responseData, true))
      {
        return;
      }
      // This line is only reached after ReadCurrentDevStates returned false, so responseData is
      // set.
      responseData.PingResponseData = LastStartCommResponseData;
      SetOpSuccDone(responseData);
    }

    #endregion

    /// <summary>
    /// Returns true and leaves responseData null when the waiter says to stop. Otherwise it returns
    /// false with the response built from the packet data.
    /// </summary>
    public static bool ReadCurrentDevStates(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
      CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData, 
      out MultiloggerReadCurrentDevStatesResponseData responseData, bool setOpToDone)
    {
      responseData = null;
      Command cmd = createCmdNoData((byte)BeltevoProtocolCmdCode.CMD_DSP, Consts.ADDRESS_ZERO, 26);

      if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;

      responseData = new MultiloggerReadCurrentDevStatesResponseData(((MultiloggerProtocolResponse)cmd.Response).Packet.Data);

      return false;
    }
  }
}
