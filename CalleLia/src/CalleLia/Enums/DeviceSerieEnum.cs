namespace CalleLia.Enums
{
    /// <summary>
    /// Device series; the SQL serie ids (1..6) are mapped in SqlDataHelper.
    /// </summary>
    public enum DeviceSerieEnum
    {
        /// <summary>
        /// Implicit values 0 to 5, so Sigfox is 0, not SQL id 1.
        /// </summary>
        Sigfox,
        ULogger,
        WifiSensor,
        WebSensor,
        MS,
        LoraSensor
    }
}
