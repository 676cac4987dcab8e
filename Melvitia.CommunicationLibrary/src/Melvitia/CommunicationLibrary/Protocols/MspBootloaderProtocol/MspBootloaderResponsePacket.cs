/*
 * Response packet with no fields of its own; its debug text is the base Packet's unchanged.
 */
namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
  public class MspBootloaderResponsePacket : MspBootloaderPacket
  {
    public override string ToDebugString ()
    {
      return base.ToDebugString();
    }
  }
}
