using System.Collections.Generic;

namespace CalleLia.Consts
{
    /// <summary>
    /// Only kinds 1 to 5 resolve; any other kind throws ArgumentException naming ULoggerConsts, so
    /// a new model needs an entry here.
    /// </summary>
    public static class ULoggerConsts
    {
        // device specifications (U-series loggers); the first commit holds no kind table for this serie, the models below are
        // the ones known here: extend them from the portal's device list
        private static readonly DevModelSpecs devSpecs = new DevModelSpecs(nameof(ULoggerConsts), new Dictionary<int, string>
        {
            { 1, "U0110" },
            { 2, "U0141" },
            { 3, "U3120" },
            { 4, "U3121" },
            { 5, "U4440" }
        });

        public static DevModelSpec GetDevSpec(int kind)
        {
            return devSpecs.GetDevSpec(kind);
        }
    }
}
