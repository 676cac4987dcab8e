/*
 * Manages a Multilogger's SetupAct register for operations that must hold the device in a special
 * mode. StartSetupActKeeping writes the mode, stamps the time and pings again.
 * RefreshSetupActKeeping rewrites the same mode once more than the refresh interval has passed,
 * and CancelSetupActKeeping writes the matching off value. Refresh and cancel pick their value
 * from WhatSetupActSays in the latest ping reply, so StartComm must have run after the mode was
 * set.
 */
using System;
using Melvitia.CommService.Common.OperationThreads;
using Melvitia.CommService.Common.OperationThreads.Multilogger;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibrary.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.Exceptions.DevComm;
using BeltevoConsts = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.Consts;

namespace Melvitia.CommService.Logic.OperationThreads.Multilogger
{
    /// <summary>
    /// Keepalive metody pro Multilogger
    /// </summary>
    public abstract class MultiloggerSetupActKeeperOpThread : MultiloggerOpThread
    {
        /// <summary>
        /// interval (v ms) v jakem se obnovuje registr SetupAct
        /// </summary>
        const int SETUPACT_MODE_REFRESH_INTERVAL = 60000;
        /// <summary>
        /// Environment.TickCount at the last SetupAct write. Only start and refresh update it, and
        /// refresh measures elapsed time against it.
        /// </summary>
        int lastRecordReadActiveRefreshTicks;

        public MultiloggerSetupActKeeperOpThread(uint operationId, CmdsTable cmdsTable, CommunicationLibrary.DeviceIdentification.DeviceIdent device) : base(operationId, cmdsTable, device)
        {
        }

        /// <summary>
        /// udrzovani setupact
        /// </summary>
        protected bool StartSetupActKeeping(SetupActEnum mode)
        {
            /* kontrola zda je registr WhatSetupActSays v normalnim stavu. Pokud neni, komunikaci nezahajuju a vyhodim error. */
            if (LastStartCommResponseData.WhatSetupActSays != SetupActEnum.Normal)
            {
                // The device must report Normal before a mode is set; any other state is turned
                // into the matching operation error and thrown before a command is sent.
                throw DevCommException.Create(SetupActHelper.SetupActEnumToOperationErrorEnum(LastStartCommResponseData.WhatSetupActSays));
            }

            /* vypocet pConfRefresh */
            byte pConfRefresh;
            switch (mode)
            {
                case SetupActEnum.ActiveRecordNoLimit:
                    pConfRefresh = (byte)MultiloggerWriteWhatSetupActConf.ActiveRecordNoLimit;
                    break;
                case SetupActEnum.PrepareDuringRecordWithTimesync:
                    pConfRefresh = (byte)MultiloggerWriteWhatSetupActConf.PrepareDuringRecordWithTimesync;
                    break;
                default:
                    // Only the two keeping modes map to a write value; any other mode, Normal
                    // included, throws ArgumentException.
                    throw new ArgumentException();
            }

            // The stamp is taken before the write. The closing StartComm pings again so
            // WhatSetupActSays reflects the new mode for refresh and cancel.
            lastRecordReadActiveRefreshTicks = Environment.TickCount;

            /* nastaveni SetupAct */
            if (SetSetupAct(pConfRefresh, true))
                return true;

            /* komunikace */
            return StartComm();
        }

        /// <summary>
        /// refresh behem keepalive
        /// </summary>
        protected bool RefreshSetupActKeeping()
        {

            /* kontrola jestli je nutno obnovit cas pro obnoveni pConfRefresh */
            byte pConfRefresh;
            // The value to rewrite comes from the device's reported state, not from the mode
            // requested at start; Normal or any other state throws InvalidOperationException.
            switch (LastStartCommResponseData.WhatSetupActSays)
            {
                case SetupActEnum.ActiveRecordNoLimit:
                    pConfRefresh = (byte)MultiloggerWriteWhatSetupActConf.ActiveRecordNoLimit;
                    break;
                case SetupActEnum.PrepareDuringRecordWithTimesync:
                    pConfRefresh = (byte)MultiloggerWriteWhatSetupActConf.PrepareDuringRecordWithTimesync;
                    break;
                default:
                    throw new InvalidOperationException();
            }


            // A write happens only after more than SETUPACT_MODE_REFRESH_INTERVAL ms. For example,
            // 60005 ms elapsed gives 60000 - 60005 = -5 < 0, so a write is sent; 59990 ms gives
            // 10, and nothing is sent.
            if ((MultiloggerSetupActKeeperOpThread.SETUPACT_MODE_REFRESH_INTERVAL - Communication.GetElapsedTime(Environment.TickCount, lastRecordReadActiveRefreshTicks))
                < 0)
            {
                lastRecordReadActiveRefreshTicks = Environment.TickCount;

                // Refresh writes with setToDone false and returns the write's error flag
                // unchanged.
                if (SetSetupAct(pConfRefresh, false))
                    return true;
                else return false;
            }
            return false;
        }

        /// <summary>
        /// Metoda pro nastaveni / obnoveni setupAct registru
        /// </summary>
        /// <param name="pConf"> write to setupAct register</param>
        /// <param name="setToDone"> jestli nastavit operaci do done</param>
        /// <returns>true pokud je chyba</returns>
        protected bool SetSetupAct(byte pConf, bool setToDone)
        {

            /* priprava a odeslani dotazu */
            Command cmd = CreateCmdForOkResponse((byte)(MultiloggerProtocolCommandCodeEnum.SetupAct), BeltevoConsts.ADDRESS_ZERO, new byte[] { pConf });
            // Sends pConf as the single data byte at sub-address zero; a true result from the wait
            // is returned as the error flag.
            if (WaitUntilCmdDoneWithSetErrorToOperation(cmd, setToDone))
                return true;

            return false;
        }

        protected void CancelSetupActKeeping()
        {
            byte pConfCancelSetupActEnable;

            // The off value is chosen from the latest ping reply's state, matching the mode that
            // start or refresh wrote.
            switch (LastStartCommResponseData.WhatSetupActSays)
            {
                /* konfigurace pro vypnuti uspani */
                case SetupActEnum.ActiveRecordNoLimit:
                    pConfCancelSetupActEnable = (byte)MultiloggerWriteWhatSetupActConf.Normal;
                    break;
                /* konfigurace pro vypnuti prepnuti z pripraveno prubeh mereni */
                case SetupActEnum.PrepareDuringRecordWithTimesync:
                    pConfCancelSetupActEnable = (byte)MultiloggerWriteWhatSetupActConf.PrepareDuringRecordWithTimesyncOff;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            /* odeslani zvoleneho setupActu */
            Command cmd = CreateCmdForOkResponse((byte)(MultiloggerProtocolCommandCodeEnum.SetupAct), BeltevoConsts.ADDRESS_ZERO, new byte[] { pConfCancelSetupActEnable });

            // The result is checked here, and a failure becomes a DevCommException carrying the
            // command's CommException plus an error code naming the mode being cancelled.
            WaitUntilCmdDone(cmd);

            if (!cmd.SuccDone)
            {
                switch (pConfCancelSetupActEnable)
                {
                    case (byte)MultiloggerWriteWhatSetupActConf.Normal:
                        throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.MultiloggerWriteWakeUpActCancellingFailed);
                    case (byte)MultiloggerWriteWhatSetupActConf.PrepareDuringRecordWithTimesyncOff:
                        throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.MultiloggerWritePrepareDuringRecordActCancellingFailed);
                    default:
                        throw new InvalidOperationException();

                }
            }
        }

    }
}
