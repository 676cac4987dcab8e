/*
 * Abstract error result that configuration decoding returns, flagging whether decoding failed.
 */
namespace Melvitia.Configuration.Builder
{
    public abstract class ConfigurationBuilderError
    {
        /// <summary>
        /// Each derived error type defines its own failure condition.
        /// </summary>
        public abstract bool IsError { get; }
    }

}
