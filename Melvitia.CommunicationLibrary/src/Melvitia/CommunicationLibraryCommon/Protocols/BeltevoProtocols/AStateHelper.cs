namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Bits of the Multilogger AState word (bit number).
    /// </summary>
    public enum AStateBitsMultiloggerEnum
    {
        /// <summary>The data memory has wrapped round: the page after the record pointer holds the oldest records.
        /// Nothing in the code fixes the bit number; bit 0.</summary>
        BackupOfLastRecord = 0
    }

    /// <summary>
    /// Bits of the ULogger AState word (bit number).
    /// </summary>
    public enum AStateBitsULoggerEnum
    {
        /// <summary>The data memory is full and wraps round (same meaning as the Multilogger BackupOfLastRecord).
        /// Nothing in the code fixes the bit number; bit 0.</summary>
        MemoryFull = 0
    }

    /// <summary>
    /// The AState word (2 bytes, high byte first like the other numbers of the Beltevo protocols).
    /// </summary>
    public static class AStateHelper
    {
        public static ushort ByteArrayToAState(byte[] data, int index)
        {
            // High byte first: bytes 0x12, 0x34 give 0x1234. Needs index + 1 inside data.
            return (ushort)((data[index] << 8) | data[index + 1]);
        }

        public static byte[] AStateToByteArray(ushort aState)
        {
            // The inverse of ByteArrayToAState: 0x1234 gives { 0x12, 0x34 }.
            return new byte[] { (byte)(aState >> 8), (byte)aState };
        }

        public static class Multilogger
        {
            public static bool GetAStateBit(ushort aState, AStateBitsMultiloggerEnum bit)
            {
                // bit is a bit number, so BackupOfLastRecord (0) tests the mask 0x0001.
                return (aState & (1 << (int)bit)) != 0;
            }
        }

        public static class ULogger
        {
            public static bool GetAStateBit(ushort aState, AStateBitsULoggerEnum bit)
            {
                return (aState & (1 << (int)bit)) != 0;
            }
        }
    }
}
