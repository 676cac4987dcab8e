/*
 * Runs one request/answer exchange of the packet-numbered Beltevo protocol. Send stamps the
 * request with the next packet number and writes the built frame. AfterSendHandler fills in the
 * answer's expectations, and Receive reads frames until one carries the same number. The two Check
 * methods then reject device errors and answers that differ from those expectations. The
 * packetNumber field is shared by Send and Receive, so Receive matches only the latest Send of
 * this instance.
 */
using System;
using System.Linq;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Beltevo protocol with packet number (frame: see BeltevoProtocolsPacketBuilder, receiving: BeltevoFrameReceiver).
    /// Each request gets the next packet number; answers with another number (late answers of earlier attempts)
    /// are skipped, at most NumOfIgnoredUnexpectedResponses of them.
    /// </summary>
    public abstract class BeltevoProtocolWithPN : BeltevoProtocol
    {
        private readonly BeltevoProtocolsPacketBuilder packetBuilder = new BeltevoProtocolsWithPNPacketBuilder();

        /// <summary>
        /// Number of the last request sent. In the default unchecked context, 255 wraps to 0;
        /// Receive still matches because it compares against this same field.
        /// </summary>
        private byte packetNumber;

        protected BeltevoProtocolWithPN(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }

        private BeltevoProtocolWithPNConfiguration Conf
        {
            get { return (BeltevoProtocolWithPNConfiguration)Configuration; }
        }

        public override void Send(Request request)
        {
            BeltevoProtocolWithPNPacket packet = (BeltevoProtocolWithPNPacket)((BeltevoProtocolWithPNRequest)request).Packet;
            // Incremented before stamping, so the first request of an instance carries 1.
            packetNumber++;
            packet.PacketNumber = packetNumber;
            packetBuilder.BuildPacket(packet);
            WritePacket(packet.CobsEncodedRawPacket);
        }

        public override void AfterSendHandler(Request request, Response response)
        {
            BeltevoProtocolWithPNResponse resp = (BeltevoProtocolWithPNResponse)response;
            if (!resp.IsExpectedCmdCodeSet)
            {
                // When the caller set no expectation, the expected command code defaults to the
                // request's own code, since the device echoes it.
                resp.ExpectedCmdCode = ((BeltevoProtocolRequest)request).Packet.CommandCode;
            }
            if (resp.ExpectedDataLength >= 0)
            {
                // Gives the packet its full expected length; for example, 16 data bytes give 16 +
                // 9 = 25 bytes.
                resp.PacketWithPN.ExpectedPacketLength = resp.ExpectedDataLength + BeltevoProtocolsPacketBuilder.PACKET_OVERHEAD;
            }
        }

        public override void Receive(Response response)
        {
            BeltevoProtocolWithPNPacket packet = ((BeltevoProtocolWithPNResponse)response).PacketWithPN;
            // Counts answers skipped because they carry another number; with
            // NumOfIgnoredUnexpectedResponses at 2, the third mismatch throws.
            int ignored = 0;
            while (true)
            {
                // Each frame is parsed before its number is checked, so a broken frame or bad CRC
                // throws at once instead of being skipped.
                packet.CobsEncodedRawPacket = BeltevoFrameReceiver.Receive(this, Conf);
                packetBuilder.ParsePacket(packet);
                if (packet.PacketNumber == packetNumber)
                {
                    return;
                }
                ignored++;
                if (ignored > Conf.NumOfIgnoredUnexpectedResponses)
                {
                    throw DevCommException.Create(string.Format("{0} answers with other packet numbers than {1}.", ignored, packetNumber), DevCommErrorEnum.UnexpectedResponse);
                }
            }
        }

        public override void CheckDeviceResponsedError(Response response)
        {
            BeltevoProtocolWithPNResponse resp = (BeltevoProtocolWithPNResponse)response;
            // An error answer throws only when the response asks for this check; otherwise the
            // caller has to inspect IsError itself.
            if (resp.PerformErrorResponseCheck && resp.IsError)
            {
                throw CreateDeviceError(resp.Error);
            }
        }

        public override void CheckIfResponseExpected(Response response)
        {
            BeltevoProtocolWithPNResponse resp = (BeltevoProtocolWithPNResponse)response;
            BeltevoProtocolWithPNPacket packet = resp.PacketWithPN;
            CheckCommandCode(packet.CommandCode, resp.ExpectedCmdCode);
            // Sub-address and data length are checked only when set. A length passes if it equals
            // ExpectedDataLength or appears among the alternatives; for example, expected 4 with
            // alternatives {8} accepts 4 or 8 bytes.
            if (resp.ExpectedSubAddress != null && !resp.ExpectedSubAddress.SequenceEqual(packet.SubAddress))
            {
                throw DevCommException.Create(string.Format("Sub-address {0} answered, {1} expected.", BitConverter.ToString(packet.SubAddress), BitConverter.ToString(resp.ExpectedSubAddress)), DevCommErrorEnum.UnexpectedResponse);
            }
            if (resp.ExpectedDataLength >= 0 && packet.Data.Length != resp.ExpectedDataLength
                && (resp.AlternativeExpectedDataLengths == null || !resp.AlternativeExpectedDataLengths.Contains(packet.Data.Length)))
            {
                throw DevCommException.Create(string.Format("{0} data bytes answered, {1} expected.", packet.Data.Length, resp.ExpectedDataLength), DevCommErrorEnum.UnexpectedResponse);
            }
        }
    }
}
