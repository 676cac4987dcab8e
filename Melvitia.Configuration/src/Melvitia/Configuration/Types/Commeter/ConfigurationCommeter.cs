using System;
using System.Collections.Generic;

namespace Melvitia.Configuration.Types.Commeter
{
    /// <summary>
    /// Configuration of a Commeter, converted from and to the structures of the Commeter D library.
    /// </summary>
    public class ConfigurationCommeter : Configuration
    {
        public DateTime ProductionDate { get; set; }
        public bool Recording { get; set; }
        public RecordTypeCommeterEnum RecordMode { get; set; }
        public int RecordInterval { get; set; }
        /// <summary>
        /// Inside this namespace RecordWriteMethodEnum is the one declared below, not
        /// Melvitia.Configuration.Types.RecordWriteMethodEnum; the two are distinct types and
        /// values pass between them only by cast.
        /// </summary>
        public RecordWriteMethodEnum RecordWriteMethod { get; set; }
        public PasswordSecurity Security { get; private set; }
        public List<ChannelCommeter> Channels { get; private set; }
        public bool TempDiffAvailable { get; set; }
        public bool DewPointAvailable { get; set; }
        public double PressureOffset { get; set; }
        public CommeterTemperatureProbeTypeEnum TemperatureInputsType { get; set; }

        public ConfigurationCommeter()
        {
            // Security and Channels are created here and have private setters, so they are never
            // null; callers fill them in place rather than replace them.
            Security = new PasswordSecurity();
            Channels = new List<ChannelCommeter>();
        }
    }

    /// <summary>
    /// One channel of a Commeter; Description and PhysicalUnit start empty rather than null, and
    /// Alarm and ServiceCalibration always exist.
    /// </summary>
    public class ChannelCommeter
    {
        public byte Number { get; set; }
        public string Description { get; set; }
        public InputTypeEnum InputType { get; set; }
        public byte Decimals { get; set; }
        public string PhysicalUnit { get; set; }
        public bool Recording { get; set; }
        public bool CanSwitchedOff { get; set; }
        public ChannelAlarmLimits Alarm { get; private set; }
        public ServiceCalibration ServiceCalibration { get; private set; }

        public ChannelCommeter(ConfigurationCommeter aConfiguration)
        {
            Description = string.Empty;
            PhysicalUnit = string.Empty;
            Alarm = new ChannelAlarmLimits();
            ServiceCalibration = new ServiceCalibration();
        }
    }

    /// <summary> Record mode; the device reports it as Dn (continual) or Ssd (manual, single shots). </summary>
    public enum RecordTypeCommeterEnum
    {
        Continual = 0,
        Manual = 1,
        /// <summary>
        /// Dn and Ssd share the numbers of Continual and Manual, so parsing either name gives the
        /// same value, while ToString of such a value may return either name.
        /// </summary>
        Dn = Continual,
        Ssd = Manual
    }

    /// <summary> Write method of the record memory. </summary>
    public enum RecordWriteMethodEnum
    {
        Linear,
        Cyclic
    }

    /// <summary> Channel type code of the Commeter D library (ChanType 1-5). </summary>
    public enum InputTypeEnum
    {
        Temperature = 1,
        DewPoint = 2,
        TempDif = 3
    }

    /// <summary> Temperature inputs: internal sensor (0) or external probes. </summary>
    public enum CommeterTemperatureProbeTypeEnum
    {
        Internal = 0,
        External = 1
    }
}
