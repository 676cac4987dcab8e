/*
 * Parses RFC 3339 timestamps of the form yyyy-MM-ddTHH:mm:ss followed by Z or a signed ±hh:mm
 * offset, and formats UTC times back into that form. Parsing runs in two passes.
 * DateTime.ParseExact first checks the whole string and gives the instant adjusted to UTC. A
 * private instance then scans again from character 19 to recover the offset's sign, hours and
 * minutes, which ParseExact does not return. Formatting works the other way: it shifts the UTC
 * time by the offset, prints it without fractional seconds and appends Z or the signed offset. The
 * overloads that take or return total minutes convert between a signed minute count and the hour,
 * minute and kind triple.
 */
using System;
using System.Globalization;

namespace Melvitia.DateTimeUtils
{
    /// <summary>
    /// Парсер дат в формате Rfc3339   2019-07-30Т20:04:10+03:00
    /// Поддерживаются варианты с "Z" на конце (значит UTС), и с указанием поправки к UTC
    /// </summary>
    public class Rfc3339Parser
    {
        /// <summary>
        /// Zulu means the text ended in Z. The other two values record the sign of the offset: West
        /// is '-' and East is '+'.
        /// </summary>
        public enum ZoneKind { Zulu, LocalWestOfZulu, LocalEastOfZulu };

        //2019-07-30Т20:04:10
        static readonly int Lz_ = "-".Length;
        /// <summary>
        /// Offsets counted from the sign character of the zone: the hour digits start at 1, the
        /// colon is at 3, the minute digits start at 4, and the whole zone is 6 characters long.
        /// </summary>
        static readonly int Lz_zz = "-zz".Length;
        static readonly int Lz_zz_ = "-zz:".Length;
        static readonly int Lz_zz_zz = "-zz:zz".Length;

        /// <summary>
        /// Per-instance scan state, filled by ParseZoneAndWhitespace. When the zone is Z, zoneKind
        /// keeps its default of Zulu and the hour and minute stay 0.
        /// </summary>
        private string text;
        private int length;
        private ZoneKind zoneKind;
        private int zoneHour;
        private int zoneMinute;

        /// <summary>
        /// The format allows no fractional seconds, so the zone always starts at index 19, which is
        /// the length of "yyyy-MM-ddTHH:mm:ss". If ParseExact rejects the text, its FormatException
        /// is raised before the zone is scanned.
        /// </summary>
        public static DateTime ParseToUtcDt(string text,out int zoneHour,out int zoneMinute,out ZoneKind zoneKind)
        {
            //Если не вылетел эсепшн - формат верный, все детали парсятся одним методом DateTime.ParseExact
            var dtIgnoreZone = DateTime.ParseExact(text, RFC3339_FMT, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);

            // The constructor is private, so a parser instance exists only inside this call.
            var parser = new Rfc3339Parser(text);
            // The zone must be followed by nothing but whitespace up to the end of the text.
            // Otherwise the call fails even though ParseExact accepted the text.
            if (!parser.ParseZoneAndWhitespace(19))
            {
                throw new FormatException("Parsing time zone failed.");
            }

            zoneHour = parser.zoneHour;
            zoneMinute = parser.zoneMinute;
            zoneKind = parser.zoneKind;

            return dtIgnoreZone;
        }

        /// <summary>
        /// Gives the offset as signed minutes, east positive and west negative.
        /// </summary>
        public static DateTime ParseToUtcDt(string text,out int timeZoneOffsetInMinutes)
        {
            int zoneHour;
            int zoneMinute;
            ZoneKind zoneKind;
            var utcDt = ParseToUtcDt(text, out zoneHour, out zoneMinute, out zoneKind);
            // The sign is applied to the hours and the minutes separately, for example "+03:30"
            // gives 210 and "-03:30" gives -210. A Z zone gives 0.
            timeZoneOffsetInMinutes = ((zoneKind==ZoneKind.LocalWestOfZulu)?-1:1)*zoneHour*60+((zoneKind==ZoneKind.LocalWestOfZulu)?-1:1)*zoneMinute;
            return utcDt;
        }




        private Rfc3339Parser(string text)
        {
            this.text = text;
            length = text.Length;
        }

        /// <summary>
        /// Returns true only when the zone and any trailing whitespace use up the text exactly. If
        /// the character at start is neither Z/z nor a sign followed by a valid hh:mm, start does
        /// not move, so any text left over makes the result false.
        /// </summary>
        private bool ParseZoneAndWhitespace(int start)
        {
            if (start < length)
            {
                char ch = text[start];
                if (ch == 'Z' || ch == 'z')
                {
                    start++;
                }
                else
                {
                    // start + 5 < length makes sure the last minute digit exists. For "+03:00" at
                    // index 19, the check is 24 < 25. The hours are read at 20, the colon at 22
                    // and the minutes at 23. Two digits can never exceed 99, so the range checks
                    // always pass once the digits parse.
                    if (start + 5 < length && Parse2Dig(start + Lz_, ref zoneHour) && zoneHour <= 99 && ParseChar(start + Lz_zz, ':') && Parse2Dig(start + Lz_zz_, ref zoneMinute) && zoneMinute <= 99)
                    {
                        if (ch == '-')
                        {
                            zoneKind = ZoneKind.LocalWestOfZulu;
                            start += Lz_zz_zz;
                        }
                        else if (ch == '+')
                        {
                            zoneKind = ZoneKind.LocalEastOfZulu;
                            start += Lz_zz_zz;
                        }
                    }
                }
            }

            while (start < length && Char.IsWhiteSpace(text[start]))
            {
                start++;
            }

            return start == length;
        }

        /// <summary>
        /// Reads two decimal digits by subtracting '0' from each character. num is written only on
        /// success, and a non-digit makes d1 or d2 fall outside 0..9.
        /// </summary>
        private bool Parse2Dig(int start, ref int num)
        {
            if (start + 1 < length)
            {
                int d1 = text[start] - '0';
                int d2 = text[start + 1] - '0';
                if (0 <= d1 && d1 < 10 && 0 <= d2 && d2 < 10)
                {
                    num = d1 * 10 + d2;
                    return true;
                }
            }
            return false;
        }

        private bool ParseChar(int start, char ch)
        {
            return start < length && text[start] == ch;
        }
        #region Statics

        //Если utcdt.Kind != Utc то будет эксепшн, если дату/время задали локальными, нужно сделать конверт DateTimeKind :)
        public static string ToLocalDtString(DateTime utcDt, int zoneHour, int zoneMinute, ZoneKind zoneKind)
        {
            // Throws unless Kind is Utc, so local or unspecified times must be given
            // DateTimeKind.Utc before the call.
            if(utcDt.Kind!=DateTimeKind.Utc)
            {
                throw new ArgumentException("Argument utcDt.Kind is not Utc.");
            }
            // The hour and the minute are each written as two digits in the output, so each is
            // limited to 0..99.
            if (zoneHour < 0 || zoneHour > 99)
            {
                throw new ArgumentOutOfRangeException("zoneHour");
            }
            if (zoneMinute < 0 || zoneMinute > 99)
            {
                throw new ArgumentOutOfRangeException("zoneMinute");
            }
            //Смещаем
            utcDt = utcDt.AddHours((zoneKind == ZoneKind.LocalWestOfZulu ? -1 : 1) * zoneHour);
            utcDt = utcDt.AddMinutes((zoneKind == ZoneKind.LocalWestOfZulu ? -1 : 1) * zoneMinute);

            //Форматируем без дробной части времени
            var dtString = utcDt.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            //+03:00
            if (zoneKind == ZoneKind.Zulu)
            {
                return dtString + "Z";
            }
            // {2:00} and {3:00} pad to two digits, so hour 3 and minute 5 in the west give
            // "-03:05" after the shifted time.
            return string.Format("{0}{1}{2:00}:{3:00}", dtString, (zoneKind == ZoneKind.LocalWestOfZulu ? '-' : '+'), zoneHour, zoneMinute);
        }

        /// <summary>
        /// Splits a signed minute offset into a kind and a non-negative hour and minute, then hands
        /// them to the overload above.
        /// </summary>
        public static string ToLocalDtString(DateTime utcDt,int timeZoneOffsetInMinutes)
        {
            //По умолчанию смещение нулевое, т.е. UTC
            var zoneHour = 0;//В negZone
            var zoneMinute = 0;//В negZone
            var timeZoneKind = ZoneKind.Zulu;//Потом уточнить для negZone

            if(timeZoneOffsetInMinutes!=0)//Обычно одно из самых часто встречаемых значений, поэтому экономим, если можно
            {
                if (timeZoneOffsetInMinutes < 0)//Время западнее utc
                {
                    // The value is made positive before dividing, so / and % give a positive hour
                    // and minute. The sign is carried only by timeZoneKind.
                    timeZoneOffsetInMinutes = -1 * timeZoneOffsetInMinutes;//Делаем положительным, чтобы корректно вычислить часы/минуты
                    timeZoneKind = ZoneKind.LocalWestOfZulu;
                }
                else
                {//Восточное смещение
                    timeZoneKind = ZoneKind.LocalEastOfZulu;
                }
                // For example -210 becomes 210 and West, which gives hour 3 and minute 30. A
                // result above 99 hours makes the overload above throw.
                zoneHour = timeZoneOffsetInMinutes / 60;
                zoneMinute = timeZoneOffsetInMinutes % 60;
            }

            return ToLocalDtString(utcDt, zoneHour, zoneMinute, timeZoneKind);
        }

        /// <summary>
        /// K matches Z or a ±hh:mm offset, and together with AdjustToUniversal it makes ParseExact
        /// return the instant converted to UTC.
        /// </summary>
        private const string RFC3339_FMT = "yyyy-MM-dd'T'HH:mm:ssK";
        #endregion
    }
}
