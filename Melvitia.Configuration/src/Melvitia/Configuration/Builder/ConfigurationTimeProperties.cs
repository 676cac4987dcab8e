using System;
using System.Linq;

namespace Melvitia.Configuration.Builder
{
    public class ConfigurationTimeProperties
    {
        public ConfigurationTimeProperties()
        {
            // Both properties take one captured local instant, so they start exactly equal.
            var now = DateTime.Now;
            this.DeviceTime = now;  //date and time from device
            this.SystemRelatedTime = now;    //date and time from local application (to which device is attached)
        }
        public DateTime DeviceTime { get; set; }
        public DateTime SystemRelatedTime { get; set; }

    }
}
