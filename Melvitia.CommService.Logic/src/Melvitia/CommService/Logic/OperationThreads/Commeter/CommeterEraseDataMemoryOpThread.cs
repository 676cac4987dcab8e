/*
 * Sends the erase-data-memory command (code 0x07) to a Commeter device and, while waiting for its
 * answer, runs a background thread that moves the operation's progress forward by elapsed time.
 * The expected duration is the configured second-response char-to-char timeout for the device's
 * physical layer. Body reads that timeout and calls the static EraseDataMemory, which other
 * operations can call with their own delegates, progress bounds and setOpToDone flag. The caller
 * and the helper thread share one parameter object. The finally block sets its Terminated flag and
 * joins the thread, so progress reporting stops before the method returns, even when the command
 * fails or throws.
 */
using System;
using System.Threading;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommService.Logic.OperationThreads.Common;

namespace Melvitia.CommService.Logic.OperationThreads.Commeter
{
    internal class CommeterEraseDataMemoryOpThread : CommeterOpThread
    {
        /// <summary>
        /// Shared by the caller and the progress thread: the caller writes Terminated in its
        /// finally block, and the thread checks it every 200 ms.
        /// </summary>
        private class DeletingProgressThreadPar
        {
            public bool Terminated { get; set; }
            public SetOpProgressRatioDelegate SetOpProgressRatio { get; set; }
            public ProgressBounds ProgressBounds { get; set; }
            public Double DurationInMs { get; set; }
        }

        public CommeterEraseDataMemoryOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "CommeterEraseDataMemory";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {
            // A true result from EraseDataMemory returns at once without SetOpSuccDone; the
            // configured timeout becomes the progress duration in milliseconds.
            if (EraseDataMemory(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, SetOpProgressRatio, new ProgressBounds(),
                true, (CommunicationConf.Instance.GetCommeterProtocolConfiguration(DeviceIdent.ConnIdent.PhysicalLayer)
                    as CommeterProtocolConfiguration).EraseDataMem2ndResponseFirstCharToCharTimeout))
            {
                return;
            }

            SetOpSuccDone();
        }

        // within Body method: Erase DataMemory
        public static bool EraseDataMemory(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdDelegate createCmd, SetOpProgressRatioDelegate setOpProgressRatio, ProgressBounds progressBounds,
            bool setOpToDone, int eraseDataMem2ndResponseFirstCharToCharTimeout)
        {
            // Every 200 ms the thread maps elapsed/duration into the bounds. For example, with a
            // 10000 ms duration and default 0..1 bounds, 2000 ms elapsed reports 0.2. Exceptions
            // inside the thread are caught and dropped, so a failing progress callback only stops
            // the progress updates.
            Thread deletingProgressThread = new Thread((o) =>
                {
                    try
                    {
                        DeletingProgressThreadPar par = (DeletingProgressThreadPar)o;

                        DateTime dtStart = DateTime.UtcNow;
                        double durationElapsed = 0.0;
                        // The loop ends when the caller sets Terminated or when the elapsed time
                        // has passed the duration, whichever comes first.
                        while (!par.Terminated && durationElapsed <= par.DurationInMs)
                        {
                            Thread.Sleep(200);
                            durationElapsed = (DateTime.UtcNow - dtStart).TotalMilliseconds;
                            par.SetOpProgressRatio(par.ProgressBounds.TransformRatioToBounds(durationElapsed /
                                par.DurationInMs));
                        }
                    }
                    catch
                    {
                    }
                }
            );

            DeletingProgressThreadPar deletingProgressThreadPar = new DeletingProgressThreadPar()
                {
                    Terminated = false,
                    SetOpProgressRatio = setOpProgressRatio,
                    ProgressBounds = progressBounds,
                    DurationInMs = eraseDataMem2ndResponseFirstCharToCharTimeout
                };

            // The thread is started before the command is sent, so progress runs for the whole
            // wait.
            deletingProgressThread.Start(deletingProgressThreadPar);

            try
            {
                Command cmd = createCmd(0x07);

                // A true result from the wait delegate is passed straight up to the caller.
                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                {
                    return true;
                }
            }
            finally
            {
                // The flag must be set before Join, otherwise Join would block until the full
                // timeout had run out.
                deletingProgressThreadPar.Terminated = true;
                deletingProgressThread.Join();
            }

            return false;
        }
    }
}
