/*
 * Base class for LoRa sensor operation threads that builds Command objects and runs the
 * start-communication exchange. Each builder overload fills in defaults such as the zero
 * sub-address, empty data, sender 11 and this thread's operation and device, and passes them down
 * to the private static CreateCmdForOkResponse. The CreateCmd variants then set the expected
 * response code, sub-address and data length through EnterExpectedResponseParsToCmd. StartComm
 * sends command code 1, parses the reply into LastStartCommResponseData and checks the reported
 * serial number against DeviceIdent. Subclasses read NB and other fields from that stored reply in
 * their Body.
 */
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
  public abstract class LoraSensorOpThread : OpThreadBase
  {
    public LoraSensorOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    //==================================================================================
    // Auto-property LastStartCommResponseData.
    //==================================================================================
    protected LoraSensorPingResponseData LastStartCommResponseData { get; private set; }

    /// <summary>
    /// Returns the same value as the property, which stays null until StartComm has parsed a reply.
    /// </summary>
    protected LoraSensorPingResponseData GetLastStartCommResponseData()
    {
      return LastStartCommResponseData;
    }

    //==================================================================================
    // Method StartComm.
    //==================================================================================
    protected override bool StartComm()
    {
      // Passes true, so a failed start-communication exchange also puts the operation into the
      // done state.
      return StartComm(true);
    }

    //==================================================================================
    // Method StartComm.
    //==================================================================================
    protected bool StartComm(bool SetOpToDone)
    {
      Command cmd = CreateStartCommCmd();

      // When the command fails, the error is set on the operation and SetOpToDone decides whether
      // the operation is also marked done; returning true tells the caller to stop.
      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, SetOpToDone))
        return true;

      // The response is parsed only after success. The cast holds because CreateStartCommCmd
      // always pairs the request with a LoraSensorProtocolResponse.
      LastStartCommResponseData = new LoraSensorPingResponseData(((LoraSensorProtocolResponse)cmd.Response).Packet.Data);
      
      // A null requestData counts as no skip request, so the check still runs. A mismatch throws
      // DevCommException with UnexpectedDevice instead of returning true.
      if (requestData?.StartCommSNCheckSkipRequested != true && LastStartCommResponseData.SerialNumber != DeviceIdent.SerialNumber)
        throw DevCommException.Create($"Expected device SN: {DeviceIdent.SerialNumber}, detected device SN: {LastStartCommResponseData.SerialNumber}", DevCommErrorEnum.UnexpectedDevice);

      // Even after a successful exchange, this returns true if the thread has been terminated, so
      // callers stop in that case too.
      return Terminated;
    }

    /// <summary>
    /// Builds command code 1 to the zero sub-address with empty data. It expects a reply with code
    /// 1 at the zero sub-address and 21 data bytes, and lists 18 and 20 as alternative expected
    /// data lengths. Being static, it lets code without a thread instance supply its own operation
    /// ID and sender.
    /// </summary>
    public static Command CreateStartCommCmd(uint operationId, DeviceIdent deviceIdent, byte sender)
    {
      Command cmd = CreateCmdForOkResponse(
        operationId, deviceIdent, sender, 1, Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts.ADDRESS_ZERO, Melvitia.CommunicationLibraryCommon.Protocols.Consts.DATA_EMPTY);

      EnterExpectedResponseParsToCmd(cmd, 1, Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts.ADDRESS_ZERO, 21);
      ((LoraSensorProtocolResponse)cmd.Response).AlternativeExpectedDataLengths = new int[] {
        18,
        20
      };

      return cmd;
    }

    //==================================================================================
    // Method CreateStartCommCmd.
    //==================================================================================
    protected Command CreateStartCommCmd()
    {
      // Sender 11 matches the sender used by every instance builder in this class.
      return CreateStartCommCmd(OperationId, DeviceIdent, 11);
    }

    /// <summary>
    /// Only this method constructs Command objects in this class. The response it creates has no
    /// expectations until EnterExpectedResponseParsToCmd sets them.
    /// </summary>
    private static Command CreateCmdForOkResponse(
      uint operationId, DeviceIdent deviceIdent, byte sender, byte commandCode, byte[] subAddress, byte[] data)
    {
      return new Command(
        operationId, deviceIdent,
        new LoraSensorProtocolRequest(sender, commandCode, subAddress, data),
        new LoraSensorProtocolResponse());
    }

    /// <summary>
    /// Fixes the sender at 11 and uses this thread's OperationId and DeviceIdent.
    /// </summary>
    protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress, byte[] data)
    {
      return CreateCmdForOkResponse(
        OperationId, DeviceIdent, 11, commandCode, subAddress, data);
    }

    //==================================================================================
    // Method CreateCmdForOkResponse.
    //==================================================================================
    protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress)
    {
      return CreateCmdForOkResponse(commandCode, subAddress, Melvitia.CommunicationLibraryCommon.Protocols.Consts.DATA_EMPTY);
    }

    //==================================================================================
    // Method CreateCmdForOkResponse.
    //==================================================================================
    protected Command CreateCmdForOkResponse(byte commandCode)
    {
      return CreateCmdForOkResponse(commandCode, Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts.ADDRESS_ZERO, Melvitia.CommunicationLibraryCommon.Protocols.Consts.DATA_EMPTY);
    }

    //==================================================================================
    // Method CreateCmd.
    //==================================================================================
    protected Command CreateCmd(
      byte commandCode, byte[] subAddress, byte[] data, 
      byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
    {
      // Builds the request first and then sets the expected response fields on the same Command
      // object.
      Command cmd = CreateCmdForOkResponse(commandCode, subAddress, data);

      EnterExpectedResponseParsToCmd(cmd, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);

      return cmd;
    }

    //==================================================================================
    // Method CreateCmd.
    //==================================================================================
    protected Command CreateCmd(byte commandCode, byte[] subAddress, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
    {
      return CreateCmd(
        commandCode, subAddress, Melvitia.CommunicationLibraryCommon.Protocols.Consts.DATA_EMPTY, 
        expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
    }

    //==================================================================================
    // Method CreateCmd.
    //==================================================================================
    protected Command CreateCmd(byte commandCode, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
    {
      return CreateCmd(
        commandCode, Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts.ADDRESS_ZERO, Melvitia.CommunicationLibraryCommon.Protocols.Consts.DATA_EMPTY, 
        expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
    }

    //==================================================================================
    // Method CreateCmdExpectedSameCmdCodeAndSubAddressInResponse.
    //==================================================================================
    protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, byte[] subAddress, byte[] data, int expectedResponseDataLength)
    {
      // The reply must echo the request; for example, code 33 with sub-address {0,0,0,1} expects a
      // reply with code 33 and that same sub-address.
      return CreateCmd(commandCode, subAddress, data, commandCode, subAddress, expectedResponseDataLength);
    }

    //==================================================================================
    // Method CreateCmdExpectedSameCmdCodeAndSubAddressInResponse.
    //==================================================================================
    protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, byte[] subAddress, int expectedResponseDataLength)
    {
      return CreateCmd(
        commandCode, subAddress, Melvitia.CommunicationLibraryCommon.Protocols.Consts.DATA_EMPTY, 
        commandCode, subAddress, expectedResponseDataLength);
    }   

    //==================================================================================
    // Method CreateCmdExpectedSameCmdCodeAndSubAddressInResponse.
    //==================================================================================
    protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, int expectedResponseDataLength)
    {
      return CreateCmd(
        commandCode, Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts.ADDRESS_ZERO, Melvitia.CommunicationLibraryCommon.Protocols.Consts.DATA_EMPTY, 
        commandCode, Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts.ADDRESS_ZERO, expectedResponseDataLength);
    }

    /// <summary>
    /// Overwrites any expectations already set on the response. The cast throws
    /// InvalidCastException if cmd was built with a different response type.
    /// </summary>
    public static void EnterExpectedResponseParsToCmd(
      Command cmd, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
    {
      LoraSensorProtocolResponse response = (LoraSensorProtocolResponse)cmd.Response;
      response.ExpectedCmdCode = expectedResponseCommandCode;
      response.ExpectedSubAddress = expectedResponseSubAddress;
      response.ExpectedDataLength = expectedResponseDataLength;
    }
  }
}
