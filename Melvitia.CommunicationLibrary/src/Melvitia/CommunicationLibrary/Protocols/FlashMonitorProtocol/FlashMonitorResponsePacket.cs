/*
 * Response packet with no fields of its own; its debug text is exactly the base Packet's.
 */
namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
  public class FlashMonitorResponsePacket : FlashMonitorPacket
  {
    public override string ToDebugString()
    {
      return base.ToDebugString();
    }
  }
}
