/*
 * Turns a CommeterRequestPacket into its RawPacket bytes. The frame length comes from the
 * REQ_CMD_LENS table, keyed by command code. Byte 0 is the command code and byte 1 is that length
 * minus two. Command-specific fields follow, and the last byte is a checksum computed by
 * RSLoggerPacketBuilder. Parsing is not supported here, and each BuildPacket call allocates a
 * fresh RawPacket array.
 */
using System;

using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Exceptions;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
  public class CommeterPacketBuilder : PacketBuilder
  {
    /// <summary>
    /// Always throws, so Commeter replies cannot be parsed through this builder.
    /// </summary>
    public override PacketBuilderResultEnum ParsePacket (Packet packet)
    {
      throw new InvalidOperationException ("Function ParsePacket is not indtended for use with Commeters.");
    }

    public override PacketBuilderResultEnum BuildPacket (Packet packet)
    {
      // A null packet or any other packet type is rejected before any field is read.
      if (packet == null || !(packet is CommeterRequestPacket)) {
        throw new ArgumentException ("Illegal value of parameter packet");
      }

      CommeterRequestPacket commeterRequestPacket = (CommeterRequestPacket)packet;

      // A command code with no length entry throws before RawPacket is replaced, so whatever
      // RawPacket held before stays in place.
      if (!CommunicationLibraryCommon.Protocols.CommeterProtocol.Consts.REQ_CMD_LENS.ContainsKey (commeterRequestPacket.CommandCode)) {
        throw new Exception (string.Format ("Unknown command code: {0:x2}", commeterRequestPacket.CommandCode));
      }

      commeterRequestPacket.RawPacket =
        new byte [CommunicationLibraryCommon.Protocols.CommeterProtocol.Consts.REQ_CMD_LENS [commeterRequestPacket.CommandCode]];
      commeterRequestPacket.RawPacket [0] = commeterRequestPacket.CommandCode;
      // A listed length of 6, for example, puts 4 in byte 1.
      commeterRequestPacket.RawPacket [1] =
        (byte)(CommunicationLibraryCommon.Protocols.CommeterProtocol.Consts.REQ_CMD_LENS [commeterRequestPacket.CommandCode] - 2);

      // Commands 5 and 6 carry the address high byte in byte 2 and the low byte in byte 3.
      if (commeterRequestPacket.CommandCode == 5 ||
          commeterRequestPacket.CommandCode == 6) {
        commeterRequestPacket.RawPacket [2] = commeterRequestPacket.AddrH;
        commeterRequestPacket.RawPacket [3] = commeterRequestPacket.AddrL;
      }

      // Command 6 also writes Data at byte 4, so its listed length must be at least 6 for the data
      // and the checksum to fit.
      if (commeterRequestPacket.CommandCode == 6) {
        commeterRequestPacket.RawPacket [4] = commeterRequestPacket.Data;
      }

      // Command 2 writes Register at byte 2, and its other fields are ignored.
      if (commeterRequestPacket.CommandCode == 2) {
        commeterRequestPacket.RawPacket [2] = commeterRequestPacket.Register;
      }
      // The last byte is the checksum over every byte before it, for example bytes 0 to 4 when the
      // length is 6.
      commeterRequestPacket.RawPacket [CommunicationLibraryCommon.Protocols.CommeterProtocol.Consts.REQ_CMD_LENS [commeterRequestPacket.CommandCode] - 1] =
        ComputeCheckSum (commeterRequestPacket.RawPacket, 0, CommunicationLibraryCommon.Protocols.CommeterProtocol.Consts.REQ_CMD_LENS [commeterRequestPacket.CommandCode] - 1);

      return PacketBuilderResultEnum.Ok;
    }

    /// <summary>
    /// Delegates to RSLoggerPacketBuilder, so the Commeter and RSLogger builders use one checksum
    /// rule.
    /// </summary>
    public static byte ComputeCheckSum (byte[] buffer, int offset, int count)
    {
      return RSLoggerPacketBuilder.ComputeCheckSum (buffer, offset, count);
    }
  }
}
