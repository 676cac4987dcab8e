using System;
using System.Threading;
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.CommunicationLibrary;
using Melvitia.CommunicationLibrary.Protocols;
using Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommunicationLibrary.Configurations;
using Melvitia.CommunicationLibrary.DeviceIdentification;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
    #region ClearCounterMinMaxAlarmIndication

    /// <summary>
    /// Clears counters, alarm indications or both, as chosen by the request.
    /// </summary>
    class RSLoggerClearCounterMinMaxAlarmIndicationOpThread : RSLoggerOpThread
    {
        public RSLoggerClearCounterMinMaxAlarmIndicationOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) 
            : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "RSLoggerClearCounterMinMaxAlarmIndication";
        }

        protected override Type GetOpRequestDataType()
        {
            return typeof(RSLoggerClearCounterMinMaxAlarmIndicationRequestData);
        }

        RSLoggerClearCounterMinMaxAlarmIndicationRequestData RequestData
        {
            get { return requestData as RSLoggerClearCounterMinMaxAlarmIndicationRequestData; }
        }

        protected override void Body()
        {
            Command cmd;
            switch (RequestData.WhatToClear)
            {
                case RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum.Counters:
                    // Counters only: same code as CountersAndAlarms, but the third byte is 0
                    // instead of 0xFF.
                    cmd = CreateCmd((byte)0x0C, (byte)0xFF , (byte)0xFF, (byte)0);
                    if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                        return;
                    break;
                case RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum.Alarms:
                    cmd = CreateCmd((byte)0x0D);
                    if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                        return;
                    break;
                case RSLoggerClearCounterMinMaxAlarmIndicationSwitchEnum.CountersAndAlarms:
                    // With the default bytes 0xFF, 0xFF, 0xFF this clears counters and alarms.
                    cmd = CreateCmd((byte)0x0C);
                    if (WaitUntilCmdDoneWithSetErrorToOperation(cmd))
                        return;
                    break;
                default:
                    // Propagates to Execute, which fails the operation.
                    throw new NotImplementedException("RSLoggerClearCounterMinMaxAlarmIndicationOpThread.Body : Unknown RequestData.WhatToClear");
            }

            SetOpSuccDone();
        }
    }

    #endregion ClearCouterMinMaxAlarmIndication

    #region Common

    /// <summary>
    /// Base for RSLogger operation threads: pings through RSLoggerPingOpThread.Ping and checks the
    /// serial number.
    /// </summary>
    public abstract class RSLoggerOpThread : OpThreadBase
    {
        public RSLoggerOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected RSLoggerPingResponseData LastStartCommResponseData
        {
            get;
            private set;
        }

        protected override bool StartComm()
        {
            RSLoggerPingResponseData startCommResponse = null;
            // Both CreateCmd overloads are passed, for commands with explicit bytes and with the
            // 0xFF defaults.
            if (RSLoggerPingOpThread.Ping(requestData, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, out startCommResponse))
                return true;

            // Set only after a successful ping.
            LastStartCommResponseData = startCommResponse;

            bool startCommSNCheckSkipRequested = false;
            if (requestData != null)
                startCommSNCheckSkipRequested = requestData.StartCommSNCheckSkipRequested;

            if (!startCommSNCheckSkipRequested)
            {
                // Throws on mismatch unless the request asks to skip the check; without request
                // data the check always runs.
                if (LastStartCommResponseData.SerialNumber != DeviceIdent.SerialNumber)
                    throw DevCommException.Create(
                        string.Format("Expected device SN: {0}, detected device SN: {1}",
                            DeviceIdent.SerialNumber, LastStartCommResponseData.SerialNumber),
                        DevCommErrorEnum.SerialNumberMismatch);

            }

            return Terminated;
        }

        protected Command CreateCmd(byte commandCode, byte byte1, byte byte2, byte byte3)
        {
            return new Command(OperationId, DeviceIdent, new RSLoggerProtocolRequest(commandCode, byte1, byte2, byte3), new RSLoggerProtocolResponse());
        }

        /// <summary>
        /// Unused parameter bytes are filled with 0xFF.
        /// </summary>
        protected Command CreateCmd(byte commandCode)
        {
            return CreateCmd(commandCode, 0xFF, 0xFF, 0xFF);
        }

        public delegate Command CreateCmdDelegate(byte commandCode, byte byte1, byte byte2, byte byte3);

        public delegate Command CreateCmdDefByteNDelegate(byte commandCode);
    }

    #endregion Common

    #region EraseDataMemory

    /// <summary>
    /// Erases the data memory, then always sends a reset.
    /// </summary>
    class RSLoggerEraseDataMemoryOpThread : RSLoggerOpThread
    {
        public RSLoggerEraseDataMemoryOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        protected override string GetThreadName()
        {
            return "EraseDataMemory";
        }

        protected override bool CanOpRequestDataBeNull()
        {
            return true;
        }

        protected override void Body()
        {
            

            Command cmd;

            bool opInFailedState = false;
            try
            {
                // Progress covers the whole range 0..1; the timeout from the RSLogger protocol
                // configuration of the physical layer sets how long the progress thread assumes
                // the erase takes.
                if (EraseDataMemoryWithoutReset(WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, SetOpProgressRatio, new ProgressBounds(0, 1), false, 
                    (CommunicationConf.Instance.GetRSLoggerProtocolConfiguration(DeviceIdent.ConnIdent.PhysicalLayer) as RSLoggerProtocolConfiguration).EraseDataMem2ndResponseFirstCharToCharTimeout))
                    return;
            }
            catch (Exception ex)
            {
                // Recorded without setting done, so the reset below still runs first.
                SetOpFailed(ex, false);
            }
            finally
            {
                try
                {
                    //reset as the last command
                    cmd = CreateCmd((byte)0x0B);
                    // WaitUntilCmdDone ignores termination, so the reset is sent even after a
                    // failed or terminated erase.
                    WaitUntilCmdDone(cmd);
                    // A failed reset is wrapped as a CommandExecution error and fails the
                    // operation.
                    if (!cmd.SuccDone)
                        throw Exceptions.DevComm.DevCommException.Create(cmd.CommException, Exceptions.DevComm.DevCommErrorEnum.CommandExecution);
                }
                catch (Exception ex)
                {
                    SetOpFailed(ex, false);
                }
                finally
                {
                    // Moves a failed operation to done only after the reset has finished.
                    SetOpToDoneIfOpInFailedState(out opInFailedState);
                }
            }

            // Success only if neither erase nor reset failed and the thread was not terminated.
            if (opInFailedState || Terminated)
                return;

            SetOpSuccDone();
        }

        /// <summary>
        /// EraseDataMemory without reset performed after it by a reset command to do not cause trouble to an SGX Sensor with config area CRC error (and a consequent provisional SGX Sensor).
        /// The reset was hanging on the write of CRC of the whole configuration area.
        /// </summary>
        /// <param name="waitUntilCmdDoneWithSetErrorToOperation">Function to wait until the given command is done and/or set error, stop, or done status of the operation if the commad is done with error</param>
        /// <param name="createCmd">Function to create a command</param>
        /// <param name="setOpProgressRatio">Function to set the progress ratio (0 .. 1) of the operation</param>
        /// <param name="progressBounds">Desired progress bounds for computing of the progress ratio</param>
        /// <param name="setOpToDone">
        ///     Sets the operation to done if the operation is already in the DONE state.
        ///     Set True when running from OperationThreads.
        /// </param>
        /// <param name="eraseDataMem2ndResponseFirstCharToCharTimeout">Time duration of progress ratio computation during 2nd EraseDataMemory response</param>
        /// <returns>True if the processing was terminated, False otherwise</returns>
        public static bool EraseDataMemoryWithoutReset(WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation, CreateCmdDelegate createCmd, SetOpProgressRatioDelegate setOpProgressRatio, ProgressBounds progressBounds, bool setOpToDone, int eraseDataMem2ndResponseFirstCharToCharTimeout)
        {
            //thread monitoring 2nd response during long computation time (100% reached and computation continues)
            //computes the progress ratio assuming the computation lasts as long as defined by configuration
            var deletingProgressThread = new Thread(o =>
            {
                // Exceptions, such as InvalidOperationException from SetOpProgressRatio once the
                // operation is gone, are swallowed so this helper thread ends quietly.
                try
                {
                    DeletingProgressThreadPar par = (DeletingProgressThreadPar)o;
                    DateTime startTime = DateTime.UtcNow;
                    double duration = 0;
                    while (!par.Terminated && duration <= par.DurationInMs)
                    {
                        // Updates every 200 ms. Example: with DurationInMs 20000, after 5000 ms
                        // the ratio is 0.25; the loop ends once elapsed time passes DurationInMs.
                        Thread.Sleep(200);
                        duration = (DateTime.UtcNow - startTime).TotalMilliseconds;

                        // The returned termination flag is ignored; the loop ends through
                        // par.Terminated or elapsed time.
                        par.SetOpProgressRatio(par.ProgressBounds.TransformRatioToBounds(duration / par.DurationInMs));
                    }
                }
                catch { }
            });

            var deletingProgressThreadPar = new DeletingProgressThreadPar
            {
                Terminated = false,
                SetOpProgressRatio = setOpProgressRatio,
                ProgressBounds = progressBounds,
                DurationInMs = eraseDataMem2ndResponseFirstCharToCharTimeout
            };

            // Started before the erase command, so progress advances while the device is erasing.
            deletingProgressThread.Start(deletingProgressThreadPar);

            try
            {
                var cmd = createCmd((byte)0x06, (byte)0xFF, (byte)0xAA, (byte)0xFF);
                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone))
                    return true;
            }
            finally
            {
                // Stops and joins the progress thread on every exit path, so no progress update
                // arrives after this method returns; the Join can wait up to one 200 ms sleep.
                deletingProgressThreadPar.Terminated = true;
                deletingProgressThread.Join();
            }
            return false;
        }

        /// <summary>
        /// Shared between the erase call and the progress thread; the caller sets Terminated to
        /// stop the thread.
        /// </summary>
        class DeletingProgressThreadPar
        {
            /// <summary>
            /// Tells the thread to terminate itself
            /// </summary>
            public bool Terminated
            {
                get;
                set;
            }

            /// <summary>
            /// Function to set the progress ratio (0 .. 1) of the operation
            /// </summary>
            public SetOpProgressRatioDelegate SetOpProgressRatio
            {
                get;
                set;
            }

            /// <summary>
            /// Desired progress bounds for computing of the progress ratio
            /// </summary>
            public ProgressBounds ProgressBounds
            {
                get;
                set;
            }

            /// <summary>
            /// Time duration of progress ratio computation during 2nd EraseDataMemory response
            /// </summary>
            public double DurationInMs
            {
                get;
                set;
            }
        }
    }

    #endregion EraseDataMemory
}
