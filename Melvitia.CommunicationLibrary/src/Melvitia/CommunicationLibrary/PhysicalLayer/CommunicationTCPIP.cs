/*
 * Implements the Communication base's Internal hooks over a TcpClient. Opening connects to the
 * current TCP/IP ident's address and port within a bounded time, writes go straight to the network
 * stream, and reads take only bytes that have already arrived. The tcp field is the only
 * connection state: it is null before open and after close, and InternalIsOpen also requires
 * Connected.
 */
namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
	using System;
	using System.Net.Sockets;

	using Melvitia.CommunicationLibrary.Configurations;
	using Melvitia.CommunicationLibrary.DeviceIdentification;

	/// <summary>
	/// TCP/IP client connection. Reads never block: they return what has arrived.
	/// </summary>
	public class CommunicationTCPIP : Communication
	{
		/// <summary>
		/// Connect timeout used when PhysicalLayerTimeouts.ConnectTimeout is not set.
		/// </summary>
		private const Int32 DEFAULT_CONNECT_TIMEOUT = 3000;

		private TcpClient tcp;

		/// <summary>
		/// Constuctor for CommunicationTCPIP.
		/// </summary>
		/// <param name="timeouts">Timeouts of the physical layer.</param>
		public CommunicationTCPIP(PhysicalLayerTimeouts timeouts)
			: base(timeouts)
		{
			this.tcp = null;
		}

		public override int ReadBufferSize
		{
			get { return 4096; }
		}

		protected override bool InternalIsOpen()
		{
			return this.tcp != null && this.tcp.Connected;
		}

		protected override void InternalOpen()
		{
			ConnectionIdentTCPIP c = this.currentConnIdent as ConnectionIdentTCPIP;
			TcpClient client = new TcpClient();
			client.NoDelay = true;
			client.SendTimeout = 3000;
			// A ConnectTimeout of zero or less counts as unset and falls back to 3000 ms.
			Int32 connectTimeout = (timeouts.ConnectTimeout > 0) ? timeouts.ConnectTimeout : DEFAULT_CONNECT_TIMEOUT;
			// Waiting on ConnectAsync bounds the connect. On timeout the client is closed and tcp
			// stays null, so the connection does not count as open.
			if (!client.ConnectAsync(c.Address, c.Port).Wait(connectTimeout))
			{
				client.Close();
				throw new TimeoutException(String.Format("Connecting to {0}:{1} timed out after {2} ms.", c.Address, c.Port, connectTimeout));
			}
			this.tcp = client;
		}

		protected override void InternalClose()
		{
			if (this.tcp != null)
			{
				if (timeouts.WaitBeforeClose > 0)
				{
					System.Threading.Thread.Sleep(timeouts.WaitBeforeClose);
				}
				this.tcp.Close();
			}
			this.tcp = null;
		}

		protected override void InternalWrite(byte[] buffer, int offset, int count)
		{
			this.tcp.GetStream().Write(buffer, offset, count);
		}

		protected override int InternalRead(byte[] buffer, int offset, int count)
		{
			// Returns 0 at once when nothing is buffered, and caps the read at Available so Read
			// does not wait for data; for example, count 100 with 30 bytes available reads at most
			// 30.
			if (this.tcp.Available == 0)
			{
				return 0;
			}
			return this.tcp.GetStream().Read(buffer, offset, Math.Min(count, this.tcp.Available));
		}

		public override void Dispose()
		{
			// Closes only when an ident was set and the link is open; in every case it then drops
			// the client reference.
			if (this.currentConnIdent != null && this.IsOpen())
			{
				this.Close();
			}
			this.tcp = null;
		}

		protected override Type GetConnectionIdentType()
		{
			return typeof(ConnectionIdentTCPIP);
		}

		protected override void CheckNewConnIdent(ConnectionIdent newConnIdent)
		{
			ConnectionIdentTCPIP c = newConnIdent as ConnectionIdentTCPIP;

			// Rejects a null address or port 0 when a new ident is supplied.
			if (c.Address == null || c.Port == 0)
			{
				throw new ArgumentNullException("Some argument of connectionIdent is null.");
			}
		}
	}
}
