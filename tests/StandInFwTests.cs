using System;
using System.Linq;
using DeviceStandIn;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.FlashMonitor;
using Melvitia.CommService.Common.OperationThreads.MspBootloader;
using Melvitia.CommService.Common.OperationThreads.XPort;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;
using Melvitia.Exceptions.DevComm;
using Xunit;

namespace Melvitia.Tests
{
    /// <summary>
    /// XPort configuration (UDP) and the firmware upgrades through the MSP430 bootloader and the flash monitor (TCP), each run
    /// as the program runs it against the device stand-in. The bootloader's USB HID reports keep the bounds of its commands
    /// (a data block has no length of its own); here UDP datagrams keep them, with the medium set to Usb.
    /// </summary>
    public class StandInFwTests
    {
        private static DeviceIdent XPort(StandIn standIn)
        {
            return new DeviceIdent(DevType.DeviceXPort, new ConnectionIdentUDP("127.0.0.1", standIn.Port));
        }

        [Fact]
        public void XPortReadConfigurationReturnsTheArea()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceXPort))
            {
                var conf = JobRunner.RunOk<XPortReadConfResponseData>(XPort(standIn), OpType.OpReadConfiguration, new XPortReadConfRequestData { Area = AreaEnum.Expert });
                Assert.Equal(((XPortDevice)standIn.Device).Areas[AreaEnum.Expert], conf.Data);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void XPortWriteConfigurationStoresTheAreaAndResetsOnRequest(bool reset)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceXPort))
            {
                // A pattern of exactly the Channel1 area length counting down from 255 (i = 0
                // gives 255, i = 3 gives 252), so a shifted or truncated write would not compare
                // equal.
                byte[] data = Enumerable.Range(0, Consts.AREA_LENS[AreaEnum.Channel1]).Select(i => (byte)(255 - i)).ToArray();
                JobRunner.RunOk<OpResponseData>(XPort(standIn), OpType.OpWriteConfiguration,
                    new XPortWriteConfRequestData { Area = AreaEnum.Channel1, Data = data, ResetRequested = reset });
                var device = (XPortDevice)standIn.Device;
                Assert.Equal(data, device.Areas[AreaEnum.Channel1]);
                Assert.Equal(reset ? 1 : 0, device.Resets);
            }
        }

        [Fact]
        public void XPortWriteConfigurationOfWrongLengthFailsAndLeavesTheArea()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceXPort))
            {
                var device = (XPortDevice)standIn.Device;
                byte[] before = device.Areas[AreaEnum.Server];
                // Three bytes do not make up the Server area's length; the job must end with an
                // exception and the area must keep its contents.
                var (_, exception) = JobRunner.Run(XPort(standIn), OpType.OpWriteConfiguration,
                    new XPortWriteConfRequestData { Area = AreaEnum.Server, Data = new byte[] { 1, 2, 3 } });
                Assert.NotNull(exception);
                Assert.Equal(before, device.Areas[AreaEnum.Server]);
            }
        }

        [Fact]
        public void XportResetResetsOncePerFirmwareGeneration()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceXPort))
            {
                JobRunner.RunOk<OpResponseData>(XPort(standIn), OpType.OpXportReset, null);
                // One reset op is expected to reset once for every VersionEnum value, so the count
                // follows the number of members of that enum.
                Assert.Equal(Enum.GetValues(typeof(VersionEnum)).Length, ((XPortDevice)standIn.Device).Resets);
            }
        }

        private static DeviceIdent MspBootloader(StandIn standIn)
        {
            // Same loopback UDP transport, with the physical layer set to Usb as the class summary
            // describes.
            return new DeviceIdent(DevType.DeviceMspBootloader, new ConnectionIdentUDP("127.0.0.1", standIn.Port) { PhysicalLayer = PhysicalLayerEnum.Usb });
        }

        /// <summary>
        /// A small RAM bootloader at 0x2500 and firmware at 0x8000..0x80FF with its vectors 0xFFE0..0xFFFF.
        /// </summary>
        private static MspBootloaderUpgradeFWRequestData MspRequest(byte[] resetVectors)
        {
            // Both images span 0x48000 bytes indexed by address, each with a parallel mask marking
            // which addresses belong to the image.
            var request = new MspBootloaderUpgradeFWRequestData
            {
                ResetVectors = resetVectors,
                BslFw = new byte[0x48000],
                BslFwMask = new bool[0x48000],
                Fw = new byte[0x48000],
                FwMask = new bool[0x48000],
            };
            // RAM bootloader bytes at 0x2500..0x253F; (byte)(a * 3) keeps the low byte, so 0x2500
            // gives 0x00 and 0x2501 gives 0x03.
            for (int a = 0x2500; a < 0x2540; a++)
            {
                request.BslFw[a] = (byte)(a * 3);
                request.BslFwMask[a] = true;
            }
            // Firmware at 0x8000..0x80FF plus the 32 vector bytes 0xFFE0..0xFFFF; with a * 7,
            // 0x8000 gives 0x00 and 0x8001 gives 0x07. Neither range overlaps the RAM bootloader.
            foreach (int a in Enumerable.Range(0x8000, 0x100).Concat(Enumerable.Range(0xFFE0, 32)))
            {
                request.Fw[a] = (byte)(a * 7);
                request.FwMask[a] = true;
            }
            return request;
        }

        private static StandIn StartMspWithOldFirmware(byte[] resetVectors)
        {
            StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMspBootloader);
            var device = (MspBootloaderDevice)standIn.Device;
            // Old firmware is zeros over 0x8000..0x83FF, wider than the new image, and the given
            // 32 bytes become the device's reset vectors, which the request's ResetVectors must
            // match for the password to pass.
            for (int a = 0x8000; a < 0x8400; a++)
                device.Memory[a] = 0x00;
            Array.Copy(resetVectors, 0, device.Memory, MspBootloaderDevice.VECTORS, 32);
            return standIn;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MspBootloaderUpgradeProgramsTheFirmwareAndPassesItsCrcCheck(bool deviceHoldsOtherFirmware)
        {
            byte[] vectors = Enumerable.Range(0x20, 32).Select(i => (byte)i).ToArray();
            using (StandIn standIn = StartMspWithOldFirmware(vectors))
            {
                // a device that holds other firmware refuses the password and mass erases: the op retries with erased vectors
                MspBootloaderUpgradeFWRequestData request = MspRequest(deviceHoldsOtherFirmware ? Enumerable.Repeat((byte)0xFF, 32).ToArray() : vectors);
                JobRunner.RunOk<OpResponseData>(MspBootloader(standIn), OpType.OpMspBootloaderUpgradeFw, request, 60000);
                var device = (MspBootloaderDevice)standIn.Device;
                // Every address in either mask, in ascending order; where an address were in both
                // masks, the firmware byte would be expected.
                int[] programmed = Enumerable.Range(0, 0x48000).Where(a => request.FwMask[a] || request.BslFwMask[a]).ToArray();
                Assert.Equal(programmed.Select(a => request.FwMask[a] ? request.Fw[a] : request.BslFw[a]), programmed.Select(a => device.Memory[a]));
                // 0x8100..0x81FF held old zeros and lies outside the new image, so it must read
                // erased: old firmware that is not overwritten does not survive.
                Assert.All(device.Memory.Skip(0x8100).Take(0x100), b => Assert.Equal(0xFF, b));
                // Exactly one reset after the upgrade, in both the accepted-password and the
                // mass-erase path.
                Assert.Equal(1, device.Resets);
            }
        }

        [Fact]
        public void MspBootloaderUpgradeWithWrongPasswordFails()
        {
            using (StandIn standIn = StartMspWithOldFirmware(Enumerable.Range(0x20, 32).Select(i => (byte)i).ToArray()))
            {
                // All-zero vectors match neither the device's vectors nor erased ones; the test
                // expects the job to fail with DeviceReportsIncorectCrc and the device never to be
                // reset.
                Assert.Equal(DevCommErrorEnum.DeviceReportsIncorectCrc, JobRunner.RunError(MspBootloader(standIn), OpType.OpMspBootloaderUpgradeFw, MspRequest(new byte[32]), 60000));
                Assert.Equal(0, ((MspBootloaderDevice)standIn.Device).Resets);
            }
        }

        [Fact]
        public void MspBootloaderUpgradeFailsItsCrcCheckWhenBlankImageBytesMeetUnerasedFlash()
        {
            byte[] vectors = Enumerable.Range(0x20, 32).Select(i => (byte)i).ToArray();
            using (StandIn standIn = StartMspWithOldFirmware(vectors))
            {
                MspBootloaderUpgradeFWRequestData request = MspRequest(vectors);
                // Adds 16 bytes of 0xFF at 0x8200..0x820F to the image, over flash still holding
                // the old zeros; the test expects the final check to report FileAndDevMemMismatch.
                for (int a = 0x8200; a < 0x8210; a++)
                {
                    request.Fw[a] = 0xFF;
                    request.FwMask[a] = true;
                }
                Assert.Equal(DevCommErrorEnum.FileAndDevMemMismatch, JobRunner.RunError(MspBootloader(standIn), OpType.OpMspBootloaderUpgradeFw, request, 60000));
            }
        }

        [Fact]
        public void FlashMonitorUpgradeProgramsTheMaskedImage()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceFlashMonitor))
            {
                var device = (FlashMonitorDevice)standIn.Device;
                // Zeroing the whole flash range first means any byte left unerased or unprogrammed
                // shows up in the final comparison.
                for (int a = FlashMonitorDevice.FLASH_START; a <= FlashMonitorDevice.FLASH_END; a++)
                    device.Memory[a] = 0x00;
                var request = new FlashMonitorUpgradeFWRequestData { Fw = new byte[64512], FwMask = new bool[64512] };
                // Only 0x1100..0x1120 (33 bytes) and 0x3000..0x3004 (5 bytes) are masked in;
                // (byte)(a * 5) gives 0x00 at 0x1100 and 0x05 at 0x1101.
                for (int a = 0; a < 64512; a++)
                {
                    request.Fw[a] = (byte)(a * 5);
                    request.FwMask[a] = (a >= 0x1100 && a <= 0x1120) || (a >= 0x3000 && a < 0x3005);
                }
                // The flash monitor is reached over TCP, but the job uses the same op type as the
                // bootloader upgrade.
                JobRunner.RunOk<OpResponseData>(new DeviceIdent(DevType.DeviceFlashMonitor, new ConnectionIdentTCPIP("127.0.0.1", standIn.Port)),
                    OpType.OpMspBootloaderUpgradeFw, request, 60000);
                // Every masked address holds its image byte and every other address in the first
                // 64512 reads 0xFF, so the zeros written above must have been erased.
                Assert.Equal(Enumerable.Range(0, 64512).Select(a => request.FwMask[a] ? request.Fw[a] : (byte)0xFF), device.Memory.Take(64512));
                Assert.Equal(1, device.Resets);
            }
        }
    }
}
