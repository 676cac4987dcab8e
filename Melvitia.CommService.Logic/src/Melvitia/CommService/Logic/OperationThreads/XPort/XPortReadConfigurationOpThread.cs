/*
 * Reads one configuration area from an XPort device and returns its raw bytes as the operation's
 * response. A failed read or termination ends Body, with the error already recorded on the
 * operation.
 */
using System;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.XPort;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol;
namespace Melvitia.CommService.Logic.OperationThreads.XPort
{
    public class XPortReadConfigurationOpThread : XPortOpThread
    {
        public XPortReadConfigurationOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "XPortReadConfiguration";
        }
        protected override Type GetOpRequestDataType()
        {
            return typeof(XPortReadConfRequestData);
        }

        /// <summary>
        /// The `as` cast cannot yield null here, since GetRequestDataFromOp has already checked the
        /// type.
        /// </summary>
        private XPortReadConfRequestData RequestData { get { return (requestData as XPortReadConfRequestData); } }

        protected override void Body()
        {
            Command cmd = CreateReadConfCmd(RequestData.Area);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;
            // The response packet's data bytes become the operation's result.
            XPortReadConfResponseData responseData = new XPortReadConfResponseData()
            {
                Data = (cmd.Response as XPortFlashProtocolResponse).Packet.Data
            };
            SetOpSuccDone(responseData);
        }
    }
}
