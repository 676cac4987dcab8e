/*
 * Checks the admission rules of Operations.AddOp and that the ManagerThread starts a working op
 * thread for each device/op pair in a fixed table, without any device ever answering. Add and
 * AddRefused start the process-wide ManagerThread, then call AddOp: Add expects the op to be
 * queued and returns its ticket, while AddRefused expects AddOp to throw an OperationException and
 * returns its error code. Queued ops are polled with IsOpDone, read with GetOpResult and released
 * with CancelClient, in the same order JobRunner uses, so the table does not keep holding their
 * devices.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Logic;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.Operation;
using Xunit;

namespace Melvitia.Tests
{
    /// <summary>
    /// Rules of Operations.AddOp and the start of op threads by the ManagerThread.
    /// Each test uses its own serial port names that do not exist, so no op reaches a device and tests do not share interfaces.
    /// </summary>
    public class LogicTests
    {
        /// <summary>
        /// Shared by every test in the process and bumped with Interlocked, so each device from
        /// NewDevice gets its own name, /dev/ttyLogicTest1, /dev/ttyLogicTest2 and so on, even when
        /// tests run in parallel.
        /// </summary>
        private static int portNo;

        private static DeviceIdent NewDevice(DevType devType)
        {
            return new DeviceIdent(devType, new ConnectionIdentSerialPort("/dev/ttyLogicTest" + Interlocked.Increment(ref portNo), 9600));
        }

        /// <summary>
        /// AddOp returning false means the op was queued rather than answered at once (on true,
        /// JobRunner takes the immediate response and exception instead), so this asserts that
        /// nothing was decided synchronously; the out ticket is what IsOpDone, GetOpResult and
        /// CancelClient take later.
        /// </summary>
        private static uint Add(DeviceIdent dev, OpType opType, OpRequestData requestData = null)
        {
            ManagerThread.Instance.Start();
            Assert.False(Operations.Instance.AddOp(dev, opType, requestData, 60, out uint ticket, out OpResponseData _, out Exception _));
            return ticket;
        }

        /// <summary>
        /// A refusal comes as an OperationException thrown by AddOp itself, so the refused op
        /// leaves no ticket to poll or cancel; the test sees only the exception's Error.
        /// </summary>
        private static OperationErrorEnum AddRefused(DeviceIdent dev, OpType opType, OpRequestData requestData = null)
        {
            ManagerThread.Instance.Start();
            return Assert.Throws<OperationException>(() => Operations.Instance.AddOp(dev, opType, requestData, 60, out uint _, out OpResponseData _, out Exception _)).Error;
        }

        /// <summary>
        /// The (DevType, OpType) pairs that IntfManager.CreateOpThd dispatches.
        /// </summary>
        public static IEnumerable<object[]> DispatchedPairs()
        {
            // Device types map to the op types they accept. DeviceSgxSensor and DeviceLoraSensor
            // share one list, and DeviceMspBootloader and DeviceFlashMonitor accept only
            // OpMspBootloaderUpgradeFw. A pair missing here is simply not tested, so this table
            // has to follow the dispatch in IntfManager.CreateOpThd.
            var pairs = new Dictionary<DevType, OpType[]>
            {
                { DevType.DeviceMultilogger, new[] { OpType.OpPing, OpType.OpReadConfiguration, OpType.OpReadCurrentMeasuredData, OpType.OpReadDataMemory,
                    OpType.OpKeepEditConfFromPcMode, OpType.OpWriteConfiguration, OpType.OpReadRTC, OpType.OpWriteRTC, OpType.OpClearCounterAndMinMaxValues,
                    OpType.OpDeactAlarms, OpType.OpReadCurrentDevStates, OpType.OpQuickFlashErase, OpType.OpReadMinMaxTimeMarks, OpType.OpMultiloggerSetSupplyRegisters,
                    OpType.OpMultiloggerEnterServiceMode, OpType.OpMultiloggerReset, OpType.OpMultiloggerReadEEPROMDigiSond, OpType.OpMultiloggerWriteEEPROMDigiSond } },
                { DevType.DeviceRS485Logger, new[] { OpType.OpPing, OpType.OpReadConfiguration, OpType.OpWriteConfiguration, OpType.OpReadDataMemory, OpType.OpReadRTC,
                    OpType.OpWriteRTC, OpType.OpEraseDataMemory, OpType.OpReadCurrentDevStates, OpType.OpReadCurrentMeasuredData, OpType.OpClearCounterAndMinMaxValues,
                    OpType.OpRSLoggerSetBaterryExchange, OpType.OpRSLoggerReset } },
                { DevType.DeviceCommeter, new[] { OpType.OpPing, OpType.OpReadRTC, OpType.OpWriteRTC, OpType.OpReadConfiguration, OpType.OpReadDataMemory,
                    OpType.OpEraseDataMemory, OpType.OpWriteConfiguration, OpType.OpReadCurrentDevStates } },
                { DevType.DeviceXPort, new[] { OpType.OpReadConfiguration, OpType.OpWriteConfiguration, OpType.OpXportReset } },
                { DevType.DeviceULogger, new[] { OpType.OpPing, OpType.OpReadCurrentDevStates, OpType.OpReadRTC, OpType.OpReadConfiguration, OpType.OpReadDataMemory,
                    OpType.OpWriteRTC, OpType.OpKeepEditConfFromPcMode, OpType.OpWriteConfiguration, OpType.OpQuickFlashErase, OpType.OpReadCurrentMeasuredData,
                    OpType.OpDeactAlarms, OpType.OpClearCounterAndMinMaxValues, OpType.OpControlDevice, OpType.OpRSLoggerServiceRead, OpType.OpRSLoggerServiceWrite,
                    OpType.OpReadRawData, OpType.OpULoggerEnterServiceMode, OpType.OpULoggerFlashErase, OpType.OpULoggerLogin } },
                { DevType.DeviceUnknown, new[] { OpType.OpAutodetectPing } },
                { DevType.DeviceMspBootloader, new[] { OpType.OpMspBootloaderUpgradeFw } },
                { DevType.DeviceSgxSensor, new[] { OpType.OpPing, OpType.OpReadConfiguration, OpType.OpWriteConfiguration, OpType.OpSgxSensorEnterService,
                    OpType.OpSgxSensorReset, OpType.OpReadRawData, OpType.OpSgxSensorServiceRead, OpType.OpSgxSensorServiceWrite, OpType.OpReadCurrentMeasuredData } },
                { DevType.DeviceLoraSensor, new[] { OpType.OpPing, OpType.OpReadConfiguration, OpType.OpWriteConfiguration, OpType.OpSgxSensorEnterService,
                    OpType.OpSgxSensorReset, OpType.OpReadRawData, OpType.OpSgxSensorServiceRead, OpType.OpSgxSensorServiceWrite, OpType.OpReadCurrentMeasuredData } },
                { DevType.DeviceFlashMonitor, new[] { OpType.OpMspBootloaderUpgradeFw } },
                { DevType.DeviceWS2, new[] { OpType.OpPing, OpType.OpReadCurrentMeasuredData, OpType.OpReadCurrentDevStates, OpType.OpWs2Login, OpType.OpReadConfiguration } },
            };
            // Flattens the table into rows of { DevType, OpType }, the row shape xUnit member data
            // uses; the test below enumerates it directly and casts each row back.
            foreach (var pair in pairs)
                foreach (var opType in pair.Value)
                    yield return new object[] { pair.Key, opType };
        }

        [Fact]
        public void DispatchedPairsAreAcceptedAndTheirOpThreadsRun()
        {
            var tickets = new List<(DevType DevType, OpType OpType, uint Ticket)>();
            // Each pair gets a fresh device, so no pair is refused as ConcurentOpInProgress while
            // an earlier pair's ticket still holds the same interface.
            foreach (var pair in DispatchedPairs())
            {
                var devType = (DevType)pair[0];
                var opType = (OpType)pair[1];
                if (opType == OpType.OpWriteConfiguration && (devType == DevType.DeviceMultilogger || devType == DevType.DeviceULogger))
                    continue; // chained after OpKeepEditConfFromPcMode: see ChainedWriteWithoutAncestorIsRefused
                tickets.Add((devType, opType, Add(NewDevice(devType), opType)));
            }

            // The op thread of each op ends it (no request data or no device): Done with an exception that is not CreateOpThd's NotImplementedException.
            foreach (var t in tickets)
            {
                // The 60 s deadline is per ticket and starts only when waiting for that ticket
                // begins; ops queued earlier may already be done by then.
                var deadline = DateTime.UtcNow.AddSeconds(60);
                while (!Operations.Instance.IsOpDone(t.Ticket, out double _) && DateTime.UtcNow < deadline)
                    Thread.Sleep(20);
                Assert.True(Operations.Instance.IsOpDone(t.Ticket, out double _), $"{t.DevType} {t.OpType} not done");
                Operations.Instance.GetOpResult(t.Ticket, out OpResponseData _, out Exception e);
                // e may be null or any other exception; only NotImplementedException fails the
                // test.
                Assert.False(e is NotImplementedException, $"{t.DevType} {t.OpType}: {e}");
                // Releases the ticket's client, as JobRunner does after each op, so finished ops
                // do not keep their devices in the table.
                Operations.Instance.CancelClient(t.Ticket);
            }
        }

        [Fact]
        public void UnsupportedPairIsRefused()
        {
            // DeviceXPort's list in DispatchedPairs has no OpPing, so AddOp refuses the pair
            // before queuing anything.
            Assert.Equal(OperationErrorEnum.OperationNotSupported, AddRefused(NewDevice(DevType.DeviceXPort), OpType.OpPing));
        }

        [Fact]
        public void SecondOpOnBusyDeviceIsRefused()
        {
            var dev = NewDevice(DevType.DeviceRS485Logger);
            // This ticket holds the device until CancelClient below, whether or not the ping has
            // finished, so the refusal does not depend on timing.
            uint ticket = Add(dev, OpType.OpPing);
            Assert.Equal(OperationErrorEnum.ConcurentOpInProgress, AddRefused(dev, OpType.OpReadRTC));
            Operations.Instance.CancelClient(ticket);
        }

        [Fact]
        public void ChainedWriteWithoutAncestorIsRefused()
        {
            // A plain OpRequestData is not a chain successor type, so the ULogger write is refused
            // for its request data; the Multilogger write has the right type but names ticket
            // uint.MaxValue, which no op holds here.
            Assert.Equal(OperationErrorEnum.InvalidOpChainSuccessorRequestData, AddRefused(NewDevice(DevType.DeviceULogger), OpType.OpWriteConfiguration, new OpRequestData()));
            Assert.Equal(OperationErrorEnum.OptChainAncestorMissing, AddRefused(NewDevice(DevType.DeviceMultilogger), OpType.OpWriteConfiguration,
                new MultiloggerWriteConfRequestData { AncestorTicket = uint.MaxValue }));
        }

        [Fact]
        public void ChainedWriteAfterFailedKeepEditConfIsRefused()
        {
            // The write may join the device of its OpKeepEditConfFromPcMode ancestor (which stays in the table), but only after the ancestor succeeded.
            var dev = NewDevice(DevType.DeviceMultilogger);
            // The keep op cannot reach a device on a port name that does not exist, so it ends
            // failed, which the refusal below reports as OpChainAncestorFailed rather than
            // ConcurentOpInProgress.
            uint ancestorTicket = Add(dev, OpType.OpKeepEditConfFromPcMode);
            while (!Operations.Instance.IsOpDone(ancestorTicket, out double _))
                Thread.Sleep(20);
            Assert.Equal(OperationErrorEnum.OpChainAncestorFailed, AddRefused(dev, OpType.OpWriteConfiguration,
                new MultiloggerWriteConfRequestData { AncestorTicket = ancestorTicket }));
            // Only now is the failed ancestor released; until then its device stays taken.
            Operations.Instance.CancelClient(ancestorTicket);
        }
    }
}
