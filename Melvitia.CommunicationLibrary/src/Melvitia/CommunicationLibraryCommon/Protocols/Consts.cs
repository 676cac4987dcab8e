namespace Melvitia.CommunicationLibraryCommon.Protocols
{
    /// <summary>
    /// Constants shared by the protocols.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Data of a request that carries none.
        /// </summary>
        public static readonly byte[] DATA_EMPTY = new byte[0];
    }
}
