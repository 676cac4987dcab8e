// Device stand-in for the ULogger data logger (Beltevo protocol with packet number, login): a plain stand-in for the hardware
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Melvitia.Utils.ConvertUtils;

namespace DeviceStandIn
{
  /// <summary>
  /// Answers the commands of the ULogger op threads from an in-memory image. Memory (sub-address spaces):
  /// 0x81 the processor flash (64 KiB: information memory D, C, B, A at 0x1800..0x19FF, configuration at 0x7600..0x83FF),
  /// 0x82 the RAM (additional data at 0x2400, serial number byte at 0x8003), 0x00 the data flash (512 pages of 4096 bytes,
  /// records as LoggerDevice.WriteRecords writes them), 0x8E the service memory; 0x82 00 01 00 is the RTC.
  /// Read 0x13: data[0] pages of 256 bytes (RTC 8 bytes); write 0x14; erase 0x15 (128 bytes), 0x16 (4096), 0x17 (64 KiB).
  /// With SecureComm every command but the ping (0x01), the login (0x02) and the serial number read answers
  /// 0xBC until a login; each ping draws a new NB and logs out.
  /// </summary>
  public class ULoggerDevice : LoggerDevice
  {
    public const uint SERIAL_NUMBER_BYTE = 0x82008000;
    public const uint DATA_FLASH_LENGTH = 512 * 4096;
    public const int CHANNELS = 8;

    public ULoggerDevice(int serialNumber)
      : base(serialNumber, DATA_FLASH_LENGTH)
    {
      Firmware = new byte[] { 0x04, 0x07 };
      HwId = 0x31;
      SwApi = 0x06;
      NConf = 0x20;
      RtcOffset = TimeSpan.FromHours(2);
      for (int i = 0x1800; i < 0x1A00; i++)
        Memory.Write(0x81000000 + (uint)i, new[] { (byte)(i * 3) });
      for (int i = 0x7600; i < 0x8400; i++)
        Memory.Write(0x81000000 + (uint)i, new[] { (byte)(i / 256 + i) });
      for (int i = 0; i < 0x4000; i++)
        Memory.Write(0x82002400 + (uint)i, new[] { (byte)(i >> 4) });
      for (int i = 0; i < 0x10000; i += 16)
        Memory.Write(0x8E1B0000 + (uint)i, new[] { (byte)(i >> 8) });
      Memory.Write(SERIAL_NUMBER_BYTE, SerialNumberBcd(serialNumber));
      RecordPointer = WriteRecords(new DateTime(2026, 2, 1), 700);
      for (int c = 0; c < CHANNELS; c++)
      {
        Values[c] = 1000 + c;
        MinValues[c] = 900 + c;
        MaxValues[c] = 1100 + c;
      }
      for (int i = 0; i < RawData.Length; i++)
        RawData[i] = (byte)(0xA0 + i);
    }

    /// <summary>
    /// Ping answers 56 bytes (the last serial number byte is then read from SERIAL_NUMBER_BYTE + 3).
    /// </summary>
    public bool CompactPing { get; set; }

    /// <summary>
    /// The device asks for a login (ping byte 12).
    /// </summary>
    public bool SecureComm { get; set; }

    /// <summary>
    /// Users of the secure communication: name, user number answered to the login, password.
    /// </summary>
    public Dictionary<string, Tuple<byte, string>> Users { get; } = new Dictionary<string, Tuple<byte, string>>
    {
      { "admin", Tuple.Create((byte)1, "secret") },
      { "operator", Tuple.Create((byte)2, "op-pass") },
    };

    /// <summary>
    /// User number of the current login (null: nobody logged in).
    /// </summary>
    public byte? LoggedInUser { get; private set; }

    public int[] Values { get; } = new int[CHANNELS];

    public int[] MinValues { get; } = new int[CHANNELS];

    public int[] MaxValues { get; } = new int[CHANNELS];

    public uint[] ClearTimes { get; } = new uint[CHANNELS];

    public byte Alarm1 { get; set; } = 1;

    public byte Alarm2 { get; set; } = 1;

    /// <summary>
    /// Switch (sub-address byte 3) of the last clear of counters and min/max values.
    /// </summary>
    public byte ClearSwitch { get; private set; }

    public uint DeactAlarmsPin { get; private set; }

    public byte[] RawData { get; } = new byte[24];

    public bool DevOn { get; private set; } = true;

    public int Reboots { get; private set; }

    /// <summary>
    /// Data byte 0 of the last quick idle command (1 freeze, 3 idle).
    /// </summary>
    public byte IdleMode { get; private set; }

    protected override byte[] Handle(byte sender, byte secondByte, byte command, byte[] subAddress, byte[] data)
    {
      if (SecureComm && LoggedInUser == null && command != 0x01 && command != 0x02 && !(command == 0x13 && Address(subAddress) == SERIAL_NUMBER_BYTE))
        throw new DeviceError(ACCESS_RIGHTS_ERROR);
      return base.Handle(sender, secondByte, command, subAddress, data);
    }

    protected override byte[] HandleLogger(byte command, byte[] subAddress, byte[] data)
    {
      uint address = Address(subAddress);
      switch (command)
      {
        case 0x01:
          NewNB();
          LoggedInUser = null;
          var ping = new byte[CompactPing ? 56 : 57];
          Array.Copy(Firmware, 0, ping, 0, 2);
          ping[2] = (byte)(DevOn ? 1 : 0);
          ping[7] = NConf;
          ping[9] = SwApi;
          ping[10] = HwId;
          ping[11] = (byte)SetupAct;
          ping[12] = (byte)(SecureComm ? 1 : 0);
          Array.Copy(NB, 0, ping, 13, 8);
          Array.Copy(SerialNumberBcd(SerialNumber), 0, ping, 53, CompactPing ? 3 : 4);
          return ping;
        case 0x02:
          return new[] { Login(data) };
        case 0x06:
          ApplyConfiguration();
          return new byte[0];
        case 0x11:
          return Measured(subAddress[3] == 0);
        case 0x12:
          return RawData;
        case 0x13:
          if (address == RTC)
          {
            var rtc = new byte[8];
            BcdClock.Registers(DateTime.Now + RtcOffset).CopyTo(rtc, 0);
            return rtc;
          }
          if (data.Length != 1)
            throw new DeviceError(0x83);
          return Memory.Read(address, data[0] * 256);
        case 0x15:
          Memory.Erase(address, 128);
          return new byte[0];
        case 0x16:
          Memory.Erase(address, 4096);
          return new byte[0];
        case 0x17:
          Memory.Erase(address, 0x10000);
          return new byte[0];
        case 0x19:
          DeactAlarmsPin = Address(data);
          if ((subAddress[3] & 1) != 0)
            Alarm1 = 0;
          if ((subAddress[3] & 2) != 0)
            Alarm2 = 0;
          return new byte[0];
        case 0x1D:
          ClearSwitch = subAddress[3];
          for (int c = 0; c < CHANNELS; c++)
            if ((data[0] & (1 << c)) != 0)
            {
              MinValues[c] = MaxValues[c] = Values[c];
              ClearTimes[c] = (uint)(DateTime.Now + RtcOffset - new DateTime(2000, 1, 1)).TotalSeconds;
            }
          return new byte[0];
        case 0x1F:
          if (subAddress[3] == 2)
          {
            if (data[0] == 1)
              DevOn = false;
            else
              Reboots++;
          }
          else
            IdleMode = data[0];
          return new byte[0];
        case 0x20:
          // 0-1 AState, 2-4 record pointer, 5-6 page id (big-endian), 7-10 IntTemp
          var states = new byte[30];
          states[2] = (byte)(RecordPointer >> 16);
          states[3] = (byte)(RecordPointer >> 8);
          states[4] = (byte)RecordPointer;
          states[5] = (byte)(FirstPageId >> 8);
          states[6] = (byte)FirstPageId;
          states[10] = 23;
          return states;
        default:
          throw new DeviceError(0x81);
      }
    }

    /// <summary>
    /// Login data: user name (16 bytes, zero padded), 8 bytes of the SHA-1 of the password mixed with NB
    /// (as ULoggerPingOpThread computes them); answers the user number or ACCESS_RIGHTS_ERROR.
    /// </summary>
    byte Login(byte[] data)
    {
      if (data.Length != 24 || !Users.TryGetValue(Encoding.Default.GetString(data, 0, 16).TrimEnd('\0'), out Tuple<byte, string> user)
        || !LoginHash(SHA1.HashData(Encoding.Default.GetBytes(user.Item2)), NB).SequenceEqual(data.Skip(16)))
      {
        LoggedInUser = null;
        throw new DeviceError(ACCESS_RIGHTS_ERROR);
      }
      LoggedInUser = user.Item1;
      return user.Item1;
    }

    static byte[] LoginHash(byte[] passwordHash, byte[] nb)
    {
      var result = new byte[8];
      for (int i = 0; i < 8; i++)
      {
        byte b = nb[i];
        for (int j = 0; j < 8; j++)
        {
          result[i] += (byte)(passwordHash[j] ^ b);
          b = (byte)((b << 1) | (b >> 7));
        }
      }
      return result;
    }

    /// <summary>
    /// Command 0x11 answer: 0-1 AState, 2 MemOccP, 3-6 ATime, 7 Alarm1, 8 Alarm2, 9 BattP, 10 Aux0, 11 Aux1, 12 DevON,
    /// then per channel value, min, max (and in the full variant clear, min and max times), 4 bytes each, big-endian;
    /// then SlfBat (4 bytes).
    /// </summary>
    byte[] Measured(bool basic)
    {
      int channelLength = basic ? 12 : 24;
      var data = new byte[16 + CHANNELS * channelLength + 4];
      data[2] = (byte)(RecordPointer * 100 / DATA_FLASH_LENGTH);
      data[7] = Alarm1;
      data[8] = Alarm2;
      data[9] = 87;
      data[12] = (byte)(DevOn ? 1 : 0);
      for (int c = 0; c < CHANNELS; c++)
      {
        int offset = 16 + c * channelLength;
        ((uint)Values[c]).GetBytesBigEndian().CopyTo(data, offset);
        ((uint)MinValues[c]).GetBytesBigEndian().CopyTo(data, offset + 4);
        ((uint)MaxValues[c]).GetBytesBigEndian().CopyTo(data, offset + 8);
        if (!basic)
          ClearTimes[c].GetBytesBigEndian().CopyTo(data, offset + 12);
      }
      data[data.Length - 1] = 99;
      return data;
    }
  }
}
