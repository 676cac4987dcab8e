using System;

using Melvitia.CommunicationLibrary.Protocols;

namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
    public class RSLoggerProtocolRequest : Request
    {
        public RSLoggerProtocolRequest(byte commandCode, byte byte1, byte byte2, byte byte3)
        {
            // Only the fields are set here. BuildPacket later allocates or reuses the five-byte
            // RawPacket and fills it from these fields.
            this.Packet = new RSLoggerRequestPacket()
            {
                // RawPacket - has to be computed!
                CommandCode = commandCode,
                Byte1 = byte1,
                Byte2 = byte2,
                Byte3 = byte3
            };
        }

        /// <summary>
        /// The packet instance is fixed at construction, but its fields stay writable.
        /// </summary>
        public RSLoggerRequestPacket Packet { get; private set; }

        /// <summary>
        /// Used for debugging to get the object state
        /// </summary>
        /// <returns>String containing the actual object state</returns>
        public override string ToDebugString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("Packet:").AppendLine();
            Melvitia.StringUtils.StringHelper.AppendWithIndent(this.Packet.ToDebugString(), sb);
            return sb.ToString();
        }
    }
}
