/*
 * SgxSensor protocol with no members beyond its constructor, which passes communication and
 * configuration to BeltevoProtocolWithPN; all behaviour comes from there.
 */
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol
{
    public class SgxSensorProtocol : BeltevoProtocolWithPN
    {
        public SgxSensorProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }
    }
}
