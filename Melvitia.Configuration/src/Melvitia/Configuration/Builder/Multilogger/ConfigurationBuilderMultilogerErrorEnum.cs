/*
 * Names the failures the multilogger configuration builder can report, grouped by configuration
 * section. Most sections have a CRC error, an unexpected decode error and an unexpected encode
 * error, though not every section has all three.
 */
namespace Melvitia.Configuration.Builder.Multilogger
{
    public enum ConfigurationBuilderMultiloggerErrorEnum
    {
        /// <summary>
        /// No member has an explicit value, so each takes its position counting from zero.
        /// Inserting a member moves the number of every member after it.
        /// </summary>
        nconfUnexpectedDecodeError,
        nconfUnexpectedEncodeError,

        globalCRCError,
        globalEmptyError,
        globalUnexpectedDecodeError,
        globalUnexpectedEncodeError,

        /// <summary>
        /// Channel decode failures come in four blocks of four channels each, while
        /// channelsUnexpectedEncodeError below covers encoding for all channels.
        /// </summary>
        channel1_4CRCError,
        channel1_4UnexpectedDecodeError,

        channel5_8CRCError,
        channel5_8UnexpectedDecodeError,

        channel9_12CRCError,
        channel9_12UnexpectedDecodeError,

        channel13_16CRCError,
        channel13_16UnexpectedDecodeError,

        channelsUnexpectedEncodeError,

        securityUnexpectedDecodeError,
        securityUnexpectedEncodeError,

        calibrationCRCError,
        calibartionUnexpectedDecodeError,
        calibartionUnexpectedEncodeError,

        serviceInfoUnexpectedDecodeError,
        serviceInfoUnexpectedEncodeError,

        ethernetGlobalCRCError,
        ethernetGlobalUnexpectedDecodeError,
        ethernetGlobalUnexpectedEncodeError,

        ethernetEmailsCRCError,
        ethernetEmailsUnexpectedDecodeError
    }
}
