/*
 * Sets the multilogger's real-time clock and reads it back to confirm the value took effect, with
 * up to three attempts. The time written is the device time from the request advanced by the time
 * elapsed since the request was created. Body runs this as a standalone operation. The static
 * WriteToRtc takes its builders and wait step as delegates, and
 * MultiloggerWriteConfigurationOpThread calls it with setOpToDone false.
 */
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.Exceptions.DevComm;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  public class MultiloggerWriteToRtcOpThd : MultiloggerOpThread
  {
    public MultiloggerWriteToRtcOpThd(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    private MultiloggerWriteToRtcRequestData RequestData
    {
      get { return (MultiloggerWriteToRtcRequestData)requestData; }
    }

    protected override Type GetOpRequestDataType()
    {
      return typeof(MultiloggerWriteToRtcRequestData);
    }

    protected override void Body()
    {
      if (WriteToRtc(RequestData, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateCmdForOkResponse, true))
        return;

      SetOpSuccDone();
    }

    protected override string GetThreadName()
    {
      return "MultiloggerWriteToRtc";
    }

    public static bool WriteToRtc(MultiloggerWriteToRtcRequestData requestData, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate, CreateCmdForOkResponseDelegate createCmdForOkResponseDelegate, bool setOpToDone)
    {
      // The same seven-byte buffer is refilled by PrepareWriteRtcData on each attempt.
      byte[] data = new byte[7];
      int i = 0;
      bool applied = false;

      // The loop makes at most three attempts and stops early once a read-back matches.
      for (; i < 3 && !applied; i++)
      {
        // Computes device's DateTime from offset
        DateTime computedDeviceUTC = requestData.DtDevice + (DateTime.Now - requestData.DtCommService);

        WriteRTCHelper.PrepareWriteRtcData(computedDeviceUTC, data);

        Command cmd = createCmdForOkResponseDelegate(20, Consts.ADDRESS_RTC, data);

        if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
          return true;

        MultiloggerReadFromRtcResponseData readFromRtcResponseData;
        // The clock is read back through MultiloggerReadFromRtcOpThd.ReadFromRtc using the same
        // wait delegate; true means that read failed.
        if (MultiloggerReadFromRtcOpThd.ReadFromRtc(createCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate, waitUntilCmdDoneWithSetErrorToOperation, setOpToDone, out readFromRtcResponseData))
          return true;

        // The read-back is compared with the value just written, not with the current time. For
        // example, writing 08:00:05 and reading 08:00:06 gives a 1-second difference, which counts
        // as applied.
        applied = (readFromRtcResponseData.DtDevice - computedDeviceUTC).Duration() < TimeSpan.FromSeconds(3);
      }

      // After three attempts without a match, this throws RtcValueWasNotPropagated instead of
      // returning true.
      if (!applied)
        throw DevCommException.Create(DevCommErrorEnum.RtcValueWasNotPropagated);

      return false;
    }
  }
}
