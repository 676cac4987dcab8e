/*
 * Two enums: OpType names every operation a client can ask for, in a logger and sensor group and
 * an IDBox, CanFly, HTL, bootloader and IO group, and OpState tracks how far an operation has got.
 * Both take implicit values from 0 in declaration order, so inserting or reordering a member
 * shifts every later number. Any code that keeps or sends these values as numbers would then read
 * them differently.
 */
namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Type of an operation requested by a client (Operations.AddOp).
    /// </summary>
    public enum OpType
    {
        // Logger and sensor operations (dispatched by IntfManager.CreateOpThd)
        OpPing,
        /// <summary>
        /// Values follow declaration order: OpPing is 0, OpReadConfiguration 1, and so on up to
        /// OpWs2Login at 35.
        /// </summary>
        OpReadConfiguration,
        OpWriteConfiguration,
        OpReadCurrentMeasuredData,
        OpReadCurrentDevStates,
        OpReadDataMemory,
        OpEraseDataMemory,
        OpKeepEditConfFromPcMode,
        OpReadRTC,
        OpWriteRTC,
        OpClearCounterAndMinMaxValues,
        OpDeactAlarms,
        OpQuickFlashErase,
        OpReadMinMaxTimeMarks,
        OpMultiloggerSetSupplyRegisters,
        OpMultiloggerEnterServiceMode,
        OpMultiloggerReset,
        OpMultiloggerReadEEPROMDigiSond,
        OpMultiloggerWriteEEPROMDigiSond,
        OpRSLoggerSetBaterryExchange,
        OpRSLoggerReset,
        OpRSLoggerServiceRead,
        OpRSLoggerServiceWrite,
        OpXportReset,
        OpControlDevice,
        OpReadRawData,
        OpULoggerEnterServiceMode,
        OpULoggerFlashErase,
        OpULoggerLogin,
        OpAutodetectPing,
        OpMspBootloaderUpgradeFw,
        OpSgxSensorEnterService,
        OpSgxSensorReset,
        OpSgxSensorServiceRead,
        OpSgxSensorServiceWrite,
        OpWs2Login,

        // IDBox, CanFly, HTL module, bootloader and IO module operations (rules tables of Operations)
        IsOpenDevice,
        /// <summary>
        /// The numbering runs on from the first group, so IsOpenDevice is 36, IsClosedDevice 37 and
        /// GetDLLVersion 62; the blank line and group comment do not restart it.
        /// </summary>
        IsClosedDevice,
        OpenDevice,
        E_ReadPar,
        E_ReadParExt,
        E_ReadReg,
        E_ReadRegExt,
        E_WritePar,
        E_WriteParExt,
        E_WriteReg,
        E_WriteRegExt,
        C_ReadParext,
        C_WriteSafeAndWrite,
        C_WriteSafeAndWriteExt,
        CommandListDevice,
        DisableIDBoxFeatures,
        F_ReadMem,
        F_WriteMem,
        F_EraseMemSect,
        F_ReadMemPkgAndWriteMemPkg,
        FlashDevice,
        FlashDeviceExt,
        CResetDevice,
        E_ReadFirmwareCheckSum,
        R_Write_AND_RF_SCAN,
        ReadIO,
        GetDLLVersion
    }

    /// <summary>
    /// State of an operation: StartRequested -> InProgress -> Done.
    /// </summary>
    public enum OpState
    {
        /// <summary>
        /// StartRequested is 0, so an OpState field that was never set reads as StartRequested.
        /// </summary>
        StartRequested,
        InProgress,
        Done
    }
}
