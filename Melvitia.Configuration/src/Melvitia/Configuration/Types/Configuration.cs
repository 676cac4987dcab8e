using System;
using System.Collections.Generic;
using Melvitia.Types;

namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// Common part of the configuration of every device kind, filled and read by the configuration builders.
    /// </summary>
    public class Configuration
    {
        public FirmwareMelvitiaType Firmware { get; set; }

        /// <summary> Serial number of the device (4 bytes, BCD). </summary>
        public SerialNumberType SerialNumber { get; private set; }

        /// <summary> Device kind offset by the family base (e.g. ULogger 2304 + DevKind). </summary>
        public int Kind { get; set; }

        /// <summary> Device kind as the device stores it. </summary>
        public int DevKind { get; set; }

        public string DeviceDescription { get; set; }

        /// <summary> True while a builder fills the configuration. </summary>
        public bool IsConfigurationBuilding { get; set; }

        /// <summary> The device reported low supply voltage when the configuration was read. </summary>
        public bool LowVoltage { get; set; }

        /// <summary> Time of the device when the configuration was read. </summary>
        public DateTime DeviceTime { get; private set; }

        /// <summary> Time of the system (PC) at the moment <see cref="DeviceTime"/> was read. </summary>
        public DateTime RelatedSystemTime { get; private set; }

        /// <summary> The device clock was synchronised with the system clock. </summary>
        public bool IsTimeSynchronized { get; private set; }

        /// <summary>
        /// SerialNumber cannot be replaced and DeviceDescription starts empty, so neither is null
        /// after construction.
        /// </summary>
        public Configuration()
        {
            SerialNumber = new SerialNumberType();
            DeviceDescription = string.Empty;
        }

        /// <summary>
        /// Sets all three time fields in one call so DeviceTime and RelatedSystemTime always belong
        /// to the same reading. Example: device 10:00:05 read at system 10:00:00 means the device
        /// clock is 5 s ahead.
        /// </summary>
        public void SetTime(DateTime aDeviceTime, DateTime aRelatedSystemTime, bool aSynchronized = false)
        {
            DeviceTime = aDeviceTime;
            RelatedSystemTime = aRelatedSystemTime;
            // aSynchronized defaults to false, so a call without it clears IsTimeSynchronized.
            IsTimeSynchronized = aSynchronized;
        }
    }

    /// <summary> Write method of the record memory. </summary>
    public enum RecordWriteMethodEnum
    {
        /// <summary> Writing stops when the memory is full. </summary>
        Linear,
        /// <summary> The oldest records are overwritten. </summary>
        Cyclic,
        /// <summary>
        /// The aliases share numbers with Linear and Cyclic: parsing any name gives one of the two
        /// values, ToString may return any of the names of a value, and Enum.GetValues lists each
        /// value once per name.
        /// </summary>
        FIFO = Cyclic,
        FullStop = Linear,
        Continuously = Cyclic,
        Memory = Linear
    }

    public enum TemperatureUnitEnum
    {
        Celsius = 0,
        /// <summary>
        /// Alias of Celsius with the same number; the ToString and GetValues behaviour noted above
        /// applies here too.
        /// </summary>
        Celsium = Celsius,
        Fahrenheit = 1
    }

    /// <summary> A byte setting that can be switched off (time zone, pressure unit, intervals ...). </summary>
    public class ByteValueSetting
    {
        /// <summary>
        /// Enabled is kept apart from DataValue, so switching a setting off keeps its value; a new
        /// instance is disabled with value 0.
        /// </summary>
        public bool Enabled { get; set; }
        public byte DataValue { get; set; }
    }

    public enum MsgSendingType
    {
        SMS,
        Email
    }

    /// <summary> Recipient of SMS or e-mail messages. </summary>
    public class MsgRecipient
    {
        /// <summary>
        /// Kept only so that CreateNewAndCopy can give the copy the same configuration.
        /// </summary>
        private readonly Configuration configuration;

        public byte ID { get; set; }
        public string Address { get; set; }
        public string Alias { get; set; }
        public string Note { get; set; }
        public bool Enabled { get; set; }
        public MsgSendingType MessageType { get; set; }

        public MsgRecipient(Configuration aConfiguration, MsgSendingType aMessageType)
        {
            configuration = aConfiguration;
            MessageType = aMessageType;
            Address = string.Empty;
            Alias = string.Empty;
            Note = string.Empty;
        }

        /// <summary>
        /// Returns a new recipient with every property copied and the same configuration reference;
        /// changes to the copy leave this recipient untouched.
        /// </summary>
        public MsgRecipient CreateNewAndCopy()
        {
            return new MsgRecipient(configuration, MessageType)
            {
                ID = ID,
                Address = Address,
                Alias = Alias,
                Note = Note,
                Enabled = Enabled
            };
        }
    }

    /// <summary> Recipients of the messages sent when an event begins and when it expires. </summary>
    public class MsgRecipients
    {
        public List<MsgRecipient> SendOnBeginning { get; private set; }
        public List<MsgRecipient> SendOnExpiration { get; private set; }
        /// <summary>
        /// False by default; AlarmMultilogger turns it on for channel alarms, other users of this
        /// class must set it themselves.
        /// </summary>
        public bool SendOnExpirationIsUsed { get; set; }
        public string MessageOnBeginning { get; set; }
        public string MessageOnExpiration { get; set; }

        /// <summary>
        /// Both lists and both messages start empty, never null, and the lists cannot be replaced.
        /// </summary>
        public MsgRecipients()
        {
            SendOnBeginning = new List<MsgRecipient>();
            SendOnExpiration = new List<MsgRecipient>();
            MessageOnBeginning = string.Empty;
            MessageOnExpiration = string.Empty;
        }
    }

    /// <summary> Two point user calibration of a channel. </summary>
    public class UserCalibration
    {
        public bool Enabled { get; set; }
        public float PointASource { get; set; }
        public float PointBSource { get; set; }
        public float PointATarget { get; set; }
        public float PointBTarget { get; set; }
    }

    /// <summary> Recalculation of a computed channel from channels X and Y. </summary>
    public class Recalculation
    {
        public bool Enabled { get; set; }
        public float KoeficientA { get; set; }
        public float KoeficientB { get; set; }
        public float KoeficientC { get; set; }
        public byte ChannelX { get; set; }
        public byte ChannelY { get; set; }
        public byte Formula { get; set; }
    }

    /// <summary> Service (factory) adjustment of a channel: two points and the calibration constants. </summary>
    public class ServiceAdjustment
    {
        public float PointAValue { get; set; }
        public float PointBValue { get; set; }
        public float PointAADC { get; set; }
        public float PointBADC { get; set; }
        public float CalibConstK { get; set; }
        public float CalibConstQ { get; set; }
    }

    /// <summary> Alarm limits of a channel of the RS loggers and Commeters. </summary>
    public class ChannelAlarmLimits
    {
        public bool Enabled { get; set; }
        public double LimitUpper { get; set; }
        public double LimitBottom { get; set; }
    }

    /// <summary> Service calibration of a channel of the RS loggers and Commeters. </summary>
    public class ServiceCalibration
    {
        public double ConstK { get; set; }
        public double ConstQ { get; set; }
        public double PointBottom { get; set; }
        public double PointUpper { get; set; }
        public int ADCForBottomPoint { get; set; }
        public int ADCForUpperPoint { get; set; }
        public int ADCReferenceForBottomPoint { get; set; }
        public int ADCReferenceForUpperPoint { get; set; }
    }

    /// <summary> Password protection of the RS loggers and Commeters. </summary>
    public class PasswordSecurity
    {
        /// <summary>
        /// PasswordHash always has this length; its setter is private, so callers write into the
        /// array instead of assigning a new one.
        /// </summary>
        public const int PASSWORD_HASH_LENGTH = 16;

        public bool Enabled { get; set; }
        public byte[] PasswordHash { get; private set; }

        public PasswordSecurity()
        {
            PasswordHash = new byte[PASSWORD_HASH_LENGTH];
        }
    }
}
