using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol
{
    /// <summary>
    /// Command codes of the LoRa sensor besides the common ping (0x01): those of its twin, the SgxSensor
    /// (its op threads send 0x06, 0x11, 0x12, 0x13, 0x14; LoRa reads 0x11/0x12 as Cmd_IDEN/Cmd_USERTAG with the same lengths).
    /// </summary>
    public enum LoraSensorCmdCode : byte
    {
        /// <summary>
        /// Values are explicit, so member order does not matter. They must stay equal to the
        /// SgxSensor codes.
        /// </summary>
        Reset = 0x06,
        ReadRAM = 0x13,
        WriteRAM = 0x14,
        ReadCurrentMeasuredData = 0x11,
        ReadRawData = 0x12
    }

    /// <summary>
    /// Adds nothing to BeltevoProtocolWithPN; packet numbering, skipping and the answer checks all
    /// come from it.
    /// </summary>
    public class LoraSensorProtocol : BeltevoProtocolWithPN
    {
        public LoraSensorProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }
    }
}
