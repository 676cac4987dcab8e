/*
 * Runs the WebSensor2 ping exchange, and a variant that follows the ping with a
 * secure-communication login. Body sends only the start-communication command and reports the
 * decoded ping data as the operation result. Ping and PingWithLogin are static and take the
 * command factories and the wait routine as delegates, so other operation threads can reuse them,
 * as the configuration read does. Both return true when the caller must stop and false on success.
 * PingWithLogin wraps PingWithLoginInternal in one tightly coupled command, whose handler does the
 * ping and, only when the device asks for it, the login, passing results back through captured
 * locals.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.WebSensor2;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommService.Logic;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.Exceptions.DevComm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Melvitia.CommService.Logic.OperationThreads.WebSensor2 {
    public class WebSensor2PingOpThread : WebSensor2OpThread {
        public WebSensor2PingOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device) {
        }

        /// <summary>
        /// Body reads no request data, so a null request is accepted.
        /// </summary>
        protected override bool CanOpRequestDataBeNull() => true;
        /// <summary>
        /// Body sends the start-communication command itself, so automatic start of communication
        /// is switched off.
        /// </summary>
        protected override bool IsAutoStartCommNeeded() => false;

        protected override void Body() {
            // A true result ends Body without calling SetOpSuccDone; setOpToDone is true because
            // this ping is the whole operation.
            if (Ping(CreateStartCommCmd, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, WaitUntilCmdDoneWithSetErrorToOperation, out WebSensor2PingResponseData responseData, true)) {
                return;
            }
            SetOpSuccDone(responseData);
        }

        /// <summary>
        /// Sends the start-communication command made by the delegate and decodes its reply into
        /// WebSensor2PingResponseData. Returns true, with responseData still null, when the wait
        /// reports that the caller must stop, and false on success. With
        /// serialNumberEqualityCheckRequested set, a decoded SerialNumber other than
        /// serialNumberForEqualityCheck throws instead of returning: expecting 1200 and reading
        /// 1201 raises ResponseDetailsNotEqualToRequest.
        /// </summary>
        public static bool Ping(CreateStartCommCmdDelegate createStartCommCmd, CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, out WebSensor2PingResponseData responseData, bool setOpToDone, bool serialNumberEqualityCheckRequested = false, int serialNumberForEqualityCheck = 0) {
            responseData = null;
            var cmd = createStartCommCmd();
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) {
                return true;
            }

            // The start-communication reply is read as a WebSensor2 response, and its packet
            // payload is the data decoded below.
            byte[] decodedData = ((WebSensor2ProtocolResponse)cmd.Response).Packet.Data;

            // Ok, měl by být dekódován, chci tady ale získat i surová dat, pokud by se dekódování nepovedlo. Nebudu žádné chyby řešit:
            responseData = new WebSensor2PingResponseData(decodedData);
            if (serialNumberEqualityCheckRequested && responseData.SerialNumber != serialNumberForEqualityCheck) {
                throw DevCommException.Create($"Expected device SN: {serialNumberForEqualityCheck}, detected device SN: {responseData.SerialNumber}", DevCommErrorEnum.ResponseDetailsNotEqualToRequest);
            }
            return false;
        }

        /// <summary>
        /// Same contract as Ping, where true means stop and false means success, but it also yields
        /// loginResult, which stays null when the device did not request secure communication. Both
        /// out values are copied from the handler's locals only after the outer command reports
        /// SuccDone, so a caller never gets data from a failed exchange.
        /// </summary>
        public static bool PingWithLogin(OpRequestDataWithSecureCommCredentials reqDt, CreateStartCommCmdDelegate createStartCommCmd, CreateTightlyCoupledHandlerOnlyCmdDelegate createTightlyCoupledHandlerOnlyCmd, CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, bool setOpToDone, out WebSensor2PingResponseData respDt, out (byte AuthType, byte PasswordType)? loginResult, bool serialNumberEqualityCheckRequested = false, int serialNumberForEqualityCheck = 0) {
            loginResult = null;
            respDt = null;
            WebSensor2PingResponseData tmpPingResponseData = null;
            (byte AuthType, byte PasswordType)? loginResultTmp = null;
            //  Operaci provedu jako tightly coupled, budu tak moct pod Lockem řešit všechny komunikace:
            var cmd = createTightlyCoupledHandlerOnlyCmd();
            // The handler gets the command and a general-command delegate. PingWithLoginInternal
            // runs both exchanges through that delegate, and any failure is stored on the outer
            // command so the wait below sees it.
            cmd.TightlyCoupledHandler = (iCmd, iGeneralCommand) => {
                if (!PingWithLoginInternal(reqDt, iGeneralCommand, createStartCommCmd, createCmd, out tmpPingResponseData, out loginResultTmp, out var commException)) {
                    iCmd.SetError(commException);
                    return;
                }
            };
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) {
                return true;
            }
            // A wait that returns false without SuccDone on the command still counts as a stop and
            // falls through to return true.
            if (cmd.SuccDone) {
                respDt = tmpPingResponseData;
                loginResult = loginResultTmp;
                // The serial-number check uses the ping data only after the whole exchange, login
                // included, has succeeded.
                if (serialNumberEqualityCheckRequested && respDt.SerialNumber != serialNumberForEqualityCheck) {
                    throw DevCommException.Create($"Expected device SN: {serialNumberForEqualityCheck}, detected device SN: {respDt.SerialNumber}", DevCommErrorEnum.ResponseDetailsNotEqualToRequest);
                }
                return false;
            }
            return true;
        }

        //  The generalCommand has its own error handling logic and throws also errors from command. Thats not our case. We want to call its functionality without catching exception. 
        public static bool PingWithLoginInternal(OpRequestDataWithSecureCommCredentials requestData, Command.GeneralCommandDelegate generalCommand, CreateStartCommCmdDelegate createStartCommCmd, CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd, out WebSensor2PingResponseData pingResponseData,  out (byte AuthType, byte PasswordType)? loginResult, out Exception commException) {
            pingResponseData = null;
            loginResult = null;
            commException = null;
            //  Metoda pro zjednodušení a přehlednost potřebuje v případě selhání generalCommand použít stejné chování, méně kódu.
            void runGeneralCommandAndSetErrorToCmd(Command cmd) {
                // Every inner command goes through generalCommand here, and any exception becomes
                // an error on that command, so the caller checks SuccDone instead of catching.
                try {
                    generalCommand(cmd.DeviceIdent, cmd.Request, cmd.Response);
                } catch (Exception ex) {
                    cmd.SetError(ex);
                }
            }
            //  Start Comm:
            var cmd = createStartCommCmd();
            runGeneralCommandAndSetErrorToCmd(cmd);
            // When the ping fails, the command's stored exception is handed back and nothing is
            // decoded.
            if (!cmd.SuccDone) {
                commException = cmd.CommException;
                return false;
            }
            pingResponseData = new WebSensor2PingResponseData(((WebSensor2ProtocolResponse)cmd.Response).Packet.Data);
            // A device that does not request secure communication needs no login, so this success
            // leaves loginResult null.
            if (!pingResponseData.SecureCommRequested) {
                return true;
            }
            //  Implementuji APOP záležitosti:
            if (requestData?.SecureCommCredentials == null) {
                commException = DevCommException.Create(DevCommErrorEnum.CommunicationSecurityLoginCredentialsNotSet);
                return false;
            }
            // Login payload layout: bytes 0–31 hold the user name and bytes 32–51 hold the 20-byte
            // SHA-1 digest copied in later. Unused name bytes stay zero.
            byte[] nbLoginBuff = new byte[52];
            byte[] userStrASCIIBytes = Encoding.UTF8.GetBytes(requestData.SecureCommCredentials.Username ?? "");
            // The name is UTF-8 encoded and cut at 32 bytes, so "admin" fills bytes 0–4 and bytes
            // 5–31 remain zero.
            Array.Copy(userStrASCIIBytes, 0, nbLoginBuff, 0, Math.Min(userStrASCIIBytes.Length, 32));
            byte[] fullPassSaltBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            // pass picks the hash source. It is set for a plain password, set to an empty string
            // when the stored SHA-1 hash is absent or shorter than 20 bytes, and left null only
            // when a usable stored hash exists.
            string pass = null;
            if (requestData.SecureCommCredentials.PasswordType == SecureCommCredentials.PasswordTypeEnum.Plain) {
                pass = requestData.SecureCommCredentials.Password ?? "";
            } else if (requestData.SecureCommCredentials.Sha1Pass == null || requestData.SecureCommCredentials.Sha1Pass.Length < 20) {
                pass = "";
            }
            byte[] thisComputesPasswordHash;
            if (pass != null) {
                // The password text is UTF-8 encoded, followed by the eight salt bytes, and hashed
                // with SHA-1 into 20 bytes; a 6-byte password gives a 14-byte input.
                byte[] passwordStrBytes = Encoding.UTF8.GetBytes(pass);
                byte[] passwordAndSaltBytes = new byte[passwordStrBytes.Length + fullPassSaltBytes.Length];
                Array.Copy(passwordStrBytes, 0, passwordAndSaltBytes, 0, passwordStrBytes.Length);
                Array.Copy(fullPassSaltBytes, 0, passwordAndSaltBytes, passwordStrBytes.Length, fullPassSaltBytes.Length);
                var sha1Asprovider = new SHA1CryptoServiceProvider();
                thisComputesPasswordHash = sha1Asprovider.ComputeHash(passwordAndSaltBytes);
            } else {
                // The stored hash is used as it is, at its full length, which is at least 20 bytes
                // on this path.
                thisComputesPasswordHash = new byte[requestData.SecureCommCredentials.Sha1Pass.Length];
                requestData.SecureCommCredentials.Sha1Pass.CopyTo(thisComputesPasswordHash, 0);
            }
            var nbArraySegment = pingResponseData.NB;
            // The APOP input is the NB bytes from the ping reply followed by the password hash;
            // with a 16-byte NB and a 20-byte hash it is 36 bytes. Its SHA-1 digest is always 20
            // bytes and exactly fills bytes 32–51 of the login buffer.
            byte[] apopBuffer = new byte[nbArraySegment.Count + thisComputesPasswordHash.Length];
            Array.Copy(nbArraySegment.Array, nbArraySegment.Offset, apopBuffer, 0, nbArraySegment.Count);
            thisComputesPasswordHash.CopyTo(apopBuffer, nbArraySegment.Count);
            var sha1Provider = new SHA1CryptoServiceProvider();
            byte[] apopByte = sha1Provider.ComputeHash(apopBuffer);
            Array.Copy(apopByte, 0, nbLoginBuff, 32, apopByte.Length);
            // The login request uses a four-byte zero address and the 52-byte payload. The last
            // argument, 2, sits where ReadConfigration passes the response length, and it matches
            // the two reply bytes read below.
            cmd = createCmd((byte)WebSensor2Protocol.RequestCmdCode.CommSecurityLogin, new byte[4], nbLoginBuff, (byte)0x02);
            runGeneralCommandAndSetErrorToCmd(cmd);
            if (!cmd.SuccDone) {
                var resp = (BeltevoProtocolWithPNResponse)cmd.Response;
                // Device error code 0xBC is reported as
                // CommunicationSecurityLoginNotApprovedByDevice; every other failure passes on the
                // command's own exception.
                if (resp.IsError && resp.Error == 0xBC) {
                    commException = DevCommException.Create(DevCommErrorEnum.CommunicationSecurityLoginNotApprovedByDevice);
                } else {
                    commException = cmd.CommException;
                }
                return false;
            }
            //  Čekám na to, že bude odpověď 2 byte:
            var decodedData = ((WebSensor2ProtocolResponse)cmd.Response).Packet.Data;
            // The first reply byte becomes AuthType and the second becomes PasswordType.
            loginResult = (decodedData[0], decodedData[1]);
            return true;
        }

        protected override string GetThreadName() => "WebSensor2Ping";
    }
}
