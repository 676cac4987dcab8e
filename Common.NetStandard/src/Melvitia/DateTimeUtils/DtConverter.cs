using System;
using System.Globalization;

namespace Melvitia.DateTimeUtils
{
    /// <summary>
    /// Класс для конвертации дат/времени
    /// </summary>
    public class DtConverter
    {
        private TimeZoneInfo timeZone;
        private CultureInfo cultureInfo;
         
        public DtConverter(TimeZoneInfo timeZone,CultureInfo cultureInfo)
        {
            this.timeZone = timeZone;
            this.cultureInfo = cultureInfo;
        }

        /// <summary>
        /// Конвертирует UTC дату/время в строку в соответствии с заданными культурой, часовым поясом, ...
        /// </summary>
        /// <param name="utcDt"></param>
        /// <returns></returns>
        public string ConvertTimeFromUtcToStr(DateTime utcDt)
        {
            if(utcDt.Kind != DateTimeKind.Utc)
            {
                // The ticks are taken as UTC as they stand; a Local or Unspecified value is
                // relabeled, not shifted.
                utcDt = new DateTime(utcDt.Ticks, DateTimeKind.Utc);
            }
            // The string uses the culture's default date-time pattern for the converted local
            // time.
            return TimeZoneInfo.ConvertTimeFromUtc(utcDt, timeZone).ToString(cultureInfo);
        }
         
    }
}
