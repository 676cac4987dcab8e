/*
 * Holds auto-start day, hour and minute bytes, each passed through Numerics.IntToBcd, defaulting
 * to tomorrow's day of month at 00:00; on the 31st, tomorrow's day is 1.
 */
using Melvitia.Utils.ConvertUtils;
using System;

namespace Melvitia.Configuration.Builder.RSLogger
{
    public class RSLoggerConfigurationTimeProperties : ConfigurationTimeProperties
    {
        public Byte AutoStartDay { get; set; }
        public Byte AutoStartHour { get; set; }
        public Byte AutoStartMinute { get; set; }

        public RSLoggerConfigurationTimeProperties()
        {
            DateTime t = DateTime.Now;
            AutoStartDay = Numerics.IntToBcd(t.AddDays(1).Day);
            AutoStartHour = Numerics.IntToBcd(0);
            AutoStartMinute = Numerics.IntToBcd(0);
        }
    }
}
