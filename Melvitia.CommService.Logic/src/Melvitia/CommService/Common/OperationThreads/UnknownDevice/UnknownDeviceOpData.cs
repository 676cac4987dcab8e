using System.Collections.Generic;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Common.OperationThreads.UnknownDevice
{
    /// <summary>
    /// The list order is the order of the tries, so reordering it changes which type is tried
    /// first.
    /// </summary>
    public class AutodetectPingRequestData : OpRequestData
    {
        /// <summary>
        /// Device types to try, in this order (types AutodetectPing does not support are skipped).
        /// </summary>
        public List<DevType> OrderAndLimitList { get; set; }
    }

    public class AutodetectPingResponseData : OpResponseData
    {
        /// <summary>
        /// Identification of the device that answered (its type, protocol and serial number).
        /// </summary>
        public DeviceIdent DevIdent { get; set; }
    }
}
