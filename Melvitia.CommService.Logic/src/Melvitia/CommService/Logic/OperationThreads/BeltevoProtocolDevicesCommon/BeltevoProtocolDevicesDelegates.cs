using Melvitia.CommService.Common.OperationThreads;

namespace Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon
{
    /// <summary>
    /// Creates a command whose response carries the same command code and sub-address, with request data.
    /// </summary>
    public delegate Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate(byte commandCode, byte[] subAddress, byte[] data, int expectedResponseDataLength);

    /// <summary>
    /// Creates a command whose response carries the same command code and sub-address, without request data.
    /// </summary>
    public delegate Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate(byte commandCode, byte[] subAddress, int expectedResponseDataLength);

    /// <summary>
    /// Creates a command whose response is the plain OK answer.
    /// </summary>
    public delegate Command CreateCmdForOkResponseDelegate(byte commandCode, byte[] subAddress, byte[] data);

    /// <summary>
    /// Creates a command that only runs its TightlyCoupledHandler in the communication thread.
    /// </summary>
    public delegate Command CreateTightlyCoupledHandlerOnlyCmdDelegate();

    /// <summary>
    /// Gets the device information read when the communication was started.
    /// </summary>
    public delegate BeltevoProtocolDevicePingResponseData GetLastStartCommResponseDataDelegate();

    /// <summary>
    /// Keeps the device in its setup act; returns true when the thread is terminated or the keeping failed.
    /// </summary>
    public delegate bool RefreshSetupActKeepingDelegate();
}
