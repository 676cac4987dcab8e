/*
 * Runs a login operation for a WebSensor2 device. Body does the ping-with-login itself instead of
 * the automatic start of communication, requires that the device asks for secured communication,
 * and returns the two login bytes as the operation's response.
 */
using System;
using Melvitia.Exceptions;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.WebSensor2;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using static Melvitia.CommService.Logic.OperationThreads.WebSensor2.WebSensor2OpThread;

namespace Melvitia.CommService.Logic.OperationThreads.WebSensor2
{
    public class WebSensor2LoginOpThread : WebSensor2OpThread
    {
        public WebSensor2LoginOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        private WebSensor2LoginRequestData RequestData { get { return ((WebSensor2LoginRequestData)requestData); } }

        protected override Type GetOpRequestDataType()
        {
            return typeof(WebSensor2LoginRequestData);
        }

        protected override string GetThreadName()
        {
            return "WebSensor2LoginOpThread";
        }

        /// <summary>
        /// Body performs its own ping-with-login, so DoBeforeBody must not run StartComm first.
        /// </summary>
        protected override bool IsAutoStartCommNeeded()
        {
            return false;
        }

        protected override void Body()
        {
            WebSensor2PingResponseData responseData;
            (byte logUser, byte userR)? responseDat;
            // A failure is recorded with the operation set to done. The serial number check is on
            // unless the request asks to skip it, and a device with no serial number passes -1. A
            // true result means failure or termination.
            if (WebSensor2PingOpThread.PingWithLogin(
                    RequestData,
                    CreateStartCommCmd,
                    CreateTightlyCoupledHandlerOnlyCmd,
                    CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                    WaitUntilCmdDoneWithSetErrorToOperation,
                    true,
    
                    out responseData,
                    out responseDat,
                    (requestData != null) ? !requestData.StartCommSNCheckSkipRequested : true,
                    DeviceIdent.SerialNumber ?? -1
                ))
                    return;
            // The thrown exception is caught by Execute, which records it as the operation's
            // failure.
            if (!responseData.SecureCommRequested)
                throw DevCommException.Create(DevCommErrorEnum.NON_SECURED_COMM_REQUESTED);
            // The login bytes from the ping become the operation's response data.
            WebSensor2LoginResponseData responseDataTmp = new WebSensor2LoginResponseData();
            responseDataTmp.LogUser = responseDat.Value.logUser;
            responseDataTmp.UserR = responseDat.Value.userR;
            SetOpSuccDone(responseDataTmp);
        }
    }
}
