/*
 * Failure reasons for the Commeter configuration builder, each held at most once in
 * ConfigurationBuilderCommeterError's set.
 */
namespace Melvitia.Configuration.Builder.Commeter
{
    /// <summary> Enum for commeter error type. </summary>
    public enum ConfigurationBuilderCommeterErrorEnum
    {
        UnexpectedError,
        EntriesNotFound,
        InvalidEntriesType,
        DevInfoBlockNotFound,
        InvalidDevInfoBlockLen,
        InvalidRecInfoBlockData,
        GetLibConfigurationError,
        SetLibConfigurationError,
        ConversionError
    }
}
