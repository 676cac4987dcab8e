/*
 * Turns an ErrorCodeEnum value into a readable English message for display. EnumToString matches
 * the code against a fixed set of cases and returns the matching sentence. Any other code falls
 * through to the enum's own name. ErrorDetailVM calls it whenever its UserMessage is null or
 * empty, so these texts are what a user sees by default.
 */
namespace CalleLia
{
    /// <summary>
    /// Fordítás chybových kódů do čitelného tvaru
    /// </summary>
    public static class ErrorCodeEnumStr
    {
        /// <summary>
        /// Pokud existuje originální text chybového kódu, ten je vrácen. Jinak je vrácen název chybového kódu.
        /// </summary>
        /// <param name="errorCodeEnum"></param>
        /// <returns></returns>
        public static string EnumToString(ErrorCodeEnum errorCodeEnum)
        {
            // Each case returns at once, so the order of the cases does not matter. A code with no
            // case here is shown by its enum name instead of a sentence.
            switch (errorCodeEnum)
            {
                case ErrorCodeEnum.NOT_FOUND_DB:
                    return "Not found in database.";
                case ErrorCodeEnum.INSUFFICIENT_RIGHTS:
                    return "You have insufficient rights.";
                case ErrorCodeEnum.USER_NOT_FOUND:
                    return "User not found.";
                case ErrorCodeEnum.ORG_NOT_FOUND:
                    return "Organization not found.";
                case ErrorCodeEnum.DEV_NOT_FOUND:
                    return "Device not found.";
                case ErrorCodeEnum.INVALID_DATA:
                    return "Invalid data.";
                case ErrorCodeEnum.ALARM_PROFILE:
                    return "Error occurred during working with alarm profile.";
                case ErrorCodeEnum.CANNOT_ERASE_CONF:
                    return "Can not erase configuration.";
                case ErrorCodeEnum.ERROR_OCCURRED:
                    return "Error occurred.";
                case ErrorCodeEnum.EXISTED_GUID:
                    return "Error occurred during generating guid.";
                case ErrorCodeEnum.DEV_EXPIRED:
                    return "Device subscription expired.";
                case ErrorCodeEnum.DEV_NO_DATA_ARRIVED_YET:
                    return "Device data have not arrived yet.";
                case ErrorCodeEnum.DATA_CANNOT_OVERWRITTEN:
                    return "Data can not overwritten.";
                case ErrorCodeEnum.OPERATION_NOT_ALLOWED:
                    return "Operation do not allowed.";
                case ErrorCodeEnum.NOT_IMPLEMENTED:
                    return "Function is not implemented yet.";
                case ErrorCodeEnum.ENOUGH_CREDIT:
                    return "You don't have enough credit.";
                case ErrorCodeEnum.RECORD_EXISTS:
                    return "This record exists.";
                case ErrorCodeEnum.NOT_SUPPORTED_FOR_DEVICE_SERIE:
                    return "Funcion is not supported for this device type.";
            }
            // Fallback for codes without a case: ToString gives the member name, so a code named
            // FOO yields "FOO". A numeric value with no defined member yields its digits.
            return errorCodeEnum.ToString();
        }

    }
}
