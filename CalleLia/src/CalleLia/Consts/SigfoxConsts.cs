/*
 * Static catalogue of device models keyed by a one-byte kind, each with per-channel specs
 * (quantity, scaling factor, decimal places, unit, display range, binary labels), plus helpers
 * that build localized option lists and alarm-hysteresis labels. Callers look up a DevSpec through
 * GetDevSpec, then a ChannelSpec through GetChSpec or ChSpecs, and use its scaling and flags to
 * interpret or present values. DevSpec answers capability questions (pressure, CO2, user
 * recalculation) by scanning its channel dictionary on every call. GetAlarmHysteresis turns a
 * fixed table of 32 raw steps into formatted strings using a channel's HysteresisKoef and decimal
 * places, optionally scaled by a user recalculation factor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using CalleLia.Resources;

namespace CalleLia.Consts
{
    //// general stuff /////
    public   static class SigfoxConsts
    {
        // single device model/kind specification
        public class DevSpec
        {
            public string Model { get; private set; }
            public byte Kind { get; private set; }
            /// <summary>
            /// Channel number to spec. It is the dictionary handed to the constructor, not a copy,
            /// so later changes to the caller's dictionary show up here. Channel numbers need not
            /// be contiguous: W3810 has channels 1, 2 and 4.
            /// </summary>
            Dictionary<byte, ChannelSpec> chSpecs { get; set; }
            /// <summary>
            /// Live view of the dictionary values, in the dictionary's own enumeration order, not
            /// sorted by channel number.
            /// </summary>
            public ICollection<ChannelSpec> ChSpecs { get { return chSpecs.Values; } }
            /// <summary>
            /// Returns the spec for a channel number and throws ArgumentException naming the number
            /// when the device has no such channel, so call HasChannel first when absence is a
            /// normal case.
            /// </summary>
            public ChannelSpec GetChSpec(byte chNum)
            {
                if (!chSpecs.ContainsKey(chNum))
                { throw new ArgumentException(String.Format("{0}.{1} Unknown chNum ({2})", nameof(DevSpec), nameof(GetChSpec), chNum)); }
                return chSpecs[chNum];
            }
            /// <summary>
            /// Non-throwing check that pairs with GetChSpec.
            /// </summary>
            public bool HasChannel(byte chNum) {
                return chSpecs.ContainsKey(chNum);
            }

            /// <summary>
            /// True when at least one channel's quantity is press; false when the channel
            /// dictionary is null. Recomputed by scanning all channels on every read.
            /// </summary>
            public bool HasPress
            {
                get
                {
                    bool result = false;
                    if (chSpecs != null)
                    {
                        result = chSpecs.Count(ch => ch.Value.IsPress) > 0;
                    }
                    return result;
                }
            }
            /// <summary>
            /// True only for CO2 devices whose kind is neither 5 nor 13. Checked against the table
            /// below, the CO2 kinds are 5, 13 and 14, so of the listed devices only kind 14 (W8861,
            /// which also has a pressure channel) yields true.
            /// </summary>
            public bool NeedSetAtmPress { get { return HasCO2 && Kind != 5 && 
                            Kind != 13; } }

            /// <summary>
            /// True when any channel's quantity is co2; false for a null dictionary. Like HasPress,
            /// it scans the channels on each read.
            /// </summary>
            public bool HasCO2
            {
                get {
                    bool result = false;
                    if (chSpecs != null)
                    {
                        result = chSpecs.Count(ch => ch.Value.QuantityEnum == SigfoxConsts.QuantityEnum.co2) > 0;
                    }
                    return result;
                }
            }

            /// <summary>
            /// True when at least one channel allows user recalculation, which ChannelSpec limits
            /// to voltage and counter quantities. In the table that means W0870P (voltage) and
            /// W0854P (counters).
            /// </summary>
            public bool SupportsUserCalc
            {
                get {
                    if (chSpecs != null)
                    {
                        return chSpecs.Values.Any(x => x.CanUserRecalculation);
                    }
                    else {
                        return false;
                    }
                }
            }

            /// <summary>
            /// Settable after construction; in the table only kind 25 (W0854P) sets it, through an
            /// object initializer.
            /// </summary>
            public bool IsMsgUp2Type { get; set; }

            /// constructor ///
            public DevSpec(byte kind, string aModel, Dictionary<byte, ChannelSpec> aChSpecs)
            {
                // Stores the kind, model and the caller's channel dictionary as given; nothing
                // checks that the kind matches the key used in devSpecs or that channel keys match
                // each ChannelSpec.ChNum.
                Kind = kind;
                Model = aModel;
                chSpecs = aChSpecs;
            }
        }

        // channel specification
        public class ChannelSpec
        {
            /// <summary>
            /// Channel number as set by the constructor; within the table it always equals the
            /// dictionary key the spec is stored under.
            /// </summary>
            public byte ChNum { get; private set;  }
            public bool IsBin { get; private set; }
            public SigfoxConsts.QuantityEnum QuantityEnum { get; private set;  }
            /// <summary>
            /// Scaling factor paired with DecimalPlaces: 10 with 1 place, 1 with 0 places, 1000
            /// with 3 places in most rows; W0854P counters pair 1 with 1 place.
            /// </summary>
            public int Koef { get; private set; }
            /// <summary>
            /// Divisor used for alarm hysteresis labels. When the constructor gets no explicit
            /// value it falls back to Koef, so only W0870P voltage differs (Koef 1000,
            /// HysteresisKoef 100).
            /// </summary>
            public int HysteresisKoef { get; private set; }
            public int DecimalPlaces { get; private set; }
            public bool IsPress { get { return QuantityEnum == SigfoxConsts.QuantityEnum.press; } }
            public bool IsCounter { get { return QuantityEnum == SigfoxConsts.QuantityEnum.counter; } }
            public string Unit { get; private set; }
            public string Quantity { get; private set; }
            public string Bin0Desc { get; private set; }
            public string Bin1Desc { get; private set; }
            public int Min { get; private set; }
            /// <summary>
            /// The constructor always assigns Max from its argument, so the initializer value is
            /// replaced for every spec built through it.
            /// </summary>
            public int Max { get; private set; } = 100;
            /// <summary>
            /// Set through object initializers in the table, never by the constructor. Of the
            /// listed devices only W0854P channel 1 sets it, and only W0854P channel 2 sets
            /// IsRelativeCounter.
            /// </summary>
            public bool IsAbsCounter { get; set; }
            public bool IsRelativeCounter { get; set; }
            /// <summary>
            /// Limits user recalculation to voltage and counter quantities;
            /// DevSpec.SupportsUserCalc aggregates this flag over all channels.
            /// </summary>
            public bool CanUserRecalculation
            {
                get
                {
                    return (QuantityEnum == SigfoxConsts.QuantityEnum.voltage || QuantityEnum == SigfoxConsts.QuantityEnum.counter);
                }
            }
            /// <summary>
            /// Defaults to true; W0854P channels 1 and 4 switch it off through their object
            /// initializers.
            /// </summary>
            public bool HasAlarm { get; set; } = true;
            /// <summary>
            /// Concatenates the enum name and the channel number, for example relHum on channel 2
            /// gives relHum2 and co2 on channel 3 gives co23.
            /// </summary>
            public string ChannelIdxName { get { return QuantityEnum.ToString() + ChNum.ToString(); } }

            /// constructor ///
            public ChannelSpec(byte aChNum, bool aIsBin, SigfoxConsts.QuantityEnum aQuantityEnum, int aKoef, int aDecimalPlaces, string aQuantity, string aUnit,
                                string aBin0Desc, string aBin1Desc, int aMin, int aMax, int? hysteresisKoef = null)
            {
                ChNum = aChNum;
                IsBin = aIsBin;
                QuantityEnum = aQuantityEnum;
                Koef = aKoef;
                // A null hysteresisKoef means hysteresis labels are scaled the same way as the
                // channel's values.
                HysteresisKoef = hysteresisKoef ?? aKoef;
                DecimalPlaces = aDecimalPlaces;
                Unit = aUnit;
                Quantity = aQuantity;
                Bin0Desc = aBin0Desc;
                Bin1Desc = aBin1Desc;
                Min = aMin;
                Max = aMax;
            }
        }

        /// <summary>
        /// Channel numbers in the table never exceed this count; the highest used is 4.
        /// </summary>
        public const int PHYS_CH_MAX_CNT = 4;
        /// <summary>
        /// These two codes are distinct integers so the two unavailability reasons for counter
        /// values can be told apart.
        /// </summary>
        public const int VALUE_NOT_AVAILABLE_ERROR_CODE_DUE_TO_ABSCOUNTER_ASYNC_SAMLE_RELATIVECOUNTER = 100;
        public const int VALUE_NOT_AVAILABLE_ERROR_CODE_DUE_TO_ABSCOUNTER_UNABLE_TO_SOLVE_OVERFLOW = 101;
        /// <summary>
        /// Equals 16777216, one above 0x00FFFFFF, the Max given to the W0854P relative counter
        /// channel, i.e. the wrap point of a 3-byte counter.
        /// </summary>
        public const uint COUNTER_OVERFLOW_3BYTE_VALUE = 0x01000000;
        public const string QUANTITY_NAME_TEMPERATURE = "Temperature";
        public const string QUANTITY_NAME_RH = "Relative humidity";
        public const string QUANTITY_NAME_DEW_POINT = "Dew point";
        public const string QUANTITY_NAME_CO2 = "CO2 concentration";
        public const string QUANTITY_NAME_ATMOSPHERIC_PRESSURE = "Atmospheric pressure";
        public const string QUANTITY_NAME_BINARY_INPUT = "Binary input";
        public const string QUANTITY_NAME_TEMPERATURE_EXTERNAL = "Temperature external";
        public const string QUANTITY_NAME_TEMPERATURE_INTERNAL = "Temperature internal";
        public const string QUANTITY_NAME_MESSAGE_COUNT = "Message count";
        public const string QUANTITY_NAME_MESSAGE_NUMBER = "Message number";
        public const string QUANTITY_NAME_VOLTAGE = "Voltage";
        public const string QUANTITY_NAME_COUNTER_ABSOLUTE = "Counter absolute";
        public const string QUANTITY_NAME_COUNTER_RELATIVE = "Counter relative";
        public const string QUANTITY_NAME_COUNTER_RELATIVE_MAX = "Counter relative max";
        /// <summary>
        /// Returns the same literal on every read.
        /// </summary>
        public static string SerieCommonModel { get { return "Wx8xx"; } }

        /// <summary>
        /// Members after temp are numbered implicitly from 0, so thermocouple is 9 and counter is
        /// 10; inserting a member in the middle would shift every later numeric value, while
        /// appending at the end keeps them.
        /// </summary>
        public enum QuantityEnum
        {
            temp = 0, 
            relHum, 
            dewPoint, 
            press, 
            co2, 
            bin, 
            messageCount, 
            messageNo, 
            voltage,
            thermocouple,
            counter 
        };

        // device specifications
        public static readonly Dictionary<byte, DevSpec> devSpecs = new Dictionary<byte, DevSpec>
        {
            { 
                1, 
                new DevSpec( 1,
                            "W0810",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 60) }
                            }
                        ) 
            },
            { 
                2, 
                new DevSpec( 2,
                            "W0841",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -200, 260) },
                                {2, new ChannelSpec(2, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -200, 260) },
                                {3, new ChannelSpec(3, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -200, 260) },
                                {4, new ChannelSpec(4, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -200, 260) }
                            }
                        )
            },
            {
                3,
                new DevSpec( 3,
                            "W3810",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 60) },
                                {2, new ChannelSpec(2, false, QuantityEnum.relHum, 10, 1, QUANTITY_NAME_RH, "%RH", "0", "1", 0, 100) },
                                {4, new ChannelSpec(4, false, QuantityEnum.dewPoint, 10, 1, QUANTITY_NAME_DEW_POINT, "°C", "0", "1", -60, 60) }
                            }
                        )
            },
            {
                4,
                new DevSpec( 4,
                            "W3811",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 105) },
                                {2, new ChannelSpec(2, false, QuantityEnum.relHum, 10, 1, QUANTITY_NAME_RH, "%RH", "0", "1", 0, 100) },
                                {4, new ChannelSpec(4, false, QuantityEnum.dewPoint, 10, 1, QUANTITY_NAME_DEW_POINT, "°C", "0", "1", -70, 105) }
                            }
                        )
            },
            {
                5,
                new DevSpec( 5,
                            "W6810",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 60) },
                                {2, new ChannelSpec(2, false, QuantityEnum.relHum, 10, 1, QUANTITY_NAME_RH, "%RH", "0", "1", 0, 100) },
                                {3, new ChannelSpec(3, false, QuantityEnum.co2, 1, 0, QUANTITY_NAME_CO2, "ppm", "0", "1", 0, 5000) },
                                {4, new ChannelSpec(4, false, QuantityEnum.dewPoint, 10, 1, QUANTITY_NAME_DEW_POINT, "°C", "0", "1", -70, 105) }
                            }
                        )
            },
            {
                7,
                new DevSpec( 7,
                            "W7811",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 105) },
                                {2, new ChannelSpec(2, false, QuantityEnum.relHum, 10, 1, QUANTITY_NAME_RH, "%RH", "0", "1", 0, 100) },
                                {3, new ChannelSpec(3, false, QuantityEnum.press, 10, 1, QUANTITY_NAME_ATMOSPHERIC_PRESSURE, "hPa", "0", "1", 400, 1300) },
                                {4, new ChannelSpec(4, false, QuantityEnum.dewPoint, 10, 1, QUANTITY_NAME_DEW_POINT, "°C", "0", "1", -70, 105) }
                            }
                        )
            },
            {
                9,
                new DevSpec( 9,
                            "W7810",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 60) },
                                {2, new ChannelSpec(2, false, QuantityEnum.relHum, 10, 1, QUANTITY_NAME_RH, "%RH", "0", "1", 0, 100) },
                                {3, new ChannelSpec(3, false, QuantityEnum.press, 10, 1, QUANTITY_NAME_ATMOSPHERIC_PRESSURE, "hPa", "0", "1", 400, 1300) },
                                {4, new ChannelSpec(4, false, QuantityEnum.dewPoint, 10, 1, QUANTITY_NAME_DEW_POINT, "°C", "0", "1", -70, 105) }
                            }
                        )
            },
            {
                10,
                new DevSpec( 10,
                            "W0811",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -200, 260) },
                            }
                        )
            },
            {
                11,
                new DevSpec( 11,
                            "W0850",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 60) },
                                {2, new ChannelSpec(2, true, QuantityEnum.bin, 1, 0, QUANTITY_NAME_BINARY_INPUT, "", "state 0", "state 1", 0, 1) },
                                {3, new ChannelSpec(3, true, QuantityEnum.bin, 1, 0, QUANTITY_NAME_BINARY_INPUT, "", "state 0", "state 1", 0, 1) }
                            }
                        )
            },
            {
                12,
                new DevSpec( 12,
                            "W0832",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE_EXTERNAL, "°C", "0", "1", -200, 260) },
                                {2, new ChannelSpec(2, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE_EXTERNAL, "°C", "0", "1", -200, 260) },
                                {3, new ChannelSpec(3, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE_INTERNAL, "°C", "0", "1", -30, 60) }
                            }
                        )
            },
            {
                13,
                new DevSpec( 13,
                            "W8810",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.co2, 1, 0, QUANTITY_NAME_CO2, "ppm", "0", "1", 0, 5000) },
                                { 2, new ChannelSpec (2, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 60) }
                            }
                        )
            },
            {
                14,
                new DevSpec( 14,
                            "W8861",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.co2, 1000, 3, QUANTITY_NAME_CO2, "%", "0", "1", 0, 5) },
                                { 2, new ChannelSpec (2, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 60) },
                                {3, new ChannelSpec(3, false, QuantityEnum.press, 10, 1, QUANTITY_NAME_ATMOSPHERIC_PRESSURE, "hPa", "0", "1", 400, 1300) }
                            }
                        )
            },
            {
                15,
                new DevSpec( 15,
                            "W0841E",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -200, 260) },
                                {2, new ChannelSpec(2, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -200, 260) },
                                {3, new ChannelSpec(3, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -200, 260) },
                                {4, new ChannelSpec(4, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -200, 260) }
                            }
                        )
            },
             {
                16,
                new DevSpec( 16,
                            "W9800",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                { 1, new ChannelSpec(1, false, QuantityEnum.messageCount, 1, 0, QUANTITY_NAME_MESSAGE_COUNT, "x", "0", "1", -5, 5) },
                                { 2, new ChannelSpec(2, false, QuantityEnum.messageNo, 1, 0, QUANTITY_NAME_MESSAGE_NUMBER, "", "0", "1", 1, 5) }
                            }
                        )
            },
            {
                17,
                new DevSpec( 17,
                            "W0810P",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 60) }
                            }
                        )
            },
            {
                18,
                new DevSpec( 18,
                            "W3810P",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 60) },
                                {2, new ChannelSpec(2, false, QuantityEnum.relHum, 10, 1, QUANTITY_NAME_RH, "%RH", "0", "1", 0, 100) },
                                {4, new ChannelSpec(4, false, QuantityEnum.dewPoint, 10, 1, QUANTITY_NAME_DEW_POINT, "°C", "0", "1", -60, 60) }
                            }
                        )
            },
            {
                19,
                new DevSpec( 19,
                            "W3811P",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE, "°C", "0", "1", -30, 105) },
                                {2, new ChannelSpec(2, false, QuantityEnum.relHum, 10, 1, QUANTITY_NAME_RH, "%RH", "0", "1", 0, 100) },
                                {4, new ChannelSpec(4, false, QuantityEnum.dewPoint, 10, 1, QUANTITY_NAME_DEW_POINT, "°C", "0", "1", -70, 105) }
                            }
                        )
            },
            {
                20,
                new DevSpec( 20,
                            "W0832P",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE_EXTERNAL, "°C", "0", "1", -200, 260) },
                                {2, new ChannelSpec(2, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE_EXTERNAL, "°C", "0", "1", -200, 260) },
                                {3, new ChannelSpec(3, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE_INTERNAL, "°C", "0", "1", -30, 60) }
                            }
                        )
            },
            {
                21,
                new DevSpec( 21,
                            "W0870P",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE_INTERNAL, "°C", "0", "1", -90, 260) },
                                { 2, new ChannelSpec (2, false, QuantityEnum.voltage, 1000, 3, QUANTITY_NAME_VOLTAGE, "V", "0", "1", -30, 30,
                                hysteresisKoef: 100) }
                            }
                        )
            },
            {
                23,
                new DevSpec( 23,
                            "W0846",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.thermocouple, 10, 1, QUANTITY_NAME_TEMPERATURE_EXTERNAL, "°C", "0", "1", -200, 1800) },
                                {2, new ChannelSpec(2, false, QuantityEnum.thermocouple, 10, 1, QUANTITY_NAME_TEMPERATURE_EXTERNAL, "°C", "0", "1", -200, 1800) },
                                {3, new ChannelSpec(3, false, QuantityEnum.thermocouple, 10, 1, QUANTITY_NAME_TEMPERATURE_EXTERNAL, "°C", "0", "1", -200, 1800) },
                                {4, new ChannelSpec(4, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE_INTERNAL, "°C", "0", "1", -30, 60) }
                            }
                        )
            },
            {
                25,
                new DevSpec( 25,
                            "W0854P",
                            new Dictionary<byte, ChannelSpec>()
                            {
                                {1, new ChannelSpec(1, false, QuantityEnum.counter, 1, 1, QUANTITY_NAME_COUNTER_ABSOLUTE, "", "0", "1", 0, Int32.MaxValue){IsAbsCounter = true, HasAlarm = false} },
                                {2, new ChannelSpec(2, false, QuantityEnum.counter, 1, 1, QUANTITY_NAME_COUNTER_RELATIVE, "", "0", "1", 0, 0x00FFFFFF){IsRelativeCounter = true} },
                                {3, new ChannelSpec(3, false, QuantityEnum.temp, 10, 1, QUANTITY_NAME_TEMPERATURE_INTERNAL, "°C", "0", "1", -30, 60) },
                                {4, new ChannelSpec(4, false, QuantityEnum.counter, 1, 1, QUANTITY_NAME_COUNTER_RELATIVE_MAX, "", "0", "1", 0, Int32.MaxValue){HasAlarm = false} }
                            }
                        ){IsMsgUp2Type = true }
            }
        };

        /// <summary>
        /// Looks up the devSpecs table, whose keys equal each entry's Kind. Kinds not listed (for
        /// example 6, 8, 22 and 24) throw ArgumentException naming the kind instead of the
        /// KeyNotFoundException a plain indexer would raise.
        /// </summary>
        public static DevSpec GetDevSpec(byte kind)
        {
            if(!devSpecs.ContainsKey(kind))
            { throw new ArgumentException(String.Format("{0}.{1} Unknown kind ({2})", nameof(SigfoxConsts), nameof(GetDevSpec), kind)); }
            return devSpecs[kind];

        }

        /// <summary>
        /// Live view of all table entries, in the dictionary's enumeration order.
        /// </summary>
        public static ICollection<DevSpec> DevSpecs { get { return devSpecs.Values; } }

        /// <summary>
        /// Label table keyed 0 to 25. Keys 0 and 1 also act as the fallbacks used by GetBin0Desc
        /// and GetBin1Desc.
        /// </summary>
        public static readonly Dictionary<Int32, String> BinDescs = new Dictionary<int, string>
        {
            { 0, "ON" },
            { 1, "OFF" },
            { 2, "OPEN" },
            { 3, "CLOSE" },
            { 4, "0" },
            { 5, "1" },
            { 6, "L" },
            { 7, "H" },
            { 8, "Lo" },
            { 9, "Hi" },
            { 10, "RUN" },
            { 11, "STOP" },
            { 12, "HEAT" },
            { 13, "HALT" },
            { 14, "COOL" },
            { 15, "LAMP" },
            { 16, "SPIN" },
            { 17, "AIR" },
            { 18, "FAIL" },
            { 19, "FILL" },
            { 20, "FULL" },
            { 21, "EMPTY" },
            { 22, "DONE" },
            { 23, "TURN" },
            { 24, "DRY" },
            { 25, "ALARM" }
        };

        /// <summary>
        /// Returns the label for index, or the label at key 0 when index is not in BinDescs, so an
        /// out-of-range index such as -1 or 26 gives ON instead of throwing.
        /// </summary>
        public static String GetBin0Desc(Int32 index)
        {
            if(!BinDescs.ContainsKey(index))
            {
                return BinDescs[0];
            }
            return BinDescs[index];
        }
        /// <summary>
        /// Same lookup as GetBin0Desc, but an unknown index falls back to key 1 (OFF), so the two
        /// states get different default labels.
        /// </summary>
        public static String GetBin1Desc(Int32 index)
        {
            if (!BinDescs.ContainsKey(index))
            {
                return BinDescs[1];
            }
            return BinDescs[index];
        }

        /// <summary>
        /// Fixed set of four accepted integers 0 to 3; the array is readonly as a field but its
        /// elements can still be changed.
        /// </summary>
        public static readonly int[] AllowedIntEvalValues = new int[] { 0, 1, 2, 3 };

        /// <summary>
        /// Builds a fresh dictionary on each call, mapping keys 0 to 7 to localized interval texts
        /// from TextToUI for the given culture. ResourceManager.GetString returns null for a
        /// missing resource name, so a missing text shows up as a null value, not an exception.
        /// </summary>
        public static Dictionary<int, string> GetSendingIntervalRanges(CultureInfo ci)
        {
            return new Dictionary<int, string>()
            {
                {0, TextToUI.ResourceManager.GetString("min10",ci)},
                {1, TextToUI.ResourceManager.GetString("min20",ci)},
                {2, TextToUI.ResourceManager.GetString("min30",ci)},
                {3, TextToUI.ResourceManager.GetString("hour1",ci)},
                {4, TextToUI.ResourceManager.GetString("hour3",ci)},
                {5, TextToUI.ResourceManager.GetString("hour6",ci)},
                {6, TextToUI.ResourceManager.GetString("hour12",ci)},
                {7, TextToUI.ResourceManager.GetString("hour24",ci)}
            };
        }

        /// <summary>
        /// Fresh dictionary per call mapping keys 0 to 3 to localized delay texts for the given
        /// culture, looked up the same way as the sending intervals.
        /// </summary>
        public static Dictionary<int, string> GetAlarmDelay(CultureInfo ci)
        {
            return new Dictionary<int, string>()
            {
                {0, TextToUI.ResourceManager.GetString("Immediately",ci)},
                {1, TextToUI.ResourceManager.GetString("min1",ci)},
                {2, TextToUI.ResourceManager.GetString("min5",ci)},
                {3, TextToUI.ResourceManager.GetString("min30",ci)}
            };
        }

        /// <summary>
        /// Builds a label for each of the 32 hysteresis steps. Each raw value is divided by
        /// hysteresisKoef, multiplied by userRecalK when usedUserRecal is set, and formatted with a
        /// fixed number of decimals. Example: Koef 10, 1 decimal place, no recalculation: step 5
        /// (raw 8) gives 0.8 and step 31 (raw 260) gives 26.0.
        /// </summary>
        public static Dictionary<int, string> GetAlarmHysteresis(int hysteresisDecimalPlaces, int hysteresisKoef,
            bool isCounter, bool usedUserRecal, double userRecalK)
        {
            // A private format with a dot separator keeps the labels the same whatever the current
            // culture is.
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";

            // Integer arguments are widened to double before the division, so no integer
            // truncation happens. A hysteresisKoef of 0 would produce infinity or NaN instead of
            // throwing.
            Func<double, int, int, NumberFormatInfo, bool, double, string> hyst = (value, hKoef, hDecimalPlaces, numberFormat, isUsedUR, kUR) =>
            {
                // Division happens before the recalculation factor, matching how the channel
                // scales raw values.
                value = value / hKoef;
                if (isUsedUR)
                {
                    value = kUR * value;
                }
                return value.ToString("f" + hDecimalPlaces, numberFormat);
            };

            // Raw step values keyed by step index 0 to 31, rising from 0 to 260; the keys are
            // passed unchanged into the result.
            Dictionary<int, double> vals = new Dictionary<int, double>()
            {
                {0, 0},
                {1, 2},
                {2, 3},
                {3, 5},
                {4, 6},
                {5, 8},
                {6, 10},
                {7, 12},
                {8, 15},
                {9, 18},
                {10,20},
                {11,25},
                {12,30},
                {13,35},
                {14,40},
                {15,50},
                {16,60},
                {17,70},
                {18,80},
                {19,90},
                {20,100},
                {21,110},
                {22,120},
                {23,130},
                {24,140},
                {25,150},
                {26,160},
                {27,180},
                {28,200},
                {29,220},
                {30,240},
                {31,260}
            };
            
            // Decimal places are adjusted only for counters with recalculation on; for voltage the
            // recalculated value keeps the caller's decimal places.
            if (usedUserRecal)
            {
                var x = userRecalK;
                if (isCounter)
                {
                    // A factor of 1 or more drops the decimals entirely. Example: factor 2 on a
                    // counter with Koef 1 makes step 5 (raw 8) read 16.
                    if (x >= 1)
                    {
                        hysteresisDecimalPlaces = 0;
                    }
                    else
                    {
                        // Starts from at most 4 decimals and lowers this to the largest decimal
                        // scale needed to show 2x, 3x or 5x exactly, where x is the factor.
                        hysteresisDecimalPlaces = 4;
                        // Decimal.GetBits element 3 holds the sign and scale, with the scale in
                        // bits 16 to 23. On a little-endian host, byte 2 of BitConverter.GetBytes
                        // is that scale, i.e. the number of decimal digits of the converted value.
                        // Example: x 0.25 gives 0.5 with scale 1.
                        int y = System.BitConverter.GetBytes(System.Decimal.GetBits((decimal)(2 * x))[3])[2];
                        int z = System.BitConverter.GetBytes(System.Decimal.GetBits((decimal)(3 * x))[3])[2];
                        y = System.Math.Max(y, z);
                        int w = System.BitConverter.GetBytes(System.Decimal.GetBits((decimal)(5 * x))[3])[2];
                        y = System.Math.Max(y, w);
                        // Continuing x 0.25: 3x is 0.75 (scale 2) and 5x is 1.25 (scale 2), so y
                        // is 2 and the labels use 2 decimals; step 5 then reads 8 times 0.25,
                        // shown as 2.00. Factors needing more than 4 digits stay capped at 4.
                        if (y < hysteresisDecimalPlaces)
                            hysteresisDecimalPlaces = y;
                    }

                }
            }

            // Filled in the vals enumeration order, so the result has exactly the same 32 keys.
            Dictionary<int, string> result = new Dictionary<int, string>();
            foreach (var x in vals)
            {
                // Every step uses the same adjusted decimal places and factor.
                result.Add(x.Key, hyst(x.Value, hysteresisKoef, hysteresisDecimalPlaces, nfi, usedUserRecal, userRecalK));
            }

            return result;

        }


    }
}
