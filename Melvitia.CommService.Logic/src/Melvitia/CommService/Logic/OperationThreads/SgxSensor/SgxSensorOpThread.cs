/*
 * Serves as the base for SgxSensor operation threads: it builds protocol commands with the fixed
 * sender byte 9 and performs the start-communication handshake. StartComm sends command 0x01,
 * stores the parsed answer in LastStartCommResponseData for derived Body methods and compares the
 * reported serial number with the expected device. The command builders layer on each other:
 * CreateCmdForOkResponse only pairs a request with a fresh response object, and CreateCmd adds the
 * expected response code, sub-address and data length through EnterExpectedResponseParsToCmd. The
 * public static CreateStartCommCmd and EnterExpectedResponseParsToCmd need no thread instance.
 */
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Common.OperationThreads.SgxSensor;
using Melvitia.Exceptions.DevComm;
using Melvitia.Utils.ConvertUtils;
using BeltevoProtocols = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Consts = Melvitia.CommunicationLibraryCommon.Protocols.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.SgxSensor
{
  public abstract class SgxSensorOpThread : OpThreadBase
  {
    public SgxSensorOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {}

    /// <summary>
    /// Set only by StartComm after a successful exchange. When StartComm returns early it keeps its
    /// previous value, or null.
    /// </summary>
    protected SgxSensorPingResponseData LastStartCommResponseData { get; private set; }

    protected SgxSensorPingResponseData GetLastStartCommResponseData()
    {
      return LastStartCommResponseData;
    }
    /// <summary>
    /// Passes true as SetOpToDone to the wait for the handshake command.
    /// </summary>
    protected override bool StartComm()
    {
      return StartComm(true);
    }
    /// <summary>
    /// Returns true when the caller must stop, either because the wait reports it or because the
    /// thread is terminated after the handshake. A serial number mismatch is not returned but
    /// thrown as DevCommException with CommErrUnExpectedDeviceAnswered, unless the request asks to
    /// skip the check.
    /// </summary>
    protected bool StartComm(bool SetOpToDone)
    {
      Command cmd = CreateStartCommCmd();
      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, SetOpToDone))
        return true;
      // The response is parsed only after the wait succeeded, so a failed handshake never replaces
      // the stored data.
      LastStartCommResponseData = new SgxSensorPingResponseData(((BeltevoProtocolResponse)cmd.Response).Packet.Data);

      bool startCommSNCheckSkipRequested = false;

      // With no request data, the serial number check always runs.
      if (requestData != null)
        startCommSNCheckSkipRequested = requestData.StartCommSNCheckSkipRequested;
      if (!startCommSNCheckSkipRequested)
      {
        if (LastStartCommResponseData.SerialNumber != DeviceIdent.SerialNumber)
        {
          throw DevCommException.Create(string.Format("Expected device SN: {0}, detected device SN: {1}", DeviceIdent.SerialNumber, LastStartCommResponseData.SerialNumber), DevCommErrorEnum.CommErrUnExpectedDeviceAnswered);
        }
      }

      return Terminated;
    }

    /// <summary>
    /// The answer must carry command 0x01, ADDRESS_ZERO and 21 data bytes, with 18 or 20 bytes also
    /// accepted as alternative lengths.
    /// </summary>
    public static Command CreateStartCommCmd(
      uint operationId,
      DeviceIdent deviceIdent,
      byte sender
      )
    {
      Command cmd = CreateCmdForOkResponse(operationId, deviceIdent, sender, 0x01, BeltevoProtocols.Consts.ADDRESS_ZERO, Consts.DATA_EMPTY);
      EnterExpectedResponseParsToCmd(cmd, 0x01, BeltevoProtocols.Consts.ADDRESS_ZERO, 21);
      ((BeltevoProtocolWithPNResponse)(SgxSensorProtocolResponse)cmd.Response).AlternativeExpectedDataLengths = new int[] { 18, 20 };

      return cmd;
    }

    protected Command CreateStartCommCmd()
    {
      return CreateStartCommCmd(OperationId, DeviceIdent, 9);
    }

    /// <summary>
    /// Only builds the request and response pair. The response gets no expected code, sub-address
    /// or length here.
    /// </summary>
    private static Command CreateCmdForOkResponse(uint operationId, DeviceIdent deviceIdent, byte sender, byte commandCode, byte[] subAddress, byte[] data)
    {
      Command cmd = new Command(
        operationId,
        deviceIdent,
        new SgxSensorProtocolRequest(sender, commandCode, subAddress, data),
        new SgxSensorProtocolResponse());

      return cmd;
    }
    protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress, byte[] data)
    {
      return CreateCmdForOkResponse(OperationId, DeviceIdent, 9, commandCode, subAddress, data);
    }
    protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress)
    {
      return CreateCmdForOkResponse(commandCode, subAddress, Consts.DATA_EMPTY);
    }
    protected Command CreateCmdForOkResponse(byte commandCode)
    {
      return CreateCmdForOkResponse(commandCode, BeltevoProtocols.Consts.ADDRESS_ZERO, Consts.DATA_EMPTY);
    }
    /// <summary>
    /// The shorter overloads fill in DATA_EMPTY for the data and ADDRESS_ZERO for the sub-address.
    /// </summary>
    protected Command CreateCmd(byte commandCode, byte[] subAddress, byte[] data, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
    {
      Command cmd = CreateCmdForOkResponse(commandCode, subAddress, data);

      EnterExpectedResponseParsToCmd(cmd, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);

      return cmd;
    }
    protected Command CreateCmd(byte commandCode, byte[] subAddress, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
    {
      return CreateCmd(commandCode, subAddress, Consts.DATA_EMPTY, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
    }
    protected Command CreateCmd(byte commandCode, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
    {
      return CreateCmd(commandCode, BeltevoProtocols.Consts.ADDRESS_ZERO, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
    }
    /// <summary>
    /// Used for commands whose answer echoes the request's command code and sub-address; only the
    /// response data length is given separately.
    /// </summary>
    protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, byte[] subAddress, byte[] data, int expectedResponseDataLength)
    {
      return CreateCmd(commandCode, subAddress, data, commandCode, subAddress, expectedResponseDataLength);
    }
    protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, byte[] subAddress, int expectedResponseDataLength)
    {
      return CreateCmd(commandCode, subAddress, Consts.DATA_EMPTY, commandCode, subAddress, expectedResponseDataLength);
    }
    protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, int expectedResponseDataLength)
    {
      return CreateCmd(commandCode, BeltevoProtocols.Consts.ADDRESS_ZERO, Consts.DATA_EMPTY, commandCode, BeltevoProtocols.Consts.ADDRESS_ZERO, expectedResponseDataLength);
    }

    /// <summary>
    /// Writes the expectations straight into the command's response object, so it must be called
    /// before the command is sent. A response of any other type than SgxSensorProtocolResponse
    /// makes the cast throw InvalidCastException.
    /// </summary>
    public static void EnterExpectedResponseParsToCmd(Command cmd, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
    {
      SgxSensorProtocolResponse response = (SgxSensorProtocolResponse)cmd.Response;
      ((BeltevoProtocolWithPNResponse)response).ExpectedCmdCode = expectedResponseCommandCode;
      ((BeltevoProtocolWithPNResponse)response).ExpectedSubAddress = expectedResponseSubAddress;
      ((BeltevoProtocolWithPNResponse)response).ExpectedDataLength = expectedResponseDataLength;
    }
  }
}
