/*
 * Builds display labels for device channels. The core GetChannelDesc picks the first available of
 * three forms: the user's channel name, "Ch{n} {quantity}", or "Ch{n}". Per-series wrappers supply
 * the channel number and quantity. Sigfox and LoRa take them from a channel spec looked up by
 * device kind, and ULogger, WiFi and MS always pass a null user name. The overload that switches
 * on the series routes each series to its wrapper.
 */
using CalleLia.Consts;
using CalleLia.Enums;

namespace CalleLia.Helpers
{
    public static class ChannelDescHelperCommon
    {
        /// <summary>
        /// Examples with chNum 2: userChName "Boiler" gives "Boiler", or "Ch2 Boiler" when forced.
        /// With no user name, quantity "Temperature" gives "Ch2 Temperature". Null or
        /// whitespace-only strings count as absent, so quantity "  " gives "Ch2".
        /// </summary>
        public static string GetChannelDesc(int chNum, string quantity, string userChName = null, bool forceChNumPrefixForUserChName = false)
        {
            if (!string.IsNullOrWhiteSpace(userChName))
            {
                if (forceChNumPrefixForUserChName == true)
                    return string.Format("Ch{0} {1}", chNum, userChName);
                return userChName;
            }
            if (!string.IsNullOrWhiteSpace(quantity))
            {
                return string.Format("Ch{0} {1}", chNum, quantity);
            }
            return string.Format("Ch{0}", chNum);
        }

        public static string GetSigfoxChannelDesc(SigfoxConsts.ChannelSpec channelSpec, string userChName = null, bool forceChNumPrefixForUserChName = false)
        {
            return GetChannelDesc(channelSpec.ChNum, channelSpec.Quantity, userChName, forceChNumPrefixForUserChName);
        }

        /// <summary>
        /// The user name is always null here, so the force flag never changes the result. The same
        /// holds for the WiFi and MS wrappers.
        /// </summary>
        public static string GetULoggerChannelDesc(int chNum, string quantity, bool forceChNumPrefixForUserChName = false)
        {
            return GetChannelDesc(chNum, quantity, null, forceChNumPrefixForUserChName);
        }

        public static string GetWifiSensorChannelDesc(int chNum, string quantity, bool forceChNumPrefixForUserChName = false)
        {
            return GetChannelDesc(chNum, quantity, null, forceChNumPrefixForUserChName);
        }

        public static string GetWebSensorChannelDesc(int chNum, string quantity, string userChName = null, bool forceChNumPrefixForUserChName = false)
        {
            return GetChannelDesc(chNum, quantity, userChName, forceChNumPrefixForUserChName);
        }

        public static string GetMSChannelDesc(int chNum, string quantity, bool forceChNumPrefixForUserChName = false)
        {
            return GetChannelDesc(chNum, quantity, null, forceChNumPrefixForUserChName);
        }

        public static string GetLoraSensorChannelDesc(LoraSensorConsts.ChannelSpec channelSpec, string userChName = null, bool forceChNumPrefixForUserChName = false)
        {
            return GetChannelDesc(channelSpec.ChNum, channelSpec.Quantity, userChName, forceChNumPrefixForUserChName);
        }

        /// <summary>
        /// Only the quantity argument that matches the series is read, and the others are ignored.
        /// kind is used only for Sigfox and LoraSensor. For those two series, kind and chNum are
        /// cast to byte and keep only their low byte, so 257 becomes 1.
        /// </summary>
        public static string GetChannelDesc(DeviceSerieEnum serie,
            int kind, int chNum, string userChName,
            string uLoggerQuantity, string wifiSensorQuantity, string webSensorQuantity, string msQuantity,
            bool forceChNumPrefixForUserChName = false)
        {
            switch (serie)
            {
                case DeviceSerieEnum.Sigfox:
                    return GetSigfoxChannelDesc(
                        SigfoxConsts.GetDevSpec((byte)kind).GetChSpec((byte)chNum), userChName, forceChNumPrefixForUserChName);
                case DeviceSerieEnum.ULogger:
                    return GetULoggerChannelDesc(chNum, uLoggerQuantity, forceChNumPrefixForUserChName);
                case DeviceSerieEnum.WifiSensor:
                    return GetWifiSensorChannelDesc(chNum, wifiSensorQuantity, forceChNumPrefixForUserChName);
                case DeviceSerieEnum.WebSensor:
                    return GetWebSensorChannelDesc(chNum, webSensorQuantity, userChName, forceChNumPrefixForUserChName);
                case DeviceSerieEnum.MS:
                    return GetMSChannelDesc(chNum, msQuantity, forceChNumPrefixForUserChName);
                case DeviceSerieEnum.LoraSensor:
                    return GetLoraSensorChannelDesc(
                        LoraSensorConsts.GetDevSpec((byte)kind).GetChSpec((byte)chNum), userChName, forceChNumPrefixForUserChName);
                // Any series not listed above throws NotImplementedException.
                default:
                    throw new System.NotImplementedException(
                        string.Format("{0}.{1} unknown SerieId ({2}",
                        nameof(ChannelDescHelperCommon), nameof(GetChannelDesc), serie));
            }
        }
    }
}
