/*
 * Pings a ULogger and can also log in to it. Ping sends the start-comm command and, when its
 * response data is 56 bytes long, sends one more 0x13 command whose fourth response byte is passed
 * with the data to ULoggerPingResponseData. PingWithLogin runs the same steps plus the login
 * inside a single tightly coupled command, through PingWithLoginInternal, and hands the results
 * out through captured locals. Ping and PingWithLogin return true when the caller must stop.
 * PingWithLoginInternal returns true on success and false with an exception set.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using System;
using System.Text;
using System.Security.Cryptography;


namespace Melvitia.CommService.Logic.OperationThreads.ULogger {
	public class ULoggerPingOpThread : ULoggerOpThread {
		public ULoggerPingOpThread(uint operationId, CmdsTable cmdsTable,
			DeviceIdent device) : base(operationId, cmdsTable, device) {
		}

		protected override bool CanOpRequestDataBeNull() => true;

		protected override bool IsAutoStartCommNeeded() => false;

		protected override void Body() {
			if (Ping(
				CreateStartCommCmd,
				CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
				WaitUntilCmdDoneWithSetErrorToOperation,
				out ULoggerPingResponseData pingResponseData,
				true))
				return;

			SetOpSuccDone(pingResponseData);
		}

		/// <summary>
		/// setOpToDone is passed to each wait. A failed serial number check throws rather than
		/// returning true.
		/// </summary>
		public static bool Ping(
			CreateStartCommCmdDelegate createStartCommCmd,
			CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
			WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
			out ULoggerPingResponseData responseData, bool setOpToDone,
			bool serialNumberEqualityCheckRequested = false, int serialNumberForEqualityCheck = 0
			) {
			responseData = null;

			var cmd = createStartCommCmd();
			if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
				return true;

			// The casts assume the start-comm response is a ULogger protocol response carrying a
			// Beltevo packet.
			var resDt = ((BeltevoProtocolResponse)((ULoggerProtocolResponse)cmd.Response)).Packet.Data;

			byte sn3B = 0x00;

			// if it's compact data with serial number
			if (resDt.Length == 56) {
				cmd = createCmd(
					0x13,
					new byte[] { 0x82, 0x00, 0x80, 0x00 },
					new byte[] { 1 },
					256
				);
				if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
					return true;

				sn3B = ((BeltevoProtocolResponse)((ULoggerProtocolResponse)cmd.Response)).Packet.Data[3];
			}

			responseData = new ULoggerPingResponseData(resDt, sn3B);

			// With the check requested, an expected SN of 1234 and a detected SN of 1235 throw an
			// invalid-device error.
			if (serialNumberEqualityCheckRequested && responseData.SerialNumber != serialNumberForEqualityCheck) {
				throw DevCommException.Create(string.Format(@"Expected device SN: {0}, detected device SN: {1}",
					serialNumberForEqualityCheck, responseData.SerialNumber), DevCommErrorEnum.ULogger_invalid_device_PN);
			}

			return false;
		}

		public static bool PingWithLogin(
			OpRequestDataWithSecureCommCredentials reqDt,
			CreateStartCommCmdDelegate createStartCommCmd,
			CreateTightlyCoupledHandlerOnlyCmdDelegate createTightlyCoupledHandlerOnlyCmd,
			CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
			WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
			bool setOpToDone,
			out ULoggerPingResponseData respDt, out byte logUser,
			bool serialNumberEqualityCheckRequested = false, int serialNumberForEqualityCheck = 0
			) {
			// 0xff is the result when no user byte is obtained, such as when the device does not
			// request secure communication.
			logUser = 0xff;
			respDt = null;

			ULoggerPingResponseData tmpPingResponseData = null;
			byte? tmpLoggedInUser = null;
			var cmd = createTightlyCoupledHandlerOnlyCmd();
			// The handler runs when the command executes and drives every protocol step through
			// iGeneralCommand. A false result from the internal routine puts its exception on the
			// command, which makes the command fail.
			cmd.TightlyCoupledHandler = delegate (Command iCmd, Command.GeneralCommandDelegate iGeneralCommand) {
				if (!PingWithLoginInternal(
					reqDt,
					iGeneralCommand,
					createStartCommCmd,
					createCmd,
					out tmpPingResponseData, out tmpLoggedInUser, out Exception commException)) {
					iCmd.SetError(commException);
				}
			};

			if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
				return true;

			// A command that the wait did not flag but that did not succeed either still returns
			// true, so callers stop.
			if (cmd.SuccDone) {
				respDt = tmpPingResponseData;
				logUser = tmpLoggedInUser ?? 0xff;
				if (serialNumberEqualityCheckRequested && respDt.SerialNumber != serialNumberForEqualityCheck)
					throw DevCommException.Create(string.Format(@"Expected device SN: {0}, detected device SN: {1}", serialNumberForEqualityCheck, respDt.SerialNumber), DevCommErrorEnum.ULogger_invalid_device_PN);
				return false;
			}

			return true;
		}

		public static bool PingWithLoginInternal(
			OpRequestDataWithSecureCommCredentials requestData,
			Command.GeneralCommandDelegate generalCommand,
			CreateStartCommCmdDelegate createStartCommCmd,
			CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
			out ULoggerPingResponseData pingResponseData,
			out byte? loggedInUser,
			out Exception commException) {
			pingResponseData = null;
			loggedInUser = null;
			commException = null;

			// Exceptions from a step are stored on that step's command, so each step is judged
			// only by its SuccDone.
			Action<Command> execCmdAction = delegate (Command iCmd) {
				try {
					generalCommand(iCmd.DeviceIdent, iCmd.Request, iCmd.Response);
				}
				catch (Exception e) {
					iCmd.SetError(e);
				}
			};

			var cmd = createStartCommCmd();
			execCmdAction(cmd);
			if (!cmd.SuccDone) {
				commException = cmd.CommException;
				return false;
			}

			var resDt = ((BeltevoProtocolResponse)((ULoggerProtocolResponse)cmd.Response)).Packet.Data;

			byte sn3B = 0x00;

			// if it's compact data with serial number
			if (resDt.Length == 56) {
				cmd = createCmd(
					0x13,
					new byte[] { 0x82, 0x00, 0x80, 0x00 },
					new byte[] { 1 },
					256
				);
				execCmdAction(cmd);
				if (!cmd.SuccDone) {
					commException = cmd.CommException;
					return false;
				}

				sn3B = ((BeltevoProtocolResponse)((ULoggerProtocolResponse)cmd.Response)).Packet.Data[3];
			}

			pingResponseData = new ULoggerPingResponseData(resDt, sn3B);

			// Without a secure communication request the ping alone counts as success, and
			// loggedInUser stays null.
			if (!pingResponseData.SecureCommRequested)
				return true;

			if (requestData == null || requestData.SecureCommCredentials == null) {
				commException = DevCommException.Create(
					DevCommErrorEnum.ULogger_secure_comm_requested_but_no_credentials_provided);
				return false;
			}

			var secComCr = requestData.SecureCommCredentials;

			// The 24-byte login payload holds the username in bytes 0 to 15, cut at 16 bytes and
			// zero-padded, and the 8-byte key in bytes 16 to 23.
			var usernameBytes = System.Text.Encoding.Default.GetBytes(secComCr.Username ?? "");

			var setupActRequestData = new byte[24];
			Array.Copy(usernameBytes, 0, setupActRequestData, 0,
				usernameBytes.Length > 16 ? 16 : usernameBytes.Length);

			var nb1 = pingResponseData.NB;

			byte[] pwdSha1Hashed;
			// A plain password is SHA-1 hashed here. Otherwise the stored hash is copied, or the
			// SHA-1 of an empty string is used when the stored hash is missing or shorter than 8
			// bytes. Only the first 8 hash bytes enter the key.
			if (secComCr.PasswordType == SecureCommCredentials.PasswordTypeEnum.Plain) {
				pwdSha1Hashed = new SHA1CryptoServiceProvider().ComputeHash(System.Text.Encoding.Default.GetBytes(secComCr.Password ?? ""));
			} else {
				if (secComCr.Sha1Pass == null || (secComCr.Sha1Pass != null && secComCr.Sha1Pass.Length < 8)) {
					pwdSha1Hashed = new SHA1CryptoServiceProvider().ComputeHash(System.Text.Encoding.Default.GetBytes(""));
				} else {
					pwdSha1Hashed = new byte[secComCr.Sha1Pass.Length];
					secComCr.Sha1Pass.CopyTo(pwdSha1Hashed, 0);
				}
			}

			// Each key byte i is the sum, modulo 256, of the eight values hash[j] XOR b. b starts
			// as NB[i] and rotates left one bit after each step, so 0x81 becomes 0x03 and 0x40
			// becomes 0x80. NB must hold at least 8 bytes.
			var result = new byte[8];
			for (var i = 0; i < 8; i++) {
				result[i] = 0;
				byte b = nb1[i];
				for (var j = 0; j < 8; j++) {
					result[i] = (byte)(result[i] + (pwdSha1Hashed[j] ^ b));
					if ((b & 128) != 0) {
						b = (byte)((b << 1) | 1);
					} else {
						b = (byte)((b << 1) & 254);
					}
				}
			}
			Array.Copy(result, 0, setupActRequestData, 16, 8);

			cmd = createCmd(0x02, new byte[] { 0x00, 0x00, 0x00, 0x00 }, setupActRequestData, 1);
			execCmdAction(cmd);
			if (!cmd.SuccDone) {
				var re = (BeltevoProtocolWithPNResponse)cmd.Response;
				// Device error 188 on the login command becomes the invalid username or password
				// error; any other failure keeps the command's own exception.
				if (re.IsError && re.Error == 188
				) {
					commException = DevCommException.Create(
						DevCommErrorEnum.ULogger_invalid_username_or_password__when_secure_comm_requested
						);
				} else {
					commException = cmd.CommException;
				}
				return false;
			}

			// The first data byte of the login response is the logged-in user.
			loggedInUser = ((BeltevoProtocolResponse)((ULoggerProtocolResponse)cmd.Response)).Packet.Data[0];
			return true;
		}

		protected override string GetThreadName() => "ULoggerPing";
	}
}
