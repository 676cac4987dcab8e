/*
 * Records ULogger builder errors in two ways. Add stores the category in the Errors set and the
 * full item, with its title and message, in ErrorList; AddError stores only the category, so
 * ErrorList can hold fewer entries than there are categories. The list keeps every repeated item,
 * while the set keeps each category once. IsError and ToString look only at the set, so ToString
 * prints category names and never titles or messages.
 */
using System.Collections.Generic;

namespace Melvitia.Configuration.Builder.ULogger
{
    public class ConfigurationBuilderULoggerErrorItem
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ConfigurationBuilderULoggerErrorEnum Category { get; set; }

        public ConfigurationBuilderULoggerErrorItem(ConfigurationBuilderULoggerErrorEnum aCategory, string aTitle, string aErrMsg)
        {
            Title = aTitle;
            Message = aErrMsg;
            Category = aCategory;
        }
    }

    public class ConfigurationBuilderULoggerError : ConfigurationBuilderError
    {
        public HashSet<ConfigurationBuilderULoggerErrorEnum> Errors { get; private set; }
        public List<ConfigurationBuilderULoggerErrorItem> ErrorList { get; private set; }
        /// <summary>
        /// Every call appends to ErrorList, even when its category is already in the set.
        /// </summary>
        public void Add(ConfigurationBuilderULoggerErrorItem aErrorItem) 
        {
            this.Errors.Add(aErrorItem.Category);
            ErrorList.Add(aErrorItem);
        }

        public override bool IsError
        {
            get
            {
                return this.Errors.Count > 0;
            }
        }
        public ConfigurationBuilderULoggerError() : base()
        {
            this.Errors = new HashSet<ConfigurationBuilderULoggerErrorEnum>();
            ErrorList = new List<ConfigurationBuilderULoggerErrorItem>();
        }
        /// <summary>
        /// Records the category without any item, so ErrorList does not change.
        /// </summary>
        public void AddError(ConfigurationBuilderULoggerErrorEnum error)
        {
            this.Errors.Add(error);
        }
        public override string ToString()
        {
            string res = "";
            foreach (var item in Errors)
            {
                res += item.ToString() + ", ";
            }
            if (res.Length > 1)
                res = res.Substring(0, res.Length - 2);
            return res;
        }
    }
}
