using System;
using System.Text;

namespace Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Response of the Beltevo protocols with packet number, with what the answer is expected to be.
    /// Not set expectations are not checked, except the command code, which defaults to the request's one.
    /// </summary>
    public class BeltevoProtocolWithPNResponse : BeltevoProtocolResponse
    {
        /// <summary>
        /// Nullable so that "not set" differs from code 0. AfterSendHandler fills it from the
        /// request when unset.
        /// </summary>
        private byte? expectedCmdCode;

        public BeltevoProtocolWithPNResponse()
        {
            packet = new BeltevoProtocolWithPNPacket();
            // -1 turns the data length check off.
            ExpectedDataLength = -1;
            // An empty array means no alternative lengths are accepted.
            AlternativeExpectedDataLengths = new int[0];
        }

        public byte ExpectedCmdCode
        {
            // Reads 0 while unset; IsExpectedCmdCodeSet tells the two apart.
            get { return expectedCmdCode.GetValueOrDefault(); }
            set { expectedCmdCode = value; }
        }

        internal bool IsExpectedCmdCodeSet
        {
            get { return expectedCmdCode.HasValue; }
        }

        /// <summary>
        /// Expected sub-address of the answer; null: not checked.
        /// </summary>
        public byte[] ExpectedSubAddress { get; set; }

        /// <summary>
        /// Expected length of the answer's data; negative: not checked.
        /// </summary>
        public int ExpectedDataLength { get; set; }

        /// <summary>
        /// Other data lengths accepted besides ExpectedDataLength.
        /// </summary>
        public int[] AlternativeExpectedDataLengths { get; set; }

        public BeltevoProtocolWithPNPacket PacketWithPN
        {
            get { return (BeltevoProtocolWithPNPacket)packet; }
        }

        /// <summary>
        /// The device answered with an error (CMD_ERROR_FLAG set in the command code).
        /// </summary>
        public bool IsError
        {
            // For example, 0xBC & 0x80 is non-zero, so 0xBC is an error; request codes below 0x80
            // never are.
            get { return (packet.CommandCode & BeltevoProtocolsPacketBuilder.CMD_ERROR_FLAG) != 0; }
        }

        /// <summary>
        /// Error code of an error answer (its command code).
        /// </summary>
        public byte Error
        {
            // This is the whole byte including the flag, e.g. 0x82 rather than 0x02.
            get { return packet.CommandCode; }
        }

        public override string ToDebugString()
        {
            StringBuilder sb = new StringBuilder(base.ToDebugString());
            sb.AppendLine(string.Format("ExpectedCmdCode: {0}", expectedCmdCode.HasValue ? expectedCmdCode.Value.ToString() : "not set"));
            sb.AppendLine(string.Format("ExpectedSubAddress: {0}", ExpectedSubAddress != null ? BitConverter.ToString(ExpectedSubAddress) : "not set"));
            sb.AppendLine(string.Format("ExpectedDataLength: {0}", ExpectedDataLength));
            sb.AppendLine(string.Format("AlternativeExpectedDataLengths: {0}", AlternativeExpectedDataLengths != null ? string.Join(",", AlternativeExpectedDataLengths) : "NULL"));
            return sb.ToString();
        }
    }
}
