using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using ArgConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol.Consts;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    /// <summary>
    /// Operation's thread for reading raw data.
    /// </summary>
    /// <seealso cref="ULoggerOpThread" />
    internal class ULoggerReadRawDataOpThread : ULoggerOpThread
    {
        #region public methods

        /// <summary>
        /// Initializes a new instance of the ULoggerReadRawDataOpThread class.
        /// </summary>
        /// <param name="operationId">The operation identifier.</param>
        /// <param name="cmdsTable">Tabulka příkazů, kterou pro komunikaci s protokolem Beltevo používá operation.</param>
        /// <param name="device"></param>
        public ULoggerReadRawDataOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Can operation's RequestData be null?
        /// </summary>
        /// <returns>True if operation's RequestData can be null, otherwise false.</returns>
        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        /// <summary>
        /// Gets the name of the thread.
        /// </summary>
        protected override string GetThreadName()
        {
            return "ULoggerReadRawData";
        }

        /// <summary>
        /// Operation's thread body.
        /// </summary>
        protected override void Body()
        {
            // Reads the CMDRAW_SW subaddress once. The response is cast to BeltevoProtocolResponse
            // rather than ULoggerProtocolResponse.
            Command cmdReadSW = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse((byte)ArgConsts.CmdCodeEnum.CMD_READ_RAW, (byte)ArgConsts.CmdRawSubaddressEnum.CMDRAW_SW);

            // A true return means the command failed and the error is already on the operation, so
            // no result is set.
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmdReadSW))
            {
                return;
            }

            var rawSW = new ULoggerReadRawDataResponseData(((BeltevoProtocolResponse)cmdReadSW.Response).Packet.Data);

            SetOpSuccDone(rawSW);
        }

        #endregion
    }
}
