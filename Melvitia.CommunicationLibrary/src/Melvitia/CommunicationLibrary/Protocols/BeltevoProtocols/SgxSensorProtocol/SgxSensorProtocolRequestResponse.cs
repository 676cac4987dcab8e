/*
 * SGX sensor request and response built on the packet-number variant. The request adds nothing,
 * and the response only sets its repeat codes to 0x8A and 0x82.
 */
namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol
{
    public class SgxSensorProtocolRequest : BeltevoProtocolWithPNRequest
    {
        public SgxSensorProtocolRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data) 
            : base(sender, commandCode, subAddress, data)
        {
        }
    }

    public class SgxSensorProtocolResponse : BeltevoProtocolWithPNResponse
    {
        public SgxSensorProtocolResponse() : base()
        {
            ErrorResponseRepeatForResponseCodes = new byte[] { 0x8A, 0x82 };
        }
    }

}
