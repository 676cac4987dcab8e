namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Constants of the Beltevo protocol family.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Sub-address of the commands that address nothing.
        /// </summary>
        public static readonly byte[] ADDRESS_ZERO = new byte[4];

        /// <summary>
        /// Sender address of the PC (the client address the ULogger code sends with, 0x05).
        /// </summary>
        public const byte SENDER_PC = 0x05;
    }
}
