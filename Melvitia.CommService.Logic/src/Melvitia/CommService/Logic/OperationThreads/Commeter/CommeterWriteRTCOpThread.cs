using System;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommService.Logic.OperationThreads.Commeter
{
    // RTC writing
    public class CommeterWriteRTCOpThread : CommeterOpThread
    {
        /// <summary>
        /// EEPROM buffer (above the data memory) holding the 7 BCD clock bytes (second, minute, hour, day, day of week, month, year)
        /// that the device loads into its RTC on the set RTC command (0x02, register 0).
        /// </summary>
        private const ushort RTC_BUFFER_ADDRESS = 0x7f00;

        public CommeterWriteRTCOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "CommeterWriteRTC";
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(CommeterWriteRTCRequestData);
        }

        private CommeterWriteRTCRequestData RequestData
        {
            get
            {
                return (CommeterWriteRTCRequestData)requestData;
            }
        }

        protected override void Body()
        {
            // A true result means a command step stopped the sequence. SetOpSuccDone is reached
            // only when WriteRtc returns false.
            if (WriteRtc(RequestData, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, CreateCmd, true))
            {
                return;
            }

            SetOpSuccDone();
        }

        // within Body method: write RTC, then read it back; up to three attempts until the device clock differs less than 3 s
        public static bool WriteRtc(CommeterWriteRTCRequestData requestData, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdDelegate createCmd, CreateCmdWriteEEDelegate createCmdWriteEE, CreateCmdSetRTCDelegate createCmdSetRTC, bool setOpToDone)
        {
            Command cmd;
            int iAtt = 0;
            bool isClockOK = false;

            // Each attempt recomputes the target from the current time, so time spent on earlier
            // attempts is included. Example: the client sent device time 10:00:00 with service
            // time 10:00:00; an attempt starting 4 s later writes 10:00:04.
            while (iAtt < 3 && !isClockOK)
            {
                // add the time elapsed since the client took the time
                DateTime dtDevice = requestData.DtDevice + (DateTime.Now - requestData.DtCommService);
                byte[] data = new byte[7];
                WriteRTCHelper.PrepareWriteRtcData(dtDevice, data);

                // One EEPROM write per clock byte, at addresses 0x7F00 to 0x7F06, with the address
                // high byte sent first.
                for (int i = 0; i < data.Length; i++)
                {
                    ushort address = (ushort)(RTC_BUFFER_ADDRESS + i);
                    cmd = createCmdWriteEE(0x06, (byte)((address >> 8) & 0xff), (byte)(address & 0xff), data[i]);
                    if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                    {
                        return true;
                    }
                }

                // load the RTC from the buffer
                cmd = createCmdSetRTC(0x02, 0x00);
                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                {
                    return true;
                }

                CommeterReadRTCResponseData readRtcResponseData;
                if (CommeterReadRTCOpThread.ReadRtc(waitUntilCmdDoneWithSetErrorToOperation, createCmd, setOpToDone, out readRtcResponseData))
                {
                    return true;
                }

                // Duration() makes the check symmetric: a clock 2 s ahead or 2 s behind passes,
                // and exactly 3 s fails. The read-back time includes the write and read round
                // trips.
                isClockOK = (readRtcResponseData.DtDevice - dtDevice).Duration() < TimeSpan.FromSeconds(3);
                iAtt++;
            }

            // Only reached after three mismatched reads. This throws instead of returning true, so
            // the caller gets an exception rather than an error already set on the operation.
            if (!isClockOK)
            {
                throw DevCommException.Create(DevCommErrorEnum.CommErrCannotUpdateRTCInDevice);
            }

            return false;
        }
    }
}
