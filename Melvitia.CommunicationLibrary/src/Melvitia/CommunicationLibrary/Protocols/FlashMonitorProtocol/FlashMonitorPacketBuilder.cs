/*
 * Builds FlashMonitor requests by using the caller's SendData array as RawPacket, with no framing
 * or checksum; ParsePacket always throws.
 */
using System;

using Melvitia.CommunicationLibraryCommon.Exceptions;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
  public class FlashMonitorPacketBuilder : PacketBuilder
  {
    public override PacketBuilderResultEnum ParsePacket(Packet packet)
    {
      throw new InvalidOperationException("Function ParsePacket is not intended for use with FlashMonitor.");
    }

    /// <summary>
    /// The same array reference is assigned, so a null SendData gives a null RawPacket and later
    /// edits to SendData show up in RawPacket.
    /// </summary>
    public override PacketBuilderResultEnum BuildPacket(Packet packet)
    {
      if (packet == null || !(packet is FlashMonitorRequestPacket))
      {
        throw new ArgumentException("Illegal value of parameter packet");
      }

      (packet as FlashMonitorRequestPacket).RawPacket = (packet as FlashMonitorRequestPacket).SendData;

      return PacketBuilderResultEnum.Ok;
    }
  }
}
