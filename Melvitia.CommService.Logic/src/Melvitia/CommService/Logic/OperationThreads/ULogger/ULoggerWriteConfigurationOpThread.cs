/*
 * Writes a configuration image to a ULogger device while a setup act is held, optionally reading
 * the measured data first and setting the real-time clock. Body checks the setup act reported by
 * the last handshake, then repeats the handshake and compares NConf with the ancestor edit-mode
 * response before writing. It writes info blocks B, D and C, then every 4096-byte block that holds
 * a selected page: each such block is read, patched with pages from ConfData, sent command 0x16
 * and rewritten page by page. The flags readDataMemorySucceeded and opDone decide in the finally
 * block whether setup act keeping is cancelled.
 */
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.Exceptions.DevComm;
using Melvitia.Utils.ConvertUtils;
using System;
using System.Collections;
using System.Threading;
using Consts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
  public class ULoggerWriteConfigurationOpThread : ULoggerSetupActKeeperOpThread
  {
    public ULoggerWriteConfigurationOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {}

    private ULoggerWriteConfRequestData RequestData { get { return (ULoggerWriteConfRequestData)requestData; } }


    protected override Type GetOpRequestDataType()
    {
      return typeof(ULoggerWriteConfRequestData);
    }

    /// <summary>
    /// Only SetupActOnReversedPhaseSequence or NoSetupAct from the handshake are accepted; any
    /// other state throws its mapped operation error before anything is written. Keeping is started
    /// when no act is on and refreshed when the reversed-phase act is already on.
    /// </summary>
    protected override void Body()
    {
      //  4.1. Go to programming mode
      if (LastStartCommResponseData.WhatSetupActSays != SetupActEnum.SetupActOnReversedPhaseSequence &&
          LastStartCommResponseData.WhatSetupActSays != SetupActEnum.NoSetupAct)
        throw DevCommException.Create(SetupActHelper.SetupActEnumToOperationErrorEnum(LastStartCommResponseData.WhatSetupActSays));
      if (LastStartCommResponseData.WhatSetupActSays != SetupActEnum.SetupActOnReversedPhaseSequence)
      {
        if (StartSetupActKeeping(SetupActEnum.SetupActOnReversedPhaseSequence))
          return;
      }
      else
      {
        if (RefreshSetupActKeeping())
          return;
      }

      // Stays null unless the measured data is read, and is passed as is into the response.
      ULoggerReadDataMemoryResponseData readDataMemoryResponseData = null;
      // True from the start of the measured-data read until keeping is restarted on the reversed
      // phase sequence. While it is true, the outer finally does not cancel keeping; the inner
      // finally around the read cancels it instead.
      bool readDataMemorySucceeded = false;
      bool opSucc = false;
      // opDone is set only after the final command succeeds. opSucc is filled by
      // SetOpToDoneIfOpInFailedState in the finally block.
      bool opDone = false;
      Command cmd;
      try
      {
        // Uses SetOpToDone false, like every wait inside this try block, so failures are handled
        // by the catch and finally below.
        if (StartComm(false))
          return;
        // The device's NConf must still equal the one from the edit-mode response the request
        // derives from. Otherwise the write stops with CriticalOtherConfigInProgress.
        if (LastStartCommResponseData.NConf != ((ULoggerKeepEditConfFromPcModeResponseData)RequestData.AncestorResponseData).NConf)
          throw DevCommException.Create(DevCommErrorEnum.CriticalOtherConfigInProgress);

        // The read needs a different setup act. Keeping is cancelled, the handshake and NConf
        // check are repeated, and keeping restarts on the normal phase sequence with enable. After
        // the read it returns to the reversed sequence.
        if (RequestData.ReadMeasuredDataRequested)
        {
          readDataMemorySucceeded = true;
          CancelSetupActKeeping();
          if (StartComm()) return;
          if (LastStartCommResponseData.NConf != ((ULoggerKeepEditConfFromPcModeResponseData)RequestData.AncestorResponseData).NConf)
            throw DevCommException.Create(DevCommErrorEnum.CriticalOtherConfigInProgress);
          if (StartSetupActKeeping(SetupActEnum.SetupActOnNormalPhaseSequenceWithEnable)) return;
          //	4.2. downloading the measured data from device memory
          try
          {
            // The read reports its progress within 0.0 to 0.5; the page writes below then use 0.5
            // to 1.0.
            if (ULoggerReadDataMemoryOpThread.ReadDataMemory(
              (OpRequestDataWithSecureCommCredentials)requestData,
              GetLastStartCommResponseData,
              GetTerminated,
              WaitUntilCmdDoneWithSetErrorToOperation,
              CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
              CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
              CreateStartCommCmd,
              CreateTightlyCoupledHandlerOnlyCmd,
              RefreshSetupActKeeping,
              SetOpProgressRatio,
              new ProgressBounds(0.0, 0.5),
              false,
              out readDataMemoryResponseData)) return;
          }
          finally
          {
            CancelSetupActKeeping();
          }
          if (StartComm()) return;
          if (StartSetupActKeeping(SetupActEnum.SetupActOnReversedPhaseSequence)) return;

          readDataMemorySucceeded = false;

          // After the act change, the handshake and NConf check run again so the writes start from
          // a fresh response.
          if (StartComm(false))
            return;
          if (LastStartCommResponseData.NConf != ((ULoggerKeepEditConfFromPcModeResponseData)RequestData.AncestorResponseData).NConf)
            throw DevCommException.Create(DevCommErrorEnum.CriticalOtherConfigInProgress);
        }

        //  4.3. (Optionally) updating the internal clock by the actual time

        if (RequestData.WriteToRTCRequested)
        {
          // Passes false so that a failing RTC write leaves the operation to the catch and finally
          // blocks here.
          if (ULoggerWriteToRtcOpThd.WriteToRtc(
            RequestData.WriteToRtcData,
            WaitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
            CreateCmdForOkResponse,
            false)) return;
        }

        //Writing a part of configuration data to the device memory

        // =========================================================

        //  Funkce pro zapis obsahu stranky v danem Sw adresovacim prostoru za predpokladu, ze tato strana je cela jedna ze stran zaltolenych a cela je naplnena hodnotami 0xFF.
        Func<byte[] /*iPageBuf*/, uint /*iPageBufOffset*/, uint /*iPageCommAddr*/, byte /*iCmdCode*/, bool /*terminated*/> WritePageBuf1FF = ((iPageBuf, iPageBufOffset, iPageCommAddr, iCmdCode) =>
        {
          // Writes 256 bytes from iPageBuf at iPageBufOffset to device address iPageCommAddr: five
          // 48-byte chunks at offsets 0 to 192, then 16 bytes at 240. Each chunk is sent with the
          // page address plus its offset, big-endian, as the sub-address. The method returns true
          // as soon as one wait asks to stop.
          Command iCmd = null;
          const int SUBBLOCK_LENGTH1 = 48;
          byte[] subBlock1 = new byte[SUBBLOCK_LENGTH1];

          for (int i = 0; i < 5; i++)
          {
            Array.Copy(iPageBuf, iPageBufOffset + i * SUBBLOCK_LENGTH1, subBlock1, 0, SUBBLOCK_LENGTH1);
            iCmd = CreateCmdForOkResponse(iCmdCode, ((uint)(iPageCommAddr + i * SUBBLOCK_LENGTH1)).GetBytesBigEndian(), subBlock1);
            if (WaitUntilCmdDoneWithSetErrorToOperation(iCmd, false)) return true;
          }

          const int SUBBLOCK_LENGTH = 16;

          byte[] subBlock = new byte[SUBBLOCK_LENGTH];
          Array.Copy(iPageBuf, iPageBufOffset + 5 * SUBBLOCK_LENGTH1, subBlock, 0, SUBBLOCK_LENGTH);

          iCmd = CreateCmdForOkResponse(iCmdCode, ((uint)(iPageCommAddr + 5 * SUBBLOCK_LENGTH1)).GetBytesBigEndian(), subBlock);
          if (WaitUntilCmdDoneWithSetErrorToOperation(iCmd, false)) return true;
          return false;
        });
        //  Funkce pro zapis obsahu strany v danem Sw adresovacim prostoru za predpokladu, ze tato strana je prazdna (je naplnena hodnotami 0x00).
        Func<byte[] /*iPageBuf*/, uint /*iPageBufOffset*/, uint /*iPageCommAddr*/, byte /*iCmdCode*/, bool /*terminated*/>
            WritePageBuf00 = ((iPageBuf, iPageBufOffset, iPageCommAddr, iCmdCode) =>
        {
          // Uses the same scheme for a 128-byte page: two 48-byte chunks at 0 and 48, then 32
          // bytes at 96.
          Command iCmd = null;
          const int SUBBLOCK_LENGTH1 = 48;
          const int SUBBLOCK_COUNT1 = 2;
          byte[] subBlock1 = new byte[48];

          for (int i = 0; i < SUBBLOCK_COUNT1; i++)
          {
            Array.Copy(iPageBuf, iPageBufOffset + i * SUBBLOCK_LENGTH1, subBlock1, 0, SUBBLOCK_LENGTH1);
            iCmd = CreateCmdForOkResponse(iCmdCode, ((uint)(iPageCommAddr + i * SUBBLOCK_LENGTH1)).GetBytesBigEndian(), subBlock1);
            if (WaitUntilCmdDoneWithSetErrorToOperation(iCmd, false)) return true;
          }

          const int SUBBLOCK_LENGTH = 32;
          byte[] subBlock = new byte[SUBBLOCK_LENGTH];
          Array.Copy(iPageBuf, iPageBufOffset + SUBBLOCK_COUNT1 * SUBBLOCK_LENGTH1, subBlock, 0, SUBBLOCK_LENGTH);
          iCmd = CreateCmdForOkResponse(iCmdCode, ((uint)(iPageCommAddr + SUBBLOCK_COUNT1 * SUBBLOCK_LENGTH1)).GetBytesBigEndian(), subBlock);
          if (WaitUntilCmdDoneWithSetErrorToOperation(iCmd, false)) return true;
          return false;
        });

        if (RefreshSetupActKeeping()) return;

        //    Zapis Info bloku B (a implicitne i informaci o jeho AD prevodniku)

        if (RequestData.SectionsMask.HasFlag(MemSectionsEnum.InfoB) ||
          RequestData.SectionsMask.HasFlag(MemSectionsEnum.All))
        {
          // Sends command 0x15 to ADDRESS_DEL_INFO_B and pauses 200 ms. The 128 bytes of info
          // block B are then taken from ConfData at its SwAddr and written with command 0x14 to
          // its CommAddr.
          cmd = CreateCmdForOkResponse(0x15, Consts.ADDRESS_DEL_INFO_B);
          if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false)) return;
          Thread.Sleep(200);
          if (WritePageBuf00(
            RequestData.ConfData,
            ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.InfoB].SwAddr,
            ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.InfoB].CommAddr,
            0x14
            )) return;
        }
        if (RefreshSetupActKeeping()) return;

        //    Zapis Info bloku D a C

        if (RequestData.SectionsMask.HasFlag(MemSectionsEnum.InfoD) ||
          RequestData.SectionsMask.HasFlag(MemSectionsEnum.All))
        {
          cmd = CreateCmdForOkResponse(0x15, Consts.ADDRESS_DEL_INFO_D);
          if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false)) return;
          Thread.Sleep(200);
          if (WritePageBuf00(
            RequestData.ConfData,
            ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.InfoD].SwAddr,
            ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.InfoD].CommAddr,
            0x14
            )) return;
          // Info block C uses the InfoD table entry shifted by 128 in both the ConfData offset and
          // the device address, so selecting InfoD also writes the next 128 bytes.
          cmd = CreateCmdForOkResponse(0x15, Consts.ADDRESS_DEL_INFO_C);
          if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false)) return;
          Thread.Sleep(200);
          if (WritePageBuf00(
            RequestData.ConfData,
            ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.InfoD].SwAddr + 128,
            ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.InfoD].CommAddr + 128,
            0x14
            )) return;
        }

        //    Zapis Nar, Hist, Udal

        BitArray sectionsPagesMask = ULoggerConfMemSectionPagesHelper.GetPageFlags(RequestData.SectionsMask);
        // Pages are flagged in a 256-bit mask: 16 blocks of 16 pages, with page p of block b at
        // bit b*16+p. Any block with at least one flagged page gets all 16 bits set here, because
        // the block is rewritten whole. For example, a single flagged bit 35 marks bits 32 to 47.
        BitArray sectionsBlocksMask = new BitArray(256);
        {
          int sectioni = 0;
          int blocki = 0;

          for (blocki = 0; blocki < 16; blocki++)
          {
            bool blockContainsPage = false;
            for (sectioni = 0; sectioni < 16 && !blockContainsPage; sectioni++)
            {
              if (sectionsPagesMask[blocki * 16 + sectioni])
                blockContainsPage = true;
            }
            if (blockContainsPage)
            {
              for (sectioni = 0; sectioni < 16; sectioni++)
                sectionsBlocksMask[blocki * 16 + sectioni] = true;
            }
          }
        }

        {
          ProgressBounds readMeasuredDataProgressBounds = new ProgressBounds();
          if (RequestData.ReadMeasuredDataRequested)
            readMeasuredDataProgressBounds = new ProgressBounds(0.5, 1.0);


          // Counts every set bit of sectionsBlocksMask, which is 16 per block to write. This
          // matches the number of pages written below, so the ratio reaches 1 after the last page.
          int inSectionPagesToWriteCount = 0;
          foreach (bool bt in sectionsBlocksMask)
          {
            if (bt)
              inSectionPagesToWriteCount++;
          }

          int inSectionPagesWritten = 0;

          // Holds one block of 16 pages of 256 bytes, with page i at offset i*256.
          byte[] block = new byte[4096];

          int blocki = 0;
          for (blocki = 0; blocki < 16; blocki++)
          {
            // Testing the first bit of a block is enough, since block bits are set all or none.
            if (sectionsBlocksMask[blocki * 16])
            {
              //                        Nacteni aktualniho obsahu bloku
              int sectori = 0;
              do
              {
                if(GetTerminated())
                  return;
                byte sectorsToShiftCount = 0;
                // The empty loop yields 16 - sectori, capped at 16. With sectori starting at 0
                // this is 16, so one command 19 reads all 4096 bytes and the do loop runs once.
                for (; (sectori + sectorsToShiftCount) < 16 &&
                  sectorsToShiftCount < 16; sectorsToShiftCount++) ;


                if (RefreshSetupActKeeping())
                  return;
                // Reads from address 0x81000000 + blocki*4096 + sectori*256, with the page count
                // as its single data byte. The answer must echo the code and address and carry
                // count*256 bytes. For block 2 the address is 0x81002000.
                cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(19, ((uint)(0x81000000 + blocki * 4096 + sectori * 256)).GetBytesBigEndian(), new byte[] { sectorsToShiftCount }, sectorsToShiftCount * 256
                  );
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false)) return;
                BeltevoProtocolResponse response = (BeltevoProtocolResponse)(ULoggerProtocolResponse)cmd.Response;
                Array.Copy(response.Packet.Data, 0, block, sectori * 256, sectorsToShiftCount * 256);

                sectori += sectorsToShiftCount;
              } while (sectori < 16);
              //                        Aktualizace jiz nactenych sektoru
              for (sectori = 0; sectori < 16; sectori++)
              {
                // Only flagged pages are replaced, and unflagged pages keep what the device
                // returned. ConfData holds block data from offset 512, so block 2, page 3 comes
                // from 512 + 8192 + 768 = 9472.
                if (sectionsPagesMask[blocki * 16 + sectori])
                  Array.Copy(RequestData.ConfData, 512 + blocki * 4096 + sectori * 256, block, sectori * 256, 256);
              }
              {
                if (RefreshSetupActKeeping()) return;

                // Command 0x16 at the block base address is sent after the read and before any
                // page write. All 16 pages are then written again, changed or not.
                cmd = CreateCmdForOkResponse(0x16, ((uint)(0x81000000 + blocki * 4096)).GetBytesBigEndian());
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false)) return;
              }
              //                        Zápis aktualizovaneho obsahu bloku
              for (sectori = 0; sectori < 16; sectori++)
              {
                if (RefreshSetupActKeeping()) return;
                if (WritePageBuf1FF(block, (uint)(sectori * 0x100), (uint)(0x81000000 + blocki * 4096 + sectori * 256), 0x14)) return;
                inSectionPagesWritten++;
                // The ratio is the pages written over the pages to write; for example, 8 of 32
                // pages gives 0.25 before it is mapped into the bounds.
                if (SetOpProgressRatio(readMeasuredDataProgressBounds.TransformRatioToBounds(((double)inSectionPagesWritten) / inSectionPagesToWriteCount))) return;
              }
            }
          }
        }
        // After all writes, the closing command depends on DeleteMeasuredDataRequested: 0x1A when
        // it is set, 0x06 otherwise.
        if (SetSetupAct(2, false)) return;

        if (RequestData.DeleteMeasuredDataRequested)
          cmd = CreateCmdForOkResponse(0x1A);
        else
          cmd = CreateCmdForOkResponse(0x06);
        if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false))
          return;

        // Reached only when every step in the try block succeeded. It also keeps the finally block
        // from cancelling keeping.
        opDone = true;
      }
      catch (Exception ex)
      {
        // Exceptions, including the DevCommException throws above, are recorded with SetOpFailed
        // instead of leaving Body.
        SetOpFailed(ex, false);
      }
      finally
      {
        try
        {
          // Keeping is cancelled on failed or early exits unless readDataMemorySucceeded is true.
          // A failing cancel is recorded as well.
          if (!(readDataMemorySucceeded || opDone))
            CancelSetupActKeeping();
        }
        catch (Exception ex)
        {
          SetOpFailed(ex, false);
        }
        finally
        {
          // Runs even when the cancel throws.
          SetOpToDoneIfOpInFailedState(out opSucc);
        }
      }
      // Early returns inside the try block leave after the finally and never reach this check.
      if (opSucc || Terminated)
        return;


      // Carries the measured data read earlier, or null when no read was requested.
      ULoggerWriteConfResponseData responseData = new ULoggerWriteConfResponseData(readDataMemoryResponseData);

      SetOpSuccDone(responseData);
    }


    protected override string GetThreadName()
    {
      return "WriteConfiguration";
    }
  }
}
