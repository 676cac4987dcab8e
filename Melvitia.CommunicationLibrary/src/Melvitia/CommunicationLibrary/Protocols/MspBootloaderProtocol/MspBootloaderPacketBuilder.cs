/*
 * Builds MspBootloader requests by handing the caller's SendData array straight to RawPacket, with
 * no framing or checksum; ParsePacket always throws InvalidOperationException.
 */
using System;
using Melvitia.CommunicationLibraryCommon.Exceptions;

namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
  public class MspBootloaderPacketBuilder : PacketBuilder
  {
    public override PacketBuilderResultEnum ParsePacket (Packet packet)
    {
      throw new InvalidOperationException ("Function ParsePacket is not indtended for use with MspBootloader.");
    }

    /// <summary>
    /// The same array reference is assigned, so a null SendData gives a null RawPacket and later
    /// edits to SendData change RawPacket.
    /// </summary>
    public override PacketBuilderResultEnum BuildPacket (Packet packet)
    {
      if (packet == null || !(packet is MspBootloaderRequestPacket)) {
        throw new ArgumentException ("Illegal value of parameter packet");
      }

      (packet as MspBootloaderRequestPacket).RawPacket = (packet as MspBootloaderRequestPacket).SendData;

      return PacketBuilderResultEnum.Ok;
    }
  }
}
