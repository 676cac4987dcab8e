/*
 * Runs the single consumer of a CmdsTable for one connection. On each cycle it pops the oldest
 * command, sends it through a CommunicationLibrary.Controller built for the ConnectionIdent and/or
 * runs the command's tightly coupled handler, then marks the command Done and signals its waiter.
 * The thread starts from its own constructor, names itself when initialized, and closes the
 * controller when finalized, logging any failure to close.
 */
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Threading;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Melvitia.CommService.Logic
{
	public class CommThread : CyclusThread
	{
		private CmdsTable cmdsTable;
		private CommunicationLibrary.Controller commCtrl;

		public CommThread(CommunicationLibrary.DeviceIdentification.ConnectionIdent connIdent, CmdsTable cmdsTable) :
			base()
		{
			this.cmdsTable = cmdsTable;

			this.commCtrl = new CommunicationLibrary.Controller(connIdent, CommunicationConf.Instance);

			// Start comes last, after cmdsTable and commCtrl are assigned, because Body and
			// InitializeBody use both.
			this.Start();
		}

		protected override void InitializeBody()
		{
			Thread.CurrentThread.Name = string.Format("Communication thread: {0}", commCtrl.ConnIntfToString());
		}

		protected override void FinalizeBody()
		{
			try
			{
				commCtrl.Close();
			}
			catch (Exception e)
			{
				CommunicationLibrary.CommunicationLog.Append(ServiceUtils.LogTypeEnum.Error, string.Format("Failed to close communication with device" + Environment.NewLine + "{0}", new Exceptions.ExcExplorer(e).UserMessageWithAllMessages));
				CommunicationLibrary.CommunicationLog.Append(ServiceUtils.LogTypeEnum.Debug, string.Format("Failed to close communication with device:" + Environment.NewLine + "{0}", new Exceptions.ExcExplorer(e).FullDebug));
			}
		}

		protected override void Body()
		{
			Command c = this.cmdsTable.Pop();

			if (c == null)
			{
				// Waits at most 10 ms; Push sets this event, so a new command ends the wait early,
				// and returning lets the next cycle pop it.
				this.cmdsTable.waitHandle.WaitOne(10);  //Wait if table is empty
				return;
			}

			try
			{
				if (c.TightlyCoupledHandlerOnlyRequested == false)
				{
					try
					{
						commCtrl.GeneralCommand(c.DeviceIdent, c.Request, c.Response);
					}
					catch (Exception e)
					{
						// The error is only recorded, so a tightly coupled handler below still
						// runs after a failed send.
						c.SetError(e);
					}
				}

				// The handler gets the controller's send method, so it can exchange its own
				// requests with the device.
				if (c.TightlyCoupledHandler != null)
					c.TightlyCoupledHandler(c, commCtrl.GeneralCommand);
			}
			catch (Exception e)
			{
				c.SetError(e);
			}
			finally
			{
				// Always reached, so the thread waiting on the command is released even after an
				// exception; InProgress to Done is legal because Pop already set InProgress.
				c.State = CmdStateEnum.Done;

				c.waitHandle.Set();
			}
		}
	}
}
