using System;

namespace Melvitia.ServiceUtils.EventHandlers
{
    /// <summary>
    /// Message that a component (e.g. a configuration builder) reports to whoever listens.
    /// </summary>
    public delegate void LogMessageEventHandler(object sender, LogMessageEventArgs e);

    public class LogMessageEventArgs : EventArgs
    {
        /// <summary>
        /// LogTypeEnum here resolves through the enclosing namespace to
        /// Melvitia.ServiceUtils.LogTypeEnum (the flags type), not the EvtLog one.
        /// </summary>
        public LogMessageEventArgs(LogTypeEnum logType, string message, Exception exception)
        {
            LogType = logType;
            Message = message;
            Exception = exception;
        }

        public LogTypeEnum LogType { get; private set; }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }
    }
}
