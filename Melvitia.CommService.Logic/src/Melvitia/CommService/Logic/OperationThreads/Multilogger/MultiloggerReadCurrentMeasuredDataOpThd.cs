/*
 * Reads the Multilogger's current measured data with one CMD_DAT command expecting 213 bytes, and
 * wraps the packet data in MultiloggerReadCurrentMeasuredDataResponseData. Body runs the static
 * ReadCurrentMeasuredData and reports success. ReadDeviceInfo in
 * MultiloggerReadConfigurationOpThread also calls it and copies bytes up to offset 211 from this
 * data, so the payload must be at least that long.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;


namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  internal class MultiloggerReadCurrentMeasuredDataOpThread : MultiloggerOpThread
  {
    public MultiloggerReadCurrentMeasuredDataOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) :
      base(operationId, cmdsTable, device)
    {
    }

    /// <summary>
    /// The read takes no parameters, so request data may be null.
    /// </summary>
    protected override bool CanOpRequestDataBeNull()
    {
      return true;
    }

    #region override methods

    protected override string GetThreadName()
    {
      return "ReadCurrentMeasuredData";
    }

    protected override void Body()
    {
      // No need to make sure Board is awake. ----------------------------
      MultiloggerReadCurrentMeasuredDataResponseData responseData = null;
      if (ReadCurrentMeasuredData(
        WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, 
        out responseData, true)) return;
      SetOpSuccDone(responseData);
    }

    #endregion

    /// <summary>
    /// Returns true and leaves responseData null when the waiter says to stop. Otherwise it returns
    /// false with the response filled.
    /// </summary>
    public static bool ReadCurrentMeasuredData(
      WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
      CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData,
      out MultiloggerReadCurrentMeasuredDataResponseData responseData, bool setOpToDone)
    {
      responseData = null;
      Command cmd = createCmdNoData((byte)BeltevoProtocolCmdCode.CMD_DAT, Consts.ADDRESS_ZERO, 213);

      // setOpToDone is passed through unchanged, so each caller decides how a failed command ends
      // its operation.
      if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;

      responseData = new MultiloggerReadCurrentMeasuredDataResponseData(((MultiloggerProtocolResponse)cmd.Response).Packet.Data);

      return false;
    }
  }
}
