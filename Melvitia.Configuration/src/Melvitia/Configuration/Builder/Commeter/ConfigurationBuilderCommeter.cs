/*
 * Converts a Commeter configuration between the object model and the raw byte layout that
 * CommeterDLibrary reads and writes. The entries Decode checks the entries type and the
 * record-information block, then passes the device configuration block to the byte-array Decode.
 * That overload has the library parse the bytes into a device structure and a channel list, and
 * ConvertLibConfToConfiguration copies both into the ConfigurationCommeter. Encode runs the other
 * way: ConvertConfigurationToLibConf fills the structures and the library serializes them into the
 * output buffer. The private fields carry state from each public call into its conversion helper
 * and are overwritten on every call, so calls on one instance must not overlap.
 */
using Melvitia.Configuration.Builder.Commeter;
using Melvitia.Configuration.Types.Commeter;
using Melvitia.MSXUtils;
using Melvitia.MSXUtils.Commeter;
using Melvitia.ServiceUtils.EventHandlers;
using Melvitia.StringUtils;
using Melvitia.Types;
using ConvertUtils = Melvitia.Utils.ConvertUtils;
using DelphiToDotNetUtils;
using System;
using System.Collections.Generic;
using System.Text;

namespace Melvitia.Configuration.Builder.Commeter
{
    /// <summary> Configuration builder for commeter. Inherits <see cref="ConfigurationBuilder"/>. </summary>
    public class ConfigurationBuilderCommeter : ConfigurationBuilder
    {
        /// <summary>
        /// Device-level structure exchanged with the library; Decode takes it from the library and
        /// Encode rebuilds it before handing it back.
        /// </summary>
        private LibDConfiguration libConfiguration;

        /// <summary>
        /// Per-channel structures in library order; Decode takes the library's list, while Encode
        /// clears and refills it.
        /// </summary>
        private List<LibDChannelConfiguration> libChannelsConfiguration;

        /// <summary>
        /// Target of Decode and source of Encode, taken from the configuration argument at the
        /// start of those calls.
        /// </summary>
        private ConfigurationCommeter configuration;

        /// <summary>
        /// Errors from the latest call only, because each public Decode and Encode clears the set
        /// before doing anything else.
        /// </summary>
        public ConfigurationBuilderCommeterError ErrorSummary { get; private set; }


        public ConfigurationBuilderCommeter() : base(null)
        {
            // Created once per builder and reused; only its error set is emptied between calls.
            ErrorSummary = new ConfigurationBuilderCommeterError();
        }

        /// <summary>
        /// Copies libConfiguration and libChannelsConfiguration into configuration; any exception
        /// escapes to the byte-array Decode, which reports it as ConversionError.
        /// </summary>
        private void ConvertLibConfToConfiguration()
        {
            // The building flag stays raised for the whole copy and is lowered in finally, so it
            // is cleared even when a step throws.
            configuration.IsConfigurationBuilding = true;
            try
            {
                // Only the first two bytes of the firmware value are used, in the machine's byte
                // order; on a little-endian machine 0x0102 gives 0x02 and 0x01, so
                // FirmwareMelvitiaType(2, 1, 0, 0).
                byte[] tmpArr = BitConverter.GetBytes(libConfiguration.Firmware);
                configuration.Firmware = new FirmwareMelvitiaType(tmpArr[0], tmpArr[1], 0, 0);

                tmpArr = new byte[4];
                // The serial number is written as four BCD bytes and reversed before it replaces
                // the serial's byte data.
                ConvertUtils.Numerics.IntToBcd(libConfiguration.SerialNumber, tmpArr, 0, 4);
                Array.Reverse(tmpArr);
                ((FourBytesType)configuration.SerialNumber).Data = tmpArr;

                // Kind is the library device type offset by 1792, e.g. device type 5 gives Kind
                // 1797; ConvertConfigurationToLibConf subtracts the same offset, so the value
                // round-trips.
                configuration.Kind = libConfiguration.DeviceType + 1792;
                configuration.DevKind = libConfiguration.DeviceType;
                // The description is cut at its declared length or terminator, then trailing NUL
                // characters and whitespace are removed.
                configuration.DeviceDescription = StringHelper.GetTerminatedString(libConfiguration.Description, 0, libConfiguration.DescriptionLen, 0xFF).TrimEnd('\0').TrimEnd();

                // The date is stored as an OLE Automation date (days counted as a double); a value
                // outside DateTime's range throws and ends as ConversionError.
                configuration.ProductionDate = DateTime.FromOADate(libConfiguration.DateOfProduction);

                configuration.Recording = libConfiguration.DevDEV_ON;
                // Continual is the default, and Manual replaces it only when the library flag is
                // set.
                configuration.RecordMode = RecordTypeCommeterEnum.Continual;
                if (libConfiguration.ManualRecord)
                {
                    configuration.RecordMode = RecordTypeCommeterEnum.Manual;
                }
                configuration.RecordInterval = libConfiguration.RecordIntervalSec;
                configuration.RecordWriteMethod = libConfiguration.NonCyclic ? RecordWriteMethodEnum.Linear : RecordWriteMethodEnum.Cyclic;

                configuration.Security.Enabled = libConfiguration.PassProtect;
                // Copies as many bytes as the configuration hash holds, so the library hash must
                // be at least that long or the copy throws.
                Array.Copy(libConfiguration.PassHash, 0, configuration.Security.PasswordHash, 0, configuration.Security.PasswordHash.Length);

                ChannelCommeter confCh = null;
                for (int iChannel = 0; iChannel < libChannelsConfiguration.Count; iChannel++)
                {
                    LibDChannelConfiguration libCh = libChannelsConfiguration[iChannel];
                    // Slots without ChanExists are skipped, so channel numbers come from
                    // ChanNumber, not from the list position.
                    if (libCh.ChanExists)
                    {
                        confCh = new ChannelCommeter(configuration);
                        confCh.Number = (byte)libCh.ChanNumber;
                        confCh.Description = StringHelper.GetTerminatedString(libCh.ChanDescription, 0, libCh.ChanDescriptionLen, 0xFF).TrimEnd('\0').TrimEnd();
                        // Only types 1 to 5 map directly onto InputTypeEnum; anything else, e.g. 0
                        // or 7, becomes Temperature.
                        if (libCh.ChanType > 0 && libCh.ChanType < 6)
                        {
                            confCh.InputType = (InputTypeEnum)libCh.ChanType;
                        }
                        else
                        {
                            confCh.InputType = InputTypeEnum.Temperature;
                        }
                        confCh.Decimals = (byte)libCh.ChanDecimalPlaces;
                        char[] trimChars = new char[] { '[', ']', '\0' }; // Unit Could be [°C]
                        // Brackets and NULs are trimmed from both ends and whitespace from the
                        // end, so "[°C]" becomes "°C".
                        confCh.PhysicalUnit = StringHelper.GetTerminatedString(libCh.ChanUnit, 0, libCh.ChanUnitLen, 0xFF).Trim(trimChars).TrimEnd();
                        // Dew point and temperature-difference channels are marked as recording
                        // whatever ChanOn holds.
                        confCh.Recording = libCh.ChanOn || confCh.InputType.Equals(InputTypeEnum.DewPoint) || confCh.InputType.Equals(InputTypeEnum.TempDif);
                        confCh.CanSwitchedOff = libCh.ChanSwitchable;
                        confCh.Alarm.Enabled = libCh.ChanAlarm;
                        confCh.Alarm.LimitUpper = libCh.ChanAlarmH;
                        confCh.Alarm.LimitBottom = libCh.ChanAlarmL;
                        confCh.ServiceCalibration.ConstK = libCh.ChanCalK;
                        confCh.ServiceCalibration.ConstQ = libCh.ChanCalQ;
                        confCh.ServiceCalibration.PointBottom = libCh.ChanCalValueLo;
                        confCh.ServiceCalibration.PointUpper = libCh.ChanCalValueHi;
                        confCh.ServiceCalibration.ADCForBottomPoint = libCh.ChanCalADCLo;
                        confCh.ServiceCalibration.ADCForUpperPoint = libCh.ChanCalADCHi;
                        configuration.Channels.Add(confCh);
                    }
                }

                configuration.TempDiffAvailable = libConfiguration.DiffChannel;
                configuration.DewPointAvailable = libConfiguration.DPChannel;
                // Rounded to one decimal place, e.g. 12.34 becomes 12.3.
                configuration.PressureOffset = Math.Round(libConfiguration.DevPressureOffset, 1);

                // Zero selects internal probes; any other value selects external ones.
                if (libConfiguration.TemperatureInputsType == 0)
                {
                    configuration.TemperatureInputsType = CommeterTemperatureProbeTypeEnum.Internal;
                }
                else
                {
                    configuration.TemperatureInputsType = CommeterTemperatureProbeTypeEnum.External;
                }
            }
            finally
            {
                configuration.IsConfigurationBuilding = false;
            }
        }

        /// <summary>
        /// Pads the text with NULs to 256 characters and replaces aProperty with its
        /// Encoding.Default bytes; the result is 256 bytes only when each character encodes to one
        /// byte, and longer text is not cut.
        /// </summary>
        private void ConvertStringToLibArray(string aStr, ref byte[] aProperty)
        {
            string tmpStr = aStr.PadRight(256, '\0');
            aProperty = Encoding.Default.GetBytes(tmpStr);
        }

        /// <summary>
        /// Rebuilds libConfiguration and libChannelsConfiguration from configuration; Encode wraps
        /// the call so that an exception becomes ConversionError.
        /// </summary>
        private void ConvertConfigurationToLibConf()
        {
            // Resetting to default before Initialize drops values left by an earlier Decode or
            // Encode on this instance.
            libConfiguration = default;
            libConfiguration.Initialize();
            libConfiguration.DeviceType = configuration.Kind - 1792;
            // The stored length is the character count, while the description bytes come from
            // ConvertStringToLibArray.
            libConfiguration.DescriptionLen = configuration.DeviceDescription.Length;
            ConvertStringToLibArray(configuration.DeviceDescription, ref libConfiguration.Description);
            libConfiguration.DevDEV_ON = configuration.Recording;
            libConfiguration.ManualRecord = configuration.RecordMode.Equals(RecordTypeCommeterEnum.Manual);
            // In manual mode the write method and interval are not written and keep whatever
            // Initialize set.
            if (!libConfiguration.ManualRecord)
            {
                libConfiguration.NonCyclic = configuration.RecordWriteMethod.Equals(RecordWriteMethodEnum.Linear);
                libConfiguration.RecordIntervalSec = configuration.RecordInterval;
            }
            libConfiguration.PassProtect = configuration.Security.Enabled;
            // The hash is copied only when protection is on, using the configuration hash length,
            // so the library array must be at least that long.
            if (configuration.Security.Enabled)
            {
                Array.Copy(configuration.Security.PasswordHash, 0, libConfiguration.PassHash, 0, configuration.Security.PasswordHash.Length);
            }

            ChannelCommeter cCh = null;
            // An existing list is reused but cleared, so no channels from a previous call remain.
            if (libChannelsConfiguration == null)
            {
                libChannelsConfiguration = new List<LibDChannelConfiguration>();
            }
            else
            {
                libChannelsConfiguration.Clear();
            }
            LibDChannelConfiguration libCh;
            // Every configured channel is written as existing, in the order of
            // configuration.Channels.
            for (int iChannel = 0; iChannel < configuration.Channels.Count; iChannel++)
            {
                cCh = configuration.Channels[iChannel];

                libCh = default;
                libCh.ChanExists = true;
                libCh.Initialize();
                libCh.ChanType = (int)cCh.InputType;
                libCh.ChanNumber = cCh.Number;
                libCh.ChanOn = cCh.Recording;
                libCh.ChanAlarm = cCh.Alarm.Enabled;
                libCh.ChanAlarmH = cCh.Alarm.LimitUpper;
                libCh.ChanAlarmL = cCh.Alarm.LimitBottom;
                libCh.ChanCalK = cCh.ServiceCalibration.ConstK;
                libCh.ChanCalQ = cCh.ServiceCalibration.ConstQ;
                libCh.ChanCalValueLo = cCh.ServiceCalibration.PointBottom;
                libCh.ChanCalValueHi = cCh.ServiceCalibration.PointUpper;
                libCh.ChanCalADCLo = cCh.ServiceCalibration.ADCForBottomPoint;
                libCh.ChanCalADCHi = cCh.ServiceCalibration.ADCForUpperPoint;
                libChannelsConfiguration.Add(libCh);
            }

            libConfiguration.DevPressureOffset = configuration.PressureOffset;
            // The enum is narrowed to a byte; Decode maps 0 back to Internal and any other value
            // to External.
            libConfiguration.TemperatureInputsType = (byte)configuration.TemperatureInputsType;
        }

        /// <summary>
        /// Decodes without time information; both times are default DateTime values that end up in
        /// SetTime.
        /// </summary>
        public bool Decode(MSXEntries entries, Types.Configuration aConfiguration)
        {
            return Decode(entries, aConfiguration, new DateTime(), new DateTime());
        }

        /// <summary>
        /// Each failed check adds exactly one error and returns false; only the device
        /// configuration block is decoded.
        /// </summary>
        public bool Decode(MSXEntries entries, Types.Configuration aConfiguration, DateTime aDeviceTime, DateTime aRelatedSystemTime)
        {
            ErrorSummary.Errors.Clear();

            if (entries is null)
            {
                ErrorSummary.AddError(ConfigurationBuilderCommeterErrorEnum.EntriesNotFound);
                return false;
            }

            // Entries must be the Commeter subclass; any other MSXEntries type is rejected before
            // any block is read.
            if (!(entries is MSXEntriesCommeter))
            {
                ErrorSummary.AddError(ConfigurationBuilderCommeterErrorEnum.InvalidEntriesType);
                return false;
            }

            // The record-information block is parsed only to test IsValid; nothing else from it is
            // used here.
            RecordInformation recInfo = MSXCodec.ParseRecordInformation(entries.RecInfoBlock.Data);
            ConfigurationTimeProperties timeProps = new ConfigurationTimeProperties();
            timeProps.DeviceTime = aDeviceTime;
            timeProps.SystemRelatedTime = aRelatedSystemTime;
            if (recInfo.IsValid)
            {
                return Decode(entries.DevConfBlock.Data, aConfiguration, timeProps);
            }
            else
            {
                ErrorSummary.AddError(ConfigurationBuilderCommeterErrorEnum.InvalidRecInfoBlockData);
                return false;
            }
        }


        /// <summary> Build configuration from raw bytes which have structure used by lib dlls. </summary>
        /// <param name="aRawConfData"> raw configuration source </param>
        /// <param name="aConfiguration"> output configuration </param>
        /// <returns> true if there is no error; otherwise false and error is stored in ErrorSummary </returns>
        public bool Decode(byte[] aRawConfData, Types.Configuration aConfiguration, ConfigurationTimeProperties aTimeProps)
        {
            // Cleared again because this overload can also be called directly, not only through
            // the entries overload.
            ErrorSummary.Errors.Clear();

            if (aConfiguration is ConfigurationCommeter)
            {
                configuration = aConfiguration as ConfigurationCommeter;
            }

            // The library is disposed when the block ends, so its configuration and channel list
            // are taken before that.
            using (CommeterDLibrary lib = new CommeterDLibrary())
            {
                lib.GetConfiguration(aRawConfData);
                // Any library error report fails the decode with a single
                // GetLibConfigurationError.
                if (lib.ErrorReports.Count > 0)
                {
                    ErrorSummary.AddError(ConfigurationBuilderCommeterErrorEnum.GetLibConfigurationError);
                    return false;
                }

                libConfiguration = lib.Configuration;
                libChannelsConfiguration = lib.ChannelsConfiguration;
            }

            try
            {
                ConvertLibConfToConfiguration();
            }
            catch (Exception)
            {
                ErrorSummary.AddError(ConfigurationBuilderCommeterErrorEnum.ConversionError);
                return false;
            }
            // Times are applied only after the conversion succeeded.
            configuration.SetTime(aTimeProps.DeviceTime, aTimeProps.SystemRelatedTime);
            
            return true;
        }


        /// <summary> Build configuration raw bytes that have structure used by lib dlls. </summary>
        /// <param name="aConfiguration"> input configuration </param>
        /// <returns> true if there is no error; otherwise false and error is stored in ErrorSummary </returns>
        public bool Encode(Types.Configuration aConfiguration, ref byte[] rawConfdata)
        {

            ErrorSummary.Errors.Clear();

            // A configuration that is not ConfigurationCommeter returns false without adding an
            // error, so ErrorSummary stays empty.
            if (aConfiguration is ConfigurationCommeter)
            {
                configuration = aConfiguration as ConfigurationCommeter;
            }
            else
            {
                return false;
            }

            using (CommeterDLibrary lib = new CommeterDLibrary())
            {
                try
                {
                    ConvertConfigurationToLibConf();
                }
                catch (Exception)
                {
                    ErrorSummary.AddError(ConfigurationBuilderCommeterErrorEnum.ConversionError);
                }

                // Stops before the library receives partly built structures when the conversion
                // failed.
                if (ErrorSummary.Errors.Count > 0)
                {
                    return false;
                }

                lib.Configuration = libConfiguration;
                lib.ChannelsConfiguration = libChannelsConfiguration;

                // The library writes the serialized bytes into rawConfdata; any error report it
                // leaves turns into SetLibConfigurationError.
                lib.SetConfiguration(ref rawConfdata);
                if (lib.ErrorReports.Count > 0)
                {
                    ErrorSummary.AddError(ConfigurationBuilderCommeterErrorEnum.SetLibConfigurationError);
                    return false;
                }
            }

            return true;
        }
    }
}
