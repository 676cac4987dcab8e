/*
 * Names the Sgx sensor builder's failures: section decode and encode errors and cable-correction
 * conversion errors.
 */
namespace Melvitia.Configuration.Builder.SgxSensor
{
    public enum ConfigurationBuilderSgxErrorEnum
    {
        globalSectionUnexpectedDecodeError,
        channelsSectionUnexpectedDecodeError,
        channelsSectionUnexpectedEncodeError,
        channelCableCorrectionConvertError
    }
}
