using System;

using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.Exceptions.DevComm;

namespace Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol
{
    /// <summary>
    /// Command codes of the RS-Logger. Request: [cmd][b1][b2][b3][sum8] (RSLoggerPacketBuilder).
    /// The op threads also send, as literals: 0x07 security code login, 0x0B reset, 0x0D clear alarms
    /// (CMD_CLEAR_COUNTER clears the counters only with b3 0, with b3 0xFF the alarms too). Answers: see RSLoggerProtocol.
    /// </summary>
    public static class ProtocolCommands
    {
        public const byte CMD_STATUS_READ = 0x01;
        public const byte CMD_FWREV_READ = 0x02;
        /// <summary>b1, b2: EEPROM address (high, low); b3: number of bytes - 1.</summary>
        public const byte CMD_EEMEM_READ = 0x03;
        public const byte CMD_ADC_READ = 0x04;
        /// <summary>b1: channel number.</summary>
        public const byte CMD_DAT_READ = 0x05;
        /// <summary>Erases the data memory; the device answers at once and again when the erasing is done.</summary>
        public const byte CMD_ERASE_DATA_MEMORY = 0x06;
        public const byte CMD_REALTIME_CLOCK_READ = 0x08;
        public const byte CMD_RECPTR_READ = 0x09;
        /// <summary>b1: RTC register (2..8: BCD second, minute, hour, day of month, day of week, month, year - 2000;
        /// 9..11: start lag minute, hour, day of month), b2: value.</summary>
        public const byte CMD_RTC_WRITE = 0x0A;
        public const byte CMD_CLEAR_COUNTER = 0x0C;
        /// <summary>Restarts the device's clock with what was written (ends a configuration).</summary>
        public const byte CMD_RESET_CLOCK = 0x0E;
        /// <summary>b1, b2: EEPROM address (high, low); b3: value. Writes the user area only.</summary>
        public const byte SCMD_EEMEM_WRITE_EWEN = 0x10;
        /// <summary>As SCMD_EEMEM_WRITE_EWEN, read-only area included.</summary>
        public const byte SCMD_EEMEM_WRITE_ALL_EWEN = 0x11;
    }

    /// <summary>
    /// Command codes by the names RSLoggerWriteRTCOpThread uses.
    /// </summary>
    public enum CommandCodeFrom : byte
    {
        WriteConfigurationParameters = ProtocolCommands.CMD_RTC_WRITE,
        confirm = ProtocolCommands.CMD_RESET_CLOCK
    }

    /// <summary>
    /// RTC registers following the clock registers 2..8 (second .. year).
    /// </summary>
    public enum SubAddresseConstFrom : byte
    {
        RTCStartLag_Min = 9,
        RTCStartLag_Hour = 10,
        RTCStartLag_DayOfMonth = 11
    }

    /// <summary>
    /// RS-Logger protocol. Answer: [cmd][status][data][sum8 of the preceding bytes]. Status 0 means done; another
    /// status is the device's error code and comes without data. The data length follows from the request
    /// (GetResponseDataLength). CMD_ERASE_DATA_MEMORY is answered twice, the second answer within the
    /// EraseDataMem2ndResponse timeouts.
    /// </summary>
    public class RSLoggerProtocol : Protocol
    {
        private readonly RSLoggerPacketBuilder packetBuilder = new RSLoggerPacketBuilder();

        public RSLoggerProtocol(Communication communication, ProtocolConfigration configuration)
            : base(communication, configuration)
        {
        }

        private RSLoggerProtocolConfiguration Conf
        {
            get { return (RSLoggerProtocolConfiguration)Configuration; }
        }

        /// <summary>
        /// Number of data bytes of an answer with status 0.
        /// </summary>
        public static int GetResponseDataLength(byte commandCode, byte byte3)
        {
            switch (commandCode)
            {
                case ProtocolCommands.CMD_EEMEM_READ:
                    // byte3 is the byte count minus 1: 0 gives 1 byte, and 0xFF gives 256.
                    return byte3 + 1;
                case ProtocolCommands.CMD_STATUS_READ:
                case ProtocolCommands.CMD_FWREV_READ:
                case ProtocolCommands.CMD_RECPTR_READ:
                    return 2;
                case ProtocolCommands.CMD_REALTIME_CLOCK_READ:
                    return 7;
                case ProtocolCommands.CMD_DAT_READ:
                    return 8;
                case ProtocolCommands.CMD_ADC_READ:
                    return 16;
                // Other commands answer with status and checksum only, 3 bytes in all.
                default:
                    return 0;
            }
        }

        public override void Send(Request request)
        {
            RSLoggerRequestPacket packet = ((RSLoggerProtocolRequest)request).Packet;
            packetBuilder.BuildPacket(packet);
            WritePacket(packet.RawPacket);
        }

        public override void AfterSendHandler(Request request, Response response)
        {
            RSLoggerProtocolResponse resp = (RSLoggerProtocolResponse)response;
            resp.RequestCommandCode = ((RSLoggerProtocolRequest)request).Packet.CommandCode;
            // Byte3 is copied because the length of an EEPROM read answer depends on it.
            resp.RequestByte3 = ((RSLoggerProtocolRequest)request).Packet.Byte3;
        }

        public override void Receive(Response response)
        {
            RSLoggerProtocolResponse resp = (RSLoggerProtocolResponse)response;
            ReceiveAnswer(resp, Conf.FirstCharToCharTimeout, Conf.ChartToCharTimeout);
            // The second answer follows only a first answer with status 0, so an error status ends
            // the exchange. The test uses the request's code, not the answered one. The second
            // read overwrites resp.Packet, so only the second answer is checked.
            if (resp.RequestCommandCode == ProtocolCommands.CMD_ERASE_DATA_MEMORY && resp.Packet.Status == 0)
            {
                ReceiveAnswer(resp, Conf.EraseDataMem2ndResponseFirstCharToCharTimeout, Conf.EraseDataMem2ndResponseChartToCharTimeout);
            }
        }

        public override void CheckDeviceResponsedError(Response response)
        {
            RSLoggerProtocolResponse resp = (RSLoggerProtocolResponse)response;
            // With PerformErrorResponseCheck off, a nonzero status passes here and only the
            // command code is checked.
            if (resp.PerformErrorResponseCheck && resp.Packet.Status != 0)
            {
                throw CreateDeviceError(resp.Packet.Status);
            }
        }

        public override void CheckIfResponseExpected(Response response)
        {
            RSLoggerProtocolResponse resp = (RSLoggerProtocolResponse)response;
            CheckCommandCode(resp.Packet.CommandCode, resp.RequestCommandCode);
        }

        private void ReceiveAnswer(RSLoggerProtocolResponse resp, int firstTimeout, int nextTimeout)
        {
            byte[] head = ReadBytes(2, firstTimeout, nextTimeout);
            // The length comes from the request, not the answer. A nonzero status means no data.
            // For example, an EEPROM read with b3 0x0F and status 0 gives 16 data bytes and a
            // 19-byte answer.
            int dataLength = (head[1] == 0) ? GetResponseDataLength(resp.RequestCommandCode, resp.RequestByte3) : 0;
            // The + 1 is the checksum, so at least one more byte is always read.
            byte[] rest = ReadBytes(dataLength + 1, nextTimeout, nextTimeout);

            byte[] raw = new byte[head.Length + rest.Length];
            head.CopyTo(raw, 0);
            rest.CopyTo(raw, head.Length);
            resp.Packet.RawPacket = raw;
            // The sum covers command, status and data. RawPacket is already set when this throws.
            if (RSLoggerPacketBuilder.ComputeCheckSum(raw, 0, raw.Length - 1) != raw[raw.Length - 1])
            {
                throw DevCommException.Create("RS-Logger answer has a bad checksum.", DevCommErrorEnum.PROTOCOL_PACKET_CRC_OR_INTERBYTE_TIMEOUT);
            }
            resp.Packet.CommandCode = raw[0];
            resp.Packet.Status = raw[1];
            resp.Packet.Data = new byte[dataLength];
            Array.Copy(raw, 2, resp.Packet.Data, 0, dataLength);
        }
    }
}
