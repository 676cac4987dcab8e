using System;
using System.Collections;
using System.Linq;
using System.Threading;
using DeviceStandIn;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibraryCommon.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.Exceptions.DevComm;
using Xunit;

namespace Melvitia.Tests
{
    /// <summary>
    /// Multilogger (TCP) and ULogger (USB medium, carried over TCP here) jobs, each run as the program runs it against
    /// the device stand-in; the results are checked against the stand-in's image.
    /// </summary>
    public class StandInBeltevoTests
    {
        private const int SN = 12345678;

        private static DeviceIdent Multilogger(StandIn standIn, int sn = SN)
        {
            return new DeviceIdent(DevType.DeviceMultilogger, new ConnectionIdentTCPIP("127.0.0.1", standIn.Port)) { SerialNumber = sn };
        }

        private static DeviceIdent ULogger(StandIn standIn, int sn = SN)
        {
            // Only the PhysicalLayer setting and the device type differ from the Multilogger
            // ident; both connect to the same loopback port.
            return new DeviceIdent(DevType.DeviceULogger, new ConnectionIdentTCPIP("127.0.0.1", standIn.Port) { PhysicalLayer = PhysicalLayerEnum.Usb }) { SerialNumber = sn };
        }

        /// <summary>
        /// Starts KeepEditConfFromPcMode and waits for its answer; the operation goes on keeping the device.
        /// </summary>
        private static uint Keep(DeviceIdent devIdent, OpRequestData requestData, out OpResponseData response)
        {
            // The ManagerThread is process-wide; Start is called before each AddOp here, as in
            // JobRunner.
            ManagerThread.Instance.Start();
            // The ticket is returned without CancelClient: the chained OpWriteConfiguration must
            // name it as AncestorTicket while the keep op still holds the device.
            Assert.False(Operations.Instance.AddOp(devIdent, OpType.OpKeepEditConfFromPcMode, requestData, 600, out uint ticket, out response, out Exception exception));
            while (!Operations.Instance.IsOpDone(ticket, out double _))
                Thread.Sleep(20);
            // The answer is taken once IsOpDone reports it, yet the device stays in edit mode
            // (SetupAct EditConfFromPCInProgressAndInformPC in the write tests) until the chained
            // write ends it.
            Operations.Instance.GetOpResult(ticket, out response, out exception);
            Assert.Null(exception);
            return ticket;
        }

        private static BitArray Pages(params int[] pages)
        {
            // One bit per page, 256 pages; a page outside 0 to 255 makes the BitArray indexer
            // throw ArgumentOutOfRangeException. In the Multilogger tests Pages(1, 2) selects
            // bytes 256 to 767 of ConfData.
            var mask = new BitArray(256);
            foreach (int page in pages)
                mask[page] = true;
            return mask;
        }

        private static void AssertNear(DateTime expected, DateTime actual)
        {
            Assert.True((expected - actual).Duration() < TimeSpan.FromSeconds(3), expected + " expected, " + actual + " read");
        }

        // ---------------------------------------------------------------- Multilogger

        [Fact]
        public void MultiloggerPingGivesSerialNumberAndFirmware()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                var ping = JobRunner.RunOk<MultiloggerPingResponseData>(Multilogger(standIn), OpType.OpPing);
                Assert.Equal(SN, ping.SerialNumber);
                Assert.Equal(device.Firmware, ping.FW);
                Assert.Equal(device.NConf, ping.NConf);
            }
        }

        [Fact]
        public void MultiloggerWithOtherSerialNumberFails()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
                Assert.Equal(DevCommErrorEnum.DeviceSerialNumberMissmatch, JobRunner.RunError(Multilogger(standIn, 87654321), OpType.OpReadRTC));
        }

        [Fact]
        public void MultiloggerReadConfigurationReturnsTheEepromRtcAndDeviceInfo()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                // An all-true 256-bit mask selects every page, so ConfData is expected to equal
                // the 65536 bytes from MultiloggerDevice.CONF, that is 256 bytes per page.
                var conf = JobRunner.RunOk<MultiloggerReadConfResponseData>(Multilogger(standIn), OpType.OpReadConfiguration,
                    new MultiloggerReadConfRequestData { PagesMask = new BitArray(256, true), ReadDevicePcTime = true, ReadDeviceInfoData = true });
                Assert.Equal(device.Memory.Read(MultiloggerDevice.CONF, 65536), conf.ConfData);
                // Version is built from the two firmware bytes, a zero byte and SwApi.
                Assert.Equal(new byte[] { device.Firmware[0], device.Firmware[1], 0, device.SwApi }, conf.Version);
                AssertNear(DateTime.Now + device.RtcOffset, conf.ReadFromRtcRespData.DtDevice);
                // In DeviceInfoData, bytes 9 to 14 hold the hardware key and bytes 0 to 5 repeat
                // bytes 46 to 51 of device.Info.
                Assert.Equal(device.HardwareKey, conf.DeviceInfoData.Skip(9).Take(6));
                Assert.Equal(device.Info.Skip(46).Take(6), conf.DeviceInfoData.Take(6));
            }
        }

        [Fact]
        public void MultiloggerReadCurrentMeasuredDataAndDevStates()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                Assert.Equal(device.Measured, JobRunner.RunOk<MultiloggerReadCurrentMeasuredDataResponseData>(Multilogger(standIn), OpType.OpReadCurrentMeasuredData).data);
                var states = JobRunner.RunOk<MultiloggerReadCurrentDevStatesResponseData>(Multilogger(standIn), OpType.OpReadCurrentDevStates);
                Assert.Equal(device.DevStates, states.Data);
                Assert.Equal(SN, states.PingResponseData.SerialNumber);
            }
        }

        [Theory]
        [InlineData(ReadMinMaxTimeMarkBehaviourEnum.GetReferenceTimestamp)]
        [InlineData(ReadMinMaxTimeMarkBehaviourEnum.GetRTCCalibrationData)]
        public void MultiloggerReadMinMaxTimeMarks(ReadMinMaxTimeMarkBehaviourEnum behaviour)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                var marks = JobRunner.RunOk<MultiloggerReadMinMaxTimeMarksResponseData>(Multilogger(standIn), OpType.OpReadMinMaxTimeMarks,
                    new MultiloggerReadMinMaxTimeMarksRequestData { Behaviour = behaviour });
                // The behaviour picks which device table comes back: TimeMarks for
                // GetReferenceTimestamp, RtcCalibration for GetRTCCalibrationData.
                Assert.Equal(behaviour == ReadMinMaxTimeMarkBehaviourEnum.GetReferenceTimestamp ? device.TimeMarks : device.RtcCalibration, marks.Data);
            }
        }

        [Fact]
        public void MultiloggerReadDataMemoryReturnsTheRecordPagesAndEndsTheKeeping()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                var memory = JobRunner.RunOk<MultiloggerReadDataMemoryResponseData>(Multilogger(standIn), OpType.OpReadDataMemory);
                // With no request data the op returns all three 4096-byte record pages, 12288
                // bytes from address 0, together with a configuration read that includes the
                // device info.
                Assert.Equal(3 * 4096, memory.Data.Length);
                Assert.Equal(device.Memory.Read(0, 3 * 4096), memory.Data);
                Assert.Equal(device.HardwareKey, memory.ReadConfData.DeviceInfoData.Skip(9).Take(6));
                // SetupAct back to Normal after the read shows that the op releases the device's
                // keep state itself.
                Assert.Equal(SetupActEnum.Normal, device.SetupAct);
            }
        }

        [Fact]
        public void MultiloggerQuickFlashEraseLeavesTheDataMemoryEmpty()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                JobRunner.RunOk<OpResponseData>(Multilogger(standIn), OpType.OpQuickFlashErase);
                // After the erase the next memory read returns an empty array, not 12288 bytes of
                // erased content.
                Assert.Empty(JobRunner.RunOk<MultiloggerReadDataMemoryResponseData>(Multilogger(standIn), OpType.OpReadDataMemory).Data);
                Assert.Equal(SetupActEnum.Normal, ((MultiloggerDevice)standIn.Device).SetupAct);
            }
        }

        [Fact]
        public void MultiloggerWriteConfigurationAfterKeepEditConfIsReadBack()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                // Saved before Keep so the checks below can compare with the starting value.
                byte nConf = device.NConf;
                uint ticket = Keep(Multilogger(standIn), new MultiloggerKeepEditConfFromPcModeRequestData
                {
                    NConf = (byte)(nConf - 1),
                    readConfRequestData = new MultiloggerReadConfRequestData { PagesMask = Pages(1, 2) }
                }, out OpResponseData keepResponse);
                var keep = (MultiloggerKeepEditConfFromPcModeResponseData)keepResponse;
                // The request carries nConf - 1, while the response is expected to report the
                // device's own nConf.
                Assert.Equal(nConf, keep.NConf);
                // Only pages 1 and 2 were requested, so only ConfData bytes 256 to 767 are
                // compared with the memory at CONF + 256.
                Assert.Equal(device.Memory.Read(MultiloggerDevice.CONF + 256, 512), keep.readConfResponseData.ConfData.Skip(256).Take(512));
                Assert.Equal(SetupActEnum.EditConfFromPCInProgressAndInformPC, device.SetupAct);

                byte[] conf = keep.readConfResponseData.ConfData;
                // XOR with 0x5A changes every byte of pages 1 and 2, so the read-back below can
                // only match if the write stored the new bytes.
                for (int i = 256; i < 768; i++)
                    conf[i] ^= 0x5A;
                // Snapshot of the records before the write, which reads them and then deletes
                // them.
                byte[] records = device.Memory.Read(0, 3 * 4096);
                var time = new DateTime(2030, 3, 4, 5, 6, 7);
                // One chained write writes pages 1 and 2, reads the measured data, deletes it and
                // sets the clock; the assertions below check each effect on the device.
                var write = JobRunner.RunOk<MultiloggerWriteConfResponseData>(Multilogger(standIn), OpType.OpWriteConfiguration, new MultiloggerWriteConfRequestData
                {
                    AncestorTicket = ticket, PagesMask = Pages(1, 2), ConfData = conf, ReadMeasuredDataRequested = true, DeleteMeasuredDataRequested = true,
                    WriteToRTCRequested = true, WriteToRtcData = new MultiloggerWriteToRtcRequestData { DtDevice = time, DtCommService = DateTime.Now }
                });
                Assert.Equal(records, write.ReadDataMemoryResponseData.Data);
                Assert.Equal(0u, device.RecordPointer);
                AssertNear(time, DateTime.Now + device.RtcOffset);
                Assert.Equal(SetupActEnum.Normal, device.SetupAct);
                // The write is expected to raise the configuration number by one, for example from
                // 5 to 6.
                Assert.Equal(nConf + 1, device.NConf);
                var read = JobRunner.RunOk<MultiloggerReadConfResponseData>(Multilogger(standIn), OpType.OpReadConfiguration,
                    new MultiloggerReadConfRequestData { PagesMask = Pages(1, 2) });
                // Read back through a separate op after the chain has ended; the keep ticket was
                // freed when JobRunner cancelled the write's client.
                Assert.Equal(conf.Skip(256).Take(512), read.ConfData.Skip(256).Take(512));
            }
        }

        [Fact]
        public void MultiloggerReadRtcAndWriteRtc()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                // Reads the clock before writing it, so the write is seen to change something.
                AssertNear(DateTime.Now + device.RtcOffset, JobRunner.RunOk<MultiloggerReadFromRtcResponseData>(Multilogger(standIn), OpType.OpReadRTC).DtDevice);
                var time = new DateTime(2031, 7, 15, 10, 20, 30);
                // DtCommService is passed as the current PC time alongside the wanted device time.
                JobRunner.RunOk<OpResponseData>(Multilogger(standIn), OpType.OpWriteRTC, new MultiloggerWriteToRtcRequestData { DtDevice = time, DtCommService = DateTime.Now });
                AssertNear(time, JobRunner.RunOk<MultiloggerReadFromRtcResponseData>(Multilogger(standIn), OpType.OpReadRTC).DtDevice);
            }
        }

        [Fact]
        public void MultiloggerClearCounterAndMinMaxValuesOfTheMaskedChannels()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                // A 16-bit mask with only channel 9 set.
                var mask = new BitArray(16);
                mask[9] = true;
                JobRunner.RunOk<OpResponseData>(Multilogger(standIn), OpType.OpClearCounterAndMinMaxValues,
                    new MultiloggerClearCounterAndMinMaxValuesRequestData { Switch = MultiloggerClearCounterAndMinMaxSwitchEnum.Switch, ClearMinMaxChannelsMask = mask });
                // Channel n's block in Measured starts at 14 + n * 12 and holds three 4-byte
                // values; for channel 9 that is offset 122, and after the clear all three must
                // equal the first.
                byte[] value9 = device.Measured.Skip(14 + 9 * 12).Take(4).ToArray();
                Assert.Equal(value9.Concat(value9).Concat(value9), device.Measured.Skip(14 + 9 * 12).Take(12));
                // Channel 8 is outside the mask, so its first two values, at offsets 110 and 114,
                // are expected to still differ.
                Assert.NotEqual(device.Measured.Skip(14 + 8 * 12).Take(4), device.Measured.Skip(18 + 8 * 12).Take(4));
                // The eight bytes from offset 6 of Measured must all be zero after the clear.
                Assert.All(device.Measured.Skip(6).Take(8), b => Assert.Equal(0, b));
            }
        }

        [Fact]
        public void MultiloggerDeactAlarms()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                JobRunner.RunOk<OpResponseData>(Multilogger(standIn), OpType.OpDeactAlarms,
                    new MultiloggerDeactAlarmsRequestData { Switch = MultiloggerDeactAlarmSwitchEnum.Switch, Pin = 4321 });
                Assert.Equal((byte)1, device.DeactAlarmsSwitch);
                Assert.Equal(4321u, device.DeactAlarmsPin);
                Assert.Equal(0, device.DevStates[0]);
            }
        }

        [Fact]
        public void MultiloggerSetSupplyRegistersEnterServiceModeAndReset()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                var device = (MultiloggerDevice)standIn.Device;
                JobRunner.RunOk<OpResponseData>(Multilogger(standIn), OpType.OpMultiloggerSetSupplyRegisters, new MultiloggerSetSupplyRegistersRequestData { Aux0 = 0x12, Aux1 = 0x34 });
                // The two supply register values are stored in order, Aux0 then Aux1.
                Assert.Equal(new byte[] { 0x12, 0x34 }, device.SupplyRegisters);
                JobRunner.RunOk<OpResponseData>(Multilogger(standIn), OpType.OpMultiloggerEnterServiceMode);
                Assert.Equal(1, device.ServiceMode);
                // Order matters: service mode is entered first, so the reset is seen both to count
                // once and to clear ServiceMode from 1 back to 0.
                JobRunner.RunOk<OpResponseData>(Multilogger(standIn), OpType.OpMultiloggerReset);
                Assert.Equal(1, device.Resets);
                Assert.Equal(0, device.ServiceMode);
            }
        }

        [Fact]
        public void MultiloggerWriteEepromDigiSondIsReadBack()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceMultilogger))
            {
                // Twenty bytes, 0xC0 to 0xD3, are written for input 2.
                byte[] data = Enumerable.Range(0, 20).Select(i => (byte)(0xC0 + i)).ToArray();
                JobRunner.RunOk<OpResponseData>(Multilogger(standIn), OpType.OpMultiloggerWriteEEPROMDigiSond, new MultiloggerWriteEEPROMDigiSondRequestData { InputIndex = 2, Data = data });
                var read = JobRunner.RunOk<MultiloggerReadEEPROMDigiSondResponseData>(Multilogger(standIn), OpType.OpMultiloggerReadEEPROMDigiSond,
                    new MultiloggerReadEEPROMDigiSondRequestData { InputIndex = 2 });
                Assert.Equal(2, read.InputIndex);
                Assert.Equal(data.Concat(Enumerable.Repeat((byte)0xFF, 12)), read.Data.Skip(0x50).Take(32));
                Assert.Equal(((MultiloggerDevice)standIn.Device).Memory.Read(0x8C000200, 0x50), read.Data.Take(0x50));
            }
        }

        [Theory]
        [InlineData(DevType.DeviceMultilogger)]
        [InlineData(DevType.DeviceULogger)]
        public void QuickFlashEraseRefusedByTheDeviceFailsAndEndsTheKeeping(DevType devType)
        {
            using (StandIn standIn = JobRunner.StartStandIn(devType))
            {
                var device = (LoggerDevice)standIn.Device;
                device.ErrorAnswers[0x1A] = 0x85;
                DeviceIdent devIdent = devType == DevType.DeviceMultilogger ? Multilogger(standIn) : ULogger(standIn);
                var (_, exception) = JobRunner.Run(devIdent, OpType.OpQuickFlashErase, null);
                Assert.Equal(0x85, Assert.IsType<DevCommException>(exception).DeviceErrorResponseCode);
                // SpinUntil polls for up to 2000 ms until SetupAct is back to Normal: a refused
                // erase must still release the keep state.
                Assert.True(SpinWait.SpinUntil(() => device.SetupAct == SetupActEnum.Normal, 2000));
                // With the error answers cleared the next op succeeds, and its full 12288 bytes
                // show that the refused erase deleted nothing.
                device.ErrorAnswers.Clear();
                var (response, _) = JobRunner.Run(devIdent, OpType.OpReadDataMemory, null);
                // The response type depends on devType, so Data is taken from whichever of the two
                // classes came back.
                byte[] data = response is MultiloggerReadDataMemoryResponseData multilogger ? multilogger.Data : ((ULoggerReadDataMemoryResponseData)response).Data;
                Assert.Equal(3 * 4096, data.Length);
            }
        }

        // ---------------------------------------------------------------- ULogger

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ULoggerPingGivesSerialNumberAndFirmware(bool compactPing)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                device.CompactPing = compactPing;
                var ping = JobRunner.RunOk<ULoggerPingResponseData>(ULogger(standIn), OpType.OpPing);
                Assert.Equal(SN, ping.SerialNumber);
                Assert.Equal(device.Firmware, ping.FW);
                Assert.Equal(device.NConf, ping.NConf);
                Assert.False(ping.SecureCommRequested);
            }
        }

        [Fact]
        public void ULoggerWithOtherSerialNumberFails()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
                Assert.Equal(DevCommErrorEnum.ULogger_invalid_device_PN, JobRunner.RunError(ULogger(standIn, 87654321), OpType.OpReadRTC));
        }

        [Fact]
        public void ULoggerReadCurrentDevStatesGivesTheRecordPointer()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                var states = JobRunner.RunOk<ULoggerReadCurrentDevStatesResponseData>(ULogger(standIn), OpType.OpReadCurrentDevStates);
                Assert.Equal(device.RecordPointer, states.RecordPointerAddr);
                Assert.Equal(device.FirstPageId, states.PageId);
                Assert.Equal(SN, states.PingResponseData.SerialNumber);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ULoggerReadCurrentMeasuredData(bool basic)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                var measured = JobRunner.RunOk<ULoggerReadCurrentMeasuredDataResponseData>(ULogger(standIn), OpType.OpReadCurrentMeasuredData,
                    new ULoggerReadCurrentMeasuredDataRequestData { BasicVariantRequested = basic });
                // Bytes 2 and 3 of a MaxValues entry form a big-endian value: bytes 0x01 and 0x2C
                // give 300, which is compared with device.MaxValues[7]; both the basic and the
                // full variant must give it.
                Assert.Equal(device.MaxValues[7], (measured.MaxValues[7][2] << 8) | measured.MaxValues[7][3]);
                Assert.Equal(device.Alarm2, measured.Alarm2);
                // SlfBat[3] is expected to be 99 in both variants.
                Assert.Equal(99, measured.SlfBat[3]);
            }
        }

        [Fact]
        public void ULoggerReadRtcAndWriteRtc()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                AssertNear(DateTime.Now + device.RtcOffset, JobRunner.RunOk<ULoggerReadFromRtcResponseData>(ULogger(standIn), OpType.OpReadRTC).DtDevice);
                var time = new DateTime(2029, 2, 28, 23, 59, 50);
                JobRunner.RunOk<OpResponseData>(ULogger(standIn), OpType.OpWriteRTC, new ULoggerWriteToRtcRequestData { DtDevice = time, DtCommService = DateTime.Now });
                AssertNear(time, JobRunner.RunOk<ULoggerReadFromRtcResponseData>(ULogger(standIn), OpType.OpReadRTC).DtDevice);
            }
        }

        [Fact]
        public void ULoggerReadConfigurationReturnsTheFlashImage()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                var conf = JobRunner.RunOk<ULoggerReadConfResponseData>(ULogger(standIn), OpType.OpReadConfiguration,
                    new ULoggerReadConfRequestData { SectionsMask = MemSectionsEnum.All, ReadFromRtcRequested = true, ReadDeviceInfoData = true });
                // ConfData is laid out as bytes 0 to 255 from 0x81001900, bytes 256 to 511 from
                // 0x81001800 and 0xE00 bytes at offset 0x7800 from 0x81007600.
                Assert.Equal(device.Memory.Read(0x81001900, 256), conf.ConfData.Take(256));
                Assert.Equal(device.Memory.Read(0x81001800, 256), conf.ConfData.Skip(256).Take(256));
                Assert.Equal(device.Memory.Read(0x81007600, 0xE00), conf.ConfData.Skip(0x7800).Take(0xE00));
                Assert.Equal(device.NConf, conf.NConf);
                // Application is two firmware bytes, HwId and SwApi; HwId also appears at byte 237
                // of DeviceInfoData.
                Assert.Equal(new byte[] { device.Firmware[0], device.Firmware[1], device.HwId, device.SwApi }, conf.Application);
                AssertNear(DateTime.Now + device.RtcOffset, conf.ReadFromRtcResponseData.DtDevice);
                Assert.Equal(device.HwId, conf.DeviceInfoData[237]);
            }
        }

        [Fact]
        public void ULoggerReadDataMemoryReturnsRecordsAdditionalDataAndServiceMemory()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                var memory = JobRunner.RunOk<ULoggerReadDataMemoryResponseData>(ULogger(standIn), OpType.OpReadDataMemory);
                Assert.Equal(3 * 4096, memory.Data.Length);
                // Besides the 12288 record bytes, AdditionalData is 0x4000 bytes from 0x82002400
                // and ServiceMemoryData 0x10000 bytes from 0x8E1B0000, the same 256 pages of 256
                // bytes that ULoggerFlashEraseLeavesTheServiceMemoryEmpty reads.
                Assert.Equal(device.Memory.Read(0, 3 * 4096), memory.Data);
                Assert.Equal(device.Memory.Read(0x82002400, 0x4000), memory.AdditionalData);
                Assert.Equal(device.Memory.Read(0x8E1B0000, 0x10000), memory.ServiceMemoryData);
                Assert.Equal(SetupActEnum.Normal, device.SetupAct);
            }
        }

        [Fact]
        public void ULoggerQuickFlashEraseLeavesTheDataMemoryEmpty()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                JobRunner.RunOk<OpResponseData>(ULogger(standIn), OpType.OpQuickFlashErase);
                // After the erase the next memory read returns an empty array.
                Assert.Empty(JobRunner.RunOk<ULoggerReadDataMemoryResponseData>(ULogger(standIn), OpType.OpReadDataMemory).Data);
            }
        }

        [Fact]
        public void ULoggerWriteConfigurationAfterKeepEditConfIsReadBack()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                byte nConf = device.NConf;
                // Same chain as the Multilogger test, but the ULogger request selects memory
                // sections through MemSectionsEnum.All instead of a page mask.
                uint ticket = Keep(ULogger(standIn), new ULoggerKeepEditConfFromPcModeRequestData
                {
                    NConf = (byte)(nConf - 1),
                    readConfRequestData = new ULoggerReadConfRequestData { SectionsMask = MemSectionsEnum.All }
                }, out OpResponseData keepResponse);
                var keep = (ULoggerKeepEditConfFromPcModeResponseData)keepResponse;
                Assert.Equal(nConf, keep.NConf);
                Assert.Equal(SetupActEnum.EditConfFromPCInProgressAndInformPC, device.SetupAct);

                byte[] conf = keep.readConfResponseData.ConfData;
                // XOR with 0x3C changes every byte of the configuration that Keep returned.
                for (int i = 0; i < conf.Length; i++)
                    conf[i] ^= 0x3C;
                byte[] records = device.Memory.Read(0, 3 * 4096);
                var time = new DateTime(2030, 3, 4, 5, 6, 7);
                var write = JobRunner.RunOk<ULoggerWriteConfResponseData>(ULogger(standIn), OpType.OpWriteConfiguration, new ULoggerWriteConfRequestData
                {
                    AncestorTicket = ticket, SectionsMask = MemSectionsEnum.All, ConfData = conf, ReadMeasuredDataRequested = true, DeleteMeasuredDataRequested = true,
                    WriteToRTCRequested = true, WriteToRtcData = new ULoggerWriteToRtcRequestData { DtDevice = time, DtCommService = DateTime.Now }
                });
                Assert.Equal(records, write.ReadDataMemoryResponseData.Data);
                Assert.Equal(0u, device.RecordPointer);
                AssertNear(time, DateTime.Now + device.RtcOffset);
                Assert.Equal(SetupActEnum.Normal, device.SetupAct);
                Assert.Equal(nConf + 1, device.NConf);
                var read = JobRunner.RunOk<ULoggerReadConfResponseData>(ULogger(standIn), OpType.OpReadConfiguration,
                    new ULoggerReadConfRequestData { SectionsMask = MemSectionsEnum.All });
                // The read-back compares only bytes 0 to 127, 256 to 511 and the 0xE00 bytes from
                // 0x7800; the rest of ConfData is not checked.
                Assert.Equal(conf.Take(128), read.ConfData.Take(128));
                Assert.Equal(conf.Skip(256).Take(256), read.ConfData.Skip(256).Take(256));
                Assert.Equal(conf.Skip(0x7800).Take(0xE00), read.ConfData.Skip(0x7800).Take(0xE00));
            }
        }

        [Fact]
        public void ULoggerDeactAlarmsOfSetPoint1()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                // SP1 is expected to clear Alarm1 only: Alarm2 must read 1, and the PIN is stored
                // as given.
                JobRunner.RunOk<OpResponseData>(ULogger(standIn), OpType.OpDeactAlarms, new ULoggerDeactAlarmsRequestData { Switch = ULoggerDeactAlarmSwitchEnum.SP1, Pin = 77 });
                Assert.Equal(0, device.Alarm1);
                Assert.Equal(1, device.Alarm2);
                Assert.Equal(77u, device.DeactAlarmsPin);
            }
        }

        [Fact]
        public void ULoggerClearCounterAndMinMaxValuesOfTheMaskedChannels()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                // An 8-bit mask with only channel 2 set.
                var mask = new BitArray(8);
                mask[2] = true;
                JobRunner.RunOk<OpResponseData>(ULogger(standIn), OpType.OpClearCounterAndMinMaxValues,
                    new ULoggerClearCounterAndMinMaxValuesRequestData { Switch = ULoggerClearCounterAndMinMaxSwitchEnum.ONCE, ChannelsMask = mask });
                // ClearSwitch holds the enum's byte value.
                Assert.Equal((byte)ULoggerClearCounterAndMinMaxSwitchEnum.ONCE, device.ClearSwitch);
                // Channel 2's minimum equals its current value after the clear, while channel 3,
                // outside the mask, keeps a different minimum.
                Assert.Equal(device.Values[2], device.MinValues[2]);
                Assert.NotEqual(device.Values[3], device.MinValues[3]);
            }
        }

        [Theory]
        [InlineData(ULoggerControlDeviceEnum.ShutDown)]
        [InlineData(ULoggerControlDeviceEnum.Reboot)]
        [InlineData(ULoggerControlDeviceEnum.QuickIdle)]
        public void ULoggerControlDevice(ULoggerControlDeviceEnum action)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                JobRunner.RunOk<OpResponseData>(ULogger(standIn), OpType.OpControlDevice, new ULoggerControlDeviceRequestData { Action = action });
                Assert.Equal(action != ULoggerControlDeviceEnum.ShutDown, device.DevOn);
                Assert.Equal(action == ULoggerControlDeviceEnum.Reboot ? 1 : 0, device.Reboots);
                Assert.Equal(action == ULoggerControlDeviceEnum.QuickIdle ? 3 : 0, device.IdleMode);
            }
        }

        [Fact]
        public void ULoggerServiceWriteIsReadBack()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                // Forty bytes i * 11, cast to byte, so the values wrap: 0, 11, ... up to 39 * 11 =
                // 429, stored as 173.
                byte[] data = Enumerable.Range(0, 40).Select(i => (byte)(i * 11)).ToArray();
                // Written at 0x8E030010, 16 bytes into the range that is read back below.
                JobRunner.RunOk<OpResponseData>(ULogger(standIn), OpType.OpRSLoggerServiceWrite, new ULoggerServiceWriteRequestData { Address = 0x8E030010, Data = data });
                var read = JobRunner.RunOk<ULoggerServiceReadResponseData>(ULogger(standIn), OpType.OpRSLoggerServiceRead,
                    new ULoggerServiceReadRequestData { Address = 0x8E030000, NumPages = 17 });
                Assert.Equal(17 * 256, read.Data.Length);
                Assert.Equal(data, read.Data.Skip(0x10).Take(40));
                Assert.Equal(((ULoggerDevice)standIn.Device).Memory.Read(0x8E030000, 17 * 256), read.Data);
            }
        }

        [Fact]
        public void ULoggerFlashEraseLeavesTheServiceMemoryEmpty()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                // Erases the Bootloader part, then reads 256 pages, 65536 bytes, from 0x8E1B0000,
                // all of which must be 0xFF.
                JobRunner.RunOk<OpResponseData>(ULogger(standIn), OpType.OpULoggerFlashErase, new ULoggerFlashEraseRequestData { Switch = ULoggerFlashErasePartEnum.Bootloader });
                var read = JobRunner.RunOk<ULoggerServiceReadResponseData>(ULogger(standIn), OpType.OpRSLoggerServiceRead,
                    new ULoggerServiceReadRequestData { Address = 0x8E1B0000, NumPages = 256 });
                Assert.All(read.Data, b => Assert.Equal(0xFF, b));
            }
        }

        [Fact]
        public void ULoggerReadRawDataAndEnterServiceMode()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                // Raw data comes back unchanged from device.RawData; OverrideLockedHw then sets
                // ServiceMode to 3.
                Assert.Equal(device.RawData, JobRunner.RunOk<ULoggerReadRawDataResponseData>(ULogger(standIn), OpType.OpReadRawData).Data);
                JobRunner.RunOk<OpResponseData>(ULogger(standIn), OpType.OpULoggerEnterServiceMode, new ULoggerEnterServiceModeRequestData { Mode = ULoggerEnterServiceModeEnum.OverrideLockedHw });
                Assert.Equal(3, device.ServiceMode);
            }
        }

        private static SecureCommCredentials Credentials(string user, string password)
        {
            // PasswordType Plain goes with Password; the Sha1 type in
            // ULoggerOpWithSecureCommLogsInWithTheCredentials fills Sha1Pass instead.
            return new SecureCommCredentials { Username = user, Password = password, PasswordType = SecureCommCredentials.PasswordTypeEnum.Plain };
        }

        [Fact]
        public void ULoggerLoginGivesTheUserAndAWrongPasswordFails()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                device.SecureComm = true;
                var login = JobRunner.RunOk<ULoggerLoginResponseData>(ULogger(standIn), OpType.OpULoggerLogin,
                    new ULoggerLoginRequestData { SecureCommCredentials = Credentials("operator", "op-pass") });
                // The operator logs in as user 2, while admin gets 1 in the next test and in
                // ProgramTests.
                Assert.Equal(2, login.LogUser);
                Assert.Equal(DevCommErrorEnum.ULogger_invalid_username_or_password__when_secure_comm_requested,
                    JobRunner.RunError(ULogger(standIn), OpType.OpULoggerLogin, new ULoggerLoginRequestData { SecureCommCredentials = Credentials("operator", "wrong") }));
                Assert.Null(device.LoggedInUser);
            }
        }

        [Fact]
        public void ULoggerOpWithSecureCommLogsInWithTheCredentials()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceULogger))
            {
                var device = (ULoggerDevice)standIn.Device;
                device.SecureComm = true;
                var credentials = new SecureCommCredentials
                {
                    Username = "admin",
                    PasswordType = SecureCommCredentials.PasswordTypeEnum.Sha1,
                    Sha1Pass = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.Default.GetBytes("secret"))
                };
                // The credentials ride on a data op, not on OpULoggerLogin, and the device must
                // still end up logged in as user 1.
                var measured = JobRunner.RunOk<ULoggerReadCurrentMeasuredDataResponseData>(ULogger(standIn), OpType.OpReadCurrentMeasuredData,
                    new ULoggerReadCurrentMeasuredDataRequestData { SecureCommCredentials = credentials });
                Assert.Equal(device.Alarm1, measured.Alarm1);
                Assert.Equal((byte?)1, device.LoggedInUser);
                // The next op carries no credentials, so on this secure device it fails with
                // ULogger_secure_comm_requested_but_no_credentials_provided.
                Assert.Equal(DevCommErrorEnum.ULogger_secure_comm_requested_but_no_credentials_provided, JobRunner.RunError(ULogger(standIn), OpType.OpReadRTC));
            }
        }
    }
}
