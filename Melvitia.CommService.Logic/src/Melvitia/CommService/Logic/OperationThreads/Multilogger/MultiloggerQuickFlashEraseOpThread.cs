/*
 * Runs a quick erase of the Multilogger's flash while the device is held in the
 * PrepareDuringRecordWithTimesync SetupAct mode. The erase is one memory-reading-group command
 * with a four-zero-byte sub-address and no data. If it succeeds, the SetupAct mode is left in
 * place; otherwise it is cancelled. Success is reported only when the operation did not fail and
 * the thread was not terminated.
 */
using System;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
    /// <summary>
    /// Operace pro provedeni rychleho erase pameti v MultiLoggeru
    /// </summary>
    public class MultiloggerQuickFlashEraseOpThread : MultiloggerSetupActKeeperOpThread
    {
        public MultiloggerQuickFlashEraseOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "QuickFlashErase";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        /// <summary>
        /// StartSetupActKeeping is outside the try block, so a failure there returns without any
        /// cancel.
        /// </summary>
        protected override void Body()
        {
            /* udrzovani registru SetupAct */
            if (StartSetupActKeeping(SetupActEnum.PrepareDuringRecordWithTimesync))
                return;

            bool isSetupActKeepingSucceeded = false;
            bool opInFailedState = false;

            try
            {
                /* prikaz k erase */
                Command cmd = CreateCmdForOkResponse((byte)(MultiloggerProtocolCommandCodeEnum.FlashQuickErase), new byte[4], new byte[0], MultiloggerProtocolCmdGroupEnum.MemReading);

                /* pokud se nepodarilo o tom ani komunikovat, tak ukoncim cely thread */
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                    return;

                /* SetupAct keeping is successfully finished, no more necessity to cancel it (in Finally block)! */
                isSetupActKeepingSucceeded = true;
            }
            catch (Exception e)
            {
                SetOpFailed(e, false);
            }
            finally
            {
                try
                {
                    // Cancelling runs only when the erase did not complete, which includes the
                    // early return after a failed wait and any exception caught above.
                    if (!isSetupActKeepingSucceeded)
                    {
                        /* zruseni konfigurace u multiloggeru */
                        CancelSetupActKeeping();
                    }
                }
                catch (Exception e)
                {
                    SetOpFailed(e, false);
                }
                finally
                {
                    SetOpToDoneIfOpInFailedState(out opInFailedState);
                }
            }

            // Reads the state set in the finally block. A return inside the try leaves the method
            // after the finally steps, before this line.
            if (opInFailedState || Terminated)
                return;

            SetOpSuccDone();
        }
    }
}
