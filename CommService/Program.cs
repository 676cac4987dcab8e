/*
 * Runs a console front end for the communication service. Main starts the manager thread, reads
 * commands from standard input until end of input or quit, and stops the thread in a finally
 * block. Each line is split on whitespace and handed by RunCommand to the Operations singleton.
 * The add command builds a DeviceIdent, an OpType and optional request data from its words through
 * ParseDeviceIdent, ParseConnectionIdent, and the reflection-based SetMember and ParseValue.
 * Results come back either at once or through wait, which polls by ticket, and are printed by
 * walking the response object with reflection. A failing command only prints its exception, and
 * the loop goes on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Melvitia.CommService.Common;
using Melvitia.CommService.Logic;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService
{
  /// <summary>
  /// Console start of the communication service: starts the manager thread and runs one command of the
  /// Operations API per line of standard input (add, wait, cancel, ops, quit).
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// Passed unchanged to AddOp as its timeout argument for every add command.
    /// </summary>
    const uint CLIENT_TIMEOUT_SEC = 600;

    public static int Main(string[] args)
    {
      // The thread runs before the first command can reach Operations, and the finally block below
      // stops it even when reading input throws.
      ManagerThread.Instance.Start();
      try
      {
        string line;
        // Stops at end of input, where ReadLine returns null, or on a line that is exactly quit
        // after trimming; "Quit" or "quit now" go on to RunCommand and fail there as unknown
        // commands.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
          // Skipping whitespace-only lines guarantees that RunCommand always gets at least one
          // word.
          if (line.Trim().Length == 0)
            continue;
          try
          {
            // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the
            // empty pieces, so "add  X" gives two words, not three.
            RunCommand(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
          }
          catch (Exception e)
          {
            // Covers missing arguments (IndexOutOfRangeException), bad numbers (FormatException)
            // and the ArgumentExceptions thrown by the parsers; the loop then reads the next line.
            PrintException(e);
          }
        }
      }
      finally
      {
        ManagerThread.Instance.Terminate();
      }
      // Reached with 0 whenever the loop ends normally; command errors show only in the printed
      // output.
      return 0;
    }

    static void RunCommand(string[] words)
    {
      OpResponseData responseData;
      Exception resultException;
      switch (words[0])
      {
        case "add":
          uint ticket;
          // Arguments are evaluated left to right, so ParseDeviceIdent has already filled opType
          // and requestData when they are passed next. A true return means the result is ready and
          // printed now; false prints only the ticket, for a later wait or cancel.
          if (Operations.Instance.AddOp(ParseDeviceIdent(words, out OpType opType, out OpRequestData requestData), opType, requestData,
            CLIENT_TIMEOUT_SEC, out ticket, out responseData, out resultException))
            PrintResult(responseData, resultException);
          else
            Console.WriteLine("ticket " + ticket);
          break;
        case "wait":
          uint waitTicket = uint.Parse(words[1]);
          // lastPercent starts at -1 so the first reading is printed; later lines appear only on
          // change, e.g. readings 0, 0, 12.34 print "progress 0 %" and "progress 12.3 %".
          double progressPercent, lastPercent = -1;
          while (!Operations.Instance.IsOpDone(waitTicket, out progressPercent))
          {
            if (progressPercent != lastPercent)
              Console.WriteLine("progress " + progressPercent.ToString("0.#", CultureInfo.InvariantCulture) + " %");
            lastPercent = progressPercent;
            // The loop has no time limit of its own; it leaves only when IsOpDone returns true.
            Thread.Sleep(100);
          }
          Operations.Instance.GetOpResult(waitTicket, out responseData, out resultException);
          PrintResult(responseData, resultException);
          break;
        case "cancel":
          Operations.Instance.CancelClient(uint.Parse(words[1]));
          // Printed from the typed word once CancelClient returns without throwing.
          Console.WriteLine("cancelled " + words[1]);
          break;
        case "ops":
          Console.WriteLine(Operations.Instance.GetOpTableDebugString());
          break;
        default:
          throw new ArgumentException("unknown command " + words[0]);
      }
    }

    /// <summary>
    /// add &lt;DevType&gt; &lt;OpType&gt; &lt;conn&gt; [sn=&lt;serial&gt;] [&lt;RequestDataClass&gt; [&lt;Name&gt;=&lt;value&gt; ...]]
    /// </summary>
    static DeviceIdent ParseDeviceIdent(string[] words, out OpType opType, out OpRequestData requestData)
    {
      if (words.Length < 4)
        throw new ArgumentException("usage: add <DevType> <OpType> <conn> [sn=<serial>] [<RequestDataClass> [<Name>=<value> ...]]");
      DevType devType = ParseEnum<DevType>(words[1], "DevType");
      opType = ParseEnum<OpType>(words[2], "OpType");
      var devIdent = new DeviceIdent(devType, ParseConnectionIdent(words[3]));
      int i = 4;
      // The serial number is recognised only in the word right after the connection; "sn=1234"
      // sets SerialNumber to 1234 and moves i on.
      if (i < words.Length && words[i].StartsWith("sn="))
        devIdent.SerialNumber = int.Parse(words[i++].Substring(3));
      requestData = null;
      if (i < words.Length)
      {
        // The class is looked up by case-sensitive simple name among concrete OpRequestData types
        // of the assembly that declares OpRequestData, and the first match wins.
        Type type = typeof(OpRequestData).Assembly.GetTypes()
          .FirstOrDefault(t => t.Name == words[i] && typeof(OpRequestData).IsAssignableFrom(t) && !t.IsAbstract);
        if (type == null)
          throw new ArgumentException("unknown request data class " + words[i]);
        requestData = (OpRequestData)Activator.CreateInstance(type);
        for (i++; i < words.Length; i++)
        {
          int eq = words[i].IndexOf('=');
          // Rejects words without '=' or with an empty name; only the first '=' splits, so
          // "Key=a=b" sets Key to "a=b", and "Outer.Inner=5" becomes the path [Outer, Inner].
          if (eq <= 0)
            throw new ArgumentException("expected <Name>=<value>: " + words[i]);
          SetMember(requestData, words[i].Substring(0, eq).Split('.'), words[i].Substring(eq + 1));
        }
      }
      return devIdent;
    }

    static T ParseEnum<T>(string name, string what) where T : struct
    {
      T value;
      // Enum.TryParse also accepts plain numbers, even ones no member has, so any word that parses
      // as an int is rejected; names must match case exactly.
      if (!Enum.TryParse(name, false, out value) || int.TryParse(name, out _))
        throw new ArgumentException("unknown " + what + " " + name);
      return value;
    }

    /// <summary>
    /// udp:&lt;host&gt;:&lt;port&gt; | tcp:&lt;host&gt;:&lt;port&gt; | serial:&lt;device&gt;[:&lt;baud&gt;] | ftdi:&lt;serial&gt;[:&lt;baud&gt;] | usbhid:&lt;vid&gt;:&lt;pid&gt;[:&lt;serial&gt;]
    /// </summary>
    static ConnectionIdent ParseConnectionIdent(string text)
    {
      string[] p = text.Split(':');
      // Gives null for a part beyond the end, so the defaults below apply: "serial:COM3" gets baud
      // 9600 and "serial:COM3:115200" gets 115200.
      string Opt(int index) => p.Length > index ? p[index] : null;
      switch (p[0])
      {
        case "udp":
          return new ConnectionIdentUDP(p[1], int.Parse(p[2]));
        case "tcp":
          return new ConnectionIdentTCPIP(p[1], int.Parse(p[2]));
        case "serial":
          return new ConnectionIdentSerialPort(p[1], int.Parse(Opt(2) ?? "9600"));
        case "ftdi":
          return new ConnectionIdentFtdid2xx(p[1], uint.Parse(Opt(2) ?? "9600"));
        case "usbhid":
          // Vendor and product IDs are hexadecimal: "usbhid:1a2b:0c3d" gives 6699 and 3133, with a
          // null serial.
          return new ConnectionIdentUsbHid(Convert.ToInt32(p[1], 16), Convert.ToInt32(p[2], 16), Opt(3));
        default:
          throw new ArgumentException("unknown connection " + text);
      }
    }

    /// <summary>
    /// Sets the member at path (A.B.C) of target, creating the objects on the way.
    /// </summary>
    static void SetMember(object target, string[] path, string text)
    {
      // Each step resolves path[i] on the current target; intermediate steps descend into that
      // member's object, and the last step parses the text, stores it and returns.
      for (int i = 0; ; i++)
      {
        MemberInfo member = target.GetType().GetMember(path[i], BindingFlags.Public | BindingFlags.Instance)
          .FirstOrDefault(m => m is PropertyInfo || m is FieldInfo);
        if (member == null)
          throw new ArgumentException("unknown field " + path[i] + " of " + target.GetType().Name);
        var property = member as PropertyInfo;
        var field = member as FieldInfo;
        Type type = property != null ? property.PropertyType : field.FieldType;
        object value;
        if (i < path.Length - 1)
          value = (property != null ? property.GetValue(target) : field.GetValue(target)) ?? Activator.CreateInstance(type);
        else
          value = ParseValue(type, text);
        if (property != null)
          property.SetValue(target, value);
        else
          field.SetValue(target, value);
        if (i == path.Length - 1)
          return;
        target = value;
      }
    }

    static object ParseValue(Type type, string text)
    {
      // A Nullable<T> member is parsed as T, e.g. "5" for an int? gives 5.
      type = Nullable.GetUnderlyingType(type) ?? type;
      if (type == typeof(byte[]))
        return text.StartsWith("@") ? File.ReadAllBytes(text.Substring(1)) : Convert.FromHexString(text);
      if (type == typeof(bool[]) && text.StartsWith("@"))
        return File.ReadAllBytes(text.Substring(1)).Select(b => b != 0).ToArray();
      if (type.IsEnum)
        return Enum.Parse(type, text);
      if (type == typeof(DateTime))
        return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
      if (type == typeof(BitArray))
        return new BitArray(text.Split(',').Select(s => (bool)ParseValue(typeof(bool), s)).ToArray());
      if (type == typeof(bool))
        return text == "1" || (text != "0" && bool.Parse(text));
      if (type.IsArray)
      {
        // Other arrays and List<T> are comma-separated, each item parsed recursively, e.g. "1,2,3"
        // for int[] gives three elements.
        string[] items = text.Split(',');
        Array array = Array.CreateInstance(type.GetElementType(), items.Length);
        for (int i = 0; i < items.Length; i++)
          array.SetValue(ParseValue(type.GetElementType(), items[i]), i);
        return array;
      }
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
      {
        var list = (IList)Activator.CreateInstance(type);
        foreach (string item in text.Split(','))
          list.Add(ParseValue(type.GetGenericArguments()[0], item));
        return list;
      }
      // Invariant culture means a dot decimal separator: "1.5" for a double gives 1.5.
      return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static void PrintResult(OpResponseData responseData, Exception resultException)
    {
      // An exception wins over response data; with neither, the line is just "done".
      if (resultException != null)
        PrintException(resultException);
      else if (responseData == null)
        Console.WriteLine("done");
      else
        PrintObject(responseData, "");
    }

    static void PrintException(Exception e)
    {
      PropertyInfo error = e.GetType().GetProperty("Error");
      // The value of a public Error property, when the exception type has one, is printed between
      // the type name and the message.
      Console.WriteLine("error " + e.GetType().Name + (error != null ? " " + error.GetValue(e) : "") + ": " + e.Message);
    }

    /// <summary>
    /// Prints each public property and field of the response data, nested data of the service with a prefix.
    /// </summary>
    static void PrintObject(object obj, string prefix)
    {
      Console.WriteLine(prefix + obj.GetType().Name);
      foreach (MemberInfo member in obj.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
        .Where(m => m is FieldInfo || (m is PropertyInfo p && p.GetIndexParameters().Length == 0)))
      {
        object value = member is PropertyInfo property ? property.GetValue(obj) : ((FieldInfo)member).GetValue(obj);
        // Non-enum values from OpResponseData's assembly are expanded with the member name
        // appended to the prefix, so nested members print as "Outer.Inner = value".
        if (value != null && value.GetType().Assembly == typeof(OpResponseData).Assembly && !value.GetType().IsEnum)
          PrintObject(value, prefix + member.Name + ".");
        else
          Console.WriteLine(prefix + member.Name + " = " + FormatValue(value));
      }
    }

    static string FormatValue(object value)
    {
      if (value == null)
        return "null";
      // The order of tests matters: bytes print as hex ({0x0A, 0xFF} gives "0AFF"), and BitArray
      // and dictionaries must be caught before the general IEnumerable branch.
      if (value is IEnumerable<byte> byteSeq)
        return Convert.ToHexString(byteSeq.ToArray());
      if (value is DateTime dt)
        return dt.ToString("o", CultureInfo.InvariantCulture);
      if (value is BitArray bits)
        return string.Concat(bits.Cast<bool>().Select(b => b ? '1' : '0'));
      if (value is IDictionary dictionary)
        return "[" + string.Join(", ", dictionary.Keys.Cast<object>().Select(key => FormatValue(key) + ": " + FormatValue(dictionary[key]))) + "]";
      // A string is IEnumerable<char>, so it is excluded here and printed whole instead of as a
      // list of characters.
      if (value is IEnumerable items && !(value is string))
        return "[" + string.Join(", ", items.Cast<object>().Select(FormatValue)) + "]";
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
  }
}
