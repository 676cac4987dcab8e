using System;

using Melvitia.CommunicationLibrary.Protocols;

namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
    /// <summary>
    /// Builds five-byte RS-Logger request frames. Parsing is not supported and always throws.
    /// </summary>
    public class RSLoggerPacketBuilder : PacketBuilder
    {
        #region Parse packet

        /// <summary>
        /// Returns all PacketBuilder.ParsePacket calls with exception
        /// </summary>
        /// <param name="packet">The packet to be parsed</param>
        /// <returns>The result of packet parsing</returns>
        public override PacketBuilderResultEnum ParsePacket(Packet packet)
        {
            throw new InvalidOperationException("Function ParsePacket is not indtended for use with RSLoggers.");
        }

        #endregion ParsePacket

        #region Build packet

        /// <summary>
        /// Builds the raw packet from the request packet fields
        /// </summary>
        /// <param name="packet">The packet to be build</param>
        /// <returns>The result of packet building</returns>
        public override PacketBuilderResultEnum BuildPacket(Packet packet)
        {
            // Only request packets can be built. A null packet or a response packet is rejected.
            if ((packet == null) || !(packet is RSLoggerRequestPacket))
            {
                throw new ArgumentException("Illegal value of parameter packet");
            }

            RSLoggerRequestPacket requestPacket = (RSLoggerRequestPacket)packet;

            // prepare RawPacket
            if ((requestPacket.RawPacket == null) || (requestPacket.RawPacket.Length != 5))
            {
                // An existing five-byte RawPacket is reused and overwritten in place. A buffer of
                // any other size, or none, is replaced.
                requestPacket.RawPacket = new byte[5];
            }

            // compute RawPacket
            requestPacket.RawPacket[0] = requestPacket.CommandCode;
            requestPacket.RawPacket[1] = requestPacket.Byte1;
            requestPacket.RawPacket[2] = requestPacket.Byte2;
            requestPacket.RawPacket[3] = requestPacket.Byte3;
            // The checksum covers bytes 0 to 3, so those must be written first. Example: 0x10,
            // 0x20, 0x30 and 0xF0 sum to 0x150, which is stored as 0x50.
            requestPacket.RawPacket[4] = ComputeCheckSum(requestPacket.RawPacket, 0, 4);

            return PacketBuilderResultEnum.Ok;
        }

        /// <summary>
        /// Computes check sum
        /// </summary>
        /// <param name="buffer">Buffer</param>
        /// <param name="offset">Offset in buffer</param>
        /// <param name="count">Number of bytes from offset</param>
        /// <returns>Sum of bytes</returns>
        public static byte ComputeCheckSum(byte[] buffer, int offset, int count)
        {
            int sum = 0;
            // A count of zero yields 0. Indexes past the end of buffer throw
            // IndexOutOfRangeException.
            for (int i = offset; i < offset + count; i++)
            {
                sum += (buffer[i] & 0xFF);
            }
            // The cast keeps the low 8 bits, which is the sum modulo 256. The int sum stays exact
            // for up to 8,421,504 bytes of 0xFF.
            return (byte)sum;
        }

        #endregion Build packet
    }
}
