/*
 * Base for operations on XPort devices, which build XPort flash protocol Commands for reading,
 * writing and resetting instead of using the automatic start of communication. Subclasses build a
 * command here and pass it to the base class wait helpers.
 */
using System;
using System.Net.Sockets;
using Melvitia.Threading;
using Melvitia.Exceptions;
using Melvitia.CommService.Common;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.XPort
{
    public abstract class XPortOpThread : OpThreadBase
    {
        public XPortOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// With this false, DoBeforeBody never calls StartComm.
        /// </summary>
        protected override bool IsAutoStartCommNeeded()
        {
            return false;
        }
        /// <summary>
        /// Not reached through DoBeforeBody, because automatic start is off; a direct call throws.
        /// </summary>
        protected override bool StartComm()
        {
            throw new InvalidOperationException();
        }

        protected Command CreateReadConfCmd(AreaEnum area)
        {
            // Reads use the OLD protocol version and send no data.
            return new Command(OperationId, DeviceIdent, new XPortFlashProtocolRequest(Job.READ, area, null, VersionEnum.OLD, false), new XPortFlashProtocolResponse());
        }
        protected Command CreateWriteConfCmd(AreaEnum area, byte[] data, bool resetAfterWriteRequested)
        {
            return new Command(OperationId, DeviceIdent, new XPortFlashProtocolRequest(Job.WRITE, area, data, VersionEnum.OLD, resetAfterWriteRequested), new XPortFlashProtocolResponse());
        }

        protected Command CreateResetCmd(VersionEnum version)
        {
            // The area is not used for a reset, so its default value is passed along with an empty
            // data array.
            return new Command(OperationId, DeviceIdent, new XPortFlashProtocolRequest(Job.RESET, default(AreaEnum), new byte[0], version, false), new XPortFlashProtocolResponse());
        }

        public delegate Command CreateCmdDefByteNDelegate(byte commandCode);
        public delegate Command CreateCmdDelegate(byte commandCode, byte byte1, byte byte2, byte byte3);

    }
}
