using System.Collections.Generic;

namespace CalleLia.Consts
{
    /// <summary>
    /// Only kinds 1 to 3 resolve; any other kind throws ArgumentException naming MSConsts, so a new
    /// model needs an entry here.
    /// </summary>
    public static class MSConsts
    {
        // device specifications (MS multiloggers); the first commit holds no kind table for this serie, the models below are
        // the ones known here: extend them from the portal's device list
        private static readonly DevModelSpecs devSpecs = new DevModelSpecs(nameof(MSConsts), new Dictionary<int, string>
        {
            { 1, "MS6D" },
            { 2, "MS6R" },
            { 3, "MS55D" }
        });

        public static DevModelSpec GetDevSpec(int kind)
        {
            return devSpecs.GetDevSpec(kind);
        }
    }
}
