/*
 * Sets the device's real-time clock and verifies it by reading it back. WriteToRtc is static and
 * takes its command builders and wait routine as delegates, so other operation threads can run it
 * with their own methods. Body passes true for setOpToDone, while a caller inside a larger
 * operation can pass false.
 */
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.Exceptions.DevComm;
using Melvitia.Utils.ConvertUtils;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
  public class ULoggerWriteToRtcOpThd : ULoggerOpThread
  {
    protected override Type GetOpRequestDataType()
    {
      return typeof(ULoggerWriteToRtcRequestData);
    }
    public ULoggerWriteToRtcOpThd(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {}

    private ULoggerWriteToRtcRequestData RequestData { get { return (ULoggerWriteToRtcRequestData)requestData; } }


    protected override void Body()
    {
      //		1. Zapis externích hodin

      if (WriteToRtc(RequestData,
        WaitUntilCmdDoneWithSetErrorToOperation,
        CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
        CreateCmdForOkResponse,
        true))
        return;

      SetOpSuccDone();
    }

    protected override string GetThreadName()
    {
      return "ULoggerWriteToRtc";
    }

    /// <summary>
    /// Returns true when a wait or the read-back asks the caller to stop, and false once the
    /// read-back time is within 3 seconds of the written time. After three failed tries it throws
    /// DevCommException with CommErrCannotUpdateRTCInDevice.
    /// </summary>
    public static bool WriteToRtc(
      ULoggerWriteToRtcRequestData requestData,
      WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
      CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate,
      CreateCmdForOkResponseDelegate createCmdForOkResponseDelegate,
      bool setOpToDone)
    {
      // Refilled by PrepareWriteRtcData on each try and sent as the data of command 0x14 to
      // ADDRESS_RTC.
      byte[] dtBts = new byte[7];

      int trialsCounter = 0;
      bool succeeded = false;

      for (; trialsCounter < 3 && !succeeded; trialsCounter++)
      {
        // Recomputed on each try as the device time in the request plus the time elapsed since
        // DtCommService, so retries do not write a stale value. For example, DtDevice 12:00:00,
        // DtCommService 11:00:00 and now 11:00:10 give 12:00:10.
        DateTime dtToWrite = requestData.DtDevice + (DateTime.Now - requestData.DtCommService);

        //      Prevedeni casu do formatu vyuzivaneho svetackou
        WriteRTCHelper.PrepareWriteRtcData(dtToWrite, dtBts);

        //    Zapis dat do RTC
        Command cmdWriteRtc = createCmdForOkResponseDelegate(0x14, Consts.ADDRESS_RTC, dtBts);
        if (waitUntilCmdDoneWithSetErrorToOperation(cmdWriteRtc, setOpToDone))
        {
          return true;
        }

        //    Precteni obsahu RTC a kontrola jeho nastaveni
        ULoggerReadFromRtcResponseData readFromRtcResponseData;
        if (ULoggerReadFromRtcOpThd.ReadFromRtc(
          createCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate,
          waitUntilCmdDoneWithSetErrorToOperation,
          setOpToDone,
          out readFromRtcResponseData
          ))
          return true;

        // Duration makes the check symmetric: the clock may read up to just under 3 seconds early
        // or late.
        succeeded = (readFromRtcResponseData.DtDevice - dtToWrite).Duration() < TimeSpan.FromSeconds(3);
      }
      if (!succeeded)
        throw DevCommException.Create(DevCommErrorEnum.CommErrCannotUpdateRTCInDevice);
      return false;
    }
  }
}
