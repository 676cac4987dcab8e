/*
 * Sends flash monitor requests unframed and either reads a fixed-length answer or just waits, in
 * the per-attempt sequence that Protocol describes. AfterSendHandler copies the request settings
 * into the response. Receive and CheckIfResponseExpected then act on those response fields, so
 * AfterSendHandler must run first.
 */
using System.Threading;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
    /// <summary>
    /// Flash monitor protocol: the request's bytes are sent as they are; the answer is the ExpectedReceiveDataLength
    /// bytes that follow (none when 0) and must start with ExpectedReceiveDataPrefix. With SpinwaitInsteadOfCheckingResponse
    /// the protocol only waits SpinwaitMiliseconds and takes no answer.
    /// </summary>
    public class FlashMonitorProtocol : Protocol
    {
        private readonly FlashMonitorPacketBuilder packetBuilder = new FlashMonitorPacketBuilder();

        public FlashMonitorProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }

        private FlashMonitorProtocolConfiguration Conf
        {
            get { return (FlashMonitorProtocolConfiguration)Configuration; }
        }

        public override void Send(Request request)
        {
            FlashMonitorRequestPacket packet = ((FlashMonitorProtocolRequest)request).Packet;
            packetBuilder.BuildPacket(packet);
            WritePacket(packet.RawPacket);
        }

        public override void AfterSendHandler(Request request, Response response)
        {
            ((FlashMonitorProtocolResponse)response).SetFromRequest((FlashMonitorProtocolRequest)request);
        }

        public override void Receive(Response response)
        {
            FlashMonitorProtocolResponse resp = (FlashMonitorProtocolResponse)response;
            if (resp.SpinwaitInsteadOfCheckingResponse)
            {
                // Blocks the calling thread for the whole wait and reads nothing; the empty
                // RawPacket keeps the field non-null for later code.
                Thread.Sleep(resp.SpinwaitMiliseconds);
                resp.Packet.RawPacket = new byte[0];
                return;
            }
            // A length of 0 reads nothing and returns an empty array without waiting. Otherwise a
            // missing first byte raises COMMUNICATION_TIMEOUT, and bytes stopping midway raise an
            // interbyte error.
            resp.Packet.RawPacket = ReadBytes(resp.ExpectedReceiveDataLength, Conf.FirstCharToCharTimeout, Conf.ChartToCharTimeout);
        }

        public override void CheckIfResponseExpected(Response response)
        {
            FlashMonitorProtocolResponse resp = (FlashMonitorProtocolResponse)response;
            if (resp.SpinwaitInsteadOfCheckingResponse)
            {
                // Skipped because the empty answer of a wait would fail any non-empty prefix.
                return;
            }
            CheckAnswerPrefix(resp.Packet.RawPacket, resp.ExpectedReceiveDataPrefix, "Flash monitor");
        }
    }
}
