/*
 * Clears counters and, optionally, min/max values on a Multilogger by turning the request's Switch
 * and channel mask into one OK-response command. The Switch choice becomes a four-byte sub-address
 * and the mask becomes two bytes of data. A true result from the wait ends Body without reporting
 * success; otherwise the operation is marked done.
 */
using System;
using System.Linq;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
    public class MultiloggerClearCounterAndMinMaxValuesThd : MultiloggerOpThread
    {
        public MultiloggerClearCounterAndMinMaxValuesThd(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        { }

        MultiloggerClearCounterAndMinMaxValuesRequestData RequestData
        {
            get
            {
                return (MultiloggerClearCounterAndMinMaxValuesRequestData)requestData;
            }
        }
        protected override Type GetOpRequestDataType()
        {
            return typeof(MultiloggerClearCounterAndMinMaxValuesRequestData);
        }

        protected override string GetThreadName()
        {
            return "ClearCounterAndMinMaxValues";
        }

        protected override void Body()
        {
            /* prevod parametru switch requestdat na data v poli bytu pro cmd */
            byte[] param0 = null;
            // Any Switch value other than the two listed throws InvalidOperationException before
            // anything is sent, so a new enum member must be handled here.
            switch (RequestData.Switch)
            {
                case MultiloggerClearCounterAndMinMaxSwitchEnum.NoSwitch:
                    param0 = new byte[] { 0, 0, 0, 0 };
                    break;
                case MultiloggerClearCounterAndMinMaxSwitchEnum.Switch:
                    param0 = new byte[] { 0, 0, 0, 1 };
                    break;
                default:
                    throw new InvalidOperationException("ClearCounterAndMinMaxValuesThd.Body: unexpected RequestData.Switch value");
            }

            /* fetching ClearMinMaxChannelsMask parameter */
            byte[] param1 = new byte[2] { 0, 0 };
            // With NoSwitch the data stays two zero bytes and the mask is ignored.
            if (RequestData.Switch == MultiloggerClearCounterAndMinMaxSwitchEnum.Switch)
            {
                RequestData.ClearMinMaxChannelsMask.CopyTo(param1, 0);
                // The copied mask's byte order is swapped before sending, e.g. {0x01, 0x80} is
                // sent as {0x80, 0x01}.
                Array.Reverse(param1);
            }

            /* priprava a odeslani dotazu */
            Command cmd = CreateCmdForOkResponse((byte)(MultiloggerProtocolCommandCodeEnum.ClearCounterAndMinMaxValues), param0, param1);

            // The command carries param0 as its sub-address and param1 as its data, in the
            // standard command group.
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            SetOpSuccDone();
        }
    }
}
