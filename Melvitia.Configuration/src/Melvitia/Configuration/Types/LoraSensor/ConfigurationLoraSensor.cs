/*
 * Holds the settings of a LoRa sensor as plain mutable objects: a configuration owns a list of
 * channels, and each channel starts with two alarms. LoraSensorChannelHelper maps a device kind
 * and a channel number to a channel type through the LoraSensorConsts device specifications. It
 * then maps that type to the integer multiplier of the device values, and the multiplier to a
 * count of decimal places. Channels and alarms work out their multiplier once, in their
 * constructors, so changing a channel's Type later leaves its alarms' DataFormat as it was.
 */
using System;
using System.Collections.Generic;
using CalleLia.Consts;
using Melvitia.Types;

namespace Melvitia.Configuration.Types.LoraSensor
{
    /// <summary>
    /// Configuration of a LoRa sensor, filled from LoraSensorDeviceConfModel.
    /// </summary>
    public class ConfigurationLoraSensor : Configuration
    {
        public byte CustomerID { get; set; }
        public byte ProbePressureVersion { get; set; }
        public LoraSensorCO2SensorTypeEnum ProbeCO2Version { get; set; }
        public SerialNumberType BoardSN { get; private set; }
        public short PressureCorrection { get; set; }
        public RecordModeEnum RecordMode { get; set; }
        public LoraSensorMeasurementIntervalEnum MeasInterval { get; set; }
        public bool MsgSendingEnabled { get; set; }
        public bool RemoteSettingsEnabled { get; set; }
        public bool TCCompOFF { get; set; }
        public byte MsgSendingInterval { get; set; }
        public List<ChannelLoraSensor> Channels { get; private set; }

        public ConfigurationLoraSensor()
        {
            // BoardSN and Channels have private setters, so these instances stay with the
            // configuration for its whole life and callers fill them in place.
            BoardSN = new SerialNumberType();
            Channels = new List<ChannelLoraSensor>();
        }
    }

    public class ChannelLoraSensor
    {
        public byte Number { get; set; }
        public LoraSensorChannelTypeEnum Type { get; set; }
        public bool Recording { get; set; }

        /// <summary> Multiplier of the integer values in the device (10 = one decimal place). </summary>
        public int DataFormat { get; set; }
        public byte Decimals { get; set; }
        public BinaryInputTypeEnum BinaryInputType { get; set; }
        public int BinarStateLo { get; set; }
        public int BinarStateHi { get; set; }
        public bool SuppressInputChangesSending { get; set; }
        public CableCorrectionModeEnum CableCorrectionMode { get; set; }
        public CableCorrectionProbeEnum CableCorrectionProbeID { get; set; }
        public float CableResistance { get; set; }
        public byte CableLength { get; set; }
        public float CableCross { get; set; }
        public AlarmLoraSensor[] Alarms { get; private set; }

        public ChannelLoraSensor()
        {
            DataFormat = 1;
            // Type still holds its default value here, which is temperatureTInt (0, because
            // NoSensor is -1). Both alarms therefore get the multiplier from the default branch of
            // GetChannelValuesFormat, not 1. The configuration argument is passed as null.
            Alarms = new AlarmLoraSensor[] { new AlarmLoraSensor(null, Type), new AlarmLoraSensor(null, Type) };
        }
    }

    public class AlarmLoraSensor
    {
        public bool Enabled { get; set; }
        public AlarmDirectionEnum Direction { get; set; }
        public float Limit { get; set; }
        public byte Hysteresis { get; set; }
        public byte Delay { get; set; }
        public int DataFormat { get; set; }

        public AlarmLoraSensor(ConfigurationLoraSensor aConfiguration, LoraSensorChannelTypeEnum aChannelType)
        {
            // Only the channel type feeds DataFormat; the configuration argument is not read.
            DataFormat = LoraSensorChannelHelper.GetChannelValuesFormat(aChannelType);
        }
    }

    /// <summary> Channel types of the LoRa sensors by device kind (from LoraSensorConsts). </summary>
    public static class LoraSensorChannelHelper
    {
        public const int KIND_BASE = 5120;

        /// <summary> Type of channel aChannelNumber of the device kind aKind (KIND_BASE + DevKind). </summary>
        public static LoraSensorChannelTypeEnum GetChannelType(int aKind, byte aChannelNumber)
        {
            // Device kinds are offset by KIND_BASE, so a kind of 5123 gives devKind 3.
            int devKind = aKind - KIND_BASE;
            // The range test runs before the byte casts, so a kind such as KIND_BASE + 256 is
            // rejected instead of wrapping to devKind 0. Kinds below KIND_BASE give a negative
            // devKind and are rejected as well.
            if (devKind < 0 || devKind > byte.MaxValue || !LoraSensorConsts.devSpecs.ContainsKey((byte)devKind))
            {
                return LoraSensorChannelTypeEnum.NoSensor;
            }
            LoraSensorConsts.DevSpec devSpec = LoraSensorConsts.GetDevSpec((byte)devKind);
            // A known device kind that lacks this channel number also yields NoSensor.
            if (!devSpec.HasChannel(aChannelNumber))
            {
                return LoraSensorChannelTypeEnum.NoSensor;
            }
            // The library channel type is converted through its integer value, which relies on
            // LoraSensorChannelTypeEnum using the same numbers for the same types.
            return (LoraSensorChannelTypeEnum)(int)devSpec.GetChSpec(aChannelNumber).ChannelType;
        }

        /// <summary> Multiplier of the integer values the device sends for the channel type. </summary>
        public static int GetChannelValuesFormat(LoraSensorChannelTypeEnum aType)
        {
            switch (aType)
            {
                // Only NoSensor and co2Int use a multiplier of 1. Every other type, including any
                // value outside the named members, falls through to COR_PRESS_KOEF.
                case LoraSensorChannelTypeEnum.NoSensor:
                case LoraSensorChannelTypeEnum.co2Int:
                    return 1;
                default:
                    return LoraSensorConsts.COR_PRESS_KOEF;
            }
        }

        /// <summary> Decimal places of a value with the given multiplier (1 = 0, 10 = 1, 100 = 2 ...). </summary>
        public static byte GetChannelDecimals(int aDataFormat)
        {
            byte decimals = 0;
            // Counts how many times the multiplier can be divided by 10 while it stays at least
            // 10. For example, 1000 steps to 100, then 10, and stops at 1, giving 3. A value that
            // is not a power of ten rounds down, so 50 gives 1, and 0 or a negative value gives 0.
            for (int format = aDataFormat; format >= 10; format /= 10)
            {
                decimals++;
            }
            return decimals;
        }
    }

    /// <summary> Channel type; the values follow LoraSensorConsts.ChannelTypeEnum. </summary>
    public enum LoraSensorChannelTypeEnum
    {
        /// <summary>
        /// Because NoSensor is -1, the default value of a field of this type is temperatureTInt,
        /// not NoSensor.
        /// </summary>
        NoSensor = -1,
        temperatureTInt = 0,
        temperatureTExtDigi = 1,
        temperatureTExtPt1000 = 2,
        humidityRHInt = 3,
        humidityRHExtDigi = 4,
        dewpoint = 5,
        pressure = 6,
        co2Int = 7
    }

    public enum LoraSensorCO2SensorTypeEnum
    {
        Unavailable = 0,
        Sensor1 = 1,
        Sensor2 = 2
    }

    public enum LoraSensorMeasurementIntervalEnum
    {
        OneMin
    }

    public enum RecordModeEnum
    {
        Continual
    }

    public enum AlarmDirectionEnum
    {
        Narrowout = 0,
        Wideout = 1
    }

    public enum BinaryInputTypeEnum
    {
        Switch
    }

    public enum CableCorrectionModeEnum
    {
        Own,
        OneWire,
        StandardProbe
    }

    /// <summary> Identifier of a standard Pt1000 probe whose cable resistance is known (1 - 0xEF). </summary>
    public enum CableCorrectionProbeEnum
    {
        P10 = 1
    }
}
