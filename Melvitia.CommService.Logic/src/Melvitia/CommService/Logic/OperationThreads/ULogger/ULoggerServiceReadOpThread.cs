/*
 * Reads a span of device memory given by the request, counted in 256-byte pages from the request
 * address, into one buffer. It sends one read command for each full group of 16 pages, then one
 * more for any remaining pages, and copies each reply to its matching offset. Progress moves from
 * 0 to 1 by pages read, and the filled buffer is returned as the operation's successful result.
 */
using System;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    /// <summary>
    /// Operation's thread for reading service.
    /// </summary>
    /// <seealso cref="ULoggerOpThread" />
    public class ULoggerServiceReadOpThread : ULoggerOpThread
    {
        #region private constants

        /// <summary>
        /// Bytes per page; request page counts and read lengths are in these units, and each
        /// command reads at most 16 pages.
        /// </summary>
        private const int PageDataLength = 256;

        #endregion

        #region public methods

        /// <summary>
        /// Initializes a new instance of the ULoggerServiceReadOpThread class.
        /// </summary>
        /// <param name="operationId">The operation identifier.</param>
        /// <param name="cmdsTable">Tabulka příkazů, kterou pro komunikaci s protokolem Beltevo používá operation.</param>
        /// <param name="device"></param>
        public ULoggerServiceReadOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Gets the name of the thread.
        /// </summary>
        protected override string GetThreadName() => nameof(ULoggerServiceReadOpThread);

        /// <summary>
        /// Gets type of the operation's request data.
        /// </summary>
        /// <returns>A type of the operation's request data.</returns>
        protected override Type GetOpRequestDataType() => typeof(ULoggerServiceReadRequestData);

        #endregion

        #region private properties

        /// <summary>
        /// The as cast yields null when the request data is of another type.
        /// </summary>
        private ULoggerServiceReadRequestData RequestData => requestData as ULoggerServiceReadRequestData;

        #endregion

        #region private methods

        /// <summary>
        /// Operation's thread body.
        /// </summary>
        protected override void Body()
        {
            // Example: NumPages 37 gives two 16-page reads and one 5-page read, 9472 bytes in all.
            int numWholePages = RequestData.NumPages / 16;
            byte numOddPages = (byte)(RequestData.NumPages % 16);

            SetOpProgressRatio(0.0);

            ULoggerServiceReadResponseData responseData = new ULoggerServiceReadResponseData();

            // The buffer holds NumPages × 256 bytes; with NumPages 0 it is empty, no command is
            // sent, and progress goes straight from 0 to 1.
            responseData.Data = new byte[RequestData.NumPages * PageDataLength];

            int wholePageRepeatCmdNo = 0;
            while (wholePageRepeatCmdNo < numWholePages)
            {
                Command tryCmdReadMemoryPacket = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(
                    (byte)Consts.CmdCodeEnum.CMD_READ,
                    GetAddressByRepeatCmdNo(RequestData.Address, wholePageRepeatCmdNo),
                    new byte[] { 0x10 },
                    16 * PageDataLength);

                // A true result ends the body without reporting success.
                if (WaitUntilCmdDoneWithSetErrorToOperation(tryCmdReadMemoryPacket))
                {
                    return;
                }

                Array.Copy(((ULoggerProtocolResponse)tryCmdReadMemoryPacket.Response).Packet.Data, 0, responseData.Data, wholePageRepeatCmdNo * 16 * PageDataLength, 16 * PageDataLength);

                wholePageRepeatCmdNo++;

                // Progress is the number of pages read so far over NumPages, e.g. 32/37 after the
                // second read of 37 pages.
                SetOpProgressRatio((double)(wholePageRepeatCmdNo * 16) / RequestData.NumPages);
            }

            if (numOddPages > 0)
            {
                // After the loop the counter equals numWholePages, so the remainder is read at
                // Address + numWholePages × 4096 and stored at that same offset; for 37 pages,
                // that is 5 × 256 = 1280 bytes at 8192.
                Command tryCmdReadMemoryPacket = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(
                    (byte)Consts.CmdCodeEnum.CMD_READ,
                    GetAddressByRepeatCmdNo(RequestData.Address, wholePageRepeatCmdNo),
                    new byte[] { numOddPages },
                    numOddPages * PageDataLength);

                if (WaitUntilCmdDoneWithSetErrorToOperation(tryCmdReadMemoryPacket))
                {
                    return;
                }

                Array.Copy(((ULoggerProtocolResponse)tryCmdReadMemoryPacket.Response).Packet.Data, 0, responseData.Data, wholePageRepeatCmdNo * 16 * PageDataLength, numOddPages * PageDataLength);
            }

            SetOpProgressRatio(1.0);

            SetOpSuccDone(responseData);
        }

        /// <summary>
        /// Returns Address + repeatCmdNo × 4096 as four big-endian bytes; e.g. 0x00010000 with
        /// repeatCmdNo 2 gives 00 01 20 00.
        /// </summary>
        private byte[] GetAddressByRepeatCmdNo(uint address, int repeatCmdNo)
        {
            address = address + (uint)(repeatCmdNo * 16 * PageDataLength);

            return new byte[]
            {
                (byte)(address >> 24),
                (byte)(address >> 16),
                (byte)(address >> 8),
                (byte)(address), };
        }

        #endregion
    }
}
