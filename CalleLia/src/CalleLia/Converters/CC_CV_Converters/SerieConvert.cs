/*
 * Converts a nullable device series into the other series enum through its numeric serie id, and
 * maps null to Unknown.
 */
using System;
using CalleLia.Enums;

namespace CalleLia.Converters.CC_CV_Converters
{
    using TransferJSONProtocolLibrary.DataTypes;

    public static class SerieConvert
    {
        //
        // nullable
        //
        public static DevSeriesEnum CCToCV(DeviceSerieEnum? deviceSerie)
        {
            if (!deviceSerie.HasValue) { return DevSeriesEnum.Unknown; }
            // For example, LoraSensor gives id 6, which is cast to DevSeriesEnum value 6. If no
            // member has that number, the next line throws.
            DevSeriesEnum result = (DevSeriesEnum)(byte)Helpers.SqlDataHelper.EnumToSerieId(deviceSerie.Value);
            if (!Enum.IsDefined(typeof(DevSeriesEnum), result)) { throw new System.NotImplementedException(nameof(SerieConvert) + "." + nameof(SerieConvert.CCToCV)); }
            return result;
        }
    }
}
