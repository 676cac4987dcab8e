namespace Melvitia.CommunicationLibrary.PhysicalLayer
{
	using System;
	using System.Net.Sockets;

	using Melvitia.CommunicationLibrary.Configurations;
	using Melvitia.CommunicationLibrary.DeviceIdentification;

	/// <summary>
	/// Note: *DontCareFrameSize* property of communication config cannot be false.
	/// </summary>
	public class CommunicationUDP : Communication
	{
		#region Attributes

		// UDP depends on states of this object and variable *isOpen*.

		private UdpClient udp;

		/// <summary>
		/// This is the only open state. udp is null while closed.
		/// </summary>
		private Boolean isOpen;

		#endregion

		#region Constructor members

		/// <summary>
		/// Constuctor for CommunicationUDP.
		/// </summary>
		/// <param name="timeouts">Timeouts of the physical layer.</param>
		public CommunicationUDP(PhysicalLayerTimeouts timeouts)
			: base(timeouts)
		{
			this.udp = null;
		}

		#endregion

		#region Abstract members implementing

		protected override bool InternalIsOpen()
		{
			return this.isOpen;
		}

		protected override void InternalOpen()
		{
			// Each open creates a new client; InternalClose disposes the previous one.
			this.udp = new UdpClient();

			/*
			 * Setting timeouts is very bad way for implementing non blocking read, but our
			 * architecture do not make other solution. 
			 */
			this.udp.Client.ReceiveTimeout = 1;

			// The 1 ms ReceiveTimeout above keeps Receive from blocking for long. Sends may wait
			// up to 3000 ms.
			this.udp.Client.SendTimeout = 3000;


			// Make connect to port and address
			ConnectionIdentUDP c = this.currentConnIdent as ConnectionIdentUDP;
			// After Connect, Send needs no endpoint.
			this.udp.Connect(c.Address, c.Port);


			// Set only after Connect succeeds, so a failed open still reports closed.
			this.isOpen = true;
		}

		protected override void InternalClose()
		{
			// Close can be called before any open, when udp is still null.
			if (this.udp != null)
			{
				this.udp.Close();
			}

			this.udp = null;

			this.isOpen = false;
		}

		protected override void InternalWrite(byte[] buffer, int offset, int count)
		{
			Byte[] nBuffer;

			// Create nBuffer such that buffer.length == count. Then DCFS logic can be work correctly.
			if (offset > 0)
			{
				// Send(byte[], int) always sends from index 0, so a non-zero offset needs a copy
				// that starts at 0.
				nBuffer = new Byte[count];
				Array.Copy(buffer, offset, nBuffer, 0, count);
			}
			else
			{
				nBuffer = buffer;
			}


			/*
			 * UDP is a connections-less transport.There isn't IO operations on the network:
			 * send operation always success, without creating datagram!
			 */
			this.udp.Send(nBuffer, count);
		}

		public override int ReadBufferSize
		{
			// This is a fixed value and is not read from the socket.
			get { return 512; }
		}

		protected override int InternalRead(byte[] buffer, int offset, int count)
		{
			// If no available, return now
			if (udp.Client.Available == 0)
			{
				return 0;
			}

			// If datagram come, receive it.
			return udp.Client.Receive(buffer, offset, count, SocketFlags.None);
		}

		public override void Dispose()
		{
			if (this.IsOpen())
			{
				this.Close();
			}

			this.udp = null;
		}

		protected override Type GetConnectionIdentType()
		{
			return typeof(ConnectionIdentUDP);
		}

		#endregion

		protected override void CheckNewConnIdent(ConnectionIdent newConnIdent)
		{
			ConnectionIdentUDP c = newConnIdent as ConnectionIdentUDP;

			// Port 0 is rejected along with a null address.
			if (c.Address == null || c.Port == 0)
			{
				throw new ArgumentNullException("Some argument of connectionIdent is null.");
			}
		}
	}
}
