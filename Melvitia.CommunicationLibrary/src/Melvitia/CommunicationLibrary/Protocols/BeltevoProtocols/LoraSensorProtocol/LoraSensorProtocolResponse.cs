/*
 * Response type whose only change to its base is setting ErrorResponseRepeatForResponseCodes to
 * 0x8A and 0x82.
 */
namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol
{
  public class LoraSensorProtocolResponse : BeltevoProtocolWithPNResponse
  {
    public LoraSensorProtocolResponse()
    {
      ErrorResponseRepeatForResponseCodes = new byte[]{0x8A, 0x82};
    }
  }
}
