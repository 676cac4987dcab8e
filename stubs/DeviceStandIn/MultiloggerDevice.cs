// Device stand-in for the Multilogger data logger (Beltevo protocol with packet number): a plain stand-in for the hardware
using System;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace DeviceStandIn
{
  /// <summary>
  /// Answers the commands of the Multilogger op threads from an in-memory image. Memory (sub-address spaces):
  /// 0x81 configuration EEPROM (256 pages of 256 bytes), 0x00 data flash (1024 pages of 4096 bytes, records as
  /// BeltevoDevice.WriteRecords writes them), 0x8C 00 input 00 the EEPROM (256 bytes) of the DigiSond on an input;
  /// 0x82 00 00 00 the record pointer and 0x82 00 01 00 the RTC are registers.
  /// Read 0x13: data[0] pages of 256 bytes (record pointer 7 bytes, RTC 16 bytes, DigiSond 256 bytes without data);
  /// write 0x14. A configuration write is applied (NConf + 1) by the reset 0x06 or the erase 0x1A.
  /// </summary>
  public class MultiloggerDevice : LoggerDevice
  {
    public const uint RECORD_POINTER = 0x82000000;
    public const uint CONF = 0x81000000;
    public const uint DATA_FLASH_LENGTH = 4 * 1024 * 1024;
    public const int CHANNELS = 16;

    public MultiloggerDevice(int serialNumber)
      : base(serialNumber, DATA_FLASH_LENGTH)
    {
      Firmware = new byte[] { 0x03, 0x12 };
      HwId = 0x21;
      SwApi = 0x05;
      NConf = 0x10;
      RtcOffset = TimeSpan.FromHours(-3);
      for (int i = 0; i < 256 * 256; i++)
        Memory.Write(CONF + (uint)i, new[] { (byte)(i / 256 * 7 + i) });
      for (uint input = 0; input < 4; input++)
        for (int i = 0; i < 256; i++)
          Memory.Write(0x8C000000 + (input << 8) + (uint)i, new[] { (byte)(input * 0x40 + i) });
      RecordPointer = WriteRecords(new DateTime(2026, 1, 1), 600);
      for (int i = 0; i < Measured.Length; i++)
        Measured[i] = (byte)(i + 1);
      for (int c = 0; c < CHANNELS; c++)
      {
        // channel c: value, min, max (4 bytes each)
        Array.Copy(new byte[] { 0, 0, 1, (byte)c, 0, 0, 0, (byte)c, 0, 0, 2, (byte)c }, 0, Measured, 14 + c * 12, 12);
      }
      DevStates[0] = 0x03;
      for (int i = 0; i < TimeMarks.Length; i++)
        TimeMarks[i] = (byte)(i * 3);
      for (int i = 0; i < RtcCalibration.Length; i++)
        RtcCalibration[i] = (byte)(i * 5);
      for (int i = 0; i < Info.Length; i++)
        Info[i] = (byte)(0x40 + i);
    }

    /// <summary>
    /// CMD_DAT answer (213 bytes): 0 state, 2 pgm, 3 ee, 4 prog serial number, 6-13 counter,
    /// 14 + c * 12 channel c (value, min, max), 206-211.
    /// </summary>
    public byte[] Measured { get; } = new byte[213];

    /// <summary>
    /// CMD_DSP answer (26 bytes): 0 alarm flags.
    /// </summary>
    public byte[] DevStates { get; } = new byte[26];

    public byte[] TimeMarks { get; } = new byte[192];

    public byte[] RtcCalibration { get; } = new byte[320];

    /// <summary>
    /// CMD_INFO answer (56 bytes): 0 HwVer, 46-51 S/N, build type, month and year of assembly, 52 ModelVer, 53 SwVer.
    /// </summary>
    public byte[] Info { get; } = new byte[56];

    public byte[] HardwareKey { get; } = { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 };

    public byte[] SupplyRegisters { get; private set; } = new byte[2];

    public int Resets { get; private set; }

    /// <summary>
    /// Sub-address byte 3 and PIN of the last DeactAlarms.
    /// </summary>
    public byte DeactAlarmsSwitch { get; private set; }

    public uint DeactAlarmsPin { get; private set; }

    protected override byte[] HandleLogger(byte command, byte[] subAddress, byte[] data)
    {
      uint address = Address(subAddress);
      switch (command)
      {
        case 0x01:
          NewNB();
          var ping = new byte[56];
          Array.Copy(SerialNumberBcd(SerialNumber), ping, 4);
          Array.Copy(Firmware, 0, ping, 4, 2);
          ping[6] = HwId;
          ping[7] = SwApi;
          ping[8] = NConf;
          ping[9] = (byte)SetupAct;
          Array.Copy(NB, 0, ping, 10, 8);
          return ping;
        case 0x06:
          ApplyConfiguration();
          ServiceMode = 0;
          Resets++;
          return new byte[0];
        case (byte)BeltevoProtocolCmdCode.CMD_INFO:
          return Info;
        case (byte)BeltevoProtocolCmdCode.CMD_SI:
          return HardwareKey;
        case (byte)BeltevoProtocolCmdCode.CMD_DAT:
          return Measured;
        case 0x13:
          if (address == RECORD_POINTER)
            return new byte[] { 0, 0, (byte)(RecordPointer >> 16), (byte)(RecordPointer >> 8), (byte)RecordPointer, (byte)(FirstPageId >> 8), (byte)FirstPageId };
          if (address == RTC)
          {
            var rtc = new byte[16];
            BcdClock.Registers(DateTime.Now + RtcOffset).CopyTo(rtc, 0);
            return rtc;
          }
          if (subAddress[0] == (byte)BeltevoProtocolCmdCode.CMD_EE)
            return Memory.Read(address, 256);
          if (data.Length != 1)
            throw new DeviceError(0x83);
          return Memory.Read(address, data[0] * 256);
        case 0x19:
          DeactAlarmsSwitch = subAddress[3];
          DeactAlarmsPin = Address(data);
          DevStates[0] = 0;
          return new byte[0];
        case 0x1D:
          for (int i = 6; i < 14; i++)
            Measured[i] = 0;
          if (subAddress[3] == 1)
            for (int c = 0; c < CHANNELS; c++)
              if ((data[1 - c / 8] & (1 << (c % 8))) != 0)
              {
                Array.Copy(Measured, 14 + c * 12, Measured, 18 + c * 12, 4);
                Array.Copy(Measured, 14 + c * 12, Measured, 22 + c * 12, 4);
              }
          return new byte[0];
        case 0x1F:
          SupplyRegisters = data;
          return new byte[0];
        case (byte)BeltevoProtocolCmdCode.CMD_DSP:
          return DevStates;
        case (byte)BeltevoProtocolCmdCode.CMD_DSTR:
          return subAddress[3] == 1 ? RtcCalibration : TimeMarks;
        default:
          throw new DeviceError(0x81);
      }
    }
  }
}
