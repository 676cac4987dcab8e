/*
 * Configuration transfer request: a version defaulting to 1, the transfer type and the
 * configuration payload.
 */
using CalleLia.Enums;
using TransferJSONProtocolLibrary;

namespace CalleLia.VM
{
    public class ConfigurationTransferVM
    {
        public int Version { get; set; } = 1;
        public ConfigurationTransferEnum TransferType { get; set; }
        public TransferJSONProtocol ConfData { get; set; }
    }
}
