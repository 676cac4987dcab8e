/*
 * Adds Multilogger specifics to the packet-number variant. The request records a command group
 * that appears only in its debug text. The response sets its repeat-response codes to 0x8A and
 * 0x82.
 */
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol
{
    public class MultiloggerProtocolRequest : BeltevoProtocolWithPNRequest
    {
        /// <summary>
        /// Set once in the constructor; there is no setter.
        /// </summary>
        private MultiloggerProtocolCmdGroupEnum cmdGroup;
        public MultiloggerProtocolCmdGroupEnum CmdGroup
        {
            get { return cmdGroup; }
        }

        public MultiloggerProtocolRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data, MultiloggerProtocolCmdGroupEnum cmdGroup)
            : base(sender, commandCode, subAddress, data)
        {
            this.cmdGroup = cmdGroup;
        }

        public override string ToDebugString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToDebugString());
            // The group is listed after the packet number that the base debug text already holds.
            stringBuilder.AppendLine(string.Format("cmdGroup: {0}",cmdGroup));
            return stringBuilder.ToString();
        }
    }

    public class MultiloggerProtocolResponse : BeltevoProtocolWithPNResponse
    {
        public MultiloggerProtocolResponse()
        {
            // Replaces any value the base set with the pair 0x8A and 0x82.
            ErrorResponseRepeatForResponseCodes = new byte[]{0x8A, 0x82};
        }
    }
    
}
