using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols {
  public abstract class Packet : IDebugStringClass {
    
    /// <summary>
    /// Reprezentace bufferu packetu odpovidajici tvaru packetu specifikovanemu protokolem
    /// </summary>
    public byte[] RawPacket { get; set;}

    public virtual string ToDebugString() {
      // A null RawPacket prints as NULL instead of throwing; bytes print as dash-separated hex
      // pairs, e.g. 01-A2.
      return new StringBuilder("RawPacket: ").AppendLine(RawPacket != null ? BitConverter.ToString(RawPacket) : "NULL").ToString();
    }

  }

}
