namespace Melvitia.Configuration.Builder.LoraSensor
{
    /// <summary> Enum for Lora conversion error type. </summary>
    public enum ConfigurationBuilderLoraErrorEnum
    {
        /// <summary>
        /// Implicit values from zero; reordering members changes their numbers.
        /// </summary>
        globalSectionUnexpectedDecodeError,
        channelsSectionUnexpectedDecodeError,
        channelsSectionUnexpectedEncodeError,
        channelCableCorrectionConvertError,
        unknownError
    }
}
