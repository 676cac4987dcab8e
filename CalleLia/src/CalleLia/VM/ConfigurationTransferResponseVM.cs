/*
 * Configuration transfer reply: a version, defaulting to 1, and a token.
 */
namespace CalleLia.VM
{
    public class ConfigurationTransferResponseVM
    {
        public int Version { get; set; } = 1;
        public string ConfigurationToken { get; set; }
    }
}
