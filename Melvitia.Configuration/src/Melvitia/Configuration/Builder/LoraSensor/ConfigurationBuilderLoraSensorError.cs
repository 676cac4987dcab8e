/*
 * Holds the Lora sensor builder's failures in a set, so repeated additions of one error count
 * once, and IsError reports whether any error was added.
 */
using System.Collections.Generic;

namespace Melvitia.Configuration.Builder.LoraSensor
{
    /// <summary> Configuration builder for Lora error. Inherits <see cref="ConfigurationBuilderError"/>. </summary>
    public class ConfigurationBuilderLoraSensorError : ConfigurationBuilderError
    {
        public HashSet<ConfigurationBuilderLoraErrorEnum> Errors { get; private set; }


        public override bool IsError
        {
            get { return Errors.Count > 0; }
        }

        public void AddError(ConfigurationBuilderLoraErrorEnum error)
        {
            Errors.Add(error);
        }

        /// <summary>
        /// Lists the error names separated by ", " in set order and removes the trailing separator,
        /// e.g. "unknownError"; an empty set gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string strError = "";
            foreach (ConfigurationBuilderLoraErrorEnum item in Errors)
            {
                strError += item.ToString() + ", ";
            }
            if (strError.Length > 1)
            {
                strError = strError.Substring(0, strError.Length - 2);
            }
            return strError;
        }

        public ConfigurationBuilderLoraSensorError()
        {
            Errors = new HashSet<ConfigurationBuilderLoraErrorEnum>();
        }
    }
}
