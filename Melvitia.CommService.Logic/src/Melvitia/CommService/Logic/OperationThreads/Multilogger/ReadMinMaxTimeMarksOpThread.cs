/*
 * Reads one of two time-mark blocks from a multilogger with command code 33 and returns the parsed
 * MultiloggerReadMinMaxTimeMarksResponseData. The request's Behaviour selects the four-byte
 * sub-address and the expected reply data length. The reply must echo the command code and the
 * sub-address.
 */
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
  //====================================================================================
  // Class ReadMinMaxTimeMarksOpThread.
  //====================================================================================
  internal class ReadMinMaxTimeMarksOpThread : MultiloggerOpThread
  {
    //==================================================================================
    // Constructor ReadMinMaxTimeMarksOpThread.
    //==================================================================================
    public ReadMinMaxTimeMarksOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
      : base(operationId, cmdsTable, device)
    {
    }

    /// <summary>
    /// This is a direct cast, so request data of any other type throws InvalidCastException here.
    /// </summary>
    private MultiloggerReadMinMaxTimeMarksRequestData RequestData
    {
      get { return (MultiloggerReadMinMaxTimeMarksRequestData)requestData; }
    }

    protected override string GetThreadName()
    {
      return "ReadMinMaxTimeMarks";
    }

    //==================================================================================
    // Method Body.
    //==================================================================================
    protected override void Body()
    {
      byte[] subAddress = null;
      int numberOfFramesToRequest = 0;
      // GetReferenceTimestamp uses an all-zero sub-address and 192, while GetRTCCalibrationData
      // uses {0,0,0,1} and 320. Any other value throws before anything is sent.
      switch (RequestData.Behaviour)
      { 
        case ReadMinMaxTimeMarkBehaviourEnum.GetReferenceTimestamp:
        {
          subAddress = new byte[4];
          numberOfFramesToRequest = 192;
          break;
        }
        case ReadMinMaxTimeMarkBehaviourEnum.GetRTCCalibrationData:
        {
          subAddress = new byte[] { 0, 0, 0, 1 };
          numberOfFramesToRequest = 320;
          break;
        }
        default:
        {
          throw new InvalidOperationException("ReadMinMaxTimeMarksOpThread.Body: unexpected RequestData.Behaviour value");
        }
      }

      // numberOfFramesToRequest is passed as the expected reply data length, so the reply must
      // carry 192 or 320 data bytes.
      Command cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(33, subAddress, numberOfFramesToRequest);
      
      if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
        return;

      // The reply is parsed only after the wait reported success.
      MultiloggerReadMinMaxTimeMarksResponseData responseData = new MultiloggerReadMinMaxTimeMarksResponseData(
        ((MultiloggerProtocolResponse)cmd.Response).Packet.Data);

      SetOpSuccDone(responseData);
    }
  }
}
