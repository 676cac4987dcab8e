using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Consts = Melvitia.CommunicationLibraryCommon.Protocols.Consts;
using BeltevoConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
    /// <summary>
    /// ping jediného devceu (spojeni probehne komunikacni vrtvou)
    /// - startovani komunikace se samo nevola
    /// </summary>
    public class MultiloggerPingOpThread : MultiloggerOpThread
    {
        public MultiloggerPingOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Ping uses no request data, so a null request is accepted.
        /// </summary>
        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        /// <summary>
        /// Ping must not start communication first. It sends the command directly, and the
        /// communication layer makes the connection.
        /// </summary>
        protected override bool IsAutoStartCommNeeded()
        {
            return false;
        }

        protected override void Body()
        {


            /* definice promennych */
            Command cmd = new Command(base.OperationId, base.DeviceIdent, new MultiloggerProtocolRequest(
                (byte)MultiloggerProtocolBasicCommandCodesEnum.StdCmd, (byte)MultiloggerProtocolCommandCodeEnum.Ping, BeltevoConsts.ADDRESS_ZERO, Consts.DATA_EMPTY, MultiloggerProtocolCmdGroupEnum.Std),
                new MultiloggerProtocolResponse());

            // The expected response parameters (Ping code, address zero, 56) must be attached
            // before sending, so the response can be matched to this command.
            MultiloggerOpThread.EnterExpectedResponseParsToCmd(cmd, (byte)(MultiloggerProtocolCommandCodeEnum.Ping), BeltevoConsts.ADDRESS_ZERO, 56);


            /* priprava a odeslani dotazu */

            if (Terminated)
                return;

            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            // The Ping response packet data is passed on to the client as it stands. This runs
            // only after the command has succeeded.
            MultiloggerPingResponseData responseData = new MultiloggerPingResponseData(((MultiloggerProtocolResponse)cmd.Response).Packet.Data);

            /* naplneni informaci o prave probehle operaci do objektu info, ktery bude nasledneji serializovan a poslan zpet klientovi. Ten objekt 
               * je cachovan, a muze se s nim pracovat i po dokonceni tohoto threadu. */
            SetOpSuccDone(responseData);
        }

        protected override string GetThreadName()
        {
            return "MultiloggerPing";
        }
    }
}
