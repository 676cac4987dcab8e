/*
 * Reads a Multilogger's configuration memory in blocks of up to sixteen 256-byte pages and packs
 * it with a firmware version into MultiloggerReadConfResponseData. It can also add the RTC time
 * and a 512-byte device-info record. Body hands the thread's own creator, waiter and progress
 * methods to the static ReadConfigration. MultiloggerReadDataMemoryOpThread calls both static
 * methods with its own delegates. Each static method returns true as soon as a delegate reports
 * that the caller must stop, and returns false once its out value is filled.
 */
using System;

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
using Melvitia.Utils.ConvertUtils;


namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  public class MultiloggerReadConfigurationOpThread : MultiloggerOpThread
  {
    public MultiloggerReadConfigurationOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) :
      base(operationId, cmdsTable, device)
    {
    }

    MultiloggerReadConfRequestData RequestData { get { return (MultiloggerReadConfRequestData)requestData; } }

    #region override methods

    protected override Type GetOpRequestDataType()
    {
      return typeof(MultiloggerReadConfRequestData);
    }

    protected override void Body()
    {
      MultiloggerReadConfResponseData responseData = null;
      // The same creator serves both the with-data and no-data delegates, no refresh callback is
      // given, and the progress range is the default one. A true result means the operation
      // already stopped inside, so nothing is reported here.
      if (ReadConfigration(GetLastStartCommResponseData, RequestData, GetTerminated, WaitUntilCmdDoneWithSetErrorToOperation,
        CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, null, SetOpProgressRatio,
        new ProgressBounds(), true, out responseData))
      {
        return;
      }
      SetOpSuccDone(responseData);
    }

    protected override string GetThreadName()
    {
      return "MultiloggerReadConfiguration";
    }

    #endregion

    #region public static methods

    /// <summary>
    /// Precondition: requestData.PagesMask needs at least 256 entries, because every page address
    /// from 0 to 255 is checked against it.
    /// </summary>
    public static bool ReadConfigration(GetLastStartCommResponseDataDelegate getLastStartCommResponseData,
      MultiloggerReadConfRequestData requestData, GetTerminatedDelegate getTerminated,
      WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
      CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
      CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData,
      RefreshSetupActKeepingDelegate refreshSetupActKeeping, SetOpProgressRatioDelegate setOpProgressRatio,
      ProgressBounds progressBounds, bool setOpToDone, out MultiloggerReadConfResponseData readConfData)
    {
      readConfData = null;
      // The buffer holds 256 pages of 256 bytes. Each block lands at pageAddr * 256, so pages that
      // were not requested stay zero in the result.
      byte[] data = new byte[65536];
      // pocitam pocet stran, ktere chci nacist
      int toReadCount = 0;
      // The number of requested pages is only used as the denominator for progress.
      foreach (object pageMask in requestData.PagesMask)
      {
        if ((bool)pageMask)
        {
          toReadCount++;
        }
      }
      // nacitani stranek v bloku
      int readedCountTotal = 0;
      byte pagesCount = 0;
      int pageAddr = 0;
      do
      {
        if (getTerminated())
        {
          return true;
        }
        // zjistim za kolik stranek mohu pozadat najednou
        // na radu prave cteme novou stranku, pokud chceme, 
        // jinak ji preskocime (neni podezreni z bordelu na
        // preskocenich strankach)
        pagesCount = 0;
        // Groups consecutive requested pages, stopping at page 256, at 16 pages or at the first
        // page that was not requested. For example, with pages 0–19 and 21 requested, this gives
        // 16 pages at 0, then 4 at 16, then none at 20 (so the address advances by one), then 1 at
        // 21.
        while (((pageAddr + pagesCount) < 256) &&
                (pagesCount < 16) &&
                requestData.PagesMask[pageAddr + pagesCount]) pagesCount++;
        if (pagesCount > 0)
        { // pokus se nacist pamet konfigurace
          // When a refresh callback is given, it runs before each block request.
          if ((refreshSetupActKeeping != null) && refreshSetupActKeeping())
          {
            return true;
          }
          // The start page goes in byte 2 of the sub-address, the single data byte is the block's
          // page count, and the expected answer is pagesCount * 256 bytes.
          Command cmd = createCmd((byte)BeltevoProtocolCmdCode.CMD_DFG,
            new byte[] { 0x81, 0x00, (byte)pageAddr, 0x00 }, new byte[1] { pagesCount },
            pagesCount * 256);
          if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;

          Array.Copy(((MultiloggerProtocolResponse)cmd.Response).Packet.Data,
            0, data, pageAddr * 256, pagesCount * 256);

          pageAddr += pagesCount;
        }
        else
        {
          pageAddr++;
        }
        readedCountTotal += pagesCount;
        // Progress is the share of requested pages read so far. Skipped pages add nothing to it.
        if (setOpProgressRatio(progressBounds.TransformRatioToBounds(readedCountTotal / (double)toReadCount)))
        {
          return true;
        }
      } while (pageAddr < 256);

      // The version is built from the last start-communication response: two FW bytes, a zero
      // byte, then SwApi.
      byte[] versionArr = new byte[] { getLastStartCommResponseData().FW[0], getLastStartCommResponseData().FW[1], 0x00, getLastStartCommResponseData().SwApi };

      readConfData = new MultiloggerReadConfResponseData(data, versionArr);
      if (requestData.ReadDevicePcTime)
      {
        MultiloggerReadFromRtcResponseData readFromRtcResp = null;
        if (MultiloggerReadFromRtcOpThd.ReadFromRtc(
          createCmdNoData, waitUntilCmdDoneWithSetErrorToOperation,
          setOpToDone, out readFromRtcResp)) return true;
        readConfData.ReadFromRtcRespData = readFromRtcResp;
      }

      if (requestData.ReadDeviceInfoData)
      {
        byte[] devInfo = null;
        // DateTime.MinValue is passed as the recording start time, because a plain configuration
        // read has none.
        if (MultiloggerReadConfigurationOpThread.ReadDeviceInfo(DateTime.MinValue,
          waitUntilCmdDoneWithSetErrorToOperation, createCmdNoData, setOpToDone,
          out devInfo)) return true;
        readConfData.JoinDeviceInfoData(devInfo);
      }

      return false;
    }

    /// <summary>
    /// Fills a 512-byte record from CMD_INFO, CMD_SI, the measured-data read and CMD_DSTR, in that
    /// order. It returns true at the first step that reports the caller must stop.
    /// </summary>
    public static bool ReadDeviceInfo(DateTime startPCRecTime,
      WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
      CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData,
      bool setOpToDone, out byte[] devInfo)
    {
      devInfo = new byte[512];
      // 0 - 5     S/N
      Command cmd = createCmdNoData((byte)BeltevoProtocolCmdCode.CMD_INFO, Consts.ADDRESS_ZERO, 56);
      if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;
      // S/N, Build Type, Month of Assembly, Year of Assembly
      byte[] respData = ((MultiloggerProtocolResponse)cmd.Response).PacketWithPN.Data;
      // Response bytes 46–51 go to devInfo 0–5. Bytes 0, 52 and 53 go to devInfo 6, 7 and 8.
      Array.Copy(respData, 46, devInfo, 0, 6);
      // 6 - HwVer
      devInfo[6] = respData[0];
      // 7 - ModelVer 0xFF
      devInfo[7] = respData[52];
      // 8 - SwVer 0xFF
      devInfo[8] = respData[53];
      // 9 - 14    Serial Number of the Hardware Key
      cmd = createCmdNoData((byte)BeltevoProtocolCmdCode.CMD_SI, Consts.ADDRESS_ZERO, 6);
      if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;
      Array.Copy(((MultiloggerProtocolResponse)cmd.Response).PacketWithPN.Data,
        0, devInfo, 9, 6);

      MultiloggerReadCurrentMeasuredDataResponseData currentMeasData = null;
      if (MultiloggerReadCurrentMeasuredDataOpThread.ReadCurrentMeasuredData(
        waitUntilCmdDoneWithSetErrorToOperation, createCmdNoData, out currentMeasData, setOpToDone)) return true;
      // vytahnu si device info
      DateTimeConverts.DateTimeToBytes(DateTime.Now, devInfo, 420);
      DateTimeConverts.DateTimeToBytes(startPCRecTime, devInfo, 416);
      byte[] measData = currentMeasData.data;
      devInfo[15] = measData[2]; // pgm
      devInfo[16] = measData[3]; // ee
      devInfo[17] = measData[4]; // PROG SERIAL NUMBER
      // devInfo 18–25 comes from measData 6–13, and devInfo 26–31 from measData 206–211.
      Array.Copy(measData, 6,
        devInfo, 18, 8);
      Array.Copy(measData, 206,
        devInfo, 26, 6);
      devInfo[424] = measData[0];

      cmd = createCmdNoData((byte)BeltevoProtocolCmdCode.CMD_DSTR,
        Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol.Consts.ADDRESS_READ_TIME_MARKS_OF_MIN_MAX_VALUES_TIMESONLY, 192);
      if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;
      byte[] respData2 = ((MultiloggerProtocolResponse)cmd.Response).PacketWithPN.Data;

      // Sixteen 24-byte blocks fill devInfo 32–415. Block i holds 12 bytes of measData from 14 +
      // i*12, then 4 bytes each from respData2 at i*4, 128 + i*4 and 64 + i*4, in that order. For
      // i = 2 the block starts at 80: measData 38–49 goes to 80–91, respData2 8–11 to 92–95,
      // 136–139 to 96–99 and 72–75 to 100–103.
      for (int i = 0; i < 16; i++)
      {
        //                  measData, measData index, devInfo, devInfo index, lenght
        Array.Copy(measData, 14 + i * 12, devInfo, 32 + i * 24, 12);
        //                  respData2, respData2 index, devInfo, devInfo index, lenght
        Array.Copy(respData2, i * 4, devInfo, 44 + i * 24, 4);
        Array.Copy(respData2, 128 + i * 4, devInfo, 48 + i * 24, 4);
        Array.Copy(respData2, 64 + i * 4, devInfo, 52 + i * 24, 4);
      }

      return false;
    }

    #endregion
  }
}
