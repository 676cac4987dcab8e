/*
 * Reads a Commeter device's configuration area as sixteen 16-byte reads from 0x1f00 to 0x1ff0 into
 * ConfData. It then reads the firmware version with command 0x1f and, if asked, the RTC through
 * CommeterReadRTCOpThread.ReadRtc. The configuration reads use the first 80% of the given progress
 * bounds, the firmware read ends at 90% and the last step at 100%. The static ReadConf is reused
 * by ReadDataMemory with narrower bounds. It returns true as soon as a wait or a progress callback
 * returns true.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Logic.OperationThreads.Commeter
{
    public class CommeterReadConfOpThread : CommeterOpThread
    {
        public CommeterReadConfOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "CommeterReadConfiguration";
        }

        protected override System.Type GetOpRequestDataType()
        {
            return typeof(CommeterReadConfRequestData);
        }

        /// <summary>
        /// Null when requestData is of another type; Body reads ReadRTCRequested from it.
        /// </summary>
        private CommeterReadConfRequestData RequestData
        {
            get
            {
                return requestData as CommeterReadConfRequestData;
            }
        }

        protected override void Body()
        {
            CommeterReadConfResponseData resp;
            if (ReadConf(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd,
                CreateCmd, SetOpProgressRatio, new ProgressBounds(),
                true, RequestData.ReadRTCRequested, out resp))
            {
                return;
            }

            SetOpSuccDone(resp);
        }

        // within Body method: Read Conf
        public static bool ReadConf(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdDelegate createCmd, CreateCmdReadEEDelegate createReadEECmd, SetOpProgressRatioDelegate setOpProgressRatio, ProgressBounds progressBounds,
            bool setOpToDone, bool readRTCRequested, out CommeterReadConfResponseData responseData)
        {
            // Created first, so a true (stopped) return still gives a non-null but partly filled
            // response.
            responseData = new CommeterReadConfResponseData();

            //read conf + fw
            Command cmd;

            // With the default 0..1 bounds this is 0..0.8; with the 0..0.1 bounds used by
            // ReadDataMemory it is 0..0.08.
            ProgressBounds readConfProgressBounds = progressBounds.TransformBounds(0.0, 0.8);

            for (int i = 0; i < 16; i++)
			{
				// Example: i = 3 gives 0x1f00 + 48 = 0x1f30, which is sent as high byte 0x1f and
				// low byte 0x30.
				ushort mdsAddress = (ushort)(/*Data_MDS_Address*/ 0x1f00 + i * 16);
				cmd = createReadEECmd(0x05, (byte)((mdsAddress >> 8) & 0xff), (byte)(mdsAddress & 0xff));

				if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
				{
					return true;
				}

                // Block i lands at ConfData[i*16..i*16+15], so the sixteen reads fill 256 bytes in
                // address order.
                System.Array.Copy((cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data, 0,
                    responseData.ConfData, i * 16, 16);

				// Progress is reported after each block: after block i = 7 the ratio is 8/16 =
				// 0.5, which becomes 0.4 in default bounds. A true return from the callback also
				// stops the read.
				if (setOpProgressRatio(readConfProgressBounds.TransformRatioToBounds(((i + 1.0) / 16.0))))
				{
					return true;
				}
			}

            cmd = createCmd(0x1f);
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
            {
                return true;
            }

            responseData.FwVer = (cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data[0];
            // The firmware version overwrites ConfData[245] after the block copy, so that byte
            // never holds what was read from the device.
            responseData.ConfData[245] = responseData.FwVer;

            // From here the outer bounds are used, not readConfProgressBounds, so 0.9 is 90% of
            // the caller's range.
            if (setOpProgressRatio(progressBounds.TransformRatioToBounds(0.9)))
            {
                return true;
            }

            if (readRTCRequested)
            {
                CommeterReadRTCResponseData tmpData;
                // ReadRtc is given the same setOpToDone flag, so a failure there is handled like
                // any failure in ReadConf.
                if (CommeterReadRTCOpThread.ReadRtc(waitUntilCmdDoneWithSetErrorToOperation, createCmd, setOpToDone, out tmpData))
                {
                    return true;
                }

                responseData.RTCResponseData = tmpData;
            }

            if (setOpProgressRatio(progressBounds.TransformRatioToBounds(1.0)))
            {
                return true;
            }

            return false;
        }
    }
}
