/*
 * Converts RSLogger device configuration in both directions: raw configuration bytes are turned
 * into a ConfigurationRSLogger object, and that object is turned back into raw bytes, with
 * RSLoggerLibrary doing the byte-level work through its LibConfiguration and channel lists. On the
 * decode path, the MSXEntries overload parses the record-information block and pulls the device
 * times and auto-start fields out of a 32-byte device-info block. It then hands the configuration
 * block to the byte-array Decode, which loads libConf/libChanConf from the library and copies them
 * field by field into the configuration. Encode runs the mirror path: it builds a fresh libConf
 * and six channel entries from the configuration, then asks the library to write the bytes. The
 * three private fields carry state between these steps and are overwritten on every call, and
 * ErrorSummary is cleared at the start of each public method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melvitia.MSXUtils;
using Melvitia.MSXUtils.RSLogger;
using Melvitia.Types;
using Melvitia.Configuration.Types.RSLogger;
using Melvitia.DelphiToDotNetUtils.RSLogger;
using Melvitia.StringUtils;

namespace Melvitia.Configuration.Builder.RSLogger
{
    /// <summary>
    /// Konfigurációgeneráló RSLogger-hez
    /// </summary>
    public class ConfigurationBuilderRSLogger : ConfigurationBuilder
    {
        /// <summary>
        /// Device-level settings as the library sees them; filled by the library on decode and
        /// rebuilt from scratch on encode.
        /// </summary>
        private LibConfiguration libConf;
        /// <summary>
        /// Per-channel library entries; on encode it holds exactly six entries, numbered 1 to 6 in
        /// order.
        /// </summary>
        private List<LibChannelConfiguration> libChanConf;
        /// <summary>
        /// The configuration being filled (decode) or read (encode); it is replaced only when the
        /// argument passed in is a ConfigurationRSLogger.
        /// </summary>
        private ConfigurationRSLogger configuration;

        /// <summary>
        /// Get the error summary
        /// </summary>
        public ConfigurationBuilderRSLoggerError ErrorSummary { get; private set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ConfigurationBuilderRSLogger() : base (null)
        {
            // Created once per builder; the public methods clear its Errors set instead of
            // replacing it, so callers may keep a reference to it.
            ErrorSummary = new ConfigurationBuilderRSLoggerError();
        }

        /// <summary>
        /// Konfigurációhoz tartozó automatikus indítási dátum mezőinek generálása.
        /// </summary>
        /// <param name="aConfTimeProps">Konfigurációhoz tartozó időpontok</param>
        private void SetAutomaticStartTime(RSLoggerConfigurationTimeProperties aConfTimeProps)
        {
            // The defaults written here stay in place only if an exception other than
            // ArgumentException escapes the try block below.
            DateTime now = DateTime.Now;

            configuration.AutoStart = false;
            configuration.AutoStartTime = now;

            byte day = 1, hour = 0, minute = 0;

            try
            {
                // The masks keep the low six bits of day and hour and the low seven bits of minute
                // before conversion, e.g. a raw day byte 0xE5 becomes 0x25.
                day = Melvitia.Utils.ConvertUtils.Numerics.BcdToInt((byte)(aConfTimeProps.AutoStartDay & 0x3F));
                hour = Melvitia.Utils.ConvertUtils.Numerics.BcdToInt((byte)(aConfTimeProps.AutoStartHour & 0x3F));
                minute = Melvitia.Utils.ConvertUtils.Numerics.BcdToInt((byte)(aConfTimeProps.AutoStartMinute & 0x7F));
                DateTime month = new DateTime(now.Year, now.Month, 1);

                // Starting from the first of the current month, moves forward a month at a time
                // until the day exists in that month and the resulting time is not earlier than
                // now. Example: now is the 20th at 12:00 and day is 10, so this month's 10th is
                // past and the next month is used. Day 31 skips 30-day months. A day above 31 ends
                // the loop at once, and the constructor below then throws ArgumentException; day
                // 0, an hour above 23 or a minute above 59 throw inside the condition.
                while (day <= 31 && (day > DateTime.DaysInMonth(month.Year, month.Month) || new DateTime(month.Year, month.Month, day, hour, minute, 0) < now))
                {
                    month = month.AddMonths(1);
                }

                DateTime autoStart = new DateTime(month.Year, month.Month, day, hour, minute, 0);

                configuration.AutoStartTime = autoStart;
                // Auto start is reported only when the stored fields gave a valid date and the
                // library flag DevDLY_ON is set, so libConf must already be loaded.
                configuration.AutoStart = libConf.DevDLY_ON;
            }
            catch (ArgumentException)
            {
                // Fallback: midnight of the day one hour from now, e.g. 23:30 gives the next day
                // at 00:00, while 10:00 gives today at 00:00.
                now = now.AddHours(1);

                configuration.AutoStartTime = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                configuration.AutoStart = false;
            }
        }

        /// <summary>
        /// Library konfiguráció és csatorna konfiguráció konvertálása ConfigurationRSLogger-re
        /// </summary>
        /// <param name="aConfTimeProps">Konfigurációnak szóló időpontok</param>
        private void ConvertLibConfToConfiguration(RSLoggerConfigurationTimeProperties aConfTimeProps)
        {
            // Raised for the whole copy and lowered in the finally block, so an exception part way
            // through does not leave the flag set.
            configuration.IsConfigurationBuilding = true;

            try
            {
                //konfig alapadatok kiolvasása
                configuration.Firmware = new Melvitia.Types.FirmwareMelvitiaType(BitConverter.GetBytes(libConf.Firmware));
                // The serial number is written to four bytes by IntToBcd and then reversed;
                // ConvertConfigurationToLibConf undoes this by reversing before BcdToInt.
                byte[] serialNo = new byte[4];
                Melvitia.Utils.ConvertUtils.Numerics.IntToBcd(libConf.SerialNumber, serialNo, 0, 4);
                Array.Reverse(serialNo);
                configuration.SerialNumber.Data = serialNo;
                configuration.Kind = libConf.DeviceType;
                configuration.DevKind = libConf.DeviceType;
                // The library string is cut to DescriptionLen (at most 255), then trailing '\0'
                // characters and trailing whitespace are removed; the channel strings below use
                // the same pattern.
                configuration.DeviceDescription = StringHelper.GetTerminatedString(libConf.Description, 0, libConf.DescriptionLen, 255).TrimEnd('\0').TrimEnd();
                // Library dates are OLE Automation doubles, converted back with ToOADate on
                // encode.
                configuration.ProductionDate = DateTime.FromOADate(libConf.DateOfProduction);
                configuration.SwitchedOn = libConf.DevDEV_ON;

                // The first group of kinds takes DevBIN_ON as is. The second group accepts it only
                // from firmware 272 upward, and every other kind reports false. The encode side
                // uses its own threshold of above 261.
                switch ((RSLoggers)configuration.Kind)
                {
                    case RSLoggers.rsBL:
                    case RSLoggers.rsBLX:
                    case RSLoggers.rsDLRF:
                    case RSLoggers.rsTH:
                    case RSLoggers.rsTC:
                    case RSLoggers.rsTU:
                        configuration.IsControlledByExternalSignal = libConf.DevBIN_ON;
                        break;
                    case RSLoggers.rsSGE:
                    case RSLoggers.rsSG:
                    case RSLoggers.rsDL5:
                    case RSLoggers.rsDL2:
                        configuration.IsControlledByExternalSignal = (libConf.Firmware >= 272) && libConf.DevBIN_ON;
                        break;
                    default:
                        configuration.IsControlledByExternalSignal = false;
                        break;
                }

                configuration.SwitchOnByMagnet = libConf.DevMAG_ON;
                configuration.SwitchOffByMagnet = libConf.DevMAG_OFF;
                // Runs after the basic fields because it reads libConf.DevDLY_ON.
                SetAutomaticStartTime(aConfTimeProps);

                // Preset to false so that kinds not listed in the switch below report false.
                configuration.LowPowerConsumption = false;

                switch (configuration.Kind)
                {
                    case (int)RSLoggers.rsSGX:
                    case (int)RSLoggers.rsMUX:
                        configuration.LowPowerConsumption = (libConf.Firmware >= 533) && libConf.DevMOD_SAV_ON;
                        break;
                    case (int)RSLoggers.rsTHDRF:
                    case (int)RSLoggers.rsTHRF:
                    case (int)RSLoggers.rsTCRF:
                    case (int)RSLoggers.rsSGRF:
                        configuration.LowPowerConsumption = (libConf.Firmware >= 277) && libConf.DevMOD_SAV_ON;
                        break;
                }

                configuration.BatteryDateOfReplace = DateTime.FromOADate(libConf.DateOfBatteryReplace);
                configuration.BatteryCapacityNominal = libConf.DevBatNomCapacity;
                configuration.BatteryCapacityActual = libConf.DevBatActCapacity;
                configuration.BatteryCapacityActualPercent = libConf.DevBatPercCapacity;
                configuration.BatteryCalibrationConstant = libConf.DevBattCalibration;
                configuration.BatteryCyclesCount = libConf.MeasuringCyclesCount;

                // SetPoint unless the library's DevMIMO_AL flag selects MinimumMaximumMean.
                configuration.RecordMode = RecordTypeRSLoggerEnum.SetPoint;

                if (libConf.DevMIMO_AL)
                    configuration.RecordMode = RecordTypeRSLoggerEnum.MinimumMaximumMean;

                configuration.RecordInterval = libConf.RecordIntervalSec;
                // NonCyclic maps to Linear, otherwise Cyclic; the encode side maps back with the
                // same rule.
                configuration.RecordWriteMethod = libConf.NonCyclic ? Types.RecordWriteMethodEnum.Linear : Types.RecordWriteMethodEnum.Cyclic;

                configuration.ExternalSignalPolarity = ExternalSignalPolarityEnum.Falling;

                if (libConf.DevLEVEL_ON)
                    configuration.ExternalSignalPolarity = ExternalSignalPolarityEnum.Rising;

                configuration.CounterOverflowEnabled = libConf.DevOVRFL_ON;
                // Counter-as-increment is honoured only for rsDLRF; other kinds report false even
                // if the library flag is set.
                configuration.CounterAsIncrement = (configuration.Kind == (int)RSLoggers.rsDLRF) && libConf.DevCounterIncrement;

                configuration.DisplayIsSwitchedOn = libConf.DevDisp_on;
                configuration.PermanentAlarmIndication = libConf.DevIndal_trv;
                configuration.ShowMinMax = libConf.DevMinmax_on;

                // Magnet min/max reset needs the flag, firmware 276 or newer, and a kind other
                // than rsDLRF.
                configuration.MinMaxResetByMagnet = libConf.DevCMM_MAG && (libConf.Firmware >= 276) && (libConf.DeviceType != (int)RSLoggers.rsDLRF);

                // When both are on, the min/max reset wins and switch-off by magnet is cleared.
                if (configuration.MinMaxResetByMagnet && configuration.SwitchOffByMagnet)//mágnessel kapsolható ki és mágnessel nullázható sem bekapcsolható
                    configuration.SwitchOffByMagnet = false;

                configuration.ShowDewPoint = libConf.ShowDP;
                configuration.ShowDifference = libConf.ShowDiff;
                configuration.ShowBinChannels = libConf.ShowBinCh;
                configuration.ShowVoltageChannels = libConf.ShowVoltCh;

                configuration.Security.Enabled = libConf.PassProtect;
                // Copies as many bytes as configuration.Security.PasswordHash holds, so
                // libConf.PassHash must be at least that long; otherwise Array.Copy throws and
                // Decode reports ConversionError.
                Array.Copy(libConf.PassHash, 0, configuration.Security.PasswordHash, 0, configuration.Security.PasswordHash.Length);

                //csatornák kiolvasása
                ChannelRSLogger channel = null;

                // Only entries with ChanExists set become channels, and their numbers come from
                // ChanNumber, not from the list position.
                for (int i = 0; i < libChanConf.Count; i++)
                {
                    LibChannelConfiguration chan = libChanConf[i];

                    if (chan.ChanExists)
                    {
                        
                        channel = new ChannelRSLogger(configuration)
                        {
                            Number = (byte)chan.ChanNumber,
                            Description = StringHelper.GetTerminatedString(chan.ChanDescription, 0, chan.ChanDescriptionLen, 255).TrimEnd('\0').TrimEnd(),
                            InputType = (InputTypeEnum)chan.ChanType,
                        };

                        // Channel 5 may be a derived channel. DiffChannel makes it diff; otherwise
                        // DiffCounterChannel makes it d1_count_diff when the stored type is
                        // support_d1_count and d2_count_diff for any other type. With neither flag
                        // set, the stored type stays.
                        if (channel.Number == 5)
                        {
                            if (libConf.DiffChannel)
                            {
                                channel.InputType = InputTypeEnum.diff;
                            }
                            else if (libConf.DiffCounterChannel)
                            {
                                switch (channel.InputType)
                                {
                                    case InputTypeEnum.support_d1_count:
                                        channel.InputType = InputTypeEnum.d1_count_diff;
                                        break;
                                    default:
                                        channel.InputType = InputTypeEnum.d2_count_diff;
                                        break;
                                }
                            }
                        }
                        else if (channel.Number == 6)
                        {
                            // Channel 6 becomes dewpoint only when DPChannel is set; otherwise it
                            // keeps its stored type.
                            if (libConf.DPChannel)
                                channel.InputType = InputTypeEnum.dewpoint;
                        }

                        channel.Decimals = (byte)chan.ChanDecimalPlaces;
                        channel.PhysicalUnit = StringHelper.GetTerminatedString(chan.ChanUnit, 0, chan.ChanUnitLen, 255).TrimEnd('\0').TrimEnd();
                        // Channels 5 and 6 are always marked as recording, whatever ChanOn says;
                        // encode writes ChanOn the same way.
                        channel.Recording = chan.ChanOn || channel.Number == 5 || channel.Number == 6;
                        channel.ExternalProbe = chan.ChanExternal;
                        channel.CanSwitchedOff = chan.ChanSwitchable;
                        channel.BinarStateOnDescription = StringHelper.GetTerminatedString(chan.ChanBinOnDescription, 0, chan.ChanBinOnDescriptionLen, 255).TrimEnd('\0').TrimEnd();
                        channel.BinarStateOffDescription = StringHelper.GetTerminatedString(chan.ChanBinOffDescription, 0, chan.ChanBinOffDescriptionLen, 255).TrimEnd('\0').TrimEnd();

                        // For d1_ON inputs, an empty state label or one longer than 8 characters
                        // is replaced by "ON" or "OFF".
                        switch(channel.InputType)
                        {
                            case InputTypeEnum.d1_ON:

                                if (string.IsNullOrEmpty(channel.BinarStateOnDescription) || channel.BinarStateOnDescription.Length > 8)
                                    channel.BinarStateOnDescription = "ON";

                                if (string.IsNullOrEmpty(channel.BinarStateOffDescription) || channel.BinarStateOffDescription.Length > 8)
                                    channel.BinarStateOffDescription = "OFF";

                                break;
                        }         

                        channel.Alarm.Enabled = chan.ChanAlarm;
                        channel.Alarm.LimitUpper = chan.ChanAlarmH;
                        channel.Alarm.LimitBottom = chan.ChanAlarmL;

                        // User calibration is enabled only for Pt100 and the two support counter
                        // types, and never on rsSGMINI1.
                        channel.UserCalibration.Enabled = false;

                        switch(channel.InputType)
                        {
                            case InputTypeEnum.Pt100:
                            case InputTypeEnum.support_d1_count:
                            case InputTypeEnum.support_d2_count:
                                if (configuration.Kind != (int)RSLoggers.rsSGMINI1)//Az SGMINI1-nél nincs felhasználói kalibráció.
                                    channel.UserCalibration.Enabled = true;
                                break;
                        }

                        // The calibration points are copied only when user calibration is enabled;
                        // otherwise the channel keeps its own defaults.
                        if(channel.UserCalibration.Enabled)
                        {
                            channel.UserCalibration.PointASource = (float)chan.ChanUserCalFromLo;
                            channel.UserCalibration.PointBSource = (float)chan.ChanUserCalFromHi;
                            channel.UserCalibration.PointATarget = (float)chan.ChanUserCalToLo;
                            channel.UserCalibration.PointBTarget = (float)chan.ChanUserCalToHi;
                        }

                        // The K and Q constants are copied whether or not user calibration is
                        // enabled.
                        channel.UserCalibration_K = chan.chanUserCalK;
                        channel.CableLenCorrectionValueQ = chan.chanUserCalQ;
                        channel.Calibration_K = chan.ChanCalK;
                        channel.Calibration_Q = chan.ChanCalQ;

                        // ChanCalK and ChanCalQ feed both Calibration_K/Q above and the service
                        // calibration constants.
                        channel.ServiceCalibration.ConstK = chan.ChanCalK;
                        channel.ServiceCalibration.ConstQ = chan.ChanCalQ;
                        channel.ServiceCalibration.PointBottom = chan.ChanCalValueLo;
                        channel.ServiceCalibration.PointUpper = chan.ChanCalValueHi;
                        channel.ServiceCalibration.ADCForBottomPoint = chan.ChanCalADCLo;
                        channel.ServiceCalibration.ADCForUpperPoint = chan.ChanCalADCHi;
                        channel.ServiceCalibration.ADCReferenceForBottomPoint = chan.ChanRefADCLo;
                        channel.ServiceCalibration.ADCReferenceForUpperPoint = chan.ChanRefADCHi;

                        configuration.Channels.Add(channel);
                    }
                }

                //ADC-felbontás növelése
                configuration.ADCLinearization = libConf.DevADCLin;
                // Exactly eight correction values; both arrays must hold at least eight entries or
                // Array.Copy throws.
                Array.Copy(libConf.DevADCLinCorr, 0, configuration.ADCLinearizationCorrection, 0, 8);
            }
            finally
            {
                configuration.IsConfigurationBuilding = false;
            }
        }

        /// <summary>
        /// String konvertálása Library által elfogadott tömbbe
        /// </summary>
        /// <param name="aStr">Bemeneti stringbe bevitt szöveg</param>
        /// <param name="aProperty">Kimeneti tömb</param>
        private static void ConvertStringToLibArray(string aStr, ref byte[] aProperty)
        {
            // Pads with '\0' up to 256 characters, then encodes with the system default encoding.
            // For "ABC" that is 3 characters plus 253 nulls, or 256 bytes with a single-byte code
            // page. Longer strings are not shortened. The ref parameter receives a new array,
            // replacing the one the field held.
            string s = aStr.PadRight(256, '\0');
            aProperty = Encoding.Default.GetBytes(s);
        }

        /// <summary>
        /// Az automatikus indítási dátum átkonvertálása RSLogger által elfogadott formátumba.
        /// </summary>
        /// <param name="props">Konfigurációhoz szóló időpontok</param>
        private void GetAutomaticStartTime(RSLoggerConfigurationTimeProperties props)
        {
            // DevDLY_ON mirrors AutoStart; when auto start is off, the time properties are left
            // untouched.
            libConf.DevDLY_ON = configuration.AutoStart;

            if (configuration.AutoStart)
            {
                try
                {
                    // The time properties object belongs to the caller and is changed in place.
                    props.AutoStartDay = Melvitia.Utils.ConvertUtils.Numerics.IntToBcd(configuration.AutoStartTime.Day);
                    props.AutoStartHour = Melvitia.Utils.ConvertUtils.Numerics.IntToBcd(configuration.AutoStartTime.Hour);
                    props.AutoStartMinute = Melvitia.Utils.ConvertUtils.Numerics.IntToBcd(configuration.AutoStartTime.Minute);
                }
                catch (Exception)
                {
                    props.AutoStartDay = 1; //alapértelmezett érték, ha a mezők nincsenek megadva RS logigerhez
                    props.AutoStartHour = 0;  //alapértelmezett érték, ha a mezők nincsenek megadva RS logigerhez
                    props.AutoStartMinute = 0;  //alapértelmezett érték, ha a mezők nincsenek megadva RS logigerhez
                    libConf.DevDLY_ON = false;
                }
            }
        }

        /// <summary>
        /// Eltárolt objektumban lévő konfigurációt alakítja át RSLogger-es konfigurációvá (LibConfiguration)
        /// </summary>
        /// <param name="aConfTimeProps">Konfigurációhoz tartozó időpontok</param>
        private void ConvertConfigurationToLibConf(RSLoggerConfigurationTimeProperties aConfTimeProps)
        {
            // A fresh library configuration is made on every encode, and Initialize runs before
            // any field is set.
            libConf = new LibConfiguration();
            libConf.Initialize();

            // Reads the first four bytes of Firmware.Data, the mirror of BitConverter.GetBytes
            // used on decode.
            libConf.Firmware = BitConverter.ToInt32(configuration.Firmware.Data, 0);

            // Reverses the byte order written on decode before turning the four BCD bytes back
            // into an integer.
            byte[] serialNumberBcd = new byte[4];
            Array.Copy(configuration.SerialNumber.Data, serialNumberBcd, 4);
            Array.Reverse(serialNumberBcd);
            libConf.SerialNumber = Melvitia.Utils.ConvertUtils.Numerics.BcdToInt(serialNumberBcd, 0, 4);
            libConf.DeviceType = configuration.Kind;

            // The stored length is the character count of the description, not the byte length of
            // the padded array.
            libConf.DescriptionLen = configuration.DeviceDescription.Length;
            ConvertStringToLibArray(configuration.DeviceDescription, ref libConf.Description);

            libConf.DateOfProduction = configuration.ProductionDate.ToOADate();
            libConf.DevDEV_ON = configuration.SwitchedOn;

            switch ((RSLoggers)configuration.Kind)
            {
                case RSLoggers.rsBL:
                case RSLoggers.rsBLX:
                case RSLoggers.rsDLRF:
                case RSLoggers.rsTH:
                case RSLoggers.rsTC:
                case RSLoggers.rsTU:
                    libConf.DevBIN_ON = configuration.IsControlledByExternalSignal;
                    break;
                case RSLoggers.rsSGE:
                case RSLoggers.rsSG:
                case RSLoggers.rsDL5:
                case RSLoggers.rsDL2:
                    // This direction accepts the external-signal flag for these kinds only when
                    // firmware is above 261.
                    libConf.DevBIN_ON = libConf.Firmware > 261 && configuration.IsControlledByExternalSignal;
                    break;
                default:
                    libConf.DevBIN_ON = false;
                    break;
            }

            libConf.DevMAG_ON = configuration.SwitchOnByMagnet;
            libConf.DevMAG_OFF = configuration.SwitchOffByMagnet;
            GetAutomaticStartTime(aConfTimeProps);

            // Kinds not listed are written with power saving off.
            switch (configuration.Kind)
            {
                case (int)RSLoggers.rsSGX:
                case (int)RSLoggers.rsMUX:
                    libConf.DevMOD_SAV_ON = (libConf.Firmware >= 533) && configuration.LowPowerConsumption;
                    break;
                case (int)RSLoggers.rsTHDRF:
                case (int)RSLoggers.rsTHRF:
                case (int)RSLoggers.rsTCRF:
                case (int)RSLoggers.rsSGRF:
                    libConf.DevMOD_SAV_ON = (libConf.Firmware >= 277) && configuration.LowPowerConsumption;
                    break;
                default:
                    libConf.DevMOD_SAV_ON = false;
                    break;
            }

            libConf.DateOfBatteryReplace = configuration.BatteryDateOfReplace.ToOADate();
            libConf.DevBatNomCapacity = configuration.BatteryCapacityNominal;
            libConf.DevBatActCapacity = configuration.BatteryCapacityActual;
            libConf.DevBatPercCapacity = configuration.BatteryCapacityActualPercent;
            libConf.DevBattCalibration = configuration.BatteryCalibrationConstant;
            libConf.MeasuringCyclesCount = configuration.BatteryCyclesCount;

            // These flags are the inverses of the mappings used in ConvertLibConfToConfiguration.
            libConf.DevMIMO_AL = configuration.RecordMode == RecordTypeRSLoggerEnum.MinimumMaximumMean;
            libConf.RecordIntervalSec = configuration.RecordInterval;
            libConf.NonCyclic = configuration.RecordWriteMethod == Types.RecordWriteMethodEnum.Linear;
            libConf.DevLEVEL_ON = configuration.ExternalSignalPolarity == ExternalSignalPolarityEnum.Rising;
            libConf.DevOVRFL_ON = configuration.CounterOverflowEnabled;
            libConf.DevCounterIncrement = (configuration.Kind == (int)RSLoggers.rsDLRF) && configuration.CounterAsIncrement;

            libConf.DevDisp_on = configuration.DisplayIsSwitchedOn;
            libConf.DevIndal_trv = configuration.PermanentAlarmIndication;
            libConf.DevMinmax_on = configuration.ShowMinMax;

            // Written as is, without the firmware and kind filter applied on decode.
            libConf.DevCMM_MAG = configuration.MinMaxResetByMagnet;

            libConf.ShowDP = configuration.ShowDewPoint;
            libConf.ShowDiff = configuration.ShowDifference;
            libConf.ShowBinCh = configuration.ShowBinChannels;
            libConf.ShowVoltCh = configuration.ShowVoltageChannels;

            libConf.PassProtect = configuration.Security.Enabled;
            // The hash is copied only when protection is on; otherwise PassHash keeps what
            // Initialize gave it.
            if (configuration.Security.Enabled)
                Array.Copy(configuration.Security.PasswordHash, libConf.PassHash, configuration.Security.PasswordHash.Length);

            ChannelRSLogger channel = null;

            //csatornák kiolvasása, ciklus alatt a LibChannelConfiguration objektumref-be pedig beletöltjük a részleteket
            if (this.libChanConf == null)
                this.libChanConf = new List<LibChannelConfiguration>();
            // The list is reused and emptied, so earlier decode results do not leak into the
            // encoded channels.
            this.libChanConf.Clear();
            // Every number from 1 to 6 gets an entry, in order, whether or not the configuration
            // has that channel.
            for (int i = 1; i <= 6; i++)
            {
                // If several channels share a number, the first one wins; channels numbered
                // outside 1 to 6 are not written.
                channel = configuration.Channels.FirstOrDefault(o => o.Number == i);

                LibChannelConfiguration chan = new LibChannelConfiguration();
                chan.Initialize();
                chan.ChanNumber = i;

                if (channel == null)
                {
                    // A missing channel is written as not existing and not recording, with the
                    // rest left at Initialize values.
                    chan.ChanExists = false;
                    chan.ChanOn = false;
                    this.libChanConf.Add(chan);
                }

                else
                {
                    chan.ChanDescriptionLen = channel.Description.Length;
                    ConvertStringToLibArray(channel.Description, ref chan.ChanDescription);
                    chan.ChanType = (int)channel.InputType;

                    // Channel 5 sets the device-level DiffChannel and DiffCounterChannel flags,
                    // and channel 6 sets DPChannel. If those channels are absent, the flags keep
                    // their Initialize values.
                    if (i == 5)
                    {
                        libConf.DiffChannel = (channel.InputType == InputTypeEnum.diff);
                        libConf.DiffCounterChannel = (channel.InputType == InputTypeEnum.d1_count_diff) || (channel.InputType == InputTypeEnum.d2_count_diff);
                    }

                    if (i == 6)
                    {
                        libConf.DPChannel = (channel.InputType == InputTypeEnum.dewpoint);
                    }

                    chan.ChanDecimalPlaces = channel.Decimals;
                    chan.ChanUnitLen = channel.PhysicalUnit.Length;
                    ConvertStringToLibArray(channel.PhysicalUnit, ref chan.ChanUnit);
                    // Channels 5 and 6 are forced on, matching the decode rule.
                    chan.ChanOn = channel.Recording || i == 5 || i == 6;
                    chan.ChanExternal = channel.ExternalProbe;
                    chan.ChanSwitchable = channel.CanSwitchedOff;
                    chan.ChanBinOnDescriptionLen = channel.BinarStateOnDescription.Length;
                    ConvertStringToLibArray(channel.BinarStateOnDescription, ref chan.ChanBinOnDescription);
                    chan.ChanBinOffDescriptionLen = channel.BinarStateOffDescription.Length;
                    ConvertStringToLibArray(channel.BinarStateOffDescription, ref chan.ChanBinOffDescription);

                    chan.ChanAlarm = channel.Alarm.Enabled;
                    chan.ChanAlarmH = channel.Alarm.LimitUpper;
                    chan.ChanAlarmL = channel.Alarm.LimitBottom;

                    chan.chanUserCalK = channel.UserCalibration_K;
                    chan.chanUserCalQ = channel.CableLenCorrectionValueQ;

                    // User calibration points are written only when enabled; otherwise, on
                    // rsSGMINI1, the fixed points below are written instead.
                    if (channel.UserCalibration.Enabled)
                    {
                        chan.ChanUserCalFromLo = channel.UserCalibration.PointASource;
                        chan.ChanUserCalFromHi = channel.UserCalibration.PointBSource;
                        chan.ChanUserCalToLo = channel.UserCalibration.PointATarget;
                        chan.ChanUserCalToHi = channel.UserCalibration.PointBTarget;
                        chan.chanUserCalQ = channel.CableLenCorrectionValueQ;
                    }

                    /*SGMINI1 esetén a konfig kivanónkénti felhasználói kalibrációra*/
                    else if (configuration.Kind == (int)RSLoggers.rsSGMINI1)
                    {
                        // Fixed points written for rsSGMINI1 when the channel's user calibration
                        // is disabled.
                        chan.ChanUserCalFromLo = 0;
                        chan.ChanUserCalFromHi = 4;
                        chan.ChanUserCalToLo = 0;
                        chan.ChanUserCalToHi = 5000;
                        chan.chanUserCalQ = channel.CableLenCorrectionValueQ;
                    }

                    // The service calibration block is written for every existing channel.
                    chan.ChanCalK = channel.ServiceCalibration.ConstK;
                    chan.ChanCalQ = channel.ServiceCalibration.ConstQ;
                    chan.ChanCalValueLo = channel.ServiceCalibration.PointBottom;
                    chan.ChanCalValueHi = channel.ServiceCalibration.PointUpper;
                    chan.ChanCalADCLo = channel.ServiceCalibration.ADCForBottomPoint;
                    chan.ChanCalADCHi = channel.ServiceCalibration.ADCForUpperPoint;
                    chan.ChanRefADCLo = channel.ServiceCalibration.ADCReferenceForBottomPoint;
                    chan.ChanRefADCHi = channel.ServiceCalibration.ADCReferenceForUpperPoint;

                    this.libChanConf.Add(chan);
                }
            }

            //ADC-felbontás növelése
            libConf.DevADCLin = configuration.ADCLinearization;
            // Exactly eight correction values, as on decode.
            Array.Copy(configuration.ADCLinearizationCorrection, libConf.DevADCLinCorr, 8);
        }

        /// <summary>
        /// RSLogger konfigurációs adatokból (MSXEntries) konfigurációgenerálás.
        /// </summary>
        /// <param name="entries">RSLogger MSXEntries adatok</param>
        /// <param name="aConfiguration">Konfiguráció</param>
        /// <returns>Sikeres-e a generálás (false esetén hiba keletkezett, az ErrorSummary adataiból következtethető ki)</returns>
        public bool Decode(MSXEntries entries, Melvitia.Configuration.Types.Configuration aConfiguration)
        {
            // Errors from a previous call are discarded first.
            ErrorSummary.Errors.Clear();

            if (entries == null)
            {
                ErrorSummary.AddError(ConfigurationBuilderRSLoggerErrorEnum.EntriesNotFound);
                return false;
            }
            // Only the RSLogger entry type carries the blocks used below.
            if (!(entries is MSXEntriesRSLogger))
            {
                ErrorSummary.AddError(ConfigurationBuilderRSLoggerErrorEnum.InvalidEntriesType);
                return false;
            }

            // The firmware version used for decoding comes from the record-information block, not
            // from the configuration block.
            RecordInformation recInfo = MSXCodec.ParseRecordInformation(entries.RecInfoBlock.Data);

            if (recInfo.IsValid)
            {
                RSLoggerConfigurationTimeProperties timeProps = new RSLoggerConfigurationTimeProperties();

                // Device times and auto-start fields are read only from a block of exactly 32
                // bytes; otherwise timeProps keeps its defaults.
                if (entries.DevInfoBlock.Data != null && entries.DevInfoBlock.Data.Length == 32)
                {
                    // Bytes 0–7 and 8–15 hold DateTime.ToBinary values; bytes 16, 17 and 18 hold
                    // the raw auto-start minute, hour and day, which are masked later in
                    // SetAutomaticStartTime.
                    long deviceTimeTicks = BitConverter.ToInt64(entries.DevInfoBlock.Data, 0);
                    long systemRelatedTimeTicks = BitConverter.ToInt64(entries.DevInfoBlock.Data, 8);

                    timeProps.DeviceTime = DateTime.FromBinary(deviceTimeTicks);
                    timeProps.SystemRelatedTime = DateTime.FromBinary(systemRelatedTimeTicks);
                    timeProps.AutoStartMinute = entries.DevInfoBlock.Data[16];
                    timeProps.AutoStartHour = entries.DevInfoBlock.Data[17];
                    timeProps.AutoStartDay = entries.DevInfoBlock.Data[18];
                }

                // The nested call clears ErrorSummary again and reports its own result.
                return Decode(entries.DevConfBlock.Data, recInfo.FirmwareVersion, aConfiguration, timeProps);
            }
            else
            {
                ErrorSummary.AddError(ConfigurationBuilderRSLoggerErrorEnum.InvalidRecInfoBlockData);
            }

            return false;
        }

        /// <summary>
        /// RSLogger konfigurációs adatokból konfigurációgenerálás
        /// </summary>
        /// <param name="aRawConfData">Firmware szerinti kiolvasott nyers konfigurációs adat</param>
        /// <param name="aFwVer">Eszközhöz tartozó firmware verzió</param>
        /// <param name="aConf">Konfiguráció</param>
        /// <param name="aConfTimeProperties">Konfigurációhoz tartozó időpontok: automatikus indítási dátum, eszköz ideje stb...</param>
        public bool Decode(byte[] aRawConfData, int aFwVer, Melvitia.Configuration.Types.Configuration aConf, RSLoggerConfigurationTimeProperties aConfTimeProperties)
        {
            // A null time-properties argument throws instead of returning false, unlike the other
            // failures.
            ErrorSummary.Errors.Clear();

            if (aConfTimeProperties == null)
            {
                throw new ArgumentNullException("aConfTimeProperties");
            }

            if (aConf is ConfigurationRSLogger)
            {
                this.configuration = (ConfigurationRSLogger)aConf;
            }

            // The library is disposed when this block ends; libConf and libChanConf keep the
            // references read from it before that.
            using (var rsLoggerLibrary = new RSLoggerLibrary())
            {
                rsLoggerLibrary.GetConfiguration(aRawConfData, aFwVer);

                // Any report from the library makes the decode fail with GetLibConfigurationError
                // before anything is copied.
                if (rsLoggerLibrary.ErrorReports.Count > 0)
                {
                    ErrorSummary.AddError(ConfigurationBuilderRSLoggerErrorEnum.GetLibConfigurationError);
                    return false;
                }

                libConf = rsLoggerLibrary.Configuration;
                libChanConf = rsLoggerLibrary.ChannelsConfiguration;
            }

            // Any exception during the copy is recorded as ConversionError; fields copied before
            // the failure stay in the configuration.
            try
            {
                ConvertLibConfToConfiguration(aConfTimeProperties);
            }
            catch (Exception)
            {
                ErrorSummary.AddError(ConfigurationBuilderRSLoggerErrorEnum.ConversionError);
                return false;
            }

            // Device and system times are applied only after a successful conversion.
            configuration.SetTime(aConfTimeProperties.DeviceTime, aConfTimeProperties.SystemRelatedTime, false);

            return true;
        }

        /// <summary>
        /// RSLogger konfigurációból (Configuration) nyers konfigurációs adat generálás
        /// </summary>
        /// <param name="aConfiguration">konfiguráció</param>
        /// <param name="rawConfdata">Nyers konfigurációs adat</param>
        /// <param name="aConfTimeProps">Konfigurációhoz tartozó időpontok: automatikus indítási dátum, eszköz ideje stb...</param>
        public bool Encode(Melvitia.Configuration.Types.Configuration aConfiguration, ref byte[] rawConfdata, RSLoggerConfigurationTimeProperties aConfTimeProps)
        {
            // A configuration of another type returns false without adding an error, so
            // ErrorSummary stays empty in that case.
            ErrorSummary.Errors.Clear();

            if (aConfiguration is ConfigurationRSLogger)
            {
                this.configuration = (ConfigurationRSLogger)aConfiguration;
            }
            else
            {
                return false;
            }

            using (var rsLoggerLibrary = new RSLoggerLibrary())
            {
                // A conversion exception is recorded, and the error check below stops the encode
                // before the library is called, leaving rawConfdata untouched.
                try
                {
                    ConvertConfigurationToLibConf(aConfTimeProps);
                }
                catch (Exception)
                {
                    ErrorSummary.AddError(ConfigurationBuilderRSLoggerErrorEnum.ConversionError);
                }

                if (ErrorSummary.Errors.Count > 0)
                    return false;

                // The library takes the freshly built lists, and SetConfiguration writes the raw
                // bytes through the ref parameter.
                rsLoggerLibrary.Configuration = libConf;
                rsLoggerLibrary.ChannelsConfiguration = libChanConf;
                rsLoggerLibrary.SetConfiguration(ref rawConfdata);

                // Any library report turns into SetLibConfigurationError and a false result.
                if (rsLoggerLibrary.ErrorReports.Count > 0)
                {
                    ErrorSummary.AddError(ConfigurationBuilderRSLoggerErrorEnum.SetLibConfigurationError);
                    return false;
                }
            }

            return true;
        }
    }
}
