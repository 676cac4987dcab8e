/*
 * Writes configuration pages into a multilogger while keeping the device in the setup act used for
 * editing the configuration from a PC. It first checks the setup act reported by the last
 * start-communication reply, then starts or refreshes keeping and confirms that NConf still
 * matches the value from the ancestor operation. If requested, it drops keeping, switches to the
 * read-data setup act, reads measured data for the first half of progress, and switches back. It
 * can then write the RTC, send each masked page as 64-byte chunks with command 20, set setup act
 * 2, and finish with command 26 or 6. Exceptions in that sequence are handed to SetOpFailed
 * instead of propagating, and any data read out becomes part of the result.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.Exceptions.DevComm;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  //====================================================================================
  // Class MultiloggerWriteConfigurationOpThread.
  //====================================================================================
  public class MultiloggerWriteConfigurationOpThread : MultiloggerSetupActKeeperOpThread
  {
    //==================================================================================
    // Constructor MultiloggerWriteConfigurationOpThread.
    //==================================================================================
    public MultiloggerWriteConfigurationOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    private MultiloggerWriteConfRequestData RequestData
    {
      get { return (MultiloggerWriteConfRequestData)requestData; }
    }
    
    protected override Type GetOpRequestDataType()
    {
      return typeof(MultiloggerWriteConfRequestData);
    }

    //==================================================================================
    // Method Body.
    //==================================================================================
    protected override void Body()
    {
      // Any setup act other than Undefined or the PC-edit state cannot be used here, so it is
      // converted to an operation error and thrown before keeping starts.
      if (LastStartCommResponseData.WhatSetupActSays != SetupActEnum.Undefined && 
          LastStartCommResponseData.WhatSetupActSays != SetupActEnum.StopKeepingAndPrepareForPcEditConfFromPcBs14K12)
      {
        
        throw DevCommException.Create(SetupActHelper.SetupActEnumToOperationErrorEnum(LastStartCommResponseData.WhatSetupActSays));
      }

      // From Undefined, keeping is started in the PC-edit state; if the device is already in that
      // state, keeping is only refreshed.
      if (LastStartCommResponseData.WhatSetupActSays != SetupActEnum.StopKeepingAndPrepareForPcEditConfFromPcBs14K12)
      {
        if (StartSetupActKeeping(SetupActEnum.StopKeepingAndPrepareForPcEditConfFromPcBs14K12))
          return;
      }
      else
      {
        if (RefreshSetupActKeeping())
          return;
      }

      
      // The finally block below calls CancelSetupActKeeping only when both flags are false.
      // cancelSetupActKeepingNeeded is true while the read phase has dropped the outer keeping,
      // and writingOpThreadSucceeded is true after the final command. Early returns inside this
      // try still pass through both finally blocks.
      MultiloggerReadDataMemoryResponseData rdmResponseData = null;
      bool cancelSetupActKeepingNeeded = false;
      bool writingOpThreadSucceeded = false;
      bool opFailedState = false;
      try
      {
        // A fresh start-communication exchange makes LastStartCommResponseData hold the device's
        // current NConf for the check below.
        if (StartComm(false))
          return;

        // A mismatch throws ConfigurationNumberIsNotExpected, which the catch records. The cast
        // requires AncestorResponseData to be a MultiloggerKeepEditConfFromPcModeResponseData.
        if (LastStartCommResponseData.NConf != ((MultiloggerKeepEditConfFromPcModeResponseData)RequestData.AncestorResponseData).NConf)
          throw DevCommException.Create(DevCommErrorEnum.ConfigurationNumberIsNotExpected);

        // *** conditional return the data which are in the device and were not read by DV ***
        if (RequestData.ReadMeasuredDataRequested)
        {
          // The flag is set before cancelling, so that a failure in the read phase does not
          // trigger a second cancel in the outer finally.
          cancelSetupActKeepingNeeded = true;
          CancelSetupActKeeping();

          if (StartComm())
            return;

          if (LastStartCommResponseData.NConf != ((MultiloggerKeepEditConfFromPcModeResponseData)RequestData.AncestorResponseData).NConf)
            throw DevCommException.Create(DevCommErrorEnum.ConfigurationNumberIsNotExpected);

          if (StartSetupActKeeping(SetupActEnum.ReadDataFromExternalMemoryBs14K7)) return;
          
          try
          {
            // Data memory is read into rdmResponseData with progress mapped to 0 to 0.5. The false
            // argument keeps a failure from setting the operation done here. The inner finally
            // cancels the read-data keeping whether the read succeeds, fails or throws.
            if (MultiloggerReadDataMemoryOpThread.ReadDataMemory(
                GetLastStartCommResponseData, GetTerminated, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, RefreshSetupActKeeping, SetOpProgressRatio, 
                new ProgressBounds(0, 0.5), false, out rdmResponseData))
              return;
          }
          finally
          {
            CancelSetupActKeeping();
          }

          // Re-enters the PC-edit state by running start-communication, starting keeping, clearing
          // the flag and then starting communication again so the NConf check can be repeated.
          if (StartComm())
            return;

          if (StartSetupActKeeping(SetupActEnum.StopKeepingAndPrepareForPcEditConfFromPcBs14K12)) return;

          cancelSetupActKeepingNeeded = false;
          if (StartComm(false))
            return;

          if (LastStartCommResponseData.NConf != ((MultiloggerKeepEditConfFromPcModeResponseData)RequestData.AncestorResponseData).NConf)
            throw DevCommException.Create(DevCommErrorEnum.ConfigurationNumberIsNotExpected);
        }

        // *** conditional write the data of RTC ***
        if (RequestData.WriteToRTCRequested &&
          MultiloggerWriteToRtcOpThd.WriteToRtc(RequestData.WriteToRtcData, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateCmdForOkResponse, false))
        {
          // WriteToRtc returning true means its failure is already recorded on the operation.
          return;
        }

        // *** write conf data ***
        ProgressBounds writeConfBounds = new ProgressBounds();
        // When data was read first, page writing reports its progress in the second half, from 0.5
        // to 1.
        if (RequestData.ReadMeasuredDataRequested)
          writeConfBounds = new ProgressBounds(0.5, 1);

        // The number of masked pages is the denominator of the progress ratio.
        int pagesToWrite = 0;
        foreach (bool pageMaskItem in RequestData.PagesMask) if (pageMaskItem) pagesToWrite++;

        int pagesSent = 0;
        int page = 0;
        Command cmd;
        // Pages 0 to 255 are visited, so PagesMask needs at least 256 entries. ConfData must reach
        // page*256+256 for every masked page that is sent. Page 0 is never sent, even when its
        // mask entry is set.
        do
        {
          // Keeping is refreshed once per page, including pages that are skipped.
          if (RefreshSetupActKeeping())
            return;

          byte[] chunk = new byte[64];

          if (RequestData.PagesMask[page] && page != 0)
          {
            for (int offset = 0; offset < 256; offset += 64)
            {
              // For example, page 3 with offset 128 copies ConfData[896..959] and sends it with
              // sub-address {0x81, 0, 3, 128}.
              Array.Copy(RequestData.ConfData, page * 256 + offset, chunk, 0, 64);
              cmd = CreateCmdForOkResponse(
                  20,
                  new byte[] { 0x81, 0x00, (byte)page, (byte)offset },
                  chunk);

              if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false))
                return;
            }
            pagesSent++;
          }

          // *** send info about progress of writting ***
          page++;
          // Progress is reported after every page, and SetOpProgressRatio returning true ends the
          // method.
          if (SetOpProgressRatio(writeConfBounds.TransformRatioToBounds((double)pagesSent / pagesToWrite)))
            return;

        } while (page < 256);

        if (SetSetupAct(2, false))
          return;
        
        // Command 26 is sent when measured data should be deleted; otherwise command 6, the same
        // code ResetOpThread sends.
        if (RequestData.DeleteMeasuredDataRequested)
        {
          cmd = CreateCmdForOkResponse(26);
        }
        else
        {
          cmd = CreateCmdForOkResponse(6);
        }

        if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false))
          return;

        writingOpThreadSucceeded = true;
      }
      catch (Exception e)
      {
        // The exception is recorded on the operation and not rethrown, so the finally blocks below
        // decide how the operation ends.
        SetOpFailed(e, false);
      }
      finally
      {
        try
        {
          if (!(cancelSetupActKeepingNeeded || writingOpThreadSucceeded))
          {
            CancelSetupActKeeping();
          }
        }
        catch (Exception e)
        {
          SetOpFailed(e, false);
        }
        finally
        {
          // This runs whatever happened above and reports through opFailedState whether the
          // operation ended in the failed state.
          SetOpToDoneIfOpInFailedState(out opFailedState);
        }
      }

      if (opFailedState || Terminated)
        return;

      // rdmResponseData is null here when no read of measured data was requested.
      MultiloggerWriteConfResponseData responseData = new MultiloggerWriteConfResponseData(rdmResponseData);

      SetOpSuccDone(responseData);
    }

    //==================================================================================
    // Method GetThreadName.
    //==================================================================================
    protected override string GetThreadName()
    {
      return "WriteConfiguration";
    }
  }
}
