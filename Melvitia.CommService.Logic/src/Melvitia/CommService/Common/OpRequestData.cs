namespace Melvitia.CommService.Common
{
    /// <summary>
    /// Input data of an operation (base of every *RequestData).
    /// </summary>
    public class OpRequestData
    {
        /// <summary>
        /// When true, the automatic start of communication does not compare the device serial number with DeviceIdent.SerialNumber.
        /// </summary>
        public bool StartCommSNCheckSkipRequested { get; set; }

        /// <summary>
        /// Checks the request data before the operation body runs; throws when they are not valid.
        /// </summary>
        public virtual void Verify()
        {
        }
    }

    /// <summary>
    /// Request data of devices that log in before communicating (ULogger, WebSensor2).
    /// </summary>
    public class OpRequestDataWithSecureCommCredentials : OpRequestData
    {
        /// <summary>
        /// Credentials for the login that these devices need before they communicate. Nothing in
        /// this class sets them, so the property stays null until it is assigned.
        /// </summary>
        public SecureCommCredentials SecureCommCredentials { get; set; }
    }

    /// <summary>
    /// Credentials of the secured communication with a device.
    /// </summary>
    public class SecureCommCredentials
    {
        /// <summary>
        /// PasswordType says which of Password and Sha1Pass holds the secret.
        /// </summary>
        public enum PasswordTypeEnum
        {
            Plain,
            Sha1
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public PasswordTypeEnum PasswordType { get; set; }
        /// <summary>
        /// A SHA-1 digest is always 20 bytes long.
        /// </summary>
        public byte[] Sha1Pass { get; set; }
    }

    /// <summary>
    /// Request data of an operation that continues an ancestor operation (see Operations.ChainingOpsSuccessorAncestorBinds).
    /// </summary>
    public interface IOpChainSuccessorRequestData
    {
        /// <summary>
        /// Ticket of the ancestor operation.
        /// </summary>
        uint AncestorTicket { get; }

        /// <summary>
        /// Response data of the ancestor operation, set by Operations.AddOp.
        /// </summary>
        IOpChainAncestorResponseData AncestorResponseData { get; set; }
    }
}
