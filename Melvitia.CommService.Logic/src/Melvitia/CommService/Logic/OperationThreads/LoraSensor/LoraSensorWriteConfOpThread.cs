/*
 * Writes part of a LoRa sensor configuration to the device in 16-byte WriteRAM commands, then
 * always sends a Reset from the finally block. Any exception, including a failed reset, is passed
 * to SetOpFailed without marking the operation done. SetOpToDoneIfOpInFailedState then finalises
 * the failed state and reports through its out flag whether that happened. Success is reported
 * only when that flag is false and the operation was not terminated.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommService.Logic.OperationThreads.Common;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
    class LoraSensorWriteConfOpThread : LoraSensorOpThread
    {
        public LoraSensorWriteConfOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "LoraSensorWriteConfiguration";
        }
        protected override Type GetOpRequestDataType()
        {
            return typeof(LoraSensorWriteConfRequestData);
        }
        private LoraSensorWriteConfRequestData RequestData
        {
            get
            {
                return (LoraSensorWriteConfRequestData)this.requestData;
            }
        }

        protected override void Body()
        {
            Command cmd;
            bool commonOperationErrorOccured = false;
            try
            {
                var arr = new byte[16];
                ProgressBounds progressBounds = new ProgressBounds(0, 1);
                for (int i = 0; i < 16; i++)
                {
                    // Iterations 0–14 run and iteration 15 does nothing. Each run copies
                    // ConfData[256 + i*16] onward, with i*16 as the last address byte; for i = 2
                    // that is source offset 288 and address byte 0x20. ConfData therefore needs at
                    // least 496 bytes, or Array.Copy throws into the catch below. Progress peaks
                    // at 15/16.
                    if (i != 15)
                    {
                        Array.Copy(RequestData.ConfData, 256 + i * 16, arr, 0, 16);
                        cmd = CreateCmdForOkResponse((byte)LoraSensorCmdCode.WriteRAM, new byte[] { 0x81, 0x00, 0x0, (byte)((i) * 16) }, arr);
                        if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, false)) return;
                        if (SetOpProgressRatio(progressBounds.TransformRatioToBounds((double)(i + 1) / 16))) return;
                    }

                }

            }
            catch (Exception ex)
            {
                SetOpFailed(ex, false);
            }
            finally
            {
                // Runs even after an early return inside the try, so the reset is sent on every
                // path.
                try
                {
                    cmd = CreateCmdForOkResponse((byte)LoraSensorCmdCode.Reset);
                    WaitUntilCmdDone(cmd);
                    if (!cmd.SuccDone) throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.DeviceReportsWrite);
                    
                }
                catch (Exception ex)
                {
                    SetOpFailed(ex, false);
 
                }
                finally
                {
                   
                    SetOpToDoneIfOpInFailedState(out commonOperationErrorOccured);
                    
                }

            }

            // An early return inside the try also skips this line. In that case success is never
            // reported, even though the finally block still ran.
            if (commonOperationErrorOccured || Terminated) return;
            
            

            this.SetOpSuccDone();

        }
    }
}
