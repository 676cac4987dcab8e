/*
 * The WebSensor2 request forwards everything to the packet-number base and declares only the ping
 * command code, 0x01.
 */
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol
{
    public class WebSensor2ProtocolRequest : BeltevoProtocolWithPNRequest
    {
        public enum CommandCodeEnum : byte { PING = 0x01 }

        public WebSensor2ProtocolRequest(byte sender, byte commandCode, byte[] subAddress, byte[] data) 
            : base(sender, commandCode, subAddress, data)
        {
        }
    }
}
