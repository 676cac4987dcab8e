// Device stand-in for the WebSensor2 (Beltevo protocol with packet number): a plain stand-in for the hardware
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DeviceStandIn
{
  /// <summary>
  /// The WebSensor2: identity of the ping (0x01, 87 bytes), login (0x02), configuration memory (0x13: data[0] pages
  /// of 256 bytes from the sub-address), current device states (0x20, 30 bytes) and current measured data
  /// (0x21: sub-address 0 the basic 0x74 bytes, 1 the full 0xD4 bytes).
  /// With SecureCommRequested, the commands other than ping and login are refused (0xBC) until a login: user name
  /// (32 bytes, zero-padded UTF-8) and SHA1(NB of the last ping + SHA1(password + 8 zero bytes)); a ping starts a new
  /// session. By default the device asks for a login and knows the user "admin" with the password "admin".
  /// </summary>
  public class WebSensor2Device : BeltevoDevice
  {
    public const byte CMD_PING = 0x01;
    public const byte CMD_LOGIN = 0x02;
    public const byte CMD_READ_CONF = 0x13;
    public const byte CMD_DEV_STATES = 0x20;
    public const byte CMD_MEASURED_DATA = 0x21;

    public const byte ERROR_UNKNOWN_COMMAND = 0x81;
    /// <summary>Error answer of a rejected login or of a command that needs one.</summary>
    public const byte ERROR_ACCESS = 0xBC;

    public const int PAGE_SIZE = 256;
    public const int CONF_MEM_SIZE = 7936;
    public const int MEASURED_DATA_BASIC = 0x74;

    /// <summary>Authentication type of the login answer (APOP).</summary>
    public const byte LOG_USER_APOP = 1;

    readonly Random random = new Random();
    bool loggedIn;

    public WebSensor2Device(int serialNumber)
      : base(serialNumber)
    {
      Firmware = new byte[] { 0x01, 0x07 };
      HwId = 0x41;
      SwApi = 2;
      NConf = 9;
      NB = new byte[16];
      ConfMemory = Enumerable.Range(0, CONF_MEM_SIZE).Select(i => (byte)(i * 7 + i / 256)).ToArray();
      DevStates = Enumerable.Range(0, 30).Select(i => (byte)(0x40 + i)).ToArray();
      MeasuredData = Enumerable.Range(0, 0xD4).Select(i => (byte)(0x80 + i)).ToArray();
      SecureCommRequested = true;
      Users = new Dictionary<string, Tuple<string, byte>> { { "admin", Tuple.Create("admin", (byte)3) } };
    }

    public byte[] Firmware { get; set; }
    public byte HwId { get; set; }
    public byte SwApi { get; set; }
    public byte NConf { get; set; }

    /// <summary>
    /// SetupAct register (SetupActEnum value), sent in the ping.
    /// </summary>
    public byte SetupAct { get; set; }

    /// <summary>
    /// The device asks for a login.
    /// </summary>
    public bool SecureCommRequested { get; set; }

    /// <summary>
    /// User name -> password and the user rights that the login answers.
    /// </summary>
    public Dictionary<string, Tuple<string, byte>> Users { get; private set; }

    /// <summary>
    /// Random bytes of the last ping (the salt of the login).
    /// </summary>
    public byte[] NB { get; private set; }

    public byte[] ConfMemory { get; private set; }

    public byte[] DevStates { get; set; }

    /// <summary>
    /// Full current measured data (0xD4 bytes; the basic variant is its first 0x74 bytes).
    /// </summary>
    public byte[] MeasuredData { get; set; }

    /// <summary>
    /// Number of successful logins.
    /// </summary>
    public int Logins { get; private set; }

    protected override byte[] Handle(byte sender, byte secondByte, byte command, byte[] subAddress, byte[] data)
    {
      if (command == CMD_PING)
        return Ping();
      if (command == CMD_LOGIN)
        return Login(data);
      if (SecureCommRequested && !loggedIn)
        throw new DeviceError(ERROR_ACCESS);
      switch (command)
      {
        case CMD_READ_CONF:
          int address = (int)Address(subAddress);
          int count = (data.Length > 0 ? data[0] : 1) * PAGE_SIZE;
          if (address + count > CONF_MEM_SIZE)
            throw new DeviceError(ERROR_UNKNOWN_COMMAND);
          return ConfMemory.Skip(address).Take(count).ToArray();
        case CMD_DEV_STATES:
          return DevStates;
        case CMD_MEASURED_DATA:
          return Address(subAddress) == 1 ? MeasuredData : MeasuredData.Take(MEASURED_DATA_BASIC).ToArray();
        default:
          throw new DeviceError(ERROR_UNKNOWN_COMMAND);
      }
    }

    /// <summary>
    /// 0-3: serial number (BCD, highest digits first), 4-5: firmware, 6: HwId, 7: SwApi, 8: NConf, 9: SetupAct,
    /// 10: secure communication requested, 11-26: NB, 27-86: reserved.
    /// </summary>
    byte[] Ping()
    {
      random.NextBytes(NB);
      loggedIn = false;
      var answer = new byte[87];
      SerialNumberBcd(SerialNumber).CopyTo(answer, 0);
      Array.Copy(Firmware, 0, answer, 4, 2);
      answer[6] = HwId;
      answer[7] = SwApi;
      answer[8] = NConf;
      answer[9] = SetupAct;
      answer[10] = (byte)(SecureCommRequested ? 1 : 0);
      Array.Copy(NB, 0, answer, 11, 16);
      return answer;
    }

    byte[] Login(byte[] data)
    {
      if (data.Length != 52)
        throw new DeviceError(ERROR_ACCESS);
      string user = Encoding.UTF8.GetString(data, 0, 32).TrimEnd('\0');
      if (!Users.TryGetValue(user, out Tuple<string, byte> entry))
        throw new DeviceError(ERROR_ACCESS);
      byte[] passwordHash = SHA1.HashData(Encoding.UTF8.GetBytes(entry.Item1).Concat(new byte[8]).ToArray());
      byte[] apop = SHA1.HashData(NB.Concat(passwordHash).ToArray());
      if (!apop.SequenceEqual(data.Skip(32)))
        throw new DeviceError(ERROR_ACCESS);
      loggedIn = true;
      Logins++;
      return new byte[] { LOG_USER_APOP, entry.Item2 };
    }
  }
}
