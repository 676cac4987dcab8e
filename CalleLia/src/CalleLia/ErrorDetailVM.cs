namespace CalleLia
{
    /// <summary>
    /// Detailed information about the error occurred
    /// </summary>
    public class ErrorDetailVM
    {
        /// <summary>
        /// The parameterless constructor leaves this false; the coded constructors default it to
        /// true.
        /// </summary>
        public bool Notify { get; set; }
        public ErrorCodeEnum ErrorCode { get; set; }
        private string userMessage;

        /// <summary>
        /// uživatelská hláška
        /// </summary>
        public string UserMessage
        {
            // A null or empty message is never returned. The getter falls back to the per-code
            // text, so assigning "" cannot blank the user message.
            get { return string.IsNullOrEmpty(userMessage) ? ErrorCodeEnumStr.EnumToString(this.ErrorCode) : userMessage; }
            set { userMessage = value; }
        }
        private string innerMessage;

        /// <summary>
        /// vnitřní hláška
        /// </summary>
        public string InnerMessage
        {
            // Falls back to the enum member name, not to the friendly text that UserMessage uses.
            get { return string.IsNullOrEmpty(innerMessage) ? this.ErrorCode.ToString() : innerMessage; }
            set { innerMessage = value; }
        }

        /// <summary>
        /// Leaves ErrorCode at the enum's default value and Notify false.
        /// </summary>
        public ErrorDetailVM() { }

        /// <summary>
        /// konstruktor pouze s chybovým kódem, v viditelnosti notifikace
        /// </summary>
        /// <param name="errorCode"></param>
        public ErrorDetailVM(ErrorCodeEnum errorCode, bool notify = true)
        {
            this.ErrorCode = errorCode;
            this.Notify = notify;
        }

        /// <summary>
        /// konstruktor pouze s chybovým kódem a uživatelskou hláškou
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="userMsg"></param>
        public ErrorDetailVM(ErrorCodeEnum errorCode, string userMsg, bool notify = true)
            : this(errorCode, notify)
        {
            this.UserMessage = userMsg;
        }

        /// <summary>
        /// konstruktor s chybovým kódem, uživatelskou a serverovou hláškou
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="userMsg"></param>
        /// <param name="innerMsg"></param>
        public ErrorDetailVM(ErrorCodeEnum errorCode, string userMsg, string innerMsg, bool notify = true)
            : this(errorCode, userMsg, notify)
        {
            this.InnerMessage = innerMsg;
        }

        public override string ToString()
        {
            // The output goes through the getters, so the fallback texts appear in place of unset
            // messages. Fields are separated by CRLF.
            return string.Format("Notify: {0},\r\nErrorCode: {1},\r\nUserMessage: {2},\r\nInnerMessage: {3}", this.Notify, this.ErrorCode, this.UserMessage, this.InnerMessage);
        }
    }
}
