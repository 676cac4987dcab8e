// Device stand-in for the flash monitor that FlashMonitorUpgradeFWOpThread talks to: a plain stand-in for the hardware
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
  /// <summary>
  /// Character monitor of an MSP430 with 64 KiB address space; it echoes what it gets and prompts with "\r\n?".
  /// At the prompt: "q" (quit a running request), "E" &lt;start:4 hex&gt; &lt;end:4 hex&gt; (erase the 512-byte segments of
  /// the range, one '.' per segment), "U" (unlock the program area and take TI-TXT lines: "@addr" and lines of hex
  /// bytes, until "q"), "G" (reset and run the new program, no answer).
  /// Flash 0x1100..0xFBFF is erased to 0xFF and programming clears bits only; the monitor itself sits at 0xFC00.
  /// </summary>
  public class FlashMonitorDevice : Device
  {
    public const int FLASH_START = 0x1100;
    public const int FLASH_END = 0xFBFF;
    const int SEGMENT_SIZE = 512;
    const string PROMPT = "\r\n?";

    enum StateEnum { Prompt, EraseStart, EraseEnd, Load }

    StateEnum state = StateEnum.Prompt;
    readonly StringBuilder input = new StringBuilder();
    int eraseStart;
    int loadAddress;

    public FlashMonitorDevice(int serialNumber)
      : base(serialNumber)
    {
      Memory = Enumerable.Repeat((byte)0xFF, 0x10000).ToArray();
    }

    /// <summary>
    /// The whole address space.
    /// </summary>
    public byte[] Memory { get; private set; }

    /// <summary>
    /// Number of "G" (reset into the new program).
    /// </summary>
    public int Resets { get; private set; }

    public override void Receive(byte[] data, Action<byte[]> reply)
    {
      var output = new StringBuilder();
      foreach (char c in Encoding.ASCII.GetString(data))
        Take(c, output);
      if (output.Length > 0)
        reply(Encoding.ASCII.GetBytes(output.ToString()));
    }

    void Take(char c, StringBuilder output)
    {
      switch (state)
      {
        case StateEnum.Prompt:
          if (c == 'q')
            output.Append(c).Append(PROMPT);
          else if (c == 'E')
          {
            output.Append("E ");
            input.Clear();
            state = StateEnum.EraseStart;
          }
          else if (c == 'U')
          {
            output.Append("U@?");
            input.Clear();
            state = StateEnum.Load;
          }
          else if (c == 'G')
            Resets++;
          break;
        case StateEnum.EraseStart:
        case StateEnum.EraseEnd:
          if (!Uri.IsHexDigit(c))
            break;
          output.Append(c);
          input.Append(c);
          if (input.Length < 4)
            break;
          int address = int.Parse(input.ToString(), NumberStyles.HexNumber);
          input.Clear();
          if (state == StateEnum.EraseStart)
          {
            eraseStart = address;
            output.Append(' ');
            state = StateEnum.EraseEnd;
          }
          else
          {
            Erase(eraseStart, address, output);
            output.Append(PROMPT);
            state = StateEnum.Prompt;
          }
          break;
        case StateEnum.Load:
          output.Append(c);
          if (c == 'q' && input.Length == 0)
          {
            output.Append(PROMPT);
            state = StateEnum.Prompt;
          }
          else if (c == '\n')
          {
            Line(input.ToString().Trim());
            input.Clear();
          }
          else
            input.Append(c);
          break;
      }
    }

    void Erase(int start, int end, StringBuilder output)
    {
      for (int segment = start / SEGMENT_SIZE; segment <= end / SEGMENT_SIZE; segment++)
        output.Append('.');
      // Only the bytes from start to end inside the flash range go back to 0xFF here, while MSP430
      // flash can only be erased a whole segment at a time, so the rest of each touched segment
      // keeps its contents in this stub.
      for (int i = Math.Max(start, FLASH_START); i <= end && i <= FLASH_END; i++)
        Memory[i] = 0xFF;
    }

    /// <summary>
    /// One TI-TXT line: "@addr" or hex bytes written from the current address on.
    /// </summary>
    void Line(string line)
    {
      if (line.StartsWith("@"))
      {
        loadAddress = int.Parse(line.Substring(1), NumberStyles.HexNumber);
        return;
      }
      foreach (string hex in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
      {
        if (loadAddress >= FLASH_START && loadAddress <= FLASH_END)
          Memory[loadAddress] &= byte.Parse(hex, NumberStyles.HexNumber);
        loadAddress++;
      }
    }
  }
}
