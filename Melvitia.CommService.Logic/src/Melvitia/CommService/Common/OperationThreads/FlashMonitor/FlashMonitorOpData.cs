namespace Melvitia.CommService.Common.OperationThreads.FlashMonitor
{
    /// <summary>
    /// Fw and FwMask are parallel arrays: FwMask[i] decides whether Fw[i] is programmed.
    /// </summary>
    public class FlashMonitorUpgradeFWRequestData : OpRequestData
    {
        /// <summary>
        /// Firmware image (64512 bytes, address = index).
        /// </summary>
        public byte[] Fw { get; set; }

        /// <summary>
        /// Bytes of Fw to program (64512 flags).
        /// </summary>
        public bool[] FwMask { get; set; }
    }
}
