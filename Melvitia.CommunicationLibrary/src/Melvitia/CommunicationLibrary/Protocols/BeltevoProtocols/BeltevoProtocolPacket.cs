/*
 * Defines the Beltevo request, response and packet types. The request and response each wrap one
 * BeltevoProtocolPacket, kept in a protected field that only derived classes can assign and
 * exposed read-only through Packet. Their ToDebugString writes a "Packet:" line and then the
 * packet's own dump indented beneath it. The packet holds a sender, a command code, a four-byte
 * sub-address, a data payload, an encoded raw form and an expected length. Both of its
 * constructors leave the sub-address and data non-null.
 */
using System;
using System.Text;

using Melvitia.CommunicationLibrary.Protocols;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Nothing in this class assigns packet, so a derived class has to set it before Packet or
    /// ToDebugString is used.
    /// </summary>
    public abstract class BeltevoProtocolRequest : Request
    {
        /// <summary>
        /// Packet
        /// </summary>
        protected BeltevoProtocolPacket packet;

        /// <summary>
        /// Packet getter
        /// </summary>
        public BeltevoProtocolPacket Packet { get { return packet; } }

        /// <summary>
        /// Return all parameters as a debugging string
        /// </summary>
        /// <returns>Return all parameters as a debugging string</returns>
        public override string ToDebugString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("Packet:").AppendLine();
            Melvitia.StringUtils.StringHelper.AppendWithIndent(packet.ToDebugString(), sb);
            return sb.ToString();
        }
    }

    /// <summary>
    /// Beltevo response
    /// </summary>
    public abstract class BeltevoProtocolResponse : Response
    {
        /// <summary>
        /// Packet
        /// </summary>
        protected BeltevoProtocolPacket packet;
        
        /// <summary>
        /// Ctor
        /// </summary>
        public BeltevoProtocolResponse() : base ()
        {

        }

        /// <summary>
        /// Packet getter
        /// </summary>
        public BeltevoProtocolPacket Packet { get { return packet; } }

        /// <summary>
        /// Return all parameters as a debugging string
        /// </summary>
        /// <returns>Return all parameters as a debugging string</returns>
        public override string ToDebugString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("Packet:").AppendLine();
            Melvitia.StringUtils.StringHelper.AppendWithIndent(packet.ToDebugString(), sb);
            return sb.ToString();
        }
    }

    public abstract class BeltevoProtocolPacket : Packet
    {
        private byte[] subAddress;

        /// <summary>
        /// A null subAddress becomes four zero bytes and null data becomes an empty array. A
        /// non-null subAddress of any other length, for example a 3-byte array, throws before any
        /// property is set.
        /// </summary>
        public BeltevoProtocolPacket(byte sender, byte commandCode, byte[] subAddress, byte[] data)
        {
            if (subAddress == null)
            {
                subAddress = new byte[4];
            }
            if (data == null)
            {
                data = new byte[0];
            }
            if (subAddress.Length != 4)
            {
                throw new ArgumentOutOfRangeException("Array length of parameter subAdrress must be 4.");
            }
            this.Sender = sender;
            this.CommandCode = commandCode;
            // Stores the caller's array itself, so later writes by the caller into that array show
            // up in the packet.
            this.subAddress = subAddress;
            this.Data = data;
        }

        /// <summary>
        /// Leaves Sender and CommandCode at 0, with the same zero sub-address and empty data that
        /// the other constructor substitutes for null.
        /// </summary>
        public BeltevoProtocolPacket()
        {
            this.subAddress = new byte[4];
            this.Data = new byte[0];
        }

        public byte[] CobsEncodedRawPacket { get; set; }

        public byte Sender { get; set; }

        /// <summary>
        /// CommandCode defines the type of the request and also properties of the packet itself.
        /// </summary>
        public byte CommandCode { get; set; }

        public byte[] SubAddress { get { return subAddress; } }

        public byte[] Data { get; set; }

        public int ExpectedPacketLength { get; set; }

        /// <summary>
        /// Debug
        /// </summary>
        public override string ToDebugString()
        {
            // Starts from the base Packet dump and appends one line per field. Byte arrays are
            // shown as dash-separated hex through BitConverter.ToString, for example {0x01, 0xAB}
            // as 01-AB, and null arrays as NULL.
            StringBuilder sb = new StringBuilder(base.ToDebugString());
            sb.AppendLine(String.Format("CobsEncodedRawPacket: {0}", (CobsEncodedRawPacket != null ? BitConverter.ToString(CobsEncodedRawPacket) : "NULL")));
            sb.AppendLine(String.Format("CobsEncodedRawPacket.Length: {0}", (CobsEncodedRawPacket != null ? CobsEncodedRawPacket.Length.ToString() : "NULL")));
            sb.AppendLine(String.Format("Sender: {0}", this.Sender));
            sb.AppendLine(String.Format("CommandCode: {0}", this.CommandCode));
            sb.AppendLine(String.Format("subAddress: {0}", (subAddress != null ? BitConverter.ToString(subAddress) : "NULL")));
            sb.AppendLine(String.Format("Data: {0}", (Data != null ? BitConverter.ToString(Data) : "NULL")));
            return sb.ToString();
        }
    }
}
