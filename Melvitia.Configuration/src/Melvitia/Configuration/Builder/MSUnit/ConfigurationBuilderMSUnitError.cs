/*
 * Keeps MSUnit builder failures in a set, so each error appears at most once, and IsError is true
 * when the set holds anything.
 */
using System.Collections.Generic;

namespace Melvitia.Configuration.Builder.MSUnit
{
    /// <summary> Configuration builder for MSUnit error. Inherits <see cref="ConfigurationBuilderError"/>. </summary>
    public class ConfigurationBuilderMSUnitError : ConfigurationBuilderError
    {
        public HashSet<ConfigurationBuilderMSUnitErrorEnum> Errors { get; private set; }

        public override bool IsError
        {
            get { return Errors.Count > 0; }
        }

        public ConfigurationBuilderMSUnitError()
        {
            Errors = new HashSet<ConfigurationBuilderMSUnitErrorEnum>();
        }

        public void AddError(ConfigurationBuilderMSUnitErrorEnum error)
        {
            Errors.Add(error);
        }

        /// <summary>
        /// Builds a comma-separated list of error names in set order and strips the final ", ",
        /// e.g. "globalCRCError, globalEmptyError"; with no errors the result is empty.
        /// </summary>
        public override string ToString()
        {
            string strError = "";
            foreach (ConfigurationBuilderMSUnitErrorEnum item in Errors)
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
