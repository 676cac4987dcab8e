/*
 * Converts between a ConfigurationSgxSensor and a flat byte image that starts at a caller-given
 * offset. Encode and Decode first store their arguments in the shared fields data, conf, errSum
 * and startIdx, then run the global section and then the channel section; the private helpers read
 * only those fields. Every offset is relative to startIdx, and per-channel items repeat with a
 * fixed stride. A section that throws is logged through OnLogMessageEvent and recorded in the
 * error set, and the public methods return false whenever that set is non-empty. Global decoding
 * must run first because DecodeChannels picks channel types from conf.Kind.
 */
using Melvitia.Configuration.Builder.Resources;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.SgxSensor;
using Melvitia.ServiceUtils;
using Melvitia.ServiceUtils.EventHandlers;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using System;

namespace Melvitia.Configuration.Builder.SgxSensor
{
    public class ConfigurationBuilderSgxSensor : ConfigurationBuilder 
    {        
        /// <summary>
        /// The four-byte serial number sits at offset 0; LEN_SERIAL_NUMBER is also the length read
        /// for the board serial number at offset 8.
        /// </summary>
        private int IDX_SERIAL_NUMBER = 0;
        private int LEN_SERIAL_NUMBER = 4;
        private int IDX_KIND_LOCAL = 4;
        private int IDX_HW_OPTIONS = 5;
        private int IDX_HW_VER_PRESS = 6;
        private int IDX_HW_VER_CO2 = 7;
        private int IDX_BOARD_SER_NO = 8;
        private int IDX_CUSTOMER_ID = 12;
        /// <summary>
        /// Pressure correction occupies bytes 352-353, and offset 354 is a byte of mode flags
        /// addressed by the BIT_ constants below.
        /// </summary>
        private int IDX_PRESSURE_CORRECTION = 352;
        private int IDX_DEVICE_MODE = 354;
        private int IDX_TRANSMITTER_PERFORMANCE = 355;
        private int IDX_MSG_SENDING_INTERVAL = 356;
        private int IDX_USR_REG = 357;
        /// <summary>
        /// The module ID is four bytes at 128..131, assembled most significant byte first in
        /// DecodeGlobal.
        /// </summary>
        private int IDX_SGX_MODULE_ID = 128;
        private int IDX_TC_TYPE = 363;

  		/// <summary>
  		/// Channel ch (0-3) uses recording bit ch at 358, cable resistance byte 364+ch, and the
  		/// stride-4 group at 480+4*ch (mode), 481+4*ch (length) and 482+4*ch (cross); binary state
  		/// bytes come in pairs at 400+2*ch (low) and 401+2*ch (high).
  		/// </summary>
  		private int IDX_CHANNEL_RECORDING = 358;
        private int IDX_CHANNEL_CABLE_RESIST = 364;
        private int IDX_CHANNEL_CABLE_MODE = 480;
        private int IDX_CHANNEL_CABLE_LEN = 481;
        private int IDX_CHANNEL_CABLE_CROSS = 482;
        private int IDX_CHANNEL_BINAR_MODE_LO = 400;
        private int IDX_CHANNEL_BINAR_MODE_HI = 401;

        /// <summary>
        /// Alarm i (0 or 1) of channel ch uses bit ch+4*i in the enabled and direction bytes, so
        /// alarm 0 fills bits 0-3 and alarm 1 bits 4-7; hysteresis is at 384+ch+4*i, delay at
        /// 392+ch+4*i, and the two-byte limit at 368+2*ch+8*i, so channel 2's alarm 1 limit is at
        /// 380-381.
        /// </summary>
        private int IDX_CHANNEL_ALARM_ENABLED = 359;
        private int IDX_CHANNEL_ALARM_HYSTERESIS = 384;
        private int IDX_CHANNEL_ALARM_LIMIT = 368;
        private int IDX_CHANNEL_ALARM_DELAY = 392;
        private int IDX_CHANNEL_ALARM_DIRECTION = 360;
        
        /// <summary>
        /// Service adjustment points take 16 bytes per channel from 256, so channel 3 ends at 319,
        /// just before the calibration constants at 320.
        /// </summary>
        private int IDX_CHAN_SERICE_ADJUSTMENT = 256;
        private int LEN_CHAN_SERVICE_ADJUSTMENT_POINTS_SETTING = 16;

        /// <summary>
        /// Calibration constants take 8 bytes per channel, so channel 3 uses 344..351, ending right
        /// before the pressure correction at 352.
        /// </summary>
        private int LEN_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANTS = 8;
        private int IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT = 320;  // zacatek kalibracnich konstant v poli ServiceAdjustment
        /// <summary>
        /// Offsets inside one channel's 16-byte point block are: A value +0, A ADC +4, B value +8,
        /// B ADC +12; inside the 8-byte constant block, K is at +0 and Q at +4.
        /// </summary>
        private int IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_VALUE = 0 + 8;  
        private int IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_VALUE = 0;  
        private int IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_ADC = 0 + 4;  
        private int IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_ADC = 0 + 12;  
        private int IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_K = 0;
        private int IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_Q = 0 + 4;

        /// <summary>
        /// Bit positions 0-4 are flags in the mode byte at 354; BIT_ZONE applies to the HW options
        /// byte, BIT_COUNTER_MODE to the byte at 357, and bits 6 and 7 to each channel's binary
        /// high byte.
        /// </summary>
        private int BIT_MEASUREMENT_INTERVAL = 1;
        private int BIT_MSG_SENDING_ENABLED = 2;
        private int BIT_REMOTE_SETTINGS = 3;
        private int BIT_TC_COMP_OFF = 4;
        private int BIT_CHAN_BINAR_SUPPRESS = 6;
        private int BIT_CHAN_BINAR_INPUT_TYPE = 7;
        private int BIT_ZONE = 0;
        private int BIT_RECORD_MODE = 0;
        private int BIT_COUNTER_MODE = 0;

        /// <summary>
        /// Per-call state set by Encode or Decode; the private methods depend on it, so this
        /// builder cannot run two conversions at once.
        /// </summary>
        private byte[] data;
        private ConfigurationSgxSensor conf;
        private ConfigurationBuilderSgxSensorError errSum;
        private int startIdx;


        public ConfigurationBuilderSgxSensor(LogMessageEventHandler aLogMessageEvent) : base(aLogMessageEvent) { }

        #region Encode

        #region Encode global
        /// <summary>
        /// Writes only pressure correction, the mode-byte flags, transmitter performance, sending
        /// interval and TC type; the identification bytes that DecodeGlobal reads are left as
        /// aOutput already holds them. It has no catch, so its exceptions reach the caller of
        /// Encode.
        /// </summary>
        private void EncodeGlobal()
        {
            // conv2 is used only for its length: two bytes of the BitConverter output are copied,
            // in machine byte order, the width DecodeGlobal reads back with ToInt16.
            byte[] conv2 = new byte[2];
            
            //Pressure correction
            Array.Copy(BitConverter.GetBytes(conf.PressureCorrection), 0, data, startIdx + IDX_PRESSURE_CORRECTION, conv2.Length);
            //record mode
            Numerics.SetBit(ref data[startIdx + IDX_DEVICE_MODE], BIT_RECORD_MODE, conf.RecordMode.Equals(RecordModeEnum.rmContinuous));
            //measurement interval
            Numerics.SetBit(ref data[startIdx + IDX_DEVICE_MODE], BIT_MEASUREMENT_INTERVAL, conf.MeasInterval.Equals(SgxSensorMeasurementIntervalEnum.t10s));
            //msg sending enable
            Numerics.SetBit(ref data[startIdx + IDX_DEVICE_MODE], BIT_MSG_SENDING_ENABLED, conf.MsgSendingEnabled);
            //TCCompOff
            Numerics.SetBit(ref data[startIdx + IDX_DEVICE_MODE], BIT_TC_COMP_OFF, conf.TCCompOFF);
            // The remote-settings bit is stored inverted, set meaning disabled, and DecodeGlobal
            // negates it back.
            if (conf.RemoteSettingsEnabled)
            {
                Numerics.SetBit(ref data[startIdx + IDX_DEVICE_MODE], BIT_REMOTE_SETTINGS, false);
            }
            else
            {
                Numerics.SetBit(ref data[startIdx + IDX_DEVICE_MODE], BIT_REMOTE_SETTINGS, true);
            }

            data[startIdx + IDX_TRANSMITTER_PERFORMANCE] = conf.TransmitterPerformance;
            data[startIdx + IDX_MSG_SENDING_INTERVAL] = conf.MsgSendingInterval;
            data[startIdx + IDX_TC_TYPE] = conf.TCType;
        }
        #endregion

        #region Encode channels
        /// <summary>
        /// Writes each channel of conf.Channels at the slot given by its 1-based Number. Any
        /// exception ends the loop, so later channels are not written, and it is recorded as
        /// channelsSectionUnexpectedEncodeError.
        /// </summary>
        private void EncodeChannels()
        {
            int ch = 0;
            int offsetPointsChannelAdjustment = 0;
            int offsetSettingsBytesChannelAdjustment = 0;
            bool hexmode = true;
            try
            {
                foreach (ChannelSgxSensor item in conf.Channels)
                {
                    // Number 1 maps to slot 0; every per-channel offset below is computed from
                    // this index.
                    ch = item.Number - 1;

                    // Counter-modifier channels do not use their recording bit; they drive bit 0
                    // of the byte at 357, inverted for the pulse-count type, the same mapping
                    // DecodeChannels reverses.
                    if (item.Type != SgxSensorChannelTypeEnum.chanPulseCountModifier
                        && item.Type != SgxSensorChannelTypeEnum.chanGeneralCountModifier)
                    {
                        Numerics.SetBit(ref data[startIdx + IDX_CHANNEL_RECORDING], ch, item.Recording);
                    }
                    else if (item.Type == SgxSensorChannelTypeEnum.chanPulseCountModifier)
                    {
                        Numerics.SetBit(ref data[startIdx + IDX_USR_REG], BIT_COUNTER_MODE, !item.Recording);
                    }
                    else if (item.Type == SgxSensorChannelTypeEnum.chanGeneralCountModifier)
                    {
                        Numerics.SetBit(ref data[startIdx + IDX_USR_REG], BIT_COUNTER_MODE, item.Recording);
                    }
                    
                    // Resistance is scaled by DataFormat into a signed byte; Convert.ToSByte
                    // rounds and throws outside -128..127. In that case the error is recorded, 0
                    // is written, and encoding continues: 1.5 with DataFormat 10 gives 15, but
                    // 20.0 gives 200, which overflows.
                    SByte cableResist = 0;
                    try
                    {
                        cableResist = Convert.ToSByte(item.CableResistance * item.DataFormat);
                    }
                    catch
                    {
                        errSum.AddError(ConfigurationBuilderSgxErrorEnum.channelCableCorrectionConvertError);
                    }
                    // The high byte is written whole first, then bits 7 and 6 are overwritten by
                    // the input type and suppress flags; decoding keeps only the low six bits
                    // (0x3F) as state.
                    data[startIdx + IDX_CHANNEL_BINAR_MODE_LO + ch * 2] = item.BinarStateLo;
                    data[startIdx + IDX_CHANNEL_BINAR_MODE_HI + ch * 2] = item.BinarStateHi;

                    hexmode = item.BinaryInputType == BinaryInputTypeEnum.First;

                    Numerics.SetBit(ref data[startIdx + IDX_CHANNEL_BINAR_MODE_HI + ch * 2], BIT_CHAN_BINAR_INPUT_TYPE, hexmode);
                    Numerics.SetBit(ref data[startIdx + IDX_CHANNEL_BINAR_MODE_HI + ch * 2], BIT_CHAN_BINAR_SUPPRESS, item.SuppressInputChangesSending);
                   

                    // The mode byte holds 240 for no correction, 241 for variable, or otherwise
                    // the probe ID; any other mode value leaves the byte untouched.
                    switch (item.CableCorrectionMode)
                    {
                        case CableCorrectionModeEnum.ccmProbe: data[startIdx + IDX_CHANNEL_CABLE_MODE + ch * 4] = (byte)item.CableCorrectionProbeID;
                            break;
                        case CableCorrectionModeEnum.ccmNone: data[startIdx + IDX_CHANNEL_CABLE_MODE + ch * 4] = 240;
                            break;
                        case CableCorrectionModeEnum.ccmVariable: data[startIdx + IDX_CHANNEL_CABLE_MODE + ch * 4] = 241;
                            break;

                    }

                    // The signed value is stored as its raw byte, so -5 becomes 251;
                    // DecodeChannels casts it back through sbyte.
                    data[startIdx + IDX_CHANNEL_CABLE_RESIST + ch] = (byte)cableResist;
                    data[startIdx + IDX_CHANNEL_CABLE_LEN + ch * 4] = item.CableLength;

                    // Cross section is stored times 100 in one byte, so 0.75 becomes 75, while 3.0
                    // gives 300, overflows, is recorded as an error and is written as 0.
                    Byte cableCross = 0;
                    try
                    {
                        cableCross = Convert.ToByte(item.CableCross * 100);
                    }
                    catch 
                    {
                        errSum.AddError(ConfigurationBuilderSgxErrorEnum.channelCableCorrectionConvertError);
                    }

                    data[startIdx + IDX_CHANNEL_CABLE_CROSS + ch * 4] = cableCross;

                    EncodeAlarms(ch, item);

                    //serice adjustment
                    offsetPointsChannelAdjustment = startIdx + IDX_CHAN_SERICE_ADJUSTMENT + (ch * LEN_CHAN_SERVICE_ADJUSTMENT_POINTS_SETTING);
                    // Both offsets are absolute indexes into data: the 16-byte point block and the
                    // 8-byte constant block of this channel.
                    offsetSettingsBytesChannelAdjustment = startIdx + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT + (ch * LEN_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANTS);
                  
                    // Each value is four BitConverter bytes in machine order; DecodeChannels reads
                    // them back with ToSingle.
                    Array.Copy(BitConverter.GetBytes( item.ServiceAdjustment.PointAValue), 0, data, offsetPointsChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_VALUE, 4);
                    Array.Copy(BitConverter.GetBytes( item.ServiceAdjustment.PointBValue), 0, data, offsetPointsChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_VALUE, 4);
                    Array.Copy(BitConverter.GetBytes( item.ServiceAdjustment.PointAADC), 0, data, offsetPointsChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_ADC, 4);
                    Array.Copy(BitConverter.GetBytes( item.ServiceAdjustment.PointBADC), 0, data, offsetPointsChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_ADC, 4);

                    //hodnoty kalibracnich konstant jsou v float, tak obraceni poradi nelze
                    Array.Copy(BitConverter.GetBytes(item.ServiceAdjustment.CalibConstK), 0, data, offsetSettingsBytesChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_K, 4);
                    Array.Copy(BitConverter.GetBytes(item.ServiceAdjustment.CalibConstQ), 0, data, offsetSettingsBytesChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_Q, 4);


                }// foreach (ChannelSgxSensor item in conf.Channels)
            }
            catch (Exception ex)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.msgError, string.Format(StrLocal.LogMessageSgx, "EncodeChannels"), ex));
                errSum.AddError(ConfigurationBuilderSgxErrorEnum.channelsSectionUnexpectedEncodeError);
            }
        }
        #endregion

        #region Encode channel alarms
        /// <summary>
        /// Encodes both alarms of one channel, so aChan.Alarms must hold at least two entries. The
        /// limit is DataFormat times the value, rounded to one decimal and then to an Int16 by
        /// Convert.ToInt16: 25.3 with DataFormat 10 gives 253. A value outside the Int16 range
        /// throws into the catch of EncodeChannels.
        /// </summary>
        private void EncodeAlarms(int aChIdx, ChannelSgxSensor aChan)
        {
            byte[] alarmLimit = new byte[2];

            for (int i = 0; i < 2; i++)
            {
                Numerics.SetBit(ref data[startIdx + IDX_CHANNEL_ALARM_ENABLED], aChIdx + i * 4, aChan.Alarms[i].Enabled);
                Numerics.SetBit(ref data[startIdx + IDX_CHANNEL_ALARM_DIRECTION], aChIdx + i * 4, aChan.Alarms[i].Direction.Equals(AlarmDirectionEnum.Up));
                data[startIdx + IDX_CHANNEL_ALARM_HYSTERESIS + aChIdx + i * 4] = aChan.Alarms[i].Hysteresis;
                data[startIdx + IDX_CHANNEL_ALARM_DELAY + aChIdx + i * 4] = aChan.Alarms[i].Delay;
                Array.Copy(BitConverter.GetBytes(Convert.ToInt16(Math.Round(aChan.Alarms[i].Limit * aChan.DataFormat, 1))), 0, data, startIdx + IDX_CHANNEL_ALARM_LIMIT + aChIdx * 2 + i * 8, alarmLimit.Length);

            }
        }
        #endregion

        #endregion

        #region Decode

        #region Decode global 
        /// <summary>
        /// Fills conf from the global bytes. An exception stops the rest of this section and is
        /// recorded as globalSectionUnexpectedDecodeError, but Decode still runs DecodeChannels
        /// afterwards.
        /// </summary>
        private void DecodeGlobal()
        {
            try
            {
                Array.Copy(data, startIdx + IDX_SERIAL_NUMBER, conf.SerialNumber.Data, 0, LEN_SERIAL_NUMBER);
                conf.DevKind = (int)data[startIdx + IDX_KIND_LOCAL];
                // Kind is DevKind offset by 4864; DecodeChannels passes it to
                // SgxSensorChannelHelper to choose each slot's channel type.
                conf.Kind = 4864 + conf.DevKind;
                conf.CustomerID = data[startIdx + IDX_CUSTOMER_ID];
                conf.Zone = Numerics.GetBit(data[startIdx + IDX_HW_OPTIONS], BIT_ZONE) ? SgxSensorZoneEnum.Cold : SgxSensorZoneEnum.Normal;
                conf.ProbePressureVersion = data[startIdx + IDX_HW_VER_PRESS];
                // Any hardware byte other than the value of none is reported as live.
                conf.ProbeCO2Version = data[startIdx + IDX_HW_VER_CO2] == (int)SgxSensorCO2SensorTypeEnum.none ? SgxSensorCO2SensorTypeEnum.none : SgxSensorCO2SensorTypeEnum.live;
                Array.Copy(data, startIdx + IDX_BOARD_SER_NO, conf.BoardSN.Data, 0, LEN_SERIAL_NUMBER);
                conf.CustomerID = data[startIdx + IDX_CUSTOMER_ID];
                conf.PressureCorrection = BitConverter.ToInt16(data, startIdx + IDX_PRESSURE_CORRECTION);
                conf.RecordMode = Numerics.GetBit(data[startIdx + IDX_DEVICE_MODE], BIT_RECORD_MODE) ? RecordModeEnum.rmContinuous : RecordModeEnum.rmIntelligent;
                conf.MeasInterval = Numerics.GetBit(data[startIdx + IDX_DEVICE_MODE], BIT_MEASUREMENT_INTERVAL) ? SgxSensorMeasurementIntervalEnum.t10s : SgxSensorMeasurementIntervalEnum.t30s;
                conf.MsgSendingEnabled = Numerics.GetBit(data[startIdx + IDX_DEVICE_MODE], BIT_MSG_SENDING_ENABLED);
                // Stored inverted: a set bit means remote settings are disabled.
                conf.RemoteSettingsEnabled = !Numerics.GetBit(data[startIdx + IDX_DEVICE_MODE], BIT_REMOTE_SETTINGS);
                conf.TCCompOFF = Numerics.GetBit(data[startIdx + IDX_DEVICE_MODE], BIT_TC_COMP_OFF);
                conf.TransmitterPerformance = data[startIdx + IDX_TRANSMITTER_PERFORMANCE]; 
                conf.MsgSendingInterval = data[startIdx + IDX_MSG_SENDING_INTERVAL];
                conf.TCType = data[startIdx + IDX_TC_TYPE];
                // Bytes 0x12, 0x34, 0x56, 0x78 give 0x12345678; this order is fixed, unlike the
                // BitConverter values elsewhere.
                conf.SigfoxModulID = 0;
                conf.SigfoxModulID += (UInt32)(data[startIdx + IDX_SGX_MODULE_ID] * 0x1000000);
                conf.SigfoxModulID += (UInt32)(data[startIdx + IDX_SGX_MODULE_ID +1] * 0x10000);
                conf.SigfoxModulID += (UInt32)(data[startIdx + IDX_SGX_MODULE_ID +2] * 0x100);
                conf.SigfoxModulID += (UInt32)data[startIdx + IDX_SGX_MODULE_ID +3];
                
            }
            catch(Exception ex)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.msgError, string.Format(StrLocal.LogMessageUL, "DecodeGlobal"), ex));
                errSum.AddError(ConfigurationBuilderSgxErrorEnum.globalSectionUnexpectedDecodeError);
            }
        }
        #endregion

        #region Decode channel alarms
        /// <summary>
        /// Replaces aChan.Alarms[0] and [1] with new alarm objects, so DataFormat must already be
        /// set on aChan. Binary channels get a fixed limit of 0.5 and hysteresis 0 whatever the
        /// bytes hold; the others divide the stored Int16 by DataFormat, so 253 with DataFormat 10
        /// gives 25.3.
        /// </summary>
        private void DecodeChannelAlarms(int aChanIdx, ChannelSgxSensor aChan)
        {
            AlarmSgxSensor alarm = null;

            for (int i = 0; i < 2; i++)
            {
                alarm = new AlarmSgxSensor(conf, aChan.Type)
                {
                    Enabled = Numerics.GetBit(data[startIdx + IDX_CHANNEL_ALARM_ENABLED], aChanIdx + i * 4),
                    Direction = Numerics.GetBit(data[startIdx + IDX_CHANNEL_ALARM_DIRECTION], aChanIdx + i * 4) ? AlarmDirectionEnum.Up : AlarmDirectionEnum.Down
                };

                if (aChan.IsBinar)
                {
                    alarm.Limit = 0.5f;
                    alarm.Hysteresis = 0;
                }
                else
                {
                    alarm.Limit = (float)BitConverter.ToInt16(data, startIdx + IDX_CHANNEL_ALARM_LIMIT + aChanIdx * 2 + i * 8) / (float)(aChan.DataFormat);
                    alarm.Hysteresis = data[startIdx + IDX_CHANNEL_ALARM_HYSTERESIS + aChanIdx + i * 4];
                }

                alarm.Delay = data[startIdx + IDX_CHANNEL_ALARM_DELAY + aChanIdx + i * 4];
                alarm.DataFormat = aChan.DataFormat;

                aChan.Alarms[i] = alarm;
            }
        }
        #endregion

        #region Decode channels
        /// <summary>
        /// Visits the four slots, takes each type from conf.Kind and the 1-based slot number, and
        /// appends only channels whose type is not chanNone to conf.Channels, adding to any
        /// channels already there. An exception stops the remaining slots, keeps channels already
        /// added and is recorded as channelsSectionUnexpectedDecodeError.
        /// </summary>
        private void DecodeChannels()
        {
            try
            {
                ChannelSgxSensor channel;
                int offsetPointsChannelAdjustment = 0;
                int offsetSettingsBytesChannelAdjustment = 0;

                for (int i = 0; i < 4; i++)
                {
                    channel = new ChannelSgxSensor();
                    channel.Type = SgxSensorChannelHelper.GetChannelType(conf.Kind, i + 1);

                    if (!channel.Type.Equals(SgxSensorChannelTypeEnum.chanNone))
                    {
                        if (channel.Type == SgxSensorChannelTypeEnum.chanTemperatureTC)
                        {
                            channel.ThermocoupleType = conf.TCTypeStr;
                        }
                        channel.Number = (byte)(i + 1);
                        channel.DataFormat = SgxSensorChannelHelper.GetChannelValuesFormat(channel.Type);
                        // The recording bit of slot i is read for every type and then replaced for
                        // the two counter-modifier types.
                        channel.Recording = Numerics.GetBit(data[startIdx + IDX_CHANNEL_RECORDING], i);

                        if (channel.Type == SgxSensorChannelTypeEnum.chanPulseCountModifier)
                        {
                            channel.Recording = !Numerics.GetBit(data[startIdx + IDX_USR_REG], BIT_COUNTER_MODE);
                        }

                        if (channel.Type == SgxSensorChannelTypeEnum.chanGeneralCountModifier)
                        {
                            channel.Recording = Numerics.GetBit(data[startIdx + IDX_USR_REG], BIT_COUNTER_MODE);
                        }

                        channel.Decimals = SgxSensorChannelHelper.GetChannelDecimals(channel.DataFormat);
                        channel.BinaryInputType = (Numerics.GetBit(data[startIdx + IDX_CHANNEL_BINAR_MODE_HI + i * 2], BIT_CHAN_BINAR_INPUT_TYPE) ? BinaryInputTypeEnum.First : BinaryInputTypeEnum.Second);
                        channel.BinarStateLo = (byte)(data[startIdx + IDX_CHANNEL_BINAR_MODE_LO + i * 2] & 0x3F);
                        channel.BinarStateHi = (byte)(data[startIdx + IDX_CHANNEL_BINAR_MODE_HI + i * 2] & 0x3F);
                        channel.SuppressInputChangesSending = Numerics.GetBit(data[startIdx + IDX_CHANNEL_BINAR_MODE_HI + i * 2], BIT_CHAN_BINAR_SUPPRESS);

                        // 240 and 241 map back to none and variable; another byte is a probe only
                        // if CableCorrectionProbeEnum defines it, and anything else falls back to
                        // none.
                        switch (data[startIdx + IDX_CHANNEL_CABLE_MODE + i * 4])
                        {
                            case 240: channel.CableCorrectionMode = CableCorrectionModeEnum.ccmNone; break;
                            case 241: channel.CableCorrectionMode = CableCorrectionModeEnum.ccmVariable; break;
                            default:
                                if (Enum.IsDefined(typeof(CableCorrectionProbeEnum), (int)data[startIdx + IDX_CHANNEL_CABLE_MODE + i * 4]))
                                {
                                    channel.CableCorrectionMode = CableCorrectionModeEnum.ccmProbe;
                                    channel.CableCorrectionProbeID = (CableCorrectionProbeEnum)data[startIdx + IDX_CHANNEL_CABLE_MODE + i * 4];
                                }
                                else
                                {
                                    channel.CableCorrectionMode = CableCorrectionModeEnum.ccmNone;
                                }
                                break;
                        }
                        // The raw byte is read as signed, so 251 becomes -5, which gives -0.5 with
                        // DataFormat 10.
                        channel.CableResistance = ((float)(sbyte)data[startIdx + IDX_CHANNEL_CABLE_RESIST + i]) / (float)channel.DataFormat;
                        channel.CableLength = data[startIdx + IDX_CHANNEL_CABLE_LEN + i * 4];
                        channel.CableCross = (float)data[startIdx + IDX_CHANNEL_CABLE_CROSS + i * 4] / 100;
                        // Alarms are decoded after DataFormat is set because their limits are
                        // divided by it.
                        DecodeChannelAlarms(i, channel);

                        //service Adjustment
                        offsetPointsChannelAdjustment = startIdx + IDX_CHAN_SERICE_ADJUSTMENT + (i * LEN_CHAN_SERVICE_ADJUSTMENT_POINTS_SETTING);
                        offsetSettingsBytesChannelAdjustment = startIdx + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT + (i * LEN_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANTS);

                        channel.ServiceAdjustment.PointAValue = BitConverter.ToSingle(data, (int) offsetPointsChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_VALUE);
                        channel.ServiceAdjustment.PointBValue = BitConverter.ToSingle(data, (int) offsetPointsChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_VALUE);
                        channel.ServiceAdjustment.PointAADC = BitConverter.ToSingle(data, (int)offsetPointsChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_ADC);
                        channel.ServiceAdjustment.PointBADC = BitConverter.ToSingle(data, (int)offsetPointsChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_ADC);

                        channel.ServiceAdjustment.CalibConstK = BitConverter.ToSingle(data, (int)offsetSettingsBytesChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_K);
                        channel.ServiceAdjustment.CalibConstQ = BitConverter.ToSingle(data, (int)offsetSettingsBytesChannelAdjustment + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_Q);
                        
                        conf.Channels.Add(channel);

                    }
                }
            }
            catch (Exception ex)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.msgError, string.Format(StrLocal.LogMessageSgx, "DecodeChannels"), ex));
                errSum.AddError(ConfigurationBuilderSgxErrorEnum.channelsSectionUnexpectedDecodeError);
            }
        }
        #endregion

        #endregion

        #region Public methods
        /// <summary>
        /// Writes conf into aOutput in place from aIndex, so the array must already be large enough
        /// and hold the bytes this method does not write. If aInput is not a
        /// ConfigurationSgxSensor, conf becomes null and EncodeGlobal throws. Returns true only
        /// when neither section recorded an error.
        /// </summary>
        public bool Encode(Melvitia.Configuration.Types.Configuration aInput, ref byte[] aOutput, int aIndex, out ConfigurationBuilderError aError)
        {
            aError = new ConfigurationBuilderSgxSensorError();
            errSum = aError as ConfigurationBuilderSgxSensorError;
            conf = aInput as ConfigurationSgxSensor;
            startIdx = aIndex;
            data = aOutput;

            EncodeGlobal();
            EncodeChannels();

            return !aError.IsError;
        }

        /// <summary>
        /// Sets Firmware first, and the cast throws InvalidCastException for a configuration of
        /// another type. The index check accepts 0 through aInput.Length but not that the whole
        /// image fits; a buffer that is too short shows up as section errors in aErrorSummary.
        /// </summary>
        public bool Decode(byte[] aInput, int aIndex, Melvitia.Configuration.Types.Configuration aOutput, FirmwareMelvitiaType fw, out ConfigurationBuilderError aErrorSummary)
        {
            aOutput.Firmware = fw;
            aErrorSummary = new ConfigurationBuilderSgxSensorError();
            data = aInput;
            conf = (ConfigurationSgxSensor)aOutput;
            errSum = aErrorSummary as ConfigurationBuilderSgxSensorError;
            startIdx = aIndex;

            if(aIndex < 0 || aIndex > aInput.Length)
            {
                throw new ArgumentException(StrLocal.ExcMessage7);
            }

            DecodeGlobal();
            DecodeChannels();

            return !aErrorSummary.IsError;
        }


        #endregion
    }
}
