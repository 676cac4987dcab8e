/*
 * Drives an FTDI device through the D2XX wrapper, opening it by serial number at the configured
 * baud rate, as one of the transports behind the base class's checked Open, Read and Write calls.
 * The FTDI handle is created lazily by InitFtdiIfNeeded, which the hooks call before they touch
 * it. The baud rate reaches the device twice: ApplyNewConnIdent sets it whenever the parameters
 * change, and InternalOpen sets it again after opening.
 */
namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
    using System;
    using System.Threading;

    using Melvitia.CommunicationLibrary.Configurations;
    using Melvitia.CommunicationLibrary.DeviceIdentification;
    using Melvitia.CommunicationLibraryCommon.ExternalLibrary;

    public class CommunicationFTDID2xx : Communication
    {
        #region Attributes

        /// <summary>
        /// Created lazily on first use and cleared by Dispose; a later call creates it again.
        /// </summary>
        private FTDI ft;

        #endregion

        #region Constructor members

        /// <summary>
        /// Constuctor for CommunicationFTDID2xx.
        /// </summary>
        /// <param name="timeouts">Timeouts of the physical layer.</param>
        public CommunicationFTDID2xx(PhysicalLayerTimeouts timeouts)
            : base(timeouts)
        {
        }

        #endregion

        #region Abstract members implementing

        public override Int32 ReadBufferSize
        {
            get { return 4096; }
        }

        public override void Dispose()
        {
            // IsOpen runs the base parameter check, so calling Dispose before
            // SetCommunicationParam throws InvalidOperationException.
            if (IsOpen())
            {
                Close();
            }

            ft = null;
        }

        protected override System.Boolean InternalIsOpen()
        {
            InitFtdiIfNeeded();

            return ft.IsOpen;
        }

        protected override void InternalOpen()
        {
            InitFtdiIfNeeded();

            // Returns early when the handle is already open, so a repeated Open does nothing.
            if (IsOpen())
            {
                return;
            }

            ConnectionIdentFtdid2xx connIdentFTDI2xx = currentConnIdent as ConnectionIdentFtdid2xx;

            // Any status other than FT_OK becomes a thrown exception, which the base Open counts
            // as a failed attempt and retries until OpenCommMaxAttempts is reached.
            FTDI.FT_STATUS res = ft.OpenBySerialNumber(connIdentFTDI2xx.SerialNumber);
            if (res != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("FTDID2xx failed to open, internal status: " + res.ToString());
            }

            ft.SetBaudRate(connIdentFTDI2xx.Baudrate);
            // A read timeout of 1 ms keeps Read from waiting on an idle line, while a write may
            // wait up to 3000 ms.
            ft.SetTimeouts(1, 3000);
        }

        protected override void InternalClose()
        {
            InitFtdiIfNeeded();

            // An optional pause before closing, skipped when WaitBeforeClose is zero or negative.
            if (timeouts.WaitBeforeClose > 0)
            {
                Thread.Sleep(timeouts.WaitBeforeClose);
            }

            FTDI.FT_STATUS res = ft.Close();
            if (res != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("FTDID2xx failed to close, internal status: " + res.ToString());
            }
        }

        protected override void InternalWrite(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
        {
            InitFtdiIfNeeded();

            Byte[] nBuffer;
            // The wrapper writes from the start of the array, so a nonzero offset forces a copy of
            // just the count bytes; e.g. offset 2 and count 3 copy buffer[2..4].
            if (offset == 0)
            {
                nBuffer = buffer;
            }
            else
            {
                nBuffer = new byte[count];
                Array.Copy(buffer, offset, nBuffer, 0, count);
            }

            FTDI.FT_STATUS res;
            UInt32 bytesWritten = 0;

            res = ft.Write(nBuffer, count, ref bytesWritten);

            if (res != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Fail FTDID2xx written, internal status: " + res.ToString());
            }

            // A partial write is raised as an error, not reported as a smaller count.
            if (count != bytesWritten)
            {
                throw new Exception("Not all bytes written.");
            }
        }

        protected override System.Int32 InternalRead(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
        {
            InitFtdiIfNeeded();

            FTDI.FT_STATUS res;
            UInt32 bytesRead = 0;

            // The same start-of-array rule applies to reading: with an offset, data lands in a
            // scratch array and only bytesRead bytes are copied to buffer[offset...].
            if (offset == 0)
            {
                res = ft.Read(buffer, (UInt32)count, ref bytesRead);

                if (res != FTDI.FT_STATUS.FT_OK)
                {
                    throw new Exception("Fail FTDID2xx read, internal status: " + res.ToString());
                }
            }
            else
            {
                Byte[] nBuffer = new Byte[count];

                res = ft.Read(nBuffer, (UInt32)count, ref bytesRead);

                if (res != FTDI.FT_STATUS.FT_OK)
                {
                    throw new Exception("Fail FTDID2xx read, internal status: " + res.ToString());
                }

                Array.Copy(nBuffer, 0, buffer, offset, bytesRead);
            }

            // This may be less than count, including zero when nothing arrived within the read
            // timeout.
            return (Int32)bytesRead;
        }

        protected override Type GetConnectionIdentType()
        {
            return typeof(ConnectionIdentFtdid2xx);
        }

        #endregion

        #region Hooks members

        /// <summary>
        /// Rejects a null or empty serial number or a zero baud rate before the base stores the
        /// ident.
        /// </summary>
        protected override void CheckNewConnIdent(ConnectionIdent newConnIdent)
        {
            // Check for null values of conn idents name and baudrate
            ConnectionIdentFtdid2xx connIdentFTDI2xx = newConnIdent as ConnectionIdentFtdid2xx;

            // Name of dev not supported here
            if (connIdentFTDI2xx.SerialNumber == null || connIdentFTDI2xx.SerialNumber == "" || connIdentFTDI2xx.Baudrate == 0)
            {
                throw new ArgumentNullException("Some argument of ConnectionIdent is null or not defined.");
            }
        }

        /// <summary>
        /// Runs after every accepted parameter change, including the first set before any Open, so
        /// the baud rate is pushed even to a closed handle.
        /// </summary>
        protected override void ApplyNewConnIdent()
        {
            InitFtdiIfNeeded();

            ConnectionIdentFtdid2xx connIdentFTDI2xx = currentConnIdent as ConnectionIdentFtdid2xx;
            ft.SetBaudRate(connIdentFTDI2xx.Baudrate);
        }

        #endregion

        #region Private members

        private void InitFtdiIfNeeded()
        {
            if (ft == null)
            {
                ft = new FTDI();
            }
        }

        #endregion
    }
}
