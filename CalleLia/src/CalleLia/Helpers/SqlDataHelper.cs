/*
 * Holds the fixed mappings between device series and their SQL forms: the numeric serie id 1 to 6,
 * the stored series name, and a localized display name. It also holds the list of warning types
 * allowed for each series. SerieIdToEnum and EnumToSerieId must be edited together to stay
 * inverses over the six series, and each throws InvalidOperationException for anything else. The
 * UI name methods fetch their text through ResourcesHelperCommon, which swallows lookup errors.
 */
using System.Collections.Generic;
using System.Linq;
using CalleLia.Enums;

namespace CalleLia.Helpers
{
    public class SqlDataHelper
    {
        /// <summary>
        /// Here only logic that is a part of sql persistent data.
        /// </summary>
        public static DeviceSerieEnum SerieIdToEnum(int serieId)
        {
            // For example, 6 maps to LoraSensor, and 0 or 7 throw.
            switch (serieId)
            {
                case 1: return DeviceSerieEnum.Sigfox;
                case 2: return DeviceSerieEnum.ULogger;
                case 3: return DeviceSerieEnum.WifiSensor;
                case 4: return DeviceSerieEnum.WebSensor;
                case 5: return DeviceSerieEnum.MS;
                case 6: return DeviceSerieEnum.LoraSensor;
                default: throw new System.InvalidOperationException(string.Format("{0}.{1} Unknown {2}: {3}", nameof(SqlDataHelper), nameof(SerieIdToEnum), nameof(serieId), serieId));
            }
        }

        /// <summary>
        /// The inverse of SerieIdToEnum; each series must map back to the same id.
        /// </summary>
        public static int EnumToSerieId(DeviceSerieEnum serie)
        {
            switch (serie)
            {
                case DeviceSerieEnum.Sigfox: return 1;
                case DeviceSerieEnum.ULogger: return 2;
                case DeviceSerieEnum.WifiSensor: return 3;
                case DeviceSerieEnum.WebSensor: return 4;
                case DeviceSerieEnum.MS: return 5;
                case DeviceSerieEnum.LoraSensor: return 6;
                default: throw new System.InvalidOperationException(string.Format("{0}.{1} Unknown {2}: {3}", nameof(SqlDataHelper), nameof(EnumToSerieId), nameof(serie), serie));
            }
        }

        public static string EnumToName(DeviceSerieEnum serie)
        {
            //
            // DO NOT CHANGE THE TEXT!
            // It is persisted in database column 'SerieName'.
            //
            switch (serie)
            {
                case DeviceSerieEnum.Sigfox: return "Sigfox";
                case DeviceSerieEnum.ULogger: return "ULogger";
                case DeviceSerieEnum.WifiSensor: return "WifiSensor";
                case DeviceSerieEnum.WebSensor: return "WebSensor";
                case DeviceSerieEnum.MS: return "MS";
                case DeviceSerieEnum.LoraSensor: return "LoraSensor";
                default: throw new System.InvalidOperationException(string.Format("{0}.{1} Unknown {2}: {3}", nameof(SqlDataHelper), nameof(EnumToName), nameof(serie), serie));
            }
        }

        /// <summary>
        /// The text depends on ln and comes from resources, unlike EnumToName, whose text is fixed.
        /// </summary>
        public static string EnumToNameUI(DeviceSerieEnum serie, string ln)
        {
            switch (serie)
            {
                // Sigfox uses the resource key "SigfoxSensor" instead of its series name; the
                // other series use their own names as keys.
                case DeviceSerieEnum.Sigfox: return ResourcesHelperCommon.GetString("SigfoxSensor", ln);
                case DeviceSerieEnum.ULogger: return ResourcesHelperCommon.GetString("ULogger", ln);
                case DeviceSerieEnum.WifiSensor: return ResourcesHelperCommon.GetString("WifiSensor", ln);
                case DeviceSerieEnum.WebSensor: return ResourcesHelperCommon.GetString("WebSensor", ln);
                case DeviceSerieEnum.MS: return ResourcesHelperCommon.GetString("MS", ln);
                case DeviceSerieEnum.LoraSensor: return ResourcesHelperCommon.GetString("LoraSensor", ln);
                default: throw new System.InvalidOperationException(string.Format("{0}.{1} Unknown {2}: {3}", nameof(SqlDataHelper), nameof(EnumToName), nameof(serie), serie));
            }
        }

        /// <summary>
        /// Repeats the id-to-series mapping of SerieIdToEnum in its own switch, so a new id must be
        /// added in both places.
        /// </summary>
        public static string SerieIdToNameUI(int serieId, string ln)
        {
            switch (serieId)
            {
                case 1: return EnumToNameUI(DeviceSerieEnum.Sigfox, ln);
                case 2: return EnumToNameUI(DeviceSerieEnum.ULogger, ln);
                case 3: return EnumToNameUI(DeviceSerieEnum.WifiSensor, ln);
                case 4: return EnumToNameUI(DeviceSerieEnum.WebSensor, ln);
                case 5: return EnumToNameUI(DeviceSerieEnum.MS, ln);
                case 6: return EnumToNameUI(DeviceSerieEnum.LoraSensor, ln);
                default: throw new System.InvalidOperationException(string.Format("{0}.{1} Unknown {2}: {3}", nameof(SqlDataHelper), nameof(SerieIdToEnum), nameof(serieId), serieId));
            }
        }

        /// <summary>
        /// Every series lists IS_OFFLINE and CALIB_EXPIR. LoraSensor also shares Sigfox's
        /// SIGFOX_BATTERY and channel-error warnings, and WebSensor has the channel-error warning
        /// but no battery warning.
        /// </summary>
        public static readonly Dictionary<DeviceSerieEnum, List<WarningPerDeviceTypeEnum>> DEV_WARNINGS_PER_DEVICE_DIFFERENTIATOR = new Dictionary<DeviceSerieEnum, List<WarningPerDeviceTypeEnum>>
        {
            { DeviceSerieEnum.Sigfox, new List<WarningPerDeviceTypeEnum> { WarningPerDeviceTypeEnum.SIGFOX_BATTERY, WarningPerDeviceTypeEnum.ERROR_ON_ANY_CHANNEL_COMPUTED_NO_ASTATE, WarningPerDeviceTypeEnum.IS_OFFLINE, WarningPerDeviceTypeEnum.CALIB_EXPIR } },
            { DeviceSerieEnum.ULogger, new List<WarningPerDeviceTypeEnum> { WarningPerDeviceTypeEnum.ULOGGER_BATTERY_LOW, WarningPerDeviceTypeEnum.ULOGGER_BATTER_CRITIC, WarningPerDeviceTypeEnum.ULOGGER_MEM_OCCUPANCY, WarningPerDeviceTypeEnum.ULOGGER_SYS_FAILURE, WarningPerDeviceTypeEnum.IS_OFFLINE, WarningPerDeviceTypeEnum.CALIB_EXPIR } },
            { DeviceSerieEnum.WifiSensor, new List<WarningPerDeviceTypeEnum> { WarningPerDeviceTypeEnum.IS_OFFLINE, WarningPerDeviceTypeEnum.WIFISENSOR_SYS_FAILURE, WarningPerDeviceTypeEnum.CALIB_EXPIR } },
            { DeviceSerieEnum.WebSensor, new List<WarningPerDeviceTypeEnum> { WarningPerDeviceTypeEnum.ERROR_ON_ANY_CHANNEL_COMPUTED_NO_ASTATE, WarningPerDeviceTypeEnum.IS_OFFLINE, WarningPerDeviceTypeEnum.CALIB_EXPIR } },
            { DeviceSerieEnum.MS, new List<WarningPerDeviceTypeEnum> { WarningPerDeviceTypeEnum.MS_SYS_FAILURE, WarningPerDeviceTypeEnum.IS_OFFLINE, WarningPerDeviceTypeEnum.CALIB_EXPIR } },
            { DeviceSerieEnum.LoraSensor, new List<WarningPerDeviceTypeEnum> { WarningPerDeviceTypeEnum.SIGFOX_BATTERY, WarningPerDeviceTypeEnum.ERROR_ON_ANY_CHANNEL_COMPUTED_NO_ASTATE, WarningPerDeviceTypeEnum.IS_OFFLINE, WarningPerDeviceTypeEnum.CALIB_EXPIR } },
        };

        public static bool IsDevWarningAllowedForDevice(DeviceSerieEnum serie, WarningPerDeviceTypeEnum warningType)
        {
            // A series with no entry throws NotImplementedException instead of returning false.
            // For example, (LoraSensor, SIGFOX_BATTERY) returns true, while (WifiSensor,
            // SIGFOX_BATTERY) returns false.
            if (!DEV_WARNINGS_PER_DEVICE_DIFFERENTIATOR.ContainsKey(serie))
            { throw new System.NotImplementedException(string.Format("{0}.{1} Unknown {2}: {3}", nameof(SqlDataHelper), nameof(IsDevWarningAllowedForDevice), nameof(serie), serie)); }
            return DEV_WARNINGS_PER_DEVICE_DIFFERENTIATOR[serie].Contains(warningType);
        }
    }
}
