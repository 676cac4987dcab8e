/*
 * Pairs an optional device id with a DeviceRightsEnum value.
 */
using CalleLia.Enums;

namespace CalleLia.VM
{
    public class DeviceRightsVM
    {
        public int? DeviceId { get; set; }
        public DeviceRightsEnum DeviceRights { get; set; }
    }
}
