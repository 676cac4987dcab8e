/*
 * Request type for the LoraSensorProtocol namespace; its constructor passes sender, command code,
 * sub-address and data unchanged to the base request.
 */
namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol
{
  public class LoraSensorProtocolRequest : BeltevoProtocolWithPNRequest
  {
    public LoraSensorProtocolRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data)
      : base(sender, commandCode, subAddress, data)
    {
    }
  }
}
