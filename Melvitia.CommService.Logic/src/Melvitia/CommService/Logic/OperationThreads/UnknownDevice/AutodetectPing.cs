/*
 * Finds out what kind of device answers on a connection by trying one device-specific ping after
 * another and stopping at the first success. The try order comes from the request's list when it
 * names at least one supported type; otherwise the built-in default order is used. Each ping works
 * on its own copy of the connection, with the serial baud rate of that device type when the port
 * is an FT232, and reads the serial number from the reply. Progress is reported after every
 * attempt. Success returns the identity that was found. Otherwise the operation fails with
 * UNKNOWN_CONNECTION_OR_DEVICE, with each attempt's error attached as a related exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.UnknownDevice;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.CommeterProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Logic.OperationThreads.Multilogger;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.Types;
using Melvitia.Exceptions.DevComm;
using Melvitia.Utils.ConvertUtils;
using Melvitia.CommService.Logic.OperationThreads.SgxSensor;
using Melvitia.CommService.Common.OperationThreads.SgxSensor;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol;
using Melvitia.CommService.Logic.OperationThreads.LoraSensor;
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using BeltevoConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts;
using ProtocolConsts = Melvitia.CommunicationLibraryCommon.Protocols.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.UnknownDevice
{
    public class AutodetectPing : OpThreadBase
    {
        // devices supported by this thread
        private static readonly HashSet<DevType> SUPPORTED_DEVTYPES = new HashSet<DevType> { DevType.MULTILOGGER, DevType.RSLOGGER, DevType.COMMETER, DevType.SGXSENSOR };

        /// <summary>
        /// Must stay declared below SUPPORTED_DEVTYPES. Static field initializers run in text
        /// order, and the filter in the initializer would otherwise read a null set.
        /// </summary>
        private static readonly List<DevType> DEFAULT_SEARCH_ORDER_DEVTYPES = Initialize_DEFAULT_SEARCH_ORDER_DEVTYPES();
        private static List<DevType> Initialize_DEFAULT_SEARCH_ORDER_DEVTYPES()
        {
#pragma warning disable CS0618
            return new List<DevType> { DevType.RSLOGGER, DevType.SGXSENSOR, DevType.LORASENSOR, DevType.COMMETER, DevType.MULTILOGGER }
            .Where(x => SUPPORTED_DEVTYPES.Contains(x))
            .ToList();
#pragma warning restore
        }

        public AutodetectPing(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Communication is not started up front, because each ping below builds its own device
        /// identity and first command.
        /// </summary>
        protected override bool IsAutoStartCommNeeded()
        {
            return false;
        }

        protected override bool StartComm()
        {
            throw new NotSupportedException("AutodetectPing.StartComm: start of communication is not used by this operation");
        }
        /// <summary>
        /// A null request is allowed and selects the default search order.
        /// </summary>
        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }
        protected override Type GetOpRequestDataType()
        {
            return typeof(AutodetectPingRequestData);
        }

        private AutodetectPingRequestData RequestData => (AutodetectPingRequestData)requestData;

        protected override void Body()
        {
            List<DevType> orderAndLimitList;
            // Filtering keeps the caller's order and any duplicates. For example, [COMMETER,
            // LORASENSOR, RSLOGGER] becomes [COMMETER, RSLOGGER], and a list with no supported
            // type falls back to the default order.
            if (RequestData != null && RequestData.OrderAndLimitList.Exists(item => SUPPORTED_DEVTYPES.Contains(item)))
                orderAndLimitList = RequestData.OrderAndLimitList
                    .Where(x => SUPPORTED_DEVTYPES.Contains(x))
                    .ToList();
            else
                orderAndLimitList = DEFAULT_SEARCH_ORDER_DEVTYPES;


            List<DevCommException> partialExceptions = new List<DevCommException>();
            Exception partialTypeException;

            DeviceIdent devIdent = null;
            bool pingSuccess = false;

            // The loop stops at the first successful ping, so later types are not tried and
            // devIdent holds the winner's identity.
            for (int i = 0; i < orderAndLimitList.Count && !pingSuccess; i++)
            {

                // Cleared each round so a failure is always paired with the exception from its own
                // attempt.
                partialTypeException = null;

                switch (orderAndLimitList[i])
                {

                    case DevType.MULTILOGGER:
                        pingSuccess = PingMultilogger(out devIdent, out partialTypeException);
                        break;

                    case DevType.RSLOGGER:
                        pingSuccess = PingRSLogger(out devIdent, out partialTypeException);
                        break;

                    case DevType.COMMETER:
                        pingSuccess = PingCommeter(out devIdent, out partialTypeException);
                        break;

                    case DevType.SGXSENSOR:
                        pingSuccess = PingSgxSensor(out devIdent, out partialTypeException);
                        break;

                    case DevType.LORASENSOR:
                        pingSuccess = PingLoraSensor(out devIdent, out partialTypeException);
                        break;

                    default:
                        throw new InvalidOperationException(string.Format("AutodetectPing.Body: Not supported for device type {0}", orderAndLimitList[i]));
                }



                if (!pingSuccess)
                {
                    // Each failure is wrapped with the device type in its message, and the list
                    // keeps the order of the attempts.
                    partialExceptions.Add(DevCommException.Create(string.Format("Partial ping for {0}. See inner exception.", orderAndLimitList[i]), partialTypeException));
                }

                // The ratio grows by one share per attempt. With four types, the ratio is 0.5
                // after the second attempt. It is also reported after the successful attempt, just
                // before the loop ends.
                if (SetOpProgressRatio((i + 1) / ((float)orderAndLimitList.Count)))
                    //leave if operation terminated
                    return;
            }

            // No result or failure is recorded once the operation is terminated, even if a ping
            // succeeded.
            if (Terminated)
                return;

            if (pingSuccess)
            {
                // The identity returned is the one built inside the winning ping, including its
                // connection copy and serial number.
                AutodetectPingResponseData response = new AutodetectPingResponseData();
                response.DevIdent = devIdent;
                SetOpSuccDone(response);
            }
            else
            {
                // All partial errors are attached in the order the attempts were made.
                DevCommException commException = DevCommException.Create(DevCommErrorEnum.UNKNOWN_CONNECTION_OR_DEVICE);
                for (int i = 0; i < partialExceptions.Count; i++)
                {
                    commException.AddRelatedException(partialExceptions[i]);
                }
                SetOpFailed(commException);
            }

        }

        /// <summary>
        /// Works on the result of Clone() instead of DeviceIdent.ConnIdent, so adjusting the baud
        /// rate does not touch the operation's own connection. The out identity is assigned before
        /// any command is sent, so it is set on every path; Body reads it only after a success.
        /// </summary>
        private bool PingRSLogger(out DeviceIdent devIdent, out Exception exc)
        {
            ConnectionIdent connectionIdent = (ConnectionIdent)DeviceIdent.ConnIdent.Clone();

            // if default serial port is FT232, we need to set proper RS Logger / Delog baudrate, default for MultiLogger baudrate is too high for RS Logger / Delog
            if (connectionIdent is ConnectionIdentFtdid2xx)
                (connectionIdent as ConnectionIdentFtdid2xx).Baudrate = (uint)new RSLoggerIdent().GetDefaultConnectionIdentSerialPort.Baudrate;

            RSLoggerIdent _devIdent = new RSLoggerIdent();
            _devIdent.ConnIdent = connectionIdent;
            _devIdent.ProtocolType = ProtocolTypesEnum.RS_LOGGER;
            devIdent = _devIdent;

            // security code login, logger will respond on following xcmd with error if login needed
            Command cmdSecurityCodeLogin = new Command(OperationId, devIdent, new RSLoggerProtocolRequest(0x07, (byte)0xFF, (byte)0xFF, (byte)0xFF), new RSLoggerProtocolResponse());
            // The base WaitUntilCmdDone is used, so a failure does not set an error on the
            // operation; it only comes back as the out exception.
            base.WaitUntilCmdDone(cmdSecurityCodeLogin);
            if (!cmdSecurityCodeLogin.SuccDone)
            {
                exc = cmdSecurityCodeLogin.CommException;
                return false;
            }

            Command cmd = new Command(OperationId, devIdent, new RSLoggerProtocolRequest(0x03, 0x01, 0x00, 0xff), new RSLoggerProtocolResponse());
            base.WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                exc = cmd.CommException;
                return false;
            }

            // The serial number is taken from the response data starting at offset 0.
            devIdent.SerialNumber = Numerics.BcdSnToInt((cmd.Response as RSLoggerProtocolResponse).Packet.Data, 0);

            exc = null;
            return true;
        }



        private bool PingMultilogger(out DeviceIdent devIdent, out Exception exc)
        {
            ConnectionIdent connectionIdent = (ConnectionIdent)DeviceIdent.ConnIdent.Clone();

            // if default serial port is FT232, we need to set proper Multilogger/Delog baudrate, default for MultiLogger baudrate is too high for Multilogger/Delog
            if (connectionIdent is ConnectionIdentFtdid2xx)
                (connectionIdent as ConnectionIdentFtdid2xx).Baudrate = (uint)new MultiLoggerIdent().GetDefaultConnectionIdentSerialPort.Baudrate;

            MultiLoggerIdent _devIdent = new MultiLoggerIdent();
            _devIdent.ConnIdent = connectionIdent;
            _devIdent.ProtocolType = ProtocolTypesEnum.MULTILOGGER;
            devIdent = _devIdent;


            // Expects response code 0x01 with the zero sub-address and 56 data bytes;
            // MultiloggerPingResponseData then parses the serial number from that data.
            Command cmd = new Command(OperationId, devIdent, new MultiloggerProtocolRequest(0x00, 0x01, BeltevoConsts.ADDRESS_ZERO, ProtocolConsts.DATA_EMPTY, MultiloggerProtocolCmdGroupEnum.UNKNOWN), new MultiloggerProtocolResponse());
            MultiloggerOpThread.EnterExpectedResponseParsToCmd(cmd, 0x01, BeltevoConsts.ADDRESS_ZERO, 56);
            base.WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                exc = cmd.CommException;
                return false;
            }
            MultiloggerPingResponseData multiloggerPingResponseData = new MultiloggerPingResponseData(((MultiloggerProtocolResponse)cmd.Response).Packet.Data);

            devIdent.SerialNumber = multiloggerPingResponseData.SerialNumber;

            exc = null;
            return true;
        }



        private bool PingCommeter(out DeviceIdent devIdent, out Exception exc)
        {
            ConnectionIdent connectionIdent = (ConnectionIdent)DeviceIdent.ConnIdent.Clone();

            // if default serial port is FT232, we need to set proper Commeter baudrate, default for MultiLogger baudrate is too high for COMMETER
            if (connectionIdent is ConnectionIdentFtdid2xx)
                (connectionIdent as ConnectionIdentFtdid2xx).Baudrate = (uint)new CommeterIdent().GetDefaultConnectionIdentSerialPort.Baudrate;

            CommeterIdent _devIdent = new CommeterIdent();
            _devIdent.ConnIdent = connectionIdent;
            _devIdent.ProtocolType = ProtocolTypesEnum.COMMETER;
            devIdent = _devIdent;

            // The reply counts only if byte 4 of its data matches the 0x1F sent in the request.
            Command cmd = new Command(OperationId, devIdent, new CommeterProtocolRequest(0x05, 0x1F, 0xF0), new CommeterProtocolResponse());
            base.WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                exc = cmd.CommException;
                return false;
            }

            byte[] data = (cmd.Response as CommeterProtocolResponse).Packet.Data;
            if (data[4] != 0x1F)
            {
                // Unlike the other failures, this one is thrown rather than returned. It leaves
                // Body, so the remaining device types are not tried.
                throw DevCommException.Create(DevCommErrorEnum.UNEXPECTED_RESPONSE_DATA);
            }

            devIdent.SerialNumber = Numerics.BcdSnToInt(data, 0);

            exc = null;
            return true;
        }


        private bool PingSgxSensor(out DeviceIdent devIdent, out Exception exc)
        {
            ConnectionIdent connectionIdent = (ConnectionIdent)DeviceIdent.ConnIdent.Clone();

            // if default serial port is FT232, we need to set proper SGX Sensor baudrate, default for MultiLogger baudrate is too high for SGX Sensor
            if (connectionIdent is ConnectionIdentFtdid2xx)
                (connectionIdent as ConnectionIdentFtdid2xx).Baudrate = (uint)new SgxSensorIdent().GetDefaultConnectionIdentSerialPort.Baudrate;

            SgxSensorIdent sgxSensorIdent = new SgxSensorIdent();
            sgxSensorIdent.ConnIdent = connectionIdent;
            // Uses the generic UNKNOWN_SGX_SENSOR protocol type, because the exact variant is not
            // known before the reply.
            sgxSensorIdent.ProtocolType = ProtocolTypesEnum.UNKNOWN_SGX_SENSOR;
            devIdent = sgxSensorIdent;
            // Reuses the start-of-communication command of the SGX sensor threads with sender
            // 0x00. The serial number is then read from its ping reply data.
            Command cmd = SgxSensorOpThread.CreateStartCommCmd(OperationId, devIdent, 0x00);
            base.WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                exc = cmd.CommException;
                return false;
            }
            SgxSensorPingResponseData sgxSensorPing = new SgxSensorPingResponseData(((SgxSensorProtocolResponse)cmd.Response).Packet.Data);

            devIdent.SerialNumber = sgxSensorPing.SerialNumber;

            exc = null;
            return true;
        }

        private bool PingLoraSensor(out DeviceIdent devIdent, out Exception exc)
        {
            ConnectionIdent connectionIdent = (ConnectionIdent)DeviceIdent.ConnIdent.Clone();

            // if default serial port is FT232, we need to set proper LoRa Sensor baudrate, default for MultiLogger baudrate is too high for LoRa Sensor
            if (connectionIdent is ConnectionIdentFtdid2xx)
                (connectionIdent as ConnectionIdentFtdid2xx).Baudrate = (uint)new LoraSensorIdent().GetDefaultConnectionIdentSerialPort.Baudrate;

            LoraSensorIdent loraSensorIdent = new LoraSensorIdent();
            loraSensorIdent.ConnIdent = connectionIdent;
            loraSensorIdent.ProtocolType = ProtocolTypesEnum.LORA_SENSOR;
            devIdent = loraSensorIdent;
            // Same pattern as the SGX sensor: the LoRa sensor start command with sender 0x00, then
            // the serial number from its ping reply.
            Command cmd = LoraSensorOpThread.CreateStartCommCmd(OperationId, devIdent, 0x00);
            base.WaitUntilCmdDone(cmd);
            if (!cmd.SuccDone)
            {
                exc = cmd.CommException;
                return false;
            }
            LoraSensorPingResponseData loraSensorPing = new LoraSensorPingResponseData(((LoraSensorProtocolResponse)cmd.Response).Packet.Data);

            devIdent.SerialNumber = loraSensorPing.SerialNumber;

            exc = null;
            return true;
        }

        protected override string GetThreadName()
        {
            return "AutodetectPing";
        }
    }
}
