/*
 * Formats and range-checks eight-digit device serial numbers, and tells which device series use
 * that serial number as their key identifier.
 */
using CalleLia.Enums;

namespace CalleLia.Helpers
{
    public static class MelvitiaDeviceHelper
    {
        /// <summary>
        /// Zero-pads to eight digits, so 4521 becomes "00004521". Longer numbers are not cut.
        /// </summary>
        public static string GetSnAsStr(int sn)
        {
            return string.Format("{0:00000000}", sn);
        }

        public static bool IsMelvitiaSnInRange(System.Int32 sn)
        {
            return ((0 <= sn) && (sn <= 99999999));
        }

        /// <summary>
        /// LoraSensor and any other unlisted series fall to the default branch and return false.
        /// </summary>
        public static bool IsKeyIdentMelvitiaSN(DeviceSerieEnum serie)
        {
            switch (serie)
            {
                case DeviceSerieEnum.Sigfox:
                    return true;
                case DeviceSerieEnum.ULogger:
                    return true;
                case DeviceSerieEnum.WifiSensor:
                    return true;
                case DeviceSerieEnum.WebSensor:
                    return true;
                case DeviceSerieEnum.MS:
                    return true;
                default:
                    return false;
            }
        }
    }
}
