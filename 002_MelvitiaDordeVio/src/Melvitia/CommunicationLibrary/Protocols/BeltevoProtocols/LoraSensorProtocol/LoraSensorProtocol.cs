using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol
{
    /// <summary>
    /// Command codes of the LoRa sensor besides the common ping (0x01).
    /// </summary>
    public enum LoraSensorCmdCode : byte
    {
        Reset = 0x0B,
        ReadRAM = 0x13,
        WriteRAM = 0x14,
        ReadCurrentMeasuredData = 0x20,
        ReadRawData = 0x21
    }

    public class LoraSensorProtocol : BeltevoProtocolWithPN
    {
        public LoraSensorProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }
    }
}
