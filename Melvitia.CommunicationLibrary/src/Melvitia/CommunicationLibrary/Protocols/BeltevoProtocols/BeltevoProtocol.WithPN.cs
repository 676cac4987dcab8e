/*
 * Defines a Beltevo packet variant whose second byte carries a packet number, the request that
 * builds it, and the builder that maps that byte onto the packet. The request stores a new packet
 * in the inherited packet field. The builder's SetSecondByte and GetSecondByte read and write
 * PacketNumber, so any packet handed to them must be a BeltevoProtocolWithPNPacket.
 */
using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    public class BeltevoProtocolWithPNRequest : BeltevoProtocolRequest
    {
        public BeltevoProtocolWithPNRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data)
        {
            // PacketNumber is not a constructor argument, so it stays 0 until something assigns
            // it.
            packet = new BeltevoProtocolWithPNPacket(sender, commandCode, subAddress, data);
        }

        public override string ToDebugString()
        {
            // Adds nothing to the base output.
            return base.ToDebugString();
        }
    }

    public class BeltevoProtocolWithPNPacket : BeltevoProtocolPacket
    {
        public byte PacketNumber { get; set; }

        public BeltevoProtocolWithPNPacket(byte sender, byte commandCode, byte[] subAddress, byte[] data)
            : base(sender, commandCode, subAddress, data)
        {
        }

        public BeltevoProtocolWithPNPacket()
        {
        }

        public override string ToString()
        {
            // Data is shown as dashed hex, or as the words "null" or "empty"; for example, bytes
            // 0x01 and 0x0A print as "01-0A".
            return string.Format("ExpectedPacketLength: {0}\n" +
                                 "Sender: {1}\n" +
                                 "PacketNumber: {2}\n" +
                                 "CommandCode:{3}\n" +
                                 "SubAddress: {4}\n" +
                                 "Data:{5}\n",
                ExpectedPacketLength, 
                Sender,
                PacketNumber,
                CommandCode,
                BitConverter.ToString(SubAddress),
                Data != null && Data.Length > 0 ?  BitConverter.ToString(Data) : (Data == null ? "null" : "empty" ));
        }

        public override string ToDebugString()
        {
            StringBuilder debugString = new StringBuilder(base.ToDebugString());
            // The packet number is appended after whatever the base debug text already holds.
            debugString.AppendLine(string.Format("PacketNumber: {0}",PacketNumber));
            return debugString.ToString();
        }
    }


    public class BeltevoProtocolsWithPNPacketBuilder : BeltevoProtocolsPacketBuilder
    {
        protected override void SetSecondByte(BeltevoProtocolPacket packet, byte value)
        {
            // Rejects a base packet or any other subclass with an ArgumentException that has no
            // message, because only this type has PacketNumber.
            if (!(packet is BeltevoProtocolWithPNPacket))
            {
                throw new ArgumentException();
            }

            ((BeltevoProtocolWithPNPacket) packet).PacketNumber = value;
        }
        protected override byte GetSecondByte(BeltevoProtocolPacket packet)
        {
            if (!(packet is BeltevoProtocolWithPNPacket))
            {
                throw new ArgumentException();
            }

            // Same type rule as the setter, so reading and writing stay symmetric.
            return ((BeltevoProtocolWithPNPacket)packet).PacketNumber;
        }
    }
}
