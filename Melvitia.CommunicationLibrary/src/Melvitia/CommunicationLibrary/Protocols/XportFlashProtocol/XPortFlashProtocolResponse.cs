/*
 * Response for the XPort flash protocol. It starts with an empty XPortFlashResponsePacket and has
 * settable RequestJob and RequestArea values. ToDebugString appends a "Packet:" section with the
 * indented packet dump to the base dump.
 */
using System;
using System.Text;

using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
    public class XPortFlashProtocolResponse : Response
    {
        public XPortFlashProtocolResponse()
        {
            this.Packet = new XPortFlashResponsePacket();
            // All error-response checking and retrying is switched off here, whereas
            // RSLoggerProtocolResponse turns these on and lists response code 2 for repeats.
            PerformErrorResponseCheck = false;
            RepeatAttemptIfErrorResponseDetected = false;
            ErrorResponseRepeatForResponseCodes = null;
            RepeatAttemptIfUnexpectedResponseDetected = false;
        }

        /// <summary>
        /// Response data packet
        /// </summary>
        public XPortFlashResponsePacket Packet { get; private set; }

        public Job RequestJob { get; set; }

        public AreaEnum RequestArea { get; set; }

        /// <summary>
        /// Used for debugging to get the object state
        /// </summary>
        /// <returns>String containing the actual object state</returns>
        public override string ToDebugString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(base.ToDebugString());
            sb.AppendLine("Packet:").AppendLine();
            Melvitia.StringUtils.StringHelper.AppendWithIndent(this.Packet.ToDebugString(), sb);
            return sb.ToString();
        }
    }
}
