// Device stand-in for the Lantronix XPort setup records (XPort flash protocol over UDP): a plain stand-in for the hardware
using System;
using System.Collections.Generic;
using System.Linq;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace DeviceStandIn
{
  /// <summary>
  /// One setup record per area (Consts.AREA_LENS bytes). Each request is one datagram with a 4-byte header
  /// (Consts.READ_HEADER_MASK / WRITE_HEADER_MASK with the area number in the low nibble of byte 3, RESET_HEADER);
  /// the answer starts with the request's header: a read follows it with the record, a write stores the record
  /// (and resets unless the low nibble of header byte 1 is set), a reset (RESET_HEADER + RESET_DATA) resets.
  /// Other datagrams are not answered.
  /// </summary>
  public class XPortDevice : Device
  {
    public XPortDevice(int serialNumber)
      : base(serialNumber)
    {
      Areas = new Dictionary<AreaEnum, byte[]>();
      foreach (AreaEnum area in Consts.AREA_LENS.Keys)
        Areas[area] = Enumerable.Range(0, Consts.AREA_LENS[area]).Select(i => (byte)(AreaHelper.AreaToNumber(area) * 16 + i)).ToArray();
    }

    /// <summary>
    /// The setup records.
    /// </summary>
    public Dictionary<AreaEnum, byte[]> Areas { get; private set; }

    /// <summary>
    /// Number of resets (reset requests and writes with reset).
    /// </summary>
    public int Resets { get; private set; }

    public override void Receive(byte[] data, Action<byte[]> reply)
    {
      if (data.Length < 4)
        return;
      byte[] header = data.Take(4).ToArray();
      if (header.SequenceEqual(Consts.RESET_HEADER) && data.Length == 6 && Consts.RESET_DATA.Values.Any(d => d.SequenceEqual(data.Skip(4))))
      {
        Resets++;
        reply(header);
        return;
      }
      AreaEnum? area = Consts.AREA_LENS.Keys.Cast<AreaEnum?>().FirstOrDefault(a => AreaHelper.AreaToNumber(a.Value) == (header[3] & 0x0F));
      if (area == null)
        return;
      if (Matches(header, Consts.READ_HEADER_MASK, 0xFF) && data.Length == 4)
        reply(header.Concat(Areas[area.Value]).ToArray());
      else if (Matches(header, Consts.WRITE_HEADER_MASK, 0xF0) && data.Length == 4 + Consts.AREA_LENS[area.Value])
      {
        Areas[area.Value] = data.Skip(4).ToArray();
        if ((header[1] & 0x0F) == 0)
          Resets++;
        reply(header);
      }
    }

    /// <summary>
    /// Header equals the mask but for the area nibble (and the bits of byte 1 outside byte1Mask).
    /// </summary>
    static bool Matches(byte[] header, byte[] mask, byte byte1Mask)
    {
      return header[0] == mask[0] && (header[1] & byte1Mask) == (mask[1] & byte1Mask) && header[2] == mask[2] && (header[3] & 0xF0) == (mask[3] & 0xF0);
    }
  }
}
