/*
 * Sends Commeter requests and reads their framed answers in the per-attempt sequence that Protocol
 * describes. AfterSendHandler stores the request's command code in the response. Receive and
 * CheckIfResponseExpected both rely on that code, so AfterSendHandler must run between Send and
 * Receive. ReceiveAnswer reads a two-byte head and then as many bytes as the length byte says. It
 * verifies the sum8 before filling the packet fields.
 */
using System;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
    /// <summary>
    /// Commeter protocol. The answer is framed as the request: [cmd][len = total length - 2][payload][sum8 of the
    /// preceding bytes]; Byte2 is len, Data the payload (len - 1 bytes). An answer with another command code is
    /// unexpected. CMD_ERASE_DATA_MEMORY is answered twice, the second answer within the EraseDataMem2ndResponse timeouts.
    /// </summary>
    public class CommeterProtocol : Protocol
    {
        /// <summary>Erases the data memory.</summary>
        public const byte CMD_ERASE_DATA_MEMORY = 0x07;

        private readonly CommeterPacketBuilder packetBuilder = new CommeterPacketBuilder();

        public CommeterProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }

        /// <summary>
        /// A configuration of any other class throws InvalidCastException when the timeouts are
        /// first read.
        /// </summary>
        private CommeterProtocolConfiguration Conf
        {
            get { return (CommeterProtocolConfiguration)Configuration; }
        }

        public override void Send(Request request)
        {
            CommeterRequestPacket packet = ((CommeterProtocolRequest)request).Packet;
            packetBuilder.BuildPacket(packet);
            // WritePacket drops unread bytes before writing, so a late answer to an earlier
            // attempt is not taken for this one's.
            WritePacket(packet.RawPacket);
        }

        public override void AfterSendHandler(Request request, Response response)
        {
            ((CommeterProtocolResponse)response).RequestCommandCode = ((CommeterProtocolRequest)request).Packet.CommandCode;
        }

        public override void Receive(Response response)
        {
            CommeterProtocolResponse resp = (CommeterProtocolResponse)response;
            ReceiveAnswer(resp, Conf.FirstCharToCharTimeout, Conf.ChartToCharTimeout);
            // The second answer overwrites resp.Packet, so the command code that
            // CheckIfResponseExpected compares is the second one.
            if (resp.RequestCommandCode == CMD_ERASE_DATA_MEMORY && resp.Packet.CommandCode == CMD_ERASE_DATA_MEMORY)
            {
                ReceiveAnswer(resp, Conf.EraseDataMem2ndResponseFirstCharToCharTimeout, Conf.EraseDataMem2ndResponseChartToCharTimeout);
            }
        }

        public override void CheckIfResponseExpected(Response response)
        {
            CommeterProtocolResponse resp = (CommeterProtocolResponse)response;
            CheckCommandCode(resp.Packet.CommandCode, resp.RequestCommandCode);
        }

        private void ReceiveAnswer(CommeterProtocolResponse resp, int firstTimeout, int nextTimeout)
        {
            byte[] head = ReadBytes(2, firstTimeout, nextTimeout);
            // Length 0 is rejected because the rest must hold at least the checksum byte.
            if (head[1] < 1)
            {
                throw DevCommException.Create("Commeter answer has a bad length.", DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT);
            }
            // Example: length byte 4 reads 4 more bytes, giving a 6-byte packet whose raw[2..4] is
            // the payload (len - 1 = 3 bytes) and whose raw[5] is the sum8 of raw[0..4].
            byte[] rest = ReadBytes(head[1], nextTimeout, nextTimeout);

            byte[] raw = new byte[head.Length + rest.Length];
            head.CopyTo(raw, 0);
            rest.CopyTo(raw, head.Length);
            resp.Packet.RawPacket = raw;
            if (CommeterPacketBuilder.ComputeCheckSum(raw, 0, raw.Length - 1) != raw[raw.Length - 1])
            {
                throw DevCommException.Create("Commeter answer has a bad checksum.", DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT);
            }
            resp.Packet.CommandCode = raw[0];
            resp.Packet.Byte2 = raw[1];
            resp.Packet.Data = new byte[raw.Length - 3];
            Array.Copy(raw, 2, resp.Packet.Data, 0, resp.Packet.Data.Length);
        }
    }
}
