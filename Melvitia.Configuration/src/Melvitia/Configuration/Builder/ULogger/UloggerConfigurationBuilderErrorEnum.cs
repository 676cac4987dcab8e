/*
 * Names the failures the ULogger configuration builder can report, grouped by section. CRC check
 * failures are kept apart from other decode failures, and encode failures are listed separately.
 */
namespace Melvitia.Configuration.Builder.ULogger
{
    public enum ConfigurationBuilderULoggerErrorEnum
    {
        nconfUnexpectedDecodeError,
        globalEmptyError,

        factoryDefaultCRCDecodeError,
        factoryDefaultUnexpectedDecodeError,

        adminSectionCRCDecodeError,
        adminSectionUnexpectedDecodeError,

        globalSectionCRCDecodeError,
        globalUnexpectedDecodeError,

        channelSectionCRCDecodeError,
        channelUnexpectedDecodeError,

        channelAlarmDecodeError,
        modemCRCDecodeError,
        modemUnexpectedDecodeError,
        securityUnexpectedDecodeError,

        adminSectionEncodeError,
        globalSectionEncodeError,
        modemSectionEncodeError,
        channelSectionEncodeError,

        /// <summary>
        /// Security encode failures cover the users as a whole and the case where no admin user is
        /// found.
        /// </summary>
        securityUsersEncodeError,
        securityAdminUserNotFoundEncodeError,

        cableCorrectionConvertError,

        /// <summary>
        /// Firmware failures separate a null firmware from one whose length is invalid.
        /// </summary>
        firmwareNullError,
        firmwareInvalidLengthError
    }
}
