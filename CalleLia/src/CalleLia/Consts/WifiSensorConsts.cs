using System.Collections.Generic;

namespace CalleLia.Consts
{
    /// <summary>
    /// Only kinds 1 to 4 and 7 resolve; 5, 6 and any other kind throw ArgumentException naming
    /// WifiSensorConsts until an entry is added.
    /// </summary>
    public static class WifiSensorConsts
    {
        // device specifications (Wx7xx, kinds numbered as the Sigfox Wx8xx and LoRa Wx9xx lines); the first commit holds no kind table for this serie, the models below are
        // the ones known here: extend them from the portal's device list
        private static readonly DevModelSpecs devSpecs = new DevModelSpecs(nameof(WifiSensorConsts), new Dictionary<int, string>
        {
            { 1, "W0710" },
            { 2, "W0741" },
            { 3, "W3710" },
            { 4, "W3711" },
            { 7, "W7710" }
        });

        public static DevModelSpec GetDevSpec(int kind)
        {
            return devSpecs.GetDevSpec(kind);
        }
    }
}
