/*
 * Collects Commeter builder failures in a set, so adding the same error twice keeps a single
 * entry, and IsError is true as soon as any error is present.
 */
using System.Collections.Generic;

namespace Melvitia.Configuration.Builder.Commeter
{
    /// <summary> Configuration builder for commeter error. Inherits <see cref="ConfigurationBuilderError"/>. </summary>
    public class ConfigurationBuilderCommeterError : ConfigurationBuilderError
    {
        public HashSet<ConfigurationBuilderCommeterErrorEnum> Errors { get; private set; }

        public override bool IsError
        {
            get { return Errors.Count > 0; }
        }

        public ConfigurationBuilderCommeterError()
        {
            Errors = new HashSet<ConfigurationBuilderCommeterErrorEnum>();
        }

        public void AddError(ConfigurationBuilderCommeterErrorEnum error)
        {
            Errors.Add(error);
        }

        /// <summary>
        /// Joins the error names with ", " in set order and drops the final separator, e.g.
        /// "EntriesNotFound, ConversionError"; no errors give an empty string.
        /// </summary>
        public override string ToString()
        {
            string strError = "";
            foreach (ConfigurationBuilderCommeterErrorEnum item in Errors)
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
