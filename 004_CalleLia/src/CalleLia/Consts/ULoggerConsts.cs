using System;
using System.Collections.Generic;

namespace CalleLia.Consts
{
    public static class ULoggerConsts
    {
        // single device model/kind specification
        public class DevSpec
        {
            public string Model { get; private set; }
            public int Kind { get; private set; }

            public DevSpec(int kind, string aModel)
            {
                Kind = kind;
                Model = aModel;
            }
        }

        // device specifications (U-series loggers); the first commit holds no kind table for this serie, the models below are
        // the ones known here: extend them from the portal's device list
        public static readonly Dictionary<int, DevSpec> devSpecs = new Dictionary<int, DevSpec>
        {
            { 1, new DevSpec(1, "U0110") },
            { 2, new DevSpec(2, "U0141") },
            { 3, new DevSpec(3, "U3120") },
            { 4, new DevSpec(4, "U3121") },
            { 5, new DevSpec(5, "U4440") }
        };

        public static DevSpec GetDevSpec(int kind)
        {
            if (!devSpecs.ContainsKey(kind))
            { throw new ArgumentException(String.Format("{0}.{1} Unknown kind ({2})", nameof(ULoggerConsts), nameof(GetDevSpec), kind)); }
            return devSpecs[kind];
        }
    }
}
