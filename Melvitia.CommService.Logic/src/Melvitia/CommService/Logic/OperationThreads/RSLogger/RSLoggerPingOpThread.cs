/*
 * Identifies an RS logger and checks that it carries the expected company code. Ping sends three
 * commands in a fixed order: a status read, then two EEPROM reads. It waits on each one through
 * the supplied delegate and returns true as soon as that delegate reports termination or an error,
 * or false once all three replies have filled the response. Body passes the thread's own command
 * and wait methods into Ping and marks the operation successful only on a false result, which lets
 * other operation threads call Ping with their own delegates.
 */
using Melvitia.CommService.Common;
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.StringUtils;
using Melvitia.Utils.ConvertUtils;
using System;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
    public class RSLoggerPingOpThread : RSLoggerOpThread
    {        
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="operationId">Id operace</param>
        /// <param name="cmdsTable">Prikazovachka</param>
        /// <param name="device"></param>
        public RSLoggerPingOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "RSLoggerPing";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override bool IsAutoStartCommNeeded()
        {
            return false;
        }

        protected override void Body()
        {
            RSLoggerPingResponseData responseData;

            // CreateCmd fills both delegate parameters, each bound to whichever overload matches
            // that delegate type.
            bool terminatedOrErr = Ping(requestData, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, out responseData);

            if (terminatedOrErr)
                return;

            // Operace probehla v poradku
            SetOpSuccDone(responseData);

        }

        public static bool Ping(OpRequestData requestData, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, CreateCmdDelegate createCmd, CreateCmdDefByteNDelegate createCmdDefByteN, out RSLoggerPingResponseData responseData)
        {
            RSLoggerRequestData theRequestData;
            // A null request is treated as a request with the company code check on and no code,
            // so the check below then requires four 0xff bytes.
            if (requestData == null)
            {
                theRequestData = new RSLoggerRequestData() { SkipCompanyCodeCheck = false, CompanyCode = null };
            }
            else
            {
                // Any other request type is rejected with InvalidCastException before a command is
                // sent.
                if (!(requestData is RSLoggerRequestData))
                    throw new InvalidCastException("Invalid type of operation request data.");

                theRequestData = requestData as RSLoggerRequestData;
            }

            responseData = null;
            bool terminatedOrErr;

            // line 1
            Command cmd = createCmdDefByteN(ProtocolCommands.CMD_STATUS_READ);
            terminatedOrErr = waitUntilCmdDoneWithSetErrorToOperation(cmd, true);
            if (terminatedOrErr)
                return true;


            // responseData is assigned here, before the later reads, so a caller that gets true
            // back may still receive a partially filled object.
            responseData = new RSLoggerPingResponseData()
            {
                StatusWordHi = (cmd.Response as RSLoggerProtocolResponse).Packet.Data[0],
                StatusWordLo = (cmd.Response as RSLoggerProtocolResponse).Packet.Data[1],
            };


            // line 2
            cmd = createCmd(ProtocolCommands.CMD_EEMEM_READ, 0x00, 0x80, 0xff);
            terminatedOrErr = waitUntilCmdDoneWithSetErrorToOperation(cmd, true);
            if (terminatedOrErr)
                return true;

            byte[] responseDataLine2 = (cmd.Response as RSLoggerProtocolResponse).Packet.Data;            

            // With a null CompanyCode, response bytes 124 to 127 must all be 0xff; otherwise they
            // must equal the first four code bytes, and a code shorter than four bytes makes the
            // indexing throw. A mismatch throws DevCommException rather than returning true.
            if (!theRequestData.SkipCompanyCodeCheck)
            {
                if (theRequestData.CompanyCode == null)
                {
                    if (responseDataLine2[124] != 0xff || responseDataLine2[125] != 0xff || responseDataLine2[126] != 0xff || responseDataLine2[127] != 0xff)
                        throw DevCommException.Create(DevCommErrorEnum.CompanyCodeIsNotMet);
                }
                else
                {
                    if (responseDataLine2[124] != theRequestData.CompanyCode[0] || responseDataLine2[125] != theRequestData.CompanyCode[1] || responseDataLine2[126] != theRequestData.CompanyCode[2] || responseDataLine2[127] != theRequestData.CompanyCode[3])
                        throw DevCommException.Create(DevCommErrorEnum.CompanyCodeIsNotMet);
                }                
            }

            // The serial number is decoded by BcdSnToInt from byte 128, and the description by
            // GetTerminatedString over the 32 bytes from byte 144, with 0xff as its terminator
            // argument.
            responseData.SerialNumber = Numerics.BcdSnToInt(responseDataLine2, 128);

            responseData.DeviceDescription = StringHelper.GetTerminatedString(responseDataLine2, 144, 32, 0xff);
            

            // line 3
            cmd = createCmd(ProtocolCommands.CMD_EEMEM_READ, 0x00, 0, 0x7F);
            terminatedOrErr = waitUntilCmdDoneWithSetErrorToOperation(cmd, true);
            if (terminatedOrErr)
                return true;

            byte[] responseDataLine3 = (cmd.Response as RSLoggerProtocolResponse).Packet.Data;

            // Kind is big-endian from bytes 4 and 5: 0x12 and 0x34 give 0x1234, that is 4660.
            responseData.Kind = (ushort)((responseDataLine3[4] << 8) + responseDataLine3[5]);

            return false;
        }
    }
}
