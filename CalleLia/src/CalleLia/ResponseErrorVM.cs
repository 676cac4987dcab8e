namespace CalleLia
{
    /// <summary>
    /// Error message
    /// </summary>
    public class ResponseErrorVM
    {
        public ErrorDetailVM ErrorDetail { get; set; }

        /// <summary>
        /// Leaves ErrorDetail null. ToString handles that case.
        /// </summary>
        public ResponseErrorVM() { }

        public ResponseErrorVM(ErrorDetailVM errorDetail)
        {
            ErrorDetail = errorDetail;
        }

        /// <summary>
        /// konstruktor pouze s chybovým kódem, zobrazuje se notifikace
        /// </summary>
        /// <param name="errorCode"></param>
        public ResponseErrorVM(ErrorCodeEnum errorCode)
        {
            // A call with only a code binds to this overload, not to the one with optional
            // parameters. C# prefers the candidate that needs no default arguments.
            ErrorDetail = new ErrorDetailVM(errorCode);
        }

        /// <summary>
        /// konstruktor s chybovým kódem a uživatelským textem, zobrazuje se notifikace
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="userMsg"></param>
        public ResponseErrorVM(ErrorCodeEnum errorCode, string userMsg)
        {
            // Notify is true here as well, through ErrorDetailVM's default.
            ErrorDetail = new ErrorDetailVM(errorCode, userMsg);
        }

        /// <summary>
        /// konstruktor s chybovým kódem, uživatelským textem a vnitřním textem
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="userMsg"></param>
        /// <param name="innerMsg"></param>
        /// <param name="notify"></param>
        public ResponseErrorVM(ErrorCodeEnum errorCode, string userMsg = null, string innerMsg = null, bool notify = true)
        {
            // Null messages are stored as given. ErrorDetailVM's getters replace them with the
            // code's texts when read.
            ErrorDetail = new ErrorDetailVM(errorCode, userMsg, innerMsg, notify);
        }

        public override string ToString()
        {
            string ret = "ErrorDetail: ";
            // Prints "ErrorDetail: null" instead of throwing when no detail was set.
            if (ErrorDetail == null)
                ret += "null";
            else
                ret += ErrorDetail.ToString();
            return ret;
        }
    }
}
