/*
 * Wraps a System.IO.Ports serial port as a transport for the base class, holding RTS and DTR high
 * while the port is open and low while it is closed. Parameter changes are split across two hooks:
 * the port name is set only in the hook the base calls after it closes a changed interface, while
 * baud rate, data bits, parity and stop bits are reapplied on every change. Reads never block,
 * because a zero read timeout turns an empty receive buffer into a zero count.
 */
using System;
using System.IO.Ports;
using System.Threading;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
    public class CommunicationSerialPort:Communication
    {
        private SerialPort sp = null;
        public CommunicationSerialPort(PhysicalLayerTimeouts timeouts):
            base(timeouts)
        {
            this.sp = new SerialPort();
            // With a zero read timeout, Read throws TimeoutException at once when nothing is
            // buffered, and InternalRead turns that into a return of 0; a write timeout of -1 lets
            // a write wait without limit.
            this.sp.ReadTimeout = 0;
            this.sp.WriteTimeout = -1;
        }

        protected override bool InternalIsOpen()
        {
            return this.sp.IsOpen;
        }

        protected override void InternalOpen()
        {
            if (this.IsOpen())
            {
                return;
            }

            // Enable RTS pin to disable rs485/422 reciver
            this.sp.RtsEnable = true;
            this.sp.DtrEnable = true;
            // On failure the lines are dropped again and the exception is rethrown, so the base
            // Open counts the attempt and retries with the lines in their closed state.
            try
            {
                this.sp.Open();
            }
            catch
            {
                this.sp.RtsEnable = false;
                this.sp.DtrEnable = false;
                // Re-throw exception for another handle
                throw;
            }
        }

        protected override void InternalClose()
        {
            // Close RTS ping to enable rs485/422 reciver
            this.sp.RtsEnable = false;
            this.sp.DtrEnable = false;

            if (this.timeouts.WaitBeforeClose > 0)
            {
                Thread.Sleep(this.timeouts.WaitBeforeClose);
            }

            this.sp.Close();
        }

        protected override void InternalWrite(byte[] buffer, int offset, int count)
        {
            // Clearing both buffers before sending drops leftover bytes, so the next Read sees
            // only what arrives after this write.
            this.sp.DiscardOutBuffer();
            this.sp.DiscardInBuffer();
            this.sp.Write(buffer, offset, count);
        }

        public override int ReadBufferSize
        {
            get
            {
                return this.sp.ReadBufferSize;
            }
        }

        protected override int InternalRead(byte[] buffer, int offset, int count)
        {
            try
            {
                int readBytes = this.sp.Read(buffer, offset, count);
                return readBytes;
            }
            catch (TimeoutException)
            {
                return 0;
            }
        }

        public override void Dispose()
        {
            // Close is skipped when the port is already closed; sp is disposed and cleared either
            // way.
            if (this.IsOpen())
                this.Close();
            this.sp.Dispose();
            this.sp = null;    
        }

        protected override Type GetConnectionIdentType()
        {
            return typeof(ConnectionIdentSerialPort);
        }

        protected override void CheckNewConnIdent(ConnectionIdent newConnIdent)
        {
            ConnectionIdentSerialPort connIdentRS232 = newConnIdent as ConnectionIdentSerialPort;

            if (connIdentRS232.NameSerialPort == null || connIdentRS232.Baudrate == 0)
            {
                throw new System.ArgumentNullException("Some argument of new ConnectionIdent is null.");
            }
        }

        protected override void ApplyNewConnIdentClosedCommNeeded()
        {
            // SerialPort refuses a new PortName while open, which is why this runs only on the
            // first set or after the base has closed a changed interface.
            this.sp.PortName = (this.currentConnIdent as ConnectionIdentSerialPort).NameSerialPort;
        }

        protected override void ApplyNewConnIdent()
        {
            ConnectionIdentSerialPort currentConnIdentSerialPort = this.currentConnIdent as ConnectionIdentSerialPort;

            this.sp.BaudRate = currentConnIdentSerialPort.Baudrate;
            this.sp.DataBits = currentConnIdentSerialPort.Databits;
            this.sp.Parity = currentConnIdentSerialPort.Parity;
            this.sp.StopBits = currentConnIdentSerialPort.StopBits;
        }
    }
}
