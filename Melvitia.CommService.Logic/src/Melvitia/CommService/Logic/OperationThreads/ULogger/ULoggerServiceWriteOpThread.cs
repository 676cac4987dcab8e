using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;


namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    /// <summary>
    /// Operation's thread for writing service.
    /// </summary>
    /// <seealso cref="ULoggerOpThread" />
    public class ULoggerServiceWriteOpThread : ULoggerOpThread
    {
        #region public methods

        /// <summary>
        /// Initializes a new instance of the ULoggerServiceWriteOpThread class.
        /// </summary>
        /// <param name="operationId">The operation identifier.</param>
        /// <param name="cmdsTable">Tabulka příkazů, kterou pro komunikaci s protokolem Beltevo používá operation.</param>
        /// <param name="device"></param>
        public ULoggerServiceWriteOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        #endregion


        #region protected methods

        /// <summary>
        /// Operation's thread body.
        /// </summary>
        protected override void Body()
        {
            var address = (requestData as ULoggerServiceWriteRequestData).Address;

            // Splits the address big-endian, most significant byte first; e.g. 0x81000100 becomes
            // 81 00 01 00.
            byte[] byteAddress = new byte[]
            {
                (byte)(address >> 24),
                (byte)(address >> 16),
                (byte)(address >> 8),
                (byte)(address),
            };

            Command cmdExpectedResponseMsgCmdPacket = this.CreateCmdForOkResponse(
                (byte)Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol.Consts.CmdCodeEnum.CMD_WRITE,
                byteAddress,
                (requestData as ULoggerServiceWriteRequestData).Data);

            // True means the write failed and the error is already set on the operation, so
            // SetOpSuccDone must be skipped.
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmdExpectedResponseMsgCmdPacket))
            {
                return;
            }

            SetOpSuccDone();
        }

        /// <summary>
        /// Gets the name of the thread.
        /// </summary>
        protected override string GetThreadName() => nameof(ULoggerServiceWriteOpThread);

        #endregion
    }
}
