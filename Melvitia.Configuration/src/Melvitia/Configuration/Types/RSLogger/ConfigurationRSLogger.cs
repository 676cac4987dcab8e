/*
 * Holds the settings of an RS-series logger as mutable objects: global switching, battery, record
 * and display options, password security, a list of channels and an ADC linearization table. The
 * constructor creates the security object, an empty channel list and a correction array of
 * ADC_LINEARIZATION_CORRECTION_LENGTH entries. Each channel in turn creates its own alarm limits,
 * user calibration and service calibration objects. Properties with private setters keep these
 * objects for the life of their owner, so they are changed in place.
 */
using System;
using System.Collections.Generic;

namespace Melvitia.Configuration.Types.RSLogger
{
    /// <summary>
    /// Configuration of an RS-series logger, converted from and to the structures of the RS logger library.
    /// </summary>
    public class ConfigurationRSLogger : Configuration
    {
        /// <summary>
        /// Fixed size of ADCLinearizationCorrection. The array is allocated once with this length,
        /// and its private setter keeps callers from putting in an array of another length.
        /// </summary>
        public const int ADC_LINEARIZATION_CORRECTION_LENGTH = 8;

        public DateTime ProductionDate { get; set; }
        public bool SwitchedOn { get; set; }
        public bool IsControlledByExternalSignal { get; set; }
        public ExternalSignalPolarityEnum ExternalSignalPolarity { get; set; }
        public bool SwitchOnByMagnet { get; set; }
        public bool SwitchOffByMagnet { get; set; }
        public bool AutoStart { get; set; }
        public DateTime AutoStartTime { get; set; }
        public bool LowPowerConsumption { get; set; }

        public DateTime BatteryDateOfReplace { get; set; }
        public int BatteryCapacityNominal { get; set; }
        public int BatteryCapacityActual { get; set; }
        public int BatteryCapacityActualPercent { get; set; }
        public double BatteryCalibrationConstant { get; set; }
        public int BatteryCyclesCount { get; set; }

        public RecordTypeRSLoggerEnum RecordMode { get; set; }
        public int RecordInterval { get; set; }
        public RecordWriteMethodEnum RecordWriteMethod { get; set; }
        public bool CounterOverflowEnabled { get; set; }
        public bool CounterAsIncrement { get; set; }

        public bool DisplayIsSwitchedOn { get; set; }
        public bool PermanentAlarmIndication { get; set; }
        public bool ShowMinMax { get; set; }
        public bool MinMaxResetByMagnet { get; set; }
        public bool ShowDewPoint { get; set; }
        public bool ShowDifference { get; set; }
        public bool ShowBinChannels { get; set; }
        public bool ShowVoltageChannels { get; set; }

        public PasswordSecurity Security { get; private set; }
        public List<ChannelRSLogger> Channels { get; private set; }

        /// <summary> Increased ADC resolution and its correction table. </summary>
        public bool ADCLinearization { get; set; }
        public int[] ADCLinearizationCorrection { get; private set; }

        public ConfigurationRSLogger()
        {
            Security = new PasswordSecurity();
            Channels = new List<ChannelRSLogger>();
            // The correction values start at 0 until they are filled; the ADCLinearization flag is
            // a separate setting and defaults to false.
            ADCLinearizationCorrection = new int[ADC_LINEARIZATION_CORRECTION_LENGTH];
        }
    }

    public class ChannelRSLogger
    {
        public byte Number { get; set; }
        public string Description { get; set; }
        public InputTypeEnum InputType { get; set; }
        public byte Decimals { get; set; }
        public string PhysicalUnit { get; set; }
        public bool Recording { get; set; }
        public bool ExternalProbe { get; set; }
        public bool CanSwitchedOff { get; set; }
        public string BinarStateOnDescription { get; set; }
        public string BinarStateOffDescription { get; set; }
        public ChannelAlarmLimits Alarm { get; private set; }
        public UserCalibration UserCalibration { get; private set; }
        public double UserCalibration_K { get; set; }
        public double CableLenCorrectionValueQ { get; set; }
        public double Calibration_K { get; set; }
        public double Calibration_Q { get; set; }
        public ServiceCalibration ServiceCalibration { get; private set; }

        /// <summary>
        /// The configuration argument is not read. Strings start empty and the alarm, user
        /// calibration and service calibration objects are created, so none of them is null on a
        /// new channel.
        /// </summary>
        public ChannelRSLogger(ConfigurationRSLogger aConfiguration)
        {
            Description = string.Empty;
            PhysicalUnit = string.Empty;
            BinarStateOnDescription = string.Empty;
            BinarStateOffDescription = string.Empty;
            Alarm = new ChannelAlarmLimits();
            UserCalibration = new UserCalibration();
            ServiceCalibration = new ServiceCalibration();
        }
    }

    /// <summary> Channel type code of the RS logger library (ChanType). </summary>
    public enum InputTypeEnum
    {
        /// <summary>
        /// Codes start at 1, so the default value 0 of a new channel's InputType matches no named
        /// member until it is set.
        /// </summary>
        Pt100 = 1,
        d1_ON = 2,
        support_d1_count = 3,
        support_d2_count = 4,
        diff = 5,
        d1_count_diff = 6,
        d2_count_diff = 7,
        dewpoint = 8
    }

    public enum RecordTypeRSLoggerEnum
    {
        /// <summary>
        /// With no explicit values, SetPoint is 0 and MinimumMaximumMean is 1; Falling and Rising
        /// below likewise take 0 and 1.
        /// </summary>
        SetPoint,
        MinimumMaximumMean
    }

    public enum ExternalSignalPolarityEnum
    {
        Falling,
        Rising
    }
}
