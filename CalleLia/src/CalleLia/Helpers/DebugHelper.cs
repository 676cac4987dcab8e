/*
 * Formats the caller's member name, source line and file path as "Name();line:N;path". The
 * compiler fills these in when the arguments are left out.
 */
using System.Runtime.CompilerServices;

namespace CalleLia.Helpers
{
    public static class DebugHelper
    {
        public static string GetCallerDebugInfo(
            [CallerMemberName] string name = "",
            [CallerLineNumber] int line = -1,
            [CallerFilePath] string path = "")
        {
            return string.Format("{0}();line:{1};{2}", name, line, path);
        }
    }
}
