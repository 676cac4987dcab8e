/*
 * Puts an SgxSensor device into one of four service modes with a single command. Body builds a
 * 9-byte payload from the last start-communication response and the requested mode. It sends the
 * payload as command 0x04 to sub-address ADDRESS_ZERO and marks the operation done once the device
 * answers.
 */
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Common.OperationThreads.SgxSensor;
using System;
using BeltevoProtocols = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Logic.OperationThreads.SgxSensor
{
  public class SgxSensorEnterServiceModeOpThread : SgxSensorOpThread
  {
    public SgxSensorEnterServiceModeOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {}

    protected override string GetThreadName()
    {
      return "SgxSensorEnterServiceMode";
    }

    protected override Type GetOpRequestDataType()
    {
      return typeof(SgxSensorEnterServiceModeRequestData);
    }

    private SgxSensorEnterServiceModeRequestData RequestData { get { return requestData as SgxSensorEnterServiceModeRequestData; } }


    protected override void Body()
    {
      // Bytes 0 to 7 are the first eight bytes of NB from the last start-communication response,
      // each XORed with 0xA3. NB must therefore hold at least eight bytes, and StartComm must have
      // run first, because it is the only place that sets LastStartCommResponseData.
      byte[] cmdData = new byte[9];
      for (int i = 0; i < 8; i++)
        cmdData[i] = (byte)(LastStartCommResponseData.NB[i] ^ 0xA3);
      // Byte 8 carries the mode as 1 to 4. Any other mode value throws before anything is sent.
      switch (RequestData.Mode)
      {
        case SgxSensorEnterServiceModeEnum.BothActsOff:
          cmdData[8] = 1;
          break;
        case SgxSensorEnterServiceModeEnum.ActForwardOn:
          cmdData[8] = 2;
          break;
        case SgxSensorEnterServiceModeEnum.ActTurnedOnInBackAndForthDirections:
          cmdData[8] = 3;
          break;
        case SgxSensorEnterServiceModeEnum.ActAtFullPowerOnInBackAndForthDirections:
          cmdData[8] = 4;
          break;
        default:
          throw new InvalidOperationException(
            String.Format(
            "SgxSensorEnterServiceModeOpThread.Body: Not supported RequestData.Mode: {0}",
            RequestData.Mode));
      }
      Command cmd = CreateCmdForOkResponse(0x04, BeltevoProtocols.Consts.ADDRESS_ZERO, cmdData);
      // A true result ends Body without calling SetOpSuccDone.
      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
        return;
      SetOpSuccDone();
    }

  }
}
