/*
 * Wraps a CommeterRequestPacket in a Request. Each overload sets the command code through the
 * one-argument constructor, then fills only the address bytes, address plus data, or register,
 * leaving the others at zero. The builder picks which fields to serialise from the command code
 * alone, so fields that don't match the command never reach the bytes.
 */
using System.Text;

using Melvitia.StringUtils;

namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
  public class CommeterProtocolRequest : Request
  {
    public CommeterProtocolRequest (byte commandCode)
    {
      Packet = new CommeterRequestPacket {
        CommandCode = commandCode
      };
    }

    public CommeterProtocolRequest (byte commandCode, byte addrH, byte addrL)
      : this(commandCode)
    {
      Packet.AddrH = addrH;
      Packet.AddrL = addrL;
    }

    public CommeterProtocolRequest (byte commandCode, byte addrH, byte addrL, byte data)
      : this(commandCode)
    {
      Packet.AddrH = addrH;
      Packet.AddrL = addrL;
      Packet.Data = data;
    }

    public CommeterProtocolRequest (byte commandCode, byte register)
      : this(commandCode)
    {
      Packet.Register = register;
    }

    public CommeterRequestPacket Packet { get; private set; }

    /// <summary>
    /// The packet's fields are printed indented under a "Packet:" heading.
    /// </summary>
    public override string ToDebugString ()
    {
      StringBuilder sb = new StringBuilder("Packet:").AppendLine();
      Packet.ToDebugString().AppendWithIndent(sb);
      return sb.ToString();
    }
  }
}
