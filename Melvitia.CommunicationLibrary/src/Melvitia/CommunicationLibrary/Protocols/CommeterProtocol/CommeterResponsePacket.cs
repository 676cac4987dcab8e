/*
 * Holds a response packet's command code, second byte and payload, and adds them to the base debug
 * text.
 */
namespace Melvitia.CommunicationLibrary.Protocols.CommeterProtocol
{
	using System;
	using System.Text;

	public class CommeterResponsePacket : CommeterPacket
	{
		public Byte CommandCode { get; set; }
		public Byte Byte2 { get; set; }
		public Byte[] Data { get; set; }

		#region ICustomDebugStrings Members

		public override String ToDebugString()
		{
			StringBuilder sb = new StringBuilder(base.ToDebugString());
			sb.AppendLine(String.Format("CommandCode: {0}", CommandCode));
			sb.AppendLine(String.Format("Byte2: {0}", Byte2));
			// Data prints as dash-separated hex pairs, or NULL when unset; e.g. {1, 171} becomes
			// 01-AB.
			sb.AppendLine(String.Format("Data: {0}", Data != null ? BitConverter.ToString(Data) : "NULL"));

			return sb.ToString();
		}

		#endregion
	}
}
