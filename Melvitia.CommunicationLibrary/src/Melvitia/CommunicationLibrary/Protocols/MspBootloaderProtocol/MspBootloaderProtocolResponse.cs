/*
 * Response for MspBootloader exchanges. The constructor disables the error-response check and all
 * repeats and leaves the code list null. ExpectedReceiveDataPrefix and ExpectedReceiveDataLength
 * are public and start as null and 0. The debug text puts the prefix, as hex or NULL, after the
 * base text and before the indented packet.
 */
using System.Text;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol
{
  public class MspBootloaderProtocolResponse : Response
  {
    public MspBootloaderProtocolResponse ()
    {
      Packet = new MspBootloaderResponsePacket ();

      PerformErrorResponseCheck = false;
      RepeatAttemptIfErrorResponseDetected = false;
      ErrorResponseRepeatForResponseCodes = null;
      RepeatAttemptIfUnexpectedResponseDetected = false;
    }

    public MspBootloaderResponsePacket Packet { get; private set; }

    public byte [] ExpectedReceiveDataPrefix { get; set; }
    public int ExpectedReceiveDataLength { get; set; }

    public override string ToDebugString ()
    {
      StringBuilder sb = new StringBuilder(base.ToDebugString());
      sb.AppendLine(string.Format("ExpectedReceiveData: {0}",
        ExpectedReceiveDataPrefix != null ? System.BitConverter.ToString(ExpectedReceiveDataPrefix) : "NULL")).ToString();
      sb.AppendLine("Packet:").AppendLine();
      Packet.ToDebugString().AppendWithIndent(sb);
      return sb.ToString();
    }
  }
}
