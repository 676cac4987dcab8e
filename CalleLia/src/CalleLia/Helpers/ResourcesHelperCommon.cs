/*
 * Looks up a UI string by key and culture name in the TextToUI resources.
 */
using System.Globalization;
using System.Resources;

namespace CalleLia.Helpers
{
    using CalleLia.Resources;
    public static class ResourcesHelperCommon
    {
        internal static string GetString(string key, string ln)
        {
            string result = "";
            try
            {
                // Any exception, for example from an invalid culture name, is swallowed and the
                // initial "" is returned. A key that is not found makes ResourceManager return
                // null.
                result = TextToUI.ResourceManager.GetString(key, new CultureInfo(ln));
            }
            catch
            {
            }
            return result;
        }
    }
}
