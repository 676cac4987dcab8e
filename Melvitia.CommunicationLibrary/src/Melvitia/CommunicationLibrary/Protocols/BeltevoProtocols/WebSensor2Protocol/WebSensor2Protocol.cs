/*
 * The WebSensor2 protocol class runs on the packet-number base and lists this device's command
 * codes. The ping code 0x01 sits separately in the request and response enums. The response uses
 * the same 0x8A and 0x82 repeat codes as the other WithPN devices.
 */
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol
{
    public class WebSensor2Protocol : BeltevoProtocolWithPN
    {
        /// <summary>
        /// Command codes of the WebSensor2 besides the ping (WebSensor2ProtocolRequest.CommandCodeEnum.PING).
        /// </summary>
        public enum RequestCmdCode : byte
        {
            /// <summary>
            /// The values are raw command bytes, so a cast to byte gives the command code to put in
            /// a request.
            /// </summary>
            CommSecurityLogin = 0x02,
            ReadConfiguration = 0x13,
            ReadCurrentDevStates = 0x20,
            ReadCurrentMeasuredData = 0x21
        }

        public WebSensor2Protocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }
    }

    public class WebSensor2ProtocolResponse : BeltevoProtocolWithPNResponse
    {
        public enum CommandCodeEnum : byte
        {
            PING = 0x01
        }

        public WebSensor2ProtocolResponse()
        {
            // Same pair as the Multilogger, ULogger and SGX responses.
            ErrorResponseRepeatForResponseCodes = new byte[] { 0x8A, 0x82 };
        }
    }
}
