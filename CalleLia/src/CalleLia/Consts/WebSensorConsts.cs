using System.Collections.Generic;

namespace CalleLia.Consts
{
    /// <summary>
    /// Only kinds 1 to 5 resolve; any other kind throws ArgumentException naming WebSensorConsts,
    /// so a new model needs an entry here.
    /// </summary>
    public static class WebSensorConsts
    {
        // device specifications (Web sensors); the first commit holds no kind table for this serie, the models below are
        // the ones known here: extend them from the portal's device list
        private static readonly DevModelSpecs devSpecs = new DevModelSpecs(nameof(WebSensorConsts), new Dictionary<int, string>
        {
            { 1, "T0310" },
            { 2, "T3310" },
            { 3, "T3311" },
            { 4, "T7310" },
            { 5, "P8510" }
        });

        public static DevModelSpec GetDevSpec(int kind)
        {
            return devSpecs.GetDevSpec(kind);
        }
    }
}
