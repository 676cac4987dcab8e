using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DeviceStandIn;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommService.Common.OperationThreads.UnknownDevice;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using Melvitia.Utils.ConvertUtils;
using Xunit;

namespace Melvitia.Tests
{
    /// <summary>
    /// RS-logger and Commeter jobs (TCP medium), each run as the program runs it against the device stand-in.
    /// </summary>
    public class StandInRsTests
    {
        private const int SN = 12345678;

        private static DeviceIdent Ident(DevType devType, StandIn standIn, int sn = SN)
        {
            return new DeviceIdent(devType, new ConnectionIdentTCPIP("127.0.0.1", standIn.Port)) { SerialNumber = sn };
        }

        private static void AssertClose(DateTime expected, DateTime actual)
        {
            // Clocks keep running between the job and the check, so two times match when they are
            // less than 3 seconds apart either way: expected 10:00:00 with actual 10:00:02 passes,
            // 10:00:03 fails.
            Assert.True((expected - actual).Duration() < TimeSpan.FromSeconds(3), string.Format("{0} is not close to {1}", actual, expected));
        }

        // ---- RS-logger ----

        [Theory]
        [InlineData(null, null, true)]
        [InlineData(null, new byte[] { 1, 2, 3, 4 }, false)]
        [InlineData(new byte[] { 1, 2, 3, 4 }, new byte[] { 1, 2, 3, 4 }, true)]
        [InlineData(new byte[] { 1, 2, 3, 4 }, null, false)]
        public void RSLoggerPingChecksTheCompanyCode(byte[] deviceCode, byte[] requestCode, bool passes)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                deviceCode?.CopyTo(device.Eeprom, 0x0FC);
                // Set here so the ping's status word can be checked as coming from the device.
                device.StatusWordLo = 0x05;
                var (response, exception) = JobRunner.Run(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpPing,
                    new RSLoggerRequestData { CompanyCode = requestCode });
                if (!passes)
                {
                    // JobRunner.Error yields the DevCommErrorEnum carried by the job's exception.
                    Assert.Equal(DevCommErrorEnum.CompanyCodeIsNotMet, JobRunner.Error(exception));
                    return;
                }
                Assert.Null(exception);
                var ping = (RSLoggerPingResponseData)response;
                Assert.Equal(SN, ping.SerialNumber);
                Assert.Equal("RS logger stand-in", ping.DeviceDescription);
                Assert.Equal(9, ping.Kind);
                Assert.Equal(0x05, ping.StatusWordLo);
            }
        }

        [Theory]
        [InlineData(SN)]
        [InlineData(87654321)]
        public void RSLoggerReadRtcChecksTheSerialNumber(int identSn)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                // OpReadRTC takes no request data; the serial number in the ident is what gets
                // checked.
                var (response, exception) = JobRunner.Run(Ident(DevType.DeviceRS485Logger, standIn, identSn), OpType.OpReadRTC, null);
                if (identSn != SN)
                {
                    Assert.Equal(DevCommErrorEnum.SerialNumberMismatch, JobRunner.Error(exception));
                    return;
                }
                Assert.Null(exception);
                AssertClose(((RSLoggerDevice)standIn.Device).Clock.Now, ((RSLoggerReadRTCResponseData)response).DtDevice);
            }
        }

        [Fact]
        public void RSLoggerReadConfigurationReadsTheImageFirmwareAndClock()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                // Both extras are requested, so the response also carries the firmware version and
                // an RTC reading; ConfData is the first 0x200 EEPROM bytes.
                var conf = JobRunner.RunOk<RSLoggerReadConfResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpReadConfiguration,
                    new RSLoggerReadConfRequestData { ReadFwVerRequested = true, ReadRTCRequested = true });
                Assert.Equal(device.Eeprom.Take(0x200), conf.ConfData);
                Assert.Equal(device.FirmwareVersion, conf.FwVer);
                AssertClose(device.Clock.Now, conf.RTCResponseData.DtDevice);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RSLoggerWriteConfigurationWritesTheUserAreaThenErasesAndRestarts(bool allowReadOnly)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                // Data memory 0x200..0x4FF is copied before the job, which reads it and then
                // deletes it; the response must still carry the old bytes, so the read comes
                // before the delete.
                byte[] memory = device.Eeprom.Skip(0x200).Take(0x300).ToArray();
                // The write starts from the device's current configuration, so only the two
                // changed bytes differ.
                byte[] conf = device.Eeprom.Take(0x200).ToArray();
                conf[0x110] = (byte)'X';   // description: user area
                conf[0x101] = 0x99;        // serial number: read-only area
                var response = JobRunner.RunOk<RSLoggerWriteConfResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpWriteConfiguration,
                    new RSLoggerWriteConfRequestData { ConfData = conf, AllowWriteToReadOnlyArea = allowReadOnly, ReadMeasuredDataRequested = true,
                        DeleteMeasuredDataRequested = true, ClearCounterRequested = true });
                Assert.Equal(memory, response.ReadDataMemoryResponseData.Data);
                Assert.Equal((byte)'X', device.Eeprom[0x110]);
                // 0x101 lies in the read-only area: it takes 0x99 only when
                // AllowWriteToReadOnlyArea is set, and otherwise keeps 0x34.
                Assert.Equal(allowReadOnly ? 0x99 : 0x34, device.Eeprom[0x101]);
                // The delete must leave everything from 0x200 to the end erased to 0xFF.
                Assert.All(device.Eeprom.Skip(0x200), b => Assert.Equal(0xFF, b));
                // ClearCounterRequested clears the counters once and no alarms, and the whole
                // sequence ends in one clock restart.
                Assert.Equal(1, device.CounterClears);
                Assert.Equal(0, device.AlarmClears);
                Assert.Equal(1, device.ClockRestarts);
            }
        }

        [Fact]
        public void RSLoggerReadDataMemoryReadsThePagesUpToTheEmptyOnes()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                // No request data: the job reads from the start of data memory until it meets
                // empty pages.
                var data = JobRunner.RunOk<RSLoggerReadDataMemoryResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpReadDataMemory, null);
                Assert.Equal(device.Eeprom.Skip(0x200).Take(3 * 256), data.Data);
                Assert.Equal(device.Eeprom.Take(0x200), data.ReadConfData.ConfData);
            }
        }

        [Theory]
        [InlineData(RSLoggerWriteRTCWhatToWriteEnum.Clock)]
        [InlineData(RSLoggerWriteRTCWhatToWriteEnum.StartDelay)]
        [InlineData(RSLoggerWriteRTCWhatToWriteEnum.ClockAndStartDelay)]
        public void RSLoggerWriteRtcSetsClockAndOrStartDelay(RSLoggerWriteRTCWhatToWriteEnum what)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                // before is the device clock and start the PC clock, taken at about the same
                // moment; time is the value to write.
                DateTime before = device.Clock.Now, start = DateTime.Now, time = new DateTime(2027, 2, 28, 23, 59, 30);
                JobRunner.RunOk<OpResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpWriteRTC,
                    new RSLoggerWriteRTCRequestData { WhatToWrite = what, DtDevice = time, DtCommService = start, StartDelayMinute = 0x30, StartDelayHour = 0x12, StartDelayDayOfMonth = 0x05 });
                // The clock is written unless only the start delay is, and the delay unless only
                // the clock is.
                bool clock = what != RSLoggerWriteRTCWhatToWriteEnum.StartDelay, delay = what != RSLoggerWriteRTCWhatToWriteEnum.Clock;
                // A written clock runs on from DtCommService: if 2 seconds pass after start, the
                // device must read time plus 2 seconds. When only the delay is written, the device
                // clock keeps running on from before.
                AssertClose(clock ? time + (DateTime.Now - start) : before + (DateTime.Now - start), device.Clock.Now);
                // StartLag holds the minute, hour and day-of-month bytes in that order, or three
                // zeros when the delay is not written.
                Assert.Equal(delay ? new byte[] { 0x30, 0x12, 0x05 } : new byte[3], device.StartLag);
                // Every variant restarts the clock exactly once.
                Assert.Equal(1, device.ClockRestarts);
            }
        }

        [Fact]
        public void RSLoggerEraseDataMemoryWaitsForTheSecondAnswerAndResets()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                // Erasing fills data memory with 0xFF, sets the record pointer back to 0 and
                // resets the device once.
                JobRunner.RunOk<OpResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpEraseDataMemory, null);
                Assert.All(device.Eeprom.Skip(0x200), b => Assert.Equal(0xFF, b));
                Assert.Equal(0, device.RecordPointer);
                Assert.Equal(1, device.Resets);
                // A read right after the erase finds no used pages and returns no data.
                var (response, _) = JobRunner.Run(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpReadDataMemory, null);
                Assert.Empty(((RSLoggerReadDataMemoryResponseData)response).Data);
            }
        }

        [Fact]
        public void RSLoggerReadCurrentDevStates()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                var states = JobRunner.RunOk<RSLoggerReadCurrentDevStatesResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpReadCurrentDevStates, null);
                Assert.Equal(device.RecordPointer, states.RecordPointer);
                Assert.Equal(device.FirmwareVersion, states.FwVer);
                Assert.Equal(SN, states.PingResponseData.SerialNumber);
            }
        }

        [Fact]
        public void RSLoggerReadCurrentMeasuredDataReadsMinMaxOfTheRequestedChannels()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                var measured = JobRunner.RunOk<RSLoggerReadCurrentMeasuredDataResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpReadCurrentMeasuredData,
                    new RSLoggerReadCurrentMeasuredDataRequestData { MinMaxRequestedForChannels = RSLoggerChannelsEnum.Channel1 | RSLoggerChannelsEnum.Channel3 });
                Assert.Equal(device.Adc, measured.Adc);
                // Only the requested channels come back; the keys are sorted here because
                // dictionary order is not defined.
                Assert.Equal(new[] { RSLoggerChannelsEnum.Channel1, RSLoggerChannelsEnum.Channel3 }, measured.Maxs.Keys.OrderBy(c => c));
                Assert.Equal(device.Maxs[3], measured.Maxs[RSLoggerChannelsEnum.Channel3].Value);
                Assert.Equal(device.Mins[3], measured.Mins[RSLoggerChannelsEnum.Channel3].Value);
            }
        }

        [Theory]
        [InlineData(RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum.Counters, 1, 0)]
        [InlineData(RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum.Alarms, 0, 1)]
        [InlineData(RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum.CountersAndAlarms, 1, 1)]
        public void RSLoggerClearCounterAndMinMaxValues(RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum what, int counterClears, int alarmClears)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                JobRunner.RunOk<OpResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpClearCounterAndMinMaxValues,
                    new RSLoggerClearCounterMinMaxAlarmIndicationRequestData { WhatToClear = what });
                Assert.Equal(counterClears, device.CounterClears);
                Assert.Equal(alarmClears, device.AlarmClears);
                Assert.Equal(counterClears == 1, device.Maxs[1] == device.CurrentValues[1]);
            }
        }

        [Fact]
        public void RSLoggerSetBatteryExchangeWritesTheDateAndRestarts()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                var device = (RSLoggerDevice)standIn.Device;
                JobRunner.RunOk<OpResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpRSLoggerSetBaterryExchange,
                    new RSLoggerSetBaterryExchangeRequestData());
                DateTime today = DateTime.Now;
                // Today's date is stored at 0x108..0x10B as BCD day, month, century and year in
                // century: day 15 becomes 0x15, and a year 1999 becomes 0x19, 0x99.
                Assert.Equal(new[] { today.Day, today.Month, today.Year / 100, today.Year % 100 }.Select(Numerics.IntToBcd), device.Eeprom.Skip(0x108).Take(4));
                Assert.Equal(0xB6, device.Eeprom[0x012]);
                Assert.Equal(1, device.ClockRestarts);
            }
        }

        [Fact]
        public void RSLoggerResetRestartsTheClock()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceRS485Logger))
            {
                JobRunner.RunOk<OpResponseData>(Ident(DevType.DeviceRS485Logger, standIn), OpType.OpRSLoggerReset, null);
                Assert.Equal(1, ((RSLoggerDevice)standIn.Device).ClockRestarts);
            }
        }

        // ---- Commeter ----

        [Fact]
        public void CommeterPing()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceCommeter))
            {
                // Unlike the RS-logger ping, this one sends no request data; the reply must carry
                // the serial, the description and kind 4.
                var ping = JobRunner.RunOk<CommeterPingResponseData>(Ident(DevType.DeviceCommeter, standIn), OpType.OpPing, null);
                Assert.Equal(SN, ping.SerialNumber);
                Assert.Equal("Commeter C4141", ping.DeviceDescription);
                Assert.Equal(4, ping.Kind);
            }
        }

        [Fact]
        public void CommeterPingOfABlockThatIsNoConfigurationRecordFails()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceCommeter))
            {
                ((CommeterDevice)standIn.Device).Eeprom[0x1FF4] = 0xFF;
                // The configuration block starts at CONF_ADDRESS, which the write test below puts
                // at 0x1F00, so 0x1FF4 is its byte at offset 0xF4. With 0xFF there, the ping must
                // reject the block as no configuration record.
                Assert.Equal(DevCommErrorEnum.WrongRecordType, JobRunner.RunError(Ident(DevType.DeviceCommeter, standIn), OpType.OpPing, null));
            }
        }

        [Theory]
        [InlineData(SN)]
        [InlineData(87654321)]
        public void CommeterReadRtcChecksTheSerialNumber(int identSn)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceCommeter))
            {
                var (response, exception) = JobRunner.Run(Ident(DevType.DeviceCommeter, standIn, identSn), OpType.OpReadRTC, null);
                if (identSn != SN)
                {
                    // The Commeter reports the mismatch as SnMismatch, not as the RS logger's
                    // SerialNumberMismatch.
                    Assert.Equal(DevCommErrorEnum.SnMismatch, JobRunner.Error(exception));
                    return;
                }
                Assert.Null(exception);
                AssertClose(((CommeterDevice)standIn.Device).Clock.Now, ((CommeterReadRTCResponseData)response).DtDevice);
            }
        }

        [Fact]
        public void CommeterWriteRtcSetsTheClock()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceCommeter))
            {
                DateTime start = DateTime.Now, time = new DateTime(2027, 12, 31, 23, 59, 58);
                JobRunner.RunOk<OpResponseData>(Ident(DevType.DeviceCommeter, standIn), OpType.OpWriteRTC,
                    new CommeterWriteRTCRequestData { DtDevice = time, DtCommService = start });
                // As for the RS logger, the written time runs on from DtCommService, so the PC
                // time elapsed since start is added.
                AssertClose(time + (DateTime.Now - start), ((CommeterDevice)standIn.Device).Clock.Now);
            }
        }

        [Fact]
        public void CommeterReadConfigurationReadsTheBlockFirmwareAndClock()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceCommeter))
            {
                var device = (CommeterDevice)standIn.Device;
                var conf = JobRunner.RunOk<CommeterReadConfResponseData>(Ident(DevType.DeviceCommeter, standIn), OpType.OpReadConfiguration,
                    new CommeterReadConfRequestData { ReadRTCRequested = true });
                // ConfData is the 256-byte block at CONF_ADDRESS, not the start of EEPROM as on
                // the RS logger.
                Assert.Equal(device.Eeprom.Skip(CommeterDevice.CONF_ADDRESS).Take(256), conf.ConfData);
                Assert.Equal(device.FirmwareVersion, conf.FwVer);
                AssertClose(device.Clock.Now, conf.RTCResponseData.DtDevice);
            }
        }

        [Theory]
        [InlineData(40)]
        [InlineData(500)]
        public void CommeterReadDataMemoryReadsTheLinesUpToTheEmptyOnesSkippingTheConfiguration(int usedLines)
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceCommeter))
            {
                var device = (CommeterDevice)standIn.Device;
                for (int line = device.UsedLines; line < usedLines; line++)
                    Array.Fill(device.Eeprom, (byte)line, CommeterDevice.LineAddress(line), 16);
                device.UsedLines = usedLines;
                var data = JobRunner.RunOk<CommeterReadDataMemoryResponseData>(Ident(DevType.DeviceCommeter, standIn), OpType.OpReadDataMemory, null);
                byte[] expected = Enumerable.Range(0, usedLines).SelectMany(line => device.Eeprom.Skip(CommeterDevice.LineAddress(line)).Take(16)).ToArray();
                Assert.Equal(expected, data.Data);
            }
        }

        [Fact]
        public void CommeterEraseDataMemoryEmptiesTheMemory()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceCommeter))
            {
                var device = (CommeterDevice)standIn.Device;
                JobRunner.RunOk<OpResponseData>(Ident(DevType.DeviceCommeter, standIn), OpType.OpEraseDataMemory, null);
                // Erasing fills everything below the configuration block with 0xFF, and the block
                // keeps 0x1F at 0x1FF4.
                Assert.All(device.Eeprom.Take(CommeterDevice.CONF_ADDRESS), b => Assert.Equal(0xFF, b));
                Assert.Equal(0x1F, device.Eeprom[0x1FF4]);
                var (response, _) = JobRunner.Run(Ident(DevType.DeviceCommeter, standIn), OpType.OpReadDataMemory, null);
                Assert.Empty(((CommeterReadDataMemoryResponseData)response).Data);
            }
        }

        [Fact]
        public void CommeterWriteConfigurationWritesTheWritablePartThenErases()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceCommeter))
            {
                var device = (CommeterDevice)standIn.Device;
                // Used lines are copied before the job, which reads them and then deletes them;
                // the response must carry them, so the read comes first. Taking UsedLines * 16
                // bytes from address 0 works while all lines lie below the configuration block.
                byte[] memory = device.Eeprom.Take(device.UsedLines * 16).ToArray();
                byte[] conf = device.Eeprom.Skip(CommeterDevice.CONF_ADDRESS).Take(256).ToArray();
                conf[0x02] = 0x12;   // record interval
                conf[0xD0] = (byte)'X';   // description: read only
                var response = JobRunner.RunOk<CommeterWriteConfResponseData>(Ident(DevType.DeviceCommeter, standIn), OpType.OpWriteConfiguration,
                    new CommeterWriteConfRequestData { ConfData = conf, ReadMeasuredDataRequested = true, DeleteMeasuredDataRequested = true });
                Assert.Equal(memory, response.ReadDataMemoryResponseData.Data);
                // conf offsets map onto the block at 0x1F00: offset 0x02 lands at 0x1F02 and takes
                // the new interval, while offset 0xD0 is read-only and keeps 'C' at 0x1FD0.
                Assert.Equal(0x12, device.Eeprom[0x1F02]);
                Assert.Equal((byte)'C', device.Eeprom[0x1FD0]);
                // DeleteMeasuredDataRequested leaves no used lines.
                Assert.Equal(0, device.UsedLines);
            }
        }

        [Fact]
        public void CommeterReadCurrentDevStates()
        {
            using (StandIn standIn = JobRunner.StartStandIn(DevType.DeviceCommeter))
            {
                var device = (CommeterDevice)standIn.Device;
                var states = JobRunner.RunOk<CommeterReadCurrentDevStatesResponseData>(Ident(DevType.DeviceCommeter, standIn), OpType.OpReadCurrentDevStates, null);
                Assert.Equal(Melvitia.Configuration.Types.Commeter.RecordTypeCommeterEnum.Dn, states.RecordType);
                // Occupancy in percent with one decimal, built from whole per-mille: the integer
                // division truncates before the float division, so 1 used line of 3 gives 1000 / 3
                // = 333, then 33.3, compared to 3 decimal places.
                Assert.Equal(device.UsedLines * 1000 / CommeterDevice.DATA_LINES / 10f, states.MemOccupacy, 3);
                Assert.Equal(device.FirmwareVersion, states.FwVer);
            }
        }

    }

    /// <summary>
    /// Device autodetection over TCP against the device stand-in (a class of its own: the failing partial pings take the configured timeouts).
    /// </summary>
    public class StandInAutodetectTests
    {

        [Theory]
        [InlineData(DevType.DeviceRS485Logger)]
        [InlineData(DevType.DeviceCommeter)]
        [InlineData(DevType.DeviceSgxSensor)]
        [InlineData(DevType.DeviceMultilogger)]
        public void AutodetectPingNamesTheDeviceAndItsSerialNumber(DevType devType)
        {
            using (StandIn standIn = JobRunner.StartStandIn(devType, 23456789))
            {
                // The ident names DeviceUnknown and the job gets no request data; the last
                // argument is raised to 120000 because failing partial pings wait out their
                // timeouts.
                var (response, exception) = JobRunner.Run(new DeviceIdent(DevType.DeviceUnknown, new ConnectionIdentTCPIP("127.0.0.1", standIn.Port)),
                    OpType.OpAutodetectPing, null, 120000);
                Assert.Null(exception);
                DeviceIdent found = ((AutodetectPingResponseData)response).DevIdent;
                Assert.Equal(devType, found.DevType);
                Assert.Equal(23456789, found.SerialNumber);
            }
        }

        [Fact]
        public void AutodetectPingWithNothingAnsweringFails()
        {
            // Binding port 0 lets the system pick a free loopback port; stopping the listener
            // frees it, so nothing answers there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The list is limited to the Commeter; with no connection possible, the job must end
            // with UNKNOWN_CONNECTION_OR_DEVICE.
            Assert.Equal(DevCommErrorEnum.UNKNOWN_CONNECTION_OR_DEVICE, JobRunner.RunError(new DeviceIdent(DevType.DeviceUnknown, new ConnectionIdentTCPIP("127.0.0.1", port)),
                OpType.OpAutodetectPing, new AutodetectPingRequestData { OrderAndLimitList = new List<DevType> { DevType.DeviceCommeter } }));
        }
    }
}
