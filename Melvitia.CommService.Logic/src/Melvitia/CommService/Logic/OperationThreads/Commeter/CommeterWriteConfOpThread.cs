/*
 * Writes a Commeter device's configuration page as one operation, with optional steps around it.
 * Body can first read the measured data memory and write the device clock, then always reads the
 * current configuration and writes only those writable bytes that differ from the requested ones,
 * can then erase the data memory, and finishes with a response that carries the memory read. Each
 * step stops Body as soon as its helper returns true. Progress runs through fixed bounds: 0 to 0.3
 * reading memory, 0.3 to 0.4 reading configuration, 0.4 to 0.7 writing bytes, and 0.7 to 1
 * erasing.
 */
using System;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Logic.OperationThreads.Commeter
{
    // Configuration writing
    public class CommeterWriteConfOpThread : CommeterOpThread
    {
        /// <summary>
        /// EEPROM address of the configuration page (as CommeterReadConfOpThread reads it).
        /// </summary>
        private const ushort CONF_ADDRESS = 0x1f00;

        /// <summary>
        /// Writable part of the configuration page; the rest (description 0xD0, device data 0xE0, serial number 0xF0) is read only.
        /// </summary>
        private const int CONF_WRITABLE_LENGTH = 0xd0;

        public CommeterWriteConfOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "CommeterWriteConfiguration";
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(CommeterWriteConfRequestData);
        }

        private CommeterWriteConfRequestData RequestData
        {
            get
            {
                return (CommeterWriteConfRequestData)requestData;
            }
        }

        protected override void Body()
        {
            Command cmd;

            // Stays null when no memory read is requested and is then passed as null into the
            // final response.
            CommeterReadDataMemoryResponseData readMemRespData = null;

            if (RequestData.ReadMeasuredDataRequested)
            {
                if (CommeterReadDataMemoryOpThread.ReadDataMemory(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, SetOpProgressRatio,
                    new ProgressBounds(0, 0.3), LastStartCommResponseData, true, out readMemRespData))
                {
                    return;
                }
            }

            if (RequestData.WriteToRTCRequested)
            {
                // Besides returning true, WriteRtc throws a DevCommException when three attempts
                // leave the device clock 3 s or more off, and that exception leaves Body.
                if (CommeterWriteRTCOpThread.WriteRtc(RequestData.WriteToRtcData, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, CreateCmd, true))
                {
                    return;
                }
            }

            CommeterReadConfResponseData readConfResponse;
            if (CommeterReadConfOpThread.ReadConf(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, SetOpProgressRatio,
                new ProgressBounds(0.3, 0.4), true, false, out readConfResponse))
            {
                return;
            }

            // write only the bytes that differ
            ProgressBounds pb = new ProgressBounds(0.4, 0.7);
            // Only the first 0xD0 bytes are compared, so both the read and the requested ConfData
            // must hold at least that many bytes.
            for (int i = 0; i < CONF_WRITABLE_LENGTH; i++)
            {
                if (readConfResponse.ConfData[i] != RequestData.ConfData[i])
                {
                    ushort address = (ushort)(CONF_ADDRESS + i);
                    // The address is split into high and low bytes. For i = 0x10 the address is
                    // 0x1f10, sent as 0x1f and 0x10 with command 0x06, the same EEPROM write that
                    // WriteRtc uses.
                    cmd = CreateCmd(0x06, (byte)((address >> 8) & 0xff), (byte)(address & 0xff), RequestData.ConfData[i]);
                    if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                    {
                        return;
                    }
                }

                // Progress advances on every byte, changed or not. For i = 103 the fraction is 104
                // / 208 = 0.5, which is then placed within the 0.4 to 0.7 bounds.
                if (SetOpProgressRatio(pb.TransformRatioToBounds((i + 1.0) / CONF_WRITABLE_LENGTH)))
                {
                    return;
                }
            }

            if (RequestData.DeleteMeasuredDataRequested)
            {
                // The second-response timeout for the erase comes from the protocol configuration
                // chosen by the connection's physical layer.
                if (CommeterEraseDataMemoryOpThread.EraseDataMemory(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, SetOpProgressRatio, new ProgressBounds(0.7, 1),
                    true, (CommunicationConf.Instance.GetCommeterProtocolConfiguration(DeviceIdent.ConnIdent.PhysicalLayer)
                        as CommeterProtocolConfiguration).EraseDataMem2ndResponseFirstCharToCharTimeout))
                {
                    return;
                }
            }

            SetOpSuccDone(new CommeterWriteConfResponseData(readMemRespData));
        }
    }
}
