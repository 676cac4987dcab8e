/*
 * Collects SGX builder error codes in a HashSet, so a code added twice counts once. IsError is
 * true as soon as any code is present, and ToString joins the codes with ", ".
 */
using System.Collections.Generic;

namespace Melvitia.Configuration.Builder.SgxSensor
{
    public class ConfigurationBuilderSgxSensorError : ConfigurationBuilderError
    {
        public HashSet<ConfigurationBuilderSgxErrorEnum> Errors { get; private set; }

        public override bool IsError
        {
            get
            {
                return this.Errors.Count > 0;
            }
        }

        public void AddError(ConfigurationBuilderSgxErrorEnum error)
        {
            this.Errors.Add(error);
        }

        public override string ToString()
        {
            string res = "";
            foreach(var item in Errors)
            {
                res += item.ToString() + ", ";
            }
            // This removes the trailing ", " from the joined codes; with no codes the result stays
            // empty.
            if (res.Length > 1)
                res = res.Substring(0, res.Length - 2);
            return res;
        }
        public ConfigurationBuilderSgxSensorError() : base()
        {
            this.Errors = new HashSet<ConfigurationBuilderSgxErrorEnum>();
        }
    }
}
