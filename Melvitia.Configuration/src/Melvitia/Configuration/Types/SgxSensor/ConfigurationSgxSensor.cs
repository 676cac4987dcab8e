/*
 * Holds the settings of an SGX sensor: global fields, a thermocouple type code with a letter form,
 * and a list of channels that each start with two alarms. SgxSensorChannelHelper turns a device
 * kind and channel number into a channel type through a fixed table. It then turns the type into
 * the integer multiplier of the device values, and the multiplier into a count of decimal places.
 * Channels and alarms derive their multiplier in their constructors, so a channel's alarms keep
 * the multiplier of the type the channel had when it was created.
 */
using System;
using System.Collections.Generic;
using Melvitia.Types;

namespace Melvitia.Configuration.Types.SgxSensor
{
    /// <summary>
    /// Configuration of an SGX (Sigfox) sensor: global fields and up to 4 channels.
    /// </summary>
    public class ConfigurationSgxSensor : Configuration
    {
        private const string THERMOCOUPLE_TYPES = "KJTNERSB";

        public byte CustomerID { get; set; }
        public SgxSensorZoneEnum Zone { get; set; }
        public byte ProbePressureVersion { get; set; }
        public SgxSensorCO2SensorTypeEnum ProbeCO2Version { get; set; }
        public SerialNumberType BoardSN { get; private set; }
        public uint SigfoxModulID { get; set; }
        public short PressureCorrection { get; set; }
        public RecordModeEnum RecordMode { get; set; }
        public SgxSensorMeasurementIntervalEnum MeasInterval { get; set; }
        public bool MsgSendingEnabled { get; set; }
        public bool RemoteSettingsEnabled { get; set; }
        public bool TCCompOFF { get; set; }
        public byte TransmitterPerformance { get; set; }
        public byte MsgSendingInterval { get; set; }

        /// <summary> Thermocouple type code (0 = K, 1 = J, 2 = T, 3 = N, 4 = E, 5 = R, 6 = S, 7 = B). </summary>
        public byte TCType { get; set; }

        public string TCTypeStr
        {
            // The code indexes the eight-letter thermocouple list, so TCType 2 gives "T". A code
            // of 8 or more has no letter and is shown as its number, so 9 gives "9".
            get { return TCType < THERMOCOUPLE_TYPES.Length ? THERMOCOUPLE_TYPES.Substring(TCType, 1) : TCType.ToString(); }
        }

        public List<ChannelSgxSensor> Channels { get; private set; }

        public ConfigurationSgxSensor()
        {
            BoardSN = new SerialNumberType();
            Channels = new List<ChannelSgxSensor>();
        }
    }

    public class ChannelSgxSensor
    {
        public byte Number { get; set; }
        public SgxSensorChannelTypeEnum Type { get; set; }
        public bool Recording { get; set; }
        public string ThermocoupleType { get; set; }

        /// <summary> Multiplier of the integer values in the device (10 = one decimal place). </summary>
        public int DataFormat { get; set; }
        public byte Decimals { get; set; }
        public byte BinarStateLo { get; set; }
        public byte BinarStateHi { get; set; }
        public BinaryInputTypeEnum BinaryInputType { get; set; }
        public bool SuppressInputChangesSending { get; set; }
        public CableCorrectionModeEnum CableCorrectionMode { get; set; }
        public CableCorrectionProbeEnum CableCorrectionProbeID { get; set; }
        public float CableResistance { get; set; }
        public byte CableLength { get; set; }
        public float CableCross { get; set; }
        public ServiceAdjustment ServiceAdjustment { get; private set; }
        public AlarmSgxSensor[] Alarms { get; private set; }

        public bool IsBinar
        {
            get { return Type == SgxSensorChannelTypeEnum.chanBinary; }
        }

        public ChannelSgxSensor()
        {
            DataFormat = 1;
            ThermocoupleType = string.Empty;
            ServiceAdjustment = new ServiceAdjustment();
            // Type is still chanNone (0) here, so both alarms get DataFormat 1 from the default
            // branch of GetChannelValuesFormat. The null configuration is not read by the alarm
            // constructor.
            Alarms = new AlarmSgxSensor[] { new AlarmSgxSensor(null, Type), new AlarmSgxSensor(null, Type) };
        }
    }

    public class AlarmSgxSensor
    {
        public bool Enabled { get; set; }
        public AlarmDirectionEnum Direction { get; set; }
        public float Limit { get; set; }
        public byte Hysteresis { get; set; }
        public byte Delay { get; set; }
        public int DataFormat { get; set; }

        public AlarmSgxSensor(ConfigurationSgxSensor aConfiguration, SgxSensorChannelTypeEnum aChannelType)
        {
            DataFormat = SgxSensorChannelHelper.GetChannelValuesFormat(aChannelType);
        }
    }

    /// <summary> Channel types of the SGX sensors by device kind. </summary>
    public static class SgxSensorChannelHelper
    {
        /// <summary>
        /// Device kinds are numbered from this base, so a kind of 4869 is device kind 5.
        /// </summary>
        public const int KIND_BASE = 4864;

        /// <summary>
        /// Short aliases for enum members, used only to keep the rows of the channel table below
        /// compact.
        /// </summary>
        private const SgxSensorChannelTypeEnum N = SgxSensorChannelTypeEnum.chanNone;
        private const SgxSensorChannelTypeEnum T = SgxSensorChannelTypeEnum.chanTemperature;
        private const SgxSensorChannelTypeEnum RH = SgxSensorChannelTypeEnum.chanHumidity;
        private const SgxSensorChannelTypeEnum DP = SgxSensorChannelTypeEnum.chanDewPoint;
        private const SgxSensorChannelTypeEnum P = SgxSensorChannelTypeEnum.chanPressure;
        private const SgxSensorChannelTypeEnum CO2 = SgxSensorChannelTypeEnum.chanCO2;

        // channels 1-4 of each device kind (DevKind = Kind - KIND_BASE)
        private static readonly Dictionary<int, SgxSensorChannelTypeEnum[]> channelTypes = new Dictionary<int, SgxSensorChannelTypeEnum[]>
        {
            { 1, new[] { T, N, N, N } },
            { 2, new[] { T, T, T, T } },
            { 3, new[] { T, RH, N, DP } },
            { 4, new[] { T, RH, N, DP } },
            { 5, new[] { T, RH, CO2, DP } },
            { 7, new[] { T, RH, P, DP } },
            { 9, new[] { T, RH, P, DP } },
            { 10, new[] { T, N, N, N } },
            { 11, new[] { T, SgxSensorChannelTypeEnum.chanBinary, SgxSensorChannelTypeEnum.chanBinary, N } },
            { 12, new[] { T, T, T, N } },
            { 13, new[] { CO2, T, N, N } },
            { 14, new[] { CO2, T, P, N } },
            { 15, new[] { T, T, T, T } },
            { 16, new[] { SgxSensorChannelTypeEnum.chanMessageCount, SgxSensorChannelTypeEnum.chanMessageNo, N, N } },
            { 17, new[] { T, N, N, N } },
            { 18, new[] { T, RH, N, DP } },
            { 19, new[] { T, RH, N, DP } },
            { 20, new[] { T, T, T, N } },
            { 21, new[] { T, SgxSensorChannelTypeEnum.chanVoltage, N, N } },
            { 23, new[] { SgxSensorChannelTypeEnum.chanTemperatureTC, SgxSensorChannelTypeEnum.chanTemperatureTC, SgxSensorChannelTypeEnum.chanTemperatureTC, T } },
            { 25, new[] { SgxSensorChannelTypeEnum.chanGeneralCountModifier, SgxSensorChannelTypeEnum.chanPulseCountModifier, T, SgxSensorChannelTypeEnum.chanImpulseCountModifier } },
        };

        /// <summary> Type of channel aChannelNumber (1-4) of the device kind aKind (KIND_BASE + DevKind). </summary>
        public static SgxSensorChannelTypeEnum GetChannelType(int aKind, int aChannelNumber)
        {
            SgxSensorChannelTypeEnum[] types;
            // TryGetValue runs first, so types is set before types.Length is read, and when the
            // kind is missing the || short-circuits. Kinds absent from the table, such as device
            // kinds 6, 8, 22, 24 or anything above 25, give chanNone. So do channel numbers
            // outside 1 to the row length.
            if (!channelTypes.TryGetValue(aKind - KIND_BASE, out types) || aChannelNumber < 1 || aChannelNumber > types.Length)
            {
                return SgxSensorChannelTypeEnum.chanNone;
            }
            // Channels are 1-based. For kind 4869 (device kind 5), channel 3 reads index 2 of { T,
            // RH, CO2, DP } and returns chanCO2.
            return types[aChannelNumber - 1];
        }

        /// <summary> Multiplier of the integer values the device sends for the channel type. </summary>
        public static int GetChannelValuesFormat(SgxSensorChannelTypeEnum aType)
        {
            switch (aType)
            {
                // Temperature, humidity, dew point, pressure and thermocouple values carry one
                // decimal place (x10) and voltage carries three (x1000). CO2, binary, count and
                // message channels and chanNone stay plain integers.
                case SgxSensorChannelTypeEnum.chanTemperature:
                case SgxSensorChannelTypeEnum.chanHumidity:
                case SgxSensorChannelTypeEnum.chanDewPoint:
                case SgxSensorChannelTypeEnum.chanPressure:
                case SgxSensorChannelTypeEnum.chanTemperatureTC:
                    return 10;
                case SgxSensorChannelTypeEnum.chanVoltage:
                    return 1000;
                default:
                    return 1;
            }
        }

        /// <summary> Decimal places of a value with the given multiplier (1 = 0, 10 = 1, 100 = 2 ...). </summary>
        public static byte GetChannelDecimals(int aDataFormat)
        {
            byte decimals = 0;
            // Divides by 10 while the value is at least 10 and counts the steps. So 10 gives 1,
            // 1000 gives 3, and 250 gives 2 (250, then 25, stopping at 2); anything below 10,
            // including 0 or a negative value, gives 0.
            for (int format = aDataFormat; format >= 10; format /= 10)
            {
                decimals++;
            }
            return decimals;
        }
    }

    public enum SgxSensorChannelTypeEnum
    {
        /// <summary>
        /// Members take the implicit values 0 to 13 in declaration order, and chanNone is 0, the
        /// default of a new channel's Type.
        /// </summary>
        chanNone,
        chanTemperature,
        chanHumidity,
        chanDewPoint,
        chanPressure,
        chanCO2,
        chanBinary,
        chanVoltage,
        chanTemperatureTC,
        chanPulseCountModifier,
        chanImpulseCountModifier,
        chanGeneralCountModifier,
        chanMessageCount,
        chanMessageNo
    }

    public enum SgxSensorZoneEnum
    {
        Normal = 0,
        Cold = 1
    }

    /// <summary> CO2 probe version byte: 0 = none, other = a live sensor. </summary>
    public enum SgxSensorCO2SensorTypeEnum
    {
        none = 0,
        live = 1
    }

    public enum SgxSensorMeasurementIntervalEnum
    {
        t30s = 0,
        t10s = 1
    }

    public enum RecordModeEnum
    {
        /// <summary>
        /// This RecordModeEnum, and the AlarmDirectionEnum, BinaryInputTypeEnum and cable enums
        /// below, belong to the SgxSensor namespace. They are different types from the LoRa and
        /// Multilogger types with the same names.
        /// </summary>
        rmIntelligent = 0,
        rmContinuous = 1
    }

    public enum AlarmDirectionEnum
    {
        Down = 0,
        Up = 1
    }

    public enum BinaryInputTypeEnum
    {
        Second = 0,
        First = 1
    }

    public enum CableCorrectionModeEnum
    {
        /// <summary>
        /// ccmNone is 0, so a new channel's CableCorrectionMode starts as no cable correction.
        /// </summary>
        ccmNone,
        ccmVariable,
        ccmProbe
    }

    /// <summary> Identifier of a standard probe whose cable resistance is known (1 - 0xEF). </summary>
    public enum CableCorrectionProbeEnum
    {
        P10 = 1
    }
}
