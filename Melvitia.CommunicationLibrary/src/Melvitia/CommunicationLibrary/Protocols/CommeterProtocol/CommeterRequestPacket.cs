/*
 * Holds every field a Commeter request may carry. CommeterPacketBuilder reads CommandCode to
 * choose which of AddrH, AddrL, Register and Data go into RawPacket. ToDebugString prints all five
 * in decimal, whether used or not.
 */
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
  public class CommeterRequestPacket : CommeterPacket
  {
    public byte CommandCode { get; set; }
    public byte AddrH { get; set; }
    public byte AddrL { get; set; }
    public byte Register { get; set; }
    public byte Data { get; set; }

    public override string ToDebugString ()
    {
      StringBuilder sb = new StringBuilder(base.ToDebugString()).AppendLine();
      sb.AppendLine(string.Format("CommandCode: {0}", CommandCode));
      sb.AppendLine(string.Format("AddrH: {0}", AddrH));
      sb.AppendLine(string.Format("AddrL: {0}", AddrL));
      sb.AppendLine(string.Format("Register: {0}", Register));
      sb.AppendLine(string.Format("Data: {0}", Data));
      return sb.ToString();
    }
  }
}
