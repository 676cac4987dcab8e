using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols
{
    /// <summary>
    /// What the SetupAct register of a device says (the byte of the ping answer). Multilogger, ULogger and WebSensor2
    /// name the same three states differently; the op threads show which names are one state: each keeper accepts
    /// only its normal state before it starts, and refreshes only its two keeping states, which the write op threads
    /// expect to find under their other names.
    /// </summary>
    public enum SetupActEnum : byte
    {
        /// <summary>Nothing kept, the device works normally.</summary>
        Normal = 0,
        /// <summary>
        /// Aliases share their value. A switch can name only one of them per state, and ToString
        /// may return any of the names.
        /// </summary>
        Undefined = Normal,
        None = Normal,
        NoSetupAct = Normal,
        NORMAL = Normal,

        /// <summary>The PC keeps the device in the mode of editing its configuration (SetupAct data 0).</summary>
        EditConfFromPCInProgressAndInformPC = 1,
        ActiveRecordNoLimit = EditConfFromPCInProgressAndInformPC,
        StopKeepingAndPrepareForPcEditConfFromPcBs14K12 = EditConfFromPCInProgressAndInformPC,
        SetupActOnReversedPhaseSequence = EditConfFromPCInProgressAndInformPC,
        FREE = EditConfFromPCInProgressAndInformPC,

        /// <summary>The PC keeps the device in the mode of reading or erasing its data memory (SetupAct data 6).</summary>
        FlashEraseInProgressAndInformPC = 2,
        PrepareDuringRecordWithTimesync = FlashEraseInProgressAndInformPC,
        Measured = FlashEraseInProgressAndInformPC,
        ReadDataFromExternalMemoryBs14K7 = FlashEraseInProgressAndInformPC,
        ReadDataMemory = FlashEraseInProgressAndInformPC,
        SetupActOnNormalPhaseSequenceWithEnable = FlashEraseInProgressAndInformPC,
        NON_ACTIVE = FlashEraseInProgressAndInformPC
    }

    public static class SetupActHelper
    {
        /// <summary>
        /// The error to raise when the device is found in the given state instead of the normal one.
        /// </summary>
        public static DevCommErrorEnum SetupActEnumToOperationErrorEnum(SetupActEnum setupAct)
        {
            switch (setupAct)
            {
                // Both keeping states give the same error, so the error does not tell editing from
                // data-memory work.
                case SetupActEnum.EditConfFromPCInProgressAndInformPC:
                case SetupActEnum.FlashEraseInProgressAndInformPC:
                    return DevCommErrorEnum.CriticalOtherConfigInProgress;
                // Call this only for a non-normal state. For the normal state the result marks an
                // error in the caller.
                case SetupActEnum.Normal:
                    return DevCommErrorEnum.ImplementationError;
                // Any byte other than 0, 1 or 2 is no known state and is reported as unexpected
                // data.
                default:
                    return DevCommErrorEnum.UNEXPECTED_RESPONSE_DATA;
            }
        }
    }
}
