/*
 * Abstract common base for the MspBootloader request and response packets; it adds nothing to
 * Packet.
 */
namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
  public abstract class MspBootloaderPacket : Packet
  {
    protected MspBootloaderPacket ()
    {
    }
  }
}
