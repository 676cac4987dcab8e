// Stand-in for the UsbHid library (CodeProject "C# USB HID Interface", customised): the "device" is the device stand-in on 127.0.0.1 at the port in DEVICE_STANDIN_PORT, one UDP datagram per message so that messages keep their bounds as HID reports do.
using System;
using System.Net.Sockets;
using System.Threading;

using UsbHid.USB.Classes.Messaging;

namespace UsbHid
{
    public delegate void DataReceivedDelegate(byte[] data);

    /// <summary>
    /// The members CommunicationUsbHid calls. SendMessage sends the message's bytes; the bytes that come back are
    /// delivered through DataReceived as input reports [report id 0][payload length][payload, at most 62 bytes].
    /// </summary>
    public class UsbHidDevice : IDisposable
    {
        private const int REPORT_LENGTH = 64;

        private readonly int vendorId;
        private readonly int productId;
        private readonly string serialNumber;

        private UdpClient client;
        private Thread readThread;

        public UsbHidDevice(int vendorId, int productId, string serialNumber)
        {
            this.vendorId = vendorId;
            this.productId = productId;
            this.serialNumber = serialNumber;
        }

        public event DataReceivedDelegate DataReceived;

        public bool Connect()
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("DEVICE_STANDIN_PORT"), out port))
            {
                throw new InvalidOperationException(string.Format("USB HID device {0:X4}:{1:X4} {2} not found (DEVICE_STANDIN_PORT not set).", vendorId, productId, serialNumber));
            }
            client = new UdpClient("127.0.0.1", port);
            UdpClient readClient = client;
            readThread = new Thread(() => ReadReports(readClient));
            readThread.IsBackground = true;
            readThread.Start();
            return true;
        }

        public void Disconnect()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
            if (readThread != null)
            {
                readThread.Join();
                readThread = null;
            }
        }

        public bool SendMessage(CommandMessage message)
        {
            if (client == null)
            {
                return false;
            }
            client.Send(message.Data, message.Data.Length);
            return true;
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void ReadReports(UdpClient readClient)
        {
            try
            {
                while (true)
                {
                    System.Net.IPEndPoint remote = null;
                    byte[] data = readClient.Receive(ref remote);
                    for (int offset = 0; offset < data.Length; offset += REPORT_LENGTH - 2)
                    {
                        int count = Math.Min(REPORT_LENGTH - 2, data.Length - offset);
                        byte[] report = new byte[REPORT_LENGTH];
                        report[1] = (byte)count;
                        Array.Copy(data, offset, report, 2, count);
                        DataReceivedDelegate handler = DataReceived;
                        if (handler != null)
                        {
                            handler(report);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // connection closed
            }
        }
    }
}
