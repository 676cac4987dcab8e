/*
 * Request carrying the raw bytes to send, plus the expected reply as a byte prefix and a length.
 * The spinwait settings are plain properties that stay false and 0 unless set.
 * FlashMonitorProtocolResponse.SetFromRequest copies them, together with the prefix and length,
 * onto a response.
 */
using System.Text;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
  public class FlashMonitorProtocolRequest : Request
  {
    public FlashMonitorProtocolRequest(byte[] sendData, byte[] expectedReceiveDataPrefix, int expectedReceiveDataLength)
    {
      Packet = new FlashMonitorRequestPacket
      {
        SendData = sendData
      };

      ExpectedReceiveDataPrefix = expectedReceiveDataPrefix;
      ExpectedReceiveDataLength = expectedReceiveDataLength;
    }

    public FlashMonitorRequestPacket Packet { get; private set; }
    
    public byte[] ExpectedReceiveDataPrefix { get; set; }
    public int ExpectedReceiveDataLength { get; set; }
    public bool SpinwaitInsteadOfCheckingResponse { get;  set; }
    public byte SpinwaitMiliseconds { get; set; }

    /// <summary>
    /// The prefix is printed as dash-separated hex, or NULL, while ExpectedReceiveDataLength is not
    /// printed.
    /// </summary>
    public override string ToDebugString()
    {
      StringBuilder sb = new StringBuilder("Packet:").AppendLine();
      sb.AppendLine(string.Format("ExpectedReceiveData: {0}",
        ExpectedReceiveDataPrefix != null ? System.BitConverter.ToString(ExpectedReceiveDataPrefix) : "NULL")).ToString();
      Packet.ToDebugString().AppendWithIndent(sb);
      return sb.ToString();
    }
  }
}
