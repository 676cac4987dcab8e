/*
 * Exception carrying a ResponseErrorVM that describes the failure, built from a ready response or
 * from an error code alone, plus a flag allowing it to be logged.
 */
using System;

namespace CalleLia
{
    public class ExceptionBadRequest : Exception
    {
        public ResponseErrorVM ResponseErrorVM { get; set; }
        public bool CanLog { get; }

        public ExceptionBadRequest(ResponseErrorVM aResponseErrorVM, bool canLog = false)
        {
            this.ResponseErrorVM = aResponseErrorVM;
            CanLog = canLog;
        }

        public ExceptionBadRequest(ErrorCodeEnum errorCode, bool canLog = false)
        {
            ResponseErrorVM = new ResponseErrorVM(errorCode);
            CanLog = canLog;
        }
    }
}
