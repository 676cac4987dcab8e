using System;
using System.IO;
using System.Text;

namespace Melvitia.ServiceUtils
{
    /// <summary>
    /// Text log: the lines of the types in WhatTypesToAppend are appended to the file
    /// &lt;class name&gt;.log beside the program (e.g. OperationLog.log, CommunicationLog.log).
    /// </summary>
    public class Log
    {
        /// <summary>
        /// LOG_STANDARD is 0x07 and LOG_EVERYTHING is 0x1F. Debug and EXTRA_DEBUG lines, including
        /// data dumps, are off by default.
        /// </summary>
        public const LogTypeEnum LOG_STANDARD = LogTypeEnum.Error | LogTypeEnum.Warning | LogTypeEnum.DevCommEvents;
        public const LogTypeEnum LOG_EVERYTHING = LOG_STANDARD | LogTypeEnum.Debug | LogTypeEnum.EXTRA_DEBUG;

        /// <summary>
        /// Lazy creates the shared instance on the first Append; its default mode runs the factory
        /// once even under concurrent first calls.
        /// </summary>
        private static readonly Lazy<Log> defaultLog = new Lazy<Log>(() => new Log());

        private readonly object fileLock = new object();
        private readonly string filePath;

        public Log()
        {
            WhatTypesToAppend = LOG_STANDARD;
            // The runtime type name is used, so a derived class writes its own file. The path is
            // fixed at construction.
            filePath = Path.Combine(AppContext.BaseDirectory, GetType().Name + ".log");
        }

        /// <summary>
        /// Types of lines that are written.
        /// </summary>
        public LogTypeEnum WhatTypesToAppend { get; set; }

        public bool CanAppend(LogTypeEnum type)
        {
            // True when any bit of type is enabled, so a combined type passes if one of its bits
            // does; 0 never passes.
            return (WhatTypesToAppend & type) != 0;
        }

        /// <summary>
        /// Appends a line to the general service log (Log.log).
        /// </summary>
        public static void Append(LogTypeEnum type, string msg)
        {
            defaultLog.Value.InternalAppend(type, msg);
        }

        protected void InternalAppend(LogTypeEnum type, string msg)
        {
            if (!CanAppend(type))
                return;
            // GetName returns null for a combination, and ToString then gives e.g. "Error,
            // Warning". For an aliased value any of its names may appear.
            Write(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}{4}",
                DateTime.Now, Enum.GetName(typeof(LogTypeEnum), type) ?? type.ToString(),
                Environment.CurrentManagedThreadId, msg, Environment.NewLine));
        }

        /// <summary>
        /// Appends msg followed by a printable image of data (hex and text, 16 bytes a line).
        /// </summary>
        /// <param name="type">Type of the line; null means Debug.</param>
        protected void InternalAppendData(string msg, byte[] data, LogTypeEnum? type)
        {
            // A null type falls back to Debug, which LOG_STANDARD leaves out.
            LogTypeEnum t = type ?? LogTypeEnum.Debug;
            if (!CanAppend(t))
                return;
            StringBuilder sb = new StringBuilder(msg).AppendLine();
            if (data != null)
            {
                for (int i = 0; i < data.Length; i += 16)
                {
                    int n = Math.Min(16, data.Length - i);
                    // Example: 20 bytes give two lines at offsets 0000 and 0010. The second line
                    // pads its 12 missing hex cells with spaces so the text column stays aligned.
                    sb.AppendFormat("  {0:X4}: ", i);
                    for (int j = 0; j < 16; j++)
                        sb.Append(j < n ? data[i + j].ToString("X2") + " " : "   ");
                    sb.Append(' ');
                    for (int j = 0; j < n; j++)
                        sb.Append((data[i + j] >= 0x20) && (data[i + j] < 0x7F) ? (char)data[i + j] : '.');
                    sb.AppendLine();
                }
            }
            // The final line break is trimmed because InternalAppend adds its own.
            InternalAppend(t, sb.ToString().TrimEnd());
        }

        private void Write(string text)
        {
            // The lock is per instance; it orders the writes that go through this object.
            lock (fileLock)
            {
                try
                {
                    // Opens, appends and closes the file for each line, so the file is not held
                    // open between lines.
                    File.AppendAllText(filePath, text);
                }
                catch (IOException)
                {
                    // A log that cannot be written must not stop the service.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
