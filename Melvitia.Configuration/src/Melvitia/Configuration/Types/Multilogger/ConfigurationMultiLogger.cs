/*
 * Describes the full settings of a Multilogger as a tree of mutable objects: global device
 * options, alarm and record settings, terminal and network settings, a list of physical inputs and
 * a list of measuring channels. The configuration constructor creates every nested settings object
 * and sets every string to empty. That leaves only CalibConsts and ServiceInfo null, and they must
 * be created before their members are read. Properties with private setters keep the object they
 * were given at construction, so callers change those objects in place rather than replacing them.
 * The enums at the end hold the numeric codes of device fields, and the two backlight enums are
 * laid out so their values can be combined into one byte.
 */
using System;
using System.Collections.Generic;
using Melvitia.Types;

namespace Melvitia.Configuration.Types.Multilogger
{
    /// <summary>
    /// Configuration of an MS-series Multilogger (EEPROM sections, see ConfigurationBuilderMultilogger).
    /// </summary>
    public class ConfigurationMultiLogger : Configuration
    {
        // NCONF
        public bool SwitchedOn { get; set; }
        public byte ConfNumber { get; set; }

        // global
        public DataMemoryCapacityEnum DatamemoryCapacity { get; set; }
        public bool EthernetInterface { get; set; }
        public bool AlarmOutIncluded { get; set; }
        public bool ModemPowerControlled { get; set; }
        public RS232SpeedEnum RS232Speed { get; set; }
        public byte DealerID { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// TimeZone and the other ByteValueSetting properties are created by the constructor, and
        /// only this class can replace them, so a new configuration never starts with one of them
        /// null.
        /// </summary>
        public ByteValueSetting TimeZone { get; private set; }
        public TemperatureUnitEnum TemperatureUnit { get; set; }
        public bool DeviceConfPINProtection { get; set; }
        public BatteryTypeEnum BatteryType { get; set; }
        public bool DelayedStart { get; set; }
        public bool EnergySavingMode { get; set; }
        public bool DeactPINProtection { get; set; }
        public bool CFR21Part11 { get; set; }
        /// <summary>
        /// Security is created with user security switched off and an empty user list.
        /// </summary>
        public MultiloggerSecurity Security { get; private set; }
        public LEDOptionEnum LEDOption { get; set; }
        public bool LEDFlashPowerFromBattery { get; set; }
        public bool LEDRedWithSystemAlarm { get; set; }
        public bool LEDRedWithRAMOverstep { get; set; }
        public bool PowerOffFromTerminal { get; set; }
        public bool CounterErrorOnOverflow { get; set; }
        public AcousticSignalVolumeEnum AcousticSignalVolume { get; set; }
        /// <summary>
        /// Both PINs are 16-bit unsigned values, so they range from 0 to 65535.
        /// </summary>
        public ushort MenuPIN { get; set; }
        public ushort DeactPIN { get; set; }

        public bool GeneralAlarmAcoustic { get; set; }
        public bool GeneralAlarmAlarmOut { get; set; }
        public SignalOUTActivityTypeEnum GeneralAlarmAlarmOutInversion { get; set; }
        public bool GeneralAlarmForcedConfirmation { get; set; }
        public bool GeneralAlarmConfirmFromDevice { get; set; }
        public bool GeneralAlarmConfirmFromPC { get; set; }
        public AlarmSignalConfirmationEnum GeneralAlarmConfirmationMode { get; set; }
        public bool GeneralAlarmLED { get; set; }

        public bool SystemAlarmExternalPowerLost { get; set; }
        public bool SystemAlarmDataError { get; set; }
        public bool SystemAlarmConfigError { get; set; }
        public bool SystemAlarmSelfTestError { get; set; }
        public bool SystemAlarmMemoryLimitWithAcoustic { get; set; }
        public bool SystemAlarmMemoryLimitWithAlarmOut { get; set; }
        public bool SystemAlarmAcoustic { get; set; }
        public bool SystemAlarmAlarmOut { get; set; }
        public int SystemAlarmDelay { get; set; }
        public byte RAMLimit { get; set; }

        public TerminalLanguageEnum TerminalLanguage { get; set; }
        public LCDActivityEnum TerminalBacklightActivity { get; set; }
        public LCDIntensityEnum TerminalBacklightIntensity { get; set; }

        public bool RecordOn { get; set; }
        public RecordWriteMethodEnum RecordWriteMethod { get; set; }
        public RecordTypeEnum RecordType { get; set; }
        public RecordStartTimeModeEnum RecordStartTimeMode { get; set; }
        public bool RecordAlarms { get; set; }
        public RecordModeEnum RecordMode { get; set; }
        public RecordBinarPolarityForControllingEnum RecordBinarPolarityForControlling { get; set; }
        public bool ConfSavedInRecord { get; set; }
        public ByteValueSetting RecordInterval { get; private set; }
        public byte HourOfFirstRecord { get; set; }

        public ByteValueSetting PressureUnit { get; private set; }
        public ByteValueSetting CO2MeasureInterval { get; private set; }
        public float AtmosphericPressure { get; set; }
        public float PressureCorrection { get; set; }

        public string BinaryStateTrueDescriptionA { get; set; }
        public string BinaryStateTrueDescriptionB { get; set; }
        public string BinaryStateFalseDescriptionA { get; set; }
        public string BinaryStateFalseDescriptionB { get; set; }

        /// <summary>
        /// DelayedStartTime stays DateTime.MinValue until it is set; it is stored separately from
        /// the DelayedStart flag.
        /// </summary>
        public DateTime DelayedStartTime { get; set; }
        public byte ModemFirstStart { get; set; }
        public byte ModemLastStart { get; set; }
        public ByteValueSetting ModemWakeUpInterval { get; private set; }
        /// <summary>
        /// CalibrationExpiration also stays DateTime.MinValue until set, independent of
        /// CalibrationInterval.
        /// </summary>
        public DateTime CalibrationExpiration { get; set; }
        public byte CalibrationInterval { get; set; }
        public byte AlarmConfirmationInterval { get; set; }

        public bool AlarmTimeRestrictedEnabled { get; set; }
        public bool AlarmTimeRestrictedSystemAlarm { get; set; }
        public bool AlarmTimeRestrictedDayMonday { get; set; }
        public bool AlarmTimeRestrictedDayTuesday { get; set; }
        public bool AlarmTimeRestrictedDayWednesday { get; set; }
        public bool AlarmTimeRestrictedDayThursday { get; set; }
        public bool AlarmTimeRestrictedDayFriday { get; set; }
        public bool AlarmTimeRestrictedDaySaturday { get; set; }
        public bool AlarmTimeRestrictedDaySunday { get; set; }
        public bool AlarmTimeRestrictedDailyTimeIntervalEnabled { get; set; }
        /// <summary>
        /// The restricted alarm window is two TimeSpan values measured from midnight, and both
        /// default to TimeSpan.Zero until set.
        /// </summary>
        public TimeSpan AlarmTimeRestrictedTimeFrom { get; set; }
        public TimeSpan AlarmTimeRestrictedTimeTo { get; set; }

        public byte PowerEthBatteryWakeUpInterval { get; set; }
        public bool PowerEthBatteryEnabled { get; set; }
        public bool PowerEthBatteryOnAlarm { get; set; }

        /// <summary>
        /// Both lists start empty and are filled in place; the private setters keep the list
        /// objects themselves from being swapped out by callers.
        /// </summary>
        public List<DeviceInput> Inputs { get; private set; }
        public List<ChannelMultilogger> Channels { get; private set; }

        /// <summary> Factory calibration constants; null until decoded or set. </summary>
        public CalibrationConstants CalibConsts { get; set; }

        /// <summary> Factory data; null until decoded or set. </summary>
        public ServiceInformation ServiceInfo { get; set; }

        public XPortSettings XPort { get; private set; }

        public ConfigurationMultiLogger()
        {
            // Strings start as empty rather than null, so a fresh configuration can be read or
            // encoded field by field without null checks on these five strings.
            Model = string.Empty;
            TimeZone = new ByteValueSetting();
            Security = new MultiloggerSecurity();
            RecordInterval = new ByteValueSetting();
            PressureUnit = new ByteValueSetting();
            CO2MeasureInterval = new ByteValueSetting();
            ModemWakeUpInterval = new ByteValueSetting();
            BinaryStateTrueDescriptionA = string.Empty;
            BinaryStateTrueDescriptionB = string.Empty;
            BinaryStateFalseDescriptionA = string.Empty;
            BinaryStateFalseDescriptionB = string.Empty;
            Inputs = new List<DeviceInput>();
            Channels = new List<ChannelMultilogger>();
            XPort = new XPortSettings();
        }
    }

    public class MultiloggerSecurity
    {
        /// <summary>
        /// Enabled switches user security on or off; Users starts empty and is filled in place.
        /// </summary>
        public bool Enabled { get; set; }
        public List<User> Users { get; private set; }

        public MultiloggerSecurity()
        {
            Users = new List<User>();
        }
    }

    public class User
    {
        /// <summary>
        /// Length of every Password array; the User constructor allocates exactly this many bytes,
        /// and the private setter keeps that array in place.
        /// </summary>
        public const int PASSWORD_LENGTH = 8;

        public string Name { get; set; }

        /// <summary> Password hash as stored in the device (8 bytes). </summary>
        public byte[] Password { get; private set; }

        /// <summary> PIN of the user (the device reads 2 bytes, the builder writes 4). </summary>
        public uint Pin { get; set; }

        public UserPermissions UserPermissions { get; private set; }

        /// <summary>
        /// The configuration argument is not read. A new user has an empty name, a password buffer
        /// of PASSWORD_LENGTH bytes and a permission of None, because the default value of
        /// UserPermissionsEnum is 0.
        /// </summary>
        public User(ConfigurationMultiLogger aConfiguration)
        {
            Name = string.Empty;
            Password = new byte[PASSWORD_LENGTH];
            UserPermissions = new UserPermissions();
        }
    }

    public class UserPermissions
    {
        /// <summary>
        /// Defaults to None (0). Because the enum is a flags type, one user can hold both roles at
        /// once.
        /// </summary>
        public UserPermissionsEnum Permission { get; set; }
    }

    /// <summary>
    /// Each named role uses its own bit, so roles combine bitwise: Administrator |
    /// CalibratorOfDevice = 1 + 2 = 3, and testing a role means checking its bit rather than
    /// comparing for equality.
    /// </summary>
    [Flags]
    public enum UserPermissionsEnum
    {
        None = 0,
        Administrator = 1,
        CalibratorOfDevice = 2
    }

    /// <summary> Physical input (connector) of the device. </summary>
    public class DeviceInput
    {
        public byte Number { get; set; }
        public ByteValueSetting Input { get; private set; }
        public ByteValueSetting Probe { get; private set; }
        public string Description { get; set; }

        /// <summary>
        /// The configuration argument is not read; the two ByteValueSetting objects are created
        /// fresh for every input.
        /// </summary>
        public DeviceInput(ConfigurationMultiLogger aConfiguration)
        {
            Input = new ByteValueSetting();
            Probe = new ByteValueSetting();
            Description = string.Empty;
        }
    }

    public class ChannelMultilogger
    {
        public byte Number { get; set; }
        public byte Input { get; set; }
        public ByteValueSetting Type { get; private set; }
        public bool Measuring { get; set; }
        public bool Recording { get; set; }
        public bool UseDefault { get; set; }
        public byte Decimals { get; set; }
        public string PhysicalUnit { get; set; }
        public string Description { get; set; }
        public UserCalibration UserCalibration { get; private set; }
        public Recalculation Recalculation { get; private set; }
        public AlarmMultilogger[] Alarms { get; private set; }

        /// <summary>
        /// Only the channel number is taken from the arguments; the configuration is not read. A
        /// new channel starts with Input 0, Measuring, Recording and UseDefault false, zero
        /// decimals, empty strings and two alarm slots.
        /// </summary>
        public ChannelMultilogger(byte aNumber, ConfigurationMultiLogger aConfiguration)
        {
            Number = aNumber;
            Type = new ByteValueSetting();
            PhysicalUnit = string.Empty;
            Description = string.Empty;
            UserCalibration = new UserCalibration();
            Recalculation = new Recalculation();
            Alarms = new AlarmMultilogger[] { new AlarmMultilogger(), new AlarmMultilogger() };
        }
    }

    public class AlarmMultilogger
    {
        public bool Enabled { get; set; }
        public AlarmDirectionEnum Direction { get; set; }
        public bool ActivateAcoustic { get; set; }
        public bool ActivateAlarmOut { get; set; }
        public bool ActivateOnError { get; set; }
        public bool LEDSignal { get; set; }
        public float Limit { get; set; }
        /// <summary>
        /// Hysteresis is a float here and Delay an int, while Limit shares the float type with
        /// Hysteresis.
        /// </summary>
        public float Hysteresis { get; set; }
        public int Delay { get; set; }
        public MsgRecipients AlarmEmailSending { get; private set; }

        /// <summary>
        /// In this file only the channel alarm sets SendOnExpirationIsUsed on its MsgRecipients.
        /// The three recipient sets in EmailSettings are created with the MsgRecipients defaults.
        /// </summary>
        public AlarmMultilogger()
        {
            // a channel alarm always has messages on its expiration
            AlarmEmailSending = new MsgRecipients() { SendOnExpirationIsUsed = true };
        }
    }

    public class CalibrationConstants
    {
        /// <summary>
        /// The input list starts empty and has no fixed size; PressureHW and CO2HW default to 0.
        /// </summary>
        public List<InputCalibrationConstants> Inputs { get; private set; }
        public byte PressureHW { get; set; }
        public byte CO2HW { get; set; }

        /// <summary>
        /// The configuration argument is not read. Because ConfigurationMultiLogger leaves
        /// CalibConsts null, an instance of this class exists only once someone creates it.
        /// </summary>
        public CalibrationConstants(ConfigurationMultiLogger aConfiguration)
        {
            Inputs = new List<InputCalibrationConstants>();
        }
    }

    public class InputCalibrationConstants
    {
        public float CalA_K { get; set; }
        public float CalA_Q { get; set; }
        public float CalB_K { get; set; }
        public float CalB_Q { get; set; }

        public InputCalibrationConstants(ConfigurationMultiLogger aConfiguration)
        {
        }
    }

    public class ServiceInformation
    {
        /// <summary>
        /// CalibrationDate stays DateTime.MinValue until it is set.
        /// </summary>
        public DateTime CalibrationDate { get; set; }
        public List<InputServiceInformation> Inputs { get; private set; }
        public ManufacturInfo ManufacturInfo { get; private set; }

        /// <summary>
        /// The configuration argument is not read; the per-input list starts empty and
        /// ManufacturInfo is created with its own serial number object and empty strings.
        /// </summary>
        public ServiceInformation(ConfigurationMultiLogger aConfiguration)
        {
            Inputs = new List<InputServiceInformation>();
            ManufacturInfo = new ManufacturInfo();
        }
    }

    public class ManufacturInfo
    {
        public SerialNumberType BoardSerialNumber { get; private set; }
        public string Note { get; set; }
        public string Series { get; set; }
        /// <summary>
        /// ManufactureDate stays DateTime.MinValue until it is set.
        /// </summary>
        public DateTime ManufactureDate { get; set; }

        public ManufacturInfo()
        {
            BoardSerialNumber = new SerialNumberType();
            Note = string.Empty;
            Series = string.Empty;
        }
    }

    /// <summary> Service adjustment points of an input (two ranges A and B). </summary>
    public class InputServiceInformation
    {
        /// <summary>
        /// Each of the ranges A and B stores two points, and each point pairs a float value with an
        /// unsigned ADC reading, for example Value1_A with ADC1_A and Value2_A with ADC2_A.
        /// </summary>
        public float Value1_A { get; set; }
        public uint ADC1_A { get; set; }
        public float Value2_A { get; set; }
        public uint ADC2_A { get; set; }
        public float Value1_B { get; set; }
        public uint ADC1_B { get; set; }
        public float Value2_B { get; set; }
        public uint ADC2_B { get; set; }

        public InputServiceInformation(ConfigurationMultiLogger aConfiguration)
        {
        }
    }

    /// <summary> Ethernet (XPort) settings: network, data link, SOAP, SNMP, web, Modbus and e-mail. </summary>
    public class XPortSettings
    {
        /// <summary>
        /// The four network addresses are kept as dotted strings, not parsed address objects; the
        /// constructor starts all four at 0.0.0.0.
        /// </summary>
        public string IPAddr { get; set; }
        public string Gateway { get; set; }
        public string DNS { get; set; }
        public string NetMask { get; set; }
        /// <summary>
        /// MTUSize and the tunnel, web and Modbus ports are ints that default to 0, and the enable
        /// flags default to false, until they are set.
        /// </summary>
        public int MTUSize { get; set; }
        public DataLinkSettings DataLink { get; private set; }
        public SoapSettings Soap { get; private set; }
        public string SNMPReadCommunity { get; set; }
        public string SNMPWriteCommunity { get; set; }
        public bool TunnelEnabled { get; set; }
        public int TunnelPort { get; set; }
        public bool WebEnabled { get; set; }
        public bool WebConfig { get; set; }
        public int WebPort { get; set; }
        public bool ModbusEnabled { get; set; }
        public int ModbusPort { get; set; }
        public EmailSettings Email { get; private set; }

        public XPortSettings()
        {
            IPAddr = "0.0.0.0";
            Gateway = "0.0.0.0";
            DNS = "0.0.0.0";
            NetMask = "0.0.0.0";
            DataLink = new DataLinkSettings();
            Soap = new SoapSettings();
            SNMPReadCommunity = string.Empty;
            SNMPWriteCommunity = string.Empty;
            Email = new EmailSettings();
        }
    }

    public class DataLinkSettings
    {
        /// <summary>
        /// A new data link is disabled, with an empty address and every port and interval at 0.
        /// </summary>
        public bool Enabled { get; set; }
        public bool AsynchronousConnection { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public int Interval { get; set; }
        public int RecordDownloadInterval { get; set; }
        public bool EraseMemory { get; set; }

        public DataLinkSettings()
        {
            Address = string.Empty;
        }
    }

    public class SoapSettings
    {
        public bool Enabled { get; set; }
        public bool AsynchronousConnection { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Port and SendingInterval are unsigned here, while DataLinkSettings uses int for its port
        /// and intervals.
        /// </summary>
        public uint Port { get; set; }
        public uint SendingInterval { get; set; }

        public SoapSettings()
        {
            Address = string.Empty;
        }
    }

    public class EmailSettings
    {
        public bool Enabled { get; set; }
        public bool SMTPAuth { get; set; }
        public bool ReducedEmails { get; set; }
        public uint Port { get; set; }
        public string Address { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string From { get; set; }
        /// <summary>
        /// Recipients starts empty, and the three MsgRecipients properties below are separate
        /// objects for memory occupancy, system error and keep-alive messages.
        /// </summary>
        public List<MsgRecipient> Recipients { get; private set; }
        public string CustomizedAlarmNotice { get; set; }
        public string CustomizedClearNotice { get; set; }
        public string CustomizedSystemNotice { get; set; }
        public string CustomizedMemoryNotice { get; set; }
        /// <summary>
        /// Repetition and keep-alive are each an enable flag plus an int interval, with both
        /// defaulting to off and 0.
        /// </summary>
        public bool ChannelAlarmRepetitionEnabled { get; set; }
        public int ChannelAlarmRepetitionInterval { get; set; }
        public bool KeepAliveEnabled { get; set; }
        public int KeepAliveRepetitionInterval { get; set; }
        public MsgRecipients MemoryOccupancyAlarmRecipients { get; private set; }
        public MsgRecipients SystemErrorAlarmRecipients { get; private set; }
        public MsgRecipients KeepAliveRecipients { get; private set; }

        public EmailSettings()
        {
            Address = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
            From = string.Empty;
            Recipients = new List<MsgRecipient>();
            CustomizedAlarmNotice = string.Empty;
            CustomizedClearNotice = string.Empty;
            CustomizedSystemNotice = string.Empty;
            CustomizedMemoryNotice = string.Empty;
            MemoryOccupancyAlarmRecipients = new MsgRecipients();
            SystemErrorAlarmRecipients = new MsgRecipients();
            KeepAliveRecipients = new MsgRecipients();
        }
    }

    /// <summary> Data memory capacity code (low nibble of global byte 5). </summary>
    public enum DataMemoryCapacityEnum
    {
    }

    /// <summary> Terminal language code (global byte 57). </summary>
    public enum TerminalLanguageEnum
    {
    }

    /// <summary> Record type code (global byte 51, bits 0-2; the device uses 0-2). </summary>
    public enum RecordTypeEnum
    {
    }

    /// <summary> Speed of RS-232 (0 = 19200 Bd, 1 = 1 843 200 Bd). </summary>
    public enum RS232SpeedEnum
    {
        Usual = 0,
        HighSpeed = 1
    }

    public enum BatteryTypeEnum
    {
        Alkaline = 0,
        Lithium = 1
    }

    public enum LEDOptionEnum
    {
        EveryoneTime = 0,
        Time = 1
    }

    public enum AcousticSignalVolumeEnum
    {
        Low = 0,
        High = 1
    }

    public enum SignalOUTActivityTypeEnum
    {
        Inactive = 0,
        Constant = 1
    }

    public enum AlarmSignalConfirmationEnum
    {
        Individualy = 0,
        Together = 1
    }

    public enum RecordStartTimeModeEnum
    {
        NextFullMinute = 0,
        NextRecordInterval = 1
    }

    public enum RecordModeEnum
    {
        /// <summary>
        /// This RecordModeEnum belongs to the Multilogger namespace and is a different type from
        /// the LoRa and SGX enums of the same name; code that uses more than one namespace must
        /// qualify it.
        /// </summary>
        RangeEnter = 0,
        TransitionalOverstep = 1
    }

    public enum RecordBinarPolarityForControllingEnum
    {
        TrueWhenKeyClosed = 0,
        TrueWhenKeyOpened = 1
    }

    public enum AlarmDirectionEnum
    {
        /// <summary>
        /// Like RecordModeEnum, this AlarmDirectionEnum is separate from the LoRa and SGX enums
        /// with the same name, and its values 0 and 1 carry different meanings there.
        /// </summary>
        BelowLimit = 0,
        AboveLimit = 1
    }

    /// <summary> Terminal backlight activity (bits 0-2 of global byte 102). </summary>
    public enum LCDActivityEnum
    {
        /// <summary>
        /// Always is 7, with all three low bits set, so every activity value fits in bits 0-2
        /// without touching the intensity bits.
        /// </summary>
        Disabled = 0,
        ComingoutFromSleepingMode = 1,
        PushKey = 2,
        Always = 7
    }

    /// <summary> Terminal backlight intensity (bits 3-4 of global byte 102). </summary>
    public enum LCDIntensityEnum
    {
        /// <summary>
        /// Each intensity is a 2-bit level shifted left by 3 (1 &lt;&lt; 3 = 8, 2 &lt;&lt; 3 = 16,
        /// 3 &lt;&lt; 3 = 24). It can therefore be ORed with an activity value into one byte, as in
        /// PushKey | Medium = 2 + 16 = 18.
        /// </summary>
        No = 0,
        Low = 8,
        Medium = 16,
        High = 24
    }
}
