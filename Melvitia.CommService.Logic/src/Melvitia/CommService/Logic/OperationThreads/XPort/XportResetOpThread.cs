/*
 * Sends an XPort reset once for each protocol version and completes the operation only if every
 * reset succeeds.
 */
using System;
using Melvitia.CommService.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Logic.OperationThreads.XPort
{
    public class XportResetOpThread : XPortOpThread
    {
        public XportResetOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }
        protected override string GetThreadName()
        {
            return "XportReset";
        }

        /// <summary>
        /// A reset needs no input, so null request data is accepted.
        /// </summary>
        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {
            Command cmd;
            // Enum.GetValues gives the versions in the order of their underlying values; the first
            // failure ends the operation as failed.
            foreach(CommunicationLibraryCommon.Protocols.XPortFlashProtocol.VersionEnum v in Enum.GetValues(typeof(CommunicationLibraryCommon.Protocols.XPortFlashProtocol.VersionEnum)))
            {
                cmd = CreateResetCmd(v);
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                    return;
            }
            SetOpSuccDone();
        }

    }
}
