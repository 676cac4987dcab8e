using System;
using System.Linq;
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.SgxSensor;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.SgxSensorProtocol;
using Melvitia.CommunicationLibrary.DeviceIdentification;


namespace Melvitia.CommService.Logic.OperationThreads.SgxSensor
{
    #region Ping

    public class SgxSensorPingOpThread : SgxSensorOpThread
    {
        public SgxSensorPingOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// Ping takes no request data.
        /// </summary>
        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        /// <summary>
        /// Body sends StartComm itself through Ping, so an automatic StartComm would only duplicate
        /// it.
        /// </summary>
        protected override bool IsAutoStartCommNeeded() 
        {
            return false;
        }

        protected override void Body()
        {
            SgxSensorPingResponseData data;
            if (Ping(CreateStartCommCmd, WaitUntilCmdDoneWithSetErrorToOperation, out data, true))
                return;

            SetOpSuccDone(data);
        }

        /// <summary>Executes StartComm and sets information received from device</summary>
        /// <param name="createStartCommCmd">Function to create the StartComm() command</param>
        /// <param name="waitUntilCmdDoneWithSetErrorToOperation">Function to wait until the given command is done and/or set error, stop, or done status of the operation if the commad is done with error</param>
        /// <param name="responseData">Response data</param>
        /// <param name="setOpToDone">
        ///     Whether to set the operation to done if the operation is already in the DONE state.
        ///     Set True when running from OperationThreads.
        /// </param>
        /// <returns>True if the processing was terminated, False otherwise</returns>
        public static bool Ping(CreateStartCommCmdDelegate createStartCommCmd, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, out SgxSensorPingResponseData responseData, bool setOpToDone)
        {
            // Stays null when the StartComm command is terminated or fails and the method returns
            // true.
            responseData = null;

            var startCommCmd = createStartCommCmd();
            if (waitUntilCmdDoneWithSetErrorToOperation(startCommCmd, setOpToDone))
                return true;

            responseData = new SgxSensorPingResponseData((startCommCmd.Response as SgxSensorProtocolResponse).Packet.Data);
            return false;
        }

        protected override string GetThreadName()
        {
            return "SgxSensorPing";
        }
    }

    #endregion Ping

    #region ReadConf


    public class SgxSensorReadConfOpThread : SgxSensorOpThread
    {
        public SgxSensorReadConfOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        SgxSensorReadConfRequestData RequestData
        {
            get { return requestData as SgxSensorReadConfRequestData; }
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof (SgxSensorReadConfRequestData);
        }

        protected override string GetThreadName()
        {
            return "SgxSensorReadConfiguration";
        }

        protected override void Body()
        {
            SgxSensorReadConfResponseData responseData;
            if (ReadConfigration(GetLastStartCommResponseData, RequestData, GetTerminated, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateStartCommCmd, SetOpProgressRatio, new ProgressBounds(), true, out responseData))
                return;

            SetOpSuccDone(responseData);
        }

        /// <summary>Reads SGX Sensor configuration</summary>
        /// <param name="getLastStartCommResponseData">Function to get the last device start communication response data</param>
        /// <param name="requestData">Request data</param>
        /// <param name="getTerminated">Function to get whether the OpThread is terminated</param>
        /// <param name="waitUntilCmdDoneWithSetErrorToOperation">Function to wait until the given command is done and/or set error, stop, or done status of the operation if the commad is done with error</param>
        /// <param name="createCmd">Function to create the command with the code of the expected command (that is sent back in the response together with the same sub-address))</param>
        /// <param name="createCmdNoData">Function to create the command (whose zero-data response should contain the same code as sent in the request with the same sub-address)</param>
        /// <param name="createStartCommCmd">Function to create an StartComm() command</param>
        /// <param name="setOpProgressRatio">Function to set the progress ratio (0 .. 1) of the operation</param>
        /// <param name="progressBounds">Desired progress bounds for computing of the progress ratio</param>
        /// <param name="setOpToDone">
        ///     Whether to set the operation to done if the operation is already in the DONE state.
        ///     Set True when running from OperationThreads.
        /// </param>
        /// <param name="readConfData">Read configration</param>
        /// <returns>True if the processing was terminated, False otherwise</returns>
        public static bool ReadConfigration(GetLastStartCommResponseDataDelegate getLastStartCommResponseData, SgxSensorReadConfRequestData requestData, GetTerminatedDelegate getTerminated, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, BeltevoProtocolDevicesCommon.CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupDelegate createCmd, BeltevoProtocolDevicesCommon.CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData, CreateStartCommCmdDelegate createStartCommCmd, SetOpProgressRatioDelegate setOpProgressRatio, ProgressBounds progressBounds, bool setOpToDone, out SgxSensorReadConfResponseData readConfData)
        {
            Command cmd = null;
            readConfData = null;
            byte[] data = new byte[512];

            cmd = createCmd((byte)0x13, new byte[] {0x82, 0x00, 0x10, 0x00}, new byte[] { 0x01 }, 256);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                return true;

            // The response must carry at least 256 bytes, otherwise Array.Copy throws. No
            // exception is caught in this method.
            Array.Copy(((SgxSensorProtocolResponse)cmd.Response).Packet.Data, 0, data, 0, 256);

            if (setOpProgressRatio(progressBounds.TransformRatioToBounds(0.4)))
                return true;

            cmd = createCmd((byte)0x13, new byte[] { 0x81, 0x00, 0x00, 0x00 }, new byte[] {0x01}, 256);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                return true;

            Array.Copy(((SgxSensorProtocolResponse)cmd.Response).Packet.Data, 0, data, 256, 256);

            if (setOpProgressRatio(progressBounds.TransformRatioToBounds(0.8)))
                return true;

            // Version bytes are taken from the last StartComm response rather than from the
            // configuration reads. The order is FW[0], FW[1], HwId, SwApi.
            var ret5 = new byte[] { getLastStartCommResponseData().FW[0], getLastStartCommResponseData().FW[1], getLastStartCommResponseData().HwId, getLastStartCommResponseData().SwApi };
            readConfData = new SgxSensorReadConfResponseData(getLastStartCommResponseData().NConf, data, ret5);

            // Computed before the optional device-info read so that its completion maps to the
            // upper end of progressBounds either way.
            var pb2 = progressBounds.TransformBounds(0.8, 1);
            if (requestData.ReadDeviceInfoData)
            {
                byte[] deviceInfo;
                if (ReadDeviceInfo(waitUntilCmdDoneWithSetErrorToOperation, createCmdNoData, createStartCommCmd, setOpToDone, out deviceInfo))
                    return true;

                // Only called when requested. Otherwise readConfData has no device-info data
                // joined.
                readConfData.JoinDeviceInfoData(deviceInfo);
            }

            if (setOpProgressRatio(pb2.TransformRatioToBounds(1)))
                return true;

            return false;
        }

        /// <summary>
        /// Builds a 256-byte device-info block. Bytes 0..7 come from a fresh StartComm response,
        /// 8..35 from the 11h response (skipping its first 2 bytes), 36..59 from 12h and 60..71
        /// from 1Eh. Bytes 72..255 stay zero. Returns true if the processing was terminated, and in
        /// that case devInfo is left partially filled.
        /// </summary>
        public static bool ReadDeviceInfo(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, BeltevoProtocolDevicesCommon.CreateCmdExpectedSameCmdCodeAndSubAddressInResponseStdCmdGroupNoDataDelegate createCmdNoData, CreateStartCommCmdDelegate createStartCommCmd, bool setOpToDone, out byte[] devInfo)
        {
            //Field of the read data have different size and offsets than the response data of the StartComm(), which are same for all devices
            //The other fields and structure are same

            devInfo = new byte[256];
            SgxSensorPingResponseData startCommData = null;

            // A new StartComm is sent here because Scom, BattP and CustId are needed, and
            // ReadConfigration only uses FW, HwId, SwApi and NConf.
            if (SgxSensorPingOpThread.Ping(createStartCommCmd, waitUntilCmdDoneWithSetErrorToOperation, out startCommData, setOpToDone))
                return true;

            Command cmd;

            cmd = createCmdNoData((byte)0x11, Consts.ADDRESS_ZERO, 30);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                return true;

            var data2 = (cmd.Response as SgxSensorProtocolResponse).Packet.Data;

            cmd = createCmdNoData((byte)0x12, Consts.ADDRESS_ZERO, 24);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                return true;

            var data3 = (cmd.Response as SgxSensorProtocolResponse).Packet.Data;

            cmd = createCmdNoData((byte)0x1e, Consts.ADDRESS_ZERO, 12);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                return true;

            var data4 = (cmd.Response as SgxSensorProtocolResponse).Packet.Data;

            //Fields from the start communication response are transferred to the output array as the first fields
            //The other output array fields are transferred from responses to the commands sent above
            //The data 2 starting from position 2 in the 11h response containing 28 bytes (30 - 2) = Sensor's Serial Number, 
            //  Pressure Sensor Working Range, Custom(er) Identification and Device Configuration
            //The 12h response contains 24 bytes of Resetting Condition Identifications
            //The 1Eh response contains 12 bytes used by Producer
            devInfo[0] = startCommData.FW[0];
            devInfo[1] = startCommData.FW[1];
            devInfo[2] = startCommData.HwId;
            devInfo[3] = startCommData.SwApi;
            devInfo[4] = startCommData.Scom;
            devInfo[5] = startCommData.NConf;
            devInfo[6] = startCommData.BattP;
            devInfo[7] = startCommData.CustId;
            // The 11h response is requested with 30 bytes, so skipping 2 leaves exactly the 28
            // copied bytes. The 24 and 12 byte copies below likewise match the requested response
            // lengths of 12h and 1Eh.
            Array.Copy(data2, 2, devInfo, 8, 28);
            Array.Copy(data3, 0, devInfo, 36, 24);
            Array.Copy(data4, 0, devInfo, 60, 12);

            return false;
        }

    }
    #endregion ReadConf

    #region ReadCurrentMeasuredData

    class SgxSensorReadCurrentMeasuredDataOpThread : SgxSensorOpThread
    {
        public SgxSensorReadCurrentMeasuredDataOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "ReadCurrentMeasuredData";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {
            // Same 11h command and 30-byte response length as used for the device-info block in
            // ReadDeviceInfo.
            Command cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse((byte)0x11, Consts.ADDRESS_ZERO, 30);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            SetOpSuccDone(new SgxSensorReadCurrentMeasuredDataResponseData((cmd.Response as SgxSensorProtocolResponse).Packet.Data));
        }
    }

    #endregion ReadCurrentMeasuredData

    #region Reset

    public class SgxSensorResetOpThread : SgxSensorOpThread
    {
        public SgxSensorResetOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {
            // Same 06h reset command that the configuration write sends as its last command. Only
            // an OK response is expected, so there is no response data to return.
            Command cmd = CreateCmdForOkResponse((byte)0x06);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            SetOpSuccDone();
        }

        protected override string GetThreadName()
        {
            return "SgxSensorReset";
        }
    }

    #endregion Reset

    #region ServiceRead

    public class SgxSensorServiceReadOpThread : SgxSensorOpThread
    {
        public SgxSensorServiceReadOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "SgxSensorServiceReadOpThread";
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(SgxSensorServiceReadRequestData);
        }

        SgxSensorServiceReadRequestData RequestData
        {
            get { return requestData as SgxSensorServiceReadRequestData; }
        }

        protected override void Body()
        {
            SetOpProgressRatio(0);

            uint address = RequestData.Address;

            // The 32-bit address is sent most significant byte first, e.g. 0x12345678 becomes 12
            // 34 56 78. The response is expected to hold 256 bytes.
            byte[] requestParameters = new byte[4];
            requestParameters[0] = (byte)((address >> 24) & 0xFF);
            requestParameters[1] = (byte)((address >> 16) & 0xFF);
            requestParameters[2] = (byte)((address >> 8) & 0xFF);
            requestParameters[3] = (byte)(address & 0xFF);

            Command cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse((byte)0x13, requestParameters, 256);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            var responseData = new SgxSensorServiceReadResponseData
            {
                Data = (cmd.Response as SgxSensorProtocolResponse).Packet.Data
            };

            SetOpProgressRatio(1);
            SetOpSuccDone(responseData);
        }

    }

    #endregion ServiceRead

    #region ServiceWrite

    public class SgxSensorServiceWriteOpThread : SgxSensorOpThread
    {
        public SgxSensorServiceWriteOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override void Body()
        {
            var data = requestData as SgxSensorServiceWriteRequestData;
            uint address = data.Address;
            // Same big-endian address layout as in the service read. The request's Data bytes are
            // sent as the command payload, and only an OK response is expected.
            byte[] parameters = new byte[4];
            parameters[0] = (byte)((address >> 24) & 0xFF);
            parameters[1] = (byte)((address >> 16) & 0xFF);
            parameters[2] = (byte)((address >> 8) & 0xFF);
            parameters[3] = (byte)(address & 0xFF);

            Command cmd = CreateCmdForOkResponse((byte)0x14, parameters, data.Data);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            SetOpSuccDone();
        }

        protected override string GetThreadName()
        {
            return "SgxSensorServiceWriteOpThread";
        }
    }

    #endregion ServiceWrite

    #region ReadRawData

    class SgxSensorReadRawDataOpThread : SgxSensorOpThread
    {
        public SgxSensorReadRawDataOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override string GetThreadName()
        {
            return "SgxSensorReadRawDataOpThread";
        }

        protected override void Body()
        {
            // Same 12h command and 24-byte response length as used for the device-info block in
            // ReadDeviceInfo.
            Command cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse((byte)0x12, 24);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            SgxSensorReadRawDataResponseData data = new SgxSensorReadRawDataResponseData(((SgxSensorProtocolResponse)cmd.Response).Packet.Data);

            SetOpSuccDone(data);
        }
    }

    #endregion ReadRawData

    #region WriteConf

    class SgxSensorWriteConfOpThread : SgxSensorOpThread
    {
        public SgxSensorWriteConfOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "SgxSensorWriteConfiguration";
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(SgxSensorWriteConfRequestData);
        }

        SgxSensorWriteConfRequestData RequestData
        {
            get { return requestData as SgxSensorWriteConfRequestData; }
        }

        /// <summary>
        /// Every exit from the try block, including an early return on error or termination, still
        /// runs the finally block, so the device always receives the 06h reset as the last command.
        /// The operation is reported successful only when neither the writes nor the reset failed
        /// and the thread was not terminated.
        /// </summary>
        protected override void Body()
        {
            Command cmd;

            bool opInFailedState = false;
            try
            {
                {
                    var buf = new byte[16]; //oddelime giant array po 16-bytech
                    var progresBounds = new ProgressBounds(0, 1);

                    // Writes the second 256-byte half of ConfData in 16-byte chunks. Chunk i is
                    // taken from offset 256 + i*16, and its last parameter byte is i*16, e.g. i =
                    // 3 gives source offset 304 and parameter byte 48. Because i = 15 is skipped,
                    // the last chunk sent is i = 14, and ConfData must hold at least 496 bytes. A
                    // shorter array makes Array.Copy throw, and the catch below turns that into a
                    // failed operation.
                    for (int i = 0; i < 16; i++)
                    {
                        if (i == (16 - 1))
                        {
                            //preskocime jeden znak
                            continue;
                        }

                        Array.Copy(RequestData.ConfData, 256 + i * 16, buf, 0, 16);
                        cmd = CreateCmdForOkResponse((byte)0x14, new byte[]
                        {
                            0x81,
                            0x00,
                            0x00,
                            (byte)(i*16)
                        }, buf);
                        // Passes false so the operation is not set to done here. The reset in the
                        // finally block still has to run, and SetOpToDoneIfOpInFailedState settles
                        // the done state after it.
                        if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false))
                            return;

                        // The ratio after chunk i is (i + 1) / 16, e.g. 0.5 after i = 7. With the
                        // skipped chunk, the highest ratio reached in this loop is 15/16.
                        if (SetOpProgressRatio(progresBounds.TransformRatioToBounds((i + 1.0) / 16)))
                            return;
                    }
                }
            }
            catch (Exception ex)
            {
                SetOpFailed(ex, false);
            }
            finally
            {
                try
                {
                    //reset as the last command
                    cmd = CreateCmdForOkResponse((byte)0x06);
                    // The failure is raised as an exception instead of going through the operation
                    // error path, so the catch below records it with SetOpFailed. The catch runs
                    // even when the write loop already failed.
                    WaitUntilCmdDone(cmd);
                    if (!cmd.SuccDone)
                        throw Exceptions.DevComm.DevCommException.Create(cmd.CommException, Exceptions.DevComm.DevCommErrorEnum.CommandExecution);
                }
                catch (Exception ex)
                {
                    SetOpFailed(ex, false);
                }
                finally
                {
                    // Runs whether or not the reset succeeded, and sets opInFailedState for the
                    // final success check.
                    SetOpToDoneIfOpInFailedState(out opInFailedState);
                }
            }

            if (opInFailedState || Terminated)
                return;

            SetOpSuccDone();
        }
    }

    #endregion WriteConf
}
