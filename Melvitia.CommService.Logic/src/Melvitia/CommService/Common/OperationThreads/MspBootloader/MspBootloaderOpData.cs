namespace Melvitia.CommService.Common.OperationThreads.MspBootloader
{
    /// <summary>
    /// Each image and its mask are parallel arrays of 0x48000 (294912) entries; mask[i] decides
    /// whether image[i] is programmed.
    /// </summary>
    public class MspBootloaderUpgradeFWRequestData : OpRequestData
    {
        /// <summary>
        /// Interrupt vectors (32 bytes) of the firmware in the device, the bootloader password.
        /// </summary>
        public byte[] ResetVectors { get; set; }

        /// <summary>
        /// Bootloader image (0x48000 bytes, address = index).
        /// </summary>
        public byte[] BslFw { get; set; }

        /// <summary>
        /// Bytes of BslFw to program (0x48000 flags).
        /// </summary>
        public bool[] BslFwMask { get; set; }

        /// <summary>
        /// Firmware image (0x48000 bytes, address = index).
        /// </summary>
        public byte[] Fw { get; set; }

        /// <summary>
        /// Bytes of Fw to program (0x48000 flags).
        /// </summary>
        public bool[] FwMask { get; set; }
    }
}
