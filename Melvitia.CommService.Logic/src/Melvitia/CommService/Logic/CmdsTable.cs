using System;
using System.Collections.Generic;
using System.Linq;

namespace Melvitia.CommService.Logic
{
  // in fact this class is not thread safe ... it is thread safe only for this cases:
  // one thread calls Push, second thread calls Pop at the same moment
  public class CmdsTable
  {
    /// <summary>
    /// Commands are kept in insertion order, and Pop always takes the oldest one, so the table
    /// works as a FIFO queue.
    /// </summary>
    List<Command> table; //!< shared memory
    object lockTable;

    public System.Threading.AutoResetEvent waitHandle = new System.Threading.AutoResetEvent(false); //!< Shared trigger, notify commuinication thread that a new command has been inserted.


        public CmdsTable()
    {
      this.table = new List<Command>();
      this.lockTable = new object();
    }

    /// <summary>
    /// Accepts only commands still in the Requested state, and at most one queued command per
    /// OperationId. An operation thread must wait for its previous command to be popped before
    /// pushing the next one.
    /// </summary>
    public void Push(Command cmd)
    {
      lock (lockTable)
      {
        if (cmd.State != CmdStateEnum.Requested)
          throw new InvalidOperationException("When pushing command into CmdsTable.table the command must be in CmdStateEnum.Requested state");

        if ((from c in table where c.OperationId == cmd.OperationId select c).Any())
          throw new InvalidOperationException("Operation threads must push commands into CmdsTable serially (one by one). There can not be more commands from one operation threads in CmdsTable.table");

        table.Add(cmd);
      }
      // Set is called after the lock is released. The AutoResetEvent wakes a single waiting
      // communication thread, which then polls the table.
      waitHandle.Set();
    }

    /// <summary>
    /// Returns null when the table is empty. The command is removed and moved to InProgress under
    /// the same lock, so a popped command can never be popped twice.
    /// </summary>
    public Command Pop()
    {
      lock (lockTable)
      {
        Command c = table.FirstOrDefault();
        if (c != null)
        {
          table.RemoveAt(0);
          c.State = CmdStateEnum.InProgress;
        }

        return c;
      }
    }

    /// <summary>
    /// Returns false when the command is not queued, for example because it has already been
    /// popped.
    /// </summary>
    public bool RemoveCmd(Command cmd)
    {
      lock (lockTable)
      {
        return table.Remove(cmd);
      }
    }

    /// <summary>
    /// Removed commands stay in the Requested state, and their waitHandle is not set here.
    /// </summary>
    public void RemoveAllCmds()
    {
      lock (lockTable)
      {
        table.Clear();
      }
    }
  }
}
