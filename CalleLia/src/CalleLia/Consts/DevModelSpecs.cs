using System;
using System.Collections.Generic;

namespace CalleLia.Consts
{
    // single device model/kind specification of a serie whose kind table holds only the model
    public class DevModelSpec
    {
        public string Model { get; private set; }

        public DevModelSpec(string aModel)
        {
            Model = aModel;
        }
    }

    // kind -> model table of one device serie
    public class DevModelSpecs
    {
        private readonly string owner;
        /// <summary>
        /// Keys are kind numbers as given by the serie table and may have gaps; they are not
        /// positions.
        /// </summary>
        private readonly Dictionary<int, DevModelSpec> devSpecs = new Dictionary<int, DevModelSpec>();

        // owner: the consts class named in the unknown kind error; models: kind -> model
        public DevModelSpecs(string owner, Dictionary<int, string> models)
        {
            this.owner = owner;
            foreach (KeyValuePair<int, string> m in models)
            { devSpecs.Add(m.Key, new DevModelSpec(m.Value)); }
        }

        /// <summary>
        /// An unknown kind throws ArgumentException whose message starts with the owner, e.g.
        /// "MSConsts.GetDevSpec Unknown kind (9)".
        /// </summary>
        public DevModelSpec GetDevSpec(int kind)
        {
            if (!devSpecs.ContainsKey(kind))
            { throw new ArgumentException(String.Format("{0}.{1} Unknown kind ({2})", owner, nameof(GetDevSpec), kind)); }
            return devSpecs[kind];
        }
    }
}
