/*
 * Gathers multilogger builder failures in a set, where adding an error that is already present
 * changes nothing, and IsError becomes true after the first addition.
 */
using System.Collections.Generic;

namespace Melvitia.Configuration.Builder.Multilogger
{
    /// <summary> Configuration builder for multilogger error. Inherits <see cref="ConfigurationBuilderError"/>. </summary>
    public class ConfigurationBuilderMultiloggerError : ConfigurationBuilderError
    {
        public HashSet<ConfigurationBuilderMultiloggerErrorEnum> Errors { get; private set; }

        public override bool IsError
        {
            get { return Errors.Count > 0; }
        }

        public ConfigurationBuilderMultiloggerError()
        {
            Errors = new HashSet<ConfigurationBuilderMultiloggerErrorEnum>();
        }

        public void AddError(ConfigurationBuilderMultiloggerErrorEnum error)
        {
            Errors.Add(error);
        }

        /// <summary>
        /// Concatenates the error names with ", " in set order, then cuts the last two characters
        /// so no separator trails; an empty set returns an empty string.
        /// </summary>
        public override string ToString()
        {
            string strError = "";
            foreach (ConfigurationBuilderMultiloggerErrorEnum item in Errors)
            {
                strError += item.ToString() + ", ";
            }
            if (strError.Length > 1)
            {
                strError = strError.Substring(0, strError.Length - 2);
            }
            return strError;
        }
    }
}
