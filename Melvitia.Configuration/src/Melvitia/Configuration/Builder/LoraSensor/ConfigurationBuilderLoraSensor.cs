/*
 * Decodes a Lora sensor configuration from raw bytes into a ConfigurationLoraSensor. Decode copies
 * the bytes from the given index onward, has LoraSensorDeviceConfEncDec parse them against the
 * firmware, then maps the parsed model's global fields and channels onto the output. Fields the
 * model does not carry are filled with fixed defaults. Any exception after the index check is
 * logged and recorded as unknownError, and the result tells whether the fresh error summary stayed
 * empty.
 */
using Melvitia.Configuration.Builder.Resources;
using Melvitia.Configuration.Types.LoraSensor;
using Melvitia.ServiceUtils.EventHandlers;
using Melvitia.Types;
using ConvertUtils = Melvitia.Utils.ConvertUtils;
using System;
using System.Linq;

namespace Melvitia.Configuration.Builder.LoraSensor
{
    /// <summary> Configuration builder for Lora Sensor. Inherits <see cref="ConfigurationBuilder"/>. </summary>
    public class ConfigurationBuilderLoraSensor : ConfigurationBuilder
    {
        /// <summary>
        /// Per-call state, assigned at the start of Decode and overwritten by each call.
        /// </summary>
        private byte[] data = null;
        private ConfigurationLoraSensor conf = null;
        private ConfigurationBuilderLoraSensorError errSum = null;
        private int startIdx = 0;


        /// <summary>
        /// The handler goes to the base class; Decode reports caught exceptions through
        /// OnLogMessageEvent.
        /// </summary>
        public ConfigurationBuilderLoraSensor(LogMessageEventHandler aLogMessageEvent)
            : base(aLogMessageEvent) { }


        /// <summary> Build configuration from raw bytes starting at given index. </summary>
        /// <param name="aInput">raw configuration source</param>
        /// <param name="aOutput">output configuration</param>
        /// <returns>true if there is no error; otherwise false and error is stored in ErrorSummary</returns>
        public bool Decode(byte[] aInput, int aIndex, Types.Configuration aOutput, FirmwareMelvitiaType fw, out ConfigurationBuilderError aErrorSummary)
        {
            aOutput.Firmware = fw;

            aErrorSummary = new ConfigurationBuilderLoraSensorError();
            data = aInput;
            // A hard cast, so an output that is not ConfigurationLoraSensor throws to the caller
            // instead of being recorded as an error.
            conf = (ConfigurationLoraSensor)aOutput;
            errSum = aErrorSummary as ConfigurationBuilderLoraSensorError;
            startIdx = aIndex;

            // An index equal to the length is accepted and yields an empty buffer; this
            // ArgumentException is thrown outside the try, so it reaches the caller.
            if ((aIndex < 0) || (aIndex > aInput.Length))
                throw new ArgumentException(StrLocal.ExcMessage7);

            // Bytes from aIndex to the end are copied, e.g. index 4 of a 20-byte input gives 16
            // bytes.
            byte[] bytesToParse = new Byte[aInput.Length - aIndex];
            Array.Copy(aInput, aIndex, bytesToParse, 0, bytesToParse.Length);

            try
            {
                Common.NetStandard.DeviceSpecific.LoraSensor.DeviceConf.LoraSensorDeviceConfModel enc = new Common.NetStandard.DeviceSpecific.LoraSensor.DeviceConf.LoraSensorDeviceConfEncDec().Decode(bytesToParse, fw);

                // Writes an integer as four BCD bytes, reversed, into the existing Data array of a
                // serial-number object.
                void intToSNType(int from, SerialNumberType to)
                {
                    byte[] tmpArr = new byte[4];
                    ConvertUtils.Numerics.IntToBcd(from, tmpArr, 0, 4);
                    Array.Reverse(tmpArr);
                    Array.Copy(tmpArr, to.Data, 4);
                }

                intToSNType(enc.SerNum, conf.SerialNumber);

                conf.DevKind = (int)enc.Kind;
                // Kind is the device kind offset by 5120, e.g. kind 3 gives 5123; channel types
                // below are looked up with this Kind.
                conf.Kind = 5120 + conf.DevKind;

                conf.ProbePressureVersion = enc.HWPress;
                // Only codes 0, 1 and 2 are accepted; any other value throws, and the whole decode
                // ends as unknownError.
                conf.ProbeCO2Version = enc.HWCO2 switch
                {
                    0 => LoraSensorCO2SensorTypeEnum.Unavailable,
                    1 => LoraSensorCO2SensorTypeEnum.Sensor1,
                    2 => LoraSensorCO2SensorTypeEnum.Sensor2,
                    _ => throw new Exception($"{nameof(enc.HWCO2)} has invalid value"),
                };
                conf.CustomerID = enc.CustID;
                intToSNType(enc.ProductID, conf.BoardSN);
                conf.PressureCorrection = enc.IntCorPress;

                // These settings are not read from the parsed model; every decode sets the same
                // values.
                conf.RecordMode = RecordModeEnum.Continual;
                conf.MeasInterval = LoraSensorMeasurementIntervalEnum.OneMin;
                conf.MsgSendingEnabled = true;
                conf.RemoteSettingsEnabled = true;
                conf.TCCompOFF = true;
                conf.MsgSendingInterval = enc.SendInt;

                #region channels
                foreach (var cCh in enc.Channels)
                {
                    ChannelLoraSensor confCh = new();
                    // A channel whose type resolves to NoSensor throws, so one such channel fails
                    // the decode while channels added before it stay in the output.
                    confCh.Type = LoraSensorChannelHelper.GetChannelType(conf.Kind, cCh.ChNum);
                    if (confCh.Type.Equals(LoraSensorChannelTypeEnum.NoSensor))
                    {
                        throw new System.InvalidOperationException();
                    }
                    confCh.Number = cCh.ChNum;
                    confCh.DataFormat = LoraSensorChannelHelper.GetChannelValuesFormat(confCh.Type);
                    confCh.Recording = cCh.ChON;
                    // Decimals follow from the format, which itself follows from the channel type.
                    confCh.Decimals = LoraSensorChannelHelper.GetChannelDecimals(confCh.DataFormat);

                    // Binary-input settings are reset to the same defaults for every channel.
                    confCh.BinaryInputType = BinaryInputTypeEnum.Switch;
                    confCh.BinarStateLo = 0;
                    confCh.BinarStateHi = 0;
                    confCh.SuppressInputChangesSending = false;

                    // SingleOrDefault throws when two probe settings share a channel number, which
                    // also ends as unknownError; a channel without one keeps its default cable
                    // settings.
                    var ptCfg = enc.ExtPt1000ProbeCfgs.SingleOrDefault(x => x.ChNum == cCh.ChNum);
                    if (ptCfg != null)
                    {
                        // Codes 240 and 241 pick a correction mode directly; other codes mean a
                        // standard probe when CableCorrectionProbeEnum defines them, otherwise
                        // OneWire.
                        switch (ptCfg.Probe)
                        {
                            case 240:
                                confCh.CableCorrectionMode = CableCorrectionModeEnum.Own;
                                break;
                            case 241:
                                confCh.CableCorrectionMode = CableCorrectionModeEnum.OneWire;
                                break;
                            default:
                                if (Enum.IsDefined(typeof(CableCorrectionProbeEnum), (int)ptCfg.Probe))
                                {
                                    confCh.CableCorrectionMode = CableCorrectionModeEnum.StandardProbe;
                                    confCh.CableCorrectionProbeID = (CableCorrectionProbeEnum)ptCfg.Probe;
                                }
                                else
                                {
                                    confCh.CableCorrectionMode = CableCorrectionModeEnum.OneWire;
                                }
                                break;
                        }

                        // The raw resistance is read as a signed byte and divided by the format's
                        // numeric value, e.g. 250 becomes -6 and, with a format value of 10, -0.6.
                        confCh.CableResistance = (sbyte)ptCfg.RCab / (float)confCh.DataFormat;
                        confCh.CableLength = ptCfg.CableL;
                        // The cross-section is stored in hundredths, e.g. 75 gives 0.75.
                        confCh.CableCross = ptCfg.CableS / 100f;
                    }

                    AlarmLoraSensor confAl = null;
                    foreach (var cAl in cCh.Alarms)
                    {
                        confAl = new AlarmLoraSensor(conf, confCh.Type);
                        confAl.Enabled = cAl.On;
                        confAl.Direction = cAl.Dir ? AlarmDirectionEnum.Wideout : AlarmDirectionEnum.Narrowout;
                        // The limit is scaled by the channel format like the cable resistance,
                        // e.g. 235 with a format value of 10 gives 23.5.
                        confAl.Limit = cAl.IntVal / (float)confCh.DataFormat;
                        confAl.Hysteresis = cAl.Hyst;
                        confAl.Delay = cAl.Del;
                        confAl.DataFormat = confCh.DataFormat;
                        // Alarm numbers are 1-based, so number 1 fills slot 0; a number outside
                        // the array throws and ends as unknownError.
                        confCh.Alarms[cAl.AlNum - 1] = confAl;
                    }

                    conf.Channels.Add(confCh);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Every failure, whatever its cause, is logged and collapsed into the single
                // unknownError entry.
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.Error, string.Format(StrLocal.LogMessageUL, nameof(ConfigurationBuilderLoraErrorEnum.unknownError)), ex));
                errSum.AddError(ConfigurationBuilderLoraErrorEnum.unknownError);
            }

            // True only when no error was recorded; after a failure the output may already hold
            // partial data.
            return !aErrorSummary.IsError;
        }
    }
}
