/*
 * Reads the logger's real-time clock with one command and hands the raw packet data to
 * RSLoggerReadRTCResponseData. ReadRtc is static so that ReadConf can reuse it. It returns true,
 * leaving responseData null, when the wait reports termination or an error, and returns false once
 * the response is built.
 */
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
	internal class RSLoggerReadRTCOpThread : RSLoggerOpThread
	{
		public RSLoggerReadRTCOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
		{
		}

		protected override string GetThreadName()
		{
			return "RSLoggerReadRTC";
		}

		protected override bool CanOpRequestDataBeNull()
		{
			return true;
		}

		protected override void Body()
		{
			RSLoggerReadRTCResponseData responseData;

			// CreateCmd is bound here to the CreateCmdDefByteNDelegate type, the only command
			// factory ReadRtc takes.
			bool terminatedOrErr = ReadRtc(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, true, out responseData);
			if (terminatedOrErr)
				return;

			SetOpSuccDone(responseData);
		}

		public static bool ReadRtc(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, CreateCmdDefByteNDelegate createCmdDefByteN, bool setOpToDone, out RSLoggerReadRTCResponseData responseData)
		{
		    responseData = null;

            Command cmd = createCmdDefByteN(ProtocolCommands.CMD_REALTIME_CLOCK_READ);
            bool terminatedOrErr = waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone);
            if (terminatedOrErr)
                return true;

            responseData = new RSLoggerReadRTCResponseData((cmd.Response as RSLoggerProtocolResponse).Packet.Data);
		    
		    return false;
		}
	}
}
