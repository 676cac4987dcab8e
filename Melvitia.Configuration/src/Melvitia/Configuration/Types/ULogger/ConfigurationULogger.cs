/*
 * Holds the decoded settings of a U-Logger as a tree of plain objects. The root
 * ConfigurationULogger owns one instance each of the alarm, security, terminal, modem, unit,
 * service-record and CO2-monitor settings, plus a list of channels, each carrying its own pair of
 * alarms. Constructors create every nested object and set strings to empty, and the private
 * setters mean those references cannot be replaced from outside, only edited in place.
 * Firmware-dependent flags all go through one packed comparison of the inherited Firmware bytes.
 * The enums hold the byte codes of the settings, and several of them use separate bits so that
 * they can be combined with bitwise OR.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Melvitia.Configuration.Types.ULogger
{
    /// <summary>
    /// Configuration of a U-Logger (flash image of 0xE00 bytes, see ConfigurationBuilderULogger).
    /// </summary>
    public class ConfigurationULogger : Configuration
    {
        /// <summary> Modem versions (factory byte ModemVer) of the 2G Quectel M66 modem, which cannot send to Melvitia cloud with a newer JSON. </summary>
        public static readonly ReadOnlyCollection<byte> MODEM_VER_M66_2G = new ReadOnlyCollection<byte>(new byte[] { 1 });

        /// <summary>
        /// Each nested settings object is created once in the constructor. The private setters
        /// force callers to fill it in place rather than swap in another instance.
        /// </summary>
        public ULoggerAlarms Alarms { get; private set; }
        /// <summary>
        /// Starts empty, and entries are appended by callers. Each ChannelULogger brings its own
        /// two alarms, so this list holds no alarm objects directly.
        /// </summary>
        public List<ChannelULogger> Channels { get; private set; }
        public ULoggerSecurity Security { get; private set; }
        public DeviceTerminal DeviceTerminal { get; private set; }
        public ModemSettings Modem { get; private set; }
        public ByteValueSetting PressureUnit { get; private set; }
        public ByteValueSetting TimeZone { get; private set; }
        public SpecialServiceRecords SpecialServiceRecords { get; private set; }
        public TimeRestriction CMonTimeRest { get; private set; }

        // factory
        public byte ModemVer { get; set; }
        /// <summary>
        /// Set to an empty string by the constructor, so it is non-null unless a caller assigns
        /// null.
        /// </summary>
        public string Model { get; set; }
        public byte DealerID { get; set; }
        public bool EthernetInterfaceIncluded { get; set; }
        public bool MUXIncluded { get; set; }
        public bool ModemIncluded { get; set; }
        public bool AcousticSignalingIncluded { get; set; }
        public bool AcousticSignalingCanBeDeactivated { get; set; }
        public bool SignalOUTIncluded { get; set; }
        public byte ProbePressureVersion { get; set; }
        public byte ProbeCO2Version { get; set; }
        public double CalibrationBatteryK { get; set; }
        public double CalibrationBatteryQ { get; set; }
        public double CalibrationProbeInternalTemperatureK { get; set; }
        public double CalibrationProbeInternalTemperatureQ { get; set; }
        public byte CalibrationRTCOscilator { get; set; }

        // admin
        public bool CFR21Part11 { get; set; }
        /// <summary>
        /// The constructor leaves the date properties at default(DateTime) until a caller assigns
        /// them.
        /// </summary>
        public DateTime CalibrationDate { get; set; }
        public DateTime CalibrationExpirationDate { get; set; }
        public byte CalibrationInterval { get; set; }

        // global
        public RecordWriteMethodEnum RecordWriteMethod { get; set; }
        public bool RecordWithInterval { get; set; }
        public bool IsRecordTimeShifted { get; set; }
        public byte RecordTimeShift { get; set; }
        public bool RecordAlarmChangesAndBinar { get; set; }
        public RecordTypeULoggerEnum RecordType { get; set; }
        public RecordModeEnum RecordMode { get; set; }
        public int RecordInterval { get; set; }
        public TemperatureUnitEnum TemperatureUnitDefault { get; set; }
        public bool AutoStart { get; set; }
        public DateTime AutoStartTime { get; set; }
        public bool IsControlledByExternalSignal { get; set; }
        public ExternalSignalPolarityEnum ExternalSignalPolarity { get; set; }
        public bool IsSignalOUTRefreshed { get; set; }
        public byte SignalOUTRefreshInterval { get; set; }
        public bool PressureRecalcToSeaLevel { get; set; }
        public double PressureDefaultAtmospheric { get; set; }
        public double PressureRecalcToSeaLevelCorrection { get; set; }
        public bool FastchargeEnabled { get; set; }
        public RS232ModemCommSpeedEnum RS232ModemCommSpeed { get; set; }
        public MeasurementRefreshIntervalEnum MeasurementRefreshInterval { get; set; }
        public CO2MeasurementIntervalEnum CO2MeasurementInterval { get; set; }
        public DateTime BatteryReplacedTime { get; set; }
        public BatteryTypeEnum BatteryType { get; set; }
        /// <summary>
        /// Initialised to an empty string. FwSupportsRemoteConf tells whether the firmware handles
        /// a configuration id at all.
        /// </summary>
        public string ConfIdHexaStr { get; set; }

        // CO2 monitor (DevKind 0x80)
        public byte CMonInt { get; set; }
        public byte CMonBpNAl1 { get; set; }
        public byte CMonBpNAl2 { get; set; }
        public ushort CMonAudioRep { get; set; }

        /// <summary>
        /// The threshold is 0.89.0, so this is true for every 0.88.x release and below. For
        /// example, bytes {0, 88, 255} pack to 0x0058FF, which is less than 0x005900.
        /// </summary>
        public bool IsFwEqualLess88 { get { return IsFwLess(0, 89, 0); } }
        /// <summary>
        /// The comparison is strict, so 0.95.255 gives true and 0.96.0 itself gives false.
        /// </summary>
        public bool IsFwLess96 { get { return IsFwLess(0, 96, 0); } }
        /// <summary>
        /// The threshold is 1.0.2, so firmware 1.0.1 gives true and 1.0.2 gives false.
        /// </summary>
        public bool IsFwLess102 { get { return IsFwLess(1, 0, 2); } }
        /// <summary>
        /// Firmware 1.1.9 packs to 0x010109, which is below 0x010200 for 1.2.0, so this gives true.
        /// </summary>
        public bool IsFwLess120 { get { return IsFwLess(1, 2, 0); } }
        public bool IsFwLess2_0_0 { get { return IsFwLess(2, 0, 0); } }

        /// <summary> Remote configuration (configuration id, post-conf URL) is supported from firmware 3.1.0. </summary>
        public bool FwSupportsRemoteConf { get { return !IsFwLess(3, 1, 0); } }

        /// <summary>
        /// Builds every nested settings object and clears Model and ConfIdHexaStr to empty strings.
        /// The factory, admin and global scalars keep their type defaults (false, 0, the
        /// zero-valued enum member, default DateTime) until a caller sets them.
        /// </summary>
        public ConfigurationULogger()
        {
            Alarms = new ULoggerAlarms();
            Channels = new List<ChannelULogger>();
            Security = new ULoggerSecurity();
            DeviceTerminal = new DeviceTerminal();
            Modem = new ModemSettings();
            PressureUnit = new ByteValueSetting();
            TimeZone = new ByteValueSetting();
            SpecialServiceRecords = new SpecialServiceRecords();
            CMonTimeRest = new TimeRestriction();
            Model = string.Empty;
            ConfIdHexaStr = string.Empty;
        }

        /// <summary>
        /// Firmware version (Data = major, minor, revision) is lower than the one given; without firmware the newest is assumed.
        /// </summary>
        private bool IsFwLess(byte aMajor, byte aMinor, byte aRevision)
        {
            // The null checks run before Length is read, thanks to short-circuit evaluation. A
            // false result here makes every IsFwLess flag false and FwSupportsRemoteConf true.
            if (Firmware == null || Firmware.Data == null || Firmware.Data.Length < 3)
            {
                return false;
            }
            // Packs major, minor and revision one byte each into a single integer, so integer
            // order matches version order. For example, 3.1.0 becomes 0x030100 = 196864. Any bytes
            // after the third are ignored.
            int fw = (Firmware.Data[0] << 16) | (Firmware.Data[1] << 8) | Firmware.Data[2];
            // Equal versions give false. For example, firmware 3.0.9 (0x030009 = 196617) against
            // 3.1.0 (196864) gives true, which makes FwSupportsRemoteConf false.
            return fw < ((aMajor << 16) | (aMinor << 8) | aRevision);
        }
    }

    /// <summary>
    /// Covers device-wide alarm behaviour: the general and system alarm actions, the alarm-memory
    /// limit and one time restriction. Per-channel limits live in AlarmULogger instead.
    /// </summary>
    public class ULoggerAlarms
    {
        public bool GeneralAlarmAcoustic { get; set; }
        public bool GeneralAlarmLED { get; set; }
        public bool GeneralAlarmSignalOUT { get; set; }
        public SignalOUTActivityTypeEnum GeneralAlarmSignalOUTInversion { get; set; }
        public bool GeneralAlarmDeactivationFromDevice { get; set; }
        public bool GeneralAlarmDeactivationFromRemote { get; set; }
        public bool GeneralAlarmDeactivationIsAppliedToAcoustic { get; set; }
        public bool GeneralAlarmDeactivationIsAppliedToLED { get; set; }
        public bool GeneralAlarmDeactivationIsAppliedToSignalOUT { get; set; }
        public bool GeneralAlarmDeactivationReactivateEnabled { get; set; }
        public ushort GeneralAlarmDeactivationReactivateInterval { get; set; }
        public bool LatchedAlarms { get; set; }

        /// <summary>
        /// Held as a byte, so it ranges from 0 to 255.
        /// </summary>
        public byte AlarmMemoryLimit { get; set; }
        public bool AlarmMemoryLimitEnabled { get; set; }
        public bool AlarmMemoryLimitAcoustic { get; set; }
        public bool AlarmMemoryLimitLED { get; set; }
        public bool AlarmMemoryLimitSignalOUT { get; set; }

        public bool SystemAlarmExternalPowerLost { get; set; }
        public bool SystemAlarmMeasurementError { get; set; }
        public bool SystemAlarmConfigurationError { get; set; }
        public bool SystemAlarmBatteryLow { get; set; }
        public bool SystemAlarmBatteryDischarged { get; set; }
        public bool SystemAlarmActionAcoustic { get; set; }
        public bool SystemAlarmActionLED { get; set; }
        public bool SystemAlarmActionSignalOUT { get; set; }
        public ushort SystemAlarmDelay { get; set; }

        /// <summary>
        /// Created by the constructor and editable only in place because the setter is private.
        /// </summary>
        public TimeRestriction AlarmTimeRestriction { get; private set; }

        public ULoggerAlarms()
        {
            AlarmTimeRestriction = new TimeRestriction();
        }
    }

    /// <summary> Days and daily time interval in which alarms (or the CO2 monitor) are active. </summary>
    public class TimeRestriction
    {
        public bool Enabled { get; set; }
        public bool IsAppliedToSystemAlarm { get; set; }
        public bool DailyTime { get; set; }
        /// <summary>
        /// A bit set of WeekDaysEnum. The default None (0) selects no day at all.
        /// </summary>
        public WeekDaysEnum DaysOfWeek { get; set; }
        /// <summary>
        /// Both TimeSpan bounds default to zero until set.
        /// </summary>
        public TimeSpan DailyTimeFrom { get; set; }
        public TimeSpan DailyTimeTo { get; set; }
    }

    /// <summary>
    /// Each day is its own bit, Monday the lowest, so days combine with OR. For example, Monday |
    /// Wednesday | Friday = 1 + 4 + 16 = 21, and all seven days give 127.
    /// </summary>
    [Flags]
    public enum WeekDaysEnum
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thurthday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }

    /// <summary>
    /// Holds display, keypad and button options. ScreenPreferences starts empty and keeps screens
    /// in the order callers add them.
    /// </summary>
    public class DeviceTerminal
    {
        public bool KeypadEnabled { get; set; }
        public bool LCDEnabled { get; set; }
        public bool LCDAuto { get; set; }
        public bool ShowMinMaxWhenLCDAuto { get; set; }
        public bool SwitchOnDeviceByButton { get; set; }
        public bool SwitchOffDeviceByButton { get; set; }
        public bool MinMaxResetByButton { get; set; }
        /// <summary>
        /// LCDActivity and LCDIntensity use disjoint bits, so one LCD byte can carry both. For
        /// example, Show6seconds | Medium = 2 | 16 = 18, and masking with 7 and with 24 splits the
        /// two back apart.
        /// </summary>
        public LCDActivityEnum LCDActivity { get; set; }
        public LCDIntensityEnum LCDIntensity { get; set; }
        public List<DeviceScreen> ScreenPreferences { get; private set; }

        public DeviceTerminal()
        {
            ScreenPreferences = new List<DeviceScreen>();
        }
    }

    /// <summary> One screen of the device display: a top and a bottom line. </summary>
    public class DeviceScreen
    {
        public ScreenLine LineTop { get; private set; }
        public ScreenLine LineBottom { get; private set; }

        /// <summary>
        /// Both lines start with Mode None (the zero value) and ChannelID 0.
        /// </summary>
        public DeviceScreen(ConfigurationULogger aConfiguration)
        {
            LineTop = new ScreenLine();
            LineBottom = new ScreenLine();
        }
    }

    public class ScreenLine
    {
        public ScreenLineMode Mode { get; set; }
        public byte ChannelID { get; set; }
    }

    public enum ScreenLineMode
    {
        None,
        Channel,
        Time
    }

    public class ULoggerSecurity
    {
        public bool Enabled { get; set; }
        public bool IsPowerUser { get; set; }
        public bool IsUser1 { get; set; }
        public bool IsUser2 { get; set; }

        /// <summary> New passwords to write (hashed by the builder); null keeps the stored one. </summary>
        public string AdminPass { get; set; }
        /// <summary>
        /// No constructor sets the four passwords, so a fresh instance has all of them null and
        /// therefore keeps every stored password.
        /// </summary>
        public string PowerUserPass { get; set; }
        public string User1Pass { get; set; }
        public string User2Pass { get; set; }
    }

    public class SpecialServiceRecords
    {
        /// <summary>
        /// A fresh instance has Disabled, the zero member.
        /// </summary>
        public SpecialServiceRecordsCommLogEnum CommLogDeviceModem { get; set; }
        public bool SMSLog { get; set; }
        public bool AuditTrail { get; set; }
    }

    public enum SpecialServiceRecordsCommLogEnum
    {
        Disabled,
        ErrorsOnly,
        All
    }

    public class ModemSettings
    {
        public bool UseSIM { get; set; }
        public bool SupportSMS { get; set; }
        public string SIMPin { get; set; }
        public SMSAliasModeEnum SMSAliasMode { get; set; }
        public List<MsgRecipient> SMSRecipients { get; private set; }
        public bool SMSSendingLimitEnabled { get; set; }
        public int SMSSendingMaxPerDay { get; set; }
        public bool SMSSendingBattLimitEnabled { get; set; }
        public int SMSSendingMaxPerDayWithBattery { get; set; }
        public bool AlarmSMSRepeating { get; set; }
        public byte AlarmSMSRepeatingInterval { get; set; }
        public MsgRecipients MemoryLimitAlarmSMSRecipients { get; private set; }
        public MsgRecipients SystemAlarmSMSRecipients { get; private set; }
        public KeepAliveSMS KeepAliveSMS { get; private set; }
        public GprsSettings Gprs { get; private set; }
        public string APN { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }

        public ModemSettings()
        {
            // A new instance carries the PIN "0000" rather than null or empty.
            SIMPin = "0000";
            SMSRecipients = new List<MsgRecipient>();
            MemoryLimitAlarmSMSRecipients = new MsgRecipients();
            // Unlike MemoryLimitAlarmSMSRecipients, the system-alarm recipients are created with
            // SendOnExpirationIsUsed set, the same way each channel alarm's recipients are.
            SystemAlarmSMSRecipients = new MsgRecipients() { SendOnExpirationIsUsed = true };
            KeepAliveSMS = new KeepAliveSMS();
            Gprs = new GprsSettings();
            // APN, Login and Password start empty, not null.
            APN = string.Empty;
            Login = string.Empty;
            Password = string.Empty;
        }
    }

    public enum SMSAliasModeEnum
    {
        None
    }

    /// <summary>
    /// Keep-alive messaging has two recipient sets and separate settings for external power and for
    /// battery. Each setting is an Enabled flag plus a byte interval.
    /// </summary>
    public class KeepAliveSMS
    {
        public MsgRecipients Recipients { get; private set; }
        public MsgRecipients Machines { get; private set; }
        public TimeSpan DayTime { get; set; }
        public KeepAliveSettings SettingsWithExternalPower { get; private set; }
        public KeepAliveSettings SettingsWithBattery { get; private set; }

        public KeepAliveSMS()
        {
            Recipients = new MsgRecipients();
            Machines = new MsgRecipients();
            SettingsWithExternalPower = new KeepAliveSettings();
            SettingsWithBattery = new KeepAliveSettings();
        }
    }

    public class KeepAliveSettings
    {
        public bool Enabled { get; set; }
        public byte Interval { get; set; }
    }

    /// <summary> Sending of JSON messages over GPRS. </summary>
    public class GprsSettings
    {
        public bool Enabled { get; set; }
        public bool SendingToMelvitiaCloud { get; set; }
        public bool GettingGeoLocation { get; set; }
        public string URL { get; set; }
        public string Key { get; set; }
        public TimeSpan DayTime { get; set; }
        /// <summary>
        /// Json defines the default version (1) and the highest version for targets other than the
        /// Melvitia cloud (2). MODEM_VER_M66_2G lists the modem versions limited to an older JSON
        /// when sending to the cloud.
        /// </summary>
        public byte JSONVersion { get; set; }
        /// <summary>
        /// Json.DEFAULT_VALUE_JSON_ICCID_VER (0) is the value for firmware older than 2.0.0, which
        /// is the case IsFwLess2_0_0 reports.
        /// </summary>
        public byte JSONICCIDVer { get; set; }
        public bool RemoveNotSentMessage { get; set; }
        /// <summary>
        /// The root's FwSupportsRemoteConf reports whether the firmware, 3.1.0 or newer, supports
        /// remote configuration at all.
        /// </summary>
        public bool RemoteConfEnabled { get; set; }
        /// <summary>
        /// These are two independent instances, one per power mode, so edits to one do not affect
        /// the other.
        /// </summary>
        public GprsModeSettings SettingsOfPowerMode { get; private set; }
        public GprsModeSettings SettingsOfBatteryMode { get; private set; }

        public GprsSettings()
        {
            URL = string.Empty;
            Key = string.Empty;
            SettingsOfPowerMode = new GprsModeSettings();
            SettingsOfBatteryMode = new GprsModeSettings();
        }
    }

    /// <summary> GPRS sending settings for one power mode (external power / battery). </summary>
    public class GprsModeSettings
    {
        public bool SendingEnabled { get; set; }
        public bool SendingOnAlarm { get; set; }
        public byte Interval { get; set; }
        public int DayLimit { get; set; }
        public bool DayLimitEnabled { get; set; }
        public bool IsBufferUsed { get; set; }
        public byte BufferSize { get; set; }
    }

    public class ChannelULogger
    {
        public byte Number { get; set; }
        public ChannelTypeEnum Type { get; set; }
        public int InputNumber { get; set; }
        public bool Measuring { get; set; }
        public bool Recording { get; set; }
        public bool CounterOverflowErrorEnabled { get; set; }
        public string Description { get; set; }
        public byte Decimals { get; set; }
        public string PhysicalUnit { get; set; }
        public bool DecimalsAndPhysicalUnitAvailable { get; set; }
        public bool UserCalibrationAvailable { get; set; }
        /// <summary>
        /// The constructor creates a two-byte array. The private setter keeps that array in place,
        /// though its bytes can still be written.
        /// </summary>
        public byte[] ComputedSource { get; private set; }
        public byte ThermocoupleType { get; set; }
        public UserCalibration UserCalibration { get; private set; }
        public Recalculation Recalculation { get; private set; }
        public ServiceAdjustment ServiceAdjustment { get; private set; }
        public BinaryInputTypeEnum BinaryInputType { get; set; }
        public string BinarDescriptionOn { get; set; }
        public string BinarDescriptionOff { get; set; }
        public BinarSymbolEnum BinarSymbol { get; set; }
        public bool CableCorrectionEnabled { get; set; }
        public CableCorrectionModeEnum CableCorrectionMode { get; set; }
        public CableCorrectionProbeEnum CableCorrectionProbe { get; set; }
        public float CableResistance { get; set; }
        public byte CableLength { get; set; }
        public float CableCrossSection { get; set; }
        /// <summary>
        /// Holds exactly the two AlarmULogger objects the constructor creates. The private setter
        /// stops the array from being swapped, but its elements can still be changed.
        /// </summary>
        public AlarmULogger[] Alarms { get; private set; }

        /// <summary>
        /// Binary1-4 (16-19) and Event1-4 (24-27) count as binary. Counter1-4 (20-23) sit between
        /// them in the enum but are excluded. For example, Type 25 (Event2) gives true and 21
        /// (Counter2) gives false.
        /// </summary>
        public bool IsBinar
        {
            get
            {
                switch (Type)
                {
                    case ChannelTypeEnum.Binary1:
                    case ChannelTypeEnum.Binary2:
                    case ChannelTypeEnum.Binary3:
                    case ChannelTypeEnum.Binary4:
                    case ChannelTypeEnum.Event1:
                    case ChannelTypeEnum.Event2:
                    case ChannelTypeEnum.Event3:
                    case ChannelTypeEnum.Event4:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsCounter
        {
            get
            {
                // Covers only codes 20-23. Since this range does not overlap IsBinar's codes, no
                // channel is both binary and counter.
                return Type == ChannelTypeEnum.Counter1 || Type == ChannelTypeEnum.Counter2 ||
                    Type == ChannelTypeEnum.Counter3 || Type == ChannelTypeEnum.Counter4;
            }
        }

        /// <summary>
        /// Strings start empty, and CableCorrectionProbe is set to P10 (1) rather than left at 0,
        /// because CableCorrectionProbeEnum defines no member for 0. Each channel gets fresh
        /// calibration, recalculation and adjustment objects.
        /// </summary>
        public ChannelULogger(ConfigurationULogger aConfiguration)
        {
            Description = string.Empty;
            PhysicalUnit = string.Empty;
            BinarDescriptionOn = string.Empty;
            BinarDescriptionOff = string.Empty;
            ComputedSource = new byte[2];
            UserCalibration = new UserCalibration();
            Recalculation = new Recalculation();
            ServiceAdjustment = new ServiceAdjustment();
            CableCorrectionProbe = CableCorrectionProbeEnum.P10;
            Alarms = new AlarmULogger[] { new AlarmULogger(), new AlarmULogger() };
        }
    }

    public class AlarmULogger
    {
        public bool Enabled { get; set; }
        public float Limit { get; set; }
        public float Hysteresis { get; set; }
        public AlarmDirectionEnum Direction { get; set; }
        public int Delay { get; set; }
        public bool ActivateAcoustic { get; set; }
        public bool ActivateLED { get; set; }
        public bool ActivateSignalOUT { get; set; }
        public bool MeasurementErrorAsLimitExceeding { get; set; }
        public MsgRecipients AlarmSMSSending { get; private set; }

        public AlarmULogger()
        {
            // a channel alarm always has messages on its expiration
            AlarmSMSSending = new MsgRecipients() { SendOnExpirationIsUsed = true };
        }
    }

    /// <summary> Channel type byte of the factory area (0x74 + channel index). </summary>
    public enum ChannelTypeEnum
    {
        None = 0,
        Temperature = 1,
        Humidity = 2,
        Dewpoint = 3,
        Pressure = 4,
        CO2 = 5,
        Computed = 6,
        ThermalComp = 7,
        TypeK = 8,
        TypeJ = 9,
        TypeT = 10,
        /// <summary>
        /// Binary, counter and event inputs each take four consecutive codes between 16 and 27.
        /// IsBinar and IsCounter list these exact members, so adding an input type means updating
        /// them too.
        /// </summary>
        Binary1 = 16,
        Binary2 = 17,
        Binary3 = 18,
        Binary4 = 19,
        Counter1 = 20,
        Counter2 = 21,
        Counter3 = 22,
        Counter4 = 23,
        Event1 = 24,
        Event2 = 25,
        Event3 = 26,
        Event4 = 27
    }

    public enum RecordTypeULoggerEnum
    {
        Fast,
        Long
    }

    public enum RecordModeEnum
    {
        Instant,
        Average
    }

    public enum AlarmDirectionEnum
    {
        Positive,
        Negative
    }

    public enum ExternalSignalPolarityEnum
    {
        High,
        Low
    }

    public enum SignalOUTActivityTypeEnum
    {
        High,
        Low
    }

    /// <summary> Display activity (bits 0-2 of the LCD byte). </summary>
    public enum LCDActivityEnum
    {
        /// <summary>
        /// All codes fit in bits 0-2 (at most 7). Show15seconds uses 7, not 3, so the codes are not
        /// consecutive.
        /// </summary>
        No = 0,
        Show3seconds = 1,
        Show6seconds = 2,
        Show15seconds = 7
    }

    /// <summary> Display intensity (bits 3-4 of the LCD byte). </summary>
    public enum LCDIntensityEnum
    {
        /// <summary>
        /// These are the bit 3-4 field shifted left by three: Low = 1 &lt;&lt; 3, Medium = 2
        /// &lt;&lt; 3, High = 3 &lt;&lt; 3.
        /// </summary>
        No = 0,
        Low = 8,
        Medium = 16,
        High = 24
    }

    /// <summary> Battery model (low nibble of the battery byte). </summary>
    public enum BatteryTypeEnum
    {
        LiSOCl2 = 0
    }

    public enum BinaryInputTypeEnum
    {
        ByLevel,
        BySource
    }

    /// <summary> Symbol shown on the display for a binary channel. </summary>
    public enum BinarSymbolEnum
    {
        ON_OFF = 0
    }

    public enum CableCorrectionModeEnum
    {
        Auto,
        Manual,
        Probe
    }

    /// <summary> Identifier of a standard probe whose cable resistance is known (1 - 0xEF). </summary>
    public enum CableCorrectionProbeEnum
    {
        P10 = 1
    }

    /// <summary> Baud rate code of the RS-232 modem line. </summary>
    public enum RS232ModemCommSpeedEnum
    {
        /// <summary>
        /// Zero is the code for 115200 baud, so an unset property already selects it.
        /// </summary>
        B115200 = 0
    }

    /// <summary> Measurement refresh interval code (low nibble). </summary>
    public enum MeasurementRefreshIntervalEnum
    {
        /// <summary>
        /// Zero is the 30 code, so a default-initialised configuration uses it.
        /// </summary>
        Interval30 = 0
    }

    /// <summary> CO2 measurement interval code (high nibble). </summary>
    public enum CO2MeasurementIntervalEnum
    {
        /// <summary>
        /// Zero is the 60 code, so a default-initialised configuration uses it.
        /// </summary>
        Interval60 = 0
    }
}
