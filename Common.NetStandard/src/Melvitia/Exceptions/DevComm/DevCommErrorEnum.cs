namespace Melvitia.Exceptions.DevComm
{
    /// <summary>
    /// Errors of the communication with a device. Names that callers use for the same check
    /// (in the different device families) are aliases of one value.
    /// </summary>
    public enum DevCommErrorEnum
    {
        /// <summary>An exception that nobody expected (a fault in code or in the environment).</summary>
        UnexpectedError,
        ImplementationError,

        /// <summary>The device answered with an error response (its code is in DevCommException.DeviceErrorResponseCode).</summary>
        DeviceRespondedError,
        /// <summary>
        /// Keep aliases right after their target. The next plain member takes the alias value plus
        /// one. A new member put between a target and its alias would therefore share its value
        /// with the member that follows the alias.
        /// </summary>
        DEVICE_ERROR_RESPONSE = DeviceRespondedError,
        DEVICE = DeviceRespondedError,

        /// <summary>The response does not belong to the request (command code, address, length).</summary>
        UnexpectedResponse,
        /// <summary>The response belongs to the request but its data are not what the operation expects.</summary>
        UNEXPECTED_RESPONSE_DATA,
        InvalidResponseData,
        WrongRecordType,
        DataNotAvailable,

        COMMUNICATION_TIMEOUT,
        PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT,
        TimeoutWhenAttempingToOpenCommInterface,
        CommunicationInterfaceFailedToClose,
        UNKNOWN_CONNECTION_OR_DEVICE,
        CommandExecution,

        /// <summary>The device that answered has another serial number than the one requested.</summary>
        DeviceSerialNumberMissmatch,
        /// <summary>
        /// All these names are one value. A switch may list only one of them, and ToString (as in
        /// the Create messages) may print any of the names.
        /// </summary>
        SerialNumberMismatch = DeviceSerialNumberMissmatch,
        SnMismatch = DeviceSerialNumberMissmatch,
        UnexpectedDevice = DeviceSerialNumberMissmatch,
        CommErrUnExpectedDeviceAnswered = DeviceSerialNumberMissmatch,
        ULogger_invalid_device_PN = DeviceSerialNumberMissmatch,
        ResponseDetailsNotEqualToRequest = DeviceSerialNumberMissmatch,

        CompanyCodeIsNotMet,
        ConfigurationNumberIsNotExpected,
        CriticalOtherConfigInProgress,

        /// <summary>Secure communication requested by the device, but the request carries no credentials.</summary>
        CommunicationSecurityLoginCredentialsNotSet,
        /// <summary>
        /// An alias of the member above; it adds no value of its own.
        /// </summary>
        ULogger_secure_comm_requested_but_no_credentials_provided = CommunicationSecurityLoginCredentialsNotSet,
        /// <summary>The device refused the login (user name or password).</summary>
        CommunicationSecurityLoginNotApprovedByDevice,
        ULogger_invalid_username_or_password__when_secure_comm_requested = CommunicationSecurityLoginNotApprovedByDevice,
        /// <summary>Login requested, but the device does not use secure communication.</summary>
        NON_SECURED_COMM_REQUESTED,
        ULogger_device_doesnt_support_secure_comm = NON_SECURED_COMM_REQUESTED,
        WRONG_SECURITY_CODE_RECOVERY_LEVEL,
        NOT_USING_SECURITY_CODE_IN_REQUEST,

        /// <summary>The time read back after writing the RTC differs from the time written.</summary>
        RtcValueWasNotPropagated,
        CommErrCannotUpdateRTCInDevice = RtcValueWasNotPropagated,
        RSLoggerRTCWriteVerityError = RtcValueWasNotPropagated,

        DeviceReportsIncorectCrc,
        DeviceReportsWrite,
        FileAndDevMemMismatch,
        TransferCouldNotExecWithoutESR,
        MultiloggerWritePrepareDuringRecordActCancellingFailed,
        MultiloggerWriteWakeUpActCancellingFailed,
        RSLoggerSetConfigurationActDisablingFailed,
        restoring_device_to_normal_mode_has_failed_its_recomended_to_turn_the_device_off_and_then_on,
        restoring_device_to_normal_mode_with_loaded_configuration_has_failed,
    }
}
