/*
 * Resolves a device model name by passing a series' kind to that series' constants table and
 * reading GetDevSpec(...).Model. The overloads differ in how the kind is supplied: one nullable
 * kind per series with a fallback result, one plain value per series, or a single kind shared by
 * all series. The overloads that take an int serieId first convert it with
 * SqlDataHelper.SerieIdToEnum, which throws for ids other than 1 to 6. Any series not handled
 * throws InvalidOperationException.
 */
using CalleLia.Enums;
using CalleLia.Consts;

namespace CalleLia.Helpers
{
    public static class DevConstsHelper
    {
        /// <summary>
        /// The LoraSensorKind argument is passed on as LorasKind.
        /// </summary>
        public static string GetModel(int serieId, byte? SigfoxKind, int? ULoggerKind, int? WifiSensorKind, int? WebSensorKind, int? MSKind, byte? LoraSensorKind, string resultWhenNoKind = "")
        {
            return GetModel(SqlDataHelper.SerieIdToEnum(serieId), SigfoxKind, ULoggerKind, WifiSensorKind, WebSensorKind, MSKind, LoraSensorKind, resultWhenNoKind);
        }

        public static string GetModel(DeviceSerieEnum serie, byte? SigfoxKind, int? ULoggerKind, int? WifiSensorKind, int? WebSensorKind, int? MSKind, byte? LorasKind, string resultWhenNoKind = "")
        {
            // HasKind checks only the kind that belongs to serie; kinds for the other series may
            // be null. For example, serie ULogger with ULoggerKind null returns resultWhenNoKind
            // (default "") even when SigfoxKind is set. This guard is why the .Value reads below
            // never meet a null.
            if (!HasKind(serie, SigfoxKind, ULoggerKind, WifiSensorKind, WebSensorKind, MSKind, LorasKind))
            { return resultWhenNoKind; }
            switch (serie)
            {
                case DeviceSerieEnum.Sigfox:
                    return SigfoxConsts.GetDevSpec(SigfoxKind.Value).Model;

                case DeviceSerieEnum.ULogger:
                    return ULoggerConsts.GetDevSpec(ULoggerKind.Value).Model;

                case DeviceSerieEnum.WifiSensor:
                    return WifiSensorConsts.GetDevSpec(WifiSensorKind.Value).Model;

                case DeviceSerieEnum.WebSensor:
                    return WebSensorConsts.GetDevSpec(WebSensorKind.Value).Model;

                case DeviceSerieEnum.MS:
                    return MSConsts.GetDevSpec(MSKind.Value).Model;

                case DeviceSerieEnum.LoraSensor:
                    return LoraSensorConsts.GetDevSpec(LorasKind.Value).Model;

                default:
                    throw new System.InvalidOperationException(
                        string.Format("{0}.{1}: Unknown serie ({2})",
                        nameof(DevConstsHelper), nameof(GetModel), serie));
            }
        }

        /// <summary>
        /// An undeclared series throws instead of returning false. A caller of the nullable
        /// GetModel therefore gets the exception before any model lookup happens.
        /// </summary>
        public static bool HasKind(DeviceSerieEnum serie,
            byte? sigfoxKind, int? uLoggerKind, int? wifiSensorKind, int? webSensorKind, int? msKind, byte? lorasKind)
        {
            switch (serie)
            {
                case DeviceSerieEnum.Sigfox:
                    return sigfoxKind.HasValue;

                case DeviceSerieEnum.ULogger:
                    return uLoggerKind.HasValue;

                case DeviceSerieEnum.WifiSensor:
                    return wifiSensorKind.HasValue;

                case DeviceSerieEnum.WebSensor:
                    return webSensorKind.HasValue;

                case DeviceSerieEnum.MS:
                    return msKind.HasValue;

                case DeviceSerieEnum.LoraSensor:
                    return lorasKind.HasValue;

                default:
                    throw new System.InvalidOperationException(
                        string.Format("{0}.{1}: Unknown serie ({2})",
                        nameof(DevConstsHelper), nameof(HasKind), serie));
            }
        }

        /// <summary>
        /// Every series argument must be given a value, but only the one that matches serie is
        /// read.
        /// </summary>
        public static string GetModel(DeviceSerieEnum serie, byte SigfoxKind, int ULoggerKind, int WifiSensorKind, int WebSensorKind, int MSKind, byte LorasKind)
        {
            switch (serie)
            {
                case DeviceSerieEnum.Sigfox:
                    return SigfoxConsts.GetDevSpec(SigfoxKind).Model;

                case DeviceSerieEnum.ULogger:
                    return ULoggerConsts.GetDevSpec(ULoggerKind).Model;

                case DeviceSerieEnum.WifiSensor:
                    return WifiSensorConsts.GetDevSpec(WifiSensorKind).Model;

                case DeviceSerieEnum.WebSensor:
                    return WebSensorConsts.GetDevSpec(WebSensorKind).Model;

                case DeviceSerieEnum.MS:
                    return MSConsts.GetDevSpec(MSKind).Model;

                case DeviceSerieEnum.LoraSensor:
                    return LoraSensorConsts.GetDevSpec(LorasKind).Model;

                default:
                    throw new System.InvalidOperationException(
                        string.Format("{0}.{1}: Unknown serie ({2})",
                        nameof(DevConstsHelper), nameof(GetModel), serie));
            }
        }

        /// <summary>
        /// A missing kind yields null, not a caller-chosen fallback. The check runs before serieId
        /// is converted, so an invalid id with a null kind returns null without throwing.
        /// </summary>
        public static string GetModel(int serieId, int? kind)
        {
            if (!kind.HasValue) { return null; }
            return GetModel(SqlDataHelper.SerieIdToEnum(serieId), kind.Value);
        }

        /// <summary>
        /// The Sigfox and LoraSensor tables take a byte, so kind keeps only its low byte there; for
        /// example, 300 becomes 44. The other series receive the int unchanged.
        /// </summary>
        public static string GetModel(DeviceSerieEnum serie, int kind)
        {
            switch (serie)
            {
                case DeviceSerieEnum.Sigfox:
                    return SigfoxConsts.GetDevSpec((byte)kind).Model;

                case DeviceSerieEnum.ULogger:
                    return ULoggerConsts.GetDevSpec(kind).Model;

                case DeviceSerieEnum.WifiSensor:
                    return WifiSensorConsts.GetDevSpec(kind).Model;

                case DeviceSerieEnum.WebSensor:
                    return WebSensorConsts.GetDevSpec(kind).Model;

                case DeviceSerieEnum.MS:
                    return MSConsts.GetDevSpec(kind).Model;

                case DeviceSerieEnum.LoraSensor:
                    return LoraSensorConsts.GetDevSpec((byte)kind).Model;

                default:
                    throw new System.InvalidOperationException(
                        string.Format("{0}.{1}: Unknown serie ({2})",
                        nameof(DevConstsHelper), nameof(GetModel), serie));
            }
        }
    }
}
