/*
 * Writes a configuration area to an XPort device, with an optional reset after the write, and
 * completes the operation with no response data.
 */
using System;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.XPort;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Logic.OperationThreads.XPort
{
    public class XPortWriteConfigurationOpThread : XPortOpThread
    {
        public XPortWriteConfigurationOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }
        protected override string GetThreadName()
        {
            return "XPortWriteConfiguration";
        }
        protected override Type GetOpRequestDataType()
        {
            return typeof(XPortWriteConfRequestData);
        }

        private XPortWriteConfRequestData RequestData { get { return (requestData as XPortWriteConfRequestData); } }

        protected override void Body()
        {
            Command cmd = CreateWriteConfCmd(RequestData.Area, RequestData.Data, RequestData.ResetRequested);
            // A failed write, which is already recorded on the operation, or termination skips the
            // success step.
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;
            SetOpSuccDone();
        }
    }
}
