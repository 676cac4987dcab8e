/*
 * Holds a Multilogger in the ActiveRecordNoLimit SetupAct mode so its configuration can be edited
 * from a PC. It reports the configuration number, and reads the full configuration only when asked
 * or when the number changed. The operation is marked successful early; after that the thread
 * keeps refreshing SetupAct on every 20 ms pass until it is terminated or a successor operation
 * takes over. On exit, a takeover cancels the operation's clients and leaves the mode set;
 * otherwise SetupAct is cancelled.
 */
using System;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommService.Logic.OperationThreads.BeltevoProtocolDevicesCommon;
using Melvitia.Exceptions.DevComm;
using System.Threading;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
    /// <summary>
    /// Udrzovani modu, kdy GeminiWPF muze Multilogger ovladat z PC.
    /// </summary>
    public class MultiloggerKeepEditConfFromPcModeOpThread : MultiloggerSetupActKeeperOpThread
    {
        MultiloggerKeepEditConfFromPcModeRequestData RequestData
        {
            get
            {
                return (MultiloggerKeepEditConfFromPcModeRequestData)requestData;
            }
        }
        protected override Type GetOpRequestDataType()
        {
            return typeof(MultiloggerKeepEditConfFromPcModeRequestData);
        }

        public MultiloggerKeepEditConfFromPcModeOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        { }

        /// <summary>
        /// StartSetupActKeeping runs before the try block, so if it fails or is terminated nothing
        /// is cancelled. Every return inside the try still passes through the finally block, which
        /// cancels SetupAct when no successor took over.
        /// </summary>
        protected override void Body()
        {
            /* udrzovani registru SetupAct */
            if (StartSetupActKeeping(SetupActEnum.ActiveRecordNoLimit))
                return;

            bool isSetupActKeepingSucceeded = false;
            // Set by the loop once a successor operation owns the device. The finally block uses
            // it to decide whether SetupAct is kept or cancelled.
            bool isOpUndertakenBySuccessorOp = false;

            // StartComm(false) pings again, so LastStartCommResponseData holds the NConf and
            // SetupAct state after the mode change. False is passed as the SetOpToDone argument.
            try
            {
                /* komunikace s loggerem */
                if (StartComm(false))
                    return;

                MultiloggerReadConfResponseData readConfResponseData = null;

                // The configuration is read when the client forces it or when the device's NConf
                // differs from the one the client holds. Otherwise readConfResponseData stays null
                // in the response.
                if ((RequestData.ReadConfNoMatterNConfEquals) || (LastStartCommResponseData.NConf != RequestData.NConf))
                {
                    /* read configRegs */
                    if (MultiloggerReadConfigurationOpThread.ReadConfigration(GetLastStartCommResponseData, RequestData.readConfRequestData, GetTerminated,
                            WaitUntilCmdDoneWithSetErrorToOperation, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, CreateCmdExpectedSameCmdCodeAndSubAddressInResponse, RefreshSetupActKeeping, SetOpProgressRatio,
                            new ProgressBounds(), false, out readConfResponseData))
                        return;
                }

                /* zapsat vysledek do response */
                MultiloggerKeepEditConfFromPcModeResponseData responseData = new MultiloggerKeepEditConfFromPcModeResponseData();
                responseData.NConf = LastStartCommResponseData.NConf;
                responseData.readConfResponseData = readConfResponseData;

                /* set operation SuccDone */
                SetOpSuccDone(responseData);

                /* SetupActKeeping is successfully finished, no more necessity to cancel it (in Finally block)! */
                isSetupActKeepingSucceeded = true;

                /* udrzovani registru SetupAct */
                while (!Terminated && !isOpUndertakenBySuccessorOp)
                {
                    // RefreshSetupActKeeping can be called on every pass because it only sends a
                    // SetupAct command once the refresh interval has passed.
                    Thread.Sleep(20);
                    if (RefreshSetupActKeeping())
                        return;

                    if (IsOpUndertakenBySuccessorOp(out isOpUndertakenBySuccessorOp))
                    {
                        isOpUndertakenBySuccessorOp = false;
                    }
                }
            }
            catch (Exception e)
            {
                /* Set operation to error if not requested to cancel by this thread */
                SetOpFailed(e, false);
            }
            finally
            {
                if (isOpUndertakenBySuccessorOp)
                {
                    /* cancel all operation clients */
                    CancelAllOpClients();
                }
                else
                {
                    try
                    {
                        if (!isOpUndertakenBySuccessorOp)
                        {
                            CancelSetupActKeeping();
                        }
                    }
                    catch (Exception e)
                    {
                        /* Set operation to error if not requested to cancel by this thread */
                        SetOpFailed(e, false);
                    }
                    finally
                    {
                        // Skipped once success was reported, so a successful operation is not
                        // touched here.
                        if (!isSetupActKeepingSucceeded)
                        {
                            /* Set operation to done if it's still running and not successfuly completed */
                            SetFailedOpToDone();
                        }
                    }
                }
            }
        }

        protected override string GetThreadName()
        {
            return "MultiloggerKeepEditConfFromPcMode";
        }
    }
}
