namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Command codes of the Multilogger; the same as the ULogger sends as numbers for the same commands.
    /// </summary>
    public enum MultiloggerProtocolCommandCodeEnum : byte
    {
        Ping = 0x01,
        EnterService = 0x04,
        DeactAlarms = 0x19,
        FlashQuickErase = 0x1A,
        SetupAct = 0x1C,
        ClearCounterAndMinMaxValues = 0x1D
    }

    /// <summary>
    /// First byte (sender) of the Multilogger requests.
    /// </summary>
    public enum MultiloggerProtocolBasicCommandCodesEnum : byte
    {
        StdCmd = 0x00
    }

    /// <summary>
    /// Data byte of the SetupAct command (what the device shall keep); the ULogger writes the same values
    /// (0 keep edit mode, 1 back to normal, 6 keep erase/read mode, 7 end it; 2 takes the written configuration).
    /// </summary>
    public enum MultiloggerWriteWhatSetupActConf : byte
    {
        /// <summary>
        /// These are data bytes sent with SetupAct, not states read back. Data 0 leads to
        /// SetupActEnum value 1, and data 6 to value 2.
        /// </summary>
        ActiveRecordNoLimit = 0,
        Normal = 1,
        PrepareDuringRecordWithTimesync = 6,
        PrepareDuringRecordWithTimesyncOff = 7
    }
}
