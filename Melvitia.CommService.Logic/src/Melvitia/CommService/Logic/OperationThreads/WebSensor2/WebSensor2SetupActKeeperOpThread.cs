/*
 * Keeps a WebSensor2 device in a chosen setup-activity mode during an operation.
 * StartSetupActKeeping checks the state from the last start of communication, maps the mode to a
 * byte, sends it, and starts communication again. RefreshSetupActKeeping sends the mode again once
 * the refresh interval has passed. It relies on StartComm having already filled
 * LastStartCommResponseData.
 */
using System;
using Melvitia.Exceptions.DevComm;
using Melvitia.CommService.Common.OperationThreads.WebSensor2;
using Melvitia.CommunicationLibrary.DeviceIdentification;
using Melvitia.CommunicationLibrary.PhysicalLayer;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;

namespace Melvitia.CommService.Logic.OperationThreads.WebSensor2
{
    public abstract class WebSensor2SetupActKeeperOpThread : WebSensor2OpThread
    {
        /// <summary>
        /// Environment.TickCount at the last send, used to time the next refresh.
        /// </summary>
        private int lastRecordReadActiveRefreshTicks;
        /// <summary>
        /// The refresh interval in milliseconds, which is one minute.
        /// </summary>
        const int SETUPACT_MODE_REFRESH_INTERVAL = 60000;
        public WebSensor2SetupActKeeperOpThread(uint operationId, CmdsTable cmdsTable, DeviceIdent device)
            : base(operationId, cmdsTable, device)
        {
        }

        protected bool StartSetupActKeeping(SetupActEnum mode)
        {
            // Keeping a mode may begin only when the device reports NORMAL; any other state is
            // turned into its own operation error.
            if (LastStartCommResponseData.WhatSetupActSays != SetupActEnum.NORMAL)
                throw DevCommException.Create(SetupActHelper.SetupActEnumToOperationErrorEnum(LastStartCommResponseData.WhatSetupActSays));
            byte setupAct;
            switch (mode)
            {
                case SetupActEnum.FREE:
                    setupAct = 0x00;
                    break;
                case SetupActEnum.NON_ACTIVE:
                    setupAct = (byte)6;
                    break;
                default:
                    throw new ArgumentException();
            }
            // Starts the refresh timer from the first send.
            lastRecordReadActiveRefreshTicks = Environment.TickCount;
            if (SetSetupAct(setupAct, true))
                return true;
            // Communication is started again so that LastStartCommResponseData shows the new mode,
            // which RefreshSetupActKeeping reads.
            return StartComm();
        }

        protected bool RefreshSetupActKeeping()
        {
            byte setupAct;
            // The mode to refresh is taken from what the device reported at the last start of
            // communication.
            switch (LastStartCommResponseData.WhatSetupActSays)
            {
                case SetupActEnum.FREE:
                    setupAct = 0x00;
                    break;
                case SetupActEnum.NON_ACTIVE:
                    setupAct = (byte)6;
                    break;
                default:
                    throw new InvalidOperationException();
            }
            // refresh once per minute
            if ((SETUPACT_MODE_REFRESH_INTERVAL - Communication.GetElapsedTime(Environment.TickCount, lastRecordReadActiveRefreshTicks)) < 0)
            {
                lastRecordReadActiveRefreshTicks = Environment.TickCount;
                if (SetSetupAct(setupAct, false))
                    return true;
                return false;
            }
            return false;
        }

        protected bool SetSetupAct(byte pConf, bool setToDone)
        {
            throw new NotImplementedException("SetSetupAct is not implemented yet.");
        }

        protected void CancelSetupActKeeping()
        {
            throw new NotImplementedException("CancelSetupActKeeping is not implemented yet.");
        }
    }
}
