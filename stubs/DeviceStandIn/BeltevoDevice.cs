// Device stand-in base of the Beltevo protocol family (Multilogger, ULogger, SgxSensor, LoraSensor, WebSensor2): frames of the communication library's packet builder
using System;
using System.Collections.Generic;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;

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
