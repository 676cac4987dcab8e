using Melvitia.CommunicationLibrary.Configurations;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MS6_55Protocol
{
    /// <summary>
    /// Send and receive of the MS6-55 protocol: Beltevo frames whose second byte is the RS485 address
    /// (see BeltevoProtocolsPacketBuilder), received with the Beltevo timeouts.
    /// </summary>
    public partial class MS6_55Protocol
    {
        private readonly MS6_55PacketBuilder packetBuilder = new MS6_55PacketBuilder();

        public override void Send(Request request)
        {
            BeltevoProtocolPacket packet = ((MS6_55ProtocolRequest)request).Packet;
            packetBuilder.BuildPacket(packet);
            // No packet number is assigned. The second byte comes from the packet itself, as set
            // by MS6_55PacketBuilder.
            WritePacket(packet.CobsEncodedRawPacket);
        }

        public override void Receive(Response response)
        {
            BeltevoProtocolPacket packet = ((MS6_55ProtocolResponse)response).Packet;
            // Configuration must be a BeltevoProtocolWithPNConfiguration, or this cast throws.
            packet.CobsEncodedRawPacket = BeltevoFrameReceiver.Receive(this, (BeltevoProtocolWithPNConfiguration)Configuration);
            // The first valid frame is taken as the answer; there is no packet number check or
            // skipping.
            packetBuilder.ParsePacket(packet);
        }
    }
}
