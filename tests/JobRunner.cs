using System;
using System.Threading;
using DeviceStandIn;
using Melvitia.CommService.Common;
using Melvitia.CommService.Logic;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using Xunit;

namespace Melvitia.Tests
{
    /// <summary>
    /// Runs a job as the program does: a device stand-in on a free loopback port, the operation queued through
    /// Operations.AddOp with the real ManagerThread (started, never terminated: it is process-wide), then waited for.
    /// </summary>
    internal static class JobRunner
    {
        public static StandIn StartStandIn(DevType devType, int serialNumber = 12345678)
        {
            return new StandIn(devType, 0, serialNumber);
        }

        /// <summary>
        /// Queues the operation, waits until it is done and frees its client (so the next op on the connection may start).
        /// </summary>
        public static (OpResponseData Response, Exception Exception) Run(DeviceIdent devIdent, OpType opType, OpRequestData requestData, int timeoutMs = 30000)
        {
            // Called before every AddOp so that whichever test runs first has the manager thread
            // running.
            ManagerThread.Instance.Start();
            // A true return hands the result back at once. No ticket is polled or cancelled in
            // that case.
            if (Operations.Instance.AddOp(devIdent, opType, requestData, 600, out uint ticket, out OpResponseData response, out Exception exception))
                return (response, exception);
            int start = Environment.TickCount;
            while (!Operations.Instance.IsOpDone(ticket, out double _))
            {
                // The subtraction stays right across the wrap of TickCount under unchecked
                // arithmetic. For example, start = int.MaxValue - 10 and now = int.MinValue + 5
                // give 16 ms.
                if (Environment.TickCount - start > timeoutMs)
                    throw new TimeoutException(opType + " not done within " + timeoutMs + " ms");
                Thread.Sleep(20);
            }
            Operations.Instance.GetOpResult(ticket, out response, out exception);
            Operations.Instance.CancelClient(ticket);
            return (response, exception);
        }

        /// <summary>
        /// Runs the job and returns its response data, failing on an exception.
        /// </summary>
        public static T RunOk<T>(DeviceIdent devIdent, OpType opType, OpRequestData requestData = null, int timeoutMs = 30000) where T : OpResponseData
        {
            var (response, exception) = Run(devIdent, opType, requestData, timeoutMs);
            Assert.Null(exception);
            return (T)response;
        }

        /// <summary>
        /// Runs the job that must fail with a DevCommException and returns its error.
        /// </summary>
        public static DevCommErrorEnum RunError(DeviceIdent devIdent, OpType opType, OpRequestData requestData = null, int timeoutMs = 30000)
        {
            return Error(Run(devIdent, opType, requestData, timeoutMs).Exception);
        }

        public static DevCommErrorEnum Error(Exception exception)
        {
            // Fails on null as well as on any other exception type. Derived exception types fail
            // too.
            return Assert.IsType<DevCommException>(exception).Error;
        }
    }
}
