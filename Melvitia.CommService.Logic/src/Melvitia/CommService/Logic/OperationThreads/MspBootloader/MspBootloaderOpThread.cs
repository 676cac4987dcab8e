/*
 * Base for operations that talk an MSP bootloader protocol directly. IsAutoStartCommNeeded returns
 * false and StartComm throws if called, so subclasses must not rely on a start-comm exchange.
 * CreateCmd builds a Command for this operation and device from raw send bytes, an optional
 * expected response prefix and an expected response length.
 */
using Melvitia.CommService.Common;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.MspBootloaderProtocol;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.MspBootloader
{
    public abstract class MspBootloaderOpThread : OpThreadBase
    {
        public MspBootloaderOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override bool IsAutoStartCommNeeded()
        {
            return false;
        }

        protected override bool StartComm()
        {
            throw new InvalidOperationException();
        }

        protected Command CreateCmd(byte[] sendData, byte[] expectedReceiveDataPrefix,
            int expectedReceiveDataLength)
        {
            return new Command(this.OperationId, this.DeviceIdent, new MspBootloaderProtocolRequest(sendData, expectedReceiveDataPrefix, expectedReceiveDataLength), new MspBootloaderProtocolResponse());
        }
    }
}
