namespace CalleLia
{
    /// <summary>
    /// Successful response DTO
    /// </summary>
    public class ResponseOkVM
    {
        public string Message { get; set; }

        /// <summary>
        /// This is the only constructor, so a message argument is always supplied, though it may be
        /// null.
        /// </summary>
        public ResponseOkVM(string message)
        {
            Message = message;
        }
    }
}
