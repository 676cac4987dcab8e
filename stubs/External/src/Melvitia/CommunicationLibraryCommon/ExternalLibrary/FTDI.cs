// Stand-in for the FTDI D2XX .NET wrapper (FTD2XX_NET.FTDI, vendored as Melvitia.CommunicationLibraryCommon.ExternalLibrary.FTDI): the "device" is a TCP connection to the device stand-in on 127.0.0.1 at the port in DEVICE_STANDIN_PORT.
using System;
using System.Net.Sockets;

namespace Melvitia.CommunicationLibraryCommon.ExternalLibrary
{
    /// <summary>
    /// The members CommunicationFTDID2xx calls. OpenBySerialNumber connects to the device stand-in (any serial number);
    /// Write sends the bytes, Read returns the bytes that have arrived (up to the requested count, never blocking).
    /// </summary>
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_OTHER_ERROR = 18
        }

        private TcpClient client;

        public bool IsOpen
        {
            get { return client != null; }
        }

        /// <summary>
        /// The serial number is ignored; this stub connects to a local TCP port, unlike the D2XX
        /// wrapper, which opens the device with that serial number.
        /// </summary>
        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            if (client != null)
            {
                return FT_STATUS.FT_OTHER_ERROR;
            }
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("DEVICE_STANDIN_PORT"), out port))
            {
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            TcpClient newClient = new TcpClient();
            try
            {
                newClient.NoDelay = true;
                newClient.Connect("127.0.0.1", port);
            }
            catch (SocketException)
            {
                newClient.Close();
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            client = newClient;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            return (BaudRate == 0) ? FT_STATUS.FT_INVALID_BAUD_RATE : FT_STATUS.FT_OK;
        }

        /// <summary>
        /// ReadTimeout is ignored here, unlike the D2XX wrapper, which sets it.
        /// </summary>
        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
        {
            if (client == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            client.SendTimeout = (int)WriteTimeout;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            if (client == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            client.Close();
            client = null;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            if (client == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            try
            {
                client.GetStream().Write(dataBuffer, 0, numBytesToWrite);
            }
            catch (Exception)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
            numBytesWritten = (uint)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Returns at once with only the bytes already arrived, possibly none, unlike the D2XX
        /// wrapper, which waits for the count or the read timeout.
        /// </summary>
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            if (client == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            numBytesRead = 0;
            try
            {
                int available = client.Available;
                if (available > 0)
                {
                    numBytesRead = (uint)client.GetStream().Read(dataBuffer, 0, (int)Math.Min(numBytesToRead, (uint)available));
                }
            }
            catch (Exception)
            {
                return FT_STATUS.FT_IO_ERROR;
            }
            return FT_STATUS.FT_OK;
        }
    }
}
