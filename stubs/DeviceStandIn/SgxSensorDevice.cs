// Device stand-in for the SGX sensor (Beltevo protocol with packet number): a plain stand-in for the hardware
using System;
using System.Linq;

namespace DeviceStandIn
{
  /// <summary>
  /// The sensors of the SGX family (SgxSensor, LoraSensor): one memory space of 32-bit addresses
  /// (configuration page 0x82001000, configuration page 0x81000000 that the PC writes, the rest for the service reads),
  /// the identity that the start of communication (0x01) returns and the blocks of the other reads.
  /// Commands: 0x01 start of communication (21 bytes), 0x04 enter service mode (key NB xor 0xA3, mode 1-4),
  /// 0x06 reset, 0x11 current measured data / identification (30 bytes), 0x12 raw data / user tag (24 bytes),
  /// 0x13 read of data[0] pages of 256 bytes (one page without data), 0x14 write, 0x1E parameters (12 bytes).
  /// </summary>
  public abstract class SensorDevice : BeltevoDevice
  {
    public const byte CMD_START_COMM = 0x01;
    public const byte CMD_ENTER_SERVICE = 0x04;
    public const byte CMD_RESET = 0x06;
    public const byte CMD_MEASURED_DATA = 0x11;
    public const byte CMD_RAW_DATA = 0x12;
    public const byte CMD_READ = 0x13;
    public const byte CMD_WRITE = 0x14;
    public const byte CMD_PARAMETERS = 0x1E;

    /// <summary>Error answer to an unknown command.</summary>
    public const byte ERROR_UNKNOWN_COMMAND = 0x81;
    /// <summary>Error answer to a wrong service mode key or mode.</summary>
    public const byte ERROR_ACCESS = 0xBC;

    public const uint ADDRESS_CONF_FACTORY = 0x82001000;
    public const uint ADDRESS_CONF = 0x81000000;
    public const int PAGE_SIZE = 256;

    readonly Random random = new Random();

    protected SensorDevice(int serialNumber, byte hwId)
      : base(serialNumber)
    {
      Firmware = new byte[] { 0x02, 0x15 };
      HwId = hwId;
      SwApi = 3;
      Scom = 1;
      NConf = 7;
      BattP = 87;
      CustId = 5;
      NB = new byte[8];
      MeasuredData = Enumerable.Range(0, 30).Select(i => (byte)(0x30 + i)).ToArray();
      RawData = Enumerable.Range(0, 24).Select(i => (byte)(0x60 + i)).ToArray();
      Parameters = Enumerable.Range(0, 12).Select(i => (byte)(0x90 + i)).ToArray();
      Memory.Write(ADDRESS_CONF_FACTORY, Enumerable.Range(0, PAGE_SIZE).Select(i => (byte)i).ToArray());
      Memory.Write(ADDRESS_CONF, Enumerable.Range(0, PAGE_SIZE).Select(i => (byte)(255 - i)).ToArray());
    }

    public byte[] Firmware { get; set; }
    public byte HwId { get; set; }
    public byte SwApi { get; set; }
    public byte Scom { get; set; }
    public byte NConf { get; set; }
    public byte BattP { get; set; }
    public byte CustId { get; set; }

    /// <summary>
    /// Random bytes of the last start of communication (the key of the service mode entry).
    /// </summary>
    public byte[] NB { get; private set; }

    /// <summary>
    /// Answer to 0x11 (30 bytes).
    /// </summary>
    public byte[] MeasuredData { get; set; }

    /// <summary>
    /// Answer to 0x12 (24 bytes).
    /// </summary>
    public byte[] RawData { get; set; }

    /// <summary>
    /// Answer to 0x1E (12 bytes).
    /// </summary>
    public byte[] Parameters { get; set; }

    public SparseMemory Memory { get; } = new SparseMemory();

    /// <summary>
    /// Service mode entered last (1-4), 0 after a reset.
    /// </summary>
    public int ServiceMode { get; private set; }

    public int Resets { get; private set; }

    protected override byte[] Handle(byte sender, byte secondByte, byte command, byte[] subAddress, byte[] data)
    {
      switch (command)
      {
        case CMD_START_COMM:
          return StartComm();
        case CMD_ENTER_SERVICE:
          if (data.Length != 9 || Enumerable.Range(0, 8).Any(i => data[i] != (NB[i] ^ 0xA3)) || data[8] < 1 || data[8] > 4)
            throw new DeviceError(ERROR_ACCESS);
          ServiceMode = data[8];
          return new byte[0];
        case CMD_RESET:
          Resets++;
          ServiceMode = 0;
          return new byte[0];
        case CMD_MEASURED_DATA:
          return MeasuredData;
        case CMD_RAW_DATA:
          return RawData;
        case CMD_PARAMETERS:
          return Parameters;
        case CMD_READ:
          return Memory.Read(Address(subAddress), (data.Length > 0 ? data[0] : 1) * PAGE_SIZE);
        case CMD_WRITE:
          Memory.Write(Address(subAddress), data);
          return new byte[0];
        default:
          throw new DeviceError(ERROR_UNKNOWN_COMMAND);
      }
    }

    /// <summary>
    /// 0-3: serial number (BCD, highest digits first), 4-11: NB, 12-13: firmware, 14: HwId, 15: SwApi, 16: Scom,
    /// 17: NConf, 18: BattP, 19: CustId, 20: reserved.
    /// </summary>
    byte[] StartComm()
    {
      random.NextBytes(NB);
      var answer = new byte[21];
      SerialNumberBcd(SerialNumber).CopyTo(answer, 0);
      Array.Copy(NB, 0, answer, 4, 8);
      Array.Copy(Firmware, 0, answer, 12, 2);
      answer[14] = HwId;
      answer[15] = SwApi;
      answer[16] = Scom;
      answer[17] = NConf;
      answer[18] = BattP;
      answer[19] = CustId;
      return answer;
    }
  }

  public class SgxSensorDevice : SensorDevice
  {
    public SgxSensorDevice(int serialNumber)
      : base(serialNumber, 0x21)
    {
    }
  }
}
