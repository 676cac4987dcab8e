/*
 * Reads the device's real-time clock with a single 0x01 command and wraps the answer's packet data
 * in CommeterReadRTCResponseData. The static ReadRtc is shared with ReadConf. Body calls it with
 * setOpToDone true and reports the result on success.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Logic.OperationThreads.Commeter
{
    // RTC reading
    public class CommeterReadRTCOpThread : CommeterOpThread
    {
        public CommeterReadRTCOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "CommeterReadRTC";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {
            CommeterReadRTCResponseData resp;
            // Executed on request
            if (ReadRtc(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, true, out resp))
            {
                return;
            }

            SetOpSuccDone(resp);
        }

        // within Body method: read RTC
        public static bool ReadRtc(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdDelegate createCmd, bool setOpToDone, out CommeterReadRTCResponseData responseData)
        {
            // Stays null when the command fails.
            responseData = null;

            //read current RTC
            Command cmd = createCmd(0x01);

            // A true result from the wait returns true with no data; the caller decides whether
            // the operation is marked done.
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
            {
                return true;
            }

            // The whole packet data array is handed to the response type, which does the decoding.
            responseData = new CommeterReadRTCResponseData((cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data);

            return false;
        }
    }
}
