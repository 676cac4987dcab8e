using Common.NetStandard.Helpers;
using System.Collections.Generic;
using Common.NetStandard.Consts;
using Common.NetStandard.VM;
using CalleLia.TableNames.Aggregations;
using CalleLia.TableNames.Aggregations.LoraSensor;
using CalleLia.TableNames.Aggregations.MS;
using CalleLia.TableNames.Aggregations.Sigfox;
using CalleLia.TableNames.Aggregations.ULogger;
using CalleLia.TableNames.Aggregations.WebSensor;
using CalleLia.TableNames.Aggregations.WifiSensor;

namespace CalleLia.Consts
{
    /// <summary>
    /// Pro tabulky v Azure Table Storage.
    /// </summary>
    public class AzureTablesConsts
    {
        /// <summary>
        /// Tabulka s daty ze Sigfoxu z DS, dle času zařízení vzestupně.
        /// </summary>
        public const string TABLENAME_SIGFOX_HISTORYDATA_ASC = "SigFoxHistoryAsc";

        /// <summary>
        /// Tabulka s daty ze Sigfoxu z DS, dle času zařízení sestupně.
        /// </summary>
        public const string TABLENAME_SIGFOX_HISTORYDATA_DESC = "SigFoxHistoryDesc";

        /// <summary>
        /// Tabulka s exportovanou historii pozic dle času zařízení vzestupně.
        /// </summary>
        public const string TABLENAME_SIGFOX_LOCATION_HISTORY_ASC = "SigFoxLocationHistoryAsc";

        /// <summary>
        /// Tabulka s exportovanou historii pozic dle času zařízení sestupně.
        /// </summary>
        public const string TABLENAME_SIGFOX_LOCATION_HISTORY_DESC = "SigFoxLocationHistoryDesc";

        /// <summary>
        /// Tabulka s daty z ULoggeru z DS, dle času zařízení vzestupně.
        /// </summary>
        public const string TABLENAME_ULOGGER_HISTORYDATA_ASC = "ULoggerHistoryAsc";

        /// <summary>
        /// Tabulka s daty z ULoggeru z DS, dle času zařízení sestupně.
        /// </summary>
        public const string TABLENAME_ULOGGER_HISTORYDATA_DESC = "ULoggerHistoryDesc";

        /// <summary>
        /// Tabulka s daty z ULoggeru z DS, dle času DS vzestupně.
        /// </summary>
        public const string TABLENAME_ULOGGER_HISTORYDATA_ARRIVALUTCTIME_ASC = "ULoggerHistoryArrivalUtcTimeAsc";

        /// <summary>
        /// Tabulka s daty z ULoggeru z DS, dle času DS sestupně.
        /// </summary>
        public const string TABLENAME_ULOGGER_HISTORYDATA_ARRIVALUTCTIME_DESC = "ULoggerHistoryArrivalUtcTimeDesc";

        /// <summary>
        /// Tabulka s exportovanou historii pozic dle času zařízení vzestupně.
        /// </summary>
        public const string TABLENAME_ULOGGER_LOCATION_HISTORYDATA_ASC = "ULoggerLocationHistoryAsc";

        /// <summary>
        /// Tabulka s exportovanou historii pozic dle času zařízení sestupně.
        /// </summary>
        public const string TABLENAME_ULOGGER_LOCATION_HISTORYDATA_DESC = "ULoggerLocationHistoryDesc";

        /// <summary>
        /// Tabulka s exportovanou historii pozic dle času DS vzestupně.
        /// </summary>
        public const string TABLENAME_ULOGGER_LOCATION_HISTORYDATA_ARRIVALUTCTIME_ASC = "ULoggerLocationHistoryArrivalUtcTimeAsc";

        /// <summary>
        /// Tabulka s exportovanou historii pozic dle času DS sestupně.
        /// </summary>
        public const string TABLENAME_ULOGGER_LOCATION_HISTORYDATA_ARRIVALUTCTIME_DESC = "ULoggerLocationHistoryArrivalUtcTimeDesc";

        /// <summary>
        /// Tabulka s daty z mobilních senzorů (uMobileSensor, uTemperatureSensor) z DS, dle času zařízení vzestupně.
        /// </summary>
        public const string TABLENAME_WIFISENSOR_HISTORYDATA_ASC = "WifiSensorHistoryAsc";

        /// <summary>
        /// Tabulka s daty z mobilních senzorů (uMobileSensor, uTemperatureSensor) z DS, dle času zařízení sestupně.
        /// </summary>
        public const string TABLENAME_WIFISENSOR_HISTORYDATA_DESC = "WifiSensorHistoryDesc";

        /// <summary>
        /// Tabulka s daty z mobilních senzorů (uMobileSensor, uTemperatureSensor) z DS, dle času DS vzestupně.
        /// </summary>
        public const string TABLENAME_WIFISENSOR_HISTORYDATA_ARRIVALUTCTIME_ASC = "WifiSensorHistoryArrivalUtcTimeAsc";

        /// <summary>
        /// Tabulka s daty z mobilních senzorů (uMobileSensor, uTemperatureSensor) z DS, dle času DS sestupně.
        /// </summary>
        public const string TABLENAME_WIFISENSOR_HISTORYDATA_ARRIVALUTCTIME_DESC = "WifiSensorHistoryArrivalUtcTimeDesc";

        /// <summary>
        /// Tabulka s daty z WebSensoru z DS, dle času DS vzestupně.
        /// </summary>
        public const string TABLENAME_WEBSENSOR_HISTORYDATA_ASC = "WebSensorHistoryAsc";

        /// <summary>
        /// Tabulka s daty z WebSensoru z DS, dle času DS sestupně.
        /// </summary>
        public const string TABLENAME_WEBSENSOR_HISTORYDATA_DESC = "WebSensorHistoryDesc";
        
        /// <summary>
        /// Tabulka s daty z MeasuredSources z DS, dle času DS vzestupně.
        /// </summary>
        public const string TABLENAME_MS_HISTORYDATA_ASC = "MSHistoryAsc";

        /// <summary>
        /// Tabulka s daty z MeasuredSources z DS, dle času DS sestupně.
        /// </summary>
        public const string TABLENAME_MS_HISTORYDATA_DESC = "MSHistoryDesc";
        
        /// <summary>
        /// Tabulka s daty z LoRASensoru z DS, dle času DS vzestupně.
        /// </summary>
        public const string TABLENAME_LORASENSOR_HISTORYDATA_ASC = "LoraSensorHistoryAsc";

        /// <summary>
        /// Tabulka s daty z LoRASensoru z DS, dle času DS sestupně.
        /// </summary>
        public const string TABLENAME_LORASENSOR_HISTORYDATA_DESC = "LoraSensorHistoryDesc";

        /// <summary>
        /// Tabulka s historicky smazanými komentáři ke zprávám z IoTHub, dle času zařízení vzestupně.
        /// </summary>
        public const string TABLENAME_COMMENTS_ASC = "CommentsAsc";

        /// <summary>
        /// Tabulka s historicky smazanými komentáři ke zprávám z IoTHub, dle času zařízení sestupně.
        /// </summary>
        public const string TABLENAME_COMMENTS_DESC = "CommentsDesc";
        
        /// <summary>
        /// Tabulka s logem odeslání job postatu o warningu na InProc CCMS message queue.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_WARNING_SUBMITTED_T0_CCMS_LOG_PK_DT = "DataProcSvcWarningSubmittedToCcmsLogPkDt";

        /// <summary>
        /// Tabulka s logem odeslání job postatu o warningu na InProc CCMS message queue.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_WARNING_SUBMITTED_T0_CCMS_LOG_PK_PROFILEID = "DataProcSvcWarningSubmittedToCcmsLogPkProfileId";

        /// <summary>
        /// Tabulka s logem z CcmsSubmitteru.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_CCMS_SUBMITTER_EVT_LOG = "DataProcSvcCcmsSubmitterEvtLog";

        /// <summary>
        /// Tabulka s logem z WarningEvaluatoru.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_WARN_EVAL_EVT_LOG = "DataProcSvcWarnEvalEvtLog";

        /// <summary>
        /// Tabulka s logem ze Storeru.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_STORER_EVT_LOG = "DataProcSvcStorerEvtLog";

        /// <summary>
        /// Tabulka s logem odeslání job postatu o throttlingu na InProc CCMS message queue z WS.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_WEBSENSOR_INGRESS_THROTTLING_SUBMITTED_TO_CCMS_LOG = "DataProcSvcWebSensorIngressThrottlingSubmittedToCcmsLog";

        /// <summary>
        /// Tabulka s logem odeslání job postatu o throttlingu na InProc CCMS message queue z MS.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_MS_INGRESS_THROTTLING_SUBMITTED_TO_CCMS_LOG = "DataProcSvcMSIngressThrottlingSubmittedToCcmsLog";

        /// <summary>
        /// Tabulka s logem odeslání job postatu o AuditTrail události na InProc CCMS message queue.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_AUDITTRAIL_SUBMITTER_EVT_LOG = "DataProcSvcAuditTrailSubmitterEvtLog";

        /// <summary>
        /// Tabulka s logem odeslání job postatu o warningu na InProc AuditTrail message queue.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_WARNING_SUBMITTED_T0_AUDITTRAIL_PK_DT = "DataProcSvcWarningSubmittedToAuditTrailLogPkDt";

        /// <summary>
        /// Tabulka s logem odeslání job postatu o warningu na InProc AuditTrail message queue.
        /// </summary>
        public const string TABLENAME_DATAPROCSVC_WARNING_SUBMITTED_T0_AUDITTRAIL_LOG_PK_DEVICEID = "DataProcSvcWarningSubmittedToAuditTrailLogPkDeviceId";

        /// <summary>
        /// Tabulka s daty na C2D (odeslané aplikačním serverem do zařízení, výsledkem je normálně volání DirectMethody).
        /// </summary>
        public const string TABLENAME_C2D_LOG = "C2DLog";

        /// <summary>
        /// Tabulka s logem pro diagnostiku reportu vzdáleného nastavení Sigfoxu, dle času zařízení sestupně.
        /// </summary>
        public const string TABLENAME_SIGFOX_LOG_REMOTE_CONF_DIAG_DESC = "SigfoxLogRemoteConfDiagDesc";
        
        /// <summary>
        /// Tabulka s logem z ULogger ProxyAppu.
        /// </summary>
        public const string TABLENAME_ULOGGER_IOTHUB_PROXY_LOG = "ULoggerIotHubProxyLog";

        /// <summary>
        /// Tabulka s logem z ULogger HTTP ingressu.
        /// </summary>
        public const string TABLENAME_ULOGGER_INGRESS_REQUESTS = "ULoggerIngressRequests";

        /// <summary>
        /// Tabulka s logem z WifiSensor ProxyAppu.
        /// </summary>
        public const string TABLENAME_WIFISENSOR_IOTHUB_PROXY_LOG = "WifiSensorIotHubProxyLog";

        /// <summary>
        /// Tabulka s logem z WifiSensor HTTP ingressu.
        /// </summary>
        public const string TABLENAME_WIFISENSOR_INGRESS_REQUESTS = "WifiSensorIngressRequests";

        /// <summary>
        /// Tabulka s logem z WebSensor ProxyAppu.
        /// </summary>
        public const string TABLENAME_WEBSENSOR_IOTHUB_PROXY_LOG = "WebSensorIotHubProxyLog";

        /// <summary>
        /// Tabulka s logem z WebSensor HTTP ingressu.
        /// </summary>
        public const string TABLENAME_WEBSENSOR_INGRESS_REQUESTS = "WebSensorIngressRequests";

        /// <summary>
        /// Tabulka s logem z blobu z cache s historií odmítnuných requestů v rámci 10min.
        /// </summary>
        public const string TABLENAME_WEBSENSOR_INGRESS_REQUESTS_THROTTLING_GUIDS_CACHE = "WebSensorIngressRequestsThrottlingGuidsCache";

        /// <summary>
        /// Tabulka s logem z MeasuredSources ProxyAppu.
        /// </summary>
        public const string TABLENAME_MS_IOTHUB_PROXY_LOG = "MSIotHubProxyLog";

        /// <summary>
        /// Tabulka s logem z MeasuredSources HTTP ingressu.
        /// </summary>
        public const string TABLENAME_MS_INGRESS_REQUESTS = "MSIngressRequests";

        /// <summary>
        /// Tabulka s logem z blobu z cache s historií odmítnuných requestů v rámci 10min.
        /// </summary>
        public const string TABLENAME_MS_INGRESS_REQUESTS_THROTTLING_GUIDS_CACHE = "MSIngressRequestsThrottlingGuidsCache";
        
        /// <summary>
        /// Tabulka s logem z LoRASensoru ProxyAppu.
        /// </summary>
        public const string TABLENAME_LORASENSOR_IOTHUB_PROXY_LOG = "LoraSensorIotHubProxyLog";

        /// <summary>
        /// Tabulka s logem z LoRASensoru HTTP ingressu.
        /// </summary>
        public const string TABLENAME_LORASENSOR_INGRESS_REQUESTS = "LoraSensorIngressRequests";


        /// <summary>
        /// Tabulka s logem Device akci přihlášených uživatelů, dle času serveru sestupně.
        /// </summary>
        public const string DEVICE_LOG_TABLE_DESC = "LogDeviceDesc";

        /// <summary>
        /// Tabulka s logem Device akci přihlášených uživatelů, dle času serveru vzestupně.
        /// </summary>
        public const string DEVICE_LOG_TABLE_ASC = "LogDeviceAsc";

        /// <summary>
        /// Tabulka s logem User akci přihlášených uživatelů, dle času serveru sestupně.
        /// </summary>
        public const string USER_LOG_TABLE_DESC = "LogUserDesc";

        /// <summary>
        /// Tabulka s logem User akci přihlášených uživatelů, dle času serveru vzestupně.
        /// </summary>
        public const string USER_LOG_TABLE_ASC = "LogUserAsc";

        /// <summary>
        /// Tabulka s logem Org akci přihlášených uživatelů, dle času serveru sestupně.
        /// </summary>
        public const string ORG_LOG_TABLE_DESC = "LogOrgDesc";

        /// <summary>
        /// Tabulka s logem Org akci přihlášených uživatelů, dle času serveru vzestupně.
        /// </summary>
        public const string ORG_LOG_TABLE_ASC = "LogOrgAsc";

        /// <summary>
        /// Tabulka s logem WP akci přihlášených uživatelů, dle času serveru sestupně.
        /// </summary>
        public const string WP_LOG_TABLE_DESC = "LogWPDesc";

        /// <summary>
        /// Tabulka s logem WP akci přihlášených uživatelů, dle času serveru vzestupně.
        /// </summary>
        public const string WP_LOG_TABLE_ASC = "LogWPAsc";

        /// <summary>
        /// Tabulka s logem MP akci přihlášených uživatelů, dle času serveru sestupně.
        /// </summary>
        public const string MP_LOG_TABLE_DESC = "LogMPDesc";

        /// <summary>
        /// Tabulka s logem MP akci přihlášených uživatelů, dle času serveru vzestupně.
        /// </summary>
        public const string MP_LOG_TABLE_ASC = "LogMPAsc";

        /// <summary>
        /// Tabulka s logem subscribe push notifikace založených Device.
        /// </summary>
        public const string SUBCIRBE_NOTIF_LOG_TABLE_ASC = "LogSubscribePushNotifAsc";

        /// <summary>
        /// Tabulka s logem akcí uživatelů.
        /// </summary>
        public const string LOG_USER_ACTION_DESC = "LogUserActionDesc";

        /// <summary>
        /// Tabulka s logem akcí uživatelů.
        /// </summary>
        public const string LOG_USER_ACTION_ASC = "LogUserActionAsc";

        /// <summary>
        /// Tabulka s logem akcí ze stran UnExceptedError handlingu.
        /// </summary>
        public const string LOG_UNEXCEPTED_ERROR = "LogUnexpectedError";

        /// <summary>
        /// Tabulka s logem akcí procedury CheckingDateExpirationSigfoxDeviceData.
        /// </summary>
        public const string LOG_SIGFOX_DATA_SYNC = "LogCheckingExpirationDate";

        /// <summary>
        /// Tabulka s logem akcí procedury RestartSigfoxDevices.
        /// </summary>
        public const string LOG_SIGFOX_AUTO_RESTART = "LogAutomaticRestartSigfoxDev";

        /// <summary>
        /// Tabulka s logem odeslání emailů o končící expiraci.
        /// </summary>
        public const string LOG_SEND_EMIAL_OF_EXPIR_DT = "LogSendEmailOfEndingExpirDtEnum";

        /// <summary>
        /// Tabulka s logem komunikace se Sigfox backendem.
        /// </summary>
        public const string LOG_COMM_SIGFOX_BACKEND = "LogCommSigfoxBackend";

        /// <summary>
        /// Tabulka s logem komunikace s 1NCE API.
        /// </summary>
        public const string LOG_COMM_1NCE_API = "LogComm1nceApi";

        /// <summary>
        /// Tabulka s logem aktualizace agregací reportů.
        /// </summary>
        public const string LOG_UPDATE_REPORT_AGGREGATIONS = "LogUpdateReportAggregations";

        /// <summary>
        /// Tabulka s logem generování automatických reportů.
        /// </summary>
        public const string LOG_GENERATE_AUTO_REPORTS = "LogGenerateAutoReports";

        /// <summary>
        /// Tabulka s logem Device akcí přihlášených uživatelů.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_DEVICE_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogDevice",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem User akcí přihlášených uživatelů.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_USER_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogUser",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem Org akcí přihlášených uživatelů.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_ORG_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogOrg",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem WP akcí přihlášených uživatelů.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_WP_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogWP",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem MP akcí přihlášených uživatelů.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_MP_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogMP",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem subscribe push notifikace založených Device.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_SUBCIRBE_NOTIF_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogSubscribePushNotif",
            FromYear = 2023,
            FutureYearsCnt = 2
        };

        /// <summary>
        /// Tabulka s logem akcí uživatelů.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_USER_ACTION_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogUserAction",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem akcí ze stran UnExceptedError handlingu.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_UNEXCEPTED_ERROR = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogUnexpectedError",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        /// <summary>
        /// Tabulka s logem akcí procedury CheckingDateExpirationSigfoxDeviceData
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_SIGFOX_DATA_SYNC = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogCheckingExpirationDate",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        /// <summary>
        /// Tabulka s logem akcí procedury RestartSigfoxDevices
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_SIGFOX_AUTO_RESTART = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogAutomaticRestartSigfoxDev",
            FromYear = 2025,
            FutureYearsCnt = 0
        };
        
        /// <summary>
        /// Tabulka s logem odeslání emailů o končící expiraci.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_SEND_EMIAL_OF_EXPIR_DT = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogSendEmailOfEndingExpirDtEnum",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        /// <summary>
        /// Tabulka s logem komunikace se Sigfox backendem.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_COMM_SIGFOX_BACKEND = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogCommSigfoxBackend",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem komunikace s 1NCE API.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_COMM_1NCE_API = new YearCompoundObjectNameCfg()
        {
            Prefix = "LogComm1nceApi",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka pro procedurou CustomConfManager.GetConfYearlyExportPackageNameEn.
        /// </summary>
        public const string TABLENAME_AUX_FOR_STORACC_NOW = @"AuxForStorAccNow";

        /// <summary>
        /// Tabulka s logem Timeru PerDeviceHubBus.
        /// </summary>
        public const string TABLENAME_PDHB_TIMER_LOG = @"pdhbTimerLog";

        /// <summary>
        /// Tabulka s logem Managera PerDeviceHubBus.
        /// </summary>
        public const string TABLENAME_PDHB_MANAGER_LOG = @"pdhbManagerLog";

        /// <summary>
        /// Tabulka s logem Worker Role v PerDeviceHubBus
        /// </summary>
        public const string TABLENAME_PDHB_PERGUID_LOG = @"pdhbPerGuidLog";

        /// <summary>
        /// Test tabulka
        /// </summary>
        public const string TABLENAME_TEST_LOG = @"TestLog";

        /// <summary>
        /// Tabulka s logem CcmsSenderHostWebAppLog. Zkratka PHW.
        /// </summary>
        public const string TABLENAME_CCMSSENDERHOSTWEBAPP_LOG = @"CcmsSenderHostWebAppLog";

        /// <summary>
        /// Tabulka s příjemci vyloučenými z Email throttlingu CCMS.
        /// </summary>
        public const string TABLENAME_CCMS_EMAIL_THROTTLING_CFG_EXCLUDED_RECIPIENTS = @"CcmsEmailThrottlingCfgExcludedRecipients";

        /// <summary>
        /// Tabulka se zprávami CCMS.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_CCMS_MSGS = new YearCompoundObjectNameCfg()
        {
            Prefix = "CcmsMsgs",
            FromYear = 2022,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem Email vyhazovacích CCMS thhrottlingem.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_CCMS_EMAIL_THROTTLING = new YearCompoundObjectNameCfg()
        {
            Prefix = "CcmsEmailThrottling",
            FromYear = 2022,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem Email vyhazovacích CCMS thhrottlingem.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_CCMS_EMAIL_THROTTLING_PKDT = new YearCompoundObjectNameCfg()
        {
            Prefix = "CcmsEmailThrottlingPkDt",
            FromYear = 2022,
            FutureYearsCnt = 1
        };

	    /// <summary>
        /// Tabulka s logem odeslání FCM notifikací.
        /// </summary>
        public const string TABLENAME_CCMS_FCM_SEND_RESULT_LOG = @"CcmsFcmSendResultLog";

        /// <summary>
        /// Tabulka s logem odeslání Backend CCMS ingress dat.
        /// </summary>
        public const string TABLENAME_CCMS_BE_SUBMITS_LOG = @"CcmsBeSubmitsLog";

        /// <summary>
        /// Název sloupce Time, realizující PRIMARY KEY.
        /// </summary>
        public const string COL_TIME = "Time";

        /// <summary>
        /// Název sloupce TimeArrival, stejně jako RowKey obsahuje čas přijetí dané zprávy,
        /// </summary>
        public const string COL_TIME_ARRIVAL = "TimeArrival";

        /// <summary>
        /// Název sloupce TimeDeviceSample.
        /// </summary>
        public const string COL_TIME_DEVICE_SAMPLE = "TimeDeviceSample";

        /// <summary>
        /// Název sloupce Interval.
        /// </summary>
        public const string COL_INTERVAL = "Interval";

        /// <summary>
        /// Tabulka s logem auditní akcí nad devicem.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_AUDIT_TRAIL_DEVICE_DESC = new YearCompoundObjectNameCfg()
        {
            Prefix = "AuditTrailDeviceLogDesc",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem auditní akcí nad uživatelem.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_AUDIT_TRAIL_USER_DESC = new YearCompoundObjectNameCfg()
        {
            Prefix = "AuditTrailUserLogDesc",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem auditní akcí nad warning profile.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_AUDIT_TRAIL_WP_DESC = new YearCompoundObjectNameCfg()
        {
            Prefix = "AuditTrailWarningProfileLogDesc",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem auditní akcí nad measured place.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_AUDIT_TRAIL_MP_DESC = new YearCompoundObjectNameCfg()
        {
            Prefix = "AuditTrailMeasuredPlaceLogDesc",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem auditní akcí nad organizací.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_AUDIT_TRAIL_ORG_DESC = new YearCompoundObjectNameCfg()
        {
            Prefix = "AuditTrailOrganizationLogDesc",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem auditní akcí nad devicem expirací dat.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_AUDIT_TRAIL_DEVICE_EXPIRATION_DESC = new YearCompoundObjectNameCfg()
        {
            Prefix = "AuditTrailDeviceExpirationLogDesc",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem přidávání Audit Trail LOGu do QueueStorage
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_AUDIT_TRAIL_QUEUE_STORAGE_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "ATQueueStorageLog",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka s logem ukládání konfigurace akcí z AT queue storage
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_AUDIT_TRAIL_SAVE_CONF_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "ATSaveConfLog",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka pro logovani manageru procesu autorizace
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_AT_LOGIN_MANAGER_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "ATLoginManagerLog",
            FromYear = 2025,
            FutureYearsCnt = 1
        };

        /// <summary>
        /// Tabulka pro logovani řídící služby dvou-faktorové autentizace (2FA).
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_TWO_F_A_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "TwoFAServiceLog",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        /// <summary>
        /// Tabulka pro logovani notification servisni služby Firebase Clout Messaging (FCM).
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_FCM_LOG = new YearCompoundObjectNameCfg()
        {
            Prefix = "FCMServiceLog",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        /// <summary>
        /// Tabulka s logem akcí ze stran UnExceptedError handlingu v ATu.
        /// </summary>
        public static readonly YearCompoundObjectNameCfg YEARCOMPOUNDTABLE_LOG_AT_UNEXCEPTED_ERROR = new YearCompoundObjectNameCfg()
        {
            Prefix = "ATLogUnexpectedError",
            FromYear = 2025,
            FutureYearsCnt = 0
        };

        /// <summary>
        /// Definice tabulek precompState pro Sigfox report.
        /// </summary>
        public static readonly PrecompStateTableNames SIGFOX_REPORT_PRECOMP_STATE_TABLES = new SigfoxPrecompStateTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek precompState pro LoraSensor report.
        /// </summary>
        public static readonly PrecompStateTableNames LORASENSOR_REPORT_PRECOMP_STATE_TABLES = new LoraSensorPrecompStateTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek precompState pro ULogger report.
        /// </summary>
        public static readonly PrecompStateTableNames ULOGGER_REPORT_PRECOMP_STATE_TABLES = new ULoggerPrecompStateTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek precompState pro WebSensor report.
        /// </summary>
        public static readonly PrecompStateTableNames WEBSENSOR_REPORT_PRECOMP_STATE_TABLES = new WebSensorPrecompStateTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek precompState pro WifiSensor report.
        /// </summary>
        public static readonly PrecompStateTableNames WIFISENSOR_REPORT_PRECOMP_STATE_TABLES = new WifiSensorPrecompStateTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek precompState pro MS report.
        /// </summary>
        public static readonly PrecompStateTableNames MS_REPORT_PRECOMP_STATE_TABLES = new MSPrecompStateTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek aggregation pro Sigfox report do podkladových agg.
        /// </summary>
        public static readonly AggregationTableNames SIGFOX_REPORT_AGGREGATION_TABLES = new SigfoxAggregationTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek aggregation pro LoraSensor report do podkladových agg.
        /// </summary>
        public static readonly AggregationTableNames LORASENSOR_REPORT_AGGREGATION_TABLES = new LoraSensorAggregationTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek aggregation pro ULogger report do podkladových agg.
        /// </summary>
        public static readonly AggregationTableNames ULOGGER_REPORT_AGGREGATION_TABLES = new ULoggerAggregationTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek aggregation pro WebSensor report do podkladových agg.
        /// </summary>
        public static readonly AggregationTableNames WEBSENSOR_REPORT_AGGREGATION_TABLES = new WebSensorAggregationTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek aggregation pro WifiSensor report do podkladových agg.
        /// </summary>
        public static readonly AggregationTableNames WIFISENSOR_REPORT_AGGREGATION_TABLES = new WifiSensorAggregationTableNamesBuilder().Build();

        /// <summary>
        /// Definice tabulek aggregation pro MS report do podkladových agg.
        /// </summary>
        public static readonly AggregationTableNames MS_REPORT_AGGREGATION_TABLES = new MSAggregationTableNamesBuilder().Build();

        /// <summary>
        /// Kompletní seznam tabulek pro snadné mazání nebo vysledování (naplnění USQL).
        /// </summary>
        public static readonly List<string> ALL_TABLE_NAMES = BuildAllTableNames();

        /// <summary>
        /// Builds the all table names.
        /// </summary>
        /// <returns>List{System.String}.</returns>
        private static List<string> BuildAllTableNames()
        {
            // Any table name that should show up in ALL_TABLE_NAMES has to be added here by hand,
            // as nothing collects the constants of this class automatically. The COL_* constants
            // are column names, not tables, and stay out. The list starts with these 78 fixed
            // names. Then come 33 year-compound sets (28 from this class, 5 from
            // CommonAzureTablesConsts), six precompState groups and six aggregation groups.
            List<string> ret = new List<string>
                {
                TABLENAME_SIGFOX_HISTORYDATA_ASC,
                TABLENAME_SIGFOX_HISTORYDATA_DESC,
                TABLENAME_SIGFOX_LOCATION_HISTORY_ASC,
                TABLENAME_SIGFOX_LOCATION_HISTORY_DESC,
                TABLENAME_ULOGGER_HISTORYDATA_ASC,
                TABLENAME_ULOGGER_HISTORYDATA_DESC,
                TABLENAME_ULOGGER_HISTORYDATA_ARRIVALUTCTIME_ASC,
                TABLENAME_ULOGGER_HISTORYDATA_ARRIVALUTCTIME_DESC,
                TABLENAME_ULOGGER_LOCATION_HISTORYDATA_ASC,
                TABLENAME_ULOGGER_LOCATION_HISTORYDATA_DESC,
                TABLENAME_ULOGGER_LOCATION_HISTORYDATA_ARRIVALUTCTIME_ASC,
                TABLENAME_ULOGGER_LOCATION_HISTORYDATA_ARRIVALUTCTIME_DESC,
                TABLENAME_WIFISENSOR_HISTORYDATA_ASC,
                TABLENAME_WIFISENSOR_HISTORYDATA_DESC,
                TABLENAME_WIFISENSOR_HISTORYDATA_ARRIVALUTCTIME_ASC,
                TABLENAME_WIFISENSOR_HISTORYDATA_ARRIVALUTCTIME_DESC,
                TABLENAME_WEBSENSOR_HISTORYDATA_ASC,
                TABLENAME_WEBSENSOR_HISTORYDATA_DESC,
                TABLENAME_MS_HISTORYDATA_ASC,
                TABLENAME_MS_HISTORYDATA_DESC,
                TABLENAME_LORASENSOR_HISTORYDATA_ASC,
                TABLENAME_LORASENSOR_HISTORYDATA_DESC,
                TABLENAME_COMMENTS_ASC,
                TABLENAME_COMMENTS_DESC,
                TABLENAME_DATAPROCSVC_WARNING_SUBMITTED_T0_CCMS_LOG_PK_DT,
                TABLENAME_DATAPROCSVC_WARNING_SUBMITTED_T0_CCMS_LOG_PK_PROFILEID,
                TABLENAME_DATAPROCSVC_CCMS_SUBMITTER_EVT_LOG,
                TABLENAME_DATAPROCSVC_WARN_EVAL_EVT_LOG,
                TABLENAME_DATAPROCSVC_STORER_EVT_LOG,
                TABLENAME_DATAPROCSVC_WEBSENSOR_INGRESS_THROTTLING_SUBMITTED_TO_CCMS_LOG,
                TABLENAME_DATAPROCSVC_MS_INGRESS_THROTTLING_SUBMITTED_TO_CCMS_LOG,
                TABLENAME_DATAPROCSVC_AUDITTRAIL_SUBMITTER_EVT_LOG,
                TABLENAME_DATAPROCSVC_WARNING_SUBMITTED_T0_AUDITTRAIL_PK_DT,
                TABLENAME_DATAPROCSVC_WARNING_SUBMITTED_T0_AUDITTRAIL_LOG_PK_DEVICEID,
                TABLENAME_C2D_LOG,
                TABLENAME_SIGFOX_LOG_REMOTE_CONF_DIAG_DESC,
                TABLENAME_ULOGGER_IOTHUB_PROXY_LOG,
                TABLENAME_ULOGGER_INGRESS_REQUESTS,
                TABLENAME_WIFISENSOR_IOTHUB_PROXY_LOG,
                TABLENAME_WIFISENSOR_INGRESS_REQUESTS,
                TABLENAME_WEBSENSOR_IOTHUB_PROXY_LOG,
                TABLENAME_WEBSENSOR_INGRESS_REQUESTS,
                TABLENAME_WEBSENSOR_INGRESS_REQUESTS_THROTTLING_GUIDS_CACHE,
                TABLENAME_MS_IOTHUB_PROXY_LOG,
                TABLENAME_MS_INGRESS_REQUESTS,
                TABLENAME_MS_INGRESS_REQUESTS_THROTTLING_GUIDS_CACHE,
                TABLENAME_LORASENSOR_IOTHUB_PROXY_LOG,
                TABLENAME_LORASENSOR_INGRESS_REQUESTS,
                DEVICE_LOG_TABLE_DESC,
                DEVICE_LOG_TABLE_ASC,
                USER_LOG_TABLE_DESC,
                USER_LOG_TABLE_ASC,
                ORG_LOG_TABLE_DESC,
                ORG_LOG_TABLE_ASC,
                WP_LOG_TABLE_DESC,
                WP_LOG_TABLE_ASC,
                MP_LOG_TABLE_DESC,
                MP_LOG_TABLE_ASC,
                LOG_USER_ACTION_DESC,
                LOG_USER_ACTION_ASC,
                LOG_UNEXCEPTED_ERROR,
                SUBCIRBE_NOTIF_LOG_TABLE_ASC,
                LOG_SIGFOX_DATA_SYNC,
                LOG_SIGFOX_AUTO_RESTART,
                LOG_SEND_EMIAL_OF_EXPIR_DT,
                LOG_COMM_SIGFOX_BACKEND,
                LOG_COMM_1NCE_API,
                LOG_UPDATE_REPORT_AGGREGATIONS,
                LOG_GENERATE_AUTO_REPORTS,
                TABLENAME_AUX_FOR_STORACC_NOW,
                TABLENAME_PDHB_TIMER_LOG,
                TABLENAME_PDHB_MANAGER_LOG,
                TABLENAME_PDHB_PERGUID_LOG,
                TABLENAME_TEST_LOG,
                TABLENAME_CCMSSENDERHOSTWEBAPP_LOG,
                TABLENAME_CCMS_EMAIL_THROTTLING_CFG_EXCLUDED_RECIPIENTS,
                TABLENAME_CCMS_FCM_SEND_RESULT_LOG,
                TABLENAME_CCMS_BE_SUBMITS_LOG,
            };

            // Tabulky s názvy složenými dle roku
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_CCMS_MSGS));

            // This method runs from the initializer of ALL_TABLE_NAMES, and static readonly
            // initializers run in the order they are written. ALL_TABLE_NAMES sits below every
            // YEARCOMPOUNDTABLE_* field and every *_REPORT_* field that is read here, so they are
            // already set. If it were moved above any of them, that field would still be null when
            // it is read.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_CCMS_EMAIL_THROTTLING));

            // This prefix starts with the same text as the one at the line above
            // ("CcmsEmailThrottling"). Any matching of table names by prefix would therefore catch
            // both sets.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_CCMS_EMAIL_THROTTLING_PKDT));

            // The audit-trail configs from here down to the org one all use FromYear 2025 and
            // FutureYearsCnt 1. Changing either value in one config changes only the names that
            // config contributes.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_AUDIT_TRAIL_DEVICE_DESC));

            // The device expiration set is listed before the user set, while the fields are
            // declared in another order. Only the declaration position relative to ALL_TABLE_NAMES
            // matters for initialization.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_AUDIT_TRAIL_DEVICE_EXPIRATION_DESC));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_AUDIT_TRAIL_USER_DESC));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_AUDIT_TRAIL_WP_DESC));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_AUDIT_TRAIL_MP_DESC));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_AUDIT_TRAIL_ORG_DESC));

            // The AT queue-storage, save-conf and login-manager configs have their own prefixes
            // starting with "AT". They are separate sets from the AuditTrail*LogDesc ones above.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_AUDIT_TRAIL_QUEUE_STORAGE_LOG));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_AUDIT_TRAIL_SAVE_CONF_LOG));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_AT_LOGIN_MANAGER_LOG));

            // The 2FA config sets FutureYearsCnt to 0, unlike the audit-trail configs above that
            // use 1. Its contribution here follows whatever the helper derives from that value.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_TWO_F_A_LOG));

            // The device, user, org, WP and MP logs appear twice in this list. They come once as
            // the fixed Asc/Desc names in the initializer and once as year-compound sets built
            // from the "LogDevice", "LogUser", "LogOrg", "LogWP" and "LogMP" prefixes.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_DEVICE_LOG));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_USER_LOG));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_ORG_LOG));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_WP_LOG));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_MP_LOG));

            // This is the only config here that starts at 2023 and uses FutureYearsCnt 2. The
            // fixed "LogSubscribePushNotifAsc" name is also listed above, alongside this set.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_SUBCIRBE_NOTIF_LOG));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_USER_ACTION_LOG));

            // The fixed LOG_UNEXCEPTED_ERROR and this config's prefix are the same text,
            // "LogUnexpectedError". List<string> keeps duplicates, so any name produced twice
            // appears twice.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_LOG_UNEXCEPTED_ERROR));

            // The prefix here is the same text as the fixed LOG_SIGFOX_DATA_SYNC value, and the
            // same holds for the auto-restart, expiration-email, Sigfox backend and 1NCE configs
            // below. The fixed names and the year sets both go in.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_LOG_SIGFOX_DATA_SYNC));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_LOG_SIGFOX_AUTO_RESTART));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_LOG_SEND_EMIAL_OF_EXPIR_DT));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_LOG_COMM_SIGFOX_BACKEND));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_LOG_COMM_1NCE_API));
            
            // The FCM and AT unexpected-error configs are declared further down the class than the
            // others, but still above ALL_TABLE_NAMES. That keeps them initialized by the time
            // this line runs.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_FCM_LOG));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(YEARCOMPOUNDTABLE_LOG_AT_UNEXCEPTED_ERROR));

            // These five configs live in CommonAzureTablesConsts, not here. Reading them triggers
            // that class's own static initialization. A new config added there has to be added
            // here too, or it stays out of this list.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(CommonAzureTablesConsts.YEARCOMPOUNDTABLE_LOG_AT_REPORT_REQ_LISTENER));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(CommonAzureTablesConsts.YEARCOMPOUNDTABLE_LOG_AT_REPORT_DISPATCHER));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(CommonAzureTablesConsts.YEARCOMPOUNDTABLE_LOG_AT_REPORT_WORKER));

            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(CommonAzureTablesConsts.YEARCOMPOUNDTABLE_LOG_AT_REPORT_STORAGE_MANAGAER));

            // The member name is used as it stands in CommonAzureTablesConsts.
            ret.AddRange(YearCompoundObjectNameHelper.GetObjectNamesForCreation(CommonAzureTablesConsts.YEARCOMPOUNDTABLE_LOG_AT_AUTO_REPORT_MANAGAER));

            // Definice tabulek precompState pro Sigfox report.
            foreach (string tab in SIGFOX_REPORT_PRECOMP_STATE_TABLES.Values)
            {
                // PrecompStateTableNames.Values yields the table names directly, so one loop level
                // is enough. An empty group adds nothing.
                ret.Add(tab);
            }

            // Definice tabulek precompState pro LoraSensor report.
            foreach (string tab in LORASENSOR_REPORT_PRECOMP_STATE_TABLES.Values)
            {
                // The builder for this group ran when LORASENSOR_REPORT_PRECOMP_STATE_TABLES was
                // initialized. An exception there would already have failed the type
                // initialization before this loop is reached.
                ret.Add(tab);
            }

            // Definice tabulek precompState pro ULogger report.
            foreach (string tab in ULOGGER_REPORT_PRECOMP_STATE_TABLES.Values)
            {
                // Names are appended in the order Values enumerates them. Nothing here sorts or
                // removes duplicates.
                ret.Add(tab);
            }

            // Definice tabulek precompState pro WebSensor report.
            foreach (string tab in WEBSENSOR_REPORT_PRECOMP_STATE_TABLES.Values)
            {
                // If two builders ever produced the same table name, both copies would end up in
                // the list.
                ret.Add(tab);
            }

            // Definice tabulek precompState pro WifiSensor report.
            foreach (string tab in WIFISENSOR_REPORT_PRECOMP_STATE_TABLES.Values)
            {
                // The WifiSensor group is read the same way as the others. Its builder decides how
                // many names it holds.
                ret.Add(tab);
            }
            
            // Definice tabulek precompState pro MS report.
            foreach (string tab in MS_REPORT_PRECOMP_STATE_TABLES.Values)
            {
                // MS is the last precompState group. The aggregation groups below are appended
                // after it.
                ret.Add(tab);
            }

            // Definice tabulek aggregation pro Sigfox report do podkladových agg.
            foreach (Dictionary<int, string> dict in SIGFOX_REPORT_AGGREGATION_TABLES.Values)
            {
                // AggregationTableNames.Values yields Dictionary<int, string>, one per entry. The
                // int keys are dropped and only the names are kept, so the list loses which key a
                // name belonged to.
                foreach (string tab in dict.Values)
                {
                    // Each source adds the sum of its inner dictionary sizes. For example, three
                    // inner dictionaries of four names each add 3 × 4 = 12 names.
                    ret.Add(tab);
                }
            }

            // Definice tabulek aggregation pro LoraSensor report do podkladových agg.
            foreach (Dictionary<int, string> dict in LORASENSOR_REPORT_AGGREGATION_TABLES.Values)
            {
                // A null inner dictionary would throw at dict.Values. This happens inside a static
                // initializer, so every later access to a static readonly member of this class
                // would then throw TypeInitializationException.
                foreach (string tab in dict.Values)
                {
                    // The order within one inner dictionary is Dictionary enumeration order, which
                    // is not a documented contract. Callers should not rely on a name's position
                    // in the list.
                    ret.Add(tab);
                }
            }

            // Definice tabulek aggregation pro ULogger report do podkladových agg.
            foreach (Dictionary<int, string> dict in ULOGGER_REPORT_AGGREGATION_TABLES.Values)
            {
                // The ULogger aggregation names come from the ULogger builder. Changing that
                // builder changes this part of the list.
                foreach (string tab in dict.Values)
                {
                    ret.Add(tab);
                }
            }

            // Definice tabulek aggregation pro WebSensor report do podkladových agg.
            foreach (Dictionary<int, string> dict in WEBSENSOR_REPORT_AGGREGATION_TABLES.Values)
            {
                // The WebSensor aggregation group follows the same two-level layout as the other
                // five.
                foreach (string tab in dict.Values)
                {
                    ret.Add(tab);
                }
            }

            // Definice tabulek aggregation pro WifiSensor report do podkladových agg.
            foreach (Dictionary<int, string> dict in WIFISENSOR_REPORT_AGGREGATION_TABLES.Values)
            {
                // An empty outer collection or an empty inner dictionary adds no names.
                foreach (string tab in dict.Values)
                {
                    ret.Add(tab);
                }
            }

            // Definice tabulek aggregation pro MS report do podkladových agg.
            foreach (Dictionary<int, string> dict in MS_REPORT_AGGREGATION_TABLES.Values)
            {
                // MS is the last group, so its names end the list.
                foreach (string tab in dict.Values)
                {
                    ret.Add(tab);
                }
            }

            // This list becomes ALL_TABLE_NAMES and is built only once, at type initialization.
            // The field is readonly, but the List is not, so an Add or Remove by any caller
            // changes what every later reader sees.
            return ret;
        }
    }
}
