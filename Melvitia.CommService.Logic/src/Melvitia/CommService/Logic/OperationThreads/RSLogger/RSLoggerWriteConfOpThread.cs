/*
 * Writes a new configuration image to the logger, changing only the bytes that differ from what
 * the device currently holds. Body can first download the measurement memory. It then optionally
 * sets the clock, rereads the 512-byte configuration, writes the differing bytes, and optionally
 * erases the data memory and clears the counter, each stage taking its own slice of the progress
 * range. A finally block sends a reset when anything was changed and settles the operation state.
 * The response is built from the data memory read, if one was requested.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.Exceptions.DevComm;
using System;
using Melvitia.CommService.Logic.OperationThreads.Common;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
    internal class RSLoggerWriteConfOpThread : RSLoggerOpThread
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="operationId">Id operace</param>
        /// <param name="cmdsTable">Prikazovachka</param>
        /// <param name="device"></param>
        public RSLoggerWriteConfOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "RSLoggerWriteConfiguration";
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(RSLoggerWriteConfRequestData);
        }

        private RSLoggerWriteConfRequestData RequestData
        {
            get { return (RSLoggerWriteConfRequestData)requestData; }
        }        

        protected override void Body()
        {
            Command cmd;

            RSLoggerReadDataMemoryResponseData readMemRespData = null;

            if (RequestData.ReadMeasuredDataRequested)
            {
                // This read sits outside the try block, so a failure here returns before any write
                // and without the closing reset.
                if(RSLoggerReadDataMemoryOpThread.ReadDataMemory(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, SetOpProgressRatio, new ProgressBounds(0, 0.3), LastStartCommResponseData, true, out readMemRespData))
                    return;
            }
            
            bool succ = false;
            bool isWriteToConfRequested = false;
            
            try
            {
                if (RequestData.WriteToRTCRequested)
                    RSLoggerWriteRTCOpThread.WriteRtc(RequestData.WriteToRtcData, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, false);

                RSLoggerReadConfResponseData readConfResponse;
                // The current configuration is reread without firmware or clock, and with
                // setOpToDone false, matching the other waits inside this try block.
                if (RSLoggerReadConfOpThread.ReadConf(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, SetOpProgressRatio, new ProgressBounds(0.3, 0.4), false, false, false, out readConfResponse))
                    return;

                ProgressBounds pb = new ProgressBounds(0.4, 0.7);

                byte specialCmdByte = ProtocolCommands.SCMD_EEMEM_WRITE_EWEN;
                // AllowWriteToReadOnlyArea both switches to the write-all command byte and lifts
                // the address filter below.
                if (RequestData.AllowWriteToReadOnlyArea)
                {
                    specialCmdByte = ProtocolCommands.SCMD_EEMEM_WRITE_ALL_EWEN;
                }

                // write data from the request data into EEPROM
                for (int i = 0; i < 0x200; i++)
                {
                    // RequestData.ConfData must hold at least 0x200 bytes. Bytes that equal the
                    // device copy are never sent.
                    if (readConfResponse.ConfData[i] != RequestData.ConfData[i])
                    {
                        // we will update only differences

                        bool allowedAddr = true;
                        if (!RequestData.AllowWriteToReadOnlyArea)
                        {
                            // Without AllowWriteToReadOnlyArea, only offsets 00h–03h, 06h–0Fh,
                            // 13h–17h, 40h–93h, F0h–FFh and 110h–1BFh are written. A differing
                            // byte at 05h is skipped silently, while one at 150h is sent with
                            // address bytes 0x01 and 0x50.
                            if (!((i >= 0 && i <= 0x03) || (i >= 0x06 && i <= 0x0f) ||
                                (i >= 0x13 && i <= 0x17) || (i >= 0x40 && i <= 0x93)
                                || (i >= 0xf0 && i <= 0xff) || (i >= 0x110 && i <= 0x1bf)))
                            {
                                allowedAddr = false;
                            }
                        }

                        if (allowedAddr)
                        {
                            // This is set only when a byte is actually sent, so an unchanged or
                            // fully filtered image does not trigger the reset.
                            isWriteToConfRequested = true;

                            cmd = CreateCmd(specialCmdByte, (byte)(i >> 8), (byte)i, RequestData.ConfData[i]);
                            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false))
                                return;
                        }
                    }

                    // Progress moves per offset, not per write: after offset 1FFh the ratio is 512
                    // / 512, the top of the 0.4 to 0.7 slice.
                    if (SetOpProgressRatio(pb.TransformRatioToBounds(((double)i + 1) / 512)))
                        return;
                }

                if (RequestData.DeleteMeasuredDataRequested)                
                {
                    // The erase timeout comes from the RSLogger protocol configuration for this
                    // device's physical layer; the reset is sent by the finally block whenever an
                    // erase was requested.
                    bool terminatedOrErr = RSLoggerEraseDataMemoryOpThread.EraseDataMemoryWithoutReset(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, SetOpProgressRatio, new ProgressBounds(0.7, 1), false, (CommunicationLibrary.Configurations.CommunicationConf.Instance.GetRSLoggerProtocolConfiguration(DeviceIdent.ConnIdent.PhysicalLayer) as CommunicationLibrary.Configurations.RSLoggerProtocolConfiguration).EraseDataMem2ndResponseFirstCharToCharTimeout);
                    if (terminatedOrErr)
                        return;
                }

                if (RequestData.ClearCounterRequested)
                {
                    cmd = CreateCmd(ProtocolCommands.CMD_CLEAR_COUNTER, 0xff, 0xff, 0x00);
                    if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                        return;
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
                    // An early return from the try still reaches this point, so a partially
                    // written configuration is still followed by a reset.
                    if(RequestData.DeleteMeasuredDataRequested || RequestData.WriteToRTCRequested || isWriteToConfRequested)
                    {
                        // Polozky 3, 4 a 5 je treba provadet pres prikaz Reset  byla zmena v konfiguracni strane zapsana v RAM
                        // Polozky 1, 2 a/nebo 6 je treba provadet pres prikaz Reset  byla zvolena prislusna funkce
                        cmd = CreateCmd(ProtocolCommands.CMD_RESET_CLOCK);
                        WaitUntilCmdDone(cmd);
                        if (!cmd.SuccDone)
                            throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.TransferCouldNotExecWithoutESR);
                    }

                }
                catch (Exception ex)
                {
                    SetOpFailed(ex, false);
                }
                finally
                {
                    // Success is reported only when this yields false and the thread is not
                    // terminated; the response is then built from readMemRespData, which is null
                    // when no data memory read was requested.
                    SetOpToDoneIfOpInFailedState(out succ);
                }
            }

            if (succ || Terminated)
                return;

            RSLoggerWriteConfResponseData responseData = new RSLoggerWriteConfResponseData(readMemRespData);

            SetOpSuccDone(responseData);

        }
    }
}
