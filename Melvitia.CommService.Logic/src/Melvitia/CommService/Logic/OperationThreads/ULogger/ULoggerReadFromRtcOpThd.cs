using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using ArgConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    /// <summary>
    /// Operation's thread for reading data from RTC.
    /// </summary>
    /// <seealso cref="ULoggerOpThread" />
    public class ULoggerReadFromRtcOpThd : ULoggerOpThread
    {
        #region public methods

        /// <summary>
        /// Initializes a new ULoggerReadFromRtcOpThd instance.
        /// </summary>
        /// <param name="operationId">The operation identifier.</param>
        /// <param name="cmdsTable">Tabulka příkazů, kterou pro komunikaci s protokolem Beltevo používá operation.</param>
        /// <param name="device"></param>
        public ULoggerReadFromRtcOpThd(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Reads data from RTC.
        /// </summary>
        /// <returns>True if reading failed, otherwise false.</returns>
        public static bool ReadFromRtc(
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmd,
            WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDone,
            bool setOpToDone,
            out ULoggerReadFromRtcResponseData responseData)
        {
            // Returns true on failure, leaving responseData null. Otherwise the 8 bytes read from
            // ADDRESS_RTC are wrapped.
            responseData = null;

            Command cmdReadRtc = createCmd((byte)ArgConsts.CmdCodeEnum.CMD_READ, ArgConsts.ADDRESS_RTC, 8);

            if (waitUntilCmdDone(cmdReadRtc, setOpToDone))
            {
                return true;
            }

            responseData = new ULoggerReadFromRtcResponseData(((ULoggerProtocolResponse)cmdReadRtc.Response).Packet.Data);

            return false;
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Can operation's RequestData be null?
        /// </summary>
        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        /// <summary>
        /// Operation's thread body.
        /// </summary>
        protected override void Body()
        {
            // setOpToDone is true, so on failure the operation state is already set and the body
            // simply returns.
            if (ReadFromRtc(
                    CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                    WaitUntilCmdDoneWithSetErrorToOperation,
                    true,
                    out ULoggerReadFromRtcResponseData responseData))
            {
                return;
            }

            SetOpSuccDone(responseData);
        }

        /// <summary>
        /// Gets the name of the thread.
        /// </summary>
        protected override string GetThreadName()
        {
            return "ULoggerReadFromRtc";
        }

        #endregion
    }
}
