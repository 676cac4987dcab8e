/*
 * Asynchronous event log: LogRequested asks about one record type, LogAsync writes a record, and
 * the error methods take optional class, method and exception context.
 */
namespace Common.NetStandard.Services.EvtLog {

    using System;
    using System.Threading.Tasks;

    public interface IEvtLog {

        bool LogRequested(LogTypeEnum logType);

        Task LogAsync(LogTypeEnum logType, string description);

        Task LogErrorAsync(string msg, string className = null, string methodName = null, Exception bugExc = null);

        Task LogErrorVerboseAsync(string msg, string className = null, string methodName = null, Exception bugExc = null);

    }

}
