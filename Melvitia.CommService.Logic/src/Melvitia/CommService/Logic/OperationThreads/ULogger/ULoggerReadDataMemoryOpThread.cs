/*
 * Reads a ULogger's data memory in one operation, in this order: configuration, current device
 * states, a walk over data-flash pages, 64 extra 256-byte blocks, device info, and 16
 * service-memory blocks of 4096 bytes. The page walk starts at address 0, or at the record-pointer
 * page when memory is full, and keeps the most recent chain of pages whose ids follow one another.
 * Static ReadDataMemory receives every device action as a delegate, and each step returns true to
 * abort everything. Body passes this thread's own members, opens setup-act keeping before the read
 * and cancels it in a finally block. Progress is split into 0–0.05, 0.05–0.9, 0.9–0.95 and 0.95–1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using ArgConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol.Consts;
using Melvitia.Exceptions.DevComm;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    /// <summary>
    /// Operation's thread for reading data memory.
    /// </summary>
    /// <seealso cref="ULoggerSetupActKeeperOpThread" />
    internal class ULoggerReadDataMemoryOpThread : ULoggerSetupActKeeperOpThread
    {
        #region private constants

        /// <summary>
        /// Size of one data-flash page in bytes; each page read returns this many bytes, and
        /// IsValidDataPage throws on any other length.
        /// </summary>
        private const int DataFlashPageSize = 4096;
        /// <summary>
        /// Number of pages in data flash (512 × 4096 = 2097152 bytes); used as the expected count
        /// when memory is full and in the chain-length check after the walk.
        /// </summary>
        private const int DataFlashPagesCount = 512;
        /// <summary>
        /// Start address of the last page (511 × 4096); IncToNextPageAddress wraps from here to 0,
        /// and IsValidPageAddress rejects anything above it.
        /// </summary>
        private const uint LastDataFlashPageAddress = 2093056u;
        /// <summary>
        /// Largest record pointer accepted, 4 bytes below the end of flash (2097152 − 4); a larger
        /// pointer from the device is treated as 0.
        /// </summary>
        private const uint MaxRecordPointerAddr = 2097148u;
        /// <summary>
        /// The page walk keeps going for at least this many reads, even if the chain breaks
        /// earlier.
        /// </summary>
        private const int MinReadPagesCount = 5;

        #endregion

        #region public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ULoggerReadDataMemoryOpThread"/> class.
        /// </summary>
        /// <param name="operationId">The operation identifier.</param>
        /// <param name="cmdsTable">Tabulka příkazů, kterou pro komunikaci s protokolem Beltevo používá operation.</param>
        /// <param name="device"></param>
        public ULoggerReadDataMemoryOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Reads configuration, current device states, data pages and additional memory blocks of the device.
        /// </summary>
        /// <returns>True if reading was interrupted or failed, otherwise false.</returns>
        public static bool ReadDataMemory(
            OpRequestDataWithSecureCommCredentials requestDataWithSecureCommCredentials,
            GetLastStartCommResponseDataDelegate getLastStartCommResponseData,
            GetTerminatedDelegate getTerminated,
            WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData,
            CreateStartCommCmdDelegate createStartCommCmd,
            CreateTightlyCoupledHandlerOnlyCmdDelegate createTightlyCoupledHandlerOnlyCmd,
            RefreshSetupActKeepingDelegate refreshSetupActKeeping,
            SetOpProgressRatioDelegate setOpProgressRatio,
            ProgressBounds progressBounds,
            bool setOpToDone,
            out ULoggerReadDataMemoryResponseData readDataMemoryData)
        {
            // Taken before any command is sent and passed to ReadDeviceInfo near the end.
            DateTime startTime = DateTime.Now;
            readDataMemoryData = null;

            ULoggerReadConfRequestData readConfRequestData = new ULoggerReadConfRequestData
            {
                SectionsMask = MemSectionsEnum.DataMemoryInfo,
                ReadFromRtcRequested = true,
                ReadDeviceInfoData = false,
            };
            // Request data may be null because CanOpRequestDataBeNull returns true; the
            // credentials then stay null.
            readConfRequestData.SecureCommCredentials = requestDataWithSecureCommCredentials != null ? requestDataWithSecureCommCredentials.SecureCommCredentials : null;

            // Only the data-memory info section is read here, in the first 5% of progress; a true
            // result means interrupted or failed, so the whole method stops.
            if (ULoggerReadConfigurationOpThread.ReadConfigration(
                    getLastStartCommResponseData,
                    readConfRequestData,
                    getTerminated,
                    waitUntilCmdDoneWithSetErrorToOperation,
                    createCmd,
                    createCmdNoData,
                    createStartCommCmd,
                    createTightlyCoupledHandlerOnlyCmd,
                    refreshSetupActKeeping,
                    setOpProgressRatio,
                    progressBounds.TransformBounds(0d, 0.05),
                    setOpToDone,
                    out ULoggerReadConfResponseData readConfResponseData))
            {
                return true;
            }

            ProgressBounds dataPagesProgressBounds = progressBounds.TransformBounds(0.05, 0.9);

            ULoggerReadCurrentDevStatesResponseData currentDevStates = null;
            // Current states supply the memory-full bit, the record pointer and a page id; a true
            // result aborts.
            if (ULoggerReadCurrentDevStatesOpThread.ReadCurrentDevStates(waitUntilCmdDoneWithSetErrorToOperation, createCmdNoData, out currentDevStates, setOpToDone))
            {
                return true;
            }

            ushort aState = currentDevStates.AState;

            // An out-of-range pointer falls back to 0, so the walk starts at page 0 and expects
            // one page.
            uint recordPointerAddr = 0u;
            if (currentDevStates.RecordPointerAddr <= MaxRecordPointerAddr)
            {
                recordPointerAddr = currentDevStates.RecordPointerAddr;
            }

            ushort pageId = currentDevStates.PageId;
            uint pageAddress = 0u;
            // Counts every page up to the one holding the record pointer and is used only for
            // progress; e.g. pointer 10000 gives 10000 / 4096 = 2, plus 1 = 3 pages.
            int expectedPagesCount = (int)(recordPointerAddr / (uint)DataFlashPageSize) + 1;

            // With memory full, the walk starts at the page holding the record pointer (10000
            // rounds down to 8192), and all 512 pages are expected.
            if (AStateHelper.ULogger.GetAStateBit(aState, AStateBitsULoggerEnum.MemoryFull))
            {
                pageAddress = recordPointerAddr / (uint)DataFlashPageSize * (uint)DataFlashPageSize;
                expectedPagesCount = DataFlashPagesCount;
            }

            // currentSequence collects pages with consecutive ids, lastSequence keeps the chain
            // most recently closed, and lastPageId is the newest id in currentSequence. Starting
            // lastPageId at 0 lets a first page with id 1 extend the chain; any other first id
            // starts a chain through the else branch.
            int readPagesCount = 0;
            bool isSequenceBroken = true;
            List<byte[]> currentSequence = new List<byte[]>();
            List<byte[]> lastSequence = new List<byte[]>();
            ushort lastPageId = 0;

            // The loop ends on the first page that breaks the chain once at least five pages have
            // been read; lastSequence then holds the chain that this page ended.
            do
            {
                if (refreshSetupActKeeping())
                {
                    return true;
                }

                // Each pass first refreshes the setup act, then reads one page; a true result from
                // either aborts.
                if (ReadDataFlashPage(pageAddress, out byte[] pageData, createCmd, waitUntilCmdDoneWithSetErrorToOperation, setOpToDone))
                {
                    return true;
                }

                if (IsValidDataPage(pageData))
                {
                    pageId = GetPageId(pageData);
                }

                // A valid page whose id is one above the previous id (65535 is followed by 0)
                // extends the current chain.
                if (IsValidDataPage(pageData) && IsSuccesorPage(lastPageId, pageId))
                {
                    currentSequence.Add(pageData);
                    lastPageId = pageId;
                    isSequenceBroken = false;
                }
                else
                {
                    // Any other page closes the chain: a non-empty chain replaces lastSequence. A
                    // valid page that broke the chain starts the next one, while an invalid page
                    // leaves it empty.
                    if (currentSequence.Count > 0)
                    {
                        lastSequence = currentSequence;
                        currentSequence = new List<byte[]>();
                    }

                    isSequenceBroken = true;

                    if (IsValidDataPage(pageData))
                    {
                        currentSequence.Add(pageData);
                        lastPageId = pageId;
                    }
                }

                // The address wraps from the last page to 0, so a memory-full walk that starts
                // mid-flash continues from the beginning.
                IncToNextPageAddress(ref pageAddress);
                readPagesCount++;

                // The ratio counts pages before the current one, so the first page reports 0; with
                // 3 expected pages, the third page reports 2/3.
                if (setOpProgressRatio(dataPagesProgressBounds.TransformRatioToBounds((readPagesCount - 1d) / expectedPagesCount)))
                {
                    return true;
                }
            }
            while (!isSequenceBroken || readPagesCount < MinReadPagesCount);

            // With memory full, the closed chain must hold at least 511 of the 512 pages;
            // otherwise the data is rejected as an invalid response.
            if (AStateHelper.ULogger.GetAStateBit(aState, AStateBitsULoggerEnum.MemoryFull) && lastSequence.Count < DataFlashPagesCount - 1)
            {
                throw DevCommException.Create(string.Format("Count of read pages: ({0})", lastSequence.Count), DevCommErrorEnum.InvalidResponseData);
            }

            // Chain pages are joined in read order; every page in the list passed the 4096-byte
            // length check, so each copy fills exactly one slot.
            byte[] dataPages = new byte[lastSequence.Count * DataFlashPageSize];
            for (int pageNo = 0; pageNo < lastSequence.Count; pageNo++)
            {
                Array.Copy(lastSequence[pageNo], 0, dataPages, pageNo * DataFlashPageSize, DataFlashPageSize);
            }

            // Extra data is 64 blocks of 256 bytes (16384 in all) at 256-byte steps from a fixed
            // base, reported over 90%–95% of progress.
            ProgressBounds additionalDataProgressBounds = progressBounds.TransformBounds(0.9, 0.95);
            byte[] additionalData = new byte[16384];

            for (int blockNo = 0; blockNo < 64; blockNo++)
            {
                byte[] blockAddress = Numerics.GetBytesBigEndian(0x82002400u + (uint)(blockNo * 256));
                // The one-byte argument equals the expected length in 256-byte units: 1 here for
                // 256 bytes, and 16 for the 4096-byte page and service reads.
                Command cmdReadBlock = createCmd((byte)ArgConsts.CmdCodeEnum.CMD_READ, blockAddress, new byte[] { 1 }, 256);

                if (waitUntilCmdDoneWithSetErrorToOperation(cmdReadBlock, setOpToDone))
                {
                    return true;
                }

                // Block n is stored at offset n × 256; e.g. block 3 is read from base + 0x300 and
                // stored at offset 768.
                Array.Copy(((ULoggerProtocolResponse)cmdReadBlock.Response).Packet.Data, 0, additionalData, blockNo * 256, 256);

                if (setOpProgressRatio(additionalDataProgressBounds.TransformRatioToBounds((blockNo + 1d) / 64d)))
                {
                    return true;
                }
            }

            // Device info, left out of the configuration read above, is read here with startTime
            // and merged into readConfResponseData, which becomes part of the result.
            if (ULoggerReadConfigurationOpThread.ReadDeviceInfo(
                    requestDataWithSecureCommCredentials,
                    startTime,
                    waitUntilCmdDoneWithSetErrorToOperation,
                    createCmd,
                    createCmdNoData,
                    createStartCommCmd,
                    createTightlyCoupledHandlerOnlyCmd,
                    setOpToDone,
                    out byte[] deviceInfoData))
            {
                return true;
            }

            readConfResponseData.JoinDeviceInfoData(deviceInfoData);

            // Service memory is 16 reads of 4096 bytes (65536 in all), reported over the last 5%
            // of progress.
            ProgressBounds serviceMemoryProgressBounds = progressBounds.TransformBounds(0.95, 1d);
            byte[] serviceMemoryData = new byte[65536];
            int repeatCmdsCount = 16;

            // Builds the big-endian address of the n-th read in 4096-byte steps (16 × 256); e.g. n
            // = 2 from 0x8E1B0000 gives 0x8E1B2000.
            Func<uint, int, byte[]> getAddressByRepeatCmdNo = (address, repeatCmdNo) =>
            {
                address += (uint)(repeatCmdNo * 16 * 256);

                return new byte[]
                {
                    (byte)(address >> 24),
                    (byte)(address >> 16),
                    (byte)(address >> 8),
                    (byte)address,
                };
            };

            int repeatCmdNumber = 0;
            while (repeatCmdNumber < repeatCmdsCount)
            {
                Command cmdReadServiceMemory = createCmd((byte)ArgConsts.CmdCodeEnum.CMD_READ, getAddressByRepeatCmdNo(0x8E1B0000u, repeatCmdNumber), new byte[] { 16 }, 4096);

                if (waitUntilCmdDoneWithSetErrorToOperation(cmdReadServiceMemory, setOpToDone))
                {
                    return true;
                }

                // Read n is stored at offset n × 4096.
                Array.Copy(((ULoggerProtocolResponse)cmdReadServiceMemory.Response).Packet.Data, 0, serviceMemoryData, repeatCmdNumber * 4096, 4096);

                repeatCmdNumber++;

                // The counter is incremented first, so after read k the ratio is k × 16 / 256,
                // which reaches 1 after the 16th read.
                if (setOpProgressRatio(serviceMemoryProgressBounds.TransformRatioToBounds(repeatCmdNumber * 16 / 256d)))
                {
                    return true;
                }
            }

            // The output is set only here; on every early return it stays null.
            readDataMemoryData = new ULoggerReadDataMemoryResponseData(dataPages, readConfResponseData, additionalData, serviceMemoryData);

            return false;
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
        /// Operation's thread body.
        /// </summary>
        protected override void Body()
        {
            // A true result ends the body before the try block, so no cancel is issued.
            if (StartSetupActKeeping(SetupActEnum.ReadDataMemory))
            {
                return;
            }

            ULoggerReadDataMemoryResponseData responseData = null;
            bool opFailed = false;

            try
            {
                // Body passes its own members for every delegate, and the same overloaded method
                // group serves both createCmd and createCmdNoData; the progress bounds are the
                // defaults, and setOpToDone is false.
                if (ReadDataMemory(
                        (OpRequestDataWithSecureCommCredentials)requestData,
                        GetLastStartCommResponseData,
                        GetTerminated,
                        WaitUntilCmdDoneWithSetErrorToOperation,
                        CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                        CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                        this.CreateStartCommCmd,
                        CreateTightlyCoupledHandlerOnlyCmd,
                        RefreshSetupActKeeping,
                        SetOpProgressRatio,
                        new ProgressBounds(),
                        false,
                        out responseData))
                {
                    // Returning here still runs the finally block, so keeping is cancelled and a
                    // failed state is finalised.
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the read, such as the page-count DevCommException, mark the
                // operation failed instead of propagating.
                SetOpFailed(ex, false);
            }
            finally
            {
                try
                {
                    // Cancel runs on every path once the try block is entered; an exception from
                    // it is also recorded as a failure.
                    CancelSetupActKeeping();
                }
                catch (Exception ex)
                {
                    SetOpFailed(ex, false);
                }
                finally
                {
                    // Runs last on every path and reports through opFailed whether the operation
                    // ended in the failed state.
                    SetOpToDoneIfOpInFailedState(out opFailed);
                }
            }

            // Success is reported only when nothing failed and the thread was not terminated.
            if (opFailed || Terminated)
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
            return "ReadDataMemory";
        }

        #endregion

        #region private methods

        private static bool ReadDataFlashPage(
            uint pageAddress,
            out byte[] pageData,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
            WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            bool setOpToDone)
        {
            // Only page-aligned addresses up to the last page are read; any other address throws
            // ArgumentException.
            if (!IsValidPageAddress(pageAddress))
            {
                throw new ArgumentException("ULoggerReadDataMemoryOpThread.GetNextPageAddress invalid argument pageAddress");
            }

            byte[] address = Numerics.GetBytesBigEndian(pageAddress);
            // Argument 16 with 4096 expected bytes requests one whole page.
            Command cmdReadPage = createCmd((byte)ArgConsts.CmdCodeEnum.CMD_READ, address, new byte[] { 16 }, DataFlashPageSize);

            if (waitUntilCmdDoneWithSetErrorToOperation(cmdReadPage, setOpToDone))
            {
                pageData = null;
                return true;
            }

            // The page bytes come from PacketWithPN, while the other reads in this class use
            // Packet.
            pageData = ((ULoggerProtocolResponse)cmdReadPage.Response).PacketWithPN.Data;

            return false;
        }

        private static void IncToNextPageAddress(ref uint pageAddress)
        {
            if (!IsValidPageAddress(pageAddress))
            {
                throw new ArgumentException("ULoggerReadDataMemoryOpThread.GetNextPageAddress invalid argument pageAddress");
            }

            // Example: 8192 advances to 12288, while 2093056 (the last page) wraps to 0.
            if (pageAddress >= LastDataFlashPageAddress)
            {
                pageAddress = 0u;
                return;
            }

            pageAddress = pageAddress + (uint)DataFlashPageSize;
        }

        private static bool IsValidPageAddress(uint pageAddress)
        {
            // Example: 4096 and 2093056 pass; 4097 is not aligned, and 2097152 is past the last
            // page.
            return pageAddress % (uint)DataFlashPageSize == 0u && pageAddress <= LastDataFlashPageAddress;
        }

        private static bool IsValidDataPage(byte[] pageData)
        {
            // Null or wrong-length input throws instead of returning false; GetPageId relies on
            // these checks.
            if (pageData == null)
            {
                throw new ArgumentNullException("ULoggerReadDataMemoryOpThread.IsValidDataPage: Parameter data must not be null.");
            }

            if (pageData.Length != DataFlashPageSize)
            {
                throw new ArgumentException(string.Format("ULoggerReadDataMemoryOpThread.IsValidDataPage: Invalid length of parameter data. Data length is ({0}).", pageData.Length));
            }

            // A page counts as a data page when bytes 2 and 3 match either the extended or the
            // simple header mark; no other bytes are checked.
            return (pageData[2] == ArgConsts.DATAFLASH_EXTENDED_HEADER_MARK[0] && pageData[3] == ArgConsts.DATAFLASH_EXTENDED_HEADER_MARK[1])
                || (pageData[2] == ArgConsts.DATAFLASH_SIMPLE_HEADER_MARK[0] && pageData[3] == ArgConsts.DATAFLASH_SIMPLE_HEADER_MARK[1]);
        }

        private static ushort GetPageId(byte[] pageData)
        {
            // The result is ignored; the call is made only for its null and length checks.
            IsValidDataPage(pageData);

            byte[] pageIdBytes = new byte[2];
            // The page id is the first two bytes read little-endian; reversing them on big-endian
            // hosts gives the same result everywhere, e.g. bytes 0x34 0x12 give 0x1234.
            Array.Copy(pageData, 0, pageIdBytes, 0, 2);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(pageIdBytes);
            }

            return BitConverter.ToUInt16(pageIdBytes, 0);
        }

        private static bool IsSuccesorPage(ushort thisPageId, ushort succesorPageId)
        {
            // Ids wrap, so 65535 is followed by 0; otherwise the next id must be exactly one more,
            // e.g. 7 then 8. The sum below is computed as int, so without this branch 65535 + 1
            // would never equal 0.
            if (thisPageId == ushort.MaxValue)
            {
                return succesorPageId == 0;
            }

            return thisPageId + 1 == succesorPageId;
        }

        #endregion
    }
}
