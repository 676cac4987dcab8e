using System;
using System.Threading;
using Melvitia.Exceptions;
using Melvitia.ServiceUtils;

namespace Melvitia.Threading
{
    /// <summary>
    /// One worker thread: Start runs Execute on a new thread, Terminate asks Execute to finish
    /// (Execute watches Terminated).
    /// </summary>
    public abstract class ThreadWrapper
    {
        private Thread thread;
        private bool isBackground;
        /// <summary>
        /// Volatile, so the worker thread sees a Terminate called from another thread.
        /// </summary>
        private volatile bool terminated;

        public ThreadWrapper()
        {
            terminated = false;
        }

        /// <summary>
        /// True once Terminate was called.
        /// </summary>
        public bool Terminated
        {
            get { return terminated; }
        }

        public bool IsBackground
        {
            get { return isBackground; }
            set
            {
                // A value set before Start is applied in Start. After Start it changes the live
                // thread. Background threads do not keep the process alive.
                isBackground = value;
                if (thread != null)
                    thread.IsBackground = value;
            }
        }

        public virtual void Start()
        {
            // Each Start makes a new thread, but terminated is never reset. After Terminate, a
            // restarted loop that watches Terminated ends at once.
            thread = new Thread(Run);
            thread.IsBackground = isBackground;
            thread.Start();
        }

        public void Terminate()
        {
            terminated = true;
        }

        public bool IsAlive()
        {
            // Read once so that the null check and IsAlive use the same thread object.
            Thread t = thread;
            return (t != null) && t.IsAlive;
        }

        /// <summary>
        /// Body of the thread.
        /// </summary>
        protected virtual void Execute()
        {
        }

        private void Run()
        {
            try
            {
                Execute();
            }
            catch (Exception e)
            {
                // An exception must not leave the thread: it would end the whole process.
                Log.Append(LogTypeEnum.Error, string.Format("Thread {0} ended by an exception:" + Environment.NewLine + "{1}",
                    GetType().Name, new ExcExplorer(e).FullDebug));
            }
        }
    }
}
