/*
 * Reads the multilogger's real-time clock and returns the parsed
 * MultiloggerReadFromRtcResponseData. It sends command code 19 at the RTC sub-address and expects
 * the same code and sub-address back with 16 data bytes. Body runs this as a standalone operation
 * with no required request data. The static ReadFromRtc takes the builder and the wait step as
 * delegates, so MultiloggerWriteToRtcOpThd.WriteToRtc calls it to read back the clock it has just
 * written.
 */
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  public class MultiloggerReadFromRtcOpThd : MultiloggerOpThread
  {
    //==================================================================================
    // Constructor MultiloggerReadFromRtcOpThd.
    //==================================================================================
    public MultiloggerReadFromRtcOpThd(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    //==================================================================================
    // Method CanOpRequestDataBeNull.
    //==================================================================================
    protected override bool CanOpRequestDataBeNull()
    {
      return true;
    }

    //==================================================================================
    // Method Body.
    //==================================================================================
    protected override void Body()
    {
      MultiloggerReadFromRtcResponseData responseData;
      // Passes true, so a failed read also puts the operation into the done state before Body
      // returns.
      if (ReadFromRtc(CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, WaitUntilCmdDoneWithSetErrorToOperation, true, out responseData))
        return;
 
      SetOpSuccDone(responseData);
    }

    //==================================================================================
    // Method GetThreadName.
    //==================================================================================
    protected override string GetThreadName()
    {
      return "MultiloggerReadFromRtc";
    }

    //==================================================================================
    // Method ReadFromRtc.
    //==================================================================================
    public static bool ReadFromRtc(CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmd, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDone, bool setOpToDone, out MultiloggerReadFromRtcResponseData responseData)
    {
      responseData = null;

      // The third argument is the expected reply data length of 16 bytes, and the reply must also
      // echo code 19 and the RTC sub-address.
      Command cmd = createCmd(19, Consts.ADDRESS_RTC, 16);

      if (waitUntilCmdDone(cmd, setOpToDone))
        return true;

      // The cast assumes the delegate built the command with a MultiloggerProtocolResponse, and
      // the packet data is parsed only after the wait succeeded.
      responseData = new MultiloggerReadFromRtcResponseData(((MultiloggerProtocolResponse)cmd.Response).Packet.Data);

      return false;
    }
  }
}
