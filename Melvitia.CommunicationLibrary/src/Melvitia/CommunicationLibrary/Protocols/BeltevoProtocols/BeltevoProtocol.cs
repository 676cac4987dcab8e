/*
 * Abstract base for Beltevo protocol implementations; it adds no state or behaviour and hands the
 * communication object and timeout configuration to Protocol.
 */
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Protocols;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    public abstract class BeltevoProtocol : Protocol
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public BeltevoProtocol(Communication communication, Configurations.ProtocolConfigration timeouts)
            : base(communication, timeouts)
        {
        }
    }
}
