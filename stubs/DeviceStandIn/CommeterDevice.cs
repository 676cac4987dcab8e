// Device stand-in for the Commeter: a plain stand-in for the hardware
using System;
using System.Linq;
using System.Threading.Tasks;
using Melvitia.CommunicationLibrary.Protocols.CommeterProtocol;
using Melvitia.Utils.ConvertUtils;
using CommeterConsts = Melvitia.CommunicationLibraryCommon.Protocols.CommeterProtocol.Consts;

namespace DeviceStandIn
{
  /// <summary>
  /// Commeter: requests [cmd][len = total - 2][payload][sum8] of the lengths in Consts.REQ_CMD_LENS, answers framed the same way
  /// (CommeterProtocol). The 32 KiB EEPROM holds the data memory in 16-byte lines from 0x0000 (UsedLines of them, the
  /// configuration lines 0x1F00..0x1FFF skipped), the configuration block 0x1F00..0x1FFF in the layout of the CommeterDLibrary
  /// stand-in (record mode 0x12, description 0xD0, device type 0xEE, BCD serial number 0xF0, record type 0x1F at 0xF4, firmware
  /// 0xF5) and the RTC buffer 0x7F00..0x7F06 that command 0x02 register 0 loads into the clock (CommeterWriteRTCOpThread).
  /// Requests of unknown commands, wrong lengths or bad checksums, and bytes left over after a pause, are dropped unanswered.
  /// </summary>
  public class CommeterDevice : Device
  {
    public const int CONF_ADDRESS = 0x1F00;
    public const int RTC_BUFFER_ADDRESS = 0x7F00;
    public const int LINE_LENGTH = 16;

    /// <summary>Data memory lines: 0x0000..0x7EFF without the 16 configuration lines.</summary>
    public const int DATA_LINES = RTC_BUFFER_ADDRESS / LINE_LENGTH - 16;

    readonly ReceivedBytes received = new ReceivedBytes();

    public CommeterDevice(int serialNumber)
      : base(serialNumber)
    {
      Eeprom = Enumerable.Repeat((byte)0xFF, 0x8000).ToArray();
      Array.Clear(Eeprom, CONF_ADDRESS, 0xD0);
      Eeprom[CONF_ADDRESS + 0x00] = 0x01;                                     // DevDEV_ON
      RSLoggerDevice.SetUInt32(Eeprom, CONF_ADDRESS + 0x02, 60);              // record interval
      new byte[] { 0x15, 0x06, 0x20, 0x25 }.CopyTo(Eeprom, CONF_ADDRESS + 0x0A);
      for (int i = 0; i < 16; i++)
        Eeprom[CONF_ADDRESS + 0x13 + i] = 0xFF;                               // no password
      for (int n = 1; n <= 2; n++)
      {
        int idx = CONF_ADDRESS + 0x28 + 42 * (n - 1);
        Eeprom[idx] = 0x03 | (1 << 5);                                        // exists, on, 1 decimal place
        Eeprom[idx + 1] = (byte)n;
        RSLoggerDevice.SetUInt32(Eeprom, idx + 10, (uint)BitConverter.SingleToInt32Bits(1f));
        RSLoggerDevice.SetText(Eeprom, idx + 30, 8, n == 1 ? "Temp" : "Press");
        RSLoggerDevice.SetText(Eeprom, idx + 38, 4, n == 1 ? "C" : "kPa");
      }
      RSLoggerDevice.SetText(Eeprom, CONF_ADDRESS + 0xD0, 16, "Commeter C4141");
      Array.Clear(Eeprom, CONF_ADDRESS + 0xE0, 0x10);
      Eeprom[CONF_ADDRESS + 0xEE] = 0x04;                                     // device type
      SerialNumberBcd(serialNumber).CopyTo(Eeprom, CONF_ADDRESS + 0xF0);      // BCD serial number, highest digits first
      Eeprom[CONF_ADDRESS + 0xF4] = 0x1F;
      FirmwareVersion = 0x23;

      UsedLines = 40;
      for (int line = 0; line < UsedLines; line++)
        for (int i = 0; i < LINE_LENGTH; i++)
          Eeprom[LineAddress(line) + i] = (byte)(line + i);

      Clock = new BcdClock(new DateTime(2026, 1, 2, 3, 4, 5));
      EraseDurationMs = 300;
    }

    /// <summary>EEPROM 0x0000..0x7FFF.</summary>
    public byte[] Eeprom { get; private set; }

    public byte StatusWordHi { get; set; }
    public byte StatusWordLo { get; set; }

    /// <summary>Answer to 0x1F, kept at configuration byte 0xF5 too.</summary>
    public byte FirmwareVersion
    {
      get { return Eeprom[CONF_ADDRESS + 0xF5]; }
      set { Eeprom[CONF_ADDRESS + 0xF5] = value; }
    }

    /// <summary>Recorded data memory lines.</summary>
    public int UsedLines { get; set; }

    public BcdClock Clock { get; private set; }

    /// <summary>Time from the first to the second answer to the erase command.</summary>
    public int EraseDurationMs { get; set; }

    /// <summary>
    /// EEPROM address of a data memory line (the configuration lines are skipped).
    /// </summary>
    public static int LineAddress(int line)
    {
      return (line < CONF_ADDRESS / LINE_LENGTH ? line : line + 16) * LINE_LENGTH;
    }

    public override void Receive(byte[] data, Action<byte[]> reply)
    {
      received.Receive(data);
      while (received.Count >= 2)
      {
        int length;
        if (!CommeterConsts.REQ_CMD_LENS.TryGetValue(received[0], out length) || received[1] != length - 2)
        {
          received.RemoveAt(0);
          continue;
        }
        if (received.Count < length)
          return;
        byte[] request = received.Take(length).ToArray();
        if (CommeterPacketBuilder.ComputeCheckSum(request, 0, length - 1) != request[length - 1])
        {
          received.RemoveAt(0);
          continue;
        }
        received.RemoveRange(0, length);
        Handle(request, reply);
      }
    }

    void Handle(byte[] request, Action<byte[]> reply)
    {
      byte cmd = request[0];
      int address = request.Length >= 4 ? ((request[2] << 8) | request[3]) & 0x7FFF : 0;
      switch (cmd)
      {
        case 0x01: // read RTC
          reply(Answer(cmd, Clock.GetRegisters()));
          break;
        case 0x02: // load the RTC register
          if (request[2] != 0)
            return;
          Clock.SetRegisters(Eeprom.Skip(RTC_BUFFER_ADDRESS).Take(7).ToArray());
          reply(Answer(cmd));
          break;
        case 0x05: // read an EEPROM line
          reply(Answer(cmd, Enumerable.Range(address, LINE_LENGTH).Select(a => Eeprom[a & 0x7FFF]).ToArray()));
          break;
        case 0x06: // write an EEPROM byte
          Eeprom[address] = request[4];
          reply(Answer(cmd));
          break;
        case CommeterProtocol.CMD_ERASE_DATA_MEMORY:
          for (int line = 0; line < DATA_LINES; line++)
            for (int i = 0; i < LINE_LENGTH; i++)
              Eeprom[LineAddress(line) + i] = 0xFF;
          UsedLines = 0;
          reply(Answer(cmd));
          Task.Delay(EraseDurationMs).ContinueWith(t => reply(Answer(cmd)));
          break;
        case 0x0A: // status word
          reply(Answer(cmd, StatusWordHi, StatusWordLo));
          break;
        case 0x10: // last written record: memory occupancy in per mille, stored values (BCD, highest digits first)
          byte[] occupancy = new byte[2], stored = new byte[2];
          Numerics.IntToBcd(UsedLines * 1000 / DATA_LINES, occupancy, 0, 2);
          Numerics.IntToBcd(UsedLines, stored, 0, 2);
          reply(Answer(cmd, occupancy[1], occupancy[0], stored[1], stored[0]));
          break;
        case 0x1F: // firmware version
          reply(Answer(cmd, FirmwareVersion));
          break;
      }
    }

    static byte[] Answer(byte cmd, params byte[] data)
    {
      byte[] answer = new byte[] { cmd, (byte)(data.Length + 1) }.Concat(data).Concat(new byte[1]).ToArray();
      answer[answer.Length - 1] = CommeterPacketBuilder.ComputeCheckSum(answer, 0, answer.Length - 1);
      return answer;
    }
  }
}
