/*
 * ULogger protocol with only a constructor, which forwards communication and configuration to
 * BeltevoProtocolWithPN, so every send, receive and check is the inherited one.
 */
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol
{
    public class ULoggerProtocol : BeltevoProtocolWithPN
    {
        public ULoggerProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }
    }
}
