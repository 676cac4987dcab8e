namespace Melvitia.Exceptions.Operation
{
    /// <summary>
    /// Errors of the operation queue (Operations, ManagerThread), as opposed to errors of the device communication.
    /// </summary>
    public enum OperationErrorEnum
    {
        /// <summary>
        /// Values are implicit from 0 in this order; inserting a member renumbers every member
        /// after it.
        /// </summary>
        OperationNotSupported,
        DevIdentInUseByDifferentOp,
        OpInProgressDevice,
        OpInProgressInterface,
        ConcurentOpInProgress,
        InvalidOpChainSuccessorRequestData,
        OptChainAncestorMissing,
        OpChainAncestorMismatchDevice,
        OpChainAncestorMismatchOpType,
        OpChainAncestorMismatchSN,
        OpChainedMismatchConnections,
        OpChainAncestorNotDone,
        OpChainAncestorFailed,
        OpInDoneState,
        TicketNotFound,
        OpUndertakenBySuccessorOp,
        ManagerTerminated,
    }
}
