/*
 * Filters each log entry against EvtLogSettings and hands accepted entries to a subclass's
 * WriteLogAsync as a dictionary of attributes. The public methods check LogRequested first, then
 * build either a single "Description" attribute or an error text with class, method and exception
 * detail. They all route through the private LogAsync, which checks the filter again before
 * writing. Exception detail comes from the replaceable GetExcDebugDetail delegate, which the
 * constructor points at GetExceptionDetails.
 */
namespace Common.NetStandard.Services.EvtLog {

    using Melvitia.StringUtils;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;

    public abstract class EvtLogBase : IEvtLog {

        protected readonly EvtLogSettings settings;

        public EvtLogBase(EvtLogSettings settings) {
            this.settings = settings;
            GetExcDebugDetail = GetExceptionDetails;
        }

        /// <summary>
        /// A null Enabled counts as off. Info, Warning and Error pass whenever logging is enabled,
        /// while each verbose type also needs its own flag. Any enum value not listed here falls
        /// through to false.
        /// </summary>
        public bool LogRequested(LogTypeEnum logType) {
            if (!settings.Enabled.GetValueOrDefault()) return false;
            switch (logType) {
                case LogTypeEnum.Info:
                case LogTypeEnum.Warning:
                case LogTypeEnum.Error:
                    return true;
                case LogTypeEnum.InfoVerbose:
                    if (settings.InfoVerboseEnabled.GetValueOrDefault())
                        return true;
                    break;
                case LogTypeEnum.WarningVerbose:
                    if (settings.WarningVerboseEnabled.GetValueOrDefault())
                        return true;
                    break;
                case LogTypeEnum.ErrorVerbose:
                    if (settings.ErrorVerboseEnabled.GetValueOrDefault())
                        return true;
                    break;
                case LogTypeEnum.DebugVerbose:
                    if (settings.DebugVerboseEnabled.GetValueOrDefault())
                        return true;
                    break;
            }
            return false;
        }

        public async Task LogAsync(LogTypeEnum logType, string description) {
            // The early check avoids building the attribute dictionary for a filtered type.
            if (!LogRequested(logType)) return;
            await LogAsync(logType, new Dictionary<string, object>() {
                { "Description", description }
            });
        }

        public async Task LogErrorAsync(string msg, string className = null, string methodName = null, Exception bugExc = null) {
            if (!LogRequested(LogTypeEnum.Error)) return;
            // The error text is built only once the filter has passed, so disabled error logging
            // costs no string work.
            await LogAsync(LogTypeEnum.Error, PrepareMsgAboutError(msg, className, methodName, bugExc));
        }

        public async Task LogErrorVerboseAsync(string msg, string className = null, string methodName = null, Exception bugExc = null) {
            if (!LogRequested(LogTypeEnum.ErrorVerbose)) return;
            await LogAsync(LogTypeEnum.ErrorVerbose, PrepareMsgAboutError(msg, className, methodName, bugExc));
        }

        async Task LogAsync(LogTypeEnum logType, Dictionary<string, object> attribs) {
            if (attribs == null)
                throw new ArgumentNullException(nameof(attribs));
            // The filter is repeated here so that every path to WriteLogAsync is checked, even
            // though the public callers have already checked it.
            if (!LogRequested(logType)) return;
            await WriteLogAsync(logType, attribs);
        }

        protected abstract Task WriteLogAsync(LogTypeEnum logType, Dictionary<string, object> attribs);

        #region debug support

        /// <summary>
        /// Subclasses may replace this delegate or set it to null; a null value just leaves out the
        /// debug detail line.
        /// </summary>
        protected Func<Exception, string> GetExcDebugDetail { get; set; }

        string PrepareMsgAboutError(string msg, string cClassName = null, string methodName = null, Exception bugExc = null) {
            var sb = new StringBuilder();
            // A null msg still produces an empty first line, followed by a blank line.
            sb.AppendLine(msg ?? "");
            sb.AppendLine();

            if (cClassName != null || methodName != null) {
                // When only one of the two names is given, the missing one prints as "?".
                sb.AppendLine($"Class: {cClassName ?? "?"} $Method: {methodName ?? "?"}");
            }

            if (bugExc != null) {
                sb.AppendLine("Exception message: " + bugExc.Message);

                // Any exception from the detail delegate is swallowed, so building an error
                // message never throws from here. The exception message line that was already
                // appended stays in the text.
                try {
                    if (GetExcDebugDetail != null) {
                        sb.AppendLine("Exception debug detail: " + GetExcDebugDetail(bugExc));
                    }
                } catch {
                }
            }

            return sb.ToString();
        }

        protected string GetExceptionDetails(Exception exception) {
            // This is the default detail provider that the constructor assigns to
            // GetExcDebugDetail.
            return StringHelper.ExceptionToDebugStr(exception);
        }

        #endregion

    }

}
