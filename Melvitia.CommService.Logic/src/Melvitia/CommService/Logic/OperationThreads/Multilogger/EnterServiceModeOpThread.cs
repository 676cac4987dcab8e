/*
 * Sends the EnterService command to a Multilogger with a nine-byte payload built from the NB bytes
 * of the last ping reply, and marks the operation done when the device answers OK. Request data
 * may be null.
 */
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Common.OperationThreads;
using BeltevoConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts;


namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
    public class EnterServiceModeOpThread : MultiloggerOpThread
    {
        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        public EnterServiceModeOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        { }

        protected override void Body()
        {
            // Body reads LastStartCommResponseData, which only StartComm assigns, so a ping must
            // have succeeded first. NB needs at least eight entries for the loop below.
            byte[] data = new byte[9];

            Command cmd;

            for (int i = 0; i < 8; i++)
            {
                // Each of the first eight NB bytes is XORed with 0xA3, e.g. 0x10 becomes 0xB3.
                data[i] = (byte)(LastStartCommResponseData.NB[i] ^ 0xA3);
            }

            data[8] = (byte)1;

            cmd = CreateCmdForOkResponse((byte)(MultiloggerProtocolCommandCodeEnum.EnterService), BeltevoConsts.ADDRESS_ZERO, data);

            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            SetOpSuccDone();
        }

        protected override string GetThreadName()
        {
            return "EnterServiceMode";
        }
    }
}
