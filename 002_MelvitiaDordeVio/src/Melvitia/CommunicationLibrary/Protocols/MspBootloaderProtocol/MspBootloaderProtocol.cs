using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
    /// <summary>
    /// MSP430 bootloader (BSL) protocol: the request's bytes are sent as they are; the answer is the
    /// ExpectedReceiveDataLength bytes that follow (none when 0) and must start with ExpectedReceiveDataPrefix.
    /// </summary>
    public class MspBootloaderProtocol : Protocol
    {
        private readonly MspBootloaderPacketBuilder packetBuilder = new MspBootloaderPacketBuilder();

        public MspBootloaderProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }

        private MspBootloaderProtocolConfiguration Conf
        {
            get { return (MspBootloaderProtocolConfiguration)Configuration; }
        }

        public override void Send(Request request)
        {
            MspBootloaderRequestPacket packet = ((MspBootloaderProtocolRequest)request).Packet;
            packetBuilder.BuildPacket(packet);
            WritePacket(packet.RawPacket);
        }

        public override void AfterSendHandler(Request request, Response response)
        {
            MspBootloaderProtocolResponse resp = (MspBootloaderProtocolResponse)response;
            resp.ExpectedReceiveDataPrefix = ((MspBootloaderProtocolRequest)request).ExpectedReceiveDataPrefix;
            resp.ExpectedReceiveDataLength = ((MspBootloaderProtocolRequest)request).ExpectedReceiveDataLength;
        }

        public override void Receive(Response response)
        {
            MspBootloaderProtocolResponse resp = (MspBootloaderProtocolResponse)response;
            resp.Packet.RawPacket = ReadBytes(resp.ExpectedReceiveDataLength, Conf.FirstCharToCharTimeout, Conf.ChartToCharTimeout);
        }

        public override void CheckIfResponseExpected(Response response)
        {
            MspBootloaderProtocolResponse resp = (MspBootloaderProtocolResponse)response;
            CheckAnswerPrefix(resp.Packet.RawPacket, resp.ExpectedReceiveDataPrefix, "Bootloader");
        }
    }
}
