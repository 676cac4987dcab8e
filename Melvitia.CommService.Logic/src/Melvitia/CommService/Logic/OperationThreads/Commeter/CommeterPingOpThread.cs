/*
 * Identifies a Commeter device with four commands in a fixed order. A status command (0x0a) gives
 * the status word bytes, and three 0x05 reads at addresses 0x1ff0, 0x1fd0 and 0x1fe0 give the
 * serial number, description and kind. The static Ping is also what StartComm in the base class
 * calls, so Body runs it without automatic StartComm. Each step returns true as soon as its wait
 * delegate reports true, leaving responseData null or only partly filled. False means all fields
 * were set.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.Commeter;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.Exceptions.DevComm;
using Melvitia.StringUtils;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.CommService.Logic.OperationThreads.Commeter
{
    // Modul check
    public class CommeterPingOpThread : CommeterOpThread
    {
        public CommeterPingOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "CommeterPing";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        /// <summary>
        /// Ping does not need StartComm first, because StartComm itself calls Ping.
        /// </summary>
        protected override bool IsAutoStartCommNeeded()
        {
            return false;
        }

        protected override void Body()
        {
            CommeterPingResponseData resp;
            // Executed on request
            if (Ping(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, out resp))
            {
                return;
            }

            SetOpSuccDone(resp);
        }

        // within Body method: request ping
        public static bool Ping(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            CreateCmdDelegate createCmd, CreateCmdReadEEDelegate createCmdReadEE, out CommeterPingResponseData responseData)
        {
            // Stays null if the first command already fails.
            responseData = null;

            // First cmd to get status word
            Command cmd = createCmd(0x0a);

            // Every wait in Ping passes true as the setOpToDone argument, whatever the caller's
            // operation is.
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, true))
            {
                return true;
            }

            // Data[0] is taken as the high status byte and Data[1] as the low one.
            responseData = new CommeterPingResponseData()
                {
                    StatusWordHi = ((cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data[0]),
                    StatusWordLo = ((cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data[1])
                };
            
            // Second cmd to get SN
            cmd = createCmdReadEE(0x05, 0x1f, 0xf0);
            
            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, true))
            {
                return true;
            }

            byte[] dataOther = (cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data;

            // Byte 4 of the serial-number record must equal 0x1f; any other value throws
            // WrongRecordType before the serial number is decoded.
            ushort recType = ((ushort)dataOther[4]);
            
            if (recType != 0x1f)
            {
                throw DevCommException.Create(DevCommErrorEnum.WrongRecordType);
            }

            // The serial number is decoded as BCD starting at byte 0 of the same record.
            responseData.SerialNumber = Numerics.BcdSnToInt(dataOther, 0);

            // Third cmd to get DeviceDescription
            cmd = createCmdReadEE(0x05, 0x1f, 0xd0);

            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, true))
            {
                return true;
            }

            dataOther = (cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data;

            // The first 16 bytes are passed to GetTerminatedString with 0xff as the terminator.
            responseData.DeviceDescription = StringHelper.GetTerminatedString(dataOther, 0, 16, 0xff);

            // Fourth cmd to get Kind
            cmd = createCmdReadEE(0x05, 0x1f, 0xe0);

            if (waitUntilCmdDoneWithSetErrorToOperation(cmd, true))
            {
                return true;
            }

            byte[] dataDevCommonConf = (cmd.Response as Melvitia.CommunicationLibrary.Protocols.CommeterProtocol.CommeterProtocolResponse).Packet.Data;

            // The kind is taken from byte 14 of the 0x1fe0 record.
            responseData.Kind = dataDevCommonConf[14];
            
            // False signals success to Body and StartComm.
            return false;
        }
    }
}
