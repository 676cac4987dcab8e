using System;
using System.Collections.Generic;

using Melvitia.Exceptions.DevComm;
using Melvitia.Utils.CalcUtils;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Packet builder of the Beltevo protocol family (Multilogger, ULogger, SgxSensor, LoraSensor, WebSensor2, MS6-55).
    ///
    /// Packet (RawPacket), n bytes:
    ///   [0]        Sender
    ///   [1]        second byte: packet number (WithPN variant, the device echoes it) or RS485 address (MS6-55)
    ///   [2]        CommandCode
    ///   [3..6]     SubAddress, 4 bytes, big-endian 32-bit address
    ///   [7..n-3]   Data (0 or more bytes)
    ///   [n-2..n-1] CRC16 (Melvitia.Utils.CalcUtils.Crc16.CalcCRC16 over bytes 0..n-3), high byte first
    /// Frame on the wire (CobsEncodedRawPacket): FRAME_START ('*'), COBS encoding of the packet (no zero byte in it),
    /// FRAME_END (0x00).
    ///
    /// A device answers with the request's Sender, second byte, CommandCode and SubAddress, followed by its data.
    /// A device signals an error by setting CMD_ERROR_FLAG (bit 7) in the CommandCode of the answer: the whole command
    /// code byte is then the error code (e.g. 0xBC access rights / login rejected, 0x82 and 0x8A busy, worth
    /// another attempt) and Data is empty. Request command codes are below 0x80.
    /// </summary>
    public abstract class BeltevoProtocolsPacketBuilder : PacketBuilder
    {
        /// <summary>
        /// The start byte has no special meaning inside COBS data; the receiver only looks for it
        /// before a frame.
        /// </summary>
        public const byte FRAME_START = (byte)'*';

        /// <summary>
        /// COBS output contains no zero byte, so 0x00 can only be the end of a frame.
        /// </summary>
        public const byte FRAME_END = 0x00;

        public const byte CMD_ERROR_FLAG = 0x80;

        /// <summary>
        /// Bytes of a packet besides Data (header 7 bytes and CRC 2 bytes).
        /// </summary>
        public const int PACKET_OVERHEAD = 9;

        protected abstract void SetSecondByte(BeltevoProtocolPacket packet, byte value);

        protected abstract byte GetSecondByte(BeltevoProtocolPacket packet);

        /// <summary>
        /// Decodes packet.CobsEncodedRawPacket (a whole frame) into RawPacket and the fields.
        /// </summary>
        /// <returns>NotAllData if the frame is not complete.</returns>
        public override PacketBuilderResultEnum ParsePacket(Packet packet)
        {
            BeltevoProtocolPacket bPacket = packet as BeltevoProtocolPacket;
            if (bPacket == null || bPacket.CobsEncodedRawPacket == null)
            {
                throw new ArgumentException("Illegal value of parameter packet");
            }

            byte[] frame = bPacket.CobsEncodedRawPacket;
            // A frame that is too short or lacks a delimiter gives NotAllData rather than an
            // exception.
            if (frame.Length < 2 || frame[0] != FRAME_START || frame[frame.Length - 1] != FRAME_END)
            {
                return PacketBuilderResultEnum.NotAllData;
            }

            // Only the bytes between the two delimiters are decoded.
            byte[] raw = CobsDecode(frame, 1, frame.Length - 2);
            // Fewer than 9 bytes cannot hold the header and the CRC.
            if (raw == null || raw.Length < PACKET_OVERHEAD)
            {
                throw DevCommException.Create("Beltevo frame is not a valid COBS packet.", DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT);
            }
            // The CRC covers every byte except the last two, and it is stored high byte first.
            ushort crc = Crc16.CalcCRC16(raw, 0, raw.Length - 2);
            if (raw[raw.Length - 2] != (byte)(crc >> 8) || raw[raw.Length - 1] != (byte)crc)
            {
                throw DevCommException.Create("Beltevo packet has a bad CRC.", DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT);
            }

            bPacket.RawPacket = raw;
            bPacket.Sender = raw[0];
            SetSecondByte(bPacket, raw[1]);
            bPacket.CommandCode = raw[2];
            // SubAddress must already be a 4-byte array; it is filled here, not allocated.
            Array.Copy(raw, 3, bPacket.SubAddress, 0, 4);
            // There are n-9 data bytes. For example, a 12-byte packet carries 3.
            bPacket.Data = new byte[raw.Length - PACKET_OVERHEAD];
            Array.Copy(raw, 7, bPacket.Data, 0, bPacket.Data.Length);
            return PacketBuilderResultEnum.Ok;
        }

        /// <summary>
        /// Builds RawPacket and CobsEncodedRawPacket (the frame) from the fields.
        /// </summary>
        public override PacketBuilderResultEnum BuildPacket(Packet packet)
        {
            BeltevoProtocolPacket bPacket = packet as BeltevoProtocolPacket;
            if (bPacket == null)
            {
                throw new ArgumentException("Illegal value of parameter packet");
            }

            // A null Data is sent as an empty one.
            byte[] data = bPacket.Data ?? new byte[0];
            byte[] raw = new byte[PACKET_OVERHEAD + data.Length];
            raw[0] = bPacket.Sender;
            raw[1] = GetSecondByte(bPacket);
            raw[2] = bPacket.CommandCode;
            Array.Copy(bPacket.SubAddress, 0, raw, 3, 4);
            Array.Copy(data, 0, raw, 7, data.Length);
            ushort crc = Crc16.CalcCRC16(raw, 0, raw.Length - 2);
            raw[raw.Length - 2] = (byte)(crc >> 8);
            raw[raw.Length - 1] = (byte)crc;

            // Capacity leaves room for one COBS code byte per 254 bytes plus one, and the two
            // delimiters. For example, a 300-byte packet gives 304.
            List<byte> frame = new List<byte>(raw.Length + raw.Length / 254 + 3);
            frame.Add(FRAME_START);
            CobsEncode(raw, frame);
            frame.Add(FRAME_END);

            bPacket.RawPacket = raw;
            bPacket.CobsEncodedRawPacket = frame.ToArray();
            return PacketBuilderResultEnum.Ok;
        }

        /// <summary>
        /// Consistent Overhead Byte Stuffing: appends the encoding of data (which holds no zero byte) to output.
        /// </summary>
        private static void CobsEncode(byte[] data, List<byte> output)
        {
            // code counts the bytes of the current block, including its code byte. The placeholder
            // at codeIndex is written once the block closes.
            int codeIndex = output.Count;
            byte code = 1;
            output.Add(0);
            foreach (byte b in data)
            {
                // A zero closes the block and is not itself written; the decoder restores it from
                // the code.
                if (b == 0)
                {
                    output[codeIndex] = code;
                    codeIndex = output.Count;
                    output.Add(0);
                    code = 1;
                }
                else
                {
                    output.Add(b);
                    code++;
                    // After 254 non-zero bytes the code reaches 0xFF and the block closes with no
                    // implied zero.
                    if (code == 0xFF)
                    {
                        output[codeIndex] = code;
                        codeIndex = output.Count;
                        output.Add(0);
                        code = 1;
                    }
                }
            }
            // Closes the last block. For example, {0x11, 0x00, 0x22} encodes as 02 11 02 22.
            output[codeIndex] = code;
        }

        /// <returns>Decoded bytes, or null if the encoding is broken.</returns>
        private static byte[] CobsDecode(byte[] encoded, int offset, int count)
        {
            List<byte> output = new List<byte>(count);
            int i = offset;
            int end = offset + count;
            while (i < end)
            {
                byte code = encoded[i++];
                // Rejects a code of 0 and a block that would run past the end.
                if (code == 0 || i + code - 1 > end)
                {
                    return null;
                }
                for (int j = 1; j < code; j++)
                {
                    byte b = encoded[i++];
                    // A zero inside the encoding breaks the stuffing rule.
                    if (b == 0)
                    {
                        return null;
                    }
                    output.Add(b);
                }
                // A block shorter than 0xFF implies a zero after it, except for the last block.
                if (code < 0xFF && i < end)
                {
                    output.Add(0);
                }
            }
            return output.ToArray();
        }
    }
}
