namespace Melvitia.CommService.Logic.OperationThreads
{
    /// <summary>
    /// OpThreadBase.WaitUntilCmdDoneWithSetErrorToOperation; returns true when the thread is terminated or the command failed.
    /// </summary>
    public delegate bool WaitUntilCmdDoneWithSetErrorToOperationDelegate(Command cmd, bool setToDone);

    /// <summary>
    /// OpThreadBase.SetOpProgressRatio; returns true when the thread is terminated.
    /// </summary>
    public delegate bool SetOpProgressRatioDelegate(double ratio);

    /// <summary>
    /// OpThreadBase.GetTerminated.
    /// </summary>
    public delegate bool GetTerminatedDelegate();

    /// <summary>
    /// Creates the command that starts the communication with the device (ping).
    /// </summary>
    public delegate Command CreateStartCommCmdDelegate();
}
