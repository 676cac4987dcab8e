// Device stand-in base of the Beltevo protocol family (Multilogger, ULogger, SgxSensor, LoraSensor, WebSensor2): frames of the communication library's packet builder
using System;
using System.Collections.Generic;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Utils.ConvertUtils;
using MultiloggerConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol.Consts;

namespace DeviceStandIn
{
  /// <summary>
  /// Collects the bytes from FRAME_START to FRAME_END, decodes the frame with BeltevoProtocolsWithPNPacketBuilder
  /// (frames with a bad CRC or broken COBS are dropped, as a device does) and hands the request to Handle.
  /// The answer repeats the request's sender, second byte (packet number), command code and sub-address and carries
  /// the returned data; a DeviceError thrown by Handle is answered with its code in place of the command code
  /// and no data; Handle returning null sends no answer.
  /// </summary>
  public abstract class BeltevoDevice : Device
  {
    public const int DATA_PAGE_LENGTH = 4096;
    public const int RECORD_LENGTH = 16;

    readonly BeltevoProtocolsWithPNPacketBuilder packetBuilder = new BeltevoProtocolsWithPNPacketBuilder();
    readonly List<byte> frame = new List<byte>();

    protected BeltevoDevice(int serialNumber)
      : base(serialNumber)
    {
    }

    /// <summary>
    /// Error answer of the device: Code (CMD_ERROR_FLAG set) goes back as the command code.
    /// </summary>
    public class DeviceError : Exception
    {
      public DeviceError(byte code)
      {
        Code = code;
      }

      public byte Code { get; private set; }
    }

    /// <summary>
    /// Commands answered with an error code (command code -> error code) instead of being handled.
    /// </summary>
    public Dictionary<byte, byte> ErrorAnswers { get; } = new Dictionary<byte, byte>();

    /// <summary>
    /// Answers one request: its data, or null for no answer; throws DeviceError for an error answer.
    /// </summary>
    protected abstract byte[] Handle(byte sender, byte secondByte, byte command, byte[] subAddress, byte[] data);

    public override void Receive(byte[] data, Action<byte[]> reply)
    {
      foreach (byte b in data)
      {
        if (frame.Count == 0 && b != BeltevoProtocolsPacketBuilder.FRAME_START)
          continue;
        frame.Add(b);
        if (b != BeltevoProtocolsPacketBuilder.FRAME_END)
          continue;
        var request = new BeltevoProtocolWithPNPacket { CobsEncodedRawPacket = frame.ToArray() };
        frame.Clear();
        try
        {
          if (packetBuilder.ParsePacket(request) != PacketBuilderResultEnum.Ok)
            continue;
        }
        catch (Exception)
        {
          continue;
        }
        byte command = request.CommandCode;
        byte[] answer;
        try
        {
          if (ErrorAnswers.TryGetValue(command, out byte code))
            throw new DeviceError(code);
          answer = Handle(request.Sender, request.PacketNumber, request.CommandCode, request.SubAddress, request.Data);
          if (answer == null)
            continue;
        }
        catch (DeviceError error)
        {
          command = error.Code;
          answer = new byte[0];
        }
        var response = new BeltevoProtocolWithPNPacket(request.Sender, command, request.SubAddress, answer) { PacketNumber = request.PacketNumber };
        packetBuilder.BuildPacket(response);
        reply(response.CobsEncodedRawPacket);
      }
    }

    /// <summary>
    /// Big-endian 32-bit value of a sub-address.
    /// </summary>
    protected static uint Address(byte[] subAddress)
    {
      return (uint)(subAddress[0] << 24 | subAddress[1] << 16 | subAddress[2] << 8 | subAddress[3]);
    }

    /// <summary>
    /// Serial number as 4 BCD bytes, highest digits first.
    /// </summary>
    protected static byte[] SerialNumberBcd(int serialNumber)
    {
      var bcd = new byte[4];
      for (int i = 3; i >= 0; i--, serialNumber /= 100)
        bcd[i] = Numerics.IntToBcd(serialNumber % 100);
      return bcd;
    }

    /// <summary>
    /// Time as WriteRTCHelper writes it: BCD second, minute, hour, day, day of week, month, year - 2000.
    /// </summary>
    protected static void RtcBcd(DateTime time, byte[] data)
    {
      data[0] = Numerics.IntToBcd(time.Second);
      data[1] = Numerics.IntToBcd(time.Minute);
      data[2] = Numerics.IntToBcd(time.Hour);
      data[3] = Numerics.IntToBcd(time.Day);
      data[4] = Numerics.IntToBcd((int)time.DayOfWeek);
      data[5] = Numerics.IntToBcd(time.Month);
      data[6] = Numerics.IntToBcd(time.Year % 100);
    }

    protected static DateTime RtcTime(byte[] data)
    {
      return new DateTime(2000 + Numerics.BcdToInt(data[6]), Numerics.BcdToInt(data[5]), Numerics.BcdToInt(data[3]),
        Numerics.BcdToInt(data[2]), Numerics.BcdToInt(data[1]), Numerics.BcdToInt(data[0]));
    }

    /// <summary>
    /// Writes count data records into the data flash pages from address 0 (page ids from firstPageId);
    /// returns the record pointer (address of the next record).
    /// Page: 0-1 page id (little-endian), 2-3 DATAFLASH_EXTENDED_HEADER_MARK (the same in both loggers),
    /// then records of RECORD_LENGTH bytes: seconds since 2000-01-01 (big-endian), 6 channels of 2 bytes (big-endian).
    /// </summary>
    protected static uint WriteRecords(SparseMemory memory, ushort firstPageId, DateTime start, int count)
    {
      const int perPage = (DATA_PAGE_LENGTH - 4) / RECORD_LENGTH;
      uint pointer = 0;
      for (int r = 0; r < count; r++)
      {
        uint page = (uint)(r / perPage) * DATA_PAGE_LENGTH;
        if (r % perPage == 0)
        {
          ushort id = (ushort)(firstPageId + r / perPage);
          byte[] mark = MultiloggerConsts.DATAFLASH_EXTENDED_HEADER_MARK;
          memory.Write(page, new byte[] { (byte)id, (byte)(id >> 8), mark[0], mark[1] });
        }
        var record = new byte[RECORD_LENGTH];
        uint seconds = (uint)(start.AddMinutes(r) - new DateTime(2000, 1, 1)).TotalSeconds;
        record[0] = (byte)(seconds >> 24);
        record[1] = (byte)(seconds >> 16);
        record[2] = (byte)(seconds >> 8);
        record[3] = (byte)seconds;
        for (int c = 0; c < 6; c++)
        {
          record[4 + 2 * c] = (byte)(r >> 8);
          record[5 + 2 * c] = (byte)(r + c);
        }
        pointer = page + 4 + (uint)(r % perPage) * RECORD_LENGTH;
        memory.Write(pointer, record);
        pointer += RECORD_LENGTH;
      }
      return pointer;
    }

    /// <summary>
    /// SetupAct register after the SetupAct command (0x1C) with pConf: 0 keeps the device for the PC
    /// (EditConfFromPCInProgressAndInformPC), 6 prepares it for reading/erasing (FlashEraseInProgressAndInformPC),
    /// any other value (1, 7, 2) ends the keeping.
    /// </summary>
    protected static SetupActEnum SetupActAfter(byte pConf)
    {
      switch (pConf)
      {
        case 0:
          return SetupActEnum.EditConfFromPCInProgressAndInformPC;
        case 6:
          return SetupActEnum.FlashEraseInProgressAndInformPC;
        default:
          return SetupActEnum.Normal;
      }
    }
  }

  /// <summary>
  /// Sparse byte memory of a device, addressed by the 32-bit sub-address (space in the highest byte);
  /// bytes never written or erased read 0xFF.
  /// </summary>
  public class SparseMemory
  {
    readonly Dictionary<uint, byte[]> pages = new Dictionary<uint, byte[]>();

    public byte[] Read(uint address, int length)
    {
      var result = new byte[length];
      for (int i = 0; i < length; i++)
      {
        uint a = address + (uint)i;
        result[i] = pages.TryGetValue(a & ~0xFFu, out byte[] page) ? page[a & 0xFF] : (byte)0xFF;
      }
      return result;
    }

    public void Write(uint address, byte[] data)
    {
      for (int i = 0; i < data.Length; i++)
      {
        uint a = address + (uint)i;
        if (!pages.TryGetValue(a & ~0xFFu, out byte[] page))
        {
          page = new byte[256];
          for (int j = 0; j < 256; j++)
            page[j] = 0xFF;
          pages[a & ~0xFFu] = page;
        }
        page[a & 0xFF] = data[i];
      }
    }

    /// <summary>
    /// Erases length bytes from address to 0xFF.
    /// </summary>
    public void Erase(uint address, uint length)
    {
      for (uint a = address; a - address < length; a++)
      {
        if ((a & 0xFF) == 0 && length - (a - address) >= 256)
        {
          pages.Remove(a);
          a += 255;
        }
        else if (pages.TryGetValue(a & ~0xFFu, out byte[] page))
          page[a & 0xFF] = 0xFF;
      }
    }
  }
}
