namespace CalleLia.Enums
{
    /// <summary>
    /// Device warnings; which of them a serie allows is listed in SqlDataHelper.DEV_WARNINGS_PER_DEVICE_DIFFERENTIATOR.
    /// </summary>
    public enum WarningPerDeviceTypeEnum
    {
        /// <summary>
        /// Values are implicit 0 to 9; appending at the end is the only change that keeps existing
        /// numbers.
        /// </summary>
        SIGFOX_BATTERY,
        ERROR_ON_ANY_CHANNEL_COMPUTED_NO_ASTATE,
        IS_OFFLINE,
        CALIB_EXPIR,
        ULOGGER_BATTERY_LOW,
        ULOGGER_BATTER_CRITIC,
        ULOGGER_MEM_OCCUPANCY,
        ULOGGER_SYS_FAILURE,
        WIFISENSOR_SYS_FAILURE,
        MS_SYS_FAILURE
    }
}
