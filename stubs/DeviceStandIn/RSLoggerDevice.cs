// Device stand-in for the RS-logger: a plain stand-in for the hardware
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.Utils.ConvertUtils;

namespace DeviceStandIn
{
  /// <summary>
  /// RS-logger: 5-byte requests [cmd][b1][b2][b3][sum8], answers [cmd][status][data][sum8] (RSLoggerProtocol; status 0 = done,
  /// another status comes without data). The EEPROM holds the configuration image 0x000..0x1FF in the layout of the
  /// RSLoggerLibrary stand-in (device type 0x004, company code 0x0FC, BCD serial number 0x100, description 0x110) and the data
  /// memory from 0x200 (RecordPointer = bytes recorded). Requests with a bad checksum, and bytes left over after a pause, are dropped.
  /// </summary>
  public class RSLoggerDevice : Device
  {
    /// <summary>Status of an unknown command or a bad parameter.</summary>
    public const byte STATUS_BAD_REQUEST = 1;

    public const int DATA_MEMORY_ADDRESS = 0x200;

    readonly ReceivedBytes received = new ReceivedBytes();

    public RSLoggerDevice(int serialNumber)
      : base(serialNumber)
    {
      Eeprom = Enumerable.Repeat((byte)0xFF, 0x10000).ToArray();
      Array.Clear(Eeprom, 0, DATA_MEMORY_ADDRESS);
      Eeprom[0x000] = 0x01;                                   // DevDEV_ON
      Eeprom[0x001] = 0x20;                                   // DevMinmax_on
      Eeprom[0x005] = 0x09;                                   // device type rsSGX
      SetUInt32(Eeprom, 0x006, 60);                           // record interval
      SetUInt32(Eeprom, 0x00A, (2600 << 16) | 2400);          // battery capacities
      Eeprom[0x00E] = 92;
      SetUInt32(Eeprom, 0x018, (uint)BitConverter.SingleToInt32Bits(1f));
      for (int n = 1; n <= 2; n++)
      {
        int idx = 0x030 + 10 * (n - 1);
        Eeprom[idx] = 0x03 | (1 << 5);                        // exists, on, 1 decimal place
        Eeprom[idx + 1] = (byte)n;
        SetUInt32(Eeprom, idx + 2, (uint)BitConverter.SingleToInt32Bits(30f));
        SetUInt32(Eeprom, idx + 6, (uint)BitConverter.SingleToInt32Bits(-10f));
        SetText(Eeprom, 0x06C + 24 * (n - 1), 8, n == 1 ? "Temp" : "Hum");
        SetText(Eeprom, 0x06C + 24 * (n - 1) + 8, 4, n == 1 ? "C" : "%");
        SetUInt32(Eeprom, 0x130 + 48 * (n - 1), (uint)BitConverter.SingleToInt32Bits(1f));
      }
      for (int i = 0; i < 4; i++)
        Eeprom[0x0FC + i] = 0xFF;                             // company code not set
      SerialNumberBcd(serialNumber).CopyTo(Eeprom, 0x100);    // BCD serial number, highest digits first
      new byte[] { 0x15, 0x06, 0x20, 0x25 }.CopyTo(Eeprom, 0x104);
      new byte[] { 0x15, 0x06, 0x20, 0x25 }.CopyTo(Eeprom, 0x108);
      SetText(Eeprom, 0x110, 32, "RS logger stand-in");

      RecordPointer = 700;
      for (int i = 0; i < RecordPointer; i++)
        Eeprom[DATA_MEMORY_ADDRESS + i] = (byte)(i % 251);

      Clock = new BcdClock(new DateTime(2026, 1, 2, 3, 4, 5));
      StartLag = new byte[3];
      FirmwareVersion = 0x0317;
      Adc = Enumerable.Range(0, 16).Select(i => (byte)(0x40 + i)).ToArray();
      for (int ch = 1; ch <= 6; ch++)
      {
        CurrentValues[ch] = 10 + ch;
        Maxs[ch] = 25.5f + ch;
        Mins[ch] = -3.25f * ch;
      }
      EraseDurationMs = 300;
    }

    /// <summary>EEPROM 0x0000..0xFFFF: configuration 0x000..0x1FF, data memory from 0x200.</summary>
    public byte[] Eeprom { get; private set; }

    public byte StatusWordHi { get; set; }

    /// <summary>Bit 5 (SIZE18): 254 data memory pages instead of 126.</summary>
    public byte StatusWordLo { get; set; }

    public ushort FirmwareVersion { get; set; }

    /// <summary>Bytes recorded in the data memory (answer to CMD_RECPTR_READ).</summary>
    public ushort RecordPointer { get; set; }

    public BcdClock Clock { get; private set; }

    /// <summary>RTC registers 9..11: start lag minute, hour, day of month.</summary>
    public byte[] StartLag { get; private set; }

    /// <summary>Answer to CMD_ADC_READ.</summary>
    public byte[] Adc { get; set; }

    /// <summary>Per channel 1..6: the current value, and the max and min since the counters were cleared (CMD_DAT_READ).</summary>
    public float[] CurrentValues { get; } = new float[7];
    public float[] Maxs { get; } = new float[7];
    public float[] Mins { get; } = new float[7];

    public int CounterClears { get; private set; }
    public int AlarmClears { get; private set; }

    /// <summary>Number of 0x0B resets and of CMD_RESET_CLOCK restarts.</summary>
    public int Resets { get; private set; }
    public int ClockRestarts { get; private set; }

    /// <summary>Time from the first to the second answer to CMD_ERASE_DATA_MEMORY.</summary>
    public int EraseDurationMs { get; set; }

    public override void Receive(byte[] data, Action<byte[]> reply)
    {
      received.Receive(data);
      while (received.Count >= 5)
      {
        byte[] request = received.Take(5).ToArray();
        if (RSLoggerPacketBuilder.ComputeCheckSum(request, 0, 4) != request[4])
        {
          received.RemoveAt(0);
          continue;
        }
        received.RemoveRange(0, 5);
        Handle(request, reply);
      }
    }

    void Handle(byte[] request, Action<byte[]> reply)
    {
      byte cmd = request[0], b1 = request[1], b2 = request[2], b3 = request[3];
      int address = (b1 << 8) | b2;
      switch (cmd)
      {
        case ProtocolCommands.CMD_STATUS_READ:
          reply(Answer(cmd, 0, StatusWordHi, StatusWordLo));
          break;
        case ProtocolCommands.CMD_FWREV_READ:
          reply(Answer(cmd, 0, (byte)(FirmwareVersion >> 8), (byte)FirmwareVersion));
          break;
        case ProtocolCommands.CMD_EEMEM_READ:
          reply(Answer(cmd, 0, Enumerable.Range(address, b3 + 1).Select(a => Eeprom[a & 0xFFFF]).ToArray()));
          break;
        case ProtocolCommands.CMD_ADC_READ:
          reply(Answer(cmd, 0, Adc));
          break;
        case ProtocolCommands.CMD_DAT_READ:
          if (b1 < 1 || b1 > 6)
            reply(Answer(cmd, STATUS_BAD_REQUEST));
          else
            reply(Answer(cmd, 0, MspFloatBytes(Maxs[b1]).Concat(MspFloatBytes(Mins[b1])).ToArray()));
          break;
        case ProtocolCommands.CMD_ERASE_DATA_MEMORY:
          if (b1 != 0xFF || b2 != 0xAA || b3 != 0xFF)
          {
            reply(Answer(cmd, STATUS_BAD_REQUEST));
            break;
          }
          for (int a = DATA_MEMORY_ADDRESS; a < Eeprom.Length; a++)
            Eeprom[a] = 0xFF;
          RecordPointer = 0;
          reply(Answer(cmd, 0));
          Task.Delay(EraseDurationMs).ContinueWith(t => reply(Answer(cmd, 0)));
          break;
        case 0x07: // security code login
        case 0x0B: // reset
          if (cmd == 0x0B)
            Resets++;
          reply(Answer(cmd, 0));
          break;
        case ProtocolCommands.CMD_REALTIME_CLOCK_READ:
          reply(Answer(cmd, 0, Clock.GetRegisters()));
          break;
        case ProtocolCommands.CMD_RECPTR_READ:
          reply(Answer(cmd, 0, (byte)(RecordPointer >> 8), (byte)RecordPointer));
          break;
        case ProtocolCommands.CMD_RTC_WRITE:
          if (b1 >= 2 && b1 <= 8)
            Clock.SetRegister(b1 - 2, b2);
          else if (b1 >= (byte)SubAddresseConstFrom.RTCStartLag_Min && b1 <= (byte)SubAddresseConstFrom.RTCStartLag_DayOfMonth)
            StartLag[b1 - (byte)SubAddresseConstFrom.RTCStartLag_Min] = b2;
          reply(Answer(cmd, 0));
          break;
        case ProtocolCommands.CMD_CLEAR_COUNTER:
          ClearCounters();
          if (b3 != 0)
            AlarmClears++;
          reply(Answer(cmd, 0));
          break;
        case 0x0D: // clear alarms
          AlarmClears++;
          reply(Answer(cmd, 0));
          break;
        case ProtocolCommands.CMD_RESET_CLOCK:
          ClockRestarts++;
          reply(Answer(cmd, 0));
          break;
        case ProtocolCommands.SCMD_EEMEM_WRITE_EWEN:
        case ProtocolCommands.SCMD_EEMEM_WRITE_ALL_EWEN:
          Eeprom[address] = b3;
          reply(Answer(cmd, 0));
          break;
        default:
          reply(Answer(cmd, STATUS_BAD_REQUEST));
          break;
      }
    }

    void ClearCounters()
    {
      CounterClears++;
      for (int ch = 1; ch <= 6; ch++)
        Maxs[ch] = Mins[ch] = CurrentValues[ch];
    }

    static byte[] Answer(byte cmd, byte status, params byte[] data)
    {
      byte[] answer = new byte[] { cmd, status }.Concat(data).Concat(new byte[1]).ToArray();
      answer[answer.Length - 1] = RSLoggerPacketBuilder.ComputeCheckSum(answer, 0, answer.Length - 1);
      return answer;
    }

    /// <summary>IEEE single in the MSPFloat word order: high word first, each word low byte first.</summary>
    public static byte[] MspFloatBytes(float value)
    {
      uint raw = (uint)BitConverter.SingleToInt32Bits(value);
      return new[] { (byte)(raw >> 16), (byte)(raw >> 24), (byte)raw, (byte)(raw >> 8) };
    }

    internal static void SetUInt32(byte[] image, int index, uint value)
    {
      value.GetBytesBigEndian().CopyTo(image, index);
    }

    /// <summary>Text field padded with 0xFF.</summary>
    internal static void SetText(byte[] image, int index, int length, string text)
    {
      for (int i = 0; i < length; i++)
        image[index + i] = i < text.Length ? (byte)text[i] : (byte)0xFF;
    }
  }

  /// <summary>
  /// Bytes received from the host that make no whole request yet; those left over from before a pause are dropped.
  /// </summary>
  public class ReceivedBytes : List<byte>
  {
    const int PAUSE_DROPS_BYTES_MS = 100;

    DateTime lastReceivedUtc = DateTime.MinValue;

    public void Receive(byte[] data)
    {
      DateTime now = DateTime.UtcNow;
      if ((now - lastReceivedUtc).TotalMilliseconds > PAUSE_DROPS_BYTES_MS)
        Clear();
      lastReceivedUtc = now;
      AddRange(data);
    }
  }

  /// <summary>
  /// A running device clock set through its BCD registers 0..6: second, minute, hour, day of month, day of week, month, year - 2000
  /// (the order of WriteRTCHelper.PrepareWriteRtcData).
  /// </summary>
  public class BcdClock
  {
    DateTime setTo;
    DateTime setAtUtc;
    byte[] pending;

    public BcdClock(DateTime time)
    {
      Set(time);
    }

    public DateTime Now
    {
      get { return setTo + (DateTime.UtcNow - setAtUtc); }
    }

    public void Set(DateTime time)
    {
      setTo = time;
      setAtUtc = DateTime.UtcNow;
      pending = null;
    }

    public byte[] GetRegisters()
    {
      return Registers(Now);
    }

    /// <summary>
    /// The registers 0..6 of a time.
    /// </summary>
    public static byte[] Registers(DateTime t)
    {
      return new[] { t.Second, t.Minute, t.Hour, t.Day, (int)t.DayOfWeek, t.Month, t.Year % 100 }.Select(Numerics.IntToBcd).ToArray();
    }

    /// <summary>
    /// The time of the registers 0..6.
    /// </summary>
    public static DateTime Time(byte[] registers)
    {
      return new DateTime(2000 + Numerics.BcdToInt(registers[6]), Numerics.BcdToInt(registers[5]), Numerics.BcdToInt(registers[3]),
        Numerics.BcdToInt(registers[2]), Numerics.BcdToInt(registers[1]), Numerics.BcdToInt(registers[0]));
    }

    /// <summary>
    /// Sets one register; registers that make no date yet (e.g. day 31 before the month) wait for the next register.
    /// </summary>
    public void SetRegister(int index, byte value)
    {
      byte[] registers = pending ?? GetRegisters();
      registers[index] = value;
      SetRegisters(registers);
    }

    public void SetRegisters(byte[] registers)
    {
      try
      {
        Set(Time(registers));
      }
      catch (ArgumentOutOfRangeException)
      {
        pending = (byte[])registers.Clone();
      }
    }
  }
}
