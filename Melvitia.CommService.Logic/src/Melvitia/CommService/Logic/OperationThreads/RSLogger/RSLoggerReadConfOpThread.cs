/*
 * Reads the logger's 512-byte configuration area as two 256-byte EEPROM pages, optionally followed
 * by the firmware revision and the real-time clock. ReadConf is static and works only through the
 * delegates it receives, so the configuration writer and the data memory reader reuse it; Body
 * just supplies this thread's own methods and the flags from the request. Any command or progress
 * report can end the run early, in which case ReadConf returns true and the caller stops without
 * marking success.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.CommService.Logic.OperationThreads.Common;
using System;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
    public class RSLoggerReadConfOpThread : RSLoggerOpThread
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="operationId">Id operace</param>
        /// <param name="cmdsTable">Prikazovachka</param>
        /// <param name="device"></param>
        public RSLoggerReadConfOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "RSLoggerReadConfiguration";
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(RSLoggerReadConfRequestData);
        }

        private RSLoggerReadConfRequestData RequestData
        {
            get { return requestData as RSLoggerReadConfRequestData; }
        }

        protected override void Body()
        {
            RSLoggerReadConfResponseData rd;

            bool terminatedOrErr = ReadConf(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, SetOpProgressRatio, new ProgressBounds(), true, RequestData.ReadFwVerRequested, RequestData.ReadRTCRequested, out rd);
            if (terminatedOrErr)
                return;

            SetOpSuccDone(rd);
        }

        public static bool ReadConf(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, CreateCmdDelegate createCmd, CreateCmdDefByteNDelegate createCmdDefByteN, SetOpProgressRatioDelegate setOpProgressRatio, ProgressBounds progressBounds, bool setOpToDone, bool readFwVerRequested, bool readRTCRequested, out RSLoggerReadConfResponseData responseData)
        {
            responseData = null;
            bool terminatedOrErr;

            // page 00h
            Command cmd = createCmd(ProtocolCommands.CMD_EEMEM_READ, 0x00, 0x00, 0xff);
            // setOpToDone is forwarded to every wait, including the one inside ReadRtc, so the
            // caller decides how a failure is applied to the operation.
            terminatedOrErr = waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone);
            if (terminatedOrErr)
                return true;

            responseData = new RSLoggerReadConfResponseData();

            // Page 00h fills ConfData bytes 0 to 255 and page 01h fills bytes 256 to 511;
            // Array.Copy throws if ConfData is shorter than 512 bytes or a packet has fewer than
            // 256 data bytes.
            Array.Copy((cmd.Response as RSLoggerProtocolResponse).Packet.Data, 0, responseData.ConfData, 0, 256);

            // Progress is reported at the halfway and full marks, passed through progressBounds so
            // a calling operation can confine them to its own share of the progress range.
            terminatedOrErr = setOpProgressRatio(progressBounds.TransformRatioToBounds(0.5));
            if (terminatedOrErr)
                return true;

            // page 01h
            cmd = createCmd(ProtocolCommands.CMD_EEMEM_READ, 0x01, 0x00, 0xff);
            terminatedOrErr = waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone);
            if (terminatedOrErr)
                return true;

            Array.Copy((cmd.Response as RSLoggerProtocolResponse).Packet.Data, 0, responseData.ConfData, 256, 256);

            terminatedOrErr = setOpProgressRatio(progressBounds.TransformRatioToBounds(1));
            if (terminatedOrErr)
                return true;

            if (readFwVerRequested)
            {
                // line 9
                cmd = createCmdDefByteN(ProtocolCommands.CMD_FWREV_READ);
                terminatedOrErr = waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone);
                if (terminatedOrErr)
                    return true;

                byte[] responseDataLine9 = (cmd.Response as RSLoggerProtocolResponse).Packet.Data;

                // The firmware revision is big-endian: bytes 0x01 and 0x05 give 0x0105, that is
                // 261.
                responseData.FwVer = (ushort)((responseDataLine9[0] << 8) + responseDataLine9[1]);
            }

            if (readRTCRequested)
            {
                RSLoggerReadRTCResponseData readRTCResponseData;
                // The clock read reuses ReadRtc; a failure there also makes ReadConf return true,
                // with the configuration already filled in responseData.
                terminatedOrErr = RSLoggerReadRTCOpThread.ReadRtc(waitUntilCmdDoneWithSetErrorToOperation, createCmdDefByteN, setOpToDone, out readRTCResponseData);
                if (terminatedOrErr)
                    return true;

                responseData.RTCResponseData = readRTCResponseData;
            }

            return false;
        }
    }
}
