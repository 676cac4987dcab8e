/*
 * Base for Commeter operations. It supplies CreateCmd overloads that wrap a
 * CommeterProtocolRequest and a fresh CommeterProtocolResponse into a Command tagged with this
 * operation's id and device. It also declares delegate types that match those overloads, so the
 * static helpers of derived classes can build commands without an instance. StartComm runs the
 * ping sequence and keeps its result in LastStartCommResponseData for later Body methods. It then
 * checks the detected serial number against the expected device unless the request data asks to
 * skip that check.
 */
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.CommeterProtocol;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommService.Logic.OperationThreads.Commeter
{
	public abstract class CommeterOpThread: OpThreadBase
	{
		public CommeterOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
			: base(operationId, cmdsTable, device)
		{
		}

		/// <summary>
		/// The delegates match the overloads by parameters: one code byte; code plus address high
		/// and low; code, address and one data byte; code plus register.
		/// </summary>
		public delegate Command CreateCmdDelegate(byte commandCode);
		public delegate Command CreateCmdReadEEDelegate(byte commandCode, byte addrH, byte addrL);
		public delegate Command CreateCmdWriteEEDelegate(byte commandCode, byte addrH, byte addrL, byte data);
		public delegate Command CreateCmdSetRTCDelegate(byte commandCode, byte register);

		/// <summary>
		/// Null until StartComm has completed a ping; derived Body methods read it after StartComm
		/// has run.
		/// </summary>
		protected CommeterPingResponseData LastStartCommResponseData
		{
			get;
			private set;
		}

		protected override bool StartComm()
		{
			CommeterPingResponseData resp;
			// Executed on request
			if (CommeterPingOpThread.Ping(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, out resp))
			{
				return true;
			}

			// Stored before the serial-number check, so the ping data is kept even when the check
			// throws.
			LastStartCommResponseData = resp;

			bool startCommSNCheckSkipRequested = false;
			// Null request data is allowed for some operations; in that case the serial-number
			// check is not skipped.
			if (requestData != null)
			{
				startCommSNCheckSkipRequested = requestData.StartCommSNCheckSkipRequested;
			}

			if (startCommSNCheckSkipRequested == false)
			{
				// A mismatch throws DevCommException with SnMismatch instead of returning, so the
				// operation does not continue against the wrong device.
				if (LastStartCommResponseData.SerialNumber != DeviceIdent.SerialNumber)
				{
					throw DevCommException.Create(string.Format("Expected device SN: {0}, detected device SN: {1}",
						DeviceIdent.SerialNumber, LastStartCommResponseData.SerialNumber),
						DevCommErrorEnum.SnMismatch);
				}
			}


			// Returns the Terminated flag, so a termination during the ping is reported as true,
			// the same as a failed command.
			return Terminated;
		}

		/// <summary>
		/// Each call builds a new request/response pair, so a Command is never shared between two
		/// sends.
		/// </summary>
		protected Command CreateCmd(byte commandCode)
		{
			CommeterProtocolRequest request = new CommeterProtocolRequest(commandCode);
			CommeterProtocolResponse response = new CommeterProtocolResponse();

			return new Command(OperationId, DeviceIdent, request, response);
		}

		protected Command CreateCmd(byte commandCode, byte addrH, byte addrL)
		{
			CommeterProtocolRequest request = new CommeterProtocolRequest(commandCode, addrH, addrL);
			CommeterProtocolResponse response = new CommeterProtocolResponse();

			return new Command(OperationId, DeviceIdent, request, response);
		}

		protected Command CreateCmd(byte commandCode, byte addrH, byte addrL, byte data)
		{
			CommeterProtocolRequest request = new CommeterProtocolRequest(commandCode, addrH, addrL, data);
			CommeterProtocolResponse response = new CommeterProtocolResponse();

			return new Command(OperationId, DeviceIdent, request, response);
		}

		protected Command CreateCmd(byte commandCode, byte register)
		{
			CommeterProtocolRequest request = new CommeterProtocolRequest(commandCode, register);
			CommeterProtocolResponse response = new CommeterProtocolResponse();

			return new Command(OperationId, DeviceIdent, request, response);
		}
	}
}
