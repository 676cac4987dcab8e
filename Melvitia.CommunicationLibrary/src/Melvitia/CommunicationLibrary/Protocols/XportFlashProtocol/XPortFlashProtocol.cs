/*
 * Sends XPort flash requests and matches each answer to its request by the 4-byte header. Send
 * builds the raw packet and keeps its header in requestHeader, shared instance state that Receive
 * and CheckIfResponseExpected compare against. AfterSendHandler copies job and area into the
 * response, and Receive needs them to size the data. The order Send, AfterSendHandler, Receive,
 * check must therefore hold, and one instance serves one exchange at a time.
 */
using System;
using System.Linq;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
    /// <summary>
    /// XPort flash (setup records) protocol. The answer starts with the 4-byte header of the request; an answer to
    /// Read follows it with the Consts.AREA_LENS[area] bytes of the area, answers to Write and Reset carry no data.
    /// An answer with another header is unexpected.
    /// </summary>
    public class XPortFlashProtocol : Protocol
    {
        private const int HEADER_LENGTH = 4;

        private readonly XPortFlashPacketBuilder packetBuilder = new XPortFlashPacketBuilder();

        /// <summary>
        /// Header of the last request sent; each Send overwrites it, so an answer is always
        /// compared with the most recent request.
        /// </summary>
        private byte[] requestHeader = new byte[HEADER_LENGTH];

        public XPortFlashProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }

        private XPortFlashProtocolConfiguration Conf
        {
            get { return (XPortFlashProtocolConfiguration)Configuration; }
        }

        public override void Send(Request request)
        {
            XPortFlashRequestPacket packet = ((XPortFlashProtocolRequest)request).Packet;
            packetBuilder.BuildPacket(packet);
            Array.Copy(packet.RawPacket, requestHeader, HEADER_LENGTH);
            WritePacket(packet.RawPacket);
        }

        public override void AfterSendHandler(Request request, Response response)
        {
            XPortFlashProtocolResponse resp = (XPortFlashProtocolResponse)response;
            resp.RequestJob = ((XPortFlashProtocolRequest)request).Packet.Job;
            resp.RequestArea = ((XPortFlashProtocolRequest)request).Packet.Area;
        }

        public override void Receive(Response response)
        {
            XPortFlashProtocolResponse resp = (XPortFlashProtocolResponse)response;
            resp.Packet.Header = ReadBytes(HEADER_LENGTH, Conf.FirstCharToCharTimeout, Conf.ChartToCharTimeout);
            // Data is read only for a Read whose answer header matches. With any other header
            // nothing more is read, and CheckIfResponseExpected then rejects the answer.
            // RequestArea must be a valid index into Consts.AREA_LENS.
            int dataLength = (resp.RequestJob == Job.Read && resp.Packet.Header.SequenceEqual(requestHeader)) ? Consts.AREA_LENS[resp.RequestArea] : 0;
            // Data follows straight after the header, so its first byte gets the short inter-byte
            // timeout; a length of 0 returns an empty array.
            resp.Packet.Data = ReadBytes(dataLength, Conf.ChartToCharTimeout, Conf.ChartToCharTimeout);
            resp.Packet.RawPacket = resp.Packet.Header.Concat(resp.Packet.Data).ToArray();
        }

        public override void CheckIfResponseExpected(Response response)
        {
            XPortFlashProtocolResponse resp = (XPortFlashProtocolResponse)response;
            // The same comparison that chose the data length in Receive; a mismatch here means no
            // data was read.
            if (!resp.Packet.Header.SequenceEqual(requestHeader))
            {
                throw DevCommException.Create(string.Format("Header {0} answered, {1} expected.", BitConverter.ToString(resp.Packet.Header), BitConverter.ToString(requestHeader)), DevCommErrorEnum.UnexpectedResponse);
            }
        }
    }
}
