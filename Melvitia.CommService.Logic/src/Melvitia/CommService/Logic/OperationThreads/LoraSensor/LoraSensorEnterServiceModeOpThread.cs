/*
 * Puts a LoRa sensor into one of four service modes with command code 4, then marks the operation
 * successfully done. The nine-byte payload holds the first eight bytes of NB from the last
 * start-communication reply, each XORed with a fixed mask, followed by one mode byte.
 * LastStartCommResponseData is set only by StartComm, so a start-communication exchange must have
 * succeeded before Body runs.
 */
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommService.Logic.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
  public class LoraSensorEnterServiceModeOpThread : LoraSensorOpThread
  {
    public LoraSensorEnterServiceModeOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    protected override string GetThreadName()
    {
      return "LoraSensorEnterServiceMode";
    }

    protected override Type GetOpRequestDataType()
    {
      return typeof(LoraSensorEnterServiceModeRequestData);
    }

    private LoraSensorEnterServiceModeRequestData RequestData
    {
      get { return this.requestData as LoraSensorEnterServiceModeRequestData; }
    }

    protected override void Body()
    {
      // Bytes 0 to 7 carry the masked NB bytes and byte 8 carries the mode.
      byte[] data = new byte[9];

      for (int i = 0; i < 8; i++)
      {
        data[i] = (byte)(LastStartCommResponseData.NB[i] ^ 0xA3);
      }
      // Maps ZeroLevelMeasuring to 1, LevelMeasuring to 2, DigitalAndAnalogueOutput to 3 and
      // MasterResetLaserIsTurnedOff to 4; any other value throws before anything is sent to the
      // device.
      switch (RequestData.Mode)
      {
        case LoraSensorEnterServiceModeEnum.ZeroLevelMeasuring:
        {
          data[8] = 1;
          break;
        }
        case LoraSensorEnterServiceModeEnum.LevelMeasuring:
        {
          data[8] = 2;
          break;
        }
        case LoraSensorEnterServiceModeEnum.DigitalAndAnalogueOutput:
        {
          data[8] = 3;
          break;
        }
        case LoraSensorEnterServiceModeEnum.MasterResetLaserIsTurnedOff:
        {
          data[8] = 4;
          break;
        }
        default:
          throw new InvalidOperationException($"{nameof(LoraSensorEnterServiceModeOpThread)}.Body: Not supported {nameof(RequestData)}.{nameof(RequestData.Mode)}: {RequestData.Mode}");
      }

      // The command goes to the zero sub-address, and no expected response code or length is set
      // on it.
      var cmd = CreateCmdForOkResponse(4, Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts.ADDRESS_ZERO, data);

      // True means the error is already recorded on the operation, so returning here keeps it from
      // being marked as succeeded.
      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
        return;

      SetOpSuccDone();
    }
  }
}
