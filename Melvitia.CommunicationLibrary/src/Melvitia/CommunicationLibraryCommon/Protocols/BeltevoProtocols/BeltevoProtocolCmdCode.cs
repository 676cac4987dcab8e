namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Command codes of the Multilogger (the codes its siblings ULogger and SgxSensor send as numbers are the same).
    /// </summary>
    public enum BeltevoProtocolCmdCode : byte
    {
        /// <summary>Read of a memory (sub-address: space, address); data: number of 256-byte pages.</summary>
        CMD_DFG = 0x13,
        /// <summary>Current measured data (213 bytes).</summary>
        CMD_DAT = 0x11,
        /// <summary>Current device states (26 bytes).</summary>
        CMD_DSP = 0x20,
        /// <summary>Time marks of the min/max values (the code also sends it as 33).</summary>
        CMD_DSTR = 0x21,
        /// <summary>Memory space of the DigiSond EEPROM, first byte of the CMD_DFG sub-address (the write uses 0x8C).</summary>
        CMD_EE = 0x8C,
        /// <summary>Identification of the device (56 bytes). Nothing in the code fixes this code; a free one.</summary>
        CMD_INFO = 0x0A,
        /// <summary>Serial number of the hardware key (6 bytes). Nothing in the code fixes this code; a free one.</summary>
        CMD_SI = 0x0B
    }

    /// <summary>
    /// Standard commands of the sensors (LoraSensor; SgxSensor sends the same codes as numbers).
    /// </summary>
    public enum BeltevoProtocolStdCmds : byte
    {
        /// <summary>Read of a memory page (SgxSensor 0x13).</summary>
        Cmd_Standard = 0x13,
        /// <summary>Identification, 30 bytes (SgxSensor 0x11).</summary>
        Cmd_IDEN = 0x11,
        /// <summary>User tag, 24 bytes (SgxSensor 0x12).</summary>
        Cmd_USERTAG = 0x12,
        /// <summary>Parameters, 12 bytes (SgxSensor 0x1E).</summary>
        Cmd_PARAMETERS = 0x1E
    }
}
