/*
 * Sends a single ULogger command with code 0x1D, built from the request's switch value and channel
 * mask. The operation is marked successful only if that command completes without error. The
 * switch value becomes the last byte of a four-byte field whose first three bytes are zero, and
 * the mask is copied into one payload byte.
 */
using System;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommService.Common.OperationThreads.ULogger;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    public class ULoggerClearCounterAndMinMaxValuesThd : ULoggerOpThread
    {
        public ULoggerClearCounterAndMinMaxValuesThd(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        private ULoggerClearCounterAndMinMaxValuesRequestData RequestData => (ULoggerClearCounterAndMinMaxValuesRequestData)requestData;

        protected override Type GetOpRequestDataType()
        {
            return typeof(ULoggerClearCounterAndMinMaxValuesRequestData);
        }

        protected override string GetThreadName()
        {
            return "ULoggerClearCounterAndMinMaxValues";
        }

        protected override void Body()
        {
            byte[] data = null;

            // Each allowed value maps to {0x00, 0x00, 0x00, value}, so ONCE gives {0, 0, 0,
            // (byte)ONCE}. Any other value, including an undefined number cast to the enum,
            // reaches the exception below.
            switch (RequestData.Switch)
            {
                case ULoggerClearCounterAndMinMaxSwitchEnum.NO:
                    data = new byte[] { 0x00, 0x00, 0x00, (byte)ULoggerClearCounterAndMinMaxSwitchEnum.NO };
                    break;
                case ULoggerClearCounterAndMinMaxSwitchEnum.ONCE:
                    data = new byte[] { 0x00, 0x00, 0x00, (byte)ULoggerClearCounterAndMinMaxSwitchEnum.ONCE };
                    break;
                case ULoggerClearCounterAndMinMaxSwitchEnum.CONTINUAL:
                    data = new byte[] { 0x00, 0x00, 0x00, (byte)ULoggerClearCounterAndMinMaxSwitchEnum.CONTINUAL };
                    break;
                default:
                    throw new InvalidOperationException("ClearCounterAndMinMaxValuesThd.Body: unexpected RequestData.Switch value");
            }
            // The command always carries exactly one mask byte, no matter how the request stores
            // the mask.
            byte[] channelsMask = new byte[1];
            RequestData.ChannelsMask.CopyTo(channelsMask, 0);

            // Through the base overload, the four-byte array becomes the sub-address and the mask
            // byte becomes the data, with the fixed client address as sender.
            Command cmd = CreateCmdForOkResponse(0x1D, data, channelsMask);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                //leave if error
                return;

            SetOpSuccDone();
        }
    }
}
