namespace Melvitia.VisionCommon
{
    /// <summary>
    /// Versions of the JSON messages that U-Loggers send over GPRS.
    /// </summary>
    public static class Json
    {
        /// <summary> JSON version used when the device or the target cannot use a newer one. </summary>
        public const byte DEFAULT_VALUE_JSON_VERSION = 1;

        /// <summary> Highest JSON version for sending to other servers than the Melvitia cloud. </summary>
        public const byte MAX_NONCOMETCLDSENDING_JSON_VERSION = 2;

        /// <summary> Version of the ICCID part of the JSON used before firmware 2.0.0. </summary>
        public const byte DEFAULT_VALUE_JSON_ICCID_VER = 0;
    }
}
