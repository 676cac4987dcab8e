namespace Melvitia.CommService.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Melvitia.CommService.Common;
    using Melvitia.CommunicationLibrary.DeviceIdentification;
    using Melvitia.Threading;

    /// <summary>
    /// Singleton background thread: it binds waiting operations to interface managers, releases
    /// operations nobody waits for and applies client timeouts, polling roughly every 20 ms.
    /// </summary>
    public class ManagerThread : ThreadWrapper
    {
        private static object oLock = new object();
        /// <summary>
        /// Volatile so the reference assigned inside the lock is seen by threads that test it
        /// without locking.
        /// </summary>
        private static volatile ManagerThread instance;
        private List<IntfManager> intfMgrs;
        private bool started;

        public static ManagerThread Instance
            {
                get
                {
                    // Double-checked: the lock is taken only while no instance exists, and the
                    // second test stops two racing callers from both constructing one.
                    if (instance == null)
                        {
                            lock (oLock)
                                {
                                    if (instance == null)
                                        {
                                            instance = new ManagerThread();
                                        }
                                }
                        }
                    return instance;
                }
            }

        #region construction, destruction (construct as private)

        /// <summary>
        /// Private so Instance is the only way to obtain the thread; IsBackground keeps it from
        /// holding the process open.
        /// </summary>
        private ManagerThread()
            {
                intfMgrs = new List<IntfManager>();
                this.started = false;
                this.IsBackground = true;
            }

        #endregion

        #region Public, protected methods

        public override void Start()
            {
                // The started flag makes repeated Start calls no-ops, so base.Start runs at most
                // once.
                lock (this)
                    {
                        if (!started)
                            {
                                base.Start();
                                started = true;
                            }
                    }
            }

        /// <summary>
        /// Main execution function of thread.
        /// </summary>
        protected override void Execute()
            {
                Thread.CurrentThread.Name = "Manager thread";
                bool terminated = false;

                // The loop ends only when termination is requested and the previous pass saw no
                // interface managers and an empty operation table. After termination is requested
                // it keeps cancelling until both are empty.
                while (!Terminated || !terminated)
                    {
                        // Have to clear DB threadIndications.
                        // Fix of: Ticket 209 Fail by PHYS communication open kills also all communication about NET port --> confirmed by prototype
                        foreach (var intfMgr in intfMgrs)
                            {
                                intfMgr.ClearAllPossible();
                            }

                        // Remove finalized interface managers
                        intfMgrs.RemoveAll(x => x.Finalized);

                        //** block begins: (After remove!)
                        Thread.Sleep(1);    // Protection for SQLsqlCommand locks.

                        //********************************************************
                        //*** Try to bind waiting operations to device managers ***
                        //********************************************************
                        if (!Terminated)
                            {
                                // Must be paired with ReleaseLock in finally; the binding queries
                                // are lazy and are enumerated only while this lock is held.
                                OpTableType ot = Operations.Instance.GetOpTableAndLock();
                                try
                                    {
                                        // 0. add new managers from operations with no manager.
                                        foreach (var diOp in ot.Values.Where(op => op.State == OpState.StartRequested).Select(op => op.DeviceIdent.ConnIdent)
                                                     // Ensure we wont add multiple operations on one intf
                                                     .Distinct(new IntfEqualityComparer())
                                                     // Operations without manager
                                                     .Where(conn => !intfMgrs.Where(intf => intf.ConnIdent.EqualsIntf(conn)).Any()))
                                            {
                                                // Distinct with IntfEqualityComparer limits this
                                                // pass to one new manager per interface, even when
                                                // several StartRequested operations share it.
                                                intfMgrs.Add(new IntfManager(diOp));
                                            }

                                        // 1. Find "already state changed" operations and device identifications without device managers (for each distinct device) and append them.
                                        var bindOp = ot.Values.Where(op => op.State == OpState.StartRequested)     // 2.         Q: Z operací, které čekají na jejich zahájení ...
                                                       // ensure equality by IntfEqualityComparer has to be place  Distinct BEFORE Join ( later, it will lose order of operation argument from OT )
                                            .Join(intfMgrs, a => a.DeviceIdent.ConnIdent, b => b.ConnIdent, (a, b) => new { Op = a, Intf = b }, new IntfEqualityComparer());

                                        // 4. go through binded operation and managers and call intfManager.InsertOperation(op) 
                                        //    over each binded
                                        foreach (var bind in bindOp.Select(bind => bind))
                                            {
                                                // An operation whose manager is finalizing is left
                                                // in StartRequested and is offered again on a later
                                                // pass.
                                                if (!bind.Intf.Finalizing)
                                                    {
                                                        try
                                                            {
                                                                bind.Intf.InsertOperation(bind.Op);
                                                            }
                                                        catch (Exception exception)
                                                            {
                                                                // A failing InsertOperation fails only this
                                                                // operation (SetOpFailed also moves it to Done); the
                                                                // other bindings still run.
                                                                bind.Op.SetOpFailed(exception);
                                                            }
                                                    }
                                            }
                                    }
                                finally
                                    {
                                        ot = null;

                                        // Release operation list semaphore
                                        Operations.Instance.ReleaseLock();
                                    }
                            }

                        //***********************************************************
                        //*** Unbind leaved operations and terminate device manger***
                        //***********************************************************
                        Thread.Sleep(1);    // Protection for SQLsqlCommand locks.
                        // Operation and client tables are locked together so the "no client" test
                        // sees both in one consistent state.
                        Operations.Instance.GetTablesAndLock(out OpTableType opTable, out ClientTableType cliTable);
                        try
                            {
                                // Operations that no client references, each paired with its
                                // interface manager. DefaultIfEmpty yields a null Intf when no
                                // manager matches the interface, so such operations are still
                                // visited.
                                IEnumerable<OpIntfPair<Operation, IntfManager>> itemsWithNoClient =
                                    opTable.Values
                                    .Where(op => !cliTable.Values.Where(client => client.OperationId == op.OperationId).Any())
                                    .SelectMany(op => intfMgrs.Where(x => new IntfEqualityComparer().Equals(op.DeviceIdent.ConnIdent, x.ConnIdent)).DefaultIfEmpty(), (op, intf) => new OpIntfPair<Operation, IntfManager>(op, intf));

                                // Release and remove clients with no longer existing operation or operation with no longer existing manager
                                List<uint> cliTableReleaseRemove = new List<uint>();
                                // Release when no manager runs the operation any more, or when
                                // cancelling this device and op type is allowed. A live operation
                                // listed in DevOpCancelationForbiden is kept until it ends. IDs
                                // are only collected here and released after the lazy query has
                                // been enumerated.
                                foreach (var item in itemsWithNoClient)
                                    {
                                        // **** If opaque plugin run and operation terminated => release and remove client
                                        if (!(item.Intf != null && item.Intf.IsOpAlive(item.Op.OperationId)) ||
                                            // add to release list only if there is no operation ongoing that CAN NOT BE CANCELED ( and at the same time is canceled ) !!!
                                            // If there is such and operation, we will be waiting to end AND commit operation table changes. In this time intfManager thread(s) can 
                                            // obtain opTable semaphore (maybe many) and thus percentage of program execution will be much worse.
                                            !Operations.DevOpCancelationForbiden.Where(f => f.DevType == item.Op.DeviceIdent.DevType && f.OpType == item.Op.OpType).Any())
                                            {
                                                if (item.Intf != null)
                                                    {
                                                        item.Intf.TerminateOpThreadIfExists(item.Op.OperationId);   // Terminate thread that cannot be canceled
                                                    }
                                                cliTableReleaseRemove.Add(item.Op.OperationId);
                                            }
                                    }
                                foreach (var ct in cliTableReleaseRemove)
                                    {
                                        Operations.Instance.ReleaseOp(ct);  // Use targeted API 
                                    }
                            }
                        finally
                            {
                                opTable = null;
                                cliTable = null;
                                // Release lock
                                Operations.Instance.ReleaseLock();
                            }


                        //**************************************************************
                        //*** Cancel clients due to timeout  on "any first" operation ***
                        //**************************************************************
                        Thread.Sleep(1);    // Protection for SQLsqlCommand locks.
                        // Runs outside the table lock taken above.
                        Operations.Instance.CancelClientsDueToTimeout();

                        // until all are terminated
                        Thread.Sleep(1);    // Protection for SQLsqlCommand locks.
                        OpTableType ot2;
                        ClientTableType cliTable2;
                        Operations.Instance.GetTablesAndLock(out ot2, out cliTable2);
                        try
                            {
                                // True only when no manager remains and the operation table is
                                // empty; this drives the loop exit.
                                terminated = !(intfMgrs.Any() || ot2.Any());
                            }
                        finally
                            {
                                ot2 = null;
                                cliTable2 = null;
                                Operations.Instance.ReleaseLock();
                            }

                        //******************************
                        //*** Check if terminated ***
                        //******************************
                        Thread.Sleep(1);    // Protection for SQLsqlCommand locks.
                        if (Terminated)
                            {
                                // Repeated on every pass after termination is requested; the
                                // binding section is skipped then, so no new managers are created.
                                Operations.Instance.CancelAll();
                            }

                        // Full sleep (20 ms)
                        Thread.Sleep(20);
                    }
            }

        #endregion
    }
}
