/*
 * Reads one 256-byte EEPROM block from a Multilogger, chosen by the index in the request data. It
 * reports the block together with the index byte taken from the reply's sub-address.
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
  public class ReadEEPROMDigiSondOpThread : MultiloggerOpThread
  {
    private MultiloggerReadEEPROMDigiSondRequestData RequestData { get { return (MultiloggerReadEEPROMDigiSondRequestData)requestData; } }
    protected override System.Type GetOpRequestDataType()
    {
      return typeof(MultiloggerReadEEPROMDigiSondRequestData);
    }

    public ReadEEPROMDigiSondOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) :
      base(operationId, cmdsTable, device)
    { }

    protected override void Body()
    {
      // The sub-address carries the CMD_EE code in byte 0 and InputIndex in byte 2. It is sent
      // under CMD_DFG with 256 bytes expected.
      byte[] inputData = new byte[] { (byte)BeltevoProtocolCmdCode.CMD_EE, 0x00, RequestData.InputIndex, 0x00 };

      Command cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(
        (byte)BeltevoProtocolCmdCode.CMD_DFG, inputData, 256);
      // A true result means the operation was stopped inside the waiter, so nothing is reported.
      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd)) return;
      // Byte 2 of the reply's sub-address, the position where InputIndex sat in the request, is
      // stored with the payload.
      MultiloggerReadEEPROMDigiSondResponseData responseData =   new MultiloggerReadEEPROMDigiSondResponseData(((MultiloggerProtocolResponse)cmd.Response).Packet.SubAddress[2],((MultiloggerProtocolResponse)cmd.Response).Packet.Data);
      SetOpSuccDone(responseData);
    }
    protected override string GetThreadName()
    {
      return "ReadEEPROMDigiSond";
    }
  }
}
