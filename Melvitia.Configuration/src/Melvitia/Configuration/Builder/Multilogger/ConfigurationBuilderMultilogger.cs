/*
 * Converts a Multilogger configuration object to and from the device's EEPROM byte image, one
 * section at a time. Encode and Decode walk the requested EepromSectionsEnum flags and turn each
 * into an offset through EepromSectionPagesHelper. EncodeEx or DecodeEx then switches to a private
 * method that reads or writes fixed byte offsets inside that section. Most section methods catch
 * their own exceptions, log them and add a section-specific code to the shared error summary; the
 * public methods return false when that summary holds any error. Several sections end each
 * 256-byte page with a CRC16 that encoders write and decoders check.
 */
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using System;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.Multilogger;
using Melvitia.ServiceUtils;
using Melvitia.StringUtils;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;
using System.Net;
using Melvitia.Utils.CalcUtils;
using Melvitia.Configuration;
using Melvitia.Configuration.Builder;
using Melvitia.Configuration.Builder.Multilogger;
using Melvitia.Configuration.Builder.Resources;
using Melvitia.ServiceUtils.EventHandlers;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using static Melvitia.Utils.ConvertUtils.Numerics;
using EepromSectionsEnum = Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol.EepromSectionsEnum;

namespace Melvitia.Configuration.Builder.Multilogger
{
    using Configuration = Melvitia.Configuration.Types.Configuration;

    /// <summary>
    /// Serializace a deserializace konfiguracni dat a namerenych dat Multiloggeru.
    /// </summary>
    public class ConfigurationBuilderMultilogger : ConfigurationBuilder
    {
        /// <summary>
        /// Maximální počet uživatelů, kteří mohou být nakonfigurováni v zařízení.
        /// </summary>
        public const int CONST_MSG_USER_MAX_COUNT = 3; //3

        /// <summary>
        /// Holds three recipients whose alias and note DecodeReserve1WithRecipientsDetails fills
        /// from the spare block. DecodeEthernet later copies alias and note from here into the
        /// recipients it builds from the address table. Decode replaces the array with three fresh
        /// objects on every call. The field starts null, so Decode must have run before DecodeEx
        /// handles the spare block or Ethernet section.
        /// </summary>
        MsgRecipient[] recipDetailsPreLoaded = null;

        /// <summary>
        /// Offsets inside the Ethernet section of three recipient mask bytes, for memory occupancy,
        /// system error and keep-alive mail. Bit r set means the recipient with ID r gets that
        /// mail. They sit on the section's third 256-byte page, after the per-channel masks at
        /// 640..671 and around the two-byte repetition intervals at 674 and 676.
        /// </summary>
        private const int IDX_EMAIL_MEM_OCC_ALARM = 672;
        private const int IDX_EMAIL_SYS_ERR_ALARM = 673;
        private const int IDX_EMAIL_KEEP_ALIVE = 678;

        #region Private methods

        #region Parsing methods

        /// <summary>
        /// Reads the memory capacity from the low four bits of byte 5 of the global section. The
        /// upper bits of the same byte carry the Ethernet and modem power flags, which DecodeGlobal
        /// reads separately. For example byte 0x23 gives capacity value 3, and bit 5 (modem power)
        /// plays no part here.
        /// </summary>
        private void GetMemoryCapacity(ConfigurationMultiLogger aConf, ref byte[] aInput, int aIndex)
        {
            int result = aInput[5 + aIndex] & 0b00001111;
            aConf.DatamemoryCapacity = (DataMemoryCapacityEnum)result;
        }

        /// <summary>
        /// Keeps the upper four bits of byte 5 and ORs the capacity into the lower four, so it
        /// works whether it runs before or after the SetBit calls for bits 4 and 5. The capacity
        /// value is not masked, so it must fit in four bits to leave those flags as they are.
        /// </summary>
        private void SetMemoryCapacity(ConfigurationMultiLogger aConf, ref byte[] aOutput, int aIndex)
        {
            aOutput[5 + aIndex] = (byte)((aOutput[5 + aIndex] & 0b11110000) | (byte)aConf.DatamemoryCapacity);
        }

        /// <summary>
        /// Test, zda zjednodušeně platný název je validní.
        /// </summary>
        /// <param name="aSource">Pole bajtů.</param>
        /// <param name="aUserAddr">Adresa v poli bajtů.</param>
        /// <param name="aValidNameLen">Délka validního názvu.</param>
        /// <returns></returns>
        private bool IsUserNameValid(byte[] aSource, int aUserAddr, out int aValidNameLen)
        {
            bool result = false;
            aValidNameLen = 0;
            try
            {
                // Reads at most the 16 bytes of one name slot and drops trailing NUL characters
                // before matching.
                string inferedName = StringHelper.GetTerminatedString(aSource, aUserAddr, 16).TrimEnd(new char[]{'\0'});
                // The pattern accepts one run of word characters followed only by whitespace. A
                // name padded with spaces, as EncodeSecurity writes it, passes, while an empty
                // slot or a name with an inner space fails. For example "Admin" padded to 16
                // characters matches and aValidNameLen becomes 5, the index of the first space. A
                // name with no padding at all has no space, so aValidNameLen is -1.
                Regex regex = new Regex(@"^\w+\s*$");
                Match match = regex.Match(inferedName);
                if (match.Success)
                {
                    aValidNameLen = inferedName.IndexOf(" ");
                    result = true;
                }
            }
            catch { }
            // Any exception while reading the slot leaves the result false, so the caller skips
            // that slot instead of failing the whole section.
            return result;
        }

        #endregion Parsing methods

        #region Encoding methods

        /// <summary>
        /// Zakodovani sekce SETUP_0
        /// </summary>
        /// <param name="aInput"></param>
        /// <param name="aOutput"></param>
        /// <param name="aIndex"></param>
        /// <param name="aErrorSummary"></param>
        private void EncodeSetup0(ConfigurationMultiLogger aInput, byte[] aOutput, int aIndex,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // The switch flag and the configuration change number occupy the last two bytes of
            // this 256-byte section, where other sections keep their CRC, and no checksum is
            // written here. If ConfNumber does not fit in a byte, Convert.ToByte throws
            // OverflowException, which ends in the catch as nconfUnexpectedEncodeError.
            try
            {
                // Zapnuto
                aOutput[aIndex + 254] = Convert.ToByte(aInput.SwitchedOn);
                // Cislo zmeny konfigurace
                aOutput[aIndex + 255] = Convert.ToByte(aInput.ConfNumber);
            }
            catch (Exception exc)
            {
                // Section methods report failures the same way: an error-level log entry carrying
                // the method name and the exception, plus one error code in the summary. Encode
                // and Decode turn any such code into a false result.
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "EncodeSetup0"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.nconfUnexpectedEncodeError);
            }
        }

        /// <summary>
        /// Writes the global section from the configuration: serial number, device flags, alarm
        /// behaviour, recording settings, the block of later fields and the input table, all at
        /// fixed offsets from aIndex. Decoders expect a CRC16 of the first 254 bytes in bytes 254
        /// and 255, which SetConfCRC16 fills at the end. Bytes not written here keep whatever
        /// aOutput already held, so the result depends on the buffer's prior content.
        /// </summary>
        private void EncodeGlobal(ConfigurationMultiLogger aInput, byte[] aOutput, int aIndex,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // Writes run in order, and the first exception abandons every later field, including
            // the input table written by EncodeInputs. Examples are a null description string or a
            // value that Convert.ToByte cannot fit.
            try
            {
                // SerialNumber
                Array.Copy(aInput.SerialNumber.Data, 0, aOutput, aIndex, 4);
                // Z jaky sady je clenem devkind
                SetMemoryCapacity(aInput, ref aOutput, aIndex);

                // Ethernet interface
                SetBit(ref aOutput[aIndex + 5], 4, aInput.EthernetInterface);

                // Rizeni napajeni modemu
                SetBit(ref aOutput[aIndex + 5], 5, aInput.ModemPowerControlled);

                // Speed of RS-232 (0 = 19200, 1 = 1 843 200)
                aOutput[aIndex + 6] = (byte)aInput.RS232Speed;

                // Popis zařízení
                Encoding.Default.GetBytes(aInput.DeviceDescription.PadRight(32,' '), 0, 32, aOutput, aIndex + 16);

                // Casovy pasmo
                aOutput[aIndex + 48] = aInput.TimeZone.Enabled ? Convert.ToByte(aInput.TimeZone.DataValue) : (byte)0x80;

                // Unit = 0 => Celsius, 1 => Fahrenheit
                SetBit(ref aOutput[aIndex + 49], 0, aInput.TemperatureUnit == TemperatureUnitEnum.Fahrenheit);
                // PIN pro konfiguraci
                SetBit(ref aOutput[aIndex + 49], 1, aInput.DeviceConfPINProtection);
                // Typ baterie (0 = Alkaline, 1 = Lithium)
                SetBit(ref aOutput[aIndex + 49], 2, aInput.BatteryType == BatteryTypeEnum.Lithium);
                // Zpozdeny start
                SetBit(ref aOutput[aIndex + 49], 3, aInput.DelayedStart);
                // Tichy rezim
                SetBit(ref aOutput[aIndex + 49], 4, aInput.EnergySavingMode);
                // PIN pro deaktivaci
                SetBit(ref aOutput[aIndex + 49], 5, aInput.DeactPINProtection);
                // CFR21 part 11
                SetBit(ref aOutput[aIndex + 49], 6, aInput.CFR21Part11);
                // Security protection
                SetBit(ref aOutput[aIndex + 49], 7, aInput.Security.Enabled);

                // Pest ledek
                SetBit(ref aOutput[aIndex + 52], 0, aInput.LEDOption == LEDOptionEnum.Time);
                // Byte 52 packs the LED and terminal options, with the LED mode at bit 0 just
                // above. Bits 5 and 6 are not written.
                SetBit(ref aOutput[aIndex + 52], 1, aInput.LEDFlashPowerFromBattery);
                SetBit(ref aOutput[aIndex + 52], 2, aInput.LEDRedWithSystemAlarm);
                SetBit(ref aOutput[aIndex + 52], 3, aInput.LEDRedWithRAMOverstep);
                // Bit 4 is stored inverted: PowerOffFromTerminal true writes 0 and false writes 1.
                // DecodeGlobal applies the same inversion when reading, so the value survives a
                // round trip.
                SetBit(ref aOutput[aIndex + 52], 4, !aInput.PowerOffFromTerminal);
                // Bit 7 of byte 52 holds the counter overflow error flag, separated from bit 4 by
                // the two bits left alone.
                SetBit(ref aOutput[aIndex + 52], 7, aInput.CounterErrorOnOverflow);

                // Hlasitost piskani
                aOutput[aIndex + 53] = (byte)aInput.AcousticSignalVolume;

                // Kod z MENU
                Array.Copy(BitConverter.GetBytes(aInput.MenuPIN), 0, aOutput, aIndex + 54, 2);

                // Chovani poplachu

                // Aku
                SetBit(ref aOutput[aIndex + 56], 0, aInput.GeneralAlarmAcoustic);
                SetBit(ref aOutput[aIndex + 56], 1, aInput.GeneralAlarmAlarmOut);
                // Bit 2 is set only for SignalOUTActivityTypeEnum.Constant. Any other value writes
                // 0, which DecodeGlobal reads back as Inactive, so values other than these two do
                // not round trip.
                SetBit(ref aOutput[aIndex + 56], 2, aInput.GeneralAlarmAlarmOutInversion.Equals(SignalOUTActivityTypeEnum.Constant));
                SetBit(ref aOutput[aIndex + 56], 3, aInput.GeneralAlarmForcedConfirmation);
                SetBit(ref aOutput[aIndex + 56], 4, aInput.GeneralAlarmConfirmFromDevice);
                SetBit(ref aOutput[aIndex + 56], 5, aInput.GeneralAlarmConfirmFromPC);
                // Bit 6 is set only for the Together confirmation mode. Any other mode writes 0,
                // which DecodeGlobal reads as Individualy.
                SetBit(ref aOutput[aIndex + 56], 6, aInput.GeneralAlarmConfirmationMode == AlarmSignalConfirmationEnum.Together);
                SetBit(ref aOutput[aIndex + 56], 7, aInput.GeneralAlarmLED);

                // SysAlarm
                SetBit(ref aOutput[aIndex + 58], 0, aInput.SystemAlarmExternalPowerLost);
                // Byte 58 uses all eight bits for the system alarm sources and outputs, in the
                // same bit order DecodeGlobal reads them.
                SetBit(ref aOutput[aIndex + 58], 1, aInput.SystemAlarmDataError);
                SetBit(ref aOutput[aIndex + 58], 2, aInput.SystemAlarmConfigError);
                SetBit(ref aOutput[aIndex + 58], 3, aInput.SystemAlarmSelfTestError);
                SetBit(ref aOutput[aIndex + 58], 4, aInput.SystemAlarmMemoryLimitWithAcoustic);
                SetBit(ref aOutput[aIndex + 58], 5, aInput.SystemAlarmMemoryLimitWithAlarmOut);
                SetBit(ref aOutput[aIndex + 58], 6, aInput.SystemAlarmAcoustic);
                SetBit(ref aOutput[aIndex + 58], 7, aInput.SystemAlarmAlarmOut);

                // Jazyk
                aOutput[aIndex + 57] = (byte)aInput.TerminalLanguage;
                // Zpozdeni vypaleni sysalarmu
                aOutput[aIndex + 59] = Convert.ToByte(aInput.SystemAlarmDelay);
                // RAM alarm limit
                aOutput[aIndex + 60] = aInput.RAMLimit;

                // Zapnuto mereni
                SetBit(ref aOutput[aIndex + 50], 0, aInput.RecordOn);
                // RecordWriteMethod (0 = FIFO, 1 = Full stop)
                SetBit(ref aOutput[aIndex + 50], 1, aInput.RecordWriteMethod == RecordWriteMethodEnum.FullStop);
                // Record type
                aOutput[aIndex + 51] = (byte)(0b00000111 & (byte)aInput.RecordType);
                // RecordStartTimeMode (0 = Next full minute, 1 = Next record interval)
                SetBit(ref aOutput[aIndex + 51], 3, aInput.RecordStartTimeMode == RecordStartTimeModeEnum.NextRecordInterval);
                // Mereni i v pripade poplachu
                SetBit(ref aOutput[aIndex + 51], 4, aInput.RecordAlarms);
                // Mod mereni (0 = Zaznam se vstoupenim do rozsahu, 1 = Zaznam s docasnym prekrocenim)
                SetBit(ref aOutput[aIndex + 51], 5, aInput.RecordMode == RecordModeEnum.TransitionalOverstep);
                // Polarita binaru
                SetBit(ref aOutput[aIndex + 51], 6, aInput.RecordBinarPolarityForControlling == RecordBinarPolarityForControllingEnum.TrueWhenKeyOpened);
                // Ukladat konfiguraci do mereni
                SetBit(ref aOutput[aIndex + 51], 7, aInput.ConfSavedInRecord);
                // Interval zaznamu
                aOutput[aIndex + 61] = aInput.RecordInterval.DataValue;

                #region Rezerva

                // Jednotka tlaku
                aOutput[aIndex + 62] = aInput.PressureUnit.DataValue;
                // Mezicas mereni CO2
                aOutput[aIndex + 63] = aInput.CO2MeasureInterval.DataValue;
                // Popisky binaru
                Encoding.Default.GetBytes(aInput.BinaryStateTrueDescriptionA.PadLeft(7, ' '), 0, 7, aOutput, aIndex + 64);
                // The four binary state labels are right-aligned with PadLeft to seven characters
                // and placed in 8-byte slots: true A at 64, false A at 72, true B at 80 and false
                // B at 88. The eighth byte of each slot is left untouched. A label longer than
                // seven characters is cut to its first seven.
                Encoding.Default.GetBytes(aInput.BinaryStateTrueDescriptionB.PadLeft(7, ' '), 0, 7, aOutput, aIndex + 80);
                Encoding.Default.GetBytes(aInput.BinaryStateFalseDescriptionA.PadLeft(7, ' '), 0, 7, aOutput, aIndex + 72);
                Encoding.Default.GetBytes(aInput.BinaryStateFalseDescriptionB.PadLeft(7, ' '), 0, 7, aOutput, aIndex + 88);
                // Atmosfericky tlak pro CO2
                Array.Copy(BitConverter.GetBytes(aInput.AtmosphericPressure), 0, aOutput, aIndex + 96, 4);
                // Datum zpozdeneho startu
                DateTimeConverts.DateTimeToBytes(aInput.DelayedStartTime, aOutput, aIndex + 104);
                // Modem první start po spouštění
                aOutput[aIndex + 108] = aInput.ModemFirstStart;
                // Modem poslední start po spouštění
                aOutput[aIndex + 109] = aInput.ModemLastStart;
                // Modem wake up interval
                aOutput[aIndex + 110] = aInput.ModemWakeUpInterval.DataValue;
                // Tlakova korekce pro CO2
                Array.Copy(BitConverter.GetBytes(aInput.PressureCorrection), 0, aOutput, aIndex + 112, 4);
                // Konec platnosti kalibrace
                DateTimeConverts.DateTimeToBytes(aInput.CalibrationExpiration, aOutput, aIndex + 116);
                // Interval kalibrace?
                aOutput[aIndex + 120] = aInput.CalibrationInterval;
                // Hodina prvniho zaznamu
                aOutput[aIndex + 100] = aInput.HourOfFirstRecord;
                // Interval ukladani alarmu
                aOutput[aIndex + 101] = aInput.AlarmConfirmationInterval;
                // LCD
                aOutput[aIndex + 102] = (byte)((byte)aInput.TerminalBacklightActivity | (byte)aInput.TerminalBacklightIntensity);
                // Kod pro deaktivaci
                Array.Copy(BitConverter.GetBytes(aInput.DeactPIN), 0, aOutput, aIndex + 122, 2);
                // Casove omezeni alarmu
                SetBit(ref aOutput[aIndex + 103], 0, aInput.AlarmTimeRestrictedEnabled);       // Casove omezeni alarmu
                // Byte 103 holds the alarm time restriction flags in bits 0 and 1. The
                // Ethernet-on-battery flags are written further down into bits 2 and 3 of the same
                // byte.
                SetBit(ref aOutput[aIndex + 103], 1, aInput.AlarmTimeRestrictedSystemAlarm);   // SystemAlarm v casovem omezeni

                // Dny casoveho omezeni
                SetBit(ref aOutput[aIndex + 248], 0, aInput.AlarmTimeRestrictedDayMonday); //Pondeli
                SetBit(ref aOutput[aIndex + 248], 1, aInput.AlarmTimeRestrictedDayTuesday); //Uterý
                SetBit(ref aOutput[aIndex + 248], 2, aInput.AlarmTimeRestrictedDayWednesday); //Streda
                SetBit(ref aOutput[aIndex + 248], 3, aInput.AlarmTimeRestrictedDayThursday); //Ctvrtek
                SetBit(ref aOutput[aIndex + 248], 4, aInput.AlarmTimeRestrictedDayFriday); //Patek
                SetBit(ref aOutput[aIndex + 248], 5, aInput.AlarmTimeRestrictedDaySaturday); //Sobota
                SetBit(ref aOutput[aIndex + 248], 6, aInput.AlarmTimeRestrictedDaySunday); //Nedele
                // Bit 7 of byte 248 enables the daily time window, separate from the weekday bits
                // 0..6 above. The window's from and to times are stored at 240 and 244.
                SetBit(ref aOutput[aIndex + 248], 7, aInput.AlarmTimeRestrictedDailyTimeIntervalEnabled); //Pouziti casoveho omezeni dnu

                // Cas casoveho omezeni
                DateTimeConverts.TimeSpanToBytes(aInput.AlarmTimeRestrictedTimeFrom, aOutput, aIndex + 240);    // AlarmTimeRestrictedTimeFrom
                DateTimeConverts.TimeSpanToBytes(aInput.AlarmTimeRestrictedTimeTo, aOutput, aIndex + 244);      // AlarmTimeRestrictedTimeTo

                // Wake up interval v rezimu ethernetu v pripade napajeni z baterie
                aOutput[aIndex + 111] = aInput.PowerEthBatteryWakeUpInterval;
                // Nastaveni vyuziti ethernetu a wake up intervalu v pripade napajeni z baterie
                SetBit(ref aOutput[aIndex + 103], 2, aInput.PowerEthBatteryEnabled);                           // Je povolen Ethernet v pripade napajeni z baterie
                // Together with the wake-up interval at byte 111, these two bits make up the
                // Ethernet-on-battery setting, and DecodeGlobal reads all three back.
                SetBit(ref aOutput[aIndex + 103], 3, aInput.PowerEthBatteryOnAlarm);                           // Zapnout Ethernet v pripade alarmu

                #endregion Rezerva

                // Vstupy
                EncodeInputs(aInput, aOutput, aIndex);
            }
            catch (Exception exc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "EncodeGlobal"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.globalUnexpectedEncodeError);
            }

            // Runs after the try, so the checksum is written even when encoding stopped early. It
            // then covers whatever bytes the buffer holds at that point.
            SetConfCRC16(aOutput, aIndex);
        }

        /// <summary>
        /// Writes up to 16 user records across two 256-byte pages. Names go in 16-byte slots from
        /// offset 0. For slot i the 8-byte password is at 256+16i, the permission bits at 264+16i
        /// and the PIN at 266+16i. For example the third user (i = 2) has the name at 32..47,
        /// password at 288..295, permissions at 296 and PIN from 298. Nothing is written when
        /// security is disabled, and this section gets no checksum.
        /// </summary>
        private void EncodeSecurity(ConfigurationMultiLogger aInput, byte[] aOutput, int aIndex,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            try
            {
                if (aInput.Security.Enabled)
                {
                    int i = 0;
                    // Users are placed by list position, not by any ID. DecodeSecurity lists them
                    // again in slot order, skipping slots whose names it rejects.
                    foreach (User user in aInput.Security.Users)
                    {
                        // Jmeno uzivatele
                        Encoding.Default.GetBytes(user.Name.PadRight(16, ' '), 0, 16, aOutput, aIndex + 16 * i);
                        // Heslo
                        Array.Copy(user.Password, 0, aOutput, aIndex + 256 + 16 * i, 8);
                        // Pin uzivatele
                        Array.Copy(BitConverter.GetBytes(user.Pin), 0, aOutput, aIndex + 266 + 16 * i, 4);

                        // Opravneni uzivatele (bit 0 = administrator)
                        SetBit(ref aOutput[aIndex + 264 + 16 * i], 0, user.UserPermissions.Permission.HasFlag(UserPermissionsEnum.Administrator));
                        // Opravneni uzivatele (bit 1 = umoznuje zmenu kalibrace)
                        SetBit(ref aOutput[aIndex + 264 + 16 * i], 1, user.UserPermissions.Permission.HasFlag(UserPermissionsEnum.CalibratorOfDevice));

                        i++;
                    }
                    // Only the first byte of each remaining name slot is cleared. Passwords,
                    // permissions and PINs of those slots keep their previous bytes.
                    // DecodeSecurity skips any slot whose name IsUserNameValid rejects.
                    for (; i < 16; i++)
                    {
                        aOutput[aIndex + 16 * i] = 0;
                    }
                }
            }
            catch (Exception exc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "EncodeSecurity"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.securityUnexpectedEncodeError);
            }
        }

        /// <summary>
        /// Writes each input at slots chosen by its Number: the type byte at 224+n, the probe byte
        /// at 232+n and a 16-byte description at 128+16n. Input 2, for example, uses 226, 234 and
        /// 160..175. Only listed inputs are written, and DecodeInputs treats any nonzero type byte
        /// among the first six as a present input. There is no try here, so exceptions reach
        /// EncodeGlobal's handler.
        /// </summary>
        private void EncodeInputs(ConfigurationMultiLogger aInput, byte[] aOutput, int aIndex)
        {
            foreach (DeviceInput input in aInput.Inputs)
            {
                // Typ vstupu
                aOutput[aIndex + 224 + input.Number] = input.Input.DataValue;

                // Typ probe
                aOutput[aIndex + 232 + input.Number] = input.Probe.DataValue;
                // Description
                Encoding.Default.GetBytes(input.Description.PadRight(16, ' '), 0, 16, aOutput, aIndex + 128 + 16 * input.Number);
            }
        }

        /// <summary>
        /// Writes up to 16 channels into four 256-byte pages of 64-byte records; the record for
        /// channel n starts at (n-1)*64. Inside a record: input at byte 0, type 1, flags 2,
        /// decimals 3, recalculation channels 4 and 5, unit 6..11, description 12..15, floats
        /// 16..31, then two 16-byte alarm blocks at 32 and 48. Channel 6, for instance, starts at
        /// 320, offset 64 of the second page.
        /// </summary>
        private void EncodeChannels(ConfigurationMultiLogger aInput, byte[] aOutput, int aIndex,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            try
            {
                int idxInBuffer = 0;
                int channelNumber = 0;
                // Marks which of the 16 record slots received a channel, so the slots without one
                // can be blanked afterwards.
                bool[] isNumberPresets = new bool[16];
                foreach (ChannelMultilogger channel in aInput.Channels)
                {
                    // Number is 1-based, so channel 1 lands at offset 0 and channel 16 at 960.
                    channelNumber = channel.Number - 1;
                    idxInBuffer = channelNumber * 64;
                    //type + number
                    aOutput[aIndex + idxInBuffer] = channel.Input;
                    // type
                    aOutput[aIndex + 1 + idxInBuffer] = channel.Type.DataValue;
                    // Filtration + measure
                    SetBit(ref aOutput[aIndex + 2 + idxInBuffer], 0, channel.Measuring);
                    // Flag byte 2 holds measuring in bit 0, recording in bit 1, user calibration
                    // in bit 2 and use-default in bit 3. Outside record mode, the decoder drops a
                    // channel whose bit 0 is clear.
                    SetBit(ref aOutput[aIndex + 2 + idxInBuffer], 1, channel.Recording);
                    SetBit(ref aOutput[aIndex + 2 + idxInBuffer], 2, channel.UserCalibration.Enabled);
                    SetBit(ref aOutput[aIndex + 2 + idxInBuffer], 3, channel.UseDefault);
                    // decimals
                    aOutput[aIndex + 3 + idxInBuffer] = channel.Decimals;
                    // phyisical unit
                    Encoding.Default.GetBytes(channel.PhysicalUnit.PadRight(6, ' '), 0, 6, aOutput, aIndex + 6 + idxInBuffer);
                    // Description
                    Encoding.Default.GetBytes(channel.Description.PadRight(4, ' '), 0, 4, aOutput, aIndex + 12 + idxInBuffer);

                    // Offsets 16..31 are shared. Channel types below 32 store four user
                    // calibration floats there. Other types store three recalculation coefficients
                    // there, plus their source channels in bytes 4 and 5. DecodeChannels picks the
                    // same branch from the type byte, so changing Type changes how the stored
                    // floats are read.
                    if (channel.Type.DataValue < 32) // 32 = 0x20 = celociselny kanal
                    {
                        // A cal
                        Array.Copy(BitConverter.GetBytes(channel.UserCalibration.PointASource), 0, aOutput, aIndex + 16 + idxInBuffer, 4);
                        // B cal
                        Array.Copy(BitConverter.GetBytes(channel.UserCalibration.PointBSource), 0, aOutput, aIndex + 20 + idxInBuffer, 4);
                        // Pt.A
                        Array.Copy(BitConverter.GetBytes(channel.UserCalibration.PointATarget), 0, aOutput, aIndex + 24 + idxInBuffer, 4);
                        // Pt.B
                        Array.Copy(BitConverter.GetBytes(channel.UserCalibration.PointBTarget), 0, aOutput, aIndex + 28 + idxInBuffer, 4);
                    }
                    else // Jen pro DiscretInput
                    {
                        // Koeficienty iadoke prepocetu
                        Array.Copy(BitConverter.GetBytes(channel.Recalculation.KoeficientA), 0, aOutput, aIndex + 16 + idxInBuffer, 4);
                        Array.Copy(BitConverter.GetBytes(channel.Recalculation.KoeficientB), 0, aOutput, aIndex + 20 + idxInBuffer, 4);
                        Array.Copy(BitConverter.GetBytes(channel.Recalculation.KoeficientC), 0, aOutput, aIndex + 24 + idxInBuffer, 4);
                        // ChannelX and ChannelY are written as given. DecodeChannels clamps values
                        // above 16 to 16.
                        aOutput[aIndex + 4 + idxInBuffer] = channel.Recalculation.ChannelX;
                        aOutput[aIndex + 5 + idxInBuffer] = channel.Recalculation.ChannelY;
                    }

                    // Each channel has two alarms, so channel.Alarms must hold at least two
                    // entries. Alarm i uses the block at 32+16i: limit float at +0, hysteresis
                    // float at +4, flag byte at +8 and delay byte at +9.
                    for (int i = 0; i < 2; i++)
                    {
                        AlarmMultilogger currAlarm = channel.Alarms[i];
                        //Alarm
                        SetBit(ref aOutput[aIndex + 40 + idxInBuffer + i * 16], 0, currAlarm.Enabled);
                        // Flag bits are 0 enabled, 1 above limit, 2 acoustic, 3 alarm output, 5
                        // activate on error and 6 LED; bits 4 and 7 are not written.
                        SetBit(ref aOutput[aIndex + 40 + idxInBuffer + i * 16], 1, currAlarm.Direction == AlarmDirectionEnum.AboveLimit);
                        SetBit(ref aOutput[aIndex + 40 + idxInBuffer + i * 16], 2, currAlarm.ActivateAcoustic);
                        SetBit(ref aOutput[aIndex + 40 + idxInBuffer + i * 16], 3, currAlarm.ActivateAlarmOut);
                        SetBit(ref aOutput[aIndex + 40 + idxInBuffer + i * 16], 5, currAlarm.ActivateOnError);
                        SetBit(ref aOutput[aIndex + 40 + idxInBuffer + i * 16], 6, currAlarm.LEDSignal);

                        Array.Copy(BitConverter.GetBytes(currAlarm.Limit), 0, aOutput, aIndex + 32 + idxInBuffer + i * 16, 4);
                        Array.Copy(BitConverter.GetBytes(currAlarm.Hysteresis), 0, aOutput, aIndex + 36 + idxInBuffer + i * 16, 4);
                        // If Delay is outside 0..255, Convert.ToByte throws OverflowException. The
                        // remaining channels are then abandoned and channelsUnexpectedEncodeError
                        // is recorded.
                        aOutput[aIndex + 41 + idxInBuffer + i * 16] = Convert.ToByte(currAlarm.Delay);
                    }
                    // Channel numbers above 16 are not marked, so they do not keep a slot from
                    // being blanked.
                    if (channelNumber < isNumberPresets.Length)
                    {
                        isNumberPresets[channelNumber] = true;
                    }
                }
                // The marker array always has 16 entries, so this walks all 16 slots and blanks
                // every one left unmarked.
                var nbrOfPresetsToProcess = isNumberPresets.Length >= 16 ? 16 : isNumberPresets.Length;
                for (int i = 0; i < nbrOfPresetsToProcess; i++)
                {
                    if (!isNumberPresets[i])
                    {
                        idxInBuffer = i * 64;
                        // An empty slot gets input byte 255 and cleared measuring and recording
                        // bits, the conditions DecodeChannels uses to drop a channel outside
                        // record mode. Other bytes of the slot stay as they were.
                        aOutput[aIndex + idxInBuffer] = 255;
                        SetBit(ref aOutput[aIndex + 2 + idxInBuffer], 0, false);
                        SetBit(ref aOutput[aIndex + 2 + idxInBuffer], 1, false);
                    }
                }
            }
            catch (Exception exc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "EncodeChannels"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.channelsUnexpectedEncodeError);
            }
            // The four page CRCs are written after the try, so they are set even when a channel
            // failed to encode. Each covers the first 254 bytes of its page. The last record on
            // each page uses only its first 58 bytes, so the checksum does not overlap channel
            // data.
            SetConfCRC16(aOutput, aIndex);
            SetConfCRC16(aOutput, aIndex + 256);
            SetConfCRC16(aOutput, aIndex + 512);
            SetConfCRC16(aOutput, aIndex + 768);

        }

        /// <summary>
        /// Writes factory calibration constants in 16-byte blocks per input from offset 0. Set A's
        /// K and Q are always written; set B's K and Q only for the first four inputs (blocks at 0,
        /// 16, 32 and 48). The hardware revision bytes follow at 240 and 241. DecodeCalibConsts
        /// reads seven inputs, so blocks from offset 112 on are not read back.
        /// </summary>
        private void EncodeCalibConsts(ConfigurationMultiLogger aInput, byte[] aOutput, int aIndex,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            if (aInput.CalibConsts != null)
            {
                try
                {
                    int inPos = 0;
                    foreach (InputCalibrationConstants input in aInput.CalibConsts.Inputs)
                    {
                        // Y intercepce
                        Array.Copy(BitConverter.GetBytes(input.CalA_K), 0, aOutput, aIndex + inPos, 4);
                        // Gain
                        Array.Copy(BitConverter.GetBytes(input.CalA_Q), 0, aOutput, aIndex + 4 + inPos, 4);

                        // From the fifth input on, bytes 8..15 of the block are left alone.
                        // DecodeCalibConsts sets CalB_K and CalB_Q to zero for those inputs
                        // instead of reading them.
                        if (inPos < 64)
                        {
                            // Y intercepce
                            Array.Copy(BitConverter.GetBytes(input.CalB_K), 0, aOutput, aIndex + 8 + inPos, 4);
                            // Gain
                            Array.Copy(BitConverter.GetBytes(input.CalB_Q), 0, aOutput, aIndex + 12 + inPos, 4);
                        }

                        inPos += 16;
                    }

                    // HW RevisionA
                    aOutput[aIndex + 240] = aInput.CalibConsts.PressureHW;
                    // HW RevisionB
                    aOutput[aIndex + 241] = aInput.CalibConsts.CO2HW;
                }
                catch (Exception exc)
                {
                    OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "EncodeCalibConsts"), exc));
                    aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.calibartionUnexpectedEncodeError);
                }

                // The CRC is inside the null check, so without calibration constants the whole
                // section, checksum included, keeps its previous bytes.
                SetConfCRC16(aOutput, aIndex);
            }
        }

        /// <summary>
        /// Writes the calibration date at 240 and the per-input service values from offset 64.
        /// Nothing happens when ServiceInfo is null. Bytes 0..63, which DecodeServiceInfo reads as
        /// manufacturing data, keep their current content, and this section gets no checksum.
        /// </summary>
        private void EncodeServiceInfo(ConfigurationMultiLogger aInput, byte[] aOutput, int aIndex,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            if (aInput.ServiceInfo != null)
            {
                try
                {
                    // datum kalibrace
                    DateTimeConverts.DateTimeToBytes(aInput.ServiceInfo.CalibrationDate, aOutput, aIndex + 240);

                    // input
                    int inPos = 64;
                    foreach (InputServiceInformation input in aInput.ServiceInfo.Inputs)
                    {
                        Array.Copy(BitConverter.GetBytes(input.Value1_A), 0, aOutput, aIndex + inPos, 4);
                        Array.Copy(BitConverter.GetBytes(input.ADC1_A), 0, aOutput, aIndex + 4 + inPos, 4);
                        Array.Copy(BitConverter.GetBytes(input.Value2_A), 0, aOutput, aIndex + 8 + inPos, 4);
                        Array.Copy(BitConverter.GetBytes(input.ADC2_A), 0, aOutput, aIndex + 12 + inPos, 4);

                        // Inputs differ in size. While inPos is below 192, an input takes 32 bytes
                        // (A and B value/ADC pairs); after that it takes 16 (A only). With seven
                        // inputs the offsets are 64, 96, 128, 160, then 192, 208, 224, ending at
                        // 240 where the calibration date sits. DecodeServiceInfo walks the same
                        // sequence.
                        if (inPos < 192)
                        {
                            Array.Copy(BitConverter.GetBytes(input.Value1_B), 0, aOutput, aIndex + 16 + inPos, 4);
                            Array.Copy(BitConverter.GetBytes(input.ADC1_B), 0, aOutput, aIndex + 20 + inPos, 4);
                            Array.Copy(BitConverter.GetBytes(input.Value2_B), 0, aOutput, aIndex + 24 + inPos, 4);
                            Array.Copy(BitConverter.GetBytes(input.ADC2_B), 0, aOutput, aIndex + 28 + inPos, 4);
                            inPos += 32;
                        }
                        else
                        {
                            inPos += 16;
                        }
                    }
                }
                catch (Exception exc)
                {
                    OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "EncodeServiceInfo"), exc));
                    aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.serviceInfoUnexpectedEncodeError);
                }
            }
        }

        /// <summary>
        /// Stores each e-mail recipient's alias and note in the spare block, in a slot chosen by
        /// recipient ID. The alias goes at 24*ID and the note at 24*ID+80, each padded or cut to 24
        /// characters. ID 2 gives alias 48..71 and note 128..151. There is no try and no checksum,
        /// so an exception here, such as a null Alias, propagates out of Encode instead of becoming
        /// an error code.
        /// </summary>
        private void EncodeReserve1WithRecipientsDetails(ConfigurationMultiLogger aInput, byte[] aOutput, int aIndex, 
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // Příjemci
            foreach (MsgRecipient recipient in aInput.XPort.Email.Recipients)
            {
                // Alias příjemce
                Encoding.Default.GetBytes(recipient.Alias.PadRight(24, ' '), 0, 24, aOutput, aIndex + recipient.ID * 24);
                // Poznámka příjemce
                Encoding.Default.GetBytes(recipient.Note.PadRight(24, ' '), 0, 24, aOutput, aIndex + recipient.ID * 24 + 80);
            }
        }
        /// <summary>
        /// Writes network, service, e-mail and notification settings over three 256-byte pages,
        /// then a CRC for each page. Page one holds addresses, ports and enable bits of the network
        /// services. Page two holds the SMTP settings and the three recipient addresses. Page three
        /// holds the custom messages, the alarm-to-recipient masks and the repetition intervals.
        /// Everything runs in one try, so an unparsable IP address skips all later fields while the
        /// checksums are still written.
        /// </summary>
        private void EncodeEthernet(ConfigurationMultiLogger aInput, byte[] aOutput, int aIndex,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // IPAddress.Parse throws FormatException on a malformed string, ending the whole
            // section in the catch. An IPv4 address yields four bytes, placed at 0, 4 and 8 for
            // IP, gateway and DNS. Multi-byte numbers in this section use BitConverter's host byte
            // order. Strings are padded with spaces and cut to their field size.
            try
            {
                // Ethernet
                // IP
                Array.Copy(IPAddress.Parse(aInput.XPort.IPAddr).GetAddressBytes(), 0, aOutput, aIndex, 4);
                // GW
                Array.Copy(IPAddress.Parse(aInput.XPort.Gateway).GetAddressBytes(), 0, aOutput, aIndex + 4, 4);
                // DNS
                Array.Copy(IPAddress.Parse(aInput.XPort.DNS).GetAddressBytes(), 0, aOutput, aIndex + 8, 4);
                // MTU
                Array.Copy(BitConverter.GetBytes(aInput.XPort.MTUSize), 0, aOutput, aIndex + 12, 2);
                // NETMASK
                aOutput[aIndex + 14] = NetMaskIPToHostByte(aInput.XPort.NetMask);
                // DataLinkEnabled
                SetBit(ref aOutput[aIndex + 127], 0, aInput.XPort.DataLink.Enabled);
                // DataLinkAsynchronousConnection
                SetBit(ref aOutput[aIndex + 127], 1, aInput.XPort.DataLink.AsynchronousConnection);
                // CentralAddress
                Encoding.Default.GetBytes(aInput.XPort.DataLink.Address.PadRight(59, ' '), 0, 59, aOutput, aIndex + 64);
                // DataLinkPort
                Array.Copy(BitConverter.GetBytes(aInput.XPort.DataLink.Port), 0, aOutput, aIndex + 123, 2);
                // DataLinkSendRecordsTime
                Array.Copy(BitConverter.GetBytes(aInput.XPort.DataLink.Interval), 0, aOutput, aIndex + 125, 2);
                // DataLinkSendRecordsTime2
                Array.Copy(BitConverter.GetBytes(aInput.XPort.DataLink.RecordDownloadInterval), 0, aOutput, aIndex + 16, 2);
                // DataLinkEraseMemory
                SetBit(ref aOutput[aIndex + 18], 0, aInput.XPort.DataLink.EraseMemory);

                // SoapEnabled
                SetBit(ref aOutput[aIndex + 191], 0, aInput.XPort.Soap.Enabled);
                // SoapAsynchronousConnection
                SetBit(ref aOutput[aIndex + 191], 1, aInput.XPort.Soap.AsynchronousConnection);
                // SoapAddress
                Encoding.Default.GetBytes(aInput.XPort.Soap.Address.PadRight(59, ' '), 0, 59, aOutput, aIndex + 128);
                // SoapPort
                Array.Copy(BitConverter.GetBytes(aInput.XPort.Soap.Port), 0, aOutput, aIndex + 187, 2);
                // SoapInterval
                Array.Copy(BitConverter.GetBytes(aInput.XPort.Soap.SendingInterval), 0, aOutput, aIndex + 189, 2);

                // SNMPReadCommunity
                Encoding.Default.GetBytes(aInput.XPort.SNMPReadCommunity.PadRight(16, ' '), 0, 16, aOutput, aIndex + 192);
                // SNMPWriteCommunity
                Encoding.Default.GetBytes(aInput.XPort.SNMPWriteCommunity.PadRight(16, ' '), 0, 16, aOutput, aIndex + 208);

                // TunnelEnabled
                SetBit(ref aOutput[aIndex + 226], 0, aInput.XPort.TunnelEnabled);
                // TunnelPort
                Array.Copy(BitConverter.GetBytes(aInput.XPort.TunnelPort), 0, aOutput, aIndex + 224, 2);

                // WebEnabled
                SetBit(ref aOutput[aIndex + 229], 0, aInput.XPort.WebEnabled);
                // WebConfig
                SetBit(ref aOutput[aIndex + 229], 1, aInput.XPort.WebConfig);
                // WebPort
                Array.Copy(BitConverter.GetBytes(aInput.XPort.WebPort), 0, aOutput, aIndex + 227, 2);

                // ModbusEnabled
                SetBit(ref aOutput[aIndex + 232], 0, aInput.XPort.ModbusEnabled);
                // ModbusPort
                Array.Copy(BitConverter.GetBytes(aInput.XPort.ModbusPort), 0, aOutput, aIndex + 230, 2);

                // EMails
                // Enable
                SetBit(ref aOutput[aIndex + 506], 0, aInput.XPort.Email.Enabled);
                // UnsecureLogon
                SetBit(ref aOutput[aIndex + 506], 1, aInput.XPort.Email.SMTPAuth);
                // ShortenedMessages
                SetBit(ref aOutput[aIndex + 506], 2, aInput.XPort.Email.ReducedEmails);
                // Port
                Array.Copy(BitConverter.GetBytes(aInput.XPort.Email.Port), 0, aOutput, aIndex + 504, 2);
                // Address
                Encoding.Default.GetBytes(aInput.XPort.Email.Address.PadRight(32, ' '), 0, 32, aOutput, aIndex + 256);
                // User
                Encoding.Default.GetBytes(aInput.XPort.Email.UserName.PadRight(32, ' '), 0, 32, aOutput, aIndex + 288);
                // Password
                Encoding.Default.GetBytes(aInput.XPort.Email.Password.PadRight(32, ' '), 0, 32, aOutput, aIndex + 320);
                // From
                Encoding.Default.GetBytes(aInput.XPort.Email.From.PadRight(32, ' '), 0, 32, aOutput, aIndex + 352);
                // VLASTNI ZPRAVY
                // Zprava poplasku kanalu
                Encoding.Default.GetBytes(aInput.XPort.Email.CustomizedAlarmNotice.PadRight(32, ' '), 0, 32, aOutput, aIndex + 512);
                // Zprava navratu od poplasku kanalu
                Encoding.Default.GetBytes(aInput.XPort.Email.CustomizedClearNotice.PadRight(32, ' '), 0, 32, aOutput, aIndex + 544);
                // Zprava systemoveho poplasku
                Encoding.Default.GetBytes(aInput.XPort.Email.CustomizedSystemNotice.PadRight(32, ' '), 0, 32, aOutput, aIndex + 576);
                // Zprava systemoveho poplasku pameti
                Encoding.Default.GetBytes(aInput.XPort.Email.CustomizedMemoryNotice.PadRight(32, ' '), 0, 32, aOutput, aIndex + 608);
                // Interval opakovani poplasku
                Array.Copy(BitConverter.GetBytes(aInput.XPort.Email.ChannelAlarmRepetitionInterval), 0, aOutput, aIndex + 674, 2);
                // Interval opakovani poplasku "Oziver"
                Array.Copy(BitConverter.GetBytes(aInput.XPort.Email.KeepAliveRepetitionInterval), 0, aOutput, aIndex + 676, 2);

                // Příjemci pro alarmy kanálů
                int recipIdx = 0;
                // Recipient addresses fill three 40-byte slots at 384, 424 and 464, indexed by
                // recipient ID rather than list position. The SMTP port at 504 and the e-mail flag
                // byte at 506 follow. Recipients with IDs outside 0..2 get no address slot.
                for (recipIdx = 0; recipIdx < CONST_MSG_USER_MAX_COUNT; ++recipIdx)
                {
                    // FirstOrDefault takes the first recipient with this ID, so any later
                    // recipient with the same ID is not written.
                    var itemRecip = aInput.XPort.Email.Recipients.FirstOrDefault(r => r.ID == recipIdx);
                    // A missing ID gets 40 zero bytes. DecodeEthernet reads that as an empty
                    // address and leaves the recipient out.
                    if (itemRecip != null)
                    {
                        // Adresa příjemce
                        Encoding.Default.GetBytes(itemRecip.Address.PadRight(40, ' '), 0, 40, aOutput, aIndex + 384 + recipIdx * 40);
                    }
                    else
                    {
                        // ochrana před "nedefinovaným" obsahem pole
                        Array.Copy(new Byte[40], 0, aOutput, aIndex + 384 + recipIdx * 40, 40);
                    }
                }

                // Informace na koho se co poslou u kanalu
                foreach (ChannelMultilogger channel in aInput.Channels)
                {
                    // Per-channel mask bytes start at 640: alarm j of channel n uses byte 640 +
                    // (n-1) + 16j. Alarm 0 masks therefore fill 640..655 and alarm 1 masks
                    // 656..671. Channel 3, alarm 1 uses byte 658.
                    for (int j = 0; j < 2; j++)
                    {
                        for (recipIdx = 0; recipIdx < CONST_MSG_USER_MAX_COUNT; ++recipIdx)
                        {
                            // A recipient counts as selected when the alarm's list holds any entry
                            // with the same ID; other fields of the entries are not compared.
                            bool knownAtStart = channel.Alarms[j].AlarmEmailSending.SendOnBeginning.FirstOrDefault(o => o.ID == recipIdx) != null;
                            bool knownAtExpiration = channel.Alarms[j].AlarmEmailSending.SendOnExpiration.FirstOrDefault(o => o.ID == recipIdx) != null;

                            // Bit r marks sending at alarm start for recipient ID r, and bit r+4
                            // sending at alarm end. With three recipients, bits 3 and 7 are never
                            // set. For recipient 2 on channel 3, alarm 1, a start-only setting
                            // sets bit 2 of byte 658 and clears bit 6.
                            SetBit(ref aOutput[aIndex + 640 + channel.Number - 1 + j * 16], recipIdx, knownAtStart); // Které kanály se budou posílat Email uživatel[1]
                            SetBit(ref aOutput[aIndex + 640 + channel.Number - 1 + j * 16], recipIdx + 4, knownAtExpiration); // Které kanály se budou posílat Email uživatel[2]

                        }
                    }
                }

                // Informace na koho se co posle u aktivnich alarmu
                for (recipIdx = 0; recipIdx < CONST_MSG_USER_MAX_COUNT; ++recipIdx)
                {
                    // Each of the three notification kinds has one mask byte, bit r for recipient
                    // ID r. Only their SendOnBeginning lists are encoded.
                    bool knownAtMemOccAlarm = aInput.XPort.Email.MemoryOccupancyAlarmRecipients.SendOnBeginning.FirstOrDefault(o => o.ID == recipIdx) != null;
                    bool knownAtSysErrAlarm = aInput.XPort.Email.SystemErrorAlarmRecipients.SendOnBeginning.FirstOrDefault(o => o.ID == recipIdx) != null;
                    bool knownAtKeepAlive = aInput.XPort.Email.KeepAliveRecipients.SendOnBeginning.FirstOrDefault(o => o.ID == recipIdx) != null;

                    SetBit(ref aOutput[aIndex + IDX_EMAIL_MEM_OCC_ALARM], recipIdx, knownAtMemOccAlarm);
                    SetBit(ref aOutput[aIndex + IDX_EMAIL_SYS_ERR_ALARM], recipIdx, knownAtSysErrAlarm);
                    SetBit(ref aOutput[aIndex + IDX_EMAIL_KEEP_ALIVE], recipIdx, knownAtKeepAlive);
                 }
            }
            catch (Exception exc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "EncodeEthernet"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.ethernetGlobalUnexpectedEncodeError);
            }

            // Written after the try. These cover the pages starting at aIndex, aIndex+256 and
            // aIndex+512, the same three checksums DecodeEthernet checks.
            SetConfCRC16(aOutput, aIndex);
            SetConfCRC16(aOutput, aIndex + 256);
            SetConfCRC16(aOutput, aIndex + 512);
        }

        #endregion Encoding methods

        #region Decoding methods
        /// <summary>
        /// Dekodovani sekce SETUP_0
        /// </summary>
        /// <param name="aInput"></param>
        /// <param name="aIndex"></param>
        /// <param name="aOutput"></param>
        /// <param name="aErrorSummary"></param>
        private void DecodeSetup0(byte[] aInput, int aIndex, ConfigurationMultiLogger aOutput,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // Reads the switch flag and change number from the last two bytes of the section with
            // no checksum check; any nonzero switch byte gives true.
            try
            {
                // Zapnuto
                aOutput.SwitchedOn = Convert.ToBoolean(aInput[254 + aIndex]);
                // Cislo zmeny konfigurace
                aOutput.ConfNumber = aInput[255 + aIndex];
            }
            catch (Exception exc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "DecodeSetup0"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.nconfUnexpectedDecodeError);
            }
        }

        /// <summary>
        /// Fills the global settings and then the input list from one 256-byte section. A CRC
        /// mismatch and an all-zero page are recorded as errors but do not stop decoding, so
        /// aOutput still receives whatever the bytes hold. Float fields that BytesToFloat does not
        /// report as Normal keep the values aOutput already had.
        /// </summary>
        private void DecodeGlobal(byte[] aInput, int aIndex, ConfigurationMultiLogger aOutput,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // The two stored bytes are reversed before BitConverter reads them, which on a
            // little-endian host makes byte 254 the high byte. The result is compared with a CRC16
            // computed over the first 254 bytes.
            byte[] crc = new byte[2];
            Array.Copy(aInput, aIndex + 254, crc, 0, 2);
            ushort crc16 = BitConverter.ToUInt16(crc.Reverse().ToArray(), 0);
            ushort crc16Computed = Crc16.CalcCRC16(aInput, aIndex, 254);
            if (crc16 != crc16Computed)
            {
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.globalCRCError);
            }

            // Scans forward from the start of the page and stops at the first nonzero byte. If
            // none turns up, the page is reported as empty.
            int i = aIndex - 1;
            bool probablyEmpty = true;
            for (; i - aIndex < 254 & probablyEmpty; i++, probablyEmpty = aInput[i] == 0) { }
            if (probablyEmpty)
            {
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.globalEmptyError);
            }

            // Byte 4 is copied to both Kind and DevKind. A Kind of 10 clears AlarmOutIncluded,
            // which also sets GeneralAlarmAlarmOut below. Byte 5 carries memory capacity in bits
            // 0..3, Ethernet in bit 4 and modem power control in bit 5.
            try
            {
                // SerialNumber
                Array.Copy(aInput, aIndex, aOutput.SerialNumber.Data, 0, 4);
                // Kind
                aOutput.Kind = aInput[4 + aIndex];
                // DevKind
                aOutput.DevKind = aInput[4 + aIndex];
                // Z jaky sady je clenem devkind
                GetMemoryCapacity(aOutput, ref aInput, aIndex);

                // Ethernet interface 
                aOutput.EthernetInterface = Convert.ToBoolean(aInput[5 + aIndex] & 0b00010000);
                // AlarmOut
                aOutput.AlarmOutIncluded = !(aOutput.Kind == 10);

                // Rizeni napajeni modemu
                aOutput.ModemPowerControlled = Convert.ToBoolean(aInput[5 + aIndex] & 0b00100000);
                // Speed of RS-232 (0 = 19200, 1 = 1 843 200)
                aOutput.RS232Speed = RS232SpeedEnum.HighSpeed;
                // Only a zero byte 6 means the usual RS-232 speed; every other value is read as
                // high speed.
                if (aInput[6 + aIndex] == 0)
                {
                    aOutput.RS232Speed = RS232SpeedEnum.Usual;
                }

                // DealerID
                aOutput.DealerID = aInput[7 + aIndex];
                // Model
                aOutput.Model = StringHelper.GetTerminatedString(aInput, 8 + aIndex, 8).TrimEnd(new char[] { '\0' }).TrimEnd();
                // Popis zařízení
                aOutput.DeviceDescription = StringHelper.GetTerminatedString(aInput, 16 + aIndex, 32).TrimEnd(new char[] { '\0' }).TrimEnd();

                // A zone byte above 127, such as the 0x80 EncodeGlobal writes for a disabled zone,
                // disables the zone and stores 0. Values 0..127 are taken as the zone, so 5 gives
                // an enabled zone with value 5.
                byte zone = aInput[aIndex + 48];// TimeZone management
                aOutput.TimeZone.Enabled = (zone <= 127); // 128 == 0x80
                aOutput.TimeZone.DataValue = zone > 127 ? (byte)0 : zone;

                // Enum fields taken from one bit start at the value meaning 0 and change only when
                // the bit is set. The same pattern repeats for battery type, LED mode, volume,
                // confirmation mode and the recording options.
                aOutput.TemperatureUnit = TemperatureUnitEnum.Celsius;
                // Unit = 0 => Celsius, 1 => Fahrenheit
                if (Convert.ToBoolean(aInput[49 + aIndex] & 0b00000001))
                {
                    aOutput.TemperatureUnit = TemperatureUnitEnum.Fahrenheit;
                }
                // PIN pro konfiguraci
                aOutput.DeviceConfPINProtection = Convert.ToBoolean(aInput[49 + aIndex] & 0b00000010);
                // Typ baterie (0 = Alkaline, 1 = Lithium)
                aOutput.BatteryType = BatteryTypeEnum.Alkaline;
                if (Convert.ToBoolean(aInput[49 + aIndex] & 0b00000100))
                {
                    aOutput.BatteryType = BatteryTypeEnum.Lithium;
                }
                // Zpozdeny start
                aOutput.DelayedStart = Convert.ToBoolean(aInput[49 + aIndex] & 0b00001000);
                // Tichy rezim
                aOutput.EnergySavingMode = Convert.ToBoolean(aInput[49 + aIndex] & 0b00010000);
                // PIN pro deaktivaci
                aOutput.DeactPINProtection = Convert.ToBoolean(aInput[49 + aIndex] & 0b00100000);
                // CFR21 part 11
                aOutput.CFR21Part11 = Convert.ToBoolean(aInput[49 + aIndex] & 0b01000000);
                //security protection
                aOutput.Security.Enabled = Convert.ToBoolean(aInput[49 + aIndex] & 0b10000000);

                // Ledky
                aOutput.LEDOption = LEDOptionEnum.EveryoneTime;
                // LEDOption = 0 => Everyone time, 1 => Time
                if (Convert.ToBoolean(aInput[52 + aIndex] & 0b00000001))
                {
                    aOutput.LEDOption = LEDOptionEnum.Time;
                }

                // Bits 1..3 of byte 52 map straight onto the LED options; bits 5 and 6 are not
                // read.
                aOutput.LEDFlashPowerFromBattery = Convert.ToBoolean(aInput[52 + aIndex] & 0b00000010);
                aOutput.LEDRedWithSystemAlarm = Convert.ToBoolean(aInput[52 + aIndex] & 0b00000100);
                aOutput.LEDRedWithRAMOverstep = Convert.ToBoolean(aInput[52 + aIndex] & 0b00001000);
                // PowerOffFromTerminal = 0 => Power off only with PIN, 1 => Power off without PIN
                aOutput.PowerOffFromTerminal = !Convert.ToBoolean(aInput[52 + aIndex] & 0b00010000);
                aOutput.CounterErrorOnOverflow = Convert.ToBoolean(aInput[52 + aIndex] & 0b10000000);

                // Hlasitost piskani
                aOutput.AcousticSignalVolume = AcousticSignalVolumeEnum.Low;
                // Any nonzero byte 53 gives High, whatever exact value EncodeGlobal wrote from the
                // enum.
                if (Convert.ToBoolean(aInput[53 + aIndex]))
                {
                    aOutput.AcousticSignalVolume = AcousticSignalVolumeEnum.High;
                }

                // Kod z MENU
                aOutput.MenuPIN = BitConverter.ToUInt16(aInput, 54 + aIndex);

                // Chovani poplachu
                // Aku
                aOutput.GeneralAlarmAcoustic = true;
                // AlarmOut
                aOutput.GeneralAlarmAlarmOut = aOutput.AlarmOutIncluded;

                // Bits 0, 1 and 7 of byte 56 are not read here. Acoustic and LED are set to true,
                // and the alarm output follows AlarmOutIncluded, which comes from Kind above.
                aOutput.GeneralAlarmAlarmOutInversion = GetBit(aInput[56 + aIndex], 2) ? SignalOUTActivityTypeEnum.Constant : SignalOUTActivityTypeEnum.Inactive;
                aOutput.GeneralAlarmForcedConfirmation = Convert.ToBoolean(aInput[56 + aIndex] & 0b00001000);
                aOutput.GeneralAlarmConfirmFromDevice = Convert.ToBoolean(aInput[56 + aIndex] & 0b00010000);
                aOutput.GeneralAlarmConfirmFromPC = Convert.ToBoolean(aInput[56 + aIndex] & 0b00100000);
                // GeneralAlarmConfirmationMode = 0 => Individualy, 1 => Together
                aOutput.GeneralAlarmConfirmationMode = AlarmSignalConfirmationEnum.Individualy;
                if (Convert.ToBoolean(aInput[56 + aIndex] & 0b01000000))
                {
                    aOutput.GeneralAlarmConfirmationMode = AlarmSignalConfirmationEnum.Together;
                }
                // LED
                aOutput.GeneralAlarmLED = true;

                // SysAlarm
                aOutput.SystemAlarmExternalPowerLost = Convert.ToBoolean(aInput[58 + aIndex] & 0b00000001);
                // Byte 58 is mapped bit for bit, 0 through 7, onto the eight system alarm
                // properties, mirroring EncodeGlobal.
                aOutput.SystemAlarmDataError = Convert.ToBoolean(aInput[58 + aIndex] & 0b00000010);
                aOutput.SystemAlarmConfigError = Convert.ToBoolean(aInput[58 + aIndex] & 0b00000100);
                aOutput.SystemAlarmSelfTestError = Convert.ToBoolean(aInput[58 + aIndex] & 0b00001000);
                aOutput.SystemAlarmMemoryLimitWithAcoustic = Convert.ToBoolean(aInput[58 + aIndex] & 0b00010000);
                aOutput.SystemAlarmMemoryLimitWithAlarmOut = Convert.ToBoolean(aInput[58 + aIndex] & 0b00100000);
                aOutput.SystemAlarmAcoustic = Convert.ToBoolean(aInput[58 + aIndex] & 0b01000000);
                aOutput.SystemAlarmAlarmOut = Convert.ToBoolean(aInput[58 + aIndex] & 0b10000000);

                // Jazyk
                aOutput.TerminalLanguage = (TerminalLanguageEnum)aInput[57 + aIndex];
                // Zpozdeni vypaleni sysalarmu
                aOutput.SystemAlarmDelay = Convert.ToInt32(aInput[59 + aIndex]);
                // RAM alarm limit
                aOutput.RAMLimit = aInput[60 + aIndex];

                // Zapnuto mereni
                aOutput.RecordOn = Convert.ToBoolean(aInput[50 + aIndex] & 0b00000001);
                // RecordWriteMethod = 0 => FIFO, 1 => Full STOP
                aOutput.RecordWriteMethod = RecordWriteMethodEnum.FIFO;
                if (Convert.ToBoolean(aInput[50 + aIndex] & 0b00000010))
                {
                    aOutput.RecordWriteMethod = RecordWriteMethodEnum.FullStop;
                }
                // Record type
                byte aRecordType = (byte)(aInput[51 + aIndex] & 0x07);
                // Only the low three bits of byte 51 hold the record type, and values 3..7 throw.
                // The exception ends in the catch below as globalUnexpectedDecodeError. Every
                // field after this point, the input list included, is then left undecoded.
                if ((int)aRecordType > 2)
                {
                    throw new ArgumentOutOfRangeException(String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage2, aRecordType));
                }
                aOutput.RecordType = (RecordTypeEnum)(int)aRecordType;
                // RecordStartTimeMode = 0 => Start next full minute, 1 => Start after the expiration of measurement interval
                aOutput.RecordStartTimeMode = RecordStartTimeModeEnum.NextFullMinute;
                if (Convert.ToBoolean(aInput[51 + aIndex] & 0b00001000))
                {
                    aOutput.RecordStartTimeMode = RecordStartTimeModeEnum.NextRecordInterval;
                }
                // Mereni i pri alarmech
                aOutput.RecordAlarms = Convert.ToBoolean(aInput[51 + aIndex] & 0b00010000);
                // RecordMode = 0 => Record with range enter, 1 => Record with temporary overstep
                aOutput.RecordMode = RecordModeEnum.RangeEnter;
                if (Convert.ToBoolean(aInput[51 + aIndex] & 0b00100000))
                {
                    aOutput.RecordMode = RecordModeEnum.TransitionalOverstep;
                }
                // Polarita binaru
                aOutput.RecordBinarPolarityForControlling = RecordBinarPolarityForControllingEnum.TrueWhenKeyClosed;
                if (Convert.ToBoolean(aInput[51 + aIndex] & 0b01000000))
                {
                    aOutput.RecordBinarPolarityForControlling = RecordBinarPolarityForControllingEnum.TrueWhenKeyOpened;
                }
                // Ukladat konfiguraci do mereni
                aOutput.ConfSavedInRecord = Convert.ToBoolean(aInput[51 + aIndex] & 0b10000000);
                // Interval zaznamu
                aOutput.RecordInterval.DataValue = aInput[61 + aIndex];

                #region Rezerva

                // PressureUnit
                aOutput.PressureUnit.DataValue = aInput[62 + aIndex];
                // Mezicas mereni CO2
                aOutput.CO2MeasureInterval.DataValue = aInput[63 + aIndex];
                // Popisky binaru
                aOutput.BinaryStateTrueDescriptionA = StringHelper.GetTerminatedString(aInput, 64 + aIndex, 7).TrimEnd(new char[] { '\0' }).Trim();
                // Labels are read as seven characters from their 8-byte slots and trimmed at both
                // ends, which removes the left padding EncodeGlobal adds.
                aOutput.BinaryStateTrueDescriptionB = StringHelper.GetTerminatedString(aInput, 80 + aIndex, 7).TrimEnd(new char[] { '\0' }).Trim();
                aOutput.BinaryStateFalseDescriptionA = StringHelper.GetTerminatedString(aInput, 72 + aIndex, 7).TrimEnd(new char[] { '\0' }).Trim();
                aOutput.BinaryStateFalseDescriptionB = StringHelper.GetTerminatedString(aInput, 88 + aIndex, 7).TrimEnd(new char[] { '\0' }).Trim();
                // Atmosfericky tlak pro CO2
                FloatStateEnum state = FloatStateEnum.Normal;
                uint blankingValue;
                float floatValueFromFormatedBlock;
                state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 96 + aIndex,
                    out floatValueFromFormatedBlock,
                    out blankingValue);
                // When BytesToFloat reports anything other than Normal, AtmosphericPressure keeps
                // its previous value.
                if (state == FloatStateEnum.Normal)
                {
                    aOutput.AtmosphericPressure = floatValueFromFormatedBlock;
                }
                // Modem první start po spouštění
                aOutput.ModemFirstStart = aInput[108 + aIndex];
                // Modem poslední start po spouštění
                aOutput.ModemLastStart = aInput[109 + aIndex];
                aOutput.ModemWakeUpInterval.DataValue = aInput[110 + aIndex];
                // Tlakova korekce pro CO2
                state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 112 + aIndex,
                    out floatValueFromFormatedBlock,
                    out blankingValue);
                if (state == FloatStateEnum.Normal)
                {
                    aOutput.PressureCorrection = floatValueFromFormatedBlock;
                }
                // Datum zpozdeneho startu
                aOutput.DelayedStartTime = DateTimeConverts.BytesToDateTime(aInput, 104 + aIndex);
                // Konec platnosti kalibrace
                aOutput.CalibrationExpiration = DateTimeConverts.BytesToDateTime(aInput, 116 + aIndex);
                // Interval kalibrace?
                aOutput.CalibrationInterval = aInput[120 + aIndex];
                // Hodina prvniho zaznamu
                aOutput.HourOfFirstRecord = aInput[100 + aIndex];
                // Interval ukladani alarmu
                aOutput.AlarmConfirmationInterval = aInput[101 + aIndex];
                // LCD
                aOutput.TerminalBacklightActivity = LCDActivityEnum.Disabled;
                // Bits 0..2 of byte 102 select the backlight activity. Values 1, 2 and 7 map to
                // named modes; any other value, 0 included, leaves Disabled.
                switch (aInput[102 + aIndex] & 0b00000111)
                {
                    case 0x01:
                        aOutput.TerminalBacklightActivity = LCDActivityEnum.ComingoutFromSleepingMode;
                        break;
                    case 0x02:
                        aOutput.TerminalBacklightActivity = LCDActivityEnum.PushKey;
                        break;
                    case 0x07:
                        aOutput.TerminalBacklightActivity = LCDActivityEnum.Always;
                        break;
                }
                aOutput.TerminalBacklightIntensity = default(LCDIntensityEnum);
                // Bits 3 and 4 give the intensity: 0x08 Low, 0x10 Medium, 0x18 High, while 0 keeps
                // the enum's default. For example byte 0x12 gives activity PushKey (low bits 2)
                // and intensity Medium (0x10).
                switch (aInput[102 + aIndex] & 0b00011000)
                {
                    case 0x08:
                        aOutput.TerminalBacklightIntensity = LCDIntensityEnum.Low;
                        break;
                    case 0x10:
                        aOutput.TerminalBacklightIntensity = LCDIntensityEnum.Medium;
                        break;
                    case 0x18:
                        aOutput.TerminalBacklightIntensity = LCDIntensityEnum.High;
                        break;
                }
                // Casove omezeni alarmu
                aOutput.PowerEthBatteryEnabled = Convert.ToBoolean(aInput[103 + aIndex] & 0b00000100);       // Je povolen Ethernet v pripade napajeni z baterie
                aOutput.PowerEthBatteryOnAlarm = Convert.ToBoolean(aInput[103 + aIndex] & 0b00001000);       // Zapnout ethernet v pripade vzniku alarmu                
                aOutput.PowerEthBatteryWakeUpInterval = aInput[111 + aIndex];
                // Byte 103 is read bit by bit: bits 0 and 1 for the alarm time restriction and
                // bits 2 and 3 for Ethernet on battery, matching EncodeGlobal.
                aOutput.AlarmTimeRestrictedEnabled = Convert.ToBoolean(aInput[103 + aIndex] & 0b00000001);  // Casove omezeni alarmu
                aOutput.AlarmTimeRestrictedSystemAlarm = Convert.ToBoolean(aInput[103 + aIndex] & 0b00000010);  // SystemAlarm v casovem omezeni

                // Dny casoveho omezeni
                aOutput.AlarmTimeRestrictedDayMonday = Convert.ToBoolean(aInput[248 + aIndex] & 0b00000001); //Pondeli
                aOutput.AlarmTimeRestrictedDayTuesday = Convert.ToBoolean(aInput[248 + aIndex] & 0b00000010); //Uterý
                aOutput.AlarmTimeRestrictedDayWednesday = Convert.ToBoolean(aInput[248 + aIndex] & 0b00000100); //Streda
                aOutput.AlarmTimeRestrictedDayThursday = Convert.ToBoolean(aInput[248 + aIndex] & 0b00001000); //Ctvrtek
                aOutput.AlarmTimeRestrictedDayFriday = Convert.ToBoolean(aInput[248 + aIndex] & 0b00010000); //Patek
                aOutput.AlarmTimeRestrictedDaySaturday = Convert.ToBoolean(aInput[248 + aIndex] & 0b00100000); //Sobota
                aOutput.AlarmTimeRestrictedDaySunday = Convert.ToBoolean(aInput[248 + aIndex] & 0b01000000); //Nedele
                aOutput.AlarmTimeRestrictedDailyTimeIntervalEnabled = Convert.ToBoolean(aInput[248 + aIndex] & 0b10000000); //Pouziti casoveho omezeni dnu
                // Cas casoveho omezeni
                aOutput.AlarmTimeRestrictedTimeFrom = DateTimeConverts.BytesToTimeSpan(aInput, 240 + aIndex);    // AlarmTimeRestrictedTimeFrom
                aOutput.AlarmTimeRestrictedTimeTo = DateTimeConverts.BytesToTimeSpan(aInput, 244 + aIndex);      // AlarmTimeRestrictedTimeTo
                // Kod pro deaktivaci
                aOutput.DeactPIN = BitConverter.ToUInt16(aInput, 122 + aIndex);

                #endregion Rezerva

                // Vstupy
                DecodeInputs(aInput, aIndex, aOutput);
            }
            catch (Exception exc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "DecodeGlobal"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.globalUnexpectedDecodeError);
            }
        }

        /// <summary>
        /// Rebuilds the input list from the six type bytes at 224..229. A slot with type 0 is
        /// skipped; any other gets a DeviceInput with its probe from 232+n and its description from
        /// 128+16n. The list is cleared first, so inputs absent from the image disappear from
        /// aOutput. Number keeps the slot position, so types 3, 0, 5 give inputs numbered 0 and 2.
        /// </summary>
        private void DecodeInputs(byte[] aInput, int aIndex, ConfigurationMultiLogger aOutput)
        {
            // GetInput
            aOutput.Inputs.Clear();
            byte count = 6;
            for (byte i = 0; i < count; i++)
            {
                // Jen pokud input neni ve stavu "none"
                if (aInput[224 + i + aIndex] != 0)
                {
                    DeviceInput newInput = new DeviceInput(aOutput);
                    newInput.Number = i;
                    newInput.Input.DataValue = aInput[224 + i + aIndex];
                    newInput.Probe.DataValue = aInput[232 + i + aIndex];
                    newInput.Description = StringHelper.GetTerminatedString(aInput, 128 + i * 16 + aIndex, 16).TrimEnd(new char[] { '\0' }).TrimEnd();
                    aOutput.Inputs.Add(newInput);
                }
            }
        }

        /// <summary>
        /// Rebuilds aOutput.Channels from the four pages EncodeChannels writes. Each page's CRC is
        /// checked when the loop reaches its first record, and a mismatch adds a per-page error
        /// without stopping. aRecordFlag true keeps empty and non-measuring channels, as
        /// DecodeForRecord asks; false drops them.
        /// </summary>
        private void DecodeChannels(byte[] aInput, int aIndex, ConfigurationMultiLogger aOutput, bool aRecordFlag,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // GetChannels;
            aOutput.Channels.Clear();
            FloatStateEnum state = FloatStateEnum.Normal;
            uint blankingValue;
            float floatValueFromFormatedBlock;
            // Starts at -64 and adds 64 at the top of the loop, so i runs 0, 64, ..., 960 over 16
            // records. Both continue and the jumps in the catch still move the loop on.
            int i = -64;
            while (i < 960)
            {
                i += 64;
                // i is a multiple of 256 exactly at the first record of each page: 0, 256, 512 and
                // 768.
                if (i % 256 == 0)
                {
                    byte[] crc = new byte[2];
                    Array.Copy(aInput, aIndex + i + 254, crc, 0, 2);
                    ushort crc16 = BitConverter.ToUInt16(crc.Reverse().ToArray(), 0);
                    ushort crc16Computed = Crc16.CalcCRC16(aInput, aIndex + i, 254);
                    if (crc16 != crc16Computed)
                    {
                        if (i == 0)
                        {
                            aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.channel1_4CRCError);
                        }
                        else if (i == 256)
                        {
                            aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.channel5_8CRCError);
                        }
                        else if (i == 512)
                        {
                            aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.channel9_12CRCError);
                        }
                        else if (i == 768)
                        {
                            aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.channel13_16CRCError);
                        }
                    }
                }

                try
                {
                    // The channel number comes from the record position, i / 64 + 1, so the record
                    // at 320 becomes channel 6 whatever its input byte says.
                    ChannelMultilogger newChannel = new ChannelMultilogger((byte)(i / 64 + 1), aOutput);
                    newChannel.Input = aInput[i + aIndex];
                    newChannel.Type.DataValue = aInput[1 + i + aIndex];
                    newChannel.Measuring = Convert.ToBoolean(aInput[2 + i + aIndex] & 0b00000001);
                    newChannel.Recording = Convert.ToBoolean(aInput[2 + i + aIndex] & 0b00000010);
                    newChannel.UserCalibration.Enabled = Convert.ToBoolean(aInput[2 + i + aIndex] & 0b00000100);
                    newChannel.UseDefault = Convert.ToBoolean(aInput[2 + i + aIndex] & 0b00001000);
                    newChannel.PhysicalUnit = StringHelper.GetTerminatedString(aInput, 6 + i + aIndex, 6).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // Unit and description are fixed fields of 6 and 4 bytes, with trailing NULs
                    // and spaces removed.
                    newChannel.Description = StringHelper.GetTerminatedString(aInput, 12 + i + aIndex, 4).TrimEnd(new char[] { '\0' }).TrimEnd();

                    // V rezimu nahravani se napriklad mohou na vystupu zarizeni (v aOutput.Channels) vyskytovat "prazdne" kanaly s hodnotou Input = 255, ktere bychom pri dekodovani tohoto bloku v tomto rezimu zde dal nechtely
                    // To stejne plati i pro kanaly s priznakem Measuring = False. Dojde tak k preskoceni kodu pod tenhle blok if
                    if (!aRecordFlag && (newChannel.Input == 255 || !newChannel.Measuring))
                    {
                        continue;
                    }

                    // Kontrola poctu desetinnych mist (max. 5)
                    if (aInput[3 + i + aIndex] > 5)
                    {
                        // More than five decimal places are clamped, so a stored 7 becomes 5.
                        newChannel.Decimals = 5;
                    }
                    else
                    {
                        newChannel.Decimals = aInput[3 + i + aIndex];
                    }

                    // Uses the same type-below-32 rule as EncodeChannels to decide whether bytes
                    // 16..31 are calibration points or recalculation coefficients.
                    if (newChannel.Type.DataValue < 32)// 32 = 0x20 = celociselny kanal
                    {
                        // A cal
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 16 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            newChannel.UserCalibration.PointASource = floatValueFromFormatedBlock;
                        }
                        // B cal
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 20 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            newChannel.UserCalibration.PointBSource = floatValueFromFormatedBlock;
                        }
                        // Pt.A
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 24 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            newChannel.UserCalibration.PointATarget = floatValueFromFormatedBlock;
                        }
                        // Pt.B
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 28 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            newChannel.UserCalibration.PointBTarget = floatValueFromFormatedBlock;
                        }
                    }
                    else // Jen pro DiscretInput
                    {
                        // Koeficienty inteligentniho prepocetu
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 16 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            newChannel.Recalculation.KoeficientA = floatValueFromFormatedBlock;
                        }
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 20 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            newChannel.Recalculation.KoeficientB = floatValueFromFormatedBlock;
                        }
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 24 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            newChannel.Recalculation.KoeficientC = floatValueFromFormatedBlock;
                        }
                        newChannel.Recalculation.ChannelX = aInput[4 + i + aIndex];
                        newChannel.Recalculation.ChannelY = aInput[5 + i + aIndex];
                        // Recalculation source channels above 16 are clamped, so a stored 20
                        // becomes 16.
                        if (newChannel.Recalculation.ChannelX > 16)
                        {
                            newChannel.Recalculation.ChannelX = 16;
                        }
                        if (newChannel.Recalculation.ChannelY > 16)
                        {
                            newChannel.Recalculation.ChannelY = 16;
                        }
                    }

                    // Alarm j is read from the block at 32+16j: flags at +8, limit and hysteresis
                    // floats at +0 and +4, delay at +9.
                    for (int j = 0; j < 2; j++)
                    {
                        AlarmMultilogger currAlarm = newChannel.Alarms[j];
                        // Alarm
                        currAlarm.Enabled = Convert.ToBoolean(aInput[40 + i + j * 16 + aIndex] & 0b00000001);
                        currAlarm.Direction = AlarmDirectionEnum.BelowLimit;
                        if (Convert.ToBoolean(aInput[40 + i + j * 16 + aIndex] & 0b00000010))
                        {
                            currAlarm.Direction = AlarmDirectionEnum.AboveLimit;
                        }
                        currAlarm.ActivateAcoustic = Convert.ToBoolean(aInput[40 + i + j * 16 + aIndex] & 0b00000100);
                        currAlarm.ActivateAlarmOut = Convert.ToBoolean(aInput[40 + i + j * 16 + aIndex] & 0b00001000);
                        // blbost v doc., ve firmware soubor ActualStateShow tim padem bit je v nem urcen na 4
                        currAlarm.ActivateOnError = Convert.ToBoolean(aInput[40 + i + j * 16 + aIndex] & 0b00100000);
                        currAlarm.LEDSignal = Convert.ToBoolean(aInput[40 + i + j * 16 + aIndex] & 0b01000000);

                        // Limit
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 32 + i + j * 16 + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            currAlarm.Limit = floatValueFromFormatedBlock;
                        }
                        // Hystereze
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 36 + i + j * 16 + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            currAlarm.Hysteresis = floatValueFromFormatedBlock;
                        }
                        currAlarm.Delay = Convert.ToInt32(aInput[41 + i + j * 16 + aIndex]);
                    }

                    // A channel is added only after all its fields decoded, so a channel that
                    // throws is left out.
                    aOutput.Channels.Add(newChannel);
                }
                catch (Exception exc)
                {
                    OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "DecodeChannels"), exc));
                    // After an error, i jumps to the next page boundary, and the increment at the
                    // loop top moves on from there. A failure in channel 2 (i = 64), for example,
                    // records channel1_4UnexpectedDecodeError, sets i to 256, and the next record
                    // decoded is at 320, channel 6.
                    if (i < 256)
                    {
                        aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.channel1_4UnexpectedDecodeError);
                        i = 256;
                    }
                    else if (i < 512)
                    {
                        aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.channel5_8UnexpectedDecodeError);
                        i = 512;
                    }
                    else if (i < 768)
                    {
                        aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.channel9_12UnexpectedDecodeError);
                        i = 768;
                    }
                    else if (i < 1024)
                    {
                        aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.channel13_16UnexpectedDecodeError);
                        i = 1024;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the user list from 16 name slots, using a slot only when IsUserNameValid
        /// accepts its name. For slot i the password comes from 256+16i (8 bytes) and the PIN from
        /// 266+16i. Permissions come from bits 0 (administrator) and 1 (calibrator) of byte
        /// 264+16i. No checksum is checked, and users are listed in slot order.
        /// </summary>
        private void DecodeSecurity(byte[] aInput, int aIndex, ConfigurationMultiLogger aOutput,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            try
            {
                aOutput.Security.Users.Clear();
                byte i = 0;
                int idx;
                while (i < 16)
                {
                    if (IsUserNameValid(aInput, 16 * i + aIndex, out idx))
                    {
                        User user = new User(aOutput);
                        user.Name = StringHelper.GetTerminatedString(aInput, 16 * i + aIndex, 16).TrimEnd(new char[] { '\0' }).TrimEnd();

                        // Password
                        Array.Copy(aInput, 256 + 16 * i + aIndex, user.Password, 0, 8);

                        // The PIN is read as two bytes in BitConverter's host byte order.
                        user.Pin = BitConverter.ToUInt16(aInput, 266 + 16 * i + aIndex);

                        // Opravneni uzivatele (bit 0 = administrator)
                        if (Convert.ToBoolean(aInput[264 + 16 * i + aIndex] & 0b00000001))
                        {
                            // Administrator replaces whatever Permission a new User starts with,
                            // and the calibrator flag is ORed on top. Both bits set give
                            // Administrator | CalibratorOfDevice; with only bit 1 set, the flag is
                            // ORed onto the starting value.
                            user.UserPermissions.Permission = UserPermissionsEnum.Administrator;
                        }
                        // Opravneni uzivatele (bit 1 = umoznuje zmenu kalibrace)
                        if (Convert.ToBoolean(aInput[264 + 16 * i + aIndex] & 0b00000010))
                        {
                            user.UserPermissions.Permission |= UserPermissionsEnum.CalibratorOfDevice;
                        }
                        aOutput.Security.Users.Add(user);
                    }
                    i++;
                }
            }
            catch (Exception exc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "DecodeSecurity"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.securityUnexpectedDecodeError);
            }
        }

        /// <summary>
        /// Checks the page CRC and records a mismatch without stopping. It then rebuilds
        /// CalibConsts, creating it if null, with seven inputs of 16 bytes each and the two
        /// hardware revision bytes at 240 and 241.
        /// </summary>
        private void DecodeCalibConsts(byte[] aInput, int aIndex, ConfigurationMultiLogger aOutput,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // Kontrola CRC
            byte[] crc = new byte[2];
            Array.Copy(aInput, aIndex + 254, crc, 0, 2);
            ushort crc16 = BitConverter.ToUInt16(crc.Reverse().ToArray(), 0);
            ushort crc16Computed = Crc16.CalcCRC16(aInput, aIndex, 254);
            if (crc16 != crc16Computed)
            {
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.calibrationCRCError);
            }
            try
            {
                if (aOutput.CalibConsts == null)
                {
                    aOutput.CalibConsts = new CalibrationConstants(aOutput);
                }

                FloatStateEnum state = FloatStateEnum.Normal;
                uint blankingValue;
                aOutput.CalibConsts.Inputs.Clear();
                // i takes 0, 16, ..., 96, giving seven inputs. Inputs 0..3 (i below 64) read both
                // K/Q pairs. Inputs 4..6 read only set A and get zero for set B, matching
                // EncodeCalibConsts writing set B only for the first four.
                for (int i = 0; i < 112; i += 16)
                {
                    InputCalibrationConstants localInput = new InputCalibrationConstants(aOutput);
                    // Y intercepce
                    state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, i + aIndex,
                        out float floatValueFromFormatedBlock,
                        out blankingValue);
                    if (state == FloatStateEnum.Normal)
                    {
                        localInput.CalA_K = floatValueFromFormatedBlock;
                    }
                    // Gain
                    state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 4 + i + aIndex,
                        out floatValueFromFormatedBlock,
                        out blankingValue);
                    if (state == FloatStateEnum.Normal)
                    {
                        localInput.CalA_Q = floatValueFromFormatedBlock;
                    }

                    if (i < 64)
                    {
                        // Y intercepce
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 8 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            localInput.CalB_K = floatValueFromFormatedBlock;
                        }
                        // Gain
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 12 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            localInput.CalB_Q = floatValueFromFormatedBlock;
                        }
                    }
                    else
                    {
                        localInput.CalB_K = 0.0f;
                        localInput.CalB_Q = 0.0f;
                    }
                    aOutput.CalibConsts.Inputs.Add(localInput);
                }
                // HW RevisionA
                aOutput.CalibConsts.PressureHW = aInput[240 + aIndex];
                // HW RevisionB
                aOutput.CalibConsts.CO2HW = aInput[241 + aIndex];
            }
            catch (Exception exc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "DecodeCalibConsts"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.calibartionUnexpectedDecodeError);
            }
        }

        /// <summary>
        /// Reads the manufacturing data: board serial at 0..3, note at 4..27, series at 32..47 and
        /// manufacture date at 48. It also reads the calibration date at 240 and the per-input
        /// values, creating ServiceInfo if needed. No checksum is checked.
        /// </summary>
        private void DecodeServiceInfo(byte[] aInput, int aIndex, ConfigurationMultiLogger aOutput,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            try
            {
                if (aOutput.ServiceInfo == null)
                {
                    aOutput.ServiceInfo = new ServiceInformation(aOutput);
                }
                // BoardSerialNumber
                Array.Copy(aInput, aIndex, aOutput.ServiceInfo.ManufacturInfo.BoardSerialNumber.Data, 0, 4);
                // Note
                aOutput.ServiceInfo.ManufacturInfo.Note = StringHelper.GetTerminatedString(aInput, 4 + aIndex, 24).TrimEnd(new char[] { '\0' }).TrimEnd();
                // Series
                aOutput.ServiceInfo.ManufacturInfo.Series = StringHelper.GetTerminatedString(aInput, 32 + aIndex, 16).TrimEnd(new char[] { '\0' }).TrimEnd();
                // Date
                aOutput.ServiceInfo.ManufacturInfo.ManufactureDate = DateTimeConverts.BytesToDateTime(aInput, 48 + aIndex);
                // datum kalibrace
                aOutput.ServiceInfo.CalibrationDate = DateTimeConverts.BytesToDateTime(aInput, 240 + aIndex);

                // input
                FloatStateEnum state = FloatStateEnum.Normal;
                uint blankingValue;
                aOutput.ServiceInfo.Inputs.Clear();
                // Walks 64, 96, 128 and 160 with 32-byte inputs, then 192, 208 and 224 with
                // 16-byte ones. That is the sequence EncodeServiceInfo writes, yielding seven
                // inputs and stopping at 240.
                int i = 64;
                while (i < 240)
                {
                    InputServiceInformation localInput = new InputServiceInformation(aOutput);
                    state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, i + aIndex,
                            out float floatValueFromFormatedBlock,
                            out blankingValue);
                    if (state == FloatStateEnum.Normal)
                    {
                        localInput.Value1_A = floatValueFromFormatedBlock;
                    }
                    // ADC readings are raw UInt32 values taken without any state check, unlike the
                    // float values around them.
                    localInput.ADC1_A = BitConverter.ToUInt32(aInput, 4 + i + aIndex);
                    state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 8 + i + aIndex,
                            out floatValueFromFormatedBlock,
                            out blankingValue);
                    if (state == FloatStateEnum.Normal)
                    {
                        localInput.Value2_A = floatValueFromFormatedBlock;
                    }

                    localInput.ADC2_A = BitConverter.ToUInt32(aInput, 12 + i + aIndex);

                    if (i < 192)
                    {
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 16 + i + aIndex,
                                out floatValueFromFormatedBlock,
                                out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            localInput.Value1_B = floatValueFromFormatedBlock;
                        }
                        localInput.ADC1_B = BitConverter.ToUInt32(aInput, 20 + i + aIndex);
                        state = Melvitia.Utils.ConvertUtils.Numerics.BytesToFloat(aInput, 24 + i + aIndex,
                                out floatValueFromFormatedBlock,
                                out blankingValue);
                        if (state == FloatStateEnum.Normal)
                        {
                            localInput.Value2_B = floatValueFromFormatedBlock;
                        }
                        localInput.ADC2_B = BitConverter.ToUInt32(aInput, 28 + i + aIndex);
                        i += 32;
                    }
                    else
                    {
                        // For the 16-byte inputs only Value2_B and ADC2_B are set to zero.
                        // Value1_B and ADC1_B keep whatever a new InputServiceInformation starts
                        // with.
                        localInput.Value2_B = 0.0f;
                        localInput.ADC2_B = 0;
                        i += 16;
                    }
                    aOutput.ServiceInfo.Inputs.Add(localInput);
                }
            }
            catch (Exception exc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "DecodeServiceInfo"), exc));
                aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.serviceInfoUnexpectedDecodeError);
            }
        }


        /// <summary>
        /// Fills the three preloaded recipients with alias and note from the spare block (alias at
        /// 24i, note at 24i+80). Nothing is added to the configuration here: DecodeEthernet copies
        /// alias and note into the recipients it builds. This section must therefore be decoded
        /// before the Ethernet one for those values to arrive. There is no try and no checksum.
        /// </summary>
        private void DecodeReserve1WithRecipientsDetails(byte[] aInput, int aIndex, ConfigurationMultiLogger aOutput, 
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // Příjemci
            for (int i = 0; i < CONST_MSG_USER_MAX_COUNT; i++)
            {
                recipDetailsPreLoaded[i].Alias = StringHelper.GetTerminatedString(aInput, aIndex + i * 24, 24).TrimEnd(new char[] { '\0' }).TrimEnd();
                recipDetailsPreLoaded[i].Note = StringHelper.GetTerminatedString(aInput, aIndex + i * 24 + 80, 24).TrimEnd(new char[] { '\0' }).TrimEnd();
                // Enabled, ID and message type are set on these objects, but DecodeEthernet takes
                // only Alias and Note from them.
                recipDetailsPreLoaded[i].Enabled = true;
                recipDetailsPreLoaded[i].ID = (byte)i;
                recipDetailsPreLoaded[i].MessageType = MsgSendingType.Email; //defaultne
            }
        }
        /// <summary>
        /// Decodes the Ethernet section in two blocks, each with its own CRC check and try. The
        /// first covers page one with the network services; the second covers pages two and three
        /// with e-mail settings, recipients and notification masks. A failure in the first block
        /// does not keep the e-mail part from being decoded.
        /// </summary>
        private void DecodeEthernet(byte[] aInput, int aIndex, ConfigurationMultiLogger aOutput,
            ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            {
                #region Kontrola CRC

                byte[] crc = new byte[2];
                Array.Copy(aInput, aIndex + 254, crc, 0, 2);
                ushort crc16 = BitConverter.ToUInt16(crc.Reverse().ToArray(), 0);
                ushort crc16Computed = Crc16.CalcCRC16(aInput, aIndex, 254);
                if (crc16 != crc16Computed)
                {
                    aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.ethernetGlobalCRCError);
                }

                #endregion

                try
                {
                    #region Ethernet

                    //Ethernet
                    //IP
                    IPAddress ipAddr = new IPAddress(new byte[] { aInput[aIndex], aInput[aIndex + 1], aInput[aIndex + 2], aInput[aIndex + 3] });
                    aOutput.XPort.IPAddr = ipAddr.ToString();
                    //GW
                    ipAddr = new IPAddress(new byte[] { aInput[aIndex + 4], aInput[aIndex + 5], aInput[aIndex + 6], aInput[aIndex + 7] });
                    aOutput.XPort.Gateway = ipAddr.ToString();
                    //DNS
                    ipAddr = new IPAddress(new byte[] { aInput[aIndex + 8], aInput[aIndex + 9], aInput[aIndex + 10], aInput[aIndex + 11] });
                    aOutput.XPort.DNS = ipAddr.ToString();
                    //MTU
                    aOutput.XPort.MTUSize = (int)BitConverter.ToInt16(aInput, aIndex + 12);
                    // NETMASK
                    aOutput.XPort.NetMask = NetMaskHostByteToIPString(aInput[aIndex + 14]);
                    // DataLinkEnabled
                    aOutput.XPort.DataLink.Enabled = GetBit(aInput[aIndex + 127], 0);
                    // DataLinkAsynchronousConnection
                    aOutput.XPort.DataLink.AsynchronousConnection = GetBit(aInput[aIndex + 127], 1);
                    // CentralAddress
                    aOutput.XPort.DataLink.Address = StringHelper.GetTerminatedString(aInput, aIndex + 64, 59).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // DataLinkPort
                    aOutput.XPort.DataLink.Port = (int)BitConverter.ToUInt16(aInput, aIndex + 123);
                    // DataLinkSendRecordsTime
                    aOutput.XPort.DataLink.Interval = (int)BitConverter.ToInt16(aInput, aIndex + 125);
                    // DataLinkSendRecordsTime2
                    aOutput.XPort.DataLink.RecordDownloadInterval = (int)BitConverter.ToInt16(aInput, aIndex + 16);
                    // DataLinkEraseMemory
                    aOutput.XPort.DataLink.EraseMemory = GetBit(aInput[aIndex + 18], 0);

                    // SoapEnabled
                    aOutput.XPort.Soap.Enabled = GetBit(aInput[aIndex + 191], 0);
                    // SoapAsynchronousConnection
                    aOutput.XPort.Soap.AsynchronousConnection = GetBit(aInput[aIndex + 191], 1);
                    // SoapAddress
                    aOutput.XPort.Soap.Address = StringHelper.GetTerminatedString(aInput, aIndex + 128, 59).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // SoapPort
                    aOutput.XPort.Soap.Port = (uint)BitConverter.ToUInt16(aInput, aIndex + 187);
                    // SoapInterval
                    aOutput.XPort.Soap.SendingInterval = (uint)BitConverter.ToUInt16(aInput, aIndex + 189);

                    // SNMPReadCommunity
                    aOutput.XPort.SNMPReadCommunity = StringHelper.GetTerminatedString(aInput, aIndex + 192, 16).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // SNMPWriteCommunity
                    aOutput.XPort.SNMPWriteCommunity = StringHelper.GetTerminatedString(aInput, aIndex + 208, 16).TrimEnd(new char[] { '\0' }).TrimEnd();

                    // TunnelEnabled
                    aOutput.XPort.TunnelEnabled = GetBit(aInput[aIndex + 226], 0);
                    // TunnelPort
                    aOutput.XPort.TunnelPort = (int)BitConverter.ToInt16(aInput, aIndex + 224);

                    // WebEnabled
                    aOutput.XPort.WebEnabled = GetBit(aInput[aIndex + 229], 0);
                    // WebConfig
                    aOutput.XPort.WebConfig = GetBit(aInput[aIndex + 229], 1);
                    // WebPort
                    aOutput.XPort.WebPort = (int)BitConverter.ToInt16(aInput, aIndex + 227);

                    // ModbusEnabled
                    aOutput.XPort.ModbusEnabled = GetBit(aInput[aIndex + 232], 0);
                    // ModbusPort
                    aOutput.XPort.ModbusPort = (int)BitConverter.ToInt16(aInput, aIndex + 230);

                    #endregion
                }
                catch (Exception exc)
                {
                    OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "DecodeEthernet"), exc));
                    aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.ethernetGlobalUnexpectedDecodeError);
                }
            }

            {
                #region Kontrola CRC

                byte[] crc = new byte[2];
                Array.Copy(aInput, aIndex + 510, crc, 0, 2);
                ushort crc16 = BitConverter.ToUInt16(crc.Reverse().ToArray(), 0);
                // Both e-mail pages report the same ethernetEmailsCRCError, so the summary does
                // not show which of the two failed.
                ushort crc16Computed = Crc16.CalcCRC16(aInput, aIndex + 256, 254);
                if (crc16 != crc16Computed)
                {
                    aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.ethernetEmailsCRCError);
                }
                crc = new byte[2];
                Array.Copy(aInput, aIndex + 766, crc, 0, 2);
                crc16 = BitConverter.ToUInt16(crc.Reverse().ToArray(), 0);
                crc16Computed = Crc16.CalcCRC16(aInput, aIndex + 512, 254);
                if (crc16 != crc16Computed)
                {
                    aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.ethernetEmailsCRCError);
                }

                #endregion

                try
                {
                    #region Ethernet (pokračování)
                    // EMails
                    // Enabled
                    aOutput.XPort.Email.Enabled = GetBit(aInput[aIndex + 506], 0);
                    // UnsecureLogon
                    aOutput.XPort.Email.SMTPAuth = GetBit(aInput[aIndex + 506], 1);
                    // ShortenedMessages
                    aOutput.XPort.Email.ReducedEmails = GetBit(aInput[aIndex + 506], 2);
                    // Port
                    aOutput.XPort.Email.Port = (uint)BitConverter.ToUInt16(aInput, aIndex + 504);
                    // Address
                    aOutput.XPort.Email.Address = StringHelper.GetTerminatedString(aInput, aIndex + 256, 32).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // User
                    aOutput.XPort.Email.UserName = StringHelper.GetTerminatedString(aInput, aIndex + 288, 32).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // Password
                    aOutput.XPort.Email.Password = StringHelper.GetTerminatedString(aInput, aIndex + 320, 32).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // From
                    aOutput.XPort.Email.From = StringHelper.GetTerminatedString(aInput, aIndex + 352, 32).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // Příjemci
                    MsgRecipient tmpRecip = null;
                    // Builds one recipient per address slot, with ID from the slot, address from
                    // 384+40i, and alias and note from recipDetailsPreLoaded. Only slots with a
                    // non-empty address are appended to the existing Recipients list.
                    for (int i = 0; i < CONST_MSG_USER_MAX_COUNT; i++)
                    {
                        tmpRecip = new MsgRecipient(aOutput, MsgSendingType.Email);
                        tmpRecip.ID = (byte)i;
                        tmpRecip.Address = StringHelper.GetTerminatedString(aInput, aIndex + 384 + i * 40, 40).TrimEnd(new char[] { '\0' }).TrimEnd();
                        tmpRecip.Alias = recipDetailsPreLoaded[i].Alias;
                        tmpRecip.Note = recipDetailsPreLoaded[i].Note;
                        tmpRecip.MessageType = MsgSendingType.Email; //defaultne
                        tmpRecip.Enabled = true;
                        if (!String.IsNullOrEmpty(tmpRecip.Address))
                        {
                            aOutput.XPort.Email.Recipients.Add(tmpRecip);
                        }
                    }

                    // VLASTNI ZPRAVY
                    // Zprava poplasku kanalu
                    aOutput.XPort.Email.CustomizedAlarmNotice = StringHelper.GetTerminatedString(aInput, aIndex + 512, 32).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // Zprava navratu od poplasku kanalu
                    aOutput.XPort.Email.CustomizedClearNotice = StringHelper.GetTerminatedString(aInput, aIndex + 544, 32).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // Zprava systemoveho poplasku
                    aOutput.XPort.Email.CustomizedSystemNotice = StringHelper.GetTerminatedString(aInput, aIndex + 576, 32).TrimEnd(new char[] { '\0' }).TrimEnd();
                    // Zprava systemoveho poplasku pameti
                    aOutput.XPort.Email.CustomizedMemoryNotice = StringHelper.GetTerminatedString(aInput, aIndex + 608, 32).TrimEnd(new char[] { '\0' }).TrimEnd();

                    // Povolene intervaly opakovani poplasku
                    var keepAliveVariants611 = new List<int>() {
                        0, 600, 900, 1800, 3600, 7200, 43200, // 0-; 10; 15; 30 min; 1 hod; 2 hod; 12 hod.
                    };

                    // Povolene intervaly "Oziveni"
                    var keepAliveVariants = new List<int>() {
                        0, 3600, 7200, 18000, 43200 // vypnuto; 1, 2, 5 a 12 hodin
                    };

                    // Interval opakovani poplasku
                    aOutput.XPort.Email.ChannelAlarmRepetitionInterval = (int)BitConverter.ToUInt16(aInput, aIndex + 674);
                    // Values outside the allowed list become 0 and a warning is logged. For
                    // example 1800 s is accepted as a channel alarm repetition interval, but 1800
                    // stored at offset 676 is not a keep-alive interval and becomes 0.
                    if (!keepAliveVariants611.Contains(aOutput.XPort.Email.ChannelAlarmRepetitionInterval))
                    {
                        aOutput.XPort.Email.ChannelAlarmRepetitionInterval = 0; // nastavit na vypnuto/Nikdy
                        OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Warning, "Metoda DecodeEthernet() -- XPort.Email.ChannelAlarmRepetitionInterval: Chybne nastaveni intervalu nastaveno na vychozi hodnotu (0).", null));
                    }
                    aOutput.XPort.Email.ChannelAlarmRepetitionEnabled = (aOutput.XPort.Email.ChannelAlarmRepetitionInterval != 0); // jen pro uplnost, aby se take jasne videlo v objektu, zda je povolen. Je odvozen primo z nastaveni intervalu.


                    // Interval opakovani poplasku "Oziver"
                    aOutput.XPort.Email.KeepAliveRepetitionInterval = (int)BitConverter.ToUInt16(aInput, aIndex + 676);
                    if (!keepAliveVariants.Contains(aOutput.XPort.Email.KeepAliveRepetitionInterval))
                    {
                        aOutput.XPort.Email.KeepAliveRepetitionInterval = 0; // nastavit na vypnuto/Nikdy
                        OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Warning, "Metoda DecodeEthernet() -- XPort.Email.KeepAliveRepetitionInterval: Chybne nastaveni intervalu nastaveno na vychozi hodnotu (0).", null));
                    }
                    aOutput.XPort.Email.KeepAliveEnabled = (aOutput.XPort.Email.KeepAliveRepetitionInterval != 0); // jen pro uplnost, aby se take jasne videlo v objektu, zda je povolen. Je odvozen primo z nastaveni intervalu.

                    MsgRecipient precip = null;

                    // Informace na koho se co poslou u kanalu
                    foreach (ChannelMultilogger channel in aOutput.Channels)
                    {
                        // Relies on aOutput.Channels already being filled, so the channel section
                        // must be decoded earlier. Only channels in that list get recipients, and
                        // entries are added to their existing lists.
                        int nchanIndex = channel.Number - 1;
                        for (int j = 0; j < 2; j++) // 2 alarmy
                        {
                            channel.Alarms[j].AlarmEmailSending.SendOnExpirationIsUsed = true;// Vzdy je true
                            for (int rp = 0; rp < CONST_MSG_USER_MAX_COUNT; ++rp)
                            {
                                // A mask bit for an ID without a decoded address is ignored, since
                                // only recipients present in Recipients can be added.
                                precip = aOutput.XPort.Email.Recipients.FirstOrDefault(o => o.ID == (byte)rp);
                                if (precip != null)
                                {
                                    if (Melvitia.Utils.ConvertUtils.Numerics.GetBit(aInput[aIndex + 640 + nchanIndex + j * 16], rp))
                                    {
                                        // Each channel alarm gets the object returned by
                                        // CreateNewAndCopy, while the three notification lists
                                        // below take the recipient objects from Recipients
                                        // directly.
                                        channel.Alarms[j].AlarmEmailSending.SendOnBeginning.Add(precip.CreateNewAndCopy());
                                    }
                                    if (Melvitia.Utils.ConvertUtils.Numerics.GetBit(aInput[aIndex + 640 + nchanIndex + j * 16], rp + 4))
                                    {
                                        channel.Alarms[j].AlarmEmailSending.SendOnExpiration.Add(precip.CreateNewAndCopy());
                                    }
                                }
                            }
                        }
                    }

                    // Informace na koho se co posle u aktivnich alarmu
                    aOutput.XPort.Email.MemoryOccupancyAlarmRecipients.SendOnBeginning.Clear();
                    // The three notification lists are cleared before refilling, so repeated
                    // decodes do not pile up entries in them.
                    aOutput.XPort.Email.SystemErrorAlarmRecipients.SendOnBeginning.Clear();
                    aOutput.XPort.Email.KeepAliveRecipients.SendOnBeginning.Clear();

                    MsgRecipient recipientFromCustomizedEtherneEmailList = null;
                    for (int i = 0; i < CONST_MSG_USER_MAX_COUNT; ++i)
                    {
                        recipientFromCustomizedEtherneEmailList = aOutput.XPort.Email.Recipients.FirstOrDefault(o => o.ID == (byte)i);
                        if (recipientFromCustomizedEtherneEmailList != null)
                        {
                            // Bit i of each notification mask byte counts only when recipient i
                            // has a decoded address.
                            if (Melvitia.Utils.ConvertUtils.Numerics.GetBit(aInput[aIndex + IDX_EMAIL_MEM_OCC_ALARM], i))
                            { // Je povolen caovy odesil pro pamet ?
                                aOutput.XPort.Email.MemoryOccupancyAlarmRecipients.SendOnBeginning.Add(recipientFromCustomizedEtherneEmailList);
                            }
                            if (Melvitia.Utils.ConvertUtils.Numerics.GetBit(aInput[aIndex + IDX_EMAIL_SYS_ERR_ALARM], i))
                            { // Je povolen caovy odesil pro sys?
                                aOutput.XPort.Email.SystemErrorAlarmRecipients.SendOnBeginning.Add(recipientFromCustomizedEtherneEmailList);
                            }
                            if (Melvitia.Utils.ConvertUtils.Numerics.GetBit(aInput[aIndex + IDX_EMAIL_KEEP_ALIVE], i))
                            { // Je povolen caovy odesil pro keep alive?
                                aOutput.XPort.Email.KeepAliveRecipients.SendOnBeginning.Add(recipientFromCustomizedEtherneEmailList);
                            }
                        }
                    }

                    #endregion
                }
                catch (Exception exc)
                {
                    OnLogMessageEvent(this, new LogMessageEventArgs(LogTypeEnum.Error, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessage1, "DecodeEthernet"), exc));
                    aErrorSummary.AddError(ConfigurationBuilderMultiloggerErrorEnum.ethernetEmailsUnexpectedDecodeError);
                }
            }
        }

        #endregion Decoding methods

        #endregion Private methods

        #region API

        #region Encoding API methods

        /// <summary>
        /// Encodes every flagged section into aOutput at aIndex plus the section's offset from
        /// EepromSectionPagesHelper. Returns false when any section recorded an error. When the
        /// eepromSectionV_whole flag is set, the section loop is skipped. Exceptions from the
        /// argument checks, casts and unguarded section methods propagate to the caller.
        /// </summary>
        public bool Encode(Configuration aInput, byte[] aOutput, int aIndex, EepromSectionsEnum sections, out ConfigurationBuilderError aErrorSummary)
        {
            aErrorSummary = new ConfigurationBuilderMultiloggerError();
            // aIndex equal to aOutput.Length is accepted. A buffer too short for a section shows
            // up only when a write inside the section method fails.
            if (aIndex < 0 || aIndex > aOutput.Length)
            {
                throw new ArgumentException(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage3);
            }
            if (!sections.HasFlag(EepromSectionsEnum.eepromSectionV_whole))// Bez pristupu do Wholee
            {
                // Special pro ty, co chteji vse
                if (sections.HasFlag(EepromSectionsEnum.eepromSectionV_Channels_Set))
                {
                    // A request containing the channel set is replaced as a whole by its
                    // expansion, so other flags passed with it are kept only if the expansion
                    // includes them.
                    sections = EepromSectionPagesHelper.ExpandSpecialSection(EepromSectionsEnum.eepromSectionV_Channels_Set);
                }

                // Enum.GetValues returns the members ordered by value, so sections are handled in
                // ascending enum order, each tested as a bit pattern against sections.
                foreach (EepromSectionsEnum sectionE in Enum.GetValues(typeof(EepromSectionsEnum)))
                {
                    if (sections.HasFlag(sectionE))
                    {
                        SectionAddressInfo addressInfo = EepromSectionPagesHelper.GetSectionAddressInfo(sectionE);
                        // Guards aIndex + addressInfo.Index against int overflow. With aIndex =
                        // int.MaxValue - 100 and a section offset of 256, the check throws instead
                        // of wrapping to a negative index.
                        if (int.MaxValue - aIndex < addressInfo.Index)
                        {
                            throw new IndexOutOfRangeException(String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage4, sectionE.ToString()));
                        }
                        EncodeEx(aInput, aOutput, aIndex + addressInfo.Index, sectionE, aErrorSummary);
                    }
                }
            }
            return !aErrorSummary.IsError;
        }

        public void EncodeEx(Configuration aInput, byte[] aOutput, int aIndex, EepromSectionsEnum section,
            ConfigurationBuilderError aErrorSummary)
        {
            // The as-cast yields null for a summary of another type; section methods touch it only
            // to add an error.
            ConfigurationBuilderMultiloggerError aErrorSummaryConv = aErrorSummary as ConfigurationBuilderMultiloggerError; //zpetna konverze

            // Souhrnne sekce se zde nezpracovavaji
            if (section.Equals(EepromSectionsEnum.eepromSectionV_whole) ||
                section.Equals(EepromSectionsEnum.eepromSectionV_Channels_Set)
                )
            {
                // The composite flags have no encoder of their own and are refused here.
                throw new ArgumentException(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage5);
            }

            SectionAddressInfo sectionAddr = EepromSectionPagesHelper.GetSectionAddressInfo(section);
            // Besides the buffer bounds, aIndex must leave room for the section length below
            // int.MaxValue, so offsets computed inside the section methods cannot overflow.
            if (aIndex < 0 || aIndex > aOutput.Length || aIndex > (int.MaxValue - sectionAddr.Length))
            {
                throw new ArgumentException(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage6);
            }

            // Throws InvalidCastException when aInput is not a ConfigurationMultiLogger.
            ConfigurationMultiLogger localConf = (ConfigurationMultiLogger)aInput;
            // Section values without a case here are passed over without writing anything or
            // recording an error.
            switch (section)
            {
                case EepromSectionsEnum.eepromSectionV_SwitchedOn_NCONF:
                    this.EncodeSetup0(localConf, aOutput, aIndex, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_Global_Conf:
                    this.EncodeGlobal(localConf, aOutput, aIndex, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_ChannelSet_1to4:
                    this.EncodeChannels(localConf, aOutput, aIndex, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_SpareBlock1:
                    this.EncodeReserve1WithRecipientsDetails(localConf, aOutput, aIndex, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_SEC_Users_Set:
                    this.EncodeSecurity(localConf, aOutput, aIndex, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_Factory_Calib_Const:
                    this.EncodeCalibConsts(localConf, aOutput, aIndex, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_Factory_Data:
                    this.EncodeServiceInfo(localConf, aOutput, aIndex, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_Ethernet_Config:
                    this.EncodeEthernet(localConf, aOutput, aIndex, aErrorSummaryConv);
                    break;
            }
        }

        #endregion Encoding API methods

        #region Decoding API methods

        /// <summary>
        /// Forwards to the full Decode with both times set to DateTime(0) ticks and the low-voltage
        /// flag false.
        /// </summary>
        public bool Decode(
            byte[] aInput, int aIndex,
            Configuration aOutput,
            EepromSectionsEnum sections, FirmwareMelvitiaType fw,
            out ConfigurationBuilderError aErrorSummary)
        {
            return this.Decode(aInput, aIndex, aOutput, sections, new System.DateTime(0), new System.DateTime(0), false, fw, out aErrorSummary);
        }

        /// <summary>
        /// Stores firmware, device time and low-voltage state, then decodes the flagged sections
        /// from aInput into aOutput. Returns false when any section recorded an error. Section
        /// order follows the enum values. This matters because the Ethernet section uses the
        /// aliases from the spare block and the channels decoded before it.
        /// </summary>
        public bool Decode(
            byte[] aInput, int aIndex,
            Configuration aOutput,
            EepromSectionsEnum sections,
            DateTime aDeviceTime,
            DateTime aRelatedSystemTime,
            bool aLowVoltage,
            FirmwareMelvitiaType fw,
            out ConfigurationBuilderError aErrorSummary)
        {
            aErrorSummary = new ConfigurationBuilderMultiloggerError();
            aOutput.Firmware = fw;
            ConfigurationMultiLogger localOutput = (ConfigurationMultiLogger)aOutput;
            localOutput.SetTime(aDeviceTime, aRelatedSystemTime, false);
            localOutput.LowVoltage = aLowVoltage;

            // Three fresh recipients are made per call, one per address slot. They get alias and
            // note only if the spare block is among the decoded sections.
            this.recipDetailsPreLoaded = new MsgRecipient[3];
            this.recipDetailsPreLoaded[0] = new MsgRecipient(localOutput, MsgSendingType.Email);
            this.recipDetailsPreLoaded[1] = new MsgRecipient(localOutput, MsgSendingType.Email);
            this.recipDetailsPreLoaded[2] = new MsgRecipient(localOutput, MsgSendingType.Email);

            // The index check runs after aOutput has been changed, so an invalid aIndex throws
            // with firmware, time and low-voltage already set.
            if (aIndex < 0 || aIndex > aInput.Length)
            {
                throw new ArgumentException(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage7);
            }

            if (!sections.HasFlag(EepromSectionsEnum.eepromSectionV_whole))
            {
                // Special pro ty, co chteji vse
                if (sections.HasFlag(EepromSectionsEnum.eepromSectionV_Channels_Set))
                {
                    sections = EepromSectionPagesHelper.ExpandSpecialSection(EepromSectionsEnum.eepromSectionV_Channels_Set);
                }

                foreach (EepromSectionsEnum sectionE in Enum.GetValues(typeof(EepromSectionsEnum)))
                {
                    if (sections.HasFlag(sectionE))
                    {
                        SectionAddressInfo addressInfo = EepromSectionPagesHelper.GetSectionAddressInfo(sectionE);
                        if (int.MaxValue - aIndex < addressInfo.Index)
                        {
                            throw new IndexOutOfRangeException(String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage4, sectionE.ToString()));
                        }
                        // The same summary instance is passed to every section, so errors from all
                        // decoded sections accumulate in it.
                        DecodeEx(aInput, aIndex + addressInfo.Index, aOutput, sectionE, aErrorSummary);
                    }
                }
            }
            return !aErrorSummary.IsError;
        }

        /// <summary>
        /// Decodes one section at aIndex, which must already include the section's offset.
        /// Composite flags are refused and unknown sections ignored. DecodeChannels runs with the
        /// record flag off here, so empty and non-measuring channels are dropped.
        /// </summary>
        public void DecodeEx(byte[] aInput, int aIndex, Configuration aOutput, EepromSectionsEnum section,
            ConfigurationBuilderError aErrorSummary)
        {

            ConfigurationBuilderMultiloggerError aErrorSummaryConv = aErrorSummary as ConfigurationBuilderMultiloggerError; //zpetna konverze

            // Souhrnne sekce se zde nezpracovavaji
            if (section.Equals(EepromSectionsEnum.eepromSectionV_whole) ||
                section.Equals(EepromSectionsEnum.eepromSectionV_Channels_Set)
                )
            {
                throw new ArgumentException(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage8);
            }

            SectionAddressInfo sectionAddr = EepromSectionPagesHelper.GetSectionAddressInfo(section);
            // Same bounds rule as EncodeEx: aIndex up to aInput.Length passes, and reads past the
            // end fail inside the section methods.
            if (aIndex < 0 || aIndex > aInput.Length || aIndex > (int.MaxValue - sectionAddr.Length))
            {
                throw new ArgumentException(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage9);
            }

            ConfigurationMultiLogger localOutput = (ConfigurationMultiLogger)aOutput;

            switch (section)
            {
                case EepromSectionsEnum.eepromSectionV_SwitchedOn_NCONF:
                    this.DecodeSetup0(aInput, aIndex, localOutput, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_Global_Conf:
                    this.DecodeGlobal(aInput, aIndex, localOutput, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_ChannelSet_1to4:
                    this.DecodeChannels(aInput, aIndex, localOutput, false, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_SpareBlock1:
                    this.DecodeReserve1WithRecipientsDetails(aInput, aIndex, localOutput, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_SEC_Users_Set:
                    this.DecodeSecurity(aInput, aIndex, localOutput, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_Factory_Calib_Const:
                    this.DecodeCalibConsts(aInput, aIndex, localOutput, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_Factory_Data:
                    this.DecodeServiceInfo(aInput, aIndex, localOutput, aErrorSummaryConv);
                    break;
                case EepromSectionsEnum.eepromSectionV_Ethernet_Config:
                    this.DecodeEthernet(aInput, aIndex, localOutput, aErrorSummaryConv);
                    break;
            }
        }

        /// <summary>
        /// Dekoduje konfiguraci Multiloggeru pro zaznam: sekce NCONF, globalni
        /// konfigurace a nastaveni kanalu (vcetne kanalu bez mereni).
        /// </summary>
        /// <param name="aInput">Obraz EEPROM.</param>
        /// <param name="aOutput">Výstupní konfigurace.</param>
        /// <param name="aErrorSummary">Výsledný stav výsledku serializace.</param>
        /// <returns></returns>
        public bool DecodeForRecord(byte[] aInput, Configuration aOutput,
            out ConfigurationBuilderMultiloggerError aErrorSummary)
        {
            // Uses absolute section offsets, so aInput must be an EEPROM image starting at index
            // 0. Only the setup, global and channel sections are decoded. The record flag is on,
            // so every channel record is kept, including slots with input 255.
            aErrorSummary = new ConfigurationBuilderMultiloggerError();

            ConfigurationMultiLogger localOutput = (ConfigurationMultiLogger)aOutput;

            var nconfInfo = EepromSectionPagesHelper.GetSectionAddressInfo(EepromSectionsEnum.eepromSectionV_SwitchedOn_NCONF);
            // aErrorSummary already has the Multilogger error type, so the section methods take it
            // without conversion.
            this.DecodeSetup0(aInput, nconfInfo.Index, localOutput, aErrorSummary);
            var setupInfo = EepromSectionPagesHelper.GetSectionAddressInfo(EepromSectionsEnum.eepromSectionV_Global_Conf);
            this.DecodeGlobal(aInput, setupInfo.Index, localOutput, aErrorSummary);
            var chan14SettingInfo = EepromSectionPagesHelper.GetSectionAddressInfo(EepromSectionsEnum.eepromSectionV_ChannelSet_1to4);
            this.DecodeChannels(aInput, chan14SettingInfo.Index, localOutput, true, aErrorSummary);
            return !aErrorSummary.IsError;
        }

        #endregion Decoding API methods

        #endregion API

        #region Constructors

        /// <summary>
        /// The handler goes to the base class, which provides the OnLogMessageEvent the section
        /// methods call for their error and warning logs.
        /// </summary>
        public ConfigurationBuilderMultilogger(LogMessageEventHandler aLogMessageEvent)
            : base(aLogMessageEvent)
        {
        }

        #endregion Constructors
    }
}
