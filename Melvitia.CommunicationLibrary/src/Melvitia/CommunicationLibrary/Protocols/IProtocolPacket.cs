/*
 * Declares a debug-string contract and the packet builder's two results.
 */
namespace Melvitia.CommunicationLibrary.Protocols
{
    public interface IDebugStringClass
    {
        string ToDebugString();
    }

    public enum PacketBuilderResultEnum
    {
        Ok = 0,
        /// <summary>
        /// Implicitly 1, following Ok.
        /// </summary>
        NotAllData
    }
}
