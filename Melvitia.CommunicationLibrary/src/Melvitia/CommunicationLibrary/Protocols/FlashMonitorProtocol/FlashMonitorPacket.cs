/*
 * Abstract common base for the FlashMonitor request and response packets; it adds nothing to
 * Packet.
 */
namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
  public abstract class FlashMonitorPacket : Packet
  {
    protected FlashMonitorPacket()
    {
    }
  }
}
