/*
 * Talks to a USB HID device identified by vendor ID, product ID and serial number, collecting
 * incoming reports into an in-memory stream that reads consume. The receive handler appends at
 * writePosition and InternalRead takes from readPosition, both under bufferLocker, so the one
 * stream works as a queue. Each write first empties that queue, so the bytes read afterwards come
 * only from reports received after the command was sent.
 */
using System;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using UsbHid;
using System.IO;
using UsbHid.USB.Classes.Messaging;
using Melvitia.CommunicationLibrary.Configurations;

namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
    public class CommunicationUsbHid : Communication
    {
        private UsbHidDevice usbHidDevice;
        private bool isOpen = false;
        /// <summary>
        /// Holds received payload bytes; readPosition and writePosition are separate offsets into
        /// it because the stream has a single Position shared by both sides.
        /// </summary>
        private MemoryStream buffer;
        private long readPosition;
        private long writePosition;
        private object bufferLocker;

		public ConnectionIdentUsbHid ConnIdentUsbHID
		{
			get { return this.currentConnIdent as ConnectionIdentUsbHid; }
		}

        public CommunicationUsbHid(PhysicalLayerTimeouts timeouts)
            : base(timeouts)
        {
            bufferLocker = new object();
        }

        void initBuffer()
        {
            if (buffer != null)
                buffer.Dispose();
            buffer = new MemoryStream();
            readPosition = 0;
            writePosition = 0;
        }

        public override int ReadBufferSize
        {
            // Reports the count of unread bytes rather than a fixed capacity, so the value changes
            // as data arrives and is consumed.
            get { return (int)(buffer.Length - readPosition); }
        }

        protected override bool InternalIsOpen()
        {
            return isOpen;
        }

        protected override void InternalOpen()
        {
            lock (bufferLocker)
            {
                initBuffer();
            }

            usbHidDevice = new UsbHidDevice(
                (int)this.ConnIdentUsbHID.VendorIdInt,
                (int)this.ConnIdentUsbHID.ProductIdInt,
                this.ConnIdentUsbHID.SerialNumber
                );
            // The handler is attached before Connect, and isOpen is set only after Connect
            // returns, so a Connect that throws leaves the interface closed for the base retry.
            usbHidDevice.DataReceived += this.usbHidDevice_DataReceived;
            usbHidDevice.Connect();

            isOpen = true;
        }

        void usbHidDevice_DataReceived(byte[] data)
        {
            // Byte 1 holds the payload length and the payload starts at byte 2; e.g. {c, 3, 10,
            // 20, 30, ...} appends 10, 20, 30.
            int realCount = data[1];
            Byte[] nBuffer = new Byte[realCount];
            Array.Copy(data, 2, nBuffer, 0, realCount); // data [2+] filter cmd and realCount sent with data

            lock (bufferLocker)
            {
                buffer.Position = writePosition;
                buffer.Write(nBuffer, 0, nBuffer.Length);
                writePosition = buffer.Position;
            }
        }

        protected override void InternalClose()
        {
            isOpen = false;
            usbHidDevice.Disconnect();
            usbHidDevice.Dispose();
        }

        protected override void InternalWrite(Byte[] aBuffer, Int32 offset, Int32 count)
        {
            if (aBuffer.Length < count + offset)
                throw new ArgumentException();
            lock (bufferLocker)
            {
                // Resetting the queue discards any unread bytes from earlier replies before the
                // command goes out.
                initBuffer();
                Byte[] nBuffer = new Byte[(Int32)count];
                Array.Copy(aBuffer, (Int32)offset, nBuffer, 0, (Int32)count);
                usbHidDevice.SendMessage(new CommandMessage(nBuffer));
            }
            System.Threading.Thread.Sleep(5);
        }

        protected override Int32 InternalRead(Byte[] aBuffer, Int32 offset, Int32 count)
        {
            if (aBuffer.Length < count + offset)
                throw new ArgumentException();
            lock (bufferLocker)
            {
                int readLen;
                buffer.Position = readPosition;
                long bufferRemainderLen = buffer.Length - buffer.Position;
                // Takes the smaller of count and the unread remainder; e.g. with 10 bytes stored,
                // readPosition 4 and count 8 it reads 6, and readPosition moves to 10.
                if (bufferRemainderLen >= count)
                    readLen = (Int32)count;
                else
                    readLen = (Int32)bufferRemainderLen;
                buffer.Read(aBuffer, (Int32)offset, readLen);
                readPosition = buffer.Position;
                return readLen;
            }
        }

        /// <summary>
        /// Discards all received data, read or unread, without touching the device.
        /// </summary>
        public void Flush()
        {
            lock (bufferLocker)
            {
                initBuffer();
            }
        }

        protected override Type GetConnectionIdentType()
        {
            return typeof(ConnectionIdentUsbHid);
        }

        public override void Dispose()
        {
            isOpen = false;
            if(usbHidDevice != null)
                usbHidDevice.Dispose();
            if (buffer != null)
                buffer.Dispose();
        }
    }
}
