/*
 * Runs one device operation on its own thread, identified by an operation id, and reports its
 * progress and result to the shared Operations registry. Execute sets the order of work: it names
 * the thread, fetches and checks the operation's request data, runs DoBeforeBody (which by default
 * starts communication), and then runs the subclass Body unless the thread was terminated. Body
 * pushes Commands into the CmdsTable and waits until each one is done. Any exception on that path
 * is recorded as the operation's failure. Most registry helpers return Terminated so callers can
 * stop early, and they throw only when the operation is missing while the thread is still running.
 */
using System;
using System.Threading;
using Melvitia.Exceptions;
using Melvitia.Exceptions.Operation;
using Melvitia.CommService.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Threading;

namespace Melvitia.CommService.Logic.OperationThreads
{
    public abstract class OpThreadBase : ThreadWrapper
    {
        /// <summary>
        /// Request data that has passed the checks in GetRequestDataFromOp; it is set before
        /// DoBeforeBody and Body run, and subclasses cast it to the type that GetOpRequestDataType
        /// returns.
        /// </summary>
        protected OpRequestData requestData;
        public uint OperationId { get; private set; }
        protected CmdsTable CmdsTable { get; private set; }
        protected DeviceIdent DeviceIdent { get; private set; }
        /// <summary>
        /// Loads this operation's request data from the registry and accepts it only if it is null
        /// where nulls are allowed, or is of the expected type and passes its own Verify; otherwise
        /// it throws, and Execute records that as the operation's failure.
        /// </summary>
        private void GetRequestDataFromOp()
        {
            OpRequestData opRequestData;
            // The thread is already terminated, so requestData stays unset.
            if (GetOpRequestData(out opRequestData))
                return;
            if (opRequestData == null)
            {
                if (!CanOpRequestDataBeNull())
                    throw new InvalidCastException("Operation request data must not be null.");
            }
            else
            {
                // IsAssignableFrom accepts the declared type and any type derived from it.
                if (!GetOpRequestDataType().IsAssignableFrom(opRequestData.GetType()))
                    throw new InvalidCastException("Invalid type of operation request data.");
                opRequestData.Verify();
            }
            requestData = opRequestData;
        }

        /// <summary>
        /// Override to return true for operations that need no input data; with false, a null fails
        /// the operation.
        /// </summary>
        protected virtual bool CanOpRequestDataBeNull()
        {
            return false;
        }

        /// <summary>
        /// Override to narrow the accepted request data type; subclasses rely on this check before
        /// they cast requestData.
        /// </summary>
        protected virtual Type GetOpRequestDataType()
        {
            return typeof(OpRequestData);
        }

        public OpThreadBase(uint operationId, CmdsTable cmdsTable, DeviceIdent deviceIdent)
            : base()
        {
            OperationId = operationId;
            CmdsTable = cmdsTable;
            DeviceIdent = deviceIdent;
            // Called last, so OperationId, CmdsTable and DeviceIdent are already assigned when the
            // thread body reads them.
            Start();
        }

        protected abstract bool StartComm();

        protected override void Execute()
        {
            try
            {
                // For example, a GetThreadName of "XportReset" gives the thread name
                // "OpThd:XportReset".
                Thread.CurrentThread.Name = $"OpThd:{GetThreadName()}";
                GetRequestDataFromOp();
                DoBeforeBody();
                // DoBeforeBody terminates the thread when starting communication reports a stop,
                // so Body must not run.
                if (Terminated)
                    return;
                Body();
            }
            catch (Exception e)
            {
                try
                {
                    // Records the exception as the operation's result, with the operation set to
                    // done.
                    SetOpFailed(e);
                }
                catch (Exception ee)
                {
                    throw new NotImplementedException("OpThreadBase.Execute - Writing to error log not implemented yet!", ee);
                }
            }
        }

        protected abstract void Body();

        protected abstract string GetThreadName();

        protected virtual bool IsAutoStartCommNeeded()
        {
            return true;
        }
        /// <summary>
        /// Starts communication only when the subclass asks for it; a true result from StartComm
        /// means stop, so the thread is terminated.
        /// </summary>
        protected virtual void DoBeforeBody()
        {
            if (IsAutoStartCommNeeded())
                if (StartComm())
                    Terminate();
        }

        protected bool GetTerminated()
        {
            return Terminated;
        }
        protected bool WaitUntilCmdDoneWithSetErrorToOperation(Command cmd)
        {
            return WaitUntilCmdDoneWithSetErrorToOperation(cmd, true);
        }
        /// <summary>
        /// Pushes cmd and polls every 10 ms until it is done or the thread is terminated. A failed
        /// command records its CommException on the operation, and setToDone decides whether the
        /// operation is also marked done. A true result means the caller should stop: either the
        /// thread was terminated or the command failed.
        /// </summary>
        protected bool WaitUntilCmdDoneWithSetErrorToOperation(Command cmd, bool setToDone)
        {
            if (Terminated)
                return true;
            if (cmd.Request is CommunicationLibrary.Protocols.BeltevoProtocols.BeltevoProtocolRequest op)
            {
                OperationLog.Append(ServiceUtils.LogTypeEnum.DebugInfo, string.Format($"OpThreadBase.WaitUntilCmdDoneWithSetErrorToOperation: Push command 0x{op.Packet.CommandCode:x2}"));
            }
            // Gives subclasses a chance to attach handlers before the table can pick the command
            // up.
            DoStWithCmdBeforeCmdsTablePush(cmd);
            CmdsTable.Push(cmd);
            while ((!Terminated) && (cmd.State != CmdStateEnum.Done))
                cmd.waitHandle.Wait(10);
            if (cmd.Request is CommunicationLibrary.Protocols.BeltevoProtocols.BeltevoProtocolRequest op2)
            {
                OperationLog.Append(ServiceUtils.LogTypeEnum.DebugInfo, string.Format($"OpThreadBase.WaitUntilCmdDoneWithSetErrorToOperation: Done command 0x{op2.Packet.CommandCode:x2}"));
            }
            if (!cmd.SuccDone)
                SetOpFailed(cmd.CommException, setToDone);
            // After termination the command may still be queued, so it is taken out of the table.
            if (Terminated)
                CmdsTable.RemoveCmd(cmd);
            return Terminated || (!cmd.SuccDone);
        }

        /// <summary>
        /// Unlike the variant above, this waits until the command is done even after termination,
        /// and it leaves the operation's state untouched, so the caller must check cmd.SuccDone.
        /// </summary>
        protected void WaitUntilCmdDone(Command cmd)
        {
            if (cmd.Request is CommunicationLibrary.Protocols.BeltevoProtocols.BeltevoProtocolRequest op)
            {
                OperationLog.Append(ServiceUtils.LogTypeEnum.DebugInfo, string.Format($"OpThreadBase.WaitUntilCmdDone: Push command 0x{op.Packet.CommandCode:x2}"));
            }
            DoStWithCmdBeforeCmdsTablePush(cmd);
            CmdsTable.Push(cmd);
            while (cmd.State != CmdStateEnum.Done) // success or failure
                cmd.waitHandle.Wait(10);
            if (cmd.Request is CommunicationLibrary.Protocols.BeltevoProtocols.BeltevoProtocolRequest op2)
            {
                OperationLog.Append(ServiceUtils.LogTypeEnum.DebugInfo, string.Format($"OpThreadBase.WaitUntilCmdDone: Done command 0x{op2.Packet.CommandCode:x2}"));
            }
        }

        /// <summary>
        /// Hook that is empty by default; WebSensor2OpThread uses it to install a retry handler.
        /// </summary>
        protected virtual void DoStWithCmdBeforeCmdsTablePush(Command cmd)
        {
        }

        protected bool GetOpRequestData(out OpRequestData opRequestData)
        {
            // A missing operation is tolerated only once the thread is terminated; the return
            // value tells the caller whether to stop.
            if ((!Operations.Instance.GetOpRequestData(OperationId, out opRequestData)) && (!Terminated))
                throw new InvalidOperationException(EXCEPTION_MSG_OP_NOT_EXISTS_BUT_OPTHD_NOT_TERMINATED);
            return Terminated;
        }

        protected bool IsOpUndertakenBySuccessorOp(out bool isUndertaken)
        {
            if ((!Operations.Instance.IsOpUndertakenBySuccessorOp(OperationId,out isUndertaken)) && (!Terminated))
                throw new InvalidOperationException(EXCEPTION_MSG_OP_NOT_EXISTS_BUT_OPTHD_NOT_TERMINATED);
            return Terminated;
        }

        protected void CancelAllOpClients()
        {
            if ((!Operations.Instance.CancelAllOpClients(OperationId)) && (!Terminated))
                throw new InvalidOperationException(EXCEPTION_MSG_OP_NOT_EXISTS_BUT_OPTHD_NOT_TERMINATED);
        }


        const string EXCEPTION_MSG_OP_NOT_EXISTS_BUT_OPTHD_NOT_TERMINATED = "Operation does not exists but operation thread is not terminated.";

        protected bool SetOpProgressRatio(double ratio)
        {
            if ((!Operations.Instance.SetOpProgressRatio(OperationId, ratio)) && (!Terminated))
                throw new InvalidOperationException(EXCEPTION_MSG_OP_NOT_EXISTS_BUT_OPTHD_NOT_TERMINATED);
            return Terminated;
        }

        protected bool SetOpProgressPercent(double percent)
        {
            if ((!Operations.Instance.SetOpProgressPercent(OperationId, percent)) && (!Terminated))
                throw new InvalidOperationException(EXCEPTION_MSG_OP_NOT_EXISTS_BUT_OPTHD_NOT_TERMINATED);
            return Terminated;
        }

        protected bool SetOpFailed(Exception resultException)
        {
            return SetOpFailed(resultException, true);
        }
        /// <summary>
        /// setToDone false records the error but does not mark the operation done, so the thread
        /// can still go on.
        /// </summary>
        protected bool SetOpFailed(Exception resultException, bool setToDone)
        {
            if (!Operations.Instance.SetOpFailed(OperationId, resultException, setToDone) && (!Terminated))
                throw new InvalidOperationException(EXCEPTION_MSG_OP_NOT_EXISTS_BUT_OPTHD_NOT_TERMINATED);
            return Terminated;
        }

        /// <summary>
        /// opFailed reports whether the operation was in the failed state; the return value is
        /// Terminated, as in the other helpers.
        /// </summary>
        protected bool SetOpToDoneIfOpInFailedState(out bool opFailed)
        {
            if (!Operations.Instance.SetFailedOpToDone(OperationId, out opFailed) && (!Terminated))
                throw new InvalidOperationException(EXCEPTION_MSG_OP_NOT_EXISTS_BUT_OPTHD_NOT_TERMINATED);
            return Terminated;
        }

        /// <summary>
        /// The same as above, but the caller gets no failed flag.
        /// </summary>
        protected bool SetFailedOpToDone()
        {
            bool opFailed;
            return SetOpToDoneIfOpInFailedState(out opFailed);

        }

        protected void SetOpSuccDone(OpResponseData responseData)
        {
            if (!Operations.Instance.SetOpSuccDone(OperationId, responseData) && (!Terminated))
                throw new InvalidOperationException(EXCEPTION_MSG_OP_NOT_EXISTS_BUT_OPTHD_NOT_TERMINATED);
        }

        /// <summary>
        /// Completes the operation successfully with no response data.
        /// </summary>
        protected void SetOpSuccDone()
        {
            SetOpSuccDone(null);
        }
    }
}
