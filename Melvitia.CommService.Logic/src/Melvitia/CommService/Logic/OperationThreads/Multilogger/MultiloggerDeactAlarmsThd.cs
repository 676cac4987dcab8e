/*
 * Deactivates alarms on a Multilogger. The request's Switch picks a four-byte sub-address, and its
 * Pin is sent as data with the most significant byte first. One OK-response command is sent; a
 * true result from the wait ends Body without reporting success, otherwise the operation is marked
 * done.
 */
using System;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
    /// <summary>
    /// Třída pro deaktivaci alarmů v Multiloggeru.
    /// </summary>
    public class MultiloggerDeactAlarmsThd : MultiloggerOpThread
    {
        public MultiloggerDeactAlarmsThd(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        MultiloggerDeactAlarmsRequestData RequestData
        {
            get
            {
                return (MultiloggerDeactAlarmsRequestData)requestData;
            }
        }
        protected override Type GetOpRequestDataType()
        {
            return typeof(MultiloggerDeactAlarmsRequestData);
        }

        protected override string GetThreadName()
        {
            return "DeactAlarms";
        }

        protected override void Body()
        {
            /* prevod parametru switch requestdat na data v poli bytu pro cmd */
            byte[] param0 = null;
            // Only NoSwitch and Switch are accepted; any other value throws
            // InvalidOperationException before anything is sent.
            switch (RequestData.Switch)
            {
                case MultiloggerDeactAlarmSwitchEnum.NoSwitch:
                    param0 = new byte[] { 0, 0, 0, 0 };
                    break;
                case MultiloggerDeactAlarmSwitchEnum.Switch:
                    param0 = new byte[] { 0, 0, 0, 1 };
                    break;
                default:
                    throw new InvalidOperationException("DeactAlarmsThd.Body: unexpected RequestData.Switch value");
            }

            /* fetching Pin parameter */
            byte[] param1 = BitConverter.GetBytes(RequestData.Pin);
            /* reverse order if needed (big -> little endian) */
            if (BitConverter.IsLittleEndian)
            {
                // GetBytes yields host byte order, so on little-endian hosts the bytes are
                // reversed to put the most significant first. For example, a 32-bit Pin 0x000004D2
                // becomes D2 04 00 00 and goes out as 00 00 04 D2. The buffer length follows Pin's
                // type.
                Array.Reverse(param1);
            }

            /* priprava a odeslani dotazu */
            Command cmd = CreateCmdForOkResponse((byte)(MultiloggerProtocolCommandCodeEnum.DeactAlarms), param0, param1);

            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            SetOpSuccDone();
        }
    }
}
