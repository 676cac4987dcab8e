// Device stand-in for the MSP430 bootstrap loader (BSL) that MspBootloaderUpgradeFWOpThread talks to: a plain stand-in for the hardware
using System;
using System.Collections.Generic;
using System.Linq;
using Melvitia.Utils.CalcUtils;

namespace DeviceStandIn
{
  /// <summary>
  /// MSP430 5xx/6xx BSL core commands: RX password (0x11), erase segment (0x12), CRC check (0x16), load PC (0x17),
  /// TX BSL version (0x19), RX data block fast (0x1B). Answers are a message 3B &lt;code&gt; or data 3A &lt;bytes&gt;;
  /// the fast commands and load PC are not answered.
  /// Memory 0..0x47FFF: flash from 0x8000 (512-byte segments erased to 0xFF; programming clears bits only), RAM and
  /// registers below it. The password is the interrupt vector table 0xFFE0..0xFFFF; a wrong one is answered with the
  /// password error and mass erases the flash, as the BSL does. Load PC starts the loaded BSL, which is locked again;
  /// writing PMMPW|PMMSWBOR to PMMCTL0 (0x0120) resets the device.
  /// </summary>
  public class MspBootloaderDevice : Device
  {
    public const int MEMORY_SIZE = 0x48000;
    public const int FLASH_START = 0x8000;
    public const int VECTORS = 0xFFE0;
    const int SEGMENT_SIZE = 512;
    const int PMMCTL0 = 0x0120;
    const byte MESSAGE = 0x3B;
    const byte DATA = 0x3A;
    const byte MSG_OK = 0x00;
    const byte MSG_LOCKED = 0x04;
    const byte MSG_PASSWORD_ERROR = 0x05;
    const byte MSG_UNKNOWN_COMMAND = 0x07;
    static readonly byte[] BSL_VERSION = { 0x00, 0x07, 0x04, 0x34 };
    static readonly Dictionary<byte, int> COMMAND_LENS = new Dictionary<byte, int>()
    {
      { 0x11, 33 }, { 0x12, 4 }, { 0x16, 6 }, { 0x17, 4 }, { 0x19, 1 },
    };

    public MspBootloaderDevice(int serialNumber)
      : base(serialNumber)
    {
      Memory = Enumerable.Repeat((byte)0xFF, MEMORY_SIZE).ToArray();
    }

    /// <summary>
    /// The whole address space (flash and RAM).
    /// </summary>
    public byte[] Memory { get; private set; }

    /// <summary>
    /// The password was given to the running BSL.
    /// </summary>
    public bool Unlocked { get; private set; }

    /// <summary>
    /// Number of resets by PMMSWBOR.
    /// </summary>
    public int Resets { get; private set; }

    /// <summary>
    /// Takes raw commands (as the UsbHid stand-in forwards the HID payloads); one chunk may hold several,
    /// a data block takes the rest of the chunk.
    /// </summary>
    public override void Receive(byte[] data, Action<byte[]> reply)
    {
      int pos = 0;
      while (pos < data.Length)
      {
        int len = COMMAND_LENS.ContainsKey(data[pos]) ? COMMAND_LENS[data[pos]] : data.Length - pos;
        byte[] answer = Execute(data.Skip(pos).Take(len).ToArray());
        pos += len;
        if (answer != null)
          reply(answer);
      }
    }

    byte[] Execute(byte[] command)
    {
      int address = command.Length >= 4 ? command[1] | (command[2] << 8) | (command[3] << 16) : 0;
      switch (command[0])
      {
        case 0x11:
          if (command.Length != 33 || !command.Skip(1).SequenceEqual(Memory.Skip(VECTORS).Take(32)))
          {
            Unlocked = false;
            Erase(FLASH_START, MEMORY_SIZE - FLASH_START);
            return new byte[] { MESSAGE, MSG_PASSWORD_ERROR };
          }
          Unlocked = true;
          return new byte[] { MESSAGE, MSG_OK };
        case 0x12:
          if (!Unlocked)
            return new byte[] { MESSAGE, MSG_LOCKED };
          Erase(address - address % SEGMENT_SIZE, SEGMENT_SIZE);
          return new byte[] { MESSAGE, MSG_OK };
        case 0x16:
          if (!Unlocked)
            return new byte[] { MESSAGE, MSG_LOCKED };
          ushort crc = Crc16.CalcCRC16WithInit(0xFFFF, Memory, address, command[4] | (command[5] << 8));
          return new byte[] { DATA, (byte)crc, (byte)(crc >> 8) };
        case 0x17:
          Unlocked = false;
          return null;
        case 0x19:
          if (!Unlocked)
            return new byte[] { MESSAGE, MSG_LOCKED };
          return new byte[] { DATA }.Concat(BSL_VERSION).ToArray();
        case 0x1B:
          if (Unlocked)
            Write(address, command.Skip(4).ToArray());
          return null;
        default:
          return new byte[] { MESSAGE, MSG_UNKNOWN_COMMAND };
      }
    }

    void Erase(int address, int length)
    {
      for (int i = address; i < address + length && i < MEMORY_SIZE; i++)
        Memory[i] = 0xFF;
    }

    void Write(int address, byte[] data)
    {
      for (int i = 0; i < data.Length && address + i < MEMORY_SIZE; i++)
      {
        if (address + i >= FLASH_START)
          Memory[address + i] &= data[i];
        else
          Memory[address + i] = data[i];
      }
      if (address == PMMCTL0 && data.Length >= 2 && data[1] == 0xA5 && (data[0] & 0x04) != 0)
      {
        Unlocked = false;
        Resets++;
      }
    }
  }
}
