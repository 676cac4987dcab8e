using System;
using System.Text;

using Melvitia.CommunicationLibrary.Protocols;

namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
    // RSLoggerPacket ---------------------------------------------------------------------

    /// <summary>
    /// Represents an base class for both request and response packet
    /// </summary>
    public abstract class RSLoggerPacket : Packet
    {
    }

    // RSLoggerRequestPacket ---------------------------------------------------------------

    /// <summary>
    /// Represents a request packet in the RS-Loggers packet format
    /// </summary>
    public class RSLoggerRequestPacket : RSLoggerPacket
    {
        /// <summary>
        /// Specification of the command code. Must not be null.
        /// </summary>
        public byte CommandCode { get; set; }

        /// <summary>
        /// 1st byte within the packet body. Must not be null.
        /// </summary>
        public byte Byte1 { get; set; }

        /// <summary>
        /// 2nd byte within the packet body. Must not be null.
        /// </summary>
        public byte Byte2 { get; set; }

        /// <summary>
        /// 3rd byte within the packet body. Must not be null.
        /// </summary>
        public byte Byte3 { get; set; }

        /// <summary>
        /// Used for debugging to get the object state
        /// </summary>
        /// <returns>String containing the actual object state</returns>
        public override string ToDebugString()
        {
            // Fields are listed in wire order. RSLoggerPacketBuilder writes CommandCode, Byte1,
            // Byte2 and Byte3 as raw bytes 0 to 3, then their checksum as byte 4.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(base.ToDebugString())
                .AppendLine();
            // Single bytes print in decimal here, while byte arrays elsewhere print as hyphenated
            // hex.
            sb.AppendLine(String.Format("CommandCode: {0}", CommandCode));
            sb.AppendLine(String.Format("Byte1: {0}", Byte1));
            sb.AppendLine(String.Format("Byte2: {0}", Byte2));
            sb.AppendLine(String.Format("Byte3: {0}", Byte3));
            return sb.ToString();
        }
    }

    // RSLoggerResponsePacket ---------------------------------------------------------------

    public class RSLoggerResponsePacket : RSLoggerPacket
    {
        /// <summary>
        /// 1st byte within the packet body. Not null.
        /// </summary>
        public byte CommandCode { get; set; }

        /// <summary>
        /// Status byte
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        /// Returned data
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Used for debugging to get the object state
        /// </summary>
        /// <returns>String containing the actual object state</returns>
        public override string ToDebugString()
        {
            // Unlike the request's ToDebugString, no blank line is added between the base text and
            // these fields.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(base.ToDebugString());
            sb.AppendLine(String.Format("CommandCode: {0}", CommandCode));
            sb.AppendLine(String.Format("Status: {0}", Status));
            // Data has no default and may be null. It prints as NULL rather than throwing.
            sb.AppendLine(String.Format("Data: {0}", (Data != null ? BitConverter.ToString(Data) : "NULL")));
            return sb.ToString();
        }
    }
}
