/*
 * Base for Multilogger operation threads. It starts communication by pinging the device and
 * keeping the parsed reply, and it builds the protocol commands its subclasses send. StartComm
 * sends a Ping and stores the reply in LastStartCommResponseData, which later steps read for
 * SetupAct state, NB and NConf. It also compares the device serial number unless the request opts
 * out. The factory overloads fill defaults (sub-address zero, empty data, standard group) and
 * differ in whether an expected reply code, sub-address and length are set.
 */
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols;
using Consts = Melvitia.CommunicationLibraryCommon.Protocols.Consts;
using BeltevoConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
    /// <summary>
    /// bazova trida pro thready spravujici Multilogger OP
    /// </summary>
    public abstract class MultiloggerOpThread : OpThreadBase
    {
        public MultiloggerOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device) { }

        /// <summary>
        /// informace ze startovani komunikace
        /// </summary>
        protected MultiloggerPingResponseData LastStartCommResponseData { get; private set; }

        /// <summary>
        /// Getter LastStartCommResponseData (pro pouziti jako delegat)
        /// </summary>
        protected MultiloggerPingResponseData GetLastStartCommResponseData()
        {
            // Lets the ping data be passed as a delegate, so callers of the delegate see the reply
            // from the latest StartComm.
            return LastStartCommResponseData;
        }

        protected override bool StartComm()
        {
            // The parameterless override passes true, so a failed ping also sets the operation to
            // done; StartComm(false) passes false instead.
            return StartComm(true);
        }

        /// <summary>
        /// Start comm threadu
        /// </summary>
        /// <param name="SetOpToDone">bool parmetr pro nastaveni operace do done</param>
        /// <returns>bool navrat v pripade chyby nebo preruseni threadu</returns>
        protected bool StartComm(bool SetOpToDone)
        {
            /* definice promennych */
            Command cmd;

            // The ping expects a reply with the Ping code, sub-address zero and 56 data bytes.
            cmd = CreateCmdExpectedSameCmdCodeAndSubAddressInResponse((byte)MultiloggerProtocolCommandCodeEnum.Ping, 56);

            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, SetOpToDone))
                return true;

            // The reply is parsed and stored before the serial check, so LastStartCommResponseData
            // is updated even when the check below throws.
            LastStartCommResponseData = new MultiloggerPingResponseData(((MultiloggerProtocolResponse)cmd.Response).Packet.Data);

            /* kontrola SN podle seznamu */
            bool skipSNCheck = false;

            // With null request data, which subclasses allow by overriding CanOpRequestDataBeNull,
            // the serial check always runs.
            if (requestData != null)
            {
                skipSNCheck = requestData.StartCommSNCheckSkipRequested;
            }

            if (!skipSNCheck)
            {
                /* SN check */
                if (LastStartCommResponseData.SerialNumber != DeviceIdent.SerialNumber)
                {
                    // A mismatch throws a DevCommException with DeviceSerialNumberMissmatch
                    // instead of returning true, so callers must let it propagate or catch it.
                    throw DevCommException.Create(string.Format("Expected device SN: {0}, detected device SN: {1}", DeviceIdent.SerialNumber,
                        LastStartCommResponseData.SerialNumber), DevCommErrorEnum.DeviceSerialNumberMissmatch);
                }
            }

            // True here means the thread was terminated after a successful ping; the shown callers
            // return on true.
            return Terminated;
        }

        /// <summary>
        /// metoda pro formovani commandu jehoz odpoved je Ok (standardni pro ulozeni veci) a ocekavana data v odpovedi
        /// jsou paket samych nul
        /// </summary>
        protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress, byte[] data,
                MultiloggerProtocolCmdGroupEnum cmdGroup)
        {
            // The reply object gets no expected code, sub-address or length here; CreateCmd adds
            // them through EnterExpectedResponseParsToCmd. Requests built here always use the
            // StdCmd basic code, and only the group varies.
            return new Command(OperationId, DeviceIdent, new MultiloggerProtocolRequest(
                (byte)MultiloggerProtocolBasicCommandCodesEnum.StdCmd, commandCode, subAddress, data, cmdGroup),
                new MultiloggerProtocolResponse());
        }

        protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress, byte[] data)
        {
            return CreateCmdForOkResponse(commandCode, subAddress, data, MultiloggerProtocolCmdGroupEnum.Std);
        }

        /// <summary>
        /// The shorter overloads default the group to Std, the data to DATA_EMPTY and the
        /// sub-address to ADDRESS_ZERO, in that order of omission.
        /// </summary>
        protected Command CreateCmdForOkResponse(byte commandCode, byte[] subAddress)
        {
            return CreateCmdForOkResponse(commandCode, subAddress, Consts.DATA_EMPTY, MultiloggerProtocolCmdGroupEnum.Std);
        }

        protected Command CreateCmdForOkResponse(byte commandCode)
        {
            return CreateCmdForOkResponse(commandCode, BeltevoConsts.ADDRESS_ZERO, Consts.DATA_EMPTY, MultiloggerProtocolCmdGroupEnum.Std);
        }

        /// <summary>
        /// Pokud mam nastavit oheceny protokol
        /// </summary>
        protected Command CreateCmd(byte commandCode, byte[] subAddress, byte[] data, MultiloggerProtocolCmdGroupEnum cmdGroup,
            byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            // Builds the OK-style command first, then sets the expected reply code, sub-address
            // and data length on its response.
            Command cmd = CreateCmdForOkResponse(commandCode, subAddress, data, cmdGroup);
            EnterExpectedResponseParsToCmd(cmd, expectedResponseCommandCode, expectedResponseSubAddress, expectedResponseDataLength);

            return cmd;
        }

        protected Command CreateCmd(byte commandCode, byte[] subAddress, byte[] data, byte expectedResponseCommandCode,
                byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, subAddress, data, MultiloggerProtocolCmdGroupEnum.Std, expectedResponseCommandCode,
                expectedResponseSubAddress, expectedResponseDataLength);
        }

        protected Command CreateCmd(byte commandCode, byte[] subAddress, byte expectedResponseCommandCode,
            byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, subAddress, Consts.DATA_EMPTY, MultiloggerProtocolCmdGroupEnum.Std, expectedResponseCommandCode,
            expectedResponseSubAddress, expectedResponseDataLength);
        }

        protected Command CreateCmd(byte commandCode, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, BeltevoConsts.ADDRESS_ZERO, Consts.DATA_EMPTY, MultiloggerProtocolCmdGroupEnum.Std, expectedResponseCommandCode,
            expectedResponseSubAddress, expectedResponseDataLength);
        }

        /// <summary>
        /// These overloads expect the reply to echo the request's command code and sub-address; the
        /// same array instance is used for both.
        /// </summary>
        protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, byte[] subAddress, byte[] data,
            MultiloggerProtocolCmdGroupEnum cmdGroup, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, subAddress, data, cmdGroup, commandCode, subAddress, expectedResponseDataLength);
        }

        protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, byte[] subAddress, byte[] data,
                        int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, subAddress, data, MultiloggerProtocolCmdGroupEnum.Std, commandCode, subAddress, expectedResponseDataLength);
        }

        protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, byte[] subAddress, int expectedResponseDataLength)
        {
            return CreateCmd(commandCode, subAddress, Consts.DATA_EMPTY, MultiloggerProtocolCmdGroupEnum.Std, commandCode, subAddress, expectedResponseDataLength);
        }

        protected Command CreateCmdExpectedSameCmdCodeAndSubAddressInResponse(byte commandCode, int expectedResponseDataLength)
        {
            // With no sub-address given, both the request and the expected reply use ADDRESS_ZERO.
            return CreateCmd(commandCode, BeltevoConsts.ADDRESS_ZERO, Consts.DATA_EMPTY, MultiloggerProtocolCmdGroupEnum.Std, commandCode, BeltevoConsts.ADDRESS_ZERO,
                expectedResponseDataLength);
        }

        /// <summary>
        /// Static, so it can be applied to a command built without these factories. The cast throws
        /// InvalidCastException if cmd.Response is not a MultiloggerProtocolResponse.
        /// </summary>
        public static void EnterExpectedResponseParsToCmd(Command cmd, byte expectedResponseCommandCode, byte[] expectedResponseSubAddress,
            int expectedResponseDataLength)
        {
            /* nastaveni ocekavanych parametru u odpovedi */
            MultiloggerProtocolResponse response = (MultiloggerProtocolResponse)cmd.Response;
            response.ExpectedCmdCode = expectedResponseCommandCode;
            response.ExpectedSubAddress = expectedResponseSubAddress;
            response.ExpectedDataLength = expectedResponseDataLength;
        }

    }
}
