/*
 * Failure reasons for MSUnit configuration sections: CRC, empty and unexpected-decode errors for
 * the global, security, calibration, service-info and Ethernet global and e-mail parts.
 */
namespace Melvitia.Configuration.Builder.MSUnit
{
    /// <summary> Enum for MSUnit error type. </summary>
    public enum ConfigurationBuilderMSUnitErrorEnum
    {
        globalCRCError,
        globalEmptyError,
        globalUnexpectedDecodeError,
        securityUnexpectedDecodeError,
        calibrationCRCError,
        calibartionUnexpectedDecodeError,
        serviceInfoUnexpectedDecodeError,
        ethernetGlobalCRCError,
        ethernetGlobalUnexpectedDecodeError,
        ethernetEmailsCRCError,
        ethernetEmailsUnexpectedDecodeError
    }
}
