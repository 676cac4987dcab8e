using System.Collections.Generic;

namespace Melvitia.VisionCommon
{
    /// <summary>
    /// Device capabilities needed while building configurations.
    /// </summary>
    public static class ConfUtils
    {
        private const int ULOGGER_KIND_BASE = 2304;

        // U-Logger device kinds with a pressure channel (U4440)
        private static readonly HashSet<int> uLoggerDevKindsWithPressure = new HashSet<int> { 5 };

        /// <summary> The U-Logger kind (2304 + DevKind) measures atmospheric pressure. </summary>
        public static bool HasULoggerPressureChannel(int aKind)
        {
            // Kind 2309 gives DevKind 5, which has pressure; every other kind, including those
            // below 2304, gives false.
            return uLoggerDevKindsWithPressure.Contains(aKind - ULOGGER_KIND_BASE);
        }
    }
}
