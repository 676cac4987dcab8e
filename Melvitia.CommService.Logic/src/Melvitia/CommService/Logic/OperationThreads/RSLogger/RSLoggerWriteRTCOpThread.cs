using System;
using Melvitia.CommService.Common.OperationThreads.RSLogger;
using Melvitia.CommService.Logic.OperationThreads.Common;
using Melvitia.Exceptions.DevComm;
using RSLoggerProtocol = Melvitia.CommunicationLibrary.Protocols.RSLoggerProtocol;

namespace Melvitia.CommService.Logic.OperationThreads.RSLogger
{
    /// <summary>
    /// Writes the RTC and/or the start delay, then always sends the confirm command that ends the
    /// device configuration.
    /// </summary>
    public class RSLoggerWriteRTCOpThread : RSLoggerOpThread
    {
        public RSLoggerWriteRTCOpThread(uint operationId, CmdsTable cmdsTable, CommunicationLibrary.DeviceIdentification.DeviceIdent device) : base(operationId, cmdsTable, device) { }
        protected override string GetThreadName()
        {
            return "RSLoggerWriteRTC";
        }
        protected override Type GetOpRequestDataType()
        {
            return typeof(RSLoggerWriteRTCRequestData);
        }
        RSLoggerWriteRTCRequestData RequestData
        {
            get
            {
                return (RSLoggerWriteRTCRequestData)requestData;
            }
        }
        protected override void Body()
        {
            bool opInFailedState = false;

            try
            {
                // setOpToDone is false so the operation is closed only here, after the confirm
                // command.
                if (WriteRtc(RequestData, WaitUntilCmdDoneWithSetErrorToOperation, CreateCmd, CreateCmd, false))
                    return;
            }
            catch (Exception e)
            {
                SetOpFailed(e, false);
            }
            finally
            {
                try
                {
                    /* zruseni konfigurace u RSLogger (device) */
                    /* vysl. paket je DATA_NULL -> muzu pouzit CreateCmd bez parametru DataLength */
                    Command cmd = CreateCmd((byte)RSLoggerProtocol.CommandCodeFrom.confirm);

                    WaitUntilCmdDone(cmd);

                    if (!cmd.SuccDone)
                        throw DevCommException.Create(cmd.CommException, DevCommErrorEnum.RSLoggerSetConfigurationActDisablingFailed);
                }
                catch (Exception e)
                {
                    SetOpFailed(e, false);
                }
                finally
                {
                    SetOpToDoneIfOpInFailedState(out opInFailedState);
                }
            }

            // Success is reported only if the finally block did not close the operation as failed
            // and the thread was not terminated.
            if (opInFailedState || Terminated)
                return;

            SetOpSuccDone();

        }

        /// <summary>
        /// Zapise na RSLogger RTC (hodiny) a StartDelay (delku ceka pro StartDelay mereni). 
        /// Nejprve se vypocita rozdil času (differentialForDeviceTime) uživatele(dtCommService) a dtDevice. Ten rozdíl se pouzije 
        /// pouze pro upravu času pro RSLogger, a to tak, aby RSLogger mel co nejdriv na displeji uživateli cas co nejblíž správnému.
        /// Důvod: dlouho trva nahrát nastavení do RSLoggeru. Cokoliv se udělá v GeminiWPF (pro zprovoznění RSLoggeru) dá nějaký čas
        /// (několik sekund / minut).
        /// Tím se nastavení dělá více nepřesné.
        /// Se spočteným časem se bude porovnávat skutečný čas z RSLoggeru
        /// </summary>
        public static bool WriteRtc(RSLoggerWriteRTCRequestData requestData, WaitUntilCmdDoneWithSetErrorToOperationDelegate waitUntilCmdDoneWithSetErrorToOperation,
            RSLoggerOpThread.CreateCmdDelegate createCmd, RSLoggerOpThread.CreateCmdDefByteNDelegate createCmdDefByteN, bool setOpToDone)
        {
            /* definice promennych */
            Command cmd;

            if (requestData.WhatToWrite == RSLoggerWriteRTCWhatToWriteEnum.Clock || requestData.WhatToWrite == RSLoggerWriteRTCWhatToWriteEnum.ClockAndStartDelay)
            {
                /* tři pokusy o zapsání a kontrolu datumu a času; pokud rozdíl ani po třetím pokusu není menší než 3 sek.,
                 * spadnu do závěrečné exception. */
                int iAtt = 0;
                bool isClockOK = false;

                // There are up to three attempts. dtDevice is recomputed on each pass so the time
                // spent on earlier attempts is included.
                while (iAtt < 3 && !isClockOK)
                {
                    // Example: DtDevice 10:00:00, DtCommService 09:59:50 and now 10:00:05 give
                    // 10:00:15 to write.
                    DateTime dtDevice = requestData.DtDevice + (DateTime.Now - requestData.DtCommService); //pridani casoveho rozdilu
                    byte[] data = new byte[16];

                    /* naplneni dat */
                    WriteRTCHelper.PrepareWriteRtcData(dtDevice, data, (byte)2);

                    // PrepareWriteRtcData fills data from index 2, so sub-addresses 2..8 each
                    // carry the byte at the same index.
                    for (byte subAddress = 2; subAddress <= 8; subAddress++)
                    {
                        /* priprava a odeslani dotazu */
                        cmd = createCmd((byte)RSLoggerProtocol.CommandCodeFrom.WriteConfigurationParameters, subAddress, data[subAddress], 255);
                        /* vykonani-pockam na dokonceni Cmd nebo na zruseni thread;
                         * chyba zpusobi Set Operation na Error */
                        if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;
                    }
                    /* precte se RTC */
                    if (RSLoggerReadRTCOpThread.ReadRtc(waitUntilCmdDoneWithSetErrorToOperation, createCmdDefByteN, setOpToDone, out RSLoggerReadRTCResponseData readRtcResonseData)) return true;
                    // Duration makes the 3 s tolerance apply whether the device reads ahead or
                    // behind.
                    isClockOK = (readRtcResonseData.DtDevice - dtDevice).Duration() < TimeSpan.FromSeconds(3);
                    iAtt++;
                    /* pokud neni datum ok v trech opakovanich, je asi problem vice zavazny (napr. RTC je rozbite) */
                }

                // Reached only when all three read-backs differed by 3 s or more. A terminated or
                // failed read returns true earlier instead.
                if (!isClockOK)
                    throw DevCommException.Create(DevCommErrorEnum.RSLoggerRTCWriteVerityError);
            }
            // Clock-only requests skip this. The start delay is written as minutes, hours, then
            // day of month.
            if (requestData.WhatToWrite == RSLoggerWriteRTCWhatToWriteEnum.StartDelay || requestData.WhatToWrite == RSLoggerWriteRTCWhatToWriteEnum.ClockAndStartDelay)
            {
                /* nastaveni paketu k odeslani + provedeni dotazu zapis RTCStartLag po bytech (minuty, hodiny, dny)*/
                cmd = createCmd((byte)RSLoggerProtocol.CommandCodeFrom.WriteConfigurationParameters, (byte)RSLoggerProtocol.SubAddresseConstFrom.RTCStartLag_Min, requestData.StartDelayMinute, 255);
                /* vykonani-pockam na dokonceni Cmd nebo na zruseni thread;
                 * chyba zpusobi Set Operation na Error */
                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;

                cmd = createCmd((byte)RSLoggerProtocol.CommandCodeFrom.WriteConfigurationParameters, (byte)RSLoggerProtocol.SubAddresseConstFrom.RTCStartLag_Hour, requestData.StartDelayHour, 255);

                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;

                cmd = createCmd((byte)RSLoggerProtocol.CommandCodeFrom.WriteConfigurationParameters, (byte)RSLoggerProtocol.SubAddresseConstFrom.RTCStartLag_DayOfMonth, requestData.StartDelayDayOfMonth, 255);

                if (waitUntilCmdDoneWithSetErrorToOperation(cmd, setOpToDone)) return true;

            }

            return false;
        }
    }
}
