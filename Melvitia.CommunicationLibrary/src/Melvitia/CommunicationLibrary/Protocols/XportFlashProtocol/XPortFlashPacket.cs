/*
 * Defines the XPort flash request and response packet types on top of the shared Packet base. The
 * request carries a job, a target area, a version, a reset-after-write flag and a data payload,
 * and the response carries header and data bytes. Both types only hold values and produce debug
 * dumps.
 */
using System;
using System.Text;

using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol
{
    public abstract class XPortFlashPacket : Packet
    {
    }

    public class XPortFlashRequestPacket : XPortFlashPacket
    {
        public Job Job { get; set; }

        public AreaEnum Area { get; set; }
        
        public bool ResetAfterWriteRequested { get; set; }

        public VersionEnum Version { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Used for debugging to get the object state
        /// </summary>
        /// <returns>String containing the actual object state</returns>
        public override string ToDebugString()
        {
            // Appends a blank line after the base dump, then one line per field. Data prints as
            // dash-separated hex, or as NULL when unset.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(base.ToDebugString()).AppendLine();
            sb.AppendLine(String.Format("Job: {0}", this.Job));
            sb.AppendLine(String.Format("Area: {0}", this.Area));
            sb.AppendLine(String.Format("ResetAfterWrite: {0}", this.ResetAfterWriteRequested));
            sb.AppendLine(String.Format("Version: {0}", this.Version));
            sb.AppendLine(String.Format("Data: {0}", (Data != null ? BitConverter.ToString(Data) : "NULL"))).ToString();
            return sb.ToString();
        }
    }

    public class XPortFlashResponsePacket : XPortFlashPacket
    {
        public byte[] Header { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Used for debugging to get the object state
        /// </summary>
        /// <returns>String containing the actual object state</returns>
        public override string ToDebugString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(base.ToDebugString()).AppendLine();
            // Only Data is written, so Header does not appear in this dump.
            sb.AppendLine(String.Format("Data: {0}", (Data != null ? BitConverter.ToString(Data) : "NULL"))).ToString();
            return sb.ToString();
        }
    }
}
