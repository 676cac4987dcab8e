/*
 * Wraps one XPortFlashRequestPacket built from the constructor arguments, so a request is fully
 * described when it is created. ToDebugString prints a "Packet:" line followed by the packet's
 * dump indented.
 */
using System;
using System.Text;

using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
    public class XPortFlashProtocolRequest : Request
    {
        public XPortFlashProtocolRequest(Job job, AreaEnum area, byte[] data, VersionEnum version, bool resetAfterWriteRequested)
        {
            // The packet keeps the caller's data array as it is, with no copy and no null check.
            // The private setter means code outside this class cannot replace Packet after
            // construction.
            this.Packet = new XPortFlashRequestPacket()
            {
                Job = job,
                Area = area,
                Data = data,
                Version = version,
                ResetAfterWriteRequested = resetAfterWriteRequested
            };
        }

        /// <summary>
        /// Request data packet
        /// </summary>
        public XPortFlashRequestPacket Packet { get; private set; }

        /// <summary>
        /// Used for debugging to get the object state
        /// </summary>
        /// <returns>String containing the actual object state</returns>
        public override string ToDebugString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("Packet:").AppendLine();
            Melvitia.StringUtils.StringHelper.AppendWithIndent(this.Packet.ToDebugString(), sb);
            return sb.ToString();
        }
    }
}
