/*
 * Reads device memory at the address given in the request. The address goes into the command as
 * four big-endian bytes, and the response packet's data is returned unchanged. Progress is set to
 * 0 before the read and to 1 just before success is reported.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.LoraSensor;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.LoraSensorProtocol;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.LoraSensor
{
    public class LoraSensorServiceReadOpThread : LoraSensorOpThread
    {
        public LoraSensorServiceReadOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return nameof(LoraSensorServiceReadOpThread); 
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(LoraSensorServiceReadRequestData);
        }

        /// <summary>
        /// Uses as, so a request of another type gives null, and Body then throws
        /// NullReferenceException when it reads Address.
        /// </summary>
        private LoraSensorServiceReadRequestData RequestData
        {
            get
            {
                return this.requestData as
                    LoraSensorServiceReadRequestData;
            }
        }

    
        protected override void Body()
        {
            this.SetOpProgressRatio(0.0);
            UInt32 address = RequestData.Address;
            // Most significant byte first: address 0x12345678 becomes { 0x12, 0x34, 0x56, 0x78 }.
            Command cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse((byte)LoraSensorCmdCode.ReadRAM, 
                new byte[] { (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)(address >> 0) }, 0x100);
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd)) return;

            var responseData = new LoraSensorServiceReadResponseData()
            {
                Data = ((LoraSensorProtocolResponse)cmd.Response).Packet.Data
            };

            this.SetOpProgressRatio(1.0);
            this.SetOpSuccDone(responseData);
            
        }
    }
}
