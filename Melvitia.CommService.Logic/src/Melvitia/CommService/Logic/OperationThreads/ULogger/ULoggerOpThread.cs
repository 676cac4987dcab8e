/*
 * Serves as the common base for ULogger operations and supplies three things. It starts
 * communication through a ping-with-login and stores the ping response. It has factory helpers
 * that build ULogger request/response command pairs and set the response code, sub-address and
 * data length to expect. It also installs a handler on each command before it enters the command
 * table. When a command fails with device error response 0xBC, that handler logs in again through
 * the ping and re-sends the same request once. Both the start and the handler read the shared
 * requestData as secure-communication credentials.
 */
using System;
using System.Collections.Generic;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommService.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using BeltevoConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts;
using ProtocolConsts = Melvitia.CommunicationLibraryCommon.Protocols.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    // base thread of all ULogger operation threads
    public abstract class ULoggerOpThread : OpThreadBase
    {
        /// <summary>
        /// Stays at its previous value, null at first, whenever PingWithLogin returns true, because
        /// StartComm returns before storing it.
        /// </summary>
        protected ULoggerPingResponseData LastStartCommResponseData { get; private set; }

        protected ULoggerPingResponseData GetLastStartCommResponseData()
        {
            return LastStartCommResponseData;
        }

        public ULoggerOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override bool StartComm()
        {
            // The default start passes SetOpToDone = true on to PingWithLogin.
            return StartComm(true);
        }

        /// <summary>
        /// PingWithLogin receives the three factories of this class and
        /// WaitUntilCmdDoneWithSetErrorToOperation as delegates. The serial-number check is on when
        /// requestData is null; otherwise it is on unless StartCommSNCheckSkipRequested is set. A
        /// device with no serial number is passed as -1.
        /// </summary>
        protected bool StartComm(bool SetOpToDone)
        {
            ULoggerPingResponseData responseData;
            byte senderOfStartCommCmd;
            if (ULoggerPingOpThread.PingWithLogin((OpRequestDataWithSecureCommCredentials)requestData, CreateStartCommCmd, CreateTightlyCoupledHandlerOnlyCmd,
                CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, WaitUntilCmdDoneWithSetErrorToOperation, SetOpToDone, out responseData, out senderOfStartCommCmd,
                (requestData != null) ? !requestData.StartCommSNCheckSkipRequested : true, DeviceIdent.SerialNumber.GetValueOrDefault(-1)))
                return true;

            // When it gets this far, the result reflects only whether the operation has been
            // terminated, not the ping outcome.
            LastStartCommResponseData = responseData;
            return Terminated;
        }

        /// <summary>
        /// Creates and returns a command to start communication with a device.
        /// </summary>
        /// <param name="operationId">Operation ID</param>
        /// <param name="deviceIdent">Device identification.</param>
        /// <param name="sender">Sender address (protocol field).</param>
        /// <returns>Returns a command to start communication with a device.</returns>
        public static Command CreateStartCommCmd(uint operationId, DeviceIdent deviceIdent, byte sender)
        {
            // Sends command 0x01 with a zero sub-address and no data, and expects 0x01 back with a
            // zero sub-address and 57 data bytes. The lines below add 56 as the alternative
            // length.
            Command cmd = CreateCmdForOkResponse(operationId, deviceIdent, sender, 0x01, BeltevoConsts.ADDRESS_ZERO, ProtocolConsts.DATA_EMPTY);
            EnterExpectedResponseParsToCmd(cmd, 0x01, BeltevoConsts.ADDRESS_ZERO, 57);
            /*This parameter has been added because compatibility with regulation number BER 95/2017. The expected responselength is 56 (without the serial number), but also accepted devices with length 57, from which the highest byte isignored. The device responds with datalength 56 or 57.*/
            ((ULoggerProtocolResponse)cmd.Response).AlternativeExpectedDataLengths = new int[] { 56 };
            return cmd;
        }

        /// <summary>
        /// Creates and returns a command to start communication with a device.
        /// </summary>
        /// <returns></returns>
        protected Command CreateStartCommCmd()
        {
            // Uses the fixed client address 0x05 as the sender field.
            return CreateStartCommCmd(OperationId, DeviceIdent, uLoggerClientAddress);
        }

        protected Command CreateTightlyCoupledHandlerOnlyCmd()
        {
            // Has neither request nor response. The last constructor argument is true.
            // PingWithLogin receives it through the factory passed in StartComm.
            return new Command(OperationId, DeviceIdent, null, null, true);
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(ULoggerRequestData);
        }

        /// <summary>
        /// Leaves any handler that is already set untouched, so only commands without their own
        /// handler get the automatic re-login.
        /// </summary>
        protected override void DoStWithCmdBeforeCmdsTablePush(Command cmd)
        {
            if (cmd.TightlyCoupledHandler != null)
                return;

            cmd.TightlyCoupledHandler = (iCmd, iGeneralCommand) =>
            {
                // Successful commands and every other kind of failure pass through unchanged. Only
                // a DevCommException of kind DEVICE_ERROR_RESPONSE with code 0xBC continues.
                if (iCmd.SuccDone)
                    return;

                //only for INCORRECT_ACCESS_RIGHTS device error response
                if (!(iCmd.CommException is DevCommException)
                    || ((DevCommException)iCmd.CommException).Error != DevCommErrorEnum.DEVICE_ERROR_RESPONSE
                    || ((DevCommException)iCmd.CommException).DeviceErrorResponseCode != 0xBC)
                    return;

                ULoggerPingResponseData pingRespData;
                byte? startCommSender;
                Exception pingWithAutologinException;
                // The login ping runs through the same iGeneralCommand the failed command used.
                // This keeps it inside the current exchange instead of queuing a new command.
                if (ULoggerPingOpThread.PingWithLoginInternal((OpRequestDataWithSecureCommCredentials)requestData, iGeneralCommand, CreateStartCommCmd,
                    CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, out pingRespData, out startCommSender, out pingWithAutologinException))
                {
                    //repeat command
                    iCmd.ResetError();
                    // The error is cleared first so the command's state reflects only this single
                    // re-send of the original request and response.
                    iGeneralCommand(iCmd.DeviceIdent, iCmd.Request, iCmd.Response);
                }
                else
                {
                    // If the ping fails without a DevCommException, the command keeps its original
                    // 0xBC error as it is.
                    if (pingWithAutologinException is DevCommException)
                    {
                        DevCommException eDcErr = (DevCommException)pingWithAutologinException;
                        // Both mapped kinds replace the command's error with a new exception
                        // wrapping the original one. Any other ping error is only attached to the
                        // original exception as related.
                        if (eDcErr.Error == DevCommErrorEnum.WRONG_SECURITY_CODE_RECOVERY_LEVEL)
                            iCmd.SetError(DevCommException.Create(iCmd.CommException, DevCommErrorEnum.WRONG_SECURITY_CODE_RECOVERY_LEVEL));
                        else if (eDcErr.Error == DevCommErrorEnum.NOT_USING_SECURITY_CODE_IN_REQUEST)
                            iCmd.SetError(DevCommException.Create(iCmd.CommException, DevCommErrorEnum.NOT_USING_SECURITY_CODE_IN_REQUEST));
                        else
                            ((DevCommException)iCmd.CommException).AddRelatedException(eDcErr);
                    }
                }
            };
        }

        /// <summary>
        /// ULogger client address from protocol
        /// </summary>
        private const byte uLoggerClientAddress = (byte)0x05;

        /// <summary>
        /// Sets the request fields but leaves the response's expected code, sub-address and length
        /// at their defaults; EnterExpectedResponseParsToCmd fills them in.
        /// </summary>
        private static Command CreateCmdForOkResponse(uint operationId, DeviceIdent deviceIdent, byte sender, byte commandCode, byte[] subAddress, byte[] data)
        {
            return new Command(operationId, deviceIdent,
                new ULoggerProtocolRequest(sender, commandCode, subAddress, data),
                new ULoggerProtocolResponse());
        }

        protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress, byte[] data)
        {
            return CreateCmdForOkResponse(OperationId, DeviceIdent, uLoggerClientAddress, commandCode, subAddress, data);
        }

        /// <summary>
        /// Each shorter overload fills the missing arguments: ProtocolConsts.DATA_EMPTY for data
        /// and, at the one-argument level, BeltevoConsts.ADDRESS_ZERO for the sub-address.
        /// </summary>
        protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress)
        {
            return CreateCmdForOkResponse(commandCode, subAddress, ProtocolConsts.DATA_EMPTY);
        }

        protected Command CreateCmdForOkResponse(byte commandCode)
        {
            return CreateCmdForOkResponse(commandCode, BeltevoConsts.ADDRESS_ZERO, ProtocolConsts.DATA_EMPTY);
        }

        /// <summary>
        /// Builds the request as CreateCmdForOkResponse does, then sets all three response
        /// expectations on the same command.
        /// </summary>
        protected Command CreateCmd(byte commandCode, byte[] subAddress, byte[] data, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            Command cmd = CreateCmdForOkResponse(commandCode, subAddress, data);
            EnterExpectedResponseParsToCmd(cmd, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
            return cmd;
        }

        protected Command CreateCmd(byte commandCode, byte[] subAddress, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, subAddress, ProtocolConsts.DATA_EMPTY, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
        }

        /// <summary>
        /// The request here always uses the zero sub-address, while the expected response
        /// sub-address still comes from the caller.
        /// </summary>
        protected Command CreateCmd(byte commandCode, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, BeltevoConsts.ADDRESS_ZERO, ProtocolConsts.DATA_EMPTY, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);
        }

        /// <summary>
        /// Makes the response expectations mirror the request. For example, (0x01, ADDRESS_ZERO,
        /// DATA_EMPTY, 57) expects command 0x01, the zero sub-address and 57 data bytes back.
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

        /// <summary>
        /// The command's Response must be a ULoggerProtocolResponse; any other type makes the cast
        /// throw InvalidCastException. It is public and static so it can also be applied to
        /// commands built outside an instance, as CreateStartCommCmd does.
        /// </summary>
        public static void EnterExpectedResponseParsToCmd(Command cmd, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            ULoggerProtocolResponse response = (ULoggerProtocolResponse)cmd.Response;
            response.ExpectedCmdCode = expectedResponseCommandCode;
            response.ExpectedSubAddress = expectedResponseSubAddress;
            response.ExpectedDataLength = expectedResponseDataLength;
        }
    }
}
