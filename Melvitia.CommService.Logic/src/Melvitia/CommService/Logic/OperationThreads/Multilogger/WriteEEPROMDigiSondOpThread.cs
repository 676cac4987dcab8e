/*
 * Writes 32 bytes for one input as two 16-byte command-20 writes. The first block goes to
 * sub-address {0x8C, 0, InputIndex, 0x50} and the second to the same address with a last byte of
 * 0x60. Bytes in the second block beyond the end of Data are padded with 0xFF.
 */
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  public class WriteEEPROMDigiSondOpThread : MultiloggerOpThread
  {
    private MultiloggerWriteEEPROMDigiSondRequestData RequestData
    {
      get { return (MultiloggerWriteEEPROMDigiSondRequestData)requestData; }
    }

    protected override Type GetOpRequestDataType()
    {
      return typeof(MultiloggerWriteEEPROMDigiSondRequestData);
    }

    public WriteEEPROMDigiSondOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    protected override void Body()
    {
      byte[] subAddress = new byte[] { 0x8C, 0x00, RequestData.InputIndex, 0x50 };
      byte[] dataFirst16Bytes = new byte[16];
      // Array.Copy throws ArgumentException if Data holds fewer than 16 bytes, and this happens
      // before anything is sent.
      Array.Copy(RequestData.Data, dataFirst16Bytes, 16);

      Command cmd = CreateCmdForOkResponse(20, subAddress, dataFirst16Bytes);

      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
        return;

      // For example, with 20 bytes of Data the second block holds Data[16..19] followed by twelve
      // 0xFF bytes; bytes past index 31 are never sent.
      for(byte i = 0; i < 16; i++)
      {
        if (RequestData.Data.Length > 16 + i)
        {
          dataFirst16Bytes[i] = RequestData.Data[16 + i];
        }
        else
        {
          dataFirst16Bytes[i] = 0xff;
        }
      }
      // Only the last sub-address byte changes, and 0x60 is 16 above 0x50, the size of each block.
      subAddress[3] = 0x60;

      cmd = CreateCmdForOkResponse(20, subAddress, dataFirst16Bytes);

      // If this second write fails, the first block has already been written to the device.
      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
        return;

      SetOpSuccDone();
      return;
    }

    protected override string GetThreadName()
    {
      return "WriteEEPROMDigiSond";
    }
  }
}
