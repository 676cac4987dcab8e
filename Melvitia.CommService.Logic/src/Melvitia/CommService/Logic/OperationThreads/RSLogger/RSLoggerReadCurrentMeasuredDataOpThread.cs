/*
 * Reads the logger's live ADC values and, for each channel selected in the request, its stored
 * maximum and minimum. Body sends the ADC read first, then walks every value of
 * RSLoggerChannelsEnum and issues one data read per requested channel. The first failed or
 * terminated command ends Body without marking success, so results are reported only when every
 * requested channel was read.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.Types;
using System;
namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
    public class RSLoggerReadCurrentMeasuredDataOpThread : RSLoggerOpThread
    {
        public RSLoggerReadCurrentMeasuredDataOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "RSLoggerReadCurrentMeasuredData";
        }        
        
        protected override Type GetOpRequestDataType()
        {
            return typeof(RSLoggerReadCurrentMeasuredDataRequestData);
        }

        private RSLoggerReadCurrentMeasuredDataRequestData RequestData
        {
            get { return requestData as RSLoggerReadCurrentMeasuredDataRequestData; }
        }

        protected override void Body()
        {
            Command cmd = CreateCmd(ProtocolCommands.CMD_ADC_READ);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                return;

            RSLoggerReadCurrentMeasuredDataResponseData responseData = new RSLoggerReadCurrentMeasuredDataResponseData();

            // The ADC packet is stored raw, without decoding.
            responseData.Adc = (cmd.Response as RSLoggerProtocolResponse).Packet.Data;

            foreach (RSLoggerChannelsEnum channel in Enum.GetValues(typeof(RSLoggerChannelsEnum)))
            {
                switch (channel)
                {
                    case RSLoggerChannelsEnum.All:
                    // These two values never produce a read, even when their bits are present in
                    // the requested mask.
                    case RSLoggerChannelsEnum.Undefined:
                        // nic, nechceme je dotazovat individualne
                        break;

                    default:
                        // individualni kanál
                        if (RequestData.MinMaxRequestedForChannels.HasFlag(channel))
                        {
                            cmd = CreateCmd(ProtocolCommands.CMD_DAT_READ, (byte)channel.ChannelEnumToNumber(), 0xff, 0xff);
                            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                                return;

                            responseData.MaxMinRawData[channel] = (cmd.Response as RSLoggerProtocolResponse).Packet.Data;
                            // One packet holds both values: the maximum is decoded as an MSPFloat
                            // from byte 0 and the minimum from byte 4, while the raw packet is
                            // kept in MaxMinRawData.
                            responseData.Maxs[channel] = new MSPFloat((cmd.Response as RSLoggerProtocolResponse).Packet.Data, 0);
                            responseData.Mins[channel] = new MSPFloat((cmd.Response as RSLoggerProtocolResponse).Packet.Data, 4);                            
                        }
                        break;
                }
            }

            SetOpSuccDone(responseData);
        }
    }
}
