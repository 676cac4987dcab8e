/*
 * Names the failures the RS logger configuration builder can report, from missing entries and bad
 * blocks to conversion errors.
 */
namespace Melvitia.Configuration.Builder.RSLogger
{
    public enum ConfigurationBuilderRSLoggerErrorEnum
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
