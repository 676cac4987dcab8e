/*
 * Multilogger protocol with nothing of its own: the constructor hands communication and
 * configuration to BeltevoProtocolWithPN, from which every behaviour is inherited.
 */
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol
{
    public class MultiloggerProtocol : BeltevoProtocolWithPN
    {
        public MultiloggerProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }
    }
}
