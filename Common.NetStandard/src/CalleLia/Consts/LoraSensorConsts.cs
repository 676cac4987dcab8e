/*
 * Holds a static catalogue of LoRa sensor device kinds and answers lookups against it. devSpecs
 * maps a kind byte to a DevSpec, and each DevSpec maps channel numbers to ChannelSpec entries that
 * carry quantity, unit, Min/Max range and a Koef/decimal-place pair. Callers go through
 * GetDevSpec, then HasChannel or GetChSpec, and read the DevSpec flags for pressure, CO2 and
 * Pt1000 channels; both lookups throw ArgumentException on unknown keys. BinDescs and its two
 * fallback getters supply labels for binary states, and ExtPt1000ProbeCfgConsts gives limits for
 * Pt1000 probe settings. All of this data is built once by static initializers and shared by every
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalleLia.Consts
{
    public static class LoraSensorConsts
    {
    #region PHYS_CH_MAX_CNT
        /// <summary>
        /// Highest channel number used in devSpecs; no entry defines more than four channels, and
        /// every channel key lies between 1 and 4.
        /// </summary>
        public const int PHYS_CH_MAX_CNT = 4;
    #endregion
        public static string SerieCommonModel => "Wx9xx";

        public const string QUANTITY_NAME_TEMPERATURE = "Temperature";
        public const string QUANTITY_NAME_RH = "Relative humidity";
        public const string QUANTITY_NAME_DEW_POINT = "Dew point";
        public const string QUANTITY_NAME_CO2 = "CO2 concentration";
        public const string QUANTITY_NAME_ATMOSPHERIC_PRESSURE = "Atmospheric pressure";
        public const string QUANTITY_NAME_BINARY_INPUT = "Binary input";
        public const string QUANTITY_NAME_TEMPERATURE_EXTERNAL = "Temperature external";
        public const string QUANTITY_NAME_TEMPERATURE_INTERNAL = "Temperature internal";

        /// <summary>
        /// Used as Koef for every channel except CO2. In each entry Koef equals 10 to the power of
        /// DecimalPlaces: 10 with one decimal place, and 1 with none for the CO2 channel of kind 5.
        /// </summary>
        public const int COR_PRESS_KOEF = 10;

        /// <summary>
        /// Keyed by device kind, and each key equals the Kind passed to its DevSpec, just as each
        /// inner key equals its ChannelSpec's aChNum. The kinds present are 1, 2, 3, 4, 5, 9, 10,
        /// 12 and 15, so GetDevSpec fails for any other byte. Channel numbers need not be
        /// contiguous: kinds 3 and 4 define channels 1, 2 and 4 but not 3. The DevSpec and
        /// ChannelSpec objects are shared by all callers.
        /// </summary>
        public static readonly Dictionary<byte, DevSpec> devSpecs = new Dictionary<byte, DevSpec>()
        {
           {1, new DevSpec(1, aModel:"W0910", 
               new Dictionary<byte,ChannelSpec>{
                {1, new ChannelSpec(aChNum: 1, aChannelType: ChannelTypeEnum.temperatureTInt, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-30, aMax:+60) }, 
             }            ) }, 

           {2, new DevSpec(2, aModel:"W0941", 
               new Dictionary<byte,ChannelSpec>{
                {1, new ChannelSpec(aChNum: 1, aChannelType: ChannelTypeEnum.temperatureTExtPt1000, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) }, 
                {2, new ChannelSpec(aChNum: 2, aChannelType: ChannelTypeEnum.temperatureTExtPt1000, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) }, 
                {3, new ChannelSpec(aChNum: 3, aChannelType: ChannelTypeEnum.temperatureTExtPt1000, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) }, 
                {4, new ChannelSpec(aChNum: 4, aChannelType: ChannelTypeEnum.temperatureTExtPt1000, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) }, 
             }            ) }, 

           {3, new DevSpec(3,aModel:"W3910", 
               new Dictionary<byte,ChannelSpec>{
                {1, new ChannelSpec(aChNum: 1, aChannelType: ChannelTypeEnum.temperatureTInt, QuantityEnum.temp,      aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-30, aMax:+60) }, 
                {2, new ChannelSpec(aChNum: 2, aChannelType: ChannelTypeEnum.humidityRHInt,  QuantityEnum.relHum,     aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_RH,          aUnit:"%RH", aBin0Desc:"0", aBin1Desc:"1", aMin:0, aMax:+100) }, 
                {4, new ChannelSpec(aChNum: 4, aChannelType: ChannelTypeEnum.dewpoint,       aQuantityEnum: QuantityEnum.dewPoint,     aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_DEW_POINT,    aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-60, aMax:+60) }, 
             }            ) }, 

           {4, new DevSpec(4,aModel:"W3911", 
               new Dictionary<byte,ChannelSpec>{
                {1, new ChannelSpec(aChNum: 1, aChannelType: ChannelTypeEnum.temperatureTExtDigi,  QuantityEnum.temp,     aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-30, aMax:+105) }, 
                {2, new ChannelSpec(aChNum: 2, aChannelType: ChannelTypeEnum.humidityRHExtDigi,   QuantityEnum.relHum,     aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_RH,          aUnit:"%RH", aBin0Desc:"0", aBin1Desc:"1", aMin:0, aMax:+100) }, 
                {4, new ChannelSpec(aChNum: 4, aChannelType: ChannelTypeEnum.dewpoint,            aQuantityEnum: QuantityEnum.dewPoint,     aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_DEW_POINT,    aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-70, aMax:+105) }, 
             }            ) }, 

           {5, new DevSpec(5,aModel:"W6910", 
               new Dictionary<byte,ChannelSpec>{
                {1, new ChannelSpec(aChNum: 1, aChannelType: ChannelTypeEnum.temperatureTInt, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE,aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-30, aMax:+60) }, 
                {2, new ChannelSpec(aChNum: 2, aChannelType: ChannelTypeEnum.humidityRHInt,  QuantityEnum.relHum,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_RH,         aUnit:"%RH",aBin0Desc:"0", aBin1Desc:"1", aMin:0, aMax:+100) }, 
                {3, new ChannelSpec(aChNum: 3, aChannelType: ChannelTypeEnum.co2Int,         QuantityEnum.co2,      aKoef:1,              aDecimalPlaces: 0,QUANTITY_NAME_CO2,        aUnit:"ppm",aBin0Desc:"0", aBin1Desc:"1", aMin:0, aMax:+5000) }, 
                {4, new ChannelSpec(aChNum: 4, aChannelType: ChannelTypeEnum.dewpoint,       aQuantityEnum: QuantityEnum.dewPoint,     aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_DEW_POINT, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-70, aMax:+105) }, 
             }            ) }, 

           {9, new DevSpec(9,aModel:"W7910", 
               new Dictionary<byte,ChannelSpec>{
                {1, new ChannelSpec(aChNum: 1, aChannelType: ChannelTypeEnum.temperatureTInt, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE,aUnit:"°C",    aBin0Desc:"0",    aBin1Desc:"1", aMin:-30, aMax:+60) }, 
                {2, new ChannelSpec(aChNum: 2, aChannelType: ChannelTypeEnum.humidityRHInt,  QuantityEnum.relHum,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_RH,         aUnit:"%RH",    aBin0Desc:"0",    aBin1Desc:"1", aMin:0, aMax:+100) }, 
                {3, new ChannelSpec(aChNum: 3, aChannelType: ChannelTypeEnum.pressure,       QuantityEnum.press,    aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_ATMOSPHERIC_PRESSURE, aUnit:"hPa", aBin0Desc:"0", aBin1Desc:"1", aMin:400, aMax:1300) }, 
                {4, new ChannelSpec(aChNum: 4, aChannelType: ChannelTypeEnum.dewpoint,       aQuantityEnum: QuantityEnum.dewPoint,     aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_DEW_POINT, aUnit:"°C",    aBin0Desc:"0", aBin1Desc:"1", aMin:-70, aMax:+105) }, 
             }            ) }, 

           {10, new DevSpec(10, aModel: "W0911", 
               new Dictionary<byte,ChannelSpec>{
                {1, new ChannelSpec(aChNum: 1, aChannelType: ChannelTypeEnum.temperatureTExtPt1000,        QuantityEnum.temp, aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit: "°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) }, 
             }            ) },

           {12, new DevSpec(12, aModel: "W0932" 
               , new Dictionary<byte,ChannelSpec>{
                {1, new ChannelSpec(aChNum: 1, aChannelType: ChannelTypeEnum.temperatureTExtPt1000,        QuantityEnum.temp, aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1, QUANTITY_NAME_TEMPERATURE_EXTERNAL , aUnit: "°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) },
                {2, new ChannelSpec(aChNum: 2, aChannelType: ChannelTypeEnum.temperatureTExtPt1000,        QuantityEnum.temp, aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1, QUANTITY_NAME_TEMPERATURE_EXTERNAL , aUnit: "°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) },
                {3, new ChannelSpec(aChNum: 3, aChannelType: ChannelTypeEnum.temperatureTInt,              QuantityEnum.temp, aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1, QUANTITY_NAME_TEMPERATURE_INTERNAL , aUnit: "°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-30, aMax:+60) },
             }) },

           {15, new DevSpec(15, aModel: "W0941E" 
               , new Dictionary<byte,ChannelSpec>{
                {1, new ChannelSpec(aChNum: 1, aChannelType: ChannelTypeEnum.temperatureTExtPt1000, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) }, 
                {2, new ChannelSpec(aChNum: 2, aChannelType: ChannelTypeEnum.temperatureTExtPt1000, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) }, 
                {3, new ChannelSpec(aChNum: 3, aChannelType: ChannelTypeEnum.temperatureTExtPt1000, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) }, 
                {4, new ChannelSpec(aChNum: 4, aChannelType: ChannelTypeEnum.temperatureTExtPt1000, QuantityEnum.temp,  aKoef:COR_PRESS_KOEF, aDecimalPlaces: 1,QUANTITY_NAME_TEMPERATURE, aUnit:"°C", aBin0Desc:"0", aBin1Desc:"1", aMin:-200, aMax:+260) }, 
             }            ) }, 
        };

        /// <summary>
        /// Limit sets for Pt1000 probe settings, returned as named tuples. Here too Koef is 10 to
        /// the power of DecPlaces, and scaled by Koef the limits become whole numbers: RCab spans
        /// -128 to 127, CableL 0 to 50 and CableS 1 to 255.
        /// </summary>
        public static class ExtPt1000ProbeCfgConsts
        {
            /// <summary>
            /// Expression-bodied, so each read builds a fresh tuple value and there is no shared
            /// state to change.
            /// </summary>
            public static(int Koef, double MinLimit, double MaxLimit, int DecPlaces) RCab
                => (Koef:10, MinLimit:-12.8, MaxLimit:12.7, DecPlaces: 1);
            public static(int Koef, double MinLimit, double MaxLimit, int DecPlaces) CableL
                => (Koef:1, MinLimit:0.0, MaxLimit:50.0, DecPlaces: 0);
            public static(int Koef, double MinLimit, double MaxLimit, int DecPlaces) CableS
                => (Koef:100, MinLimit:0.01, MaxLimit:2.55, DecPlaces: 2);

        }

        /// <summary>
        /// Describes one device kind: its model string, kind byte and channel map, plus flags
        /// derived by scanning the channels. Kind, Model and the channel map are set only by the
        /// constructor.
        /// </summary>
        public class DevSpec
        {
            public string Model { get; private set; }
            public byte Kind { get; private set; }
            /// <summary>
            /// Private map from channel number to spec; the constructor stores the passed
            /// dictionary reference itself, so anyone holding that dictionary sees the same
            /// entries.
            /// </summary>
            Dictionary<byte, ChannelSpec> chSpecs { get; set; }
            /// <summary>
            /// Live view over the map's values, in dictionary enumeration order rather than sorted
            /// by channel number.
            /// </summary>
            public ICollection<ChannelSpec> ChSpecs => chSpecs.Values;

            /// <summary>
            /// Throws ArgumentException for a channel the kind lacks, for example chNum 3 on kind 3
            /// (W3910); call HasChannel first when the channel may be absent.
            /// </summary>
            public ChannelSpec GetChSpec(byte chNum)
            {
                if (chSpecs.ContainsKey(chNum) == false)
                {
                    throw new ArgumentException($"{nameof(DevSpec)}.{nameof(GetChSpec)} Unknown chNum ({chNum})");
                }
                return chSpecs[chNum];
            }
            public bool HasChannel(byte chNum) => chSpecs.ContainsKey(chNum);            
            /// <summary>
            /// True when any channel's quantity is press; in devSpecs only kind 9 (W7910)
            /// qualifies. A null map yields false.
            /// </summary>
            public bool HasPress 
            {
                get
                {
                    var res = false;
                    if (chSpecs != null)
                    {
                        res = chSpecs.Count(ch => ch.Value.IsPress) > 0;
                    }
                    return res;
                }
            }
            /// <summary>
            /// True when any channel's type is temperatureTExtPt1000; in devSpecs that means kinds
            /// 2, 10, 12 and 15. Kind 12 also has an internal channel 3, but a single Pt1000
            /// channel is enough.
            /// </summary>
            public bool HasAnyTemperatureTExtPt1000Channel
            {
                get
                {
                    if (ChSpecs != null)
                    {
                        return ChSpecs.Where(x=> x.ChannelType == ChannelTypeEnum.temperatureTExtPt1000).Any();
                    }
                    return false;
                }
            }
            /// <summary>
            /// True only for kinds that have a CO2 channel and are neither kind 5 nor kind 13,
            /// which the rule excludes by number.
            /// </summary>
            public bool NeedSetAtmPress
                => HasCO2 && 
                (Kind != /*W6910*/5)   &&
                (Kind != 13)
                ;
            /// <summary>
            /// True when any channel's QuantityEnum is co2; in devSpecs only kind 5 (W6910) has
            /// one. A null map yields false.
            /// </summary>
            public bool HasCO2
            {
                get
                {
                    var res = false;
                    if (chSpecs != null)
                    {
                        res = chSpecs.Count(ch => ch.Value.QuantityEnum == QuantityEnum.co2) > 0;
                    }
                    return res;
                }
            }
            /// <summary>
            /// Not set by the constructor, so it starts false. DevSpec objects in devSpecs are
            /// shared, so setting it on one obtained through GetDevSpec changes it for every later
            /// caller of that kind.
            /// </summary>
            public bool IsMsgUp2Type {get;set;}

            public DevSpec(byte kind, string aModel, Dictionary<byte, ChannelSpec> aChSpecs)
            {
                Kind = kind;
                Model = aModel; 
                chSpecs = aChSpecs;
            }
        }

        /// <summary>
        /// Labels for binary states, keyed 0 to 0x19 (25) without gaps. The first fourteen entries
        /// form even/odd pairs, such as 0/1 ON/OFF, 2/3 OPEN/CLOSE and 12/13 HEAT/HALT; from 14 on
        /// they are single words.
        /// </summary>
        public static readonly Dictionary<int, string> BinDescs = new Dictionary<int, string>()
        {
            {0, "ON"}, 
            {1, "OFF"}, 
            {2, "OPEN"}, 
            {3, "CLOSE"},
            {4, "0"}, 
            {5, "1"},
            {6, "L"}, 
            {7, "H"}, 
            {8, "Lo"}, 
            {9, "Hi"},
            {10, "RUN"},
            {11, "STOP"},
            {12, "HEAT"},
            {13, "HALT"},
            {14, "COOL"},
            {0x0F, "LAMP"  },
            {0x10, "SPIN"  },
            {0x11, "AIR"   },
            {0x12, "FAIL"  },
            {0x13, "FILL"  },
            {0x14, "FULL"  },
            {0x15, "EMPTY" },
            {0x16, "DONE"  },
            {0x17, "TURN"  },
            {0x18, "DRY"   },
            {0x19, "ALARM" },
        };

        /// <summary>
        /// An index outside BinDescs falls back to entry 0, so GetBin0Desc(30) returns "ON", while
        /// a known index such as 7 returns "H".
        /// </summary>
        public static string GetBin0Desc(int index)
        {
            if (!BinDescs.ContainsKey(index))
            {
                return BinDescs[0];
            }

            return BinDescs[index];
        }
        /// <summary>
        /// Same lookup, but it falls back to entry 1: GetBin1Desc(-1) returns "OFF", while
        /// GetBin1Desc(0) still returns "ON", because the index and not the bit value picks the
        /// label.
        /// </summary>
        public static string GetBin1Desc(int index)
        {
            if (!BinDescs.ContainsKey(index))
            {
                return BinDescs[1];
            }

            return BinDescs[index];
        }

        /// <summary>
        /// One channel of a device kind: number, sensor type, measured quantity, Koef and decimal
        /// places, label, unit, binary-state labels and an integer Min/Max range. All values are
        /// fixed at construction. Every entry in devSpecs uses "0"/"1" as binary labels and none
        /// has the bin quantity, so IsBin is false for each of them.
        /// </summary>
        public class ChannelSpec
        {
            public byte ChNum { get; private set; }
            public bool IsBin => QuantityEnum == QuantityEnum.bin;
            public ChannelTypeEnum ChannelType { get; private set; }
            public QuantityEnum QuantityEnum { get; private set; }
            public int Koef { get; private set; }
            /// <summary>
            /// Falls back to Koef when the constructor gets no hysteresisKoef; no devSpecs entry
            /// passes one, so here it always equals Koef.
            /// </summary>
            public int HysteresisKoef { get; private set; }
            public int DecimalPlaces { get; private set; }
            public bool IsPress => QuantityEnum == QuantityEnum.press;
            public string Unit { get; private set; }
            public string Quantity { get; private set; }
            public string Bin0Desc { get; private set; }
            public string Bin1Desc { get; private set; }
            public int Min { get; private set; }
            public int Max { get; private set; } = 100;
            /// <summary>
            /// Quantity name plus channel number: relHum on channel 2 gives "relHum2", and the four
            /// W0941 channels give temp1 to temp4. Names are unique within a device because channel
            /// numbers are. Renaming a QuantityEnum member changes these strings.
            /// </summary>
            public string ChannelIdxName => QuantityEnum.ToString() + ChNum.ToString();

            public ChannelSpec(
                byte aChNum,
                ChannelTypeEnum aChannelType,
                QuantityEnum aQuantityEnum,
                int aKoef,
                int aDecimalPlaces, 
                string aQuantity, 
                string aUnit, 
                string aBin0Desc, 
                string aBin1Desc, 
                int aMin, 
                int aMax, 
                int? hysteresisKoef = null)
            {
                ChNum = aChNum;
                ChannelType = aChannelType;
                QuantityEnum = aQuantityEnum;
                Koef = aKoef;
                // The ?? operator keeps an explicit hysteresis factor, including 0, and uses aKoef
                // only when the argument is omitted or null.
                HysteresisKoef = hysteresisKoef ?? aKoef;
                DecimalPlaces = aDecimalPlaces;
                Unit = aUnit;
                Quantity = aQuantity;
                Bin0Desc = aBin0Desc;
                Bin1Desc = aBin1Desc;
                Min = aMin;
                Max = aMax;
            }
        };

        /// <summary>
        /// Sensor hardware kind of a channel, which is separate from the measured quantity:
        /// temperatureTInt and temperatureTExtPt1000 both map to QuantityEnum.temp.
        /// </summary>
        public enum ChannelTypeEnum : int
        {
            temperatureTInt,
            temperatureTExtDigi,
            temperatureTExtPt1000,
            humidityRHInt,
            humidityRHExtDigi,
            dewpoint,
            pressure,
            co2Int,
        }
        /// <summary>
        /// Measured quantity. ToString of these members feeds ChannelIdxName, and IsBin, IsPress
        /// and HasCO2 test against bin, press and co2.
        /// </summary>
        public enum QuantityEnum : int
        {
            temp, 
            relHum, 
            dewPoint,  
            press, 
            co2,
            bin
        }

        /// <summary>
        /// Live view over devSpecs values, in dictionary enumeration order.
        /// </summary>
        public static ICollection<DevSpec> DevSpecs =>
            devSpecs.Values;
        /// <summary>
        /// Throws ArgumentException for kinds absent from devSpecs, for example 6 or 13.
        /// </summary>
        public static DevSpec GetDevSpec(byte kind)
        {
            if (devSpecs.ContainsKey(kind) == false)
            {
                throw new ArgumentException($"{nameof(LoraSensorConsts)}.{nameof(GetDevSpec)} Unknown kind ({kind})");
            }
            return devSpecs[kind];
        }
        /// <summary>
        /// Four allowed values, 0 through 3.
        /// </summary>
        public static readonly int[] AllowedIntEvalValues = new int[] { 0, 1, 2, 3 }; 
    }



}
