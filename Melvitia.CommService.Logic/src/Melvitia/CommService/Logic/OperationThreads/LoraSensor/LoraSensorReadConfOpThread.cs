/*
 * Reads a LoRa sensor's 512-byte configuration in two 256-byte reads and packages it with four
 * header bytes from the last start-comm response. It can also append a 256-byte device-info block
 * assembled by ReadDeviceInfo. Body hands its own instance methods as delegates to the static
 * ReadConfigration, so another operation can reuse the same sequence with its own command
 * factories, progress range and done flag. In both static methods a true result from any delegate
 * makes the method return true at once. False means every step finished and the out value is
 * complete.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
    public class LoraSensorReadConfOpThread : LoraSensorOpThread
    {
        public LoraSensorReadConfOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Direct cast, so a request object of another type throws InvalidCastException here
        /// instead of producing null.
        /// </summary>
        private LoraSensorReadConfRequestData RequestData
        {
            get
            {
                return (LoraSensorReadConfRequestData)this.requestData;
            }
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(LoraSensorReadConfRequestData);
        }
        protected override string GetThreadName()
        {
            return "LoraSensorReadConfiguration";
        }
        protected override void Body()
        {
            LoraSensorReadConfResponseData response;
            // The same method group is passed for both factory parameters; C# binds it to
            // whichever overload matches each delegate type. On a true result Body leaves without
            // reporting success.
            if (ReadConfigration(GetLastStartCommResponseData, RequestData, GetTerminated, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateStartCommCmd, SetOpProgressRatio, new ProgressBounds(), true, out response)) return;

            SetOpSuccDone(response);
        }

        public static bool ReadConfigration(GetLastStartCommResponseDataDelegate getLastStartCommResponseData, 
            LoraSensorReadConfRequestData requestData, GetTerminatedDelegate getTerminated, 
            WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, 
            BeltevoProtocolDevicesCommon.CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd, 
            BeltevoProtocolDevicesCommon.CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData, 
            CreateStartCommCmdDelegate createStartCommCmd,
            SetOpProgressRatioDelegate setOpProgressRatio, 
            ProgressBounds progressBounds,
            bool setOpToDone, out LoraSensorReadConfResponseData readConfData)
        {
            Command cmd = null;
            readConfData = null;
            // Read #1 fills bytes 0x000–0x0FF and read #2 fills bytes 0x100–0x1FF.
            byte[] lorasensorReadConf = new byte[512];
            #region Read configuration #1
            cmd = createCmd((byte)BeltevoProtocolStdCmds.Cmd_Standard, new byte[] { 0x82, 0x00, 0x10, 0x00 }, new byte[] { 0x01 }, 0x100);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;
            // Exactly 0x100 bytes are copied, so response data shorter than that makes Array.Copy
            // throw ArgumentException.
            Array.Copy(((LoraSensorProtocolResponse)(cmd.Response)).Packet.Data, 0, lorasensorReadConf, 0, 0x100);
            // Progress within the caller's bounds is 40% after the first read and 80% after the
            // second; the last 20% is left for the device-info step.
            if (setOpProgressRatio(progressBounds.TransformRatioToBounds(0.4))) return true;
            #endregion

            #region Read configuration #2
            cmd = createCmd((byte)BeltevoProtocolStdCmds.Cmd_Standard, new byte[] { 0x81, 0x00, 0x00, 0x00 }, new byte[] { 0x01 }, 0x100);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;
            Array.Copy(((LoraSensorProtocolResponse)(cmd.Response)).Packet.Data, 0, lorasensorReadConf, 0x100, 0x100);
            if (setOpProgressRatio(progressBounds.TransformRatioToBounds(0.8))) return true;
            #endregion
            // Same four header bytes, in the same order, as the first four bytes of the block
            // built by ReadDeviceInfo.
            byte[] devInfo = new byte[] { getLastStartCommResponseData().FW[0], getLastStartCommResponseData().FW[1], getLastStartCommResponseData().HwId, getLastStartCommResponseData().SwApi };
             // Assigned before the optional device-info step, so if that step returns true the out
             // value is already set but lacks device info.
             readConfData = new LoraSensorReadConfResponseData(getLastStartCommResponseData().NConf, lorasensorReadConf, devInfo);
            #region device info
            // Takes the 0.8–1 slice of the caller's bounds; with bounds 0–1 the final ratio 1 maps
            // to 1.0. Progress reaches the top of the range whether or not device info was
            // requested.
            var progressBoundsConfirmed = progressBounds.TransformBounds(0.8, 1);
            if (requestData.ReadDeviceInfoData)
            {
                byte[] loraSensorDeviceInfo;
                if (ReadDeviceInfo(waitUntilCmdDoneWithSetErrorToOperation, createCmdNoData, createStartCommCmd, setOpToDone, out loraSensorDeviceInfo)) return true;
                readConfData.JoinDeviceInfoData(loraSensorDeviceInfo);
            }
            if (setOpProgressRatio(progressBoundsConfirmed.TransformRatioToBounds(1))) return true;//100%
            #endregion

            return false;
        }

        /// <summary>
        /// Pings first, then reads the serial number, user tag and parameters, and lays them into a
        /// 256-byte block. Bytes 0x00–0x07 come from the ping response, 0x08–0x23 from the serial,
        /// 0x24–0x3B from the user tag and 0x3C–0x47 from the parameters. The remaining bytes stay
        /// zero.
        /// </summary>
        public static bool ReadDeviceInfo(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, BeltevoProtocolDevicesCommon.CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData, CreateStartCommCmdDelegate createStartCommCmd, bool setOpToDone, out byte[] devInfo)
        {
            devInfo = new byte[256];
            LoraSensorPingResponseData pingRspData = null;
            if (LoraSensorPingOpThread.Ping(createStartCommCmd, waitUntilCmdDoneWithSetErrorToOperation, out pingRspData, setOpToDone)) return true;
            #region Device's serial number
            Command cmd = createCmdNoData((byte)BeltevoProtocolStdCmds.Cmd_IDEN, Consts.ADDRESS_ZERO, 0x1E);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;
            byte[] devSN = ((LoraSensorProtocolResponse)cmd.Response).Packet.Data;
            #endregion Device's serial number
            #region User Tag
            cmd = createCmdNoData((byte)BeltevoProtocolStdCmds.Cmd_USERTAG, Consts.ADDRESS_ZERO, 0x18);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;
            byte[] devUserTag = ((LoraSensorProtocolResponse)cmd.Response).Packet.Data;
            #endregion User Tag
            #region Parameters
            cmd = createCmdNoData((byte)BeltevoProtocolStdCmds.Cmd_PARAMETERS, Consts.ADDRESS_ZERO, 0x0C);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;
            byte[] devParameters = ((LoraSensorProtocolResponse)cmd.Response).Packet.Data;
            #endregion Parameters

            devInfo[0x00] = pingRspData.FW[0];
            devInfo[0x01] = pingRspData.FW[1];
            devInfo[0x02] = pingRspData.HwId;
            devInfo[0x03] = pingRspData.SwApi;
            devInfo[0x04] = pingRspData.Scom;
            devInfo[0x05] = pingRspData.NConf;
            devInfo[0x06] = pingRspData.BattP;
            devInfo[0x07] = pingRspData.CustId;

            // Skips the first two bytes of the serial response and copies 0x1E-2 = 28 bytes; 0x08
            // + 28 = 0x24, where the user tag begins. Data shorter than 30 bytes makes Array.Copy
            // throw.
            Array.Copy(devSN, 0x02, devInfo, 0x08, 0x1E-2);

            Array.Copy(devUserTag, 0x00, devInfo, 0x24, 0x18);
            Array.Copy(devParameters, 0x00, devInfo, 0x3C, 0x0C);
            return false;
        }

    }
}
