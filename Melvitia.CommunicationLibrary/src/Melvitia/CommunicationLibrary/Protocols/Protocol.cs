using System;
using System.Linq;
using System.Threading;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibrary.Protocols
{
    /// <summary>
    /// Base of the device protocols. Controller.GeneralCommand calls, per attempt: ResetCommunication (from the
    /// configured attempt on), Send, AfterSendHandler, Receive, CheckDeviceResponsedError, CheckIfResponseExpected.
    /// Communication.Read never blocks, so the protocols poll it through ReadByte within their timeouts.
    /// A whole chunk is read from the layer at a time (a UDP datagram must be read at once) and kept in a
    /// receive buffer; Send drops what is left there and what is waiting in the layer (late answers of earlier attempts).
    /// </summary>
    public abstract class Protocol
    {
        protected readonly Communication communication;

        /// <summary>
        /// rxBuffer holds rxCount bytes from the last Fill, and rxPos is the next unread one; rxPos
        /// &gt;= rxCount means nothing is left.
        /// </summary>
        private byte[] rxBuffer = new byte[0];
        private int rxCount;
        private int rxPos;

        protected Protocol(Communication communication, ProtocolConfigration configuration)
        {
            this.communication = communication;
            Configuration = configuration;
        }

        public ProtocolConfigration Configuration { get; set; }

        /// <summary>
        /// Closes and opens the physical layer again.
        /// </summary>
        public virtual void ResetCommunication()
        {
            communication.Reset();
            // Bytes buffered before the reset are dropped so they cannot be taken as an answer on
            // the reopened layer.
            DiscardReceived();
        }

        public abstract void Send(Request request);

        /// <summary>
        /// Copies into the response what its parsing and checks need from the request.
        /// </summary>
        public virtual void AfterSendHandler(Request request, Response response)
        {
        }

        public abstract void Receive(Response response);

        /// <summary>
        /// Throws DevCommException DeviceRespondedError (with DeviceErrorResponseCode) when the device answered with an error.
        /// </summary>
        public virtual void CheckDeviceResponsedError(Response response)
        {
        }

        /// <summary>
        /// Throws DevCommException UnexpectedResponse when the answer does not belong to the request.
        /// </summary>
        public virtual void CheckIfResponseExpected(Response response)
        {
        }

        /// <summary>
        /// An error answer is worth another attempt when its code is listed in ErrorResponseRepeatForResponseCodes,
        /// or, when no code is listed, when RepeatAttemptIfErrorResponseDetected is set.
        /// </summary>
        public virtual bool CanRepeatAfterDeviceRespondedError(Response response, DevCommException exc)
        {
            // A listed code decides on its own, and any code not in the list is not repeated.
            if (response.ErrorResponseRepeatForResponseCodes.Length > 0)
            {
                return response.ErrorResponseRepeatForResponseCodes.Contains(exc.DeviceErrorResponseCode);
            }
            return response.RepeatAttemptIfErrorResponseDetected;
        }

        protected static DevCommException CreateDeviceError(byte deviceErrorCode)
        {
            DevCommException exc = DevCommException.Create(string.Format("Device responded with error code 0x{0:X2}.", deviceErrorCode), DevCommErrorEnum.DeviceRespondedError);
            exc.DeviceErrorResponseCode = deviceErrorCode;
            return exc;
        }

        /// <summary>
        /// Throws DevCommException UnexpectedResponse when the answer's command code is not the one expected.
        /// </summary>
        protected static void CheckCommandCode(byte answered, byte expected)
        {
            if (answered != expected)
            {
                throw DevCommException.Create(string.Format("Command code 0x{0:X2} answered, 0x{1:X2} expected.", answered, expected), DevCommErrorEnum.UnexpectedResponse);
            }
        }

        /// <summary>
        /// Throws DevCommException UnexpectedResponse when the answer does not start with prefix (none expected when null).
        /// </summary>
        protected static void CheckAnswerPrefix(byte[] answer, byte[] prefix, string answerName)
        {
            // A null prefix accepts any answer, the empty one included.
            prefix = prefix ?? new byte[0];
            if (answer.Length < prefix.Length || !answer.Take(prefix.Length).SequenceEqual(prefix))
            {
                throw DevCommException.Create(answerName + " answer does not start with the expected bytes.", DevCommErrorEnum.UnexpectedResponse);
            }
        }

        /// <summary>
        /// Drops the unread bytes and writes the packet.
        /// </summary>
        protected void WritePacket(byte[] rawPacket)
        {
            // The drop comes before the write so that a late answer to an earlier attempt is not
            // read as the answer to this packet.
            DiscardReceived();
            communication.Write(rawPacket, 0, rawPacket.Length);
        }

        /// <summary>
        /// Waits up to timeout ms for the next received byte.
        /// </summary>
        /// <returns>False if no byte came in time.</returns>
        protected internal bool ReadByte(int timeout, out byte value)
        {
            // The timeout counts from this call and is checked only after a Fill returned nothing.
            // With timeout 0, exactly one Fill is tried.
            int start = Environment.TickCount;
            while (rxPos >= rxCount)
            {
                if (!Fill())
                {
                    if (Communication.GetElapsedTime(Environment.TickCount, start) >= timeout)
                    {
                        value = 0;
                        return false;
                    }
                    // Sleeping keeps the poll from spinning. The actual wait can overshoot the
                    // timeout by the sleep granularity.
                    Thread.Sleep(1);
                }
            }
            value = rxBuffer[rxPos++];
            return true;
        }

        /// <summary>
        /// Reads count bytes: the first within firstTimeout, each next within nextTimeout.
        /// Throws COMMUNICATION_TIMEOUT when nothing came, PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT when the bytes stopped.
        /// </summary>
        protected byte[] ReadBytes(int count, int firstTimeout, int nextTimeout)
        {
            byte[] result = new byte[count];
            for (int i = 0; i < count; i++)
            {
                // Each byte's timeout starts at its own ReadByte, so count bytes can take up to
                // firstTimeout + (count - 1) * nextTimeout. For example, 5 bytes at 1000/50 ms
                // take up to 1200 ms. A count of 0 reads nothing.
                if (!ReadByte(i == 0 ? firstTimeout : nextTimeout, out result[i]))
                {
                    throw (i == 0)
                        ? DevCommException.Create(string.Format("No response within {0} ms.", firstTimeout), DevCommErrorEnum.COMMUNICATION_TIMEOUT)
                        : DevCommException.Create(string.Format("Response interrupted after {0} of {1} bytes.", i, count), DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads what the layer has now (never blocks).
        /// </summary>
        private bool Fill()
        {
            // At least one byte is always requested, even if ReadBufferSize is 0, and the buffer
            // only ever grows.
            int size = Math.Max(communication.ReadBufferSize, 1);
            if (rxBuffer.Length < size)
            {
                rxBuffer = new byte[size];
            }
            // Fill overwrites the buffer from the start, so it must only be called once every
            // buffered byte is consumed or is to be dropped.
            rxPos = 0;
            rxCount = communication.Read(rxBuffer, 0, size);
            return rxCount > 0;
        }

        private void DiscardReceived()
        {
            rxPos = 0;
            rxCount = 0;
            // On a closed layer only the counters are cleared.
            if (communication.IsOpen())
            {
                // Reads until the layer has nothing at this moment; bytes arriving afterwards are
                // kept for the next read.
                while (Fill())
                {
                }
                rxCount = 0;
            }
        }
    }
}
