/*
 * Response for FlashMonitor exchanges. The constructor disables error-response checking and every
 * repeat and leaves the code list null. The internal expectation properties stay null, zero and
 * false until SetFromRequest copies the prefix, length and spinwait settings from a request. Being
 * internal, they are visible only inside this assembly.
 */
using System.Text;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
  public class FlashMonitorProtocolResponse : Response
  {
    public FlashMonitorProtocolResponse()
    {
      Packet = new FlashMonitorResponsePacket();

      PerformErrorResponseCheck = false;
      RepeatAttemptIfErrorResponseDetected = false;
      ErrorResponseRepeatForResponseCodes = null;
      RepeatAttemptIfUnexpectedResponseDetected = false;
    }

    public FlashMonitorResponsePacket Packet { get; private set; }

    internal byte[] ExpectedReceiveDataPrefix { get; set; }
    internal int ExpectedReceiveDataLength { get; set; }
    internal bool SpinwaitInsteadOfCheckingResponse { get; set; }
    internal byte SpinwaitMiliseconds { get; set; }

    public override string ToDebugString()
    {
      StringBuilder sb = new StringBuilder(base.ToDebugString());
      sb.AppendLine(string.Format("ExpectedReceiveData: {0}",
        ExpectedReceiveDataPrefix != null ? System.BitConverter.ToString(ExpectedReceiveDataPrefix) : "NULL")).ToString();
      sb.AppendLine("Packet:").AppendLine();
      Packet.ToDebugString().AppendWithIndent(sb);
      return sb.ToString();
    }

    /// <summary>
    /// All four values are copied as they are, so the prefix array is the same instance as the
    /// request's, not a copy.
    /// </summary>
    public void SetFromRequest(FlashMonitorProtocolRequest req)
    {
      ExpectedReceiveDataPrefix = req.ExpectedReceiveDataPrefix;
      ExpectedReceiveDataLength = req.ExpectedReceiveDataLength;
      SpinwaitInsteadOfCheckingResponse = req.SpinwaitInsteadOfCheckingResponse;
      SpinwaitMiliseconds = req.SpinwaitMiliseconds;
    }
  }
}
