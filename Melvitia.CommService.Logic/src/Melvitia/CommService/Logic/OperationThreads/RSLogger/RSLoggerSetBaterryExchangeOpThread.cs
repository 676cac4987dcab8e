/*
 * Records a battery exchange in the logger by writing the current local date into EEPROM and then
 * sending a clock write command, optionally followed by setting the real-time clock from the
 * request. The writes run inside a try block whose finally always sends CMD_RESET_CLOCK, even
 * after an early return or an exception. Any failure, there or earlier, is recorded with
 * SetOpFailed. Success is set only after SetOpToDoneIfOpInFailedState reports false and the thread
 * was not terminated.
 */
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.Utils.ConvertUtils;
using ConvertUtils = Melvitia.Utils.ConvertUtils;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
    internal class RSLoggerSetBaterryExchangeOpThread : RSLoggerOpThread
    {
        public RSLoggerSetBaterryExchangeOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "RSLoggerSetBaterryExchange";
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(RSLoggerSetBaterryExchangeRequestData);
        }

        private RSLoggerSetBaterryExchangeRequestData RequestData
        {
            get { return (RSLoggerSetBaterryExchangeRequestData)requestData; }
        }

        protected override void Body()
        {
            Command cmd;

            // DateTime.Now is read once, so all four date bytes come from the same moment.
            DateTime batteryExpireDate = DateTime.Now;

            bool succDone = false;
            
            try
            {                
                // The day, the month, the century part Year / 100 and the remainder Year % 100
                // each go to their own byte at page 01h offsets 08h to 0Bh, encoded by IntToBcd.
                cmd = CreateCmd(ProtocolCommands.SCMD_EEMEM_WRITE_EWEN, 0x01, 0x08, ConvertUtils.Numerics.IntToBcd(batteryExpireDate.Day));
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                    return;

                cmd = CreateCmd(ProtocolCommands.SCMD_EEMEM_WRITE_EWEN, 0x01, 0x09, ConvertUtils.Numerics.IntToBcd(batteryExpireDate.Month));
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                    return;

                cmd = CreateCmd(ProtocolCommands.SCMD_EEMEM_WRITE_EWEN, 0x01, 0x0a, ConvertUtils.Numerics.IntToBcd(batteryExpireDate.Year / 100));
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                    return;

                cmd = CreateCmd(ProtocolCommands.SCMD_EEMEM_WRITE_EWEN, 0x01, 0x0b, ConvertUtils.Numerics.IntToBcd(batteryExpireDate.Year % 100));
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                    return;

                // Do adresy 0012h je zapsano 0xB6 (SEC)
                
                // po zapisu se provede CMD_RTC_WRITE
                cmd = CreateCmd(ProtocolCommands.SCMD_EEMEM_WRITE_EWEN, 0x00, 0x12, 0xB6);
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                    return;

                cmd = CreateCmd(ProtocolCommands.CMD_RTC_WRITE, 0xB6, 0xB6, 0x4A);
                if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                    return;

                if (RequestData.WriteToRTCRequested)
                    RSLoggerWriteRTCOpThread.WriteRtc(RequestData.WriteToRtcData, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, false);
            }
            catch (Exception ex)
            {
                SetOpFailed(ex, false);
            }
            finally
            {
                try
                {
                    cmd = CreateCmd(ProtocolCommands.CMD_RESET_CLOCK);
                    // The reset uses plain WaitUntilCmdDone and turns an unsuccessful command into
                    // a DevCommException carrying the command's CommException, so it reaches the
                    // same SetOpFailed path as the writes.
                    WaitUntilCmdDone(cmd);
                    if (!cmd.SuccDone)
                        throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.TransferCouldNotExecWithoutESR);

                }
                catch (Exception ex)
                {
                    SetOpFailed(ex, false);
                }
                finally
                {
                    // This runs after every path through the try, including the early returns, so
                    // the operation state is settled even when the code after the finally is never
                    // reached.
                    SetOpToDoneIfOpInFailedState(out succDone);
		        }               
            }

            if (succDone || Terminated)
                return;
            
            SetOpSuccDone();
        }
    }
}
