/*
 * Packet holding the raw bytes to transmit; ToDebugString appends them as dash-separated hex after
 * the base debug text, or NULL when unset.
 */
using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.FlashMonitorProtocol
{
  public class FlashMonitorRequestPacket : FlashMonitorPacket
  {
    public byte[] SendData { get; set; }

    public override string ToDebugString()
    {
      StringBuilder sb = new StringBuilder(base.ToDebugString()).AppendLine();
      sb.AppendLine(string.Format("SendData: {0}",
        SendData != null ? System.BitConverter.ToString(SendData) : "NULL")).ToString();
      return sb.ToString();
    }
  }
}
