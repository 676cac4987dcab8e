using System;

using Melvitia.CommunicationLibrary.Protocols;

namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
    public class RSLoggerProtocolResponse : Response
    {
        public RSLoggerProtocolResponse()
        {
            // Error-response checking and retries on error or unexpected responses are enabled for
            // this protocol.
            this.Packet = new RSLoggerResponsePacket();
            PerformErrorResponseCheck = true;
            RepeatAttemptIfErrorResponseDetected = true;
            // Response code 2 is the only code listed for a repeated attempt.
            ErrorResponseRepeatForResponseCodes = new byte[] { 2 };
            RepeatAttemptIfUnexpectedResponseDetected = true;
        }

        /// <summary>
        /// Created once in the constructor and never replaced by this class.
        /// </summary>
        public RSLoggerResponsePacket Packet { get; private set; }

        /// <summary>
        /// Request property which is required for packet parsing in the RS-Loggers protocol
        /// </summary>
        public byte RequestCommandCode { get; set; }

        /// <summary>
        /// Request property which is required for packet parsing in the RS-Loggers protocol
        /// </summary>
        public byte RequestByte3 { get; set; }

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
