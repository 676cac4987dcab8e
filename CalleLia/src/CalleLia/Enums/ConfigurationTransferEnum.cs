namespace CalleLia.Enums
{
    /// <summary>
    /// Kind of a configuration transfer (ConfigurationTransferVM). No caller here names a member.
    /// </summary>
    public enum ConfigurationTransferEnum
    {
    }
}
