namespace Melvitia.Threading
{
    /// <summary>
    /// Thread that calls Body in a loop until it is terminated, between InitializeBody and FinalizeBody.
    /// </summary>
    public abstract class CyclusThread : ThreadWrapper
    {
        public CyclusThread()
            : base()
        {
        }

        protected override void Execute()
        {
            // InitializeBody runs outside the try, so if it throws FinalizeBody is not called.
            InitializeBody();
            try
            {
                // Terminated is checked only between passes, so a running Body always finishes
                // first.
                while (!Terminated)
                    Body();
            }
            finally
            {
                FinalizeBody();
            }
        }

        protected virtual void InitializeBody()
        {
        }

        protected virtual void FinalizeBody()
        {
        }

        /// <summary>
        /// One pass of the loop; it should wait a little when it has nothing to do.
        /// </summary>
        protected abstract void Body();
    }
}
