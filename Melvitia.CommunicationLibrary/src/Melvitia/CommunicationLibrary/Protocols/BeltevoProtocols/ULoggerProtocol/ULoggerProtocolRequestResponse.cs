/*
 * ULogger request and response on the packet-number variant. The request only forwards its
 * arguments, and the response sets its repeat codes to 0x8A and 0x82, like the other WithPN
 * responses.
 */
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol
{
    public class ULoggerProtocolRequest : BeltevoProtocolWithPNRequest
    {
        public ULoggerProtocolRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data) 
            : base(sender, commandCode, subAddress, data)
        {
        }
    }

    public class ULoggerProtocolResponse : BeltevoProtocolWithPNResponse
    {
        public ULoggerProtocolResponse()
        {
            ErrorResponseRepeatForResponseCodes = new byte[] { 0x8A, 0x82 };
        }
    }
}
