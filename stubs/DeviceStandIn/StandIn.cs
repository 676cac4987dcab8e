// Device stand-in: a plain stand-in for the data loggers and sensors that the service talks to (no hardware here).
// It listens on 127.0.0.1 on TCP and UDP at one port and answers the frames of one device family from an in-memory image.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Utils.ConvertUtils;

namespace DeviceStandIn
{
  /// <summary>
  /// One emulated device: takes the bytes the host sent and answers through the reply callback
  /// (at once or later, e.g. a second late response).
  /// </summary>
  public abstract class Device
  {
    protected Device(int serialNumber)
    {
      SerialNumber = serialNumber;
    }

    public int SerialNumber { get; set; }

    /// <summary>
    /// Bytes received from the host (a chunk of a stream or one datagram).
    /// </summary>
    public abstract void Receive(byte[] data, Action<byte[]> reply);

    /// <summary>
    /// Serial number as 4 BCD bytes, highest digits first.
    /// </summary>
    protected static byte[] SerialNumberBcd(int serialNumber)
    {
      var bcd = new byte[4];
      for (int i = 3; i >= 0; i--, serialNumber /= 100)
        bcd[i] = Numerics.IntToBcd(serialNumber % 100);
      return bcd;
    }

    public static Device Create(DevType devType, int serialNumber)
    {
      switch (devType)
      {
        case DevType.DeviceXPort:
          return new XPortDevice(serialNumber);
        case DevType.DeviceMspBootloader:
          return new MspBootloaderDevice(serialNumber);
        case DevType.DeviceFlashMonitor:
          return new FlashMonitorDevice(serialNumber);
        case DevType.DeviceRS485Logger:
          return new RSLoggerDevice(serialNumber);
        case DevType.DeviceCommeter:
          return new CommeterDevice(serialNumber);
        case DevType.DeviceSgxSensor:
          return new SgxSensorDevice(serialNumber);
        case DevType.DeviceLoraSensor:
          return new LoraSensorDevice(serialNumber);
        case DevType.DeviceWS2:
          return new WebSensor2Device(serialNumber);
        case DevType.DeviceMultilogger:
          return new MultiloggerDevice(serialNumber);
        case DevType.DeviceULogger:
          return new ULoggerDevice(serialNumber);
        default:
          throw new ArgumentException("no stand-in for " + devType);
      }
    }
  }

  /// <summary>
  /// Listens on 127.0.0.1:port (TCP and UDP) and hands the received bytes to the device.
  /// </summary>
  public class StandIn : IDisposable
  {
    readonly TcpListener tcpListener;
    readonly UdpClient udpClient;
    readonly object deviceLock = new object();
    volatile bool stopped;

    public StandIn(DevType devType, int port, int serialNumber)
    {
      Device = Device.Create(devType, serialNumber);
      tcpListener = new TcpListener(IPAddress.Loopback, port);
      tcpListener.Start();
      Port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
      udpClient = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port));
      new Thread(AcceptTcp) { IsBackground = true }.Start();
      new Thread(ReceiveUdp) { IsBackground = true }.Start();
    }

    public Device Device { get; private set; }

    public int Port { get; private set; }

    void AcceptTcp()
    {
      try
      {
        while (!stopped)
        {
          TcpClient client = tcpListener.AcceptTcpClient();
          new Thread(() => ServeTcp(client)) { IsBackground = true }.Start();
        }
      }
      catch (SocketException) { }
      catch (ObjectDisposedException) { }
    }

    void ServeTcp(TcpClient client)
    {
      using (client)
      {
        NetworkStream stream = client.GetStream();
        var buffer = new byte[4096];
        Action<byte[]> reply = bytes =>
        {
          try { stream.Write(bytes, 0, bytes.Length); } catch (Exception) { }
        };
        try
        {
          int count;
          while (!stopped && (count = stream.Read(buffer, 0, buffer.Length)) > 0)
          {
            var data = new byte[count];
            Array.Copy(buffer, data, count);
            lock (deviceLock)
              Device.Receive(data, reply);
          }
        }
        catch (Exception) { }
      }
    }

    void ReceiveUdp()
    {
      try
      {
        while (!stopped)
        {
          var remote = new IPEndPoint(IPAddress.Any, 0);
          byte[] data = udpClient.Receive(ref remote);
          IPEndPoint sender = remote;
          lock (deviceLock)
            Device.Receive(data, bytes =>
            {
              try { udpClient.Send(bytes, bytes.Length, sender); } catch (Exception) { }
            });
        }
      }
      catch (SocketException) { }
      catch (ObjectDisposedException) { }
    }

    public void Dispose()
    {
      stopped = true;
      tcpListener.Stop();
      udpClient.Close();
    }
  }

  public static class Program
  {
    /// <summary>
    /// DeviceStandIn &lt;DevType&gt; &lt;port&gt; [sn=&lt;serial&gt;] [secure]
    /// secure: a ULogger that asks for a login (its users are ULoggerDevice.Users).
    /// </summary>
    public static int Main(string[] args)
    {
      if (args.Length < 2)
      {
        Console.Error.WriteLine("usage: DeviceStandIn <DevType> <port> [sn=<serial>] [secure]");
        return 2;
      }
      string sn = args.Skip(2).FirstOrDefault(a => a.StartsWith("sn="));
      int serialNumber = sn != null ? int.Parse(sn.Substring(3)) : 12345678;
      using (var standIn = new StandIn((DevType)Enum.Parse(typeof(DevType), args[0]), int.Parse(args[1]), serialNumber))
      {
        bool secure = args.Skip(2).Contains("secure");
        if (secure)
          ((ULoggerDevice)standIn.Device).SecureComm = true;
        Console.WriteLine("DeviceStandIn " + args[0] + " sn=" + serialNumber + (secure ? " secure" : "") + " on 127.0.0.1:" + standIn.Port + " (TCP and UDP); Ctrl+C stops it");
        Thread.Sleep(Timeout.Infinite);
      }
      return 0;
    }
  }
}
