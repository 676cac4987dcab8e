namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
	using System;
	using System.Linq;

	using Melvitia.CommunicationLibrary.DeviceIdentification;
	using Melvitia.Exceptions.DevComm;
	using Melvitia.CommunicationLibrary.Configurations;
    using Melvitia.ServiceUtils;

    /// <summary>
    /// Base class for the physical layers. Public methods check that parameters are set and that
    /// arguments are valid, then call the Internal* hooks. The hooks check nothing themselves.
    /// </summary>
    public abstract class Communication : IDisposable
    {
        /// <summary>
        /// Read buffer size in bytes.
        /// </summary>
        public abstract int ReadBufferSize { get; }

        protected ConnectionIdent currentConnIdent;

        protected PhysicalLayerTimeouts timeouts;

        /// <summary>
        /// Compares connection idents at interface level. SetCommunicationParam uses it to decide
        /// whether the interface must be closed and the closed-comm hook run again.
        /// </summary>
        private IntfEqualityComparer intfEqC;

        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="timeouts">Timeouts of the physical layer.</param>
        public Communication(PhysicalLayerTimeouts timeouts)
        {
            this.intfEqC = new IntfEqualityComparer();
            currentConnIdent = null;

            this.timeouts = timeouts;
        }

        #region Abstract members

        public abstract void Dispose();

        /// <summary>
        /// Interface for real part of method IsOpen().
        /// This method never check invariant!
        /// </summary>
        protected abstract Boolean InternalIsOpen();

        /// <summary>
        /// Interface for real part of method Open().
        /// This method never check invariant!
        /// </summary>
        protected abstract void InternalOpen();

        /// <summary>
        /// Interface for real part of method Close().
        /// This method never check invariant!
        /// </summary>
        protected abstract void InternalClose();

        /// <summary>
        /// Interface for real part of method Write(). 
        /// This method never check invariant!
        /// </summary>
        protected abstract void InternalWrite(Byte[] buffer, Int32 offset, Int32 count);

        /// <summary>
        /// Interface for real part of method Read().
        /// This method never check invariant!
        /// </summary>
        /// <returns>Real bytes count read in buffer.</returns>
        protected abstract Int32 InternalRead(Byte[] buffer, Int32 offset, Int32 count);

        /// <summary>
        /// Return type object of real communication parameters.
        /// </summary>
        protected abstract Type GetConnectionIdentType();

        #endregion

        #region Public members

        /// <summary>
        /// Gets a value indicating whether the communication interface is open.
        /// </summary>
        public Boolean IsOpen()
        {
            // Check invariants
            CheckCommParsSet();

            return InternalIsOpen();
        }

        /// <summary>
        /// Open communication interface.
        /// </summary>
        public void Open()
        {
            // Check invariants
            CheckCommParsSet();

            // Counts failed InternalOpen calls. With OpenCommMaxAttempts 3 there are three calls,
            // a sleep after each of the first two failures, and a throw after the third. A value
            // of 0 or 1 throws on the first failure.
            Int32 attemps = 0;

            Boolean isOpenSucceeded = false;

            while (!isOpenSucceeded)
            {
                try
                {
                    InternalOpen();
                    isOpenSucceeded = true;
                }
                catch (Exception e)
                {
                    attemps++;

                    if (attemps >= timeouts.OpenCommMaxAttempts)
                    {
                        // The last failure is kept as the inner exception; earlier ones are
                        // dropped.
                        throw DevCommException.Create(
                            String.Format("Attemping to open communication interface interrupted after ({0}) attempt(s).", attemps), e,
                            DevCommErrorEnum.TimeoutWhenAttempingToOpenCommInterface);
                    }

                    System.Threading.Thread.Sleep(timeouts.OpenCommWaitBeforeNextAttempt);
                }
            }
        }

        /// <summary>
        /// Close communication interface.
        /// </summary>
        public void Close()
        {
            // Check invariants
            CheckCommParsSet();

            try
            {
                InternalClose();
            }
            catch (Exception e)
            {
                // Any failure of the subclass close is wrapped in a single DevCommException kind.
                throw DevCommException.Create(e, DevCommErrorEnum.CommunicationInterfaceFailedToClose);
            }
        }

        /// <summary>
        /// Reset current communication.
        /// </summary>
        public void Reset()
        {
            // Closes only when open, so InternalClose is not called on a closed interface. Like
            // IsOpen, this throws if parameters were never set.
            if (IsOpen())
            {
                Close();
            }

            Open();
        }

        /// <summary>
        /// Write buffer's part of data into communication interface.
        /// </summary>
        /// <param name="count">Number of bytes to write.</param>
        public void Write(Byte[] buffer, Int32 offset, Int32 count)
        {
            // Check invariants
            CheckCommParsSet();

            // Check communication is open
            if (!IsOpen())
            {
                throw new InvalidOperationException("Interface is closed.");
            }

            // Check parameters
            if (buffer == null)
            {
                throw new ArgumentNullException("Parameter buffer is null.");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("Parameter offset is negative.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("Parameter count is negative.");
            }

            // Also rejects an offset beyond the buffer. With length 10 and offset 4, count 7 fails
            // because only 6 bytes remain. With offset 12, even count 0 fails.
            if (((Int32)buffer.Length - offset) < count)
            {
                throw new ArgumentException("Buffer is not enought large to store count bytes from offset.");
            }

            // Write bytes into communication interface
            CommunicationLog.Append(LogTypeEnum.Debug,
                    String.Format("Communication.Write: Before calling InternalWrite: buffer.length = {0}, offset = {1}, count = {2}", buffer.Length, offset, count));
            InternalWrite(buffer, offset, count);
            CommunicationLog.AppendData(String.Format("Communication.Write: After calling InternalWrite: write bytes count: {0}", buffer.Length), buffer);
        }

        /// <summary>
        /// Read buffer's part of data into communication interface.
        /// </summary>
        /// <param name="count">Max number of bytes to read.</param>
        /// <returns>Return count of bytes actually read, less than or equal to count.</returns>
        public Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
        {
			// Check invariants
			CheckCommParsSet();

            // Check communication is open
            if (!IsOpen())
            {
                throw new InvalidOperationException("Interface is closed.");
            }

            // Check parameters
            if (buffer == null)
            {
                throw new ArgumentNullException("Parameter buffer is null.");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("Parameter offset is negative.");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("Parameter count is negative.");
            }

            if (((Int32)buffer.Length - offset) < count)
            {
                throw new ArgumentException("Buffer is not enought large to store count bytes from offset.");
            }

            // Read bytes from communication interface
            CommunicationLog.Append(LogTypeEnum.Debug,
                    String.Format("Communication.Read: Before calling InternalRead: buffer.length = {0}, offset = {1}, count = {2}", buffer.Length, offset, count));
            Int32 readBytesCount = InternalRead(buffer, offset, count);

			// Copies only the bytes actually read, so the data log shows exactly those and not the
			// rest of the buffer.
			Byte[] readData = new byte[readBytesCount];
			Array.Copy(buffer, offset, readData, 0, readBytesCount);

			CommunicationLog.Append(LogTypeEnum.Debug,
                    String.Format("Communication.Read: After calling InternalRead: read bytes count: {0}", readBytesCount));
			CommunicationLog.AppendData(String.Format("Communication.Read: After calling InternalRead: read bytes count: {0}", readBytesCount), readData);

            return readBytesCount;
        }

        /// <summary>
        /// Initialize or change current communication parameters.
        /// </summary>
        public void SetCommunicationParam(ConnectionIdent newConnIdent)
        {
            // Check parameters conn ident is not null and type is legal
            if (newConnIdent == null)
            {
                throw new ArgumentNullException("ConnectionIdent must not be null.");
            }

            // Requires an exact type match, so a subclass of the expected ident type is rejected
            // too.
            if (newConnIdent.GetType() != GetConnectionIdentType())
            {
                throw new ArgumentException("ConnectionIdent is of illegal type");
            }

            // If conn idents are the same, no action
            if (currentConnIdent != null && currentConnIdent.Equals(newConnIdent))
            {
                // Nothing is re-applied or cloned when the new ident equals the current one.
                return;
            }

            // Check conn idents are legal
            CheckNewConnIdent(newConnIdent);

            // If first set: no apply closed communication interrface needed. 
            // If change: must be closed communication interface
            if (currentConnIdent == null)
            {
                // Stores the result of Clone, not the caller's instance. Both hooks run and the
                // closed-comm hook runs first. The interface cannot have been opened through this
                // class before parameters were set.
                currentConnIdent = newConnIdent.Clone() as ConnectionIdent;

                ApplyNewConnIdentClosedCommNeeded();
                ApplyNewConnIdent();
            }
            else
            {
                // This differs from the Equals check above. Idents that differ by Equals but match
                // at interface level only run ApplyNewConnIdent, without closing.
                Boolean isChanged = !intfEqC.Equals(currentConnIdent, newConnIdent);

                // Close communication interface if needed
                if (isChanged && this.IsOpen())
                {
                    // The interface is closed before the new ident is stored and is not reopened
                    // here; the caller must call Open again.
                    this.Close();
                }

                currentConnIdent = newConnIdent.Clone() as ConnectionIdent;

                // Change current conn ident and apply settings if needed
                if (isChanged)
                {
                    ApplyNewConnIdentClosedCommNeeded();
                }

                ApplyNewConnIdent();
            }
        }

        /// <summary>
        /// Return elapsed ticks between two values of Environment.TickCount property. Can be overflow.
        /// </summary>
        /// <param name="currentTickCount">Current value of Environment.TickCount</param>
        /// <param name="startTickCount">Started value of Environment.TickCount</param>
        /// <returns>Return int32.MaxValue if overflow</returns>
        public static Int32 GetElapsedTime(Int32 currentTickCount, Int32 startTickCount)
        {
            // In an unchecked context the subtraction survives one TickCount wrap. Start
            // 2147483000 and current -2147483000 give 1296. A negative result only comes from
            // current before start, or a span over Int32.MaxValue ms.
            Int32 diff = currentTickCount - startTickCount;

            // If overflow, return maximal value
            if (diff < 0)
            {
                return Int32.MaxValue;
            }

            return diff;
        }

        #endregion

        #region Protected members

        /// <summary>
        /// Hook for check if new conn ident ok for this communication.
        /// This method is invoked before setting new conn ident to comm.
        /// </summary>
        protected virtual void CheckNewConnIdent(ConnectionIdent newConnIdent)
        {
        }

        /// <summary>
        /// Hook for apply new conn ident when communication needed closed(when it is necessary).
        /// This method is invoked after setting new conn ident to comm.
        /// </summary>
        protected virtual void ApplyNewConnIdentClosedCommNeeded()
        {
        }

        /// <summary>
        /// Hook for apply new conn ident after other stuffs.
        /// This method is invoked after setting new conn ident to comm.
        /// </summary>
        protected virtual void ApplyNewConnIdent()
        {
        }

        /// <summary>
        /// Make exception if communication parameters was not set yet.
        /// </summary>
        protected void CheckCommParsSet()
        {
            // Every public operation except SetCommunicationParam and GetElapsedTime goes through
            // this check.
            if (currentConnIdent == null)
            {
                throw new InvalidOperationException("Communication parameters was not set yet.");
            }
        }

        #endregion
    }
}
