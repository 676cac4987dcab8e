/*
 * Abstract common base for Commeter packets such as CommeterRequestPacket; it adds nothing to
 * Packet.
 */
namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
  public abstract class CommeterPacket : Packet
  {
    protected CommeterPacket ()
    {
    }
  }
}
