/*
 * Turns an XPortFlash request packet into raw bytes for a read, write or reset job. Parsing is
 * refused with InvalidOperationException, so this builder only works outbound. Each job starts
 * from a fixed four-byte header taken from Consts. It then patches single nibbles with the
 * request's area number or reset flag, or appends the write data or version-specific reset bytes.
 */
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;
using System;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol {

  public class XPortFlashPacketBuilder : PacketBuilder {


    public override PacketBuilderResultEnum ParsePacket(Packet packet) {
      throw new InvalidOperationException("Function ParsePacket is not indtended for use with XPortFlash.");
    }


    public override PacketBuilderResultEnum BuildPacket(Packet packet) {
      // Rejects null and any other packet type before the cast, so mPacket is never null below.
      if (packet == null || !(packet is XPortFlashRequestPacket)) {
        throw new ArgumentException("Illegal value of parameter packet");
      }

      XPortFlashRequestPacket mPacket = packet as XPortFlashRequestPacket;
      switch (mPacket.Job) {
        case Job.Read:
          mPacket.RawPacket = new byte[4];
          Array.Copy(Consts.READ_HEADER_MASK, 0, mPacket.RawPacket, 0, 4);
          // Keeps the high nibble of header byte 3 and puts the area number into its low nibble.
          mPacket.RawPacket[3] = (byte) ((mPacket.RawPacket[3] & 0xF0) | AreaHelper.AreaToNumber(mPacket.Area));
          break;

        case Job.Write:
          if (mPacket.Data == null) {
            throw new ArgumentException("Data can not be null");
          }
          // The payload must match the area's length exactly. For example, an area length of 8
          // needs 8 data bytes and gives a 12-byte packet.
          if (mPacket.Data.Length != Consts.AREA_LENS[mPacket.Area]) {
            throw new ArgumentException("Illegal data length");
          }
          mPacket.RawPacket = new byte[4 + Consts.AREA_LENS[mPacket.Area]];
          Array.Copy(Consts.WRITE_HEADER_MASK, 0, mPacket.RawPacket, 0, 4);
          Array.Copy(mPacket.Data, 0, mPacket.RawPacket, 4, Consts.AREA_LENS[mPacket.Area]);
          mPacket.RawPacket[3] = (byte) ((mPacket.RawPacket[3] & 0xF0) | AreaHelper.AreaToNumber(mPacket.Area));
          // The low nibble of byte 1 becomes 0 when a reset after the write is requested, and 1
          // otherwise.
          mPacket.RawPacket[1] = (byte) ((mPacket.RawPacket[1] & 0xF0) | (mPacket.ResetAfterWriteRequested ? 0 : 1));
          break;

        case Job.Reset:
          mPacket.RawPacket = new byte[6];
          Array.Copy(Consts.RESET_HEADER, 0, mPacket.RawPacket, 0, 4);
          // Two bytes chosen by the packet's version follow the four-byte header, making six bytes
          // in all.
          Array.Copy(Consts.RESET_DATA[mPacket.Version], 0, mPacket.RawPacket, 4, 2);
          break;

        default:
          throw new NotImplementedException("XPortFlashPacketBuilder.BuildPacket : unknown Job");
      }
      return PacketBuilderResultEnum.Ok;
    }

  } // End class

} // End namespace
