using System;
using System.Collections.Generic;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Receives Beltevo frames: waits TimeoutFrameDetect for FRAME_START, skipping at most FrameDetectMaxIllegalChars
    /// other bytes (0: any number), then TimeoutCharToChar for each next byte up to FRAME_END.
    /// </summary>
    internal static class BeltevoFrameReceiver
    {
        /// <summary>Room for the longest answer the op threads expect (16 pages = 4096 data bytes) with its header, CRC and COBS overhead.</summary>
        private const int MAX_FRAME_LENGTH = 8192;

        /// <summary>
        /// Receives one frame, from FRAME_START to FRAME_END.
        /// </summary>
        internal static byte[] Receive(Protocol protocol, BeltevoProtocolWithPNConfiguration conf)
        {
            int start = Environment.TickCount;
            int illegalChars = 0;
            byte b;
            while (true)
            {
                // All skipped bytes share the single TimeoutFrameDetect budget, measured from the
                // first call, so each wait gets only what is left.
                int left = conf.TimeoutFrameDetect - Communication.GetElapsedTime(Environment.TickCount, start);
                if (left <= 0 || !protocol.ReadByte(left, out b))
                {
                    // Pure silence reports a timeout. If other bytes came first, it reports a
                    // protocol error.
                    throw DevCommException.Create(string.Format("No frame within {0} ms.", conf.TimeoutFrameDetect),
                        illegalChars == 0 ? DevCommErrorEnum.COMMUNICATION_TIMEOUT : DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT);
                }
                if (b == BeltevoProtocolsPacketBuilder.FRAME_START)
                {
                    break;
                }
                illegalChars++;
                // 0 disables the limit. Otherwise, with a limit of 5, the sixth stray byte throws.
                if (conf.FrameDetectMaxIllegalChars > 0 && illegalChars > conf.FrameDetectMaxIllegalChars)
                {
                    throw DevCommException.Create(string.Format("{0} bytes received without a frame start.", illegalChars), DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT);
                }
            }

            List<byte> frame = new List<byte>();
            frame.Add(b);
            do
            {
                // Each byte after the start gets its own TimeoutCharToChar. A frame that reaches
                // MAX_FRAME_LENGTH bytes without FRAME_END throws.
                if (!protocol.ReadByte(conf.TimeoutCharToChar, out b) || frame.Count >= MAX_FRAME_LENGTH)
                {
                    throw DevCommException.Create(string.Format("Frame interrupted after {0} bytes.", frame.Count), DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT);
                }
                frame.Add(b);
            }
            while (b != BeltevoProtocolsPacketBuilder.FRAME_END);
            // Both delimiters are kept, because ParsePacket checks them.
            return frame.ToArray();
        }
    }
}
