/*
 * Integration tests that send one request per protocol family through Controller.GeneralCommand to
 * a Peer, a loopback UDP or TCP listener that answers as the device would. For each family, Case
 * returns the request and response objects, the device's answer function, a selector for the
 * parsed data and the expected bytes. RequestIsAnsweredAndParsed runs every family. The other
 * tests reuse one case but corrupt, replace, delay or withhold the answer, then check the error
 * raised and the number of attempts counted by Peer.Requests. Each test creates its own Peer on a
 * free port and disposes it, which stops the Peer's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.CommunicationLibrary.Protocols.CommeterProtocol;
using Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol;
using Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol;
using Melvitia.CommunicationLibraryCommon.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;
using Melvitia.Exceptions.DevComm;
using Xunit;

namespace Melvitia.Tests
{
    /// <summary>
    /// Requests through Controller.GeneralCommand to a loopback peer that answers as the device would.
    /// </summary>
    public class CommLibTests
    {
        /// <summary>
        /// Loopback peer on UDP or TCP: each datagram (or each chunk read from TCP) is one request, answered by the given function.
        /// </summary>
        private sealed class Peer : IDisposable
        {
            /// <summary>
            /// Gets the request bytes and the request's 1-based sequence number and returns the
            /// replies to send, in order; null means no reply.
            /// </summary>
            private readonly Func<byte[], int, IEnumerable<byte[]>> answer;
            private readonly UdpClient udp;
            /// <summary>
            /// The constructor creates either the UDP client or the TCP listener, as useTcp
            /// selects; the other field stays null.
            /// </summary>
            private readonly TcpListener tcp;
            private readonly Thread thread;
            /// <summary>
            /// Set by Dispose and polled by the peer thread. It is volatile so the loop sees the
            /// change.
            /// </summary>
            private volatile bool stop;
            /// <summary>
            /// Number of requests received. The peer thread raises it with Interlocked and the test
            /// reads it through Requests.
            /// </summary>
            private int requests;

            public Peer(bool useTcp, Func<byte[], int, IEnumerable<byte[]>> answer)
            {
                this.answer = answer;
                if (useTcp)
                {
                    // Port 0 lets the system choose a free port, which is read back into Port for
                    // the connection ident.
                    tcp = new TcpListener(IPAddress.Loopback, 0);
                    tcp.Start();
                    Port = ((IPEndPoint)tcp.LocalEndpoint).Port;
                }
                else
                {
                    udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
                    // The 50 ms receive timeout makes Receive throw regularly, so the loop returns
                    // to check stop and Dispose's Join can finish.
                    udp.Client.ReceiveTimeout = 50;
                    Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
                }
                // A background thread does not keep the test process alive if a test fails before
                // Dispose.
                thread = new Thread(useTcp ? (ThreadStart)RunTcp : RunUdp) { IsBackground = true };
                thread.Start();
            }

            public int Port { get; private set; }

            public int Requests { get { return requests; } }

            private IEnumerable<byte[]> Answer(byte[] request)
            {
                // The count is taken before the answer function runs. A request that throws or
                // gets no reply therefore still counts as an attempt.
                int n = Interlocked.Increment(ref requests);
                try
                {
                    // A null from the answer function becomes an empty reply list;
                    // NoAnswerRaisesTimeout relies on this.
                    return answer(request, n) ?? new byte[0][];
                }
                catch (Exception)
                {
                    return new byte[0][];   // a request the device does not understand stays unanswered
                }
            }

            private void RunUdp()
            {
                while (!stop)
                {
                    // Receive fills from with the sender's endpoint, and every reply is sent back
                    // to that endpoint.
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request;
                    try
                    {
                        request = udp.Receive(ref from);
                    }
                    catch (SocketException)
                    {
                        // Receive timeouts and other socket errors land here, and the loop goes
                        // back to check stop.
                        continue;
                    }
                    // Each reply goes out as its own datagram, so two replies reach the controller
                    // as two separate messages.
                    foreach (byte[] reply in Answer(request))
                        udp.Send(reply, reply.Length, from);
                }
            }

            private void RunTcp()
            {
                TcpClient client = null;
                byte[] buffer = new byte[4096];
                while (!stop)
                {
                    // Pending is polled instead of blocking in AcceptTcpClient, so stop is still
                    // checked about every millisecond. A later connection replaces the current
                    // client.
                    if (tcp.Pending())
                        client = tcp.AcceptTcpClient();
                    if (client == null || client.Available == 0)
                    {
                        Thread.Sleep(1);
                        continue;
                    }
                    // Whatever bytes are available form one request. A request split across two
                    // reads would be answered twice, once per part.
                    int count = client.GetStream().Read(buffer, 0, buffer.Length);
                    foreach (byte[] reply in Answer(buffer.Take(count).ToArray()))
                        client.GetStream().Write(reply, 0, reply.Length);
                }
            }

            public void Dispose()
            {
                // Stop is set first and the thread joined before the sockets are closed, so the
                // loop has ended before its socket goes away.
                stop = true;
                thread.Join();
                if (udp != null)
                    udp.Close();
                if (tcp != null)
                    tcp.Stop();
            }
        }

        /// <summary>
        /// Shared builder, used both to parse the controller's request frame and to build the
        /// device's answer frame.
        /// </summary>
        private static readonly BeltevoProtocolsWithPNPacketBuilder BeltevoBuilder = new BeltevoProtocolsWithPNPacketBuilder();

        private static byte[] Pattern(int length)
        {
            // Bytes 1, 2, … up to length, wrapping after 255. Answers and expected values use it
            // as a recognizable payload.
            return Enumerable.Range(1, length).Select(i => (byte)i).ToArray();
        }

        private static byte Sum8(IEnumerable<byte> bytes)
        {
            // Low byte of the sum of all bytes. For the Commeter answer 05 06 01 02 03 04 05 the
            // sum is 5 + 6 + 15 = 26, so the checksum is 0x1A.
            return (byte)bytes.Sum(b => b);
        }

        /// <summary>
        /// Beltevo device: answers a request frame with commandCode (the request's when null) and the given data.
        /// </summary>
        private static byte[] BeltevoAnswer(byte[] requestFrame, byte? commandCode, byte[] data, int packetNumberShift = 0)
        {
            // The request is parsed from its COBS-encoded frame. A frame the builder cannot parse
            // fails the test here, inside the peer's answer.
            BeltevoProtocolWithPNPacket request = new BeltevoProtocolWithPNPacket { CobsEncodedRawPacket = requestFrame };
            Assert.Equal(PacketBuilderResultEnum.Ok, BeltevoBuilder.ParsePacket(request));
            // The answer copies the request's sender and sub-address. commandCode replaces the
            // command code for error answers. The packet number is the request's plus
            // packetNumberShift, so -1 gives a stale answer for the previous packet.
            BeltevoProtocolWithPNPacket answer = new BeltevoProtocolWithPNPacket(request.Sender, commandCode ?? request.CommandCode, request.SubAddress, data)
            {
                PacketNumber = (byte)(request.PacketNumber + packetNumberShift)
            };
            // BuildPacket fills CobsEncodedRawPacket, which is returned as the bytes to send.
            BeltevoBuilder.BuildPacket(answer);
            return answer.CobsEncodedRawPacket;
        }

        private static void Run(ConnectionIdent conn, DevType devType, Request request, Response response)
        {
            // A new Controller for each command, using the shared configuration instance and
            // disposed once the command returns or throws.
            using (Controller controller = new Controller(conn, CommunicationConf.Instance))
            {
                controller.GeneralCommand(new DeviceIdent(devType, conn), request, response);
            }
        }

        private static ConnectionIdent UdpOverUsb(Peer peer)
        {
            // The transport is UDP, but the Usb physical layer makes the controller use the Usb
            // settings, such as the number of attempts.
            return new ConnectionIdentUDP("127.0.0.1", peer.Port) { PhysicalLayer = PhysicalLayerEnum.Usb };
        }

        /// <summary>
        /// One request per protocol family: device type, request, response, the device's answer to the request bytes,
        /// what the parsed response holds and what it must be.
        /// </summary>
        private static (DevType, Request, Response, Func<byte[], byte[]>, Func<Response, byte[]>, byte[]) Case(string family)
        {
            switch (family)
            {
                case "Multilogger":
                    // Multilogger standard command 0x01 with a zero sub-address expects 56 data
                    // bytes. The device echoes the request's command code with Pattern(56).
                    return (DevType.DeviceMultilogger, new MultiloggerProtocolRequest(0x00, 0x01, new byte[4], new byte[0], MultiloggerProtocolCmdGroupEnum.Std),
                        new MultiloggerProtocolResponse { ExpectedCmdCode = 0x01, ExpectedSubAddress = new byte[4], ExpectedDataLength = 56 },
                        req => BeltevoAnswer(req, null, Pattern(56)), resp => ((MultiloggerProtocolResponse)resp).Packet.Data, Pattern(56));
                case "ULogger":
                    // ULogger command 0x13 with one data byte and the sub-address 82 00 80 00
                    // expects exactly 256 data bytes back.
                    return (DevType.DeviceULogger, new ULoggerProtocolRequest(0x05, 0x13, new byte[] { 0x82, 0x00, 0x80, 0x00 }, new byte[] { 0x01 }),
                        new ULoggerProtocolResponse { ExpectedCmdCode = 0x13, ExpectedSubAddress = new byte[] { 0x82, 0x00, 0x80, 0x00 }, ExpectedDataLength = 256 },
                        req => BeltevoAnswer(req, null, Pattern(256)), resp => ((ULoggerProtocolResponse)resp).Packet.Data, Pattern(256));
                case "SgxSensor":
                    // The SgxSensor response sets only the expected data length, 21.
                    return (DevType.DeviceSgxSensor, new SgxSensorProtocolRequest(9, 0x01, new byte[4], new byte[0]),
                        new SgxSensorProtocolResponse { ExpectedDataLength = 21 },
                        req => BeltevoAnswer(req, null, Pattern(21)), resp => ((SgxSensorProtocolResponse)resp).Packet.Data, Pattern(21));
                case "LoraSensor":
                    // LoraSensor expects 21 bytes, with 18 or 20 as alternatives. The device
                    // answers with 20, so this case exercises an alternative length.
                    return (DevType.DeviceLoraSensor, new LoraSensorProtocolRequest(9, (byte)LoraSensorCmdCode.ReadRAM, new byte[] { 0, 0, 1, 0 }, new byte[] { 16 }),
                        new LoraSensorProtocolResponse { ExpectedDataLength = 21, AlternativeExpectedDataLengths = new[] { 18, 20 } },
                        req => BeltevoAnswer(req, null, Pattern(20)), resp => ((LoraSensorProtocolResponse)resp).Packet.Data, Pattern(20));
                case "WebSensor2":
                    // WebSensor2 PING expects 87 data bytes. AnswerOfUnexpectedLengthIsNotRepeated
                    // sends 86 instead.
                    return (DevType.DeviceWS2, new WebSensor2ProtocolRequest(0x05, (byte)WebSensor2ProtocolRequest.CommandCodeEnum.PING, new byte[4], new byte[0]),
                        new WebSensor2ProtocolResponse { ExpectedCmdCode = (byte)WebSensor2ProtocolResponse.CommandCodeEnum.PING, ExpectedDataLength = 87 },
                        req => BeltevoAnswer(req, null, Pattern(87)), resp => ((WebSensor2ProtocolResponse)resp).Packet.Data, Pattern(87));
                case "RSLogger":
                    // EEPROM read from 0x0080, 0x7F + 1 bytes: [cmd][status 0][128 data][sum8]
                    return (DevType.DeviceRS485Logger, new RSLoggerProtocolRequest(ProtocolCommands.CMD_EEMEM_READ, 0x00, 0x80, 0x7F), new RSLoggerProtocolResponse(),
                        req =>
                        {
                            // The request must be the command, address 00 80, length 7F and a
                            // checksum over those four bytes: CMD + 0x80 + 0x7F, taken modulo 256.
                            Assert.Equal(new byte[] { ProtocolCommands.CMD_EEMEM_READ, 0x00, 0x80, 0x7F, unchecked((byte)(ProtocolCommands.CMD_EEMEM_READ + 0x80 + 0x7F)) }, req);
                            // The answer echoes the command, adds status 0 and 128 pattern bytes,
                            // then appends Sum8 over all of them.
                            byte[] answer = new byte[] { req[0], 0 }.Concat(Pattern(128)).ToArray();
                            return answer.Concat(new[] { Sum8(answer) }).ToArray();
                        },
                        resp => ((RSLoggerProtocolResponse)resp).Packet.Data, Pattern(128));
                case "Commeter":
                    // EEPROM read 1F F0: [05][len = total - 2][5 bytes][sum8]
                    return (DevType.DeviceCommeter, new CommeterProtocolRequest(0x05, 0x1F, 0xF0), new CommeterProtocolResponse(),
                        req =>
                        {
                            // Byte 1 of the request is not checked. Bytes 0, 2 and 3 must be the
                            // command 0x05 and the address 1F F0.
                            Assert.Equal(new byte[] { 0x05, 0x1F, 0xF0 }, new[] { req[0], req[2], req[3] });
                            // With the checksum the answer is 2 + 5 + 1 = 8 bytes long, so the
                            // length byte is 8 - 2 = 6.
                            byte[] answer = new byte[] { 0x05, 6 }.Concat(Pattern(5)).ToArray();
                            return answer.Concat(new[] { Sum8(answer) }).ToArray();
                        },
                        resp => ((CommeterProtocolResponse)resp).Packet.Data, Pattern(5));
                case "XPort":
                    // The first area in AREA_LENS is read. The device echoes the request and
                    // appends as many pattern bytes as that area's length.
                    AreaEnum area = Consts.AREA_LENS.Keys.First();
                    return (DevType.DeviceXPort, new XPortFlashProtocolRequest(Job.Read, area, null, VersionEnum.OLD, false), new XPortFlashProtocolResponse(),
                        req => req.Concat(Pattern(Consts.AREA_LENS[area])).ToArray(),
                        resp => ((XPortFlashProtocolResponse)resp).Packet.Data, Pattern(Consts.AREA_LENS[area]));
                case "MspBootloader":
                    // The MspBootloader answer is 5 bytes starting with 0x3A, and the whole raw
                    // packet is compared, not just its data.
                    return (DevType.DeviceMspBootloader, new MspBootloaderProtocolRequest(new byte[] { 0x19 }, new byte[] { 0x3A }, 5), new MspBootloaderProtocolResponse(),
                        req => new byte[] { 0x3A, 1, 2, 3, 4 },
                        resp => ((MspBootloaderProtocolResponse)resp).Packet.RawPacket, new byte[] { 0x3A, 1, 2, 3, 4 });
                case "FlashMonitor":
                    // The FlashMonitor answer is 4 bytes, 0x71 then 0D 0A 3E, and is compared as
                    // the whole raw packet.
                    return (DevType.DeviceFlashMonitor, new FlashMonitorProtocolRequest(new byte[] { 0x71 }, new byte[] { 0x71 }, 4), new FlashMonitorProtocolResponse(),
                        req => new byte[] { 0x71, 0x0D, 0x0A, 0x3E },
                        resp => ((FlashMonitorProtocolResponse)resp).Packet.RawPacket, new byte[] { 0x71, 0x0D, 0x0A, 0x3E });
                default:
                    // An unknown family name is a test setup error.
                    throw new ArgumentException(family);
            }
        }

        [Theory]
        [InlineData("Multilogger")]
        [InlineData("ULogger")]
        [InlineData("SgxSensor")]
        [InlineData("LoraSensor")]
        [InlineData("WebSensor2")]
        [InlineData("RSLogger")]
        [InlineData("Commeter")]
        [InlineData("XPort")]
        [InlineData("MspBootloader")]
        [InlineData("FlashMonitor")]
        public void RequestIsAnsweredAndParsed(string family)
        {
            var (devType, request, response, device, parsed, expected) = Case(family);
            // Each request gets exactly one answer, built by the family's device function.
            using (Peer peer = new Peer(false, (req, n) => new[] { device(req) }))
            {
                Run(UdpOverUsb(peer), devType, request, response);
                Assert.Equal(expected, parsed(response));
                // A good answer must end the command after a single request, with no repeat.
                Assert.Equal(1, peer.Requests);
            }
        }

        [Fact]
        public void RequestOverTcpWithTcpMediumConfiguration()
        {
            // The RSLogger case is reused over a real TCP connection, since its answer is a single
            // plain frame.
            var (devType, request, response, device, parsed, expected) = Case("RSLogger");
            using (Peer peer = new Peer(true, (req, n) => new[] { device(req) }))
            {
                // A TCP/IP connection ident without the Usb tag, so the TCP medium settings apply.
                Run(new ConnectionIdentTCPIP("127.0.0.1", peer.Port), devType, request, response);
                Assert.Equal(expected, parsed(response));
            }
        }

        [Fact]
        public void CorruptedFrameRaisesCrcErrorAfterConfiguredAttempts()
        {
            var (devType, request, response, device, parsed, expected) = Case("Multilogger");
            using (Peer peer = new Peer(false, (req, n) =>
            {
                byte[] frame = device(req);
                // Every reply is corrupted, so each attempt fails the same way until the attempts
                // run out.
                frame[frame.Length - 3] ^= 0x01;   // a data byte of the COBS body
                return new[] { frame };
            }))
            {
                DevCommException e = Assert.Throws<DevCommException>(() => Run(UdpOverUsb(peer), devType, request, response));
                Assert.Equal(DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT, e.Error);
                // Each attempt sends one request, so Requests must equal NumOfAttempts from the
                // Usb Multilogger configuration.
                Assert.Equal(CommunicationConf.Instance.GetMultiloggerProtocolConfiguration(PhysicalLayerEnum.Usb, MultiloggerProtocolCmdGroupEnum.Standard).NumOfAttempts, peer.Requests);
            }
        }

        [Fact]
        public void RSLoggerBadChecksumIsRepeatedUntilGoodAnswer()
        {
            var (devType, request, response, device, parsed, expected) = Case("RSLogger");
            using (Peer peer = new Peer(false, (req, n) =>
            {
                byte[] answer = device(req);
                // Only the first answer gets a wrong checksum. The repeated request gets a good
                // answer, so the command succeeds after two requests.
                if (n == 1)
                    answer[answer.Length - 1]++;
                return new[] { answer };
            }))
            {
                Run(UdpOverUsb(peer), devType, request, response);
                Assert.Equal(expected, parsed(response));
                Assert.Equal(2, peer.Requests);
            }
        }

        [Theory]
        [InlineData(0xBC, 1)]   // access rights: not worth another attempt
        [InlineData(0x82, 3)]   // busy: repeated as configured (Usb: 3 attempts)
        public void DeviceErrorRaisesItsCodeAndIsRepeatedOnlyForRepeatCodes(int errorCode, int attempts)
        {
            var (devType, request, response, device, parsed, expected) = Case("ULogger");
            // Every answer carries errorCode in place of the command code and has no data.
            using (Peer peer = new Peer(false, (req, n) => new[] { BeltevoAnswer(req, (byte)errorCode, new byte[0]) }))
            {
                DevCommException e = Assert.Throws<DevCommException>(() => Run(UdpOverUsb(peer), devType, request, response));
                Assert.Equal(DevCommErrorEnum.DeviceRespondedError, e.Error);
                Assert.Equal((byte)errorCode, e.DeviceErrorResponseCode);
                // The response object stays marked as an error even though the call threw.
                Assert.True(((ULoggerProtocolResponse)response).IsError);
                // The number of requests depends on the code, as the InlineData values set it.
                Assert.Equal(attempts, peer.Requests);
            }
        }

        [Fact]
        public void RSLoggerErrorStatusRaisesDeviceError()
        {
            // A three-byte answer: the echoed command, status 5, and their sum as checksum. A
            // nonzero status is raised as the device error code after one request.
            using (Peer peer = new Peer(false, (req, n) => new[] { new byte[] { req[0], 0x05, (byte)(req[0] + 0x05) } }))
            {
                RSLoggerProtocolResponse response = new RSLoggerProtocolResponse();
                DevCommException e = Assert.Throws<DevCommException>(() => Run(UdpOverUsb(peer), DevType.DeviceRS485Logger,
                    new RSLoggerProtocolRequest(ProtocolCommands.CMD_STATUS_READ, 0xFF, 0xFF, 0xFF), response));
                Assert.Equal(DevCommErrorEnum.DeviceRespondedError, e.Error);
                Assert.Equal(0x05, e.DeviceErrorResponseCode);
                Assert.Equal(1, peer.Requests);
            }
        }

        [Fact]
        public void LateAnswerOfEarlierPacketIsSkipped()
        {
            var (devType, request, response, device, parsed, expected) = Case("SgxSensor");
            // Two datagrams per request: first a 3-byte answer numbered one below the request's
            // packet number, then the correct answer. The first must be skipped and the second
            // parsed.
            using (Peer peer = new Peer(false, (req, n) => new[] { BeltevoAnswer(req, null, new byte[3], -1), device(req) }))
            {
                Run(UdpOverUsb(peer), devType, request, response);
                Assert.Equal(expected, parsed(response));
            }
        }

        [Fact]
        public void AnswerOfUnexpectedLengthIsNotRepeated()
        {
            var (devType, request, response, device, parsed, expected) = Case("WebSensor2");
            // 86 data bytes instead of the 87 the WebSensor2 response expects.
            using (Peer peer = new Peer(false, (req, n) => new[] { BeltevoAnswer(req, null, new byte[86]) }))
            {
                DevCommException e = Assert.Throws<DevCommException>(() => Run(UdpOverUsb(peer), devType, request, response));
                Assert.Equal(DevCommErrorEnum.UnexpectedResponse, e.Error);
                // A wrong length is raised as UnexpectedResponse after a single request, without
                // another attempt.
                Assert.Equal(1, peer.Requests);
            }
        }

        [Fact]
        public void NoAnswerRaisesTimeout()
        {
            var (devType, request, response, device, parsed, expected) = Case("MspBootloader");
            // The peer never replies, so the controller must give up with COMMUNICATION_TIMEOUT
            // after one request.
            using (Peer peer = new Peer(false, (req, n) => null))
            {
                DevCommException e = Assert.Throws<DevCommException>(() => Run(UdpOverUsb(peer), devType, request, response));
                Assert.Equal(DevCommErrorEnum.COMMUNICATION_TIMEOUT, e.Error);
                Assert.Equal(1, peer.Requests);
            }
        }
    }
}
