/*
 * Error codes of responses, numbered implicitly from 0 in declaration order; inserting or
 * reordering members changes the numbers of every member after them.
 */
namespace CalleLia
{
    /// <summary>
    /// Error codes of the responses; texts in ErrorCodeEnumStr.
    /// </summary>
    public enum ErrorCodeEnum
    {
        /// <summary>
        /// Being 0, this is also the value of an unset ErrorCodeEnum.
        /// </summary>
        NOT_FOUND_DB,
        INSUFFICIENT_RIGHTS,
        USER_NOT_FOUND,
        ORG_NOT_FOUND,
        DEV_NOT_FOUND,
        INVALID_DATA,
        ALARM_PROFILE,
        CANNOT_ERASE_CONF,
        ERROR_OCCURRED,
        EXISTED_GUID,
        DEV_EXPIRED,
        DEV_NO_DATA_ARRIVED_YET,
        DATA_CANNOT_OVERWRITTEN,
        OPERATION_NOT_ALLOWED,
        NOT_IMPLEMENTED,
        ENOUGH_CREDIT,
        RECORD_EXISTS,
        NOT_SUPPORTED_FOR_DEVICE_SERIE
    }
}
