namespace CalleLia.Enums
{
    /// <summary>
    /// Rights of a user on a device (DeviceRightsVM). No caller here names a member.
    /// </summary>
    public enum DeviceRightsEnum
    {
    }
}
