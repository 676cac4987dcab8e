/*
 * Turns an exception into text. Both properties walk InnerChain from the held exception inwards:
 * UserMessageWithAllMessages keeps only the messages, one a line, while FullDebug adds the type,
 * the device error fields and the stack trace at each level. FullDebug also renders a
 * DevCommException's related exceptions recursively, indented under it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Melvitia.Exceptions.DevComm;
using Melvitia.StringUtils;

namespace Melvitia.Exceptions
{
    /// <summary>
    /// Texts describing an exception together with its inner (and related) exceptions.
    /// </summary>
    public class ExcExplorer
    {
        private readonly Exception exception;

        public ExcExplorer(Exception exception)
        {
            this.exception = exception;
        }

        /// <summary>
        /// The messages of the exception and of all its inner exceptions, one a line.
        /// </summary>
        public string UserMessageWithAllMessages
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (Exception e in InnerChain(exception))
                    sb.AppendLine(e.Message);
                // TrimEnd drops the newline left after the last message; a null exception gives an
                // empty string.
                return sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// Type, error code, message and stack trace of the exception, its inner exceptions and
        /// (for a DevCommException) its related exceptions.
        /// </summary>
        public string FullDebug
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                AppendFullDebug(sb, exception);
                return sb.ToString().TrimEnd();
            }
        }

        private static IEnumerable<Exception> InnerChain(Exception e)
        {
            // Lazy; a null start yields nothing.
            for (; e != null; e = e.InnerException)
                yield return e;
        }

        private static void AppendFullDebug(StringBuilder sb, Exception exception)
        {
            int level = 0;
            foreach (Exception e in InnerChain(exception))
            {
                // Level 0 is the outer exception, so only inner ones get a heading, e.g. "Inner
                // exception (1):".
                if (level > 0)
                    sb.AppendLine(string.Format("Inner exception ({0}):", level));
                sb.AppendLine(string.Format("Type: {0}", e.GetType().FullName));
                DevCommException dce = e as DevCommException;
                // The response code is printed as two hex digits, e.g. 10 becomes 0x0A.
                if (dce != null)
                    sb.AppendLine(string.Format("Error: {0}, DeviceErrorResponseCode: 0x{1:X2}", dce.Error, dce.DeviceErrorResponseCode));
                sb.AppendLine(string.Format("Message: {0}", e.Message));
                // StackTrace is null for an exception that was created but never thrown; the
                // section is then left out.
                if (e.StackTrace != null)
                    sb.AppendLine("StackTrace:").AppendTextWithIndent(e.StackTrace);
                if ((dce != null) && (dce.RelatedExceptions.Count > 0))
                {
                    for (int i = 0; i < dce.RelatedExceptions.Count; i++)
                    {
                        sb.AppendLine(string.Format("Related exception ({0}):", i + 1));
                        StringBuilder related = new StringBuilder();
                        // Each related exception, with its own inner chain, goes into a fresh
                        // builder and is then indented one level under this entry; nested related
                        // exceptions recurse again.
                        AppendFullDebug(related, dce.RelatedExceptions[i]);
                        sb.AppendTextWithIndent(related.ToString().TrimEnd());
                    }
                }
                level++;
            }
        }
    }
}
