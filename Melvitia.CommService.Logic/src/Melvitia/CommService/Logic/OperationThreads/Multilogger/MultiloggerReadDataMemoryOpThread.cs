/*
 * Downloads the Multilogger's data flash. It first reads the measured-data configuration pages
 * together with the RTC time, then asks the device for its record pointer. It then reads 4096-byte
 * pages around a ring of 1024 pages, collecting runs of pages whose ids rise by one. The last run
 * that was closed becomes the memory image, returned with the configuration and a device-info
 * record stamped with the time the read began. Body wraps all of this in setup-act keeping: it
 * starts keeping, reads with setOpToDone false, cancels keeping in finally, and only then finishes
 * a failed operation or reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.Exceptions.DevComm;
using Consts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  internal class MultiloggerReadDataMemoryOpThread : MultiloggerSetupActKeeperOpThread
  {
    public MultiloggerReadDataMemoryOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) :
      base(operationId, cmdsTable, device)
    {
    }

    protected override bool CanOpRequestDataBeNull()
    {
      return true;
    }

    #region override methods

    protected override void Body()
    {
      // No Need to make sure Board is awake. --------------------------

      if (StartSetupActKeeping(SetupActEnum.Measured))
      {
        return;
      }
      MultiloggerReadDataMemoryResponseData responseData = null;
      bool setOpDone = false;
      try
      {
        // Passing false for setOpToDone leaves errors on the operation, so that the finally block
        // can cancel keeping before the operation is closed. RefreshSetupActKeeping is polled
        // before every block and page read.
        if (ReadDataMemory(GetLastStartCommResponseData, GetTerminated, WaitUntilCmdDoneWithSetErrorToOperation,
        CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
        RefreshSetupActKeeping, SetOpProgressRatio,
        new ProgressBounds(), false, out responseData))
        {
          return;
        }
      }
      catch (Exception ex)
      {
        // Exceptions are recorded on the operation, and the finally block still cancels keeping
        // afterwards.
        SetOpFailed(ex, false);
      }
      finally
      {
        try
        {
          CancelSetupActKeeping();
        }
        catch (Exception ex)
        {
          SetOpFailed(ex, false);
        }
        finally
        {
          // setOpDone becomes true when a failed state was turned into done, and that blocks the
          // success report below.
          SetOpToDoneIfOpInFailedState(out setOpDone);
        }
      }
      // An early return from ReadDataMemory also passes through the finally block above before
      // this check runs.
      if (!setOpDone && !Terminated)
      {
        this.SetOpSuccDone(responseData);
      }
    }

    protected override string GetThreadName()
    {
      return "ReadDataMemory";
    }

    #endregion

    public static bool ReadDataMemory(GetLastStartCommResponseDataDelegate getLastStartCommResponseData, GetTerminatedDelegate getTerminated,
      WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
      CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
      CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData,
      RefreshSetupActKeepingDelegate refreshSetupActKeeping, SetOpProgressRatioDelegate setOpProgressRatio,
      ProgressBounds progressBounds, bool setOpToDone,
      out MultiloggerReadDataMemoryResponseData readDataMemoryData)
    { 
      // This time is captured before any command, so the device-info record stores when reading
      // started rather than when it ended.
      DateTime startPCRecTime = DateTime.Now;

      readDataMemoryData = null;

      // nacteme konfiguraci
      // chceme take pcRec Time at read Data Memory
      if (MultiloggerReadConfigurationOpThread.ReadConfigration(getLastStartCommResponseData,
        new MultiloggerReadConfRequestData()
        {
          PagesMask = EepromSectionPagesHelper.GetPageFlags(EepromSectionsEnum.EepromMeasuredData),
          ReadDevicePcTime = true,
          ReadDeviceInfoData = false
        },
        getTerminated, waitUntilCmdDoneWithSetErrorToOperation,
        createCmd, createCmdNoData,
        refreshSetupActKeeping, setOpProgressRatio,
        progressBounds.TransformBounds(0, 0.05), setOpToDone,
        out MultiloggerReadConfResponseData readConfData)) return true;

      // The configuration read used the first 5% of the progress range, and the flash pages use
      // the remaining 95%.
      ProgressBounds dataReadProgressBounds = progressBounds.TransformBounds(0.05, 1);


      // Requests the record pointer: a fixed address, one zero data byte, and a 7-byte answer
      // parsed below.
      Command cmd = createCmd((byte)BeltevoProtocolCmdCode.CMD_DFG, 
        Consts.ADDRESS_RECORD_POINTER, 
        new byte[] { 0x00 }, 7);

      if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;

      // precteni sctesne read recordPointeru Answer from device. 
      ushort aState;
      uint recPoint;
      ushort recPointPageId;
      ParseCmdReadRecordPointerResponse(((MultiloggerProtocolResponse)cmd.Response).PacketWithPN,
        out aState, out recPoint, out recPointPageId);

      uint readStartAddress = 0;

      // in normal cases start from the index 1. If backup of last 
      // record is available start from the beginning and overwrite 
      // first damaged page
      int cMaxPageCnt = (int)((recPoint / 4096) + 1);
      // cMaxPageCnt (set just above) only serves as the progress denominator: the pages up to and
      // including the pointer's page, so recPoint 10000 gives 2 + 1 = 3. With the backup bit set,
      // reading starts at the pointer's own page (10000 gives 8192) and progress expects all 1024
      // pages.
      if (AStateHelper.Multilogger.GetAStateBit(aState, AStateBitsMultiloggerEnum.BackupOfLastRecord))
      {
        readStartAddress = ((recPoint / 4096) * 4096);
        cMaxPageCnt = 1024;
      }

      int pageCount = 0;
      bool dataFlashBufEmpty = true;
      byte[] curPage;
      List<byte[]> recData = new List<byte[]>();
      List<byte[]> bestRecData = new List<byte[]>();
      // Because prevPageId starts at 0, a first valid page continues the run only if its id is 1.
      // Otherwise the else branch opens a new run with it.
      ushort prevPageId = 0;// ERROR = 65535
      // The loop keeps reading while pages extend the current run, and in any case reads at least
      // 5 pages.
      do
      {
        if (refreshSetupActKeeping())
        {
          return true;
        }
        if (ReadDataFlashPage(readStartAddress, out curPage,
          createCmd,
          waitUntilCmdDoneWithSetErrorToOperation, setOpToDone)) return true;
        // recPointPageId is reused as the id of the current page. An invalid page leaves it
        // unchanged, but the test below also requires a valid page.
        if (IsValidDataPage(curPage))
        {
          recPointPageId = GetPageId(curPage);
        }
        if (IsValidDataPage(curPage) && IsSuccesorPage(prevPageId, recPointPageId))
        {
          recData.Add(curPage);
          prevPageId = recPointPageId;
          dataFlashBufEmpty = false;
        }
        else
        {
          // A break closes the current run. A non-empty run replaces bestRecData, so the most
          // recently closed run is kept rather than the longest one.
          if (recData.Count > 0)
          {
            bestRecData = recData;
            recData = new List<byte[]>();
          }
          dataFlashBufEmpty = true;
          // A valid page that breaks the sequence opens the next run and becomes the new reference
          // id.
          if (IsValidDataPage(curPage))
          {
            recData.Add(curPage);
            prevPageId = recPointPageId;
          }
        }

        // Moves to the next 4096-byte page, wrapping from the last page back to address 0.
        IncToNextPageAddress(ref readStartAddress);
        ++pageCount;
        if (setOpProgressRatio(dataReadProgressBounds.TransformRatioToBounds((pageCount - 1)/((double)cMaxPageCnt))))
        {
          return true;
        }
      } while (!dataFlashBufEmpty ||
               pageCount < 5); // minimalni doba nacitani naraz jsou 2 sekundy, tohle je 10 sekund
      // With the backup bit set, any result shorter than 1023 pages is raised as an error.
      if (AStateHelper.Multilogger.GetAStateBit(aState, AStateBitsMultiloggerEnum.BackupOfLastRecord) &&
        (bestRecData.Count < 1023))
      {
        throw DevCommException.Create(String.Format("Count of read pages: ({0})",
          bestRecData.Count), DevCommErrorEnum.ImplementationError);
      }

      // Pages are joined in run order. Each page is exactly 4096 bytes, because IsValidDataPage
      // checked every page added to a run.
      byte[] readedData = new byte[bestRecData.Count * 4096];
      for (int i = 0; i < bestRecData.Count; i++)
      {
        Array.Copy(bestRecData[i], 0,
          readedData, i * 4096, 4096);
      }
      byte[] devInfo;
      // startPCRecTime ends up at devInfo offset 416.
      if (MultiloggerReadConfigurationOpThread.ReadDeviceInfo(startPCRecTime,
        waitUntilCmdDoneWithSetErrorToOperation, createCmdNoData, setOpToDone,
        out devInfo)) return true;
      readConfData.JoinDeviceInfoData(devInfo);
      readDataMemoryData = new MultiloggerReadDataMemoryResponseData(readedData, readConfData);
      return false;
    }

    /// <summary>
    /// Sends the address as a 4-byte big-endian sub-address, so 8192 becomes {00, 00, 20, 00}. The
    /// data byte is 0x10 and the expected answer is 64 * 64 = 4096 bytes. An address that is not a
    /// valid page address throws before anything is sent.
    /// </summary>
    private static bool ReadDataFlashPage(uint pageAddress, out byte[] pageData,
      CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
      WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
      bool setOpToDone)
    {
      if (!IsValidPageAddress(pageAddress))
      {
        throw new ArgumentException("ReadDataMemoryOpThread.GetNextPageAddress invalid argument pageAddress");
      }

      byte[] readCmdAddress = BitConverter.GetBytes(pageAddress);
      if (BitConverter.IsLittleEndian)
      {
        Array.Reverse(readCmdAddress);
      }
      Command cmd = createCmd((byte)BeltevoProtocolCmdCode.CMD_DFG, readCmdAddress,
        new byte[1] { 0x10 }, 64 * 64);
      MultiloggerProtocolResponse resp = (MultiloggerProtocolResponse)cmd.Response;
      if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
      {
        pageData = null;
        return true;
      }
      BeltevoProtocolWithPNPacket packet = ((MultiloggerProtocolResponse)cmd.Response).PacketWithPN;
      pageData = packet.Data;

      return false;
    }

    /// <summary>
    /// 4190208 is 1023 * 4096, the last page, after which the address wraps to 0. The pages
    /// therefore form a ring of 1024.
    /// </summary>
    private static void IncToNextPageAddress(ref uint pageAddress)
    {
      if (!IsValidPageAddress(pageAddress))
      {
        throw new ArgumentException("ReadDataMemoryOpThread.GetNextPageAddress invalid argument pageAddress");
      }
      if (pageAddress == 4190208) // pakcu se zacina opet od prvni
      {
        pageAddress = 0;
        return;
      }
      pageAddress += 4096; // jdu na dalsi stranku
    }

    private static bool IsValidPageAddress(uint pageAddress)
    {
      // A valid address is a multiple of 4096 no larger than 4190208, which gives 1024 addresses.
      if ((pageAddress % 4096) != 0 ||
        pageAddress > 4190208 )
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Throws on null or on any length other than 4096. Otherwise the page is valid when bytes 2–3
    /// match either the extended or the simple header mark.
    /// </summary>
    private static bool IsValidDataPage(byte[] pageData)
    {
      if (pageData == null)
      {
        throw new ArgumentNullException("ReadDataMemoryOpThread.IsValidDataPage: Parameter data must not be null.");
      }
      if (pageData.Length != 4096)
      {
        throw new ArgumentException(String.Format("ReadDataMemoryOpThread.IsValidDataPage: Invalid length" +
          " of parameter data. Data length is ({0}).", pageData.Length));
      }
      if (((pageData[2] == Consts.DATAFLASH_EXTENDED_HEADER_MARK[0]) && 
            (pageData[3] == Consts.DATAFLASH_EXTENDED_HEADER_MARK[1])) ||
          ((pageData[2] == Consts.DATAFLASH_SIMPLE_HEADER_MARK[0]) && 
            (pageData[3] == Consts.DATAFLASH_SIMPLE_HEADER_MARK[1])))
      {
        return true;
      }
      return false;
    }

    private static UInt16 GetPageId(byte[] pageData)
    {
      // The result is ignored, so this call only enforces the null and length checks. A page
      // without a header mark still yields an id.
      IsValidDataPage(pageData);
      
      // The id is bytes 0–1 with byte 0 as the low byte, so {0x05, 0x01} gives 0x0105 = 261.
      byte[] pageId = new byte[2];
      Array.Copy(pageData, 0, pageId, 0, 2);
      if (!BitConverter.IsLittleEndian)
      {
        Array.Reverse(pageId);
      }

      return BitConverter.ToUInt16(pageId, 0);
    }
          
    private static bool IsSuccesorPage(UInt16 thisPageId, UInt16 succesorPageId)
    {
      // 65535 is handled apart because UInt16 + 1 is computed as an int: 65535 + 1 = 65536, which
      // never equals a ushort, so the wrap to 0 is tested directly.
      if (thisPageId == 65535) // error value
      {
        return (succesorPageId == 0);
      }
      return ((((UInt16)thisPageId) + 1) == ((UInt16)succesorPageId));
    }

    /// <summary>
    /// Bytes 0–1 are the AState. Bytes 2–4 are a big-endian 24-bit pointer, so 01 20 00 gives
    /// 0x012000 = 73728 (page 18), and anything above 4194300 throws DataNotAvailable. Bytes 5–6
    /// are the big-endian page id.
    /// </summary>
    private static void ParseCmdReadRecordPointerResponse(BeltevoProtocolWithPNPacket packet,
      out ushort aState, out uint PointerAddress, out ushort PageId)
    {
      byte[] data = packet.Data;

      aState = AStateHelper.ByteArrayToAState(new byte[2] { data[0], data[1] }, 0);

      // record pointer address argument(u8 segmentNum; u16 ZRAnum)
      byte[] dataPtrAdd = new byte[4] { data[4], data[3], data[2], 0 };
      if (!BitConverter.IsLittleEndian)
      {
        Array.Reverse(dataPtrAdd);
      }
      PointerAddress = BitConverter.ToUInt32(dataPtrAdd, 0);
      if (PointerAddress > ((4 * 1024 * 1024) - 4))
      {
        throw DevCommException.Create("ParseCmdReadRecordPointerResponse failed: Record " +
          "pointer out of bounds", DevCommErrorEnum.DataNotAvailable);
      }

      // First valid page id  
      dataPtrAdd = new byte[2] { data[6], data[5] };
      if (!BitConverter.IsLittleEndian)
      {
        Array.Reverse(dataPtrAdd);
      }
      PageId = BitConverter.ToUInt16(dataPtrAdd, 0);
    }
  }
}
