using System;
using System.Collections.Generic;

namespace Melvitia.Exceptions.DevComm
{
    /// <summary>
    /// Failure of the communication with a device.
    /// </summary>
    public class DevCommException : Exception
    {
        /// <summary>
        /// Filled only through AddRelatedException and never part of the InnerException chain, so
        /// ExcExplorer prints these in their own section.
        /// </summary>
        private readonly List<DevCommException> relatedExceptions = new List<DevCommException>();

        /// <summary>
        /// Protected, so outside code builds instances through the Create overloads.
        /// </summary>
        protected DevCommException(string message, Exception innerException, DevCommErrorEnum error)
            : base(message, innerException)
        {
            Error = error;
            // Wrapping keeps the device error code of a DevCommException inner. Error itself is
            // not taken over here; the caller's error argument wins.
            DevCommException inner = innerException as DevCommException;
            if (inner != null)
                DeviceErrorResponseCode = inner.DeviceErrorResponseCode;
        }

        public DevCommErrorEnum Error { get; private set; }

        /// <summary>
        /// Error code of the device's error response (when Error is DeviceRespondedError).
        /// </summary>
        public byte DeviceErrorResponseCode { get; set; }

        /// <summary>
        /// Exceptions that belong to this one without having caused it (e.g. the partial failures of an autodetection).
        /// </summary>
        internal IReadOnlyList<DevCommException> RelatedExceptions
        {
            get { return relatedExceptions; }
        }

        public void AddRelatedException(DevCommException exception)
        {
            relatedExceptions.Add(exception);
        }

        public static DevCommException Create(DevCommErrorEnum error)
        {
            return new DevCommException(string.Format("Device communication error: {0}.", error), null, error);
        }

        public static DevCommException Create(string message, DevCommErrorEnum error)
        {
            return new DevCommException(message, null, error);
        }

        public static DevCommException Create(Exception innerException, DevCommErrorEnum error)
        {
            // With a null inner the text is the same as Create(error). Otherwise the inner message
            // follows, e.g. "Device communication error: COMMUNICATION_TIMEOUT. " plus the inner
            // message.
            string message = (innerException == null)
                ? string.Format("Device communication error: {0}.", error)
                : string.Format("Device communication error: {0}. {1}", error, innerException.Message);
            return new DevCommException(message, innerException, error);
        }

        /// <summary>
        /// The error is taken over from innerException when it is a DevCommException, else it is UnexpectedError.
        /// </summary>
        public static DevCommException Create(string message, Exception innerException)
        {
            DevCommException inner = innerException as DevCommException;
            return new DevCommException(message, innerException, (inner != null) ? inner.Error : DevCommErrorEnum.UnexpectedError);
        }

        public static DevCommException Create(string message, Exception innerException, DevCommErrorEnum error)
        {
            return new DevCommException(message, innerException, error);
        }
    }
}
