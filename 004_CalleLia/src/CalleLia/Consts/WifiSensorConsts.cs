using System;
using System.Collections.Generic;

namespace CalleLia.Consts
{
    public static class WifiSensorConsts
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

        // device specifications (Wx7xx, kinds numbered as the Sigfox Wx8xx and LoRa Wx9xx lines); the first commit holds no kind table for this serie, the models below are
        // the ones known here: extend them from the portal's device list
        public static readonly Dictionary<int, DevSpec> devSpecs = new Dictionary<int, DevSpec>
        {
            { 1, new DevSpec(1, "W0710") },
            { 2, new DevSpec(2, "W0741") },
            { 3, new DevSpec(3, "W3710") },
            { 4, new DevSpec(4, "W3711") },
            { 7, new DevSpec(7, "W7710") }
        };

        public static DevSpec GetDevSpec(int kind)
        {
            if (!devSpecs.ContainsKey(kind))
            { throw new ArgumentException(String.Format("{0}.{1} Unknown kind ({2})", nameof(WifiSensorConsts), nameof(GetDevSpec), kind)); }
            return devSpecs[kind];
        }
    }
}
