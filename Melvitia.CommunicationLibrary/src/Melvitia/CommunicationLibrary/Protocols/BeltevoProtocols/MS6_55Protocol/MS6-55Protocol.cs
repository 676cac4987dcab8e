/*
 * Supports the MS6_55 device variant, where the second byte of a Beltevo packet is an RS485
 * address rather than a packet number. MS6_55PacketBuilder routes that byte to and from
 * MS6_55Packet.RS485Address. The request builds a filled packet, and the response starts with an
 * empty one to be filled. The protocol class only forwards its communication and configuration
 * objects to BeltevoProtocol.
 */
using System;
using System.Text;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MS6_55Protocol
{
    /// <summary>
    /// Internal, so only this assembly can pick the RS485 layout for the second byte.
    /// </summary>
    internal class MS6_55PacketBuilder : BeltevoProtocolsPacketBuilder
    {
        protected override void SetSecondByte(BeltevoProtocolPacket packet, byte value)
        {
            // Any packet that is not an MS6_55Packet throws an ArgumentException, since only this
            // type has an RS485Address to set.
            if (!(packet is MS6_55Packet))
            {
                throw new ArgumentException();
            }

            ((MS6_55Packet) packet).RS485Address = value;
        }
        protected override byte GetSecondByte(BeltevoProtocolPacket packet)
        {
            if (!(packet is MS6_55Packet))
            {
                throw new ArgumentException();
            }

            // Mirrors the setter so that an address written on one side is read back on the other.
            return ((MS6_55Packet)packet).RS485Address;
        }
    }

    public partial class MS6_55Protocol : BeltevoProtocol
    {
        public MS6_55Protocol(Communication communication, ProtocolConfigration timeouts) : base(communication, timeouts)
        {
            
        }
    }

    public class MS6_55ProtocolRequest : BeltevoProtocolRequest
    {
        public MS6_55ProtocolRequest(byte sender, byte RS485Address, byte commandCode, byte[] subAddress, byte[] data)
        {
            // Unlike the WithPN request, the address is a constructor argument, so a request never
            // goes out with an unset second byte.
            packet = new MS6_55Packet( sender, RS485Address, commandCode, subAddress, data);
        }
    }

    public class MS6_55ProtocolResponse : BeltevoProtocolResponse
    {
        public MS6_55ProtocolResponse()
        {
            // Starts empty; its fields are presumably assigned later through the builder's
            // setters.
            packet = new MS6_55Packet();
        }
    }

    public class MS6_55Packet : BeltevoProtocolPacket
    {
        public byte RS485Address { get; set; }

        #region PublicMethods

        public MS6_55Packet(byte sender, byte RS485Address, byte commandCode, byte[] subAddress, byte[] data)
            : base(sender, commandCode, subAddress, data)
        {
            // The explicit this is needed because the parameter has the same name as the property.
            this.RS485Address = RS485Address;
        }

        public MS6_55Packet()
        {
        }

        public override string ToString()
        {
            // Uses the same layout as the WithPN packet, with RS485Address in the second slot;
            // Data prints as hex, "null" or "empty".
            return string.Format("ExpectedPacketLength: {0}\n" +
                                 "Sender: {1}\n" +
                                 "RS485Address: {2}\n" +
                                 "CommandCode:{3}\n" +
                                 "SubAddress: {4}\n" +
                                 "Data:{5}\n",
                ExpectedPacketLength, 
                Sender,
                RS485Address,
                CommandCode,
                BitConverter.ToString(SubAddress),
                Data != null && Data.Length > 0 ?  BitConverter.ToString(Data) : (Data == null ? "null" : "empty" ));
        }

        public override string ToDebugString()
        {
            StringBuilder debugString = new StringBuilder(base.ToDebugString());
            // Added after the base debug text.
            debugString.AppendLine(string.Format("RS485Address: {0}",RS485Address));
            return debugString.ToString();
        }

        #endregion
    }
}
