/*
 * Response container for Commeter exchanges holding an empty CommeterResponsePacket. The
 * constructor disables the error-response check and its repeats, uses an empty code list rather
 * than null, and keeps repeating on unexpected responses. RequestCommandCode is a settable byte
 * that the debug text prints.
 */
using System.Text;

using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
  public class CommeterProtocolResponse : Response
  {
    public CommeterProtocolResponse ()
    {
      Packet = new CommeterResponsePacket ();

      PerformErrorResponseCheck = false;
      RepeatAttemptIfErrorResponseDetected = false;
      ErrorResponseRepeatForResponseCodes = new byte [0];
      RepeatAttemptIfUnexpectedResponseDetected = true;
    }

    public CommeterResponsePacket Packet { get; private set; }

    public byte RequestCommandCode { get; set; }

    public override string ToDebugString ()
    {
      StringBuilder sb = new StringBuilder(base.ToDebugString());
      sb.AppendLine(string.Format("RequestedCommandCode: {0}", RequestCommandCode));
      sb.AppendLine("Packet:").AppendLine();
      Packet.ToDebugString().AppendWithIndent(sb);
      return sb.ToString();
    }
  }
}
