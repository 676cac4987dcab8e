using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;
using System.Linq;

namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
    /// <summary>
    /// MSP430 bootloader (BSL) protocol: the request's bytes are sent as they are; the answer is the
    /// ExpectedReceiveDataLength bytes that follow (none when 0) and must start with ExpectedReceiveDataPrefix.
    /// The BSL's answer to a wrong password (message 3B 05, after which it mass erases the flash) is reported as
    /// DeviceReportsIncorectCrc, the code on which MspBootloaderUpgradeFWOpThread retries with erased reset vectors.
    /// </summary>
    public class MspBootloaderProtocol : Protocol
    {
        private static readonly byte[] PASSWORD_ERROR = { 0x3B, 0x05 };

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
            // Receive reads exactly ExpectedReceiveDataLength bytes. A null prefix lets
            // CheckAnswerPrefix accept any answer.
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
            // This is checked before the prefix so that a password error gets its own error code
            // instead of UnexpectedResponse. It matches only when exactly these two bytes were
            // read, so it needs ExpectedReceiveDataLength 2.
            if (resp.Packet.RawPacket.SequenceEqual(PASSWORD_ERROR))
            {
                throw DevCommException.Create("Bootloader answers a password error.", DevCommErrorEnum.DeviceReportsIncorectCrc);
            }
            CheckAnswerPrefix(resp.Packet.RawPacket, resp.ExpectedReceiveDataPrefix, "Bootloader");
        }
    }
}
