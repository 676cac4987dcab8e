/*
 * Converts a LoraSensor configuration image of at least 512 bytes to and from
 * LoraSensorDeviceConfModel. Decode and Encode share one byte map: identity fields sit in the
 * first 256 bytes, while user flags, channel and alarm settings and probe settings sit at 0x100
 * plus an offset. Both take the channel list from the device spec that LoraSensorConsts.GetDevSpec
 * returns for the model's Kind, and both walk alarm numbers 1 and 2. Encode changes only the bits
 * under each mask, so the caller's array should already hold a complete image. Small helpers
 * compute per-channel and per-alarm positions and masks, and they check each mask before any bit
 * is read or written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalleLia.Consts;

using Melvitia.Types;
using ConvertUtils = Melvitia.Utils.ConvertUtils;

namespace Common.NetStandard.DeviceSpecific.LoraSensor.DeviceConf
{
    /// <summary>
    /// Encoding and Decoding LoraSensor device configuration
    /// (DCF - device configuration file). 
    /// 
    /// Created base MelvitiaUTLoraSensor device configuration decoding/encoding code.
    /// </summary>
    public class LoraSensorDeviceConfEncDec
    {
        public const byte PROBECH_VAL_NO_RECALC = 0;
        public const byte PROBECH_VAL_RESIST = 240;
        public const byte PROBECH_VAL_CABLE_PARS = 241;
        const int INTFLASH_LEN = 0x100;
        const int EEPROM_LEN = 0x100;
        /// <summary>
        /// The image is 0x200 = 512 bytes: a 256-byte block followed by a 256-byte EEPROM block;
        /// Decode and Encode reject any shorter array.
        /// </summary>
        const int CONF_LEN = INTFLASH_LEN + EEPROM_LEN;
        /// <summary>
        /// EEPROM settings are addressed from 0x100, so for example IDX_USRREG0 is 0x100 + 0x65 =
        /// 0x165.
        /// </summary>
        const int OFFSET_EEPROM = EEPROM_LEN;

        // helper to accelerate EEPROM reads/writes over DEVCFG()
        const int IDX_SER_NUM = 0x00; // 0:1:2:3
        const int IDX_KIND = 0x04;
        const int IDX_HWOPT = 0x05;
        const int IDX_HWPRESS = 0x06;
        const int IDX_HWCO2 = 0x07;
        const int IDX_PRODUCTID = 0x08; // 8:9:10:11
        const int IDX_CUSTID = 0x0C;

        /// <summary>
        /// One byte holds four flags, each selected by a single-bit mask; GetBool and PrepareBool
        /// throw unless a mask has exactly one bit.
        /// </summary>
        const int IDX_USRREG0 = OFFSET_EEPROM + 0x65;
        const byte MASK_OFFButtonEn = 0x10;
        const byte MASK_DisplayServiceScreen = 0x8;
        const byte MASK_RFPwrMax = 0x4;
        const byte MASK_AuditTrailMode = 0x2;

        /// <summary>
        /// SendInt uses the low nibble only, so its range is 0 to 15; on encode the upper four bits
        /// of this byte keep their value.
        /// </summary>
        const int IDX_SENDINT = OFFSET_EEPROM + 0x64;
        const byte MASK_SendInt = 0xF;

        /// <summary>
        /// Bit chNum-1 of this byte enables a channel; for example, channel 3 uses mask 0x04.
        /// </summary>
        const int IDX_CHON = OFFSET_EEPROM + 0x66;
        /// <summary>
        /// Alarm 1 uses bits 0 to 3 and alarm 2 uses bits 4 to 7, one bit per channel, so channel 2
        /// alarm 2 is bit 5 (0x20).
        /// </summary>
        const int IDX_ALARMON = OFFSET_EEPROM + 0x67;

        /// <summary>
        /// Thresholds are 16-bit little-endian; channel 2 alarm 2 sits at 0x170 + 2*1 + 8*1 = 0x17A
        /// and 0x17B.
        /// </summary>
        const int IDX_CH0A1_VAL = OFFSET_EEPROM + 0x70;

        /// <summary>
        /// One byte per channel and alarm, of which only the low five bits (0 to 31) are used;
        /// channel 1 alarm 2 sits at 0x188 + 4 = 0x18C.
        /// </summary>
        const int IDX_CH0A1_DEL = OFFSET_EEPROM + 0x88;
        const byte MASK_CH_AL_DEL = 0x1F;

        /// <summary>
        /// Direction bits use the same bit positions as the alarm-enable byte, but in the byte at
        /// 0x168.
        /// </summary>
        const int IDX_AL_DIR = OFFSET_EEPROM + 0x68;
        public const byte MASK_CH_AL_DIR = 0x40;

        /// <summary>
        /// Hysteresis follows the delay layout: 0x180 + (ch-1) + 4*(al-1), low five bits.
        /// </summary>
        const int IDX_CH0A1_HYST = OFFSET_EEPROM + 0x080;
        const byte MASK_CH_AL_HYST = 0x1F;

        const byte MASK_NCONF = 0x7F;
        /// <summary>
        /// Signed 16-bit little-endian; Decode always reads it, while Encode writes it only for a
        /// full encode on a spec with HasPress.
        /// </summary>
        const int IDX_COR_PRESS = OFFSET_EEPROM + 0x60; // 2 bytes
        /// <summary>
        /// One byte per channel at 0x16C + chNum - 1, read and written only for Pt1000 probe
        /// channels.
        /// </summary>
        const int IDX_RCABCH0 = OFFSET_EEPROM + 0x6C;   // 4 bytes

        /// <summary>
        /// The probe, CableL and CableS bytes sit in a four-byte block per channel starting at
        /// 0x1E0; for example, channel 2 uses 0x1E4, 0x1E5 and 0x1E6.
        /// </summary>
        const int IDX_PROBECH0 = INTFLASH_LEN + 0xE0;
        const int IDX_CABLELCH0 = INTFLASH_LEN + 0xE1;
        const int IDX_CABLESCH0 = INTFLASH_LEN + 0xE2;


        /// <summary>
        /// Device configuration(DCF) decoding.
        /// </summary>
        /// <param name="bytes">byte[] array read from DCF file/download.</param>
        /// <exception cref="ArgumentNullException">Thrown when one or more required arguments are null.</exception>
        public LoraSensorDeviceConfModel Decode(byte[] bytes, FirmwareMelvitiaType fwType)
        {
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));
            // The length check runs before any index read, so indexes up to 0x1FF can be read
            // without further bounds checks.
            if (bytes.Length < CONF_LEN) throw new ArgumentOutOfRangeException(nameof(bytes), "less then "+nameof(CONF_LEN));

            LoraSensorDeviceConfModel ret = new LoraSensorDeviceConfModel();

            // device
            ret.SerNum = ConvertUtils.Numerics.BcdSnToInt(bytes, IDX_SER_NUM);
            ret.Kind = bytes[IDX_KIND];
            ret.HWOpt = bytes[IDX_HWOPT];
            ret.HWPress = bytes[IDX_HWPRESS];
            ret.HWCO2 = bytes[IDX_HWCO2];            
            ret.ProductID = ConvertUtils.Numerics.BcdSnToInt(bytes, IDX_PRODUCTID);
            ret.CustID = bytes[IDX_CUSTID];


            // global params
            LoraSensorConsts.DevSpec ds = LoraSensorConsts.GetDevSpec(ret.Kind);
            ret.OFFButtonEn = GetBool(bytes, IDX_USRREG0, MASK_OFFButtonEn, nameof(ret.OFFButtonEn));
            ret.DisplayServiceScreen = GetBool(bytes, IDX_USRREG0, MASK_DisplayServiceScreen, nameof(ret.DisplayServiceScreen));
            ret.RFPwrMax = GetBool(bytes, IDX_USRREG0, MASK_RFPwrMax, nameof(ret.RFPwrMax));
            ret.AuditTrailMode = GetBool(bytes, IDX_USRREG0, MASK_AuditTrailMode, nameof(ret.AuditTrailMode));
            ret.SendInt = GetInt(bytes, IDX_SENDINT, MASK_SendInt, nameof(ret.SendInt));
            // Low byte first, then cast to short, so values above 0x7FFF come back negative; for
            // example, bytes 0xFF, 0xFF give -1.
            ret.IntCorPress = (short)(bytes[IDX_COR_PRESS] | (bytes[IDX_COR_PRESS + 1] << 8));

            
            // channels
            ret.Channels = new List<LoraSensorDeviceConfModel.Channel>();
            // Channels come from the device spec, not from the bytes, and each channel always gets
            // both alarms, including disabled ones.
            foreach (LoraSensorConsts.ChannelSpec chSpec in ds.ChSpecs)
            {
                LoraSensorDeviceConfModel.Channel ch = new LoraSensorDeviceConfModel.Channel()
                {
                    ChNum = chSpec.ChNum,
                    ChON = GetBool(bytes, IDX_CHON, GetMaskChOn(chSpec.ChNum), nameof(chSpec.ChNum)),
                    Alarms = new List<LoraSensorDeviceConfModel.Alarm>()
                };
                ret.Channels.Add(ch);
                foreach (byte alNum in ALARM_NUMBERS)
                {
                    LoraSensorDeviceConfModel.Alarm al = new LoraSensorDeviceConfModel.Alarm()
                    {
                        AlNum = alNum,
                        On = GetBool(bytes, IDX_ALARMON, GetMaskAlarmOn(chSpec.ChNum, alNum), nameof(LoraSensorDeviceConfModel.Alarm.AlNum))
                    };
                    ch.Alarms.Add(al);

                    // A width of 2 doubles both strides: 2 bytes per channel and 8 bytes per
                    // alarm.
                    int valOffset = GetChAlIdx(IDX_CH0A1_VAL, chSpec.ChNum, alNum, 2);
                    al.IntVal = (short)(bytes[valOffset] | (bytes[valOffset+1] << 8));
                    al.Del = GetInt(bytes, GetChAlIdx(IDX_CH0A1_DEL, chSpec.ChNum, alNum), MASK_CH_AL_DEL, nameof(al.Del));
                    // Dir uses the same bit layout as the alarm-enable byte, but in the byte at
                    // 0x168.
                    al.Dir = GetBool(bytes, IDX_AL_DIR, GetMaskChAlDir(chSpec.ChNum, alNum), nameof(al.Dir));
                    al.Hyst = GetInt(bytes, GetChAlIdx(IDX_CH0A1_HYST, chSpec.ChNum, alNum), MASK_CH_AL_HYST, nameof(al.Hyst));
                }
            }


            // ExtPt1000ProbeCfgs
            ret.ExtPt1000ProbeCfgs = new List<LoraSensorDeviceConfModel.ExtPt1000ProbeCfg>();
            // Only channels of the Pt1000 type get a probe entry; other channels have none in the
            // list.
            foreach (LoraSensorConsts.ChannelSpec ch in ds.ChSpecs.Where(x => x.ChannelType == LoraSensorConsts.ChannelTypeEnum.temperatureTExtPt1000))
            {
                LoraSensorDeviceConfModel.ExtPt1000ProbeCfg extPt1000ProbeCfg = new LoraSensorDeviceConfModel.ExtPt1000ProbeCfg()
                {
                    ChNum = ch.ChNum
                };
                ret.ExtPt1000ProbeCfgs.Add(extPt1000ProbeCfg);

                extPt1000ProbeCfg.RCab = bytes[IDX_RCABCH0 + ch.ChNum - 1];
                extPt1000ProbeCfg.Probe = bytes[GetExtPt1000CfgIdx(ch.ChNum, IDX_PROBECH0)];
                extPt1000ProbeCfg.CableL = bytes[GetExtPt1000CfgIdx(ch.ChNum, IDX_CABLELCH0)];
                extPt1000ProbeCfg.CableS = bytes[GetExtPt1000CfgIdx(ch.ChNum, IDX_CABLESCH0)];
            }


            return ret;
        }


        /// <summary>
        /// Device configuration(DCF) encoding.
        /// 
        /// Takes all parameters needed for configuration encoding given 
        /// as the parameter 'conf' which is parsed and encoded 
        /// in byte array 'bytes',  
        /// </summary>
        /// <param name="bytes">byte[] which will be constructed, it must have proper length</param>
        /// <param name="isFullConf">If true full config will be encoded.</param>
        /// <exception cref="ArgumentNullException">Thrown when one or more required arguments are null.</exception>
        public void Encode(LoraSensorDeviceConfModel conf, byte[] bytes, FirmwareMelvitiaType fwType, bool isFullConf, bool forceEncodeAuditTrailMode = false)
        {
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));
            if (bytes.Length < CONF_LEN) throw new ArgumentOutOfRangeException(nameof(bytes), "less then " + nameof(CONF_LEN));

            if (conf == null) throw new ArgumentNullException(nameof(conf));
            if (conf.Channels == null) throw new ArgumentNullException($"{nameof(conf)}.{nameof(conf.Channels)}");

            // aliases
            List<LoraSensorDeviceConfModel.Channel> lstConfCh = conf.Channels;
            LoraSensorDeviceConfModel c = conf;
            LoraSensorConsts.DevSpec ds = LoraSensorConsts.GetDevSpec(c.Kind);


            // These global bits are written before the integrity checks below, so if a check
            // throws, the array already holds the new flag and SendInt bits.
            UpdateByte(bytes, IDX_USRREG0, MASK_OFFButtonEn, PrepareBool(c.OFFButtonEn, MASK_OFFButtonEn, nameof(conf.OFFButtonEn)));
            UpdateByte(bytes, IDX_USRREG0, MASK_DisplayServiceScreen, PrepareBool(c.DisplayServiceScreen, MASK_DisplayServiceScreen, nameof(conf.DisplayServiceScreen)));
            UpdateByte(bytes, IDX_USRREG0, MASK_RFPwrMax, PrepareBool(c.RFPwrMax, MASK_RFPwrMax, nameof(conf.RFPwrMax)));
            // Without the force flag, the AuditTrailMode bit keeps whatever value the array
            // already had.
            if (forceEncodeAuditTrailMode)
                UpdateByte(bytes, IDX_USRREG0, MASK_AuditTrailMode, PrepareBool(c.AuditTrailMode, MASK_AuditTrailMode, nameof(conf.AuditTrailMode)));
            // PrepareInt throws "SendInt: out of range." for any value above 15.
            UpdateByte(bytes, IDX_SENDINT, MASK_SendInt, PrepareInt(c.SendInt, MASK_SendInt, nameof(conf.SendInt)));


            #region configuration integrity verification in respect to device kind
            // Channel numbers must be distinct, at least one channel must be on, and every number
            // must appear in the device spec; spec channels missing from the model are handled in
            // the loop below.
            if (lstConfCh.Select(x => x.ChNum).Distinct().Count() != lstConfCh.Count)
                throw new Exception($"{nameof(conf.Channels)}: numbers are not unique.");
            if (!lstConfCh.Any(x => x.ChON))
                throw new Exception($"{nameof(conf.Channels)}: at least one channel must be enabled.");
            if (lstConfCh.Select(x => x.ChNum).Except(ds.ChSpecs.Select(x => x.ChNum)).Any())
                throw new Exception($"{nameof(conf.Channels)}: numbers are not subset of {nameof(LoraSensorConsts.DevSpec)}.{nameof(ds.ChSpecs)}.");
            #endregion

            #region loop through all channels from spec to set all params of device
            foreach (LoraSensorConsts.ChannelSpec chSpec in ds.ChSpecs)
            {
                byte maskChOn = GetMaskChOn(chSpec.ChNum);
                // A spec channel absent from the model is switched off along with both its alarms;
                // its threshold, delay, direction and hysteresis bytes are left as they were.
                if (!lstConfCh.Any(x => x.ChNum == chSpec.ChNum))
                {
                    UpdateByte(bytes, IDX_CHON, maskChOn, PrepareBool(false, maskChOn, "chOnNMask"));
                    foreach (byte alNum in ALARM_NUMBERS)
                    {
                        byte maskAlarmOn = GetMaskAlarmOn(chSpec.ChNum, alNum);
                        UpdateByte(bytes, IDX_ALARMON, maskAlarmOn, PrepareBool(false, maskAlarmOn, "alarmOnMask"));
                    }
                    continue;
                }

                // The uniqueness check above guarantees exactly one match here.
                LoraSensorDeviceConfModel.Channel ch = lstConfCh.Single(x => x.ChNum == chSpec.ChNum);
                UpdateByte(bytes, IDX_CHON, maskChOn, PrepareBool(ch.ChON, maskChOn, nameof(ch.ChON)));


                foreach (byte alNum in ALARM_NUMBERS)
                {
                    byte maskAlarmOn = GetMaskAlarmOn(chSpec.ChNum, alNum);

                    // A null Alarms list or a missing alarm number only clears that alarm's enable
                    // bit; entries with alarm numbers other than 1 or 2 are ignored.
                    if (ch.Alarms == null
                        || !ch.Alarms.Any(x => x.AlNum == alNum))
                    {
                        UpdateByte(bytes, IDX_ALARMON, maskAlarmOn, PrepareBool(false, maskAlarmOn, "alarmOnMask"));
                        continue;
                    }

                    // Single throws if the same alarm number appears twice in Alarms.
                    LoraSensorDeviceConfModel.Alarm al = ch.Alarms.Single(x => x.AlNum == alNum);
                    // An alarm is written as on only when its channel is also on, so a disabled
                    // channel never carries an enabled alarm bit.
                    UpdateByte(bytes, IDX_ALARMON, maskAlarmOn, PrepareBool(al.On && ch.ChON, maskAlarmOn, nameof(al.On)));

                    int valOffset = GetChAlIdx(IDX_CH0A1_VAL, chSpec.ChNum, alNum, 2);
                    // Little-endian, matching Decode: -2 (0xFFFE) is written as 0xFE, then 0xFF.
                    bytes[valOffset] = (byte)(al.IntVal & 0xFF);
                    bytes[valOffset+1] = (byte)((al.IntVal >> 8) & 0xFF);

                    byte maskChAlDir = GetMaskChAlDir(chSpec.ChNum, alNum);
                    UpdateByte(bytes, IDX_AL_DIR, maskChAlDir, PrepareBool(al.Dir, maskChAlDir, nameof(al.Dir)));
                    // Del and Hyst must be 0 to 31, or PrepareInt throws with the field name in
                    // the message.
                    UpdateByte(bytes, GetChAlIdx(IDX_CH0A1_DEL, chSpec.ChNum, alNum), MASK_CH_AL_DEL, PrepareInt(al.Del, MASK_CH_AL_DEL, nameof(al.Del)));
                    UpdateByte(bytes, GetChAlIdx(IDX_CH0A1_HYST, chSpec.ChNum, alNum), MASK_CH_AL_HYST, PrepareInt(al.Hyst, MASK_CH_AL_HYST, nameof(al.Hyst)));
                }
            }
            #endregion

            #region full conf encoding
            // Without isFullConf, the pressure correction and probe bytes keep their current
            // contents.
            if (isFullConf)
            {
                if(ds.HasPress)
                {
                    bytes[IDX_COR_PRESS] = (byte)((conf.IntCorPress) & 0xFF);
                    bytes[IDX_COR_PRESS + 1] = (byte)((conf.IntCorPress >> 8) & 0xFF);
                }

                foreach (LoraSensorConsts.ChannelSpec chSpec in ds.ChSpecs.Where(x => x.ChannelType == LoraSensorConsts.ChannelTypeEnum.temperatureTExtPt1000))
                {
                    // ExtPt1000ProbeCfgs must not be null when the spec has a Pt1000 channel,
                    // because LINQ throws on a null source; a duplicate channel entry also makes
                    // SingleOrDefault throw.
                    LoraSensorDeviceConfModel.ExtPt1000ProbeCfg extPt1000ProbeCfg = conf.ExtPt1000ProbeCfgs.SingleOrDefault(x => x.ChNum == chSpec.ChNum);
                    if (extPt1000ProbeCfg == null) 
                        throw new Exception($"{nameof(LoraSensorDeviceConfModel.ExtPt1000ProbeCfg)} for channel {chSpec.ChNum} not set.");

                    bytes[IDX_RCABCH0 + chSpec.ChNum - 1] = extPt1000ProbeCfg.RCab;
                    bytes[GetExtPt1000CfgIdx(chSpec.ChNum, IDX_PROBECH0)] = extPt1000ProbeCfg.Probe;
                    bytes[GetExtPt1000CfgIdx(chSpec.ChNum, IDX_CABLELCH0)] = extPt1000ProbeCfg.CableL;
                    bytes[GetExtPt1000CfgIdx(chSpec.ChNum, IDX_CABLESCH0)] = extPt1000ProbeCfg.CableS;
                }
            }
            #endregion

        }

        /// <summary>
        /// Fetches NConf from byte b.
        /// </summary>
        public static byte GetNConf(byte nconf)
        {
            // Keeps the low seven bits; for example, 0xC5 gives 0x45.
            return GetByte(nconf, MASK_NCONF);
        }

        /// <summary>
        /// Alarm numbers are 1-based, and the mask and index helpers subtract 1 from them.
        /// </summary>
        public static readonly byte[] ALARM_NUMBERS = new byte[] { 1, 2};

        public class Pt1000ProbesDefs
        {
            public Pt1000ProbesDefs(List<(int value, string name, double R0)> probes)
            {
                // Keeps the given list reference as is.
                Probes = probes;
            }

            public List<(int value, string name, double R0)> Probes { get; }
        }

        #region aux funcs
        public static double CalculateCableResistanceFromLengthAndCrossSection(double length, double crossSection)
        {
            if (Math.Abs(crossSection) < 1e-6)
                throw new ArgumentException($"{nameof(LoraSensorDeviceConfEncDec)}.{nameof(CalculateCableResistanceFromLengthAndCrossSection)}: par ({nameof(crossSection)}) can not be zero.");

            // Returns length / crossSection * 0.0356; for example, 10 and 0.5 give 0.712. A cross
            // section within 1e-6 of zero throws instead.
            return length / crossSection * 0.0356;
        }


        static byte GetMaskChOn(int chNum)
        {
            // Channel 1 gives 0x01 and channel 8 gives 0x80; under default unchecked arithmetic, a
            // higher channel number shifts the bit out of the byte and leaves 0, which GetBool and
            // PrepareBool reject.
            return (byte)(0x01 << (chNum - 1));
        }

        static byte GetMaskAlarmOn(int chNum, int alNum)
        {
            // Alarm 2 adds 4 to the shift, so channel 3 alarm 2 gives 1 << 6 = 0x40.
            return (byte)(0x01 << ((4 * (alNum - 1)) + (chNum - 1)));
        }

        static int GetChAlIdx(int idxCh0A1, int chNum, int alNum, int bytesOccupied = 1)
        {
            // For example, the delay of channel 3 alarm 2 is at 0x188 + 2 + 4 = 0x18E; with
            // bytesOccupied set to 2, both strides double.
            return idxCh0A1 + (bytesOccupied * (chNum - 1)) + (4 * bytesOccupied * (alNum - 1));
        }

        static byte GetMaskChAlDir(int chNum, int alNum)
        {
            // Uses the same bit formula as GetMaskAlarmOn, so direction and enable bits line up.
            return (byte)(0x1 << ((chNum - 1) + ((alNum - 1) * 4)));
        }

        static int GetExtPt1000CfgIdx(int chNum, int ch0Idx)
        {
            // Four bytes per channel, so the probe byte of channel 3 is at 0x1E0 + 8 = 0x1E8.
            return ch0Idx + ((chNum - 1) * 4);
        }

        static byte GetInt(byte[] bytes, int idx, byte mask, string paramName)
        {
            try
            {
                // Any failure, including an index outside the array, is rethrown as a plain
                // Exception whose message starts with the parameter name; the original exception
                // is not kept as the inner exception.
                return GetByte(bytes[idx], mask);
            }
            catch (Exception ex)
            {
                throw new Exception(paramName + ": " + ex.Message);
            }
        }

        static byte GetByte(byte b, byte mask)
        {
            CheckOnlySiblingBitsSet(mask);
            // Masks that pass the check start at bit 0, so the shift is zero and the result is b &
            // mask; for example, 0xA7 with 0x0F gives 7.
            return (byte)((b & mask) >> CountTrailingZeros(mask));
        }

        static bool GetBool(byte[] bytes, int idx, byte mask, string paramName)
        {
            try
            {
                CheckExactlyOneBitSet(mask);
                // Any nonzero masked result counts as true.
                return (bytes[idx] & mask) > 0;
            }
            catch (Exception ex)
            {
                throw new Exception(paramName + ": " + ex.Message);
            }
        }

        static byte PrepareBool(bool val, byte mask, string paramName)
        {
            try
            {
                CheckExactlyOneBitSet(mask);
                // Returns the mask itself for true, so the caller can OR it straight into the
                // byte.
                return val ? mask : (byte)0;
            }
            catch (Exception ex)
            {
                throw new Exception(paramName + ": " + ex.Message);
            }
        }

        public static byte PrepareInt(int val, byte mask, string paramName)
        {
            try
            {

                int minVal = 0;
                // The allowed range runs from 0 to the mask's own value, for example 0 to 31 for
                // 0x1F; a negative value or 32 throws "out of range.".
                int maxVal = GetMaxFromMask(mask);
                if (val < minVal || val > maxVal)
                    throw new Exception($"out of range.");

                return (byte)(val << CountTrailingZeros(mask));
            }
            catch (Exception ex)
            {
                throw new Exception(paramName + ": " + ex.Message);
            }
        }

        static void UpdateByte(byte[] bytes, int idx, byte mask, byte val)
        {
            // Clears the masked bits, then sets val's bits within the mask, so all other bits
            // survive: 0xA6 with mask 0x0F and value 3 gives 0xA3.
            bytes[idx] &= (byte)~mask;
            bytes[idx] |= (byte)(val & mask);
        }

        static bool HasOnlySiblingBitsSet(uint bitMask)
        {
            if (bitMask == 0) return false;
            // True only for contiguous ones starting at bit 0: 0x1F & 0x20 is 0 and passes, but
            // 0x30 & 0x31 is 0x30, so 0x30 fails.
            return (bitMask & (bitMask + 1)) == 0;
        }

        static void CheckOnlySiblingBitsSet(uint bitMask)
        {
            if (!HasOnlySiblingBitsSet(bitMask))
                throw new Exception("mask not have only sibling bits set.");
        }

        static bool HasExactlyOneBitSet(uint bitMask)
        {
            // Clearing the lowest set bit leaves zero only for a single bit; for example, 0x10
            // passes and 0x12 fails.
            return bitMask != 0 && (bitMask & (bitMask - 1)) == 0;
        }

        static void CheckExactlyOneBitSet(uint bitMask)
        {
            if (!HasExactlyOneBitSet(bitMask))
                throw new Exception("Mask must have exactly one bit set.");
        }

        static int CountTrailingZeros(uint bitMask)
        {
            // A zero mask would make the loop below run forever, so 32 is returned directly.
            if (bitMask == 0) return 32;

            int count = 0;
            while ((bitMask & 1) == 0)
            {
                count++;
                bitMask >>= 1;
            }
            return count;
        }

        static byte GetMaxFromMask(byte mask)
        {
            CheckOnlySiblingBitsSet(mask);                
            // For an accepted mask the shift is zero, so the maximum equals the mask itself; for
            // example, 0x1F gives 31.
            return (byte)(mask >> CountTrailingZeros(mask));
        }
        #endregion aux funcs
    }
}
