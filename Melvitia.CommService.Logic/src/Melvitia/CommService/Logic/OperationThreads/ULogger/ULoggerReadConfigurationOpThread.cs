/*
 * Reads a ULogger device's configuration memory into one 66048-byte image and, on request, adds
 * RTC and device-information data. Body runs the static ReadConfigration with this thread's own
 * delegates. ReadConfigration and ReadDeviceInfo are public static and do every device action
 * through delegates, so they do not depend on a thread instance. ReadConfigration reads the Bcom
 * and Scommapp single pages, then the flagged configuration pages in runs of up to 16, then pings
 * with login for NConf, and optionally calls ReadFromRtc and ReadDeviceInfo. Each step returns
 * true to stop the chain, and every caller passes that back without building a result.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.ULogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.Utils.ConvertUtils;
using System;
using System.Collections;

namespace Melvitia.CommService.Logic.OperationThreads.ULogger
{
    public class ULoggerReadConfigurationOpThread : ULoggerOpThread
    {
        public ULoggerReadConfigurationOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : 
            base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Typed view of the base request data, matching the type that GetOpRequestDataType
        /// reports.
        /// </summary>
        private ULoggerReadConfRequestData RequestData => (ULoggerReadConfRequestData)requestData;

        protected override Type GetOpRequestDataType() => typeof(ULoggerReadConfRequestData);

        protected override void Body()
        {
            // The same CreateCmdExpectedSameCmdCodeAndSubAddressInResponse method group is passed
            // twice; C# binds it once to the with-data delegate type and once to the no-data type.
            // refreshSetupActKeeping is null here, so the page loop skips that call.
            var result = ReadConfigration(GetLastStartCommResponseData,
                RequestData, 
                GetTerminated, 
                WaitUntilCmdDoneWithSetErrorToOperation, 
                CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                CreateCmdExpectedSameCmdCodeAndSubAddressInResponse,
                CreateStartCommCmd,
                CreateTightlyCoupledHandlerOnlyCmd,
                null,
                SetOpProgressRatio,
                new ProgressBounds(),
                true,
                out ULoggerReadConfResponseData readConfData);
            // True means a step failed, the thread was terminated or progress reporting asked to
            // stop, so no success is reported.
            if (result)
                return;

            SetOpSuccDone(readConfData);
        }

        protected override string GetThreadName() => "ULoggerReadConfiguration";

        /// <summary>
        /// Returns true to stop (failed command, termination, or a progress setter returning true)
        /// and false on success; readConfData is set only after all pages are read. Progress bands
        /// are 0–5% Bcom page, 5–10% Scommapp page, 10–90% configuration pages and 90–100% device
        /// info.
        /// </summary>
        public static bool ReadConfigration(GetLastStartCommResponseDataDelegate getLastStartCommResponseData,
            ULoggerReadConfRequestData requestData,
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
            out ULoggerReadConfResponseData readConfData)
        {
            Command cmd = null;
            readConfData = null;
            // 66048 = 0x200 + 256 × 0x100: pages are written from offset 0x200, so page 255 ends
            // exactly at the end of the buffer.
            var confData = new byte[66048];
            // Bcom is read when Bcom or the whole Comm section is requested. Command 0x13 reads
            // one page (data byte 0x01) from the table's device address, and its 0x100 bytes go to
            // the table's buffer offset.
            if (requestData.SectionsMask.HasFlag(MemSectionsEnum.Bcom) || requestData.SectionsMask.HasFlag(MemSectionsEnum.Comm))
            {
                cmd = createCmd(0x13, ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.Bcom].CommAddr.GetBytesBigEndian(), new byte[] { 0x01 }, 0x0100);
                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                    return true;

                Array.Copy(((ULoggerProtocolResponse)cmd.Response).Packet.Data, 0, confData, ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.Bcom].SwAddr, 0x100);
            }

            var progressBounds2 = progressBounds.TransformBounds(0.0, 0.05);
            // A true return from the progress setter aborts the read here and at every later
            // progress call.
            if (setOpProgressRatio(progressBounds2.TransformRatioToBounds(1.0)))
                return true;

            // Same single-page read for Scommapp, which a Comm request also triggers.
            if (requestData.SectionsMask.HasFlag(MemSectionsEnum.Scommapp) || requestData.SectionsMask.HasFlag(MemSectionsEnum.Comm))
            {
                cmd = createCmd(0x13, ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.Scommapp].CommAddr.GetBytesBigEndian(), new byte[] { 0x01 }, 0x0100);
                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                    return true;

                Array.Copy(((ULoggerProtocolResponse)cmd.Response).Packet.Data, 0, confData, ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.Scommapp].SwAddr, 0x100);
            }

            progressBounds2 = progressBounds.TransformBounds(0.05, 0.1);
            if (setOpProgressRatio(progressBounds2.TransformRatioToBounds(1.0)))
                return true;

            progressBounds2 = progressBounds.TransformBounds(0.1, 0.9);
            // GetPageFlags turns the section mask into one flag per page. requestedPages counts
            // the set flags, so the progress ratio of the page phase runs from 0 to 1.
            BitArray pageFlags = ULoggerConfMemSectionPagesHelper.GetPageFlags(requestData.SectionsMask);

            int requestedPages = 0;
            foreach (bool page in pageFlags)
            {
                if (page)
                    requestedPages++;
            }

            var currPageId = 0;
            byte pagesInRequest;
            // Walks pages 0..255 and groups consecutive flagged pages into one read of at most 16.
            // Example: flags set for pages 3 to 20 give a 16-page read at page 3, then a 2-page
            // read at page 19; unflagged pages are skipped one at a time.
            for (var pageCount = 0; currPageId < 0x0100;)
            {
                // Termination is checked on each step, before any device traffic.
                if (getTerminated())
                    return true;

                pagesInRequest = 0;
                // The page-bound test comes first, so pageFlags is not indexed at 256 after page
                // 255.
                for (; currPageId + pagesInRequest < 0x0100 && pagesInRequest < 0x10 && pageFlags[currPageId + pagesInRequest]; pagesInRequest++)
                {
                }
                if (pagesInRequest > 0)
                {
                    // When supplied, this is called before each multi-page read, and a true result
                    // stops the read.
                    if (refreshSetupActKeeping != null)
                        if (refreshSetupActKeeping())
                            return true;

                    // Address bytes 0x81, 0x00, page, 0x00 select the start page. The data byte is
                    // the page count, and the size argument is count × 0x100, e.g. 16 pages give
                    // 0x1000.
                    cmd = createCmd(0x13, new byte[] { 0x81, 0x00, (byte)currPageId, 0x00 }, new byte[] { pagesInRequest }, (ushort)(pagesInRequest * 0x0100));
                    if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                        return true;

                    // Page p lands at 0x200 + p × 0x100. Since p ≤ 255, the ushort cast of p ×
                    // 0x100 (at most 65280) cannot overflow.
                    Array.Copy(((ULoggerProtocolResponse)cmd.Response).Packet.Data, 0, confData, 0x0200 + (ushort)(currPageId * 0x0100), (ushort)(pagesInRequest * 0x0100));
                    currPageId += pagesInRequest;
                }
                else
                {
                    currPageId++;
                }

                // pageCount grows only on real reads, so the ratio reaches 1.0 once every
                // requested page has been read.
                pageCount += pagesInRequest;
                if (setOpProgressRatio(progressBounds2.TransformRatioToBounds(pageCount / (double)requestedPages)))
                    return true;
            }

            // Logged-in ping after the page reads; its NConf is stored in the result with the
            // image.
            if (ULoggerPingOpThread.PingWithLogin(requestData, createStartCommCmd, createTightlyCoupledHandlerOnlyCmd, createCmd, waitUntilCmdDoneWithSetErrorToOperation, setOpToDone, out ULoggerPingResponseData pingResponseData, out byte _, false))
                return true;

            // The application bytes come from the last start-communication response: two firmware
            // bytes, then hardware id and software API.
            byte[] application = { 
                getLastStartCommResponseData().FW[0], 
                getLastStartCommResponseData().FW[1],
                getLastStartCommResponseData().HwId,
                getLastStartCommResponseData().SwApi};

            readConfData = new ULoggerReadConfResponseData(pingResponseData.NConf, confData, application);

            // RTC read is optional; readConfData already exists, so its result can be attached.
            if (requestData.ReadFromRtcRequested)
            {
                if (ULoggerReadFromRtcOpThd.ReadFromRtc(createCmdNoData, waitUntilCmdDoneWithSetErrorToOperation, setOpToDone, out ULoggerReadFromRtcResponseData readFromRtcResponseData))
                    return true;

                readConfData.ReadFromRtcResponseData = readFromRtcResponseData;
            }

            progressBounds2 = progressBounds.TransformBounds(0.9, 1.0);
            if (requestData.ReadDeviceInfoData)
            {
                // DateTime.MinValue is passed as the PC record start time, which ReadDeviceInfo
                // writes at offset 216.
                if (ReadDeviceInfo(requestData,
                    DateTime.MinValue,
                    waitUntilCmdDoneWithSetErrorToOperation,
                    createCmd, 
                    createCmdNoData,
                    createStartCommCmd,
                    createTightlyCoupledHandlerOnlyCmd,
                    setOpToDone,
                    out byte[] devInfoData))
                    return true;

                readConfData.JoinDeviceInfoData(devInfoData);
            }

            if (setOpProgressRatio(progressBounds2.TransformRatioToBounds(1.0)))
                return true;

            return false;
        }

        /// <summary>
        /// Builds a 512-byte device-info block from a logged-in ping, the current device states and
        /// a full (non-basic) measured-data read, in that order. On a true result devInfo is still
        /// all zeros, because filling starts only after all three reads. Byte 10 and bytes 238
        /// onward are never written.
        /// </summary>
        public static bool ReadDeviceInfo(
            OpRequestDataWithSecureCommCredentials requestDataWithSecureCommCredentials,
            DateTime startPCRecTime,
            WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd,
            CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData,
            CreateStartCommCmdDelegate createStartCommCmd,
            CreateTightlyCoupledHandlerOnlyCmdDelegate createTightlyCoupledHandlerOnlyCmd,
            bool setOpToDone,
            out byte[] devInfo)
        {
            devInfo = new byte[512];
            if (ULoggerPingOpThread.PingWithLogin(requestDataWithSecureCommCredentials, createStartCommCmd, createTightlyCoupledHandlerOnlyCmd, createCmd, waitUntilCmdDoneWithSetErrorToOperation, setOpToDone, out ULoggerPingResponseData pingResponseData, out byte _, false))
                return true;

            if (ULoggerReadCurrentDevStatesOpThread.ReadCurrentDevStates(waitUntilCmdDoneWithSetErrorToOperation, createCmdNoData, out ULoggerReadCurrentDevStatesResponseData readCurrentDevStatesResponseData, setOpToDone))
                return true;

            if (ULoggerReadCurrentMeasuredDataOpThread.ReadCurrentMeasuredData(false, waitUntilCmdDoneWithSetErrorToOperation, createCmdNoData, out ULoggerReadCurrentMeasuredDataResponseData readCurrentMeasuredDataResponseData, setOpToDone))
                return true;

            Array.Copy(pingResponseData.FW, 0, devInfo, 0, 2);
            devInfo[2] = pingResponseData.DevState;
            Array.Copy(pingResponseData.Reserve, 0, devInfo, 3, 3);
            devInfo[6] = pingResponseData.Scom;
            devInfo[7] = pingResponseData.NConf;
            devInfo[8] = pingResponseData.SetupAct;
            devInfo[9] = pingResponseData.SwApi;
            // AState becomes two bytes at 11–12.
            Array.Copy(AStateHelper.AStateToByteArray(readCurrentMeasuredDataResponseData.AState), 0, devInfo, 11, 2);
            devInfo[13] = readCurrentMeasuredDataResponseData.MemOccP;
            Array.Copy(readCurrentMeasuredDataResponseData.ATime, 0, devInfo, 14, 4);
            devInfo[18] = readCurrentMeasuredDataResponseData.Alarm1;
            devInfo[19] = readCurrentMeasuredDataResponseData.Alarm2;
            devInfo[20] = readCurrentMeasuredDataResponseData.BattP;
            devInfo[21] = readCurrentMeasuredDataResponseData.Aux0;
            devInfo[22] = readCurrentMeasuredDataResponseData.Aux1;
            devInfo[23] = readCurrentMeasuredDataResponseData.DevON;
            // Eight channels of 24 bytes each from offset 24: value, min, max, clear time, min
            // time and max time, 4 bytes each. Channel 7 fills 192–215.
            for (var c = 0; c < 8; c++)
            {
                Array.Copy(readCurrentMeasuredDataResponseData.Values[c], 0, devInfo, 24 + c * 24, 4);
                Array.Copy(readCurrentMeasuredDataResponseData.MinValues[c], 0, devInfo, 28 + c * 24, 4);
                Array.Copy(readCurrentMeasuredDataResponseData.MaxValues[c], 0, devInfo, 32 + c * 24, 4);
                Array.Copy(readCurrentMeasuredDataResponseData.ClrTimes[c], 0, devInfo, 36 + c * 24, 4);
                Array.Copy(readCurrentMeasuredDataResponseData.MinTimes[c], 0, devInfo, 40 + c * 24, 4);
                Array.Copy(readCurrentMeasuredDataResponseData.MaxTimes[c], 0, devInfo, 44 + c * 24, 4);
            }

            // Two timestamps at 216 and 220; the next field starts four bytes after each one.
            DateTimeConverts.DateTimeToBytes(startPCRecTime, devInfo, 216);
            DateTimeConverts.DateTimeToBytes(DateTime.Now, devInfo, 220);
            Array.Copy(readCurrentDevStatesResponseData.IntTemp, 0, devInfo, 224, 4);
            // PageId is stored high byte first at 228–229, followed by A2, A1 and A0 at 230–232.
            devInfo[228] = (byte)(readCurrentDevStatesResponseData.PageId >> 8);
            devInfo[229] = (byte)readCurrentDevStatesResponseData.PageId;
            devInfo[230] = (byte)(readCurrentDevStatesResponseData.A2);
            devInfo[231] = (byte)readCurrentDevStatesResponseData.A1;
            devInfo[232] = (byte)readCurrentDevStatesResponseData.A0;
            Array.Copy(readCurrentMeasuredDataResponseData.SlfBat, 0, devInfo, 233, 4);
            devInfo[237] = pingResponseData.HwId;
            return false;
        }
    }
}
