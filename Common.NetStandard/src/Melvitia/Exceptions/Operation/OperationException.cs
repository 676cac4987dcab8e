/*
 * Exception carrying an OperationErrorEnum code; the one-argument constructor builds its message
 * from the code's name, e.g. "Operation error: TicketNotFound."
 */
using System;

namespace Melvitia.Exceptions.Operation
{
    public class OperationException : Exception
    {
        public OperationException(OperationErrorEnum error)
            : this(string.Format("Operation error: {0}.", error), error)
        {
        }

        public OperationException(string message, OperationErrorEnum error)
            : base(message)
        {
            Error = error;
        }

        public OperationErrorEnum Error { get; private set; }
    }
}
