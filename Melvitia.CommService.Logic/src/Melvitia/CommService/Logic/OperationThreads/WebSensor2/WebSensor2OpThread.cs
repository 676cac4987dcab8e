/*
 * Shared base for WebSensor2 operations. It builds WebSensor2 protocol Commands with the response
 * shape they must match, starts communication by a ping with login that uses the
 * secure-communication credentials from the request, and keeps the last ping response for
 * subclasses. Before any command is pushed, it attaches a handler that, after one specific device
 * error, logs in again by ping and then reissues the original command. Factory methods are passed
 * as delegates to WebSensor2PingOpThread, which drives the ping and the login.
 */
using System;
using System.Net.Sockets;
using Melvitia.Exceptions;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.WebSensor2;
using Melvitia.CommService.Logic.OperationThreads;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using BeltevoConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts;
using ProtocolConsts = Melvitia.CommunicationLibraryCommon.Protocols.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.WebSensor2
{
    public abstract class WebSensor2OpThread : OpThreadBase
    {
        public WebSensor2OpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Set only when StartComm succeeds, and left as it was otherwise; it stays null until a
        /// StartComm call succeeds.
        /// </summary>
        protected WebSensor2PingResponseData LastStartCommResponseData { get; private set; }
        protected WebSensor2PingResponseData GetLastStartCommResponseData()
        {
            return LastStartCommResponseData;
        }

        protected override bool StartComm()
        {
            return StartComm(true);
        }

        /// <summary>
        /// Returns true if the ping with login failed or the thread is terminated. setToDone
        /// decides whether a failure also marks the operation done.
        /// </summary>
        protected bool StartComm(bool SetOpToDone)
        {
            WebSensor2PingResponseData responseData;
            (byte logUser, byte userR)? loginReponseData;
            if (WebSensor2PingOpThread.PingWithLogin(
                    ((OpRequestDataWithSecureCommCredentials)requestData),
                    CreateStartCommCmd,
                    CreateTightlyCoupledHandlerOnlyCmd,
                    CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                    WaitUntilCmdDoneWithSetErrorToOperation,
                    SetOpToDone,
                    out responseData,
                    out loginReponseData,
                    (requestData != null) ? !requestData.StartCommSNCheckSkipRequested : true,
                    DeviceIdent.SerialNumber ?? -1
                )
            )
                return true;
            LastStartCommResponseData = responseData;
            return Terminated;
        }

        /// <summary>
        /// Builds a PING request to address zero with empty data, and requires a PING response from
        /// address zero that carries 87 data bytes.
        /// </summary>
        public static Command CreateStartCommCmd(uint operationId, DeviceIdent deviceIdent, byte sender)
        {
            Command result = CreateCmdForOkResponse(operationId, deviceIdent, sender, (byte)WebSensor2ProtocolRequest.CommandCodeEnum.PING, BeltevoConsts.ADDRESS_ZERO, ProtocolConsts.DATA_EMPTY);
            EnterExpectedResponseParsToCmd(result, (byte)WebSensor2ProtocolResponse.CommandCodeEnum.PING, BeltevoConsts.ADDRESS_ZERO, 87);
            return result;
        }
        protected Command CreateStartCommCmd()
        {
            return CreateStartCommCmd(OperationId, DeviceIdent, (byte)BeltevoConsts.SENDER_PC);
        }

        /// <summary>
        /// A Command with no request and no response, made for PingWithLogin to use with its
        /// handler.
        /// </summary>
        protected Command CreateTightlyCoupledHandlerOnlyCmd()
        {
            return new Command(OperationId, DeviceIdent, null, null, true);
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(WebSensor2RequestData);
        }

        protected override void DoStWithCmdBeforeCmdsTablePush(Command cmd)
        {
            // A handler that is already present is kept as it is, so a command pushed again does
            // not get a second one.
            if (cmd.TightlyCoupledHandler != null)
                return;
            cmd.TightlyCoupledHandler = delegate (Command iCmd, Command.GeneralCommandDelegate iGeneralCommand)
             {
                 // Only a failed command whose DevCommException is a DEVICE error with device
                 // response code 0xbc triggers the retry; every other outcome is left alone.
                 if ((iCmd.SuccDone) || (!(iCmd.CommException is DevCommException)) || ((iCmd.CommException as DevCommException).Error != DevCommErrorEnum.DEVICE) || ((iCmd.CommException as DevCommException).DeviceErrorResponseCode != 0xbc))
                    return;
                 Exception comEx;
                 WebSensor2PingResponseData responseData;
                 (byte logUser, byte userR)? loginPw;
                 // Repeats the ping with login through iGeneralCommand and reports any
                 // communication error in comEx.
                 if (!WebSensor2PingOpThread.PingWithLoginInternal(
                         ((OpRequestDataWithSecureCommCredentials)requestData),
                         iGeneralCommand,
                         CreateStartCommCmd,
                         CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                         out responseData,
                         out loginPw,
                         out comEx)
                     )
                 {
                     // A CRC or interbyte timeout, or a communication timeout, replaces the
                     // command's error with that kind, wrapping the original. Any other
                     // device-communication error is attached to the original error as related. An
                     // exception that is not a DevCommException leaves the original error
                     // unchanged.
                     if (comEx is DevCommException)
                     {
                         DevCommException devEx = (comEx as DevCommException);
                         if (devEx.Error == DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT)
                         {
                             iCmd.SetError(DevCommException.Create(iCmd.CommException, DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT));
                             return;
                         }
                         else if (devEx.Error == DevCommErrorEnum.COMMUNICATION_TIMEOUT)
                         {
                             iCmd.SetError(DevCommException.Create(iCmd.CommException, DevCommErrorEnum.COMMUNICATION_TIMEOUT));
                             return;
                         }
                         else
                         {
                             (iCmd.CommException as DevCommException).AddRelatedException(devEx);
                         }

                     }
                     return;
                 }
                 // The login succeeded, so the error is cleared and the original request is sent
                 // again.
                 iCmd.ResetError();
                 iGeneralCommand(iCmd.DeviceIdent, iCmd.Request, iCmd.Response);
             };
        }




        /// <summary>
        /// The request carries the PC sender code. The response sets no expectations, so any valid
        /// answer is accepted; the overloads below default to address zero and empty data.
        /// </summary>
        private static Command CreateCmdForOkResponse(uint operationId, DeviceIdent deviceIdent, byte sender, byte commandCode, byte[] subAddress, byte[] data)
        {
            return new Command(operationId, deviceIdent, new WebSensor2ProtocolRequest(sender, commandCode, subAddress, data), new WebSensor2ProtocolResponse());
        }

        protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress, byte[] data)
        {
            return CreateCmdForOkResponse(OperationId, DeviceIdent, (byte)BeltevoConsts.SENDER_PC, commandCode, subAddress, data);
        }
        protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress)
        {
            return CreateCmdForOkResponse(commandCode, subAddress, ProtocolConsts.DATA_EMPTY);
        }
        protected Command CreateCmdForOkResponse(byte commandCode)
        {
            return CreateCmdForOkResponse(commandCode, BeltevoConsts.ADDRESS_ZERO, ProtocolConsts.DATA_EMPTY);
        }

        /// <summary>
        /// The response must then match the given command code, sub-address and data length.
        /// </summary>
        protected Command CreateCmd(byte commandCode, byte[] subAddress, byte[] data, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            Command result = CreateCmdForOkResponse(commandCode, subAddress, data);
            EnterExpectedResponseParsToCmd(result, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
            return result;
        }

        protected Command CreateCmd(byte commandCode, byte[] subAddress, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, subAddress, ProtocolConsts.DATA_EMPTY, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
        }

        protected Command CreateCmd(byte commandCode, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, BeltevoConsts.ADDRESS_ZERO, ProtocolConsts.DATA_EMPTY, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
        }
        /// <summary>
        /// For commands whose reply repeats the request's command code and sub-address.
        /// </summary>
        protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, byte[] subAddress, byte[] data, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, subAddress, data, commandCode, subAddress, expectedResponseDataLength);
        }

        protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, byte[] subAddress, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, subAddress, ProtocolConsts.DATA_EMPTY, commandCode, subAddress, expectedResponseDataLength);
        }

        protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, BeltevoConsts.ADDRESS_ZERO, ProtocolConsts.DATA_EMPTY, commandCode, BeltevoConsts.ADDRESS_ZERO, expectedResponseDataLength);
        }

        public static void EnterExpectedResponseParsToCmd(Command cmd, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            // The cast throws InvalidCastException for any other response type, so only commands
            // built here should be passed in.
            WebSensor2ProtocolResponse response = ((WebSensor2ProtocolResponse)cmd.Response);
            response.ExpectedCmdCode = expectedResponseCommandCode;
            response.ExpectedSubAddress = expectedResponseSubAddress;
            response.ExpectedDataLength = expectedResponseDataLength;
        }

    }
}
