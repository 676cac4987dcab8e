/*
 * Converts between a ConfigurationULogger object and the device's raw configuration image, a byte
 * array addressed from a caller-given start index and split into fixed areas: factory, admin,
 * global, four channel sections, global additions, modem and software. Decode checks each area's
 * CRC, records and logs any mismatch, and still fills the object area by area. The factory area
 * goes first because later steps read its kind, modem version and hardware flags, and the modem
 * area comes before channels because channel alarms look up SMS recipients by ID. Encode writes
 * the admin, global, modem and channel areas, then calls SetConfCRC16 on each block start. Both
 * entry points keep the buffer, target object, start index and error summary in instance fields
 * that every helper reads, so one instance serves one call at a time.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

using Common.NetStandard.Utils.NumericUtils;

using Melvitia.Types;
using Melvitia.Utils;
using Melvitia.Utils.ConvertUtils;
using Melvitia.Utils.CalcUtils;
using Melvitia.ServiceUtils.EventHandlers;

using Melvitia.StringUtils;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.ULogger;
using Melvitia.Configuration.Builder.Resources;
using Melvitia.VisionCommon;

namespace Melvitia.Configuration.Builder.ULogger
{
    /// <summary>
    /// The log handler given to the constructor is passed to the base class, and decode failures
    /// are reported through OnLogMessageEvent. Every IDX_ constant below is a byte offset relative
    /// to one of the IDX_FLASH_AREA_ starts. Every BIT_ constant is a bit number from 0 (least
    /// significant) to 7 inside the byte that the matching IDX_ constant selects; it is read with
    /// GetBit and written with SetBit.
    /// </summary>
    public class ConfigurationBuilderULogger : ConfigurationBuilder
    {
        //ALL BYTE ARRAYS IS BYTE BY BYTE' ENCODED AND' DECODED !!!
        //ALL STRiNG TYPE VALUES IS 'A''S''C''i''i' ENCODED AND' DECODED !!!
        private const string ALLOWED_CHARS_PATTERN = @"^([a-zA-Z0-9\s-_:;%!=+()])$";
        
        /// <summary>
        /// Holds the byte values of ConfId_WhoEncodedEnum (1, 2 and 3) and is built once per type,
        /// so GenConfId and ParseConfId can reject any other first byte of a configuration ID with
        /// a set lookup; 0 and 4, for example, are rejected.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<byte> ConfId_WhoEncodedEnumValidValues = new System.Collections.Generic.HashSet<byte>(
            System.Enum.GetValues(typeof(ConfId_WhoEncodedEnum)).Cast<byte>().Select(i => i));

        /// <summary>
        /// Epoch for the configuration-ID timestamp: DtoToSecs2000 counts seconds from it and
        /// Secs2000ToDto adds seconds to it. Its DateTime property carries no UTC kind, so it
        /// serves as a wall-clock reference when an offset is ignored.
        /// </summary>
        private static readonly DateTimeOffset DTO_2000_1_1_UTC = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>
        /// Identifies which kind of program produced a configuration ID, and its numeric value
        /// becomes the first of the seven ID bytes. EncodeSectionModemConfiguration also tests it
        /// to decide whether the fixed cloud endpoints are written into the URL fields.
        /// </summary>
        public enum ConfId_WhoEncodedEnum : byte
        {
            ProductionSW = 1,
            MelvitiaVision = 2,
            MelvitiaCloud = 3
        }

        /// <summary>
        /// Working buffer for the current Encode or Decode call. It is the caller's array itself,
        /// not a copy, so encoding writes straight into the caller's output.
        /// </summary>
        private byte[] data;
        /// <summary>
        /// Configuration being filled by Decode or read by Encode; every helper reaches it through
        /// this field rather than through a parameter.
        /// </summary>
        private ConfigurationULogger conf;
        /// <summary>
        /// Error collector for the current call. Encode helpers add to it directly from their catch
        /// blocks; decode helpers receive it as a parameter, but it is the same object.
        /// </summary>
        private ConfigurationBuilderULoggerError errSum;
        /// <summary>
        /// Position in data where the configuration image begins. Every area start is
        /// confStartIndex plus an IDX_FLASH_AREA_ constant, so the image can sit anywhere inside a
        /// larger buffer.
        /// </summary>
        private int confStartIndex;
        
        /// <summary>
        /// Number of SMS recipient slots, IDs 0 to 3. Recipient bitmaps use one bit per slot, and
        /// where a byte serves two purposes the upper nibble repeats the same four IDs.
        /// </summary>
        public const int CONST_SMS_USER_MAX_COUNT = 4;
        
        // FLASH 0x7600 - 0x8000 = 2560 (0xa00) 

        private const int IDX_FLASH_AREA_FACTORY = 0; //  0x7600 - 0x77FF
        /// <summary>
        /// Areas are addressed from confStartIndex: factory at 0x000, admin at 0x100, global at
        /// 0x200, then four 0x100-byte channel sections. The factory block is checked over 126
        /// bytes and the others over 254, with the two CRC bytes stored right after the checked
        /// range.
        /// </summary>
        private const int IDX_FLASH_AREA_ADMIN = 256; //    0x7700 - 0x78FF
        private const int IDX_FLASH_AREA_GLOBAL = 512; //   0x7800 - 0x79FF
        private const int IDX_FLASH_AREA_CHANNELS = 768; // 0x7900 - 0x7A00 + 256 (B0)
        /// <summary>
        /// Each channel section holds two 0x80-byte channels, so eight channels take 0x400 bytes
        /// and this area starts at 768 + 1024 = 1792 (0x700). The remote-configuration URL is
        /// written here.
        /// </summary>
        private const int IDX_FLASH_AREA_GLOBAL_ADDITIONS = IDX_FLASH_AREA_CHANNELS + ( CHANNELS_COUNT_MAX * 0x80 ); 
        /// <summary>
        /// Modem area at 0xA00. Its second 0x100 bytes, 0xB00 to 0xCFF, hold the per-channel alarm
        /// SMS texts, 64 bytes per channel.
        /// </summary>
        private const int IDX_FLASH_AREA_MODEM = 0xA00;
        /// <summary>
        /// Software area at 0xD00, holding SMS recipient aliases (offsets 0 to 95) and notes (96 to
        /// 191). Encode requires 0xE00 bytes from the start index, which covers this area's first
        /// 0x100 bytes.
        /// </summary>
        private const int IDX_FLASH_AREA_SOFTWARE = 0xD00;


        /// <summary>
        /// Factory-area offsets: a 4-byte serial number, a modem version byte, the 16-byte model
        /// text and the dealer byte.
        /// </summary>
        private const int IDX_SERIAL_NUMBER = 48; //0x30
        private const int IDX_MODEM_VER = 61;     //0x3D

        /// <summary>
        /// Device kind byte. Decode stores it raw in DevKind and adds 2304 to form Kind; DevKind 50
        /// gates the fast-charge bit and 0x80 gates the CO2 monitor block.
        /// </summary>
        private const int IDX_KIND = 112;      //0x70
        private const int IDX_MODEL = 64;     //0x40

        private const int IDX_DEALER_ID = 124; //0x7C

        /// <summary>
        /// Admin-area security flags byte. The password hash slots before it take 8 bytes each
        /// (208, 216, 224, 232) and the PIN slots 2 bytes each (240 to 246), ending just before
        /// this byte.
        /// </summary>
        private const int IDX_SECURITY = 248; //0xF8
        private const int IDX_SECURITY_PASSWORD_ADMIN = 208; //0xD0
        private const int IDX_SECURITY_PASSWORD_POWER_USER = 216;
        private const int IDX_SECURITY_PASSWORD_USER_LEVEL_2 = 224;
        private const int IDX_SECURITY_PASSWORD_USER_LEVEL_1 = 232;
        private const int IDX_SECURITY_PIN_ADMIN = 240;
        private const int IDX_SECURITY_PIN_POWER_USER = 242;
        private const int IDX_SECURITY_PIN_USER_LEVEL_2 = 244;
        private const int IDX_SECURITY_PIN_USER_LEVEL_1 = 246;

        /// <summary>
        /// Several global-area flags share byte 0, and the terminal flags share byte 1. They differ
        /// only in the BIT_ constant used with them, so changing one of these offsets moves only
        /// that flag.
        /// </summary>
        private const int IDX_TEMPERATURE_UNIT_DEFAULT = 0; //0x00 or 0x7800
        private const int IDX_AUTO_START_ENABLED = 0;
        private const int IDX_EXTERNAL_SIGNAL_CONTROL_ENABLED = 0;
        private const int IDX_EXTERNAL_SIGNAL_POLARITY = 0;
        private const int IDX_SIGNAL_OUT_REFRESHED = 0;
        private const int IDX_FASTCHARGE_ENABLED = 0;
        private const int IDX_PRESSURE_TO_SEA_LEVEL = 0;
        private const int IDX_SIGNAL_OUT_REFRESH_INTERVAL = 66; //0x42 or 0x7842
        private const int IDX_AUTO_START_TIME = 56; //0x38 or 0x7838
        private const int IDX_PRESSURE_UNIT = 65; //0x41 or 0x7841

        /// <summary>
        /// Activity and intensity share byte 67. Decode passes the low three bits (mask 0x07) to
        /// DecodeLCDActivity and bits 3-4 (mask 0x18) to DecodeLCDIntensity, which is why the
        /// intensity cases are 8, 16 and 24.
        /// </summary>
        private const int IDX_LCD_ACTIVITY = 67; //0x43 or 0x7843
        private const int IDX_LCD_INTENSITY = 67;
        private const int IDX_KEYPAD_ENABLED = 1; //0x01 or 0x7801
        private const int IDX_LCD_ENABLED = 1;
        private const int IDX_LCD_AUTO = 1;
        private const int IDX_MIN_MAX_SHOW_WHEN_LCD_AUTO = 1;
        private const int IDX_MIN_MAX_RESET_BY_BUTTON = 1;

        private const int IDX_SWITCH_DEVICE_ON_BY_BUTTON = 1;
        private const int IDX_SWITCH_DEVICE_OFF_BY_BUTTON = 1;
        
        /// <summary>
        /// Record flags live in global byte 2, the interval index in byte 6 and the time shift in
        /// byte 7.
        /// </summary>
        private const int IDX_RECORD_SETTINGS = 2;
        private const int IDX_RECORD_TIME_SHIFT = 7;
        private const int IDX_RECORD_INTERVAL = 6;

        /// <summary>
        /// Time-zone byte; 0x80 marks the zone as disabled on both decode and encode.
        /// </summary>
        private const int IDX_TIME_ZONE = 3;

        private const int IDX_PRESSURE_DEFAULT_ATMOSPHERIC = 48; //0x30 or 0x7830
        private const int IDX_PRESSURE_CORRECTION = 52; //0x34 or 0x7834

        private const int IDX_RS232_MODEM_COMM_SPEED = 4; //0x04 or 0x7804
        /// <summary>
        /// Shared byte: the low nibble is the measurement refresh interval and the high nibble the
        /// CO2 measurement interval.
        /// </summary>
        private const int IDX_MEASUREMENT_INTERVALS_SETTING = 5;

        private const int IDX_CHAN_BINAR_LCD_SYMBOL = 76; //0x4C

        private const int IDX_DEVICE_DESCRIPTION = 16; //0x10 or 0x7810

        private const int IDX_DEVICE_HW_OPTION = 113; //0x71
        private const int IDX_PROBE_PRESSURE_VERSION = 114;
        private const int IDX_PROBE_CO2_VERSTION = 115;

        /// <summary>
        /// Factory-area calibration floats of 4 bytes each. They are read through
        /// Numerics.BytesToFloat, so only values it reports as Ok replace the ones already in the
        /// configuration.
        /// </summary>
        private const int IDX_CALIB_BATTERY_K = 32; //0x20 or 0x7620
        private const int IDX_CALIB_BATTERY_Q = 36;
        private const int IDX_CALIB_PROBE_INTERNAL_TEMPERATURE_K = 52;
        private const int IDX_CALIB_PROBE_INTERNAL_TEMPERATURE_Q = 56;
        private const int IDX_CALIB_RTC_OSCILATOR = 60;

        /// <summary>
        /// Admin-area calibration dates, 4 bytes each and converted by DateTimeConverts, followed
        /// by a one-byte interval.
        /// </summary>
        private const int IDX_CALIB_DATE = 192; //0xC0
        private const int IDX_CALIB_EXPIRATION_DATE = 196;
        private const int IDX_CALIB_INTERVAL = 200;

        private const int IDX_BATTERY_CHANGE_DATE = 68; //0x44, 0x7844
        
        /// <summary>
        /// Global-area alarm bytes. The mute interval at 10-11 is a UInt16 whose low byte also
        /// tells Decode whether reactivation is enabled. The daily restriction window is two UInt32
        /// second counts at 80 and 84.
        /// </summary>
        private const int IDX_ALARM_SIGNALING_SETTING = 13; //0x7800 + 13 = 0x780D
        private const int IDX_ALARM_PREFERENCES = 9; //0x7800 + 9 = 0x7809
        private const int IDX_ALARM_SYSTEM = 12; //0x7800 + 12 = 0x780C
        private const int IDX_ALARM_MUTE_INTERVAL = 10; //0x7800 + 10 = 0x780A
        private const int IDX_MEMORY_LIMIT = 14; //0x7800 + 14 = 0x780E
        private const int IDX_BATTERY_MODEL = 15; //0x7800 + 15 = 0x780F
        private const int IDX_ALARM_SYSTEM_DELAY = 60; //0x7800 + 60 = 0x783C
        private const int IDX_ALARM_TIME_RESTRICTION = 88; //0x7800 + 88 = 0x7858
        private const int IDX_ALARM_TIME_RESTRICTION_FROM = 80; //0x7800 + 80 = 0x7850
        private const int IDX_ALARM_TIME_RESTRICTION_TO = 84; //0x7800 + 84 = 0x7854

        /// <summary>
        /// The offsets from here to IDX_MODEM_ALARM_SMS_REPEATING_INTEVAL use two bases. Those
        /// whose comment shows a 0x78.. address are read relative to the global area; the rest are
        /// relative to the modem area at 0xA00.
        /// </summary>
        private const int IDX_MODEM_PIN = 24;
        private const int IDX_MODEM_KEEP_ALIVE_SMS_DAY_TIME = 4;
        private const int IDX_MODEM_KEEP_ALIVE_SMS_EXT_POWER_INTERVAL = 2;
        private const int IDX_MODEM_KEEP_ALIVE_SMS_BATTERY_INTERVAL = 3;
        private const int IDX_MODEM_KEEP_ALIVE_SMS_RECIPIENTS = 94; //0x7800 + 94 = 0x785E
        private const int IDX_MODEM_MEMORY_LIMIT_SMS_RECIPIENTS = 91; //0x7800 + 91 = 0x785B
        private const int IDX_MODEM_SYSTEM_ALARM_SMS_RECIPIENTS = 90; //0x7800 + 90 = 0x785A
        private const int IDX_MODEM_GLOBAL = 89; //0x7800 + 89 = 0x7859
        private const int IDX_MODEM_ALARM_SMS_REPEATING_INTEVAL = 10;
        /// <summary>
        /// CO2 monitor bytes near the end of the global area. They are used only when DevKind is
        /// 0x80, by DecodeSectionCO2Monitor and EncodeCO2Monitor.
        /// </summary>
        private const int IDX_CMMON_INT = 176; // B0: LCD interval pro cteni CO2
        private const int IDX_CMMON_BP_NAL1 = 177; // B1: CO2 limit 1 (v ppm)
        private const int IDX_CMMON_BP_NAL2 = 178; // B2: CO2 limit 2 (v ppm)
        private const int IDX_CMMON_REST = 179; // B3: intervalove omezeni
        private const int IDX_CMMON_TIME_ON = 180; // B4-B7: cas zapnuti (ve vterinach)
        private const int IDX_CMMON_TIME_OFF = 184; // B8-BB: cas vypnuti (ve vterinach)
        private const int IDX_CMMON_AUIDO_REP = 188; // BC-BD (uint16): Prodleva mezi akustickými upozorněními [s]

        /// <summary>
        /// SMS daily limits in the modem area. Newer firmware stores two UInt16 values at 8 and 18;
        /// firmware for which IsFwEqualLess88 holds stores single bytes at 8 and 9.
        /// </summary>
        private const int IDX_MODEM_SMS_MAX_PER_DAY = 8;
        private const int IDX_MODEM_SMS_MAX_PER_DAY_BATTERY = 18;
        private const int IDX_MODEM_SMS_MAX_PER_DAY_VER_0_88 = 8;
        private const int IDX_MODEM_SMS_MAX_PER_DAY_BATTERY_VER_0_88 = 9;
        /// <summary>
        /// Offset inside the global-additions area where the remote-configuration URL is written.
        /// </summary>
        private const int IDX_GLOBAL_ADDITIONS_POST_CONF_URL = 0; //od 3.1.0; odpovida IDX_MODEM_JSON_URL

        /// <summary>
        /// Phone numbers (18 bytes per slot) and the enabled bitmap are in the global area; aliases
        /// and notes (24 bytes per slot) are in the software area. Slot 3's phone number ends at 96
        /// + 4 * 18 = 168, where the configuration ID begins.
        /// </summary>
        private const int IDX_MODEM_SMS_USER_PHONE_NUMBER = 96; //0x60 or 0x7860
        private const int IDX_MODEM_SMS_USER_ALIAS_MODE = 240; //0xF0 or 0x78F0
        private const int IDX_MODEM_SMS_USER_ALIAS = 0; //0x00
        private const int IDX_MODEM_SMS_USER_NOTE = 96; //0x60
        private const int IDX_MODEM_SMS_USER_ENABLED = 95; //0x5F or 0x785F

        /// <summary>
        /// Modem-area data-sending fields: the flags byte at 11, the credential and URL text
        /// fields, day limits as UInt16, and intervals and buffer sizes as single bytes.
        /// </summary>
        private const int IDX_MODEM_JSON_SETTINGS = 11;
        private const int IDX_MODEM_APN = 32;
        private const int IDX_MODEM_LOGIN = 96;
        private const int IDX_MODEM_PASSWORD = 128;
        private const int IDX_MODEM_JSON_URL = 168;
        private const int IDX_MODEM_JSON_KEY = 152;
        private const int IDX_MODEM_JSON_DAY_TIME = 20;
        private const int IDX_MODEM_JSON_DAY_LIMIT_IN_POWER = 12;
        private const int IDX_MODEM_JSON_DAY_LIMIT_IN_BATT = 14;
        private const int IDX_MODEM_JSON_INTERVAL_IN_POWER = 0;
        private const int IDX_MODEM_JSON_INTERVAL_IN_BATT = 1;
        private const int IDX_MODEM_JSON_BUFFER_IN_POWER = 16;
        private const int IDX_MODEM_JSON_BUFFER_IN_BATT = 17;
        private const int IDX_MODEM_JSON_VERSION = 28;
        private const int IDX_MODEM_JSON_ICCID_VERSION = 29; //od 2.0.0 
        private const int IDX_MODEM_JSON_REMCONFFLAG = 30; //od 3.1.0; 
                                                           
        /// <summary>
        /// Factory-area byte per channel slot, at 116 + slot index, so 116 to 123 for eight slots.
        /// </summary>
        private const int IDX_CHAN_TYPE = 116; //0x74
        private const int IDX_CHAN_SETTINGS = 0; //0x00 or 0xN00
        /// <summary>
        /// Channel options are in the factory area, 4 bytes per slot starting at 80, with
        /// IDX_CHAN_OPTIONS_OFFSET as the stride. The computed-source byte therefore sits at 83 + 4
        /// * slot.
        /// </summary>
        private const int IDX_CHAN_OPTIONS = 80; //0x50 or 0xN50 or 0x7850
        private const int IDX_CHAN_OPTIONS_OFFSET = 4; //0x04 or 0x7854
        private const int IDX_CHAN_OPTIONS_COMPUTED_SOURCE = 78; //0x4E
        private const int IDX_CHAN_OPTIONS_THERMOCOUPLE_TYPE = 79; //0x4F
        private const int IDX_CHAN_OPTIONS_COMPUTED_FORMULA = 77; //0x4D
        private const int IDX_CHAN_OPTIONS_COMPUTED_SOURCE_GLOBAL = 83; //0x53
        /// <summary>
        /// Unless noted otherwise, offsets from here on are relative to a channel's own 0x80-byte
        /// block inside the channel area.
        /// </summary>
        private const int IDX_CHAN_DESCRIPTION = 16; //0x10 or 0xN10
        private const int IDX_CHAN_OFFSET = 128; //0x80
        private const int IDX_CHAN_DECIMALS = 1; // 0x01 or 0xN01
        private const int IDX_CHAN_PHYSICAL_UNIT = 64; //0x40 0r 0xN40
        private const int IDX_CHAN_USER_CALIBRATION_A_SOURCE = 32; //0x20
        private const int IDX_CHAN_USER_CALIBRATION_B_SOURCE = 36; //0x24
        private const int IDX_CHAN_USER_CALIBRATION_A_TARGET = 40; //0x28
        private const int IDX_CHAN_USER_CALIBRATION_B_TARGET = 44; //0x2C
        private const int IDX_CHAN_BINARY_INPUT_TYPE = 0; //0x00
        private const int IDX_CHAN_BINAR_STATE_DESCRIPTION_ON = 96; //0x60
        private const int IDX_CHAN_BINAR_STATE_DESCRIPTION_OFF = 80; //0x50
        /// <summary>
        /// Per-channel alarm layout: mode bytes at 2 and 3, delays as UInt16 at 4 and 6,
        /// limit/hysteresis floats at 48/52 and 56/60. The SMS recipient bitmaps are at 72 and 73,
        /// with alarm 0 in bits 0-3 and alarm 1 in bits 4-7.
        /// </summary>
        private const int IDX_CHAN_ALARM_MODE = 2; //0x02
        private const int IDX_CHAN_ALARM_DELAY = 4; //0x04
        private const int IDX_CHAN_ALARM_LIMIT = 48; //0x30
        private const int IDX_CHAN_ALARM_HYSTERESIS = 52; //0x34
        private const int IDX_CHAN_ALARM_SMS_ON_BEGINNING = 72; //0x48
        private const int IDX_CHAN_ALARM_SMS_ON_EXPIRATION = 73; //0x49

        private const int IDX_SPECIAL_SERVICE = 62; //0x3E or 0x783E
        
        /// <summary>
        /// Service-adjustment offsets inside the admin area: 16 bytes of points per channel from
        /// offset 0, then 8 bytes of K/Q constants per channel from 128. Slot 7 ends at 128 + 64 =
        /// 192, where the calibration date starts.
        /// </summary>
        private const int IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_VALUE = 0x00;
        private const int IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_VALUE = 0x08;
        private const int IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_ADC = 0x04;
        private const int IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_ADC = 0x0c;
        private const int IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_K = 0x00;
        private const int IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_Q = 0x04;
        private const int IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT = 128;

        private const int IDX_DEVICE_SCREEN_PREFERENCES = 72; //0x48 or 0x7848

        /// <summary>
        /// Cable-correction fields in each channel block: the mode/probe byte at 15, a resistance
        /// float at 8, a length byte at 12 and a cross-section byte at 13 in hundredths.
        /// </summary>
        private const int IDX_PROBE_CORRECTION_SETTINGS = 15;
        private const int IDX_PROBE_CORRECTION_RESISTANCE = 8;
        private const int IDX_PROBE_CORRECTION_LENGTH = 12;
        private const int IDX_PROBE_CORRECTION_CROSS_SECTION = 13;

        /// <summary>
        /// Seven-byte configuration ID in the global area, written by GenConfId on encode when the
        /// firmware supports remote configuration.
        /// </summary>
        private const int IDX_CONF_ID = 168; //od 3.1.0

        private const int BIT_SECURITY_ENABLED = 7;
        private const int BIT_SECURITY_CFR21_PART_11 = 6;
        private const int BIT_SECURITY_POWER_USER_ENABLED = 5;
        private const int BIT_SECURITY_USER_LEVEL_1_ENABLED = 3;
        private const int BIT_SECURITY_USER_LEVEL_2_ENABLED = 4;
        private const int BIT_SECURITY_BIT0 = 0;

        private const int BIT_TEMPERATURE_UNIT_DEFAULT = 0;
        private const int BIT_AUTO_START_ENABLED = 1;
        private const int BIT_EXTERNAL_SIGNAL_CONTROL_ENABLED = 3;
        private const int BIT_EXTERNAL_SITNAL_POLARITY = 4;
        private const int BIT_SIGNAL_OUT_REFRESHED = 5;
        private const int BIT_FASTCHARGE_ENABLED = 6;
        private const int BIT_PRESSURE_TO_SEA_LEVEL = 7;

        private const int BIT_KEYPAD_ENABLED = 7;
        private const int BIT_LCD_ENABLED = 0;
        private const int BIT_LCD_AUTO = 1;
        private const int BIT_MIN_MAX_SHOW_WHEN_LCD_AUTO = 2;
        private const int BIT_MIN_MAX_RESET_BY_BUTTON = 6;

        private const int BIT_SWITCH_DEVICE_ON_BY_BUTTON = 4;
        private const int BIT_SWITCH_DEVICE_OFF_BY_BUTTON = 5;

        private const int BIT_RECORD_WRITE_METHOD = 7;
        private const int BIT_RECORD_WITH_INTERVAL = 1;
        private const int BIT_RECORD_ALARM_CHANGES_AND_BINAR = 3;
        private const int BIT_RECORD_TYPE = 2;
        private const int BIT_RECORD_MODE = 4;
        private const int BIT_RECORD_TIME_IS_SHIFTED = 5;

        private const int BIT_ETHERNET_INTERFACE_INCLUDED = 3;
        private const int BIT_MUX_INCLUDED = 4;
        private const int BIT_SMS_MODEM_INCLUDED = 5;
        private const int BIT_ACOUSTIC_SIGNALING_INCLUDED = 6;
        private const int BIT_ACOUSTIC_SIGNALING_CAN_BE_DEACTIVATED = 7;

        private const int BIT_ALARM_SIGNALING_ACOUSTIC = 0;
        private const int BIT_ALARM_SIGNALING_LED = 1;
        private const int BIT_ALARM_SIGNALING_SIGNAL_OUT = 2;
        private const int BIT_ALARM_SIGNALING_SIGNAL_OUT_INVERTED = 3;
        private const int BIT_ALARM_SIGNALING_MEMORY_LIMIT_ACOUSTIC = 4;
        private const int BIT_ALARM_SIGNALING_MEMORY_LIMIT_LED = 6;
        private const int BIT_ALARM_SIGNALING_MEMORY_LIMIT_SIGNAL_OUT = 5;

        private const int BIT_ALARM_MUTE_FROM_DEVICE = 0;
        private const int BIT_ALARM_MUTE_FROM_REMOTE = 1;
        private const int BIT_ALARM_MUTE_ACOUSTIC = 2;
        private const int BIT_ALARM_MUTE_LED = 6;
        private const int BIT_ALARM_MUTE_SIGNAL_OUT = 3;

        private const int BIT_ALARM_TIME_RESTRICTION = 4;
        private const int BIT_ALARM_TIME_RESTRICTION_WITH_SYSTEM_ALARM = 5;
        private const int BIT_ALARM_LATCHED = 7;

        private const int BIT_ALARM_SYSTEM_EXTERNAL_POWER_LOST = 0;
        private const int BIT_ALARM_SYSTEM_MEASUREMENT_ERROR = 1;
        private const int BIT_ALARM_SYSTEM_CONFIGURATION_ERROR = 2;
        private const int BIT_ALARM_SYSTEM_BATTERY_LOW = 3;
        private const int BIT_ALARM_SYSTEM_BATTERY_DISCHARGED = 4;

        private const int BIT_ALARM_SYSTEM_ACTION_ACOUSTIC = 5;
        private const int BIT_ALARM_SYSTEM_ACTION_LCD = 7;
        private const int BIT_ALARM_SYSTEM_ACTION_SIGNAL_OUT = 6;

        /*TIME RESTRICTION:*/
        private const int BIT_ALARM_TIME_RESTRICTION_DAILY_ENABLED = 7;
        private const int BIT_ALARM_TIME_RESTRICTION_DAY_MONDAY = 0;
        private const int BIT_ALARM_TIME_RESTRICTION_DAY_TUESDAY = 1;
        private const int BIT_ALARM_TIME_RESTRICTION_DAY_WEDNESDAY = 2;
        private const int BIT_ALARM_TIME_RESTRICTION_DAY_THURSDAY = 3;
        private const int BIT_ALARM_TIME_RESTRICTION_DAY_FRIDAY = 4;
        private const int BIT_ALARM_TIME_RESTRICTION_DAY_SATURDAY = 5;
        private const int BIT_ALARM_TIME_RESTRICTION_DAY_SUNDAY = 6;
        /*(END - TIME RESTRICTION)*/

        private const int BIT_MODEM_USE_SIM = 2;
        private const int BIT_MODEM_UNSUPPORT_SMS = 5;
        private const int BIT_MODEM_KEEP_ALIVE_SMS_EXT_POWER_ENABLED = 0;
        private const int BIT_MODEM_KEEP_ALIVE_SMS_BATTERY_ENABLED = 1;
        private const int BIT_MODEM_ALARM_SMS_REPEATING_ENABLED = 4;

        private const int BIT_MODEM_SMS_USER_ALIAS_MODE = 0;
        private const int BIT_MODEM_SMS_USER_ENABLED = 0;

        private const int BIT_MODEM_JSON_ENABLED = 0;
        private const int BIT_MODEM_JSON_SENDING_IN_POWER = 1;
        private const int BIT_MODEM_JSON_SENDING_IN_BATT = 2;
        private const int BIT_MODEM_JSON_SENDING_ON_ALARM_IN_POWER = 3;
        private const int BIT_MODEM_JSON_SENDING_ON_ALARM_IN_BATT = 4;
        private const int BIT_MODEM_JSON_REMOVE_NOT_SENT_MESSAGE = 5;
        private const int BIT_MODEM_JSON_SENDING_TO_MELVITIA_CLOUD = 6;
        private const int BIT_MODEM_JSON_GETTING_GEO_LOCATION = 7;


        private const int BIT_MODEM_REMCONFFLAG_0 = 0; //od 3.1.0
        private const int BIT_MODEM_REMCONFFLAG_1 = 1;

        private const int BIT_SPECIAL_SERVICE_COMM_LOG_ENABLED = 0;
        private const int BIT_SPECIAL_SERVICE_COMM_LOG_ERRORS_ONLY = 1;
        private const int BIT_SPECIAL_SERVICE_COMM_LOG_ALL = 2;
        private const int BIT_SPECIAL_SERVICE_SMS_LOG = 3;
        private const int BIT_SPECIAL_SERVICE_AUDIT_TRAIL = 7;

        private const int BIT_CHAN_OPTIONS_USER_CALIBRATION_AVAILABLE = 0;
        private const int BIT_CHAN_OPTIONS_DECIMALS_AND_PHYSICAL_UNIT_EDITABLE = 1;

        private const int BIT_CHAN_SETTINGS_MEASURING = 0;
        private const int BIT_CHAN_SETTINGS_RECORDING = 1;
        private const int BIT_CHAN_SETTINGS_USER_CALIBRATION_ENABLED = 2;
        private const int BIT_CHAN_SETTINGS_COUNTER_OVERFLOW_ERROR_ENABLED = 3;
        private const int BIT_CHAN_BINARY_INPUT_TYPE = 4;
        private const int BIT_CHAN_ALARM_MODE_ALARM_ENABLED = 0;
        private const int BIT_CHAN_ALARM_MODE_DIRECTION = 1;
        private const int BIT_CHAN_ALARM_MODE_ACTIVATE_ACOUSTIC = 2;
        private const int BIT_CHAN_ALARM_MODE_ACTIVATE_LED = 6;
        private const int BIT_CHAN_ALARM_MODE_ACTIVATE_SIGNAL_OUT = 3;
        private const int BIT_CHAN_ALARM_MODE_MEASUREMENT_ERROR_AS_LIMIT_EXCEEDING = 5;

        /// <summary>
        /// Field sizes in bytes. Fields handled by DecodeULoggerString and EncodeULoggerString hold
        /// at most one character less than their size, because the last byte is neither read nor
        /// filled with text.
        /// </summary>
        private const int LEN_SERIAL_NUMBER = 4;
        private const int LEN_MODEL = 16;
        private const int LEN_SECURITY_PASSWORD = 8;
        private const int LEN_SECURITY_PIN = 2;
        private const int LEN_DEVICE_DESCRIPTION = 32;
        private const int LEN_MODEM_PIN = 4;
        private const int LEN_MODEM_SMS_USER_PHONE_NUMBER = 18;
        private const int LEN_MODEM_SMS_USER_ALIAS = 24;
        private const int LEN_MODEM_SMS_USER_NOTE = 24;
        private const int LEN_MODEM_APN = 64;
        private const int LEN_MODEM_LOGIN = 32;
        private const int LEN_MODEM_PASSWORD = 24;
        private const int LEN_MODEM_JSON_URL = 84;
        private const int LEN_MODEM_JSON_KEY = 16;
        private const int LEN_CHAN_DESCRIPTION = 16;
        private const int LEN_CHAN_PHYSICAL_UNIT = 8;
        private const int LEN_CHAN_BINAR_STATE_DESCRIPTION = 16;
        private const int LEN_CHAN_ALARM_TEXT = 16;
        private const int LEN_CHAN_SERVICE_ADJUSTMENT_POINTS_SETTING = 16;
        private const int LEN_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANTS = 8;
        /// <summary>
        /// Length of the configuration ID that GenConfId writes and that is rendered into
        /// ConfIdHexaStr.
        /// </summary>
        public const int LEN_CONF_ID = 7;
        private const int CHANNELS_COUNT_MAX = 8;

        /// <summary>
        /// Checked-range lengths for ValidateCRC: 254 for the 0x100-byte blocks and 126 for the
        /// factory block, with the two CRC bytes following immediately.
        /// </summary>
        private const byte CRC_BLOCK_SIZE_COMMON = 254;
        private const byte CRC_BLOCK_SIZE_FACT_DEF = 126;

        /// <summary>
        /// Fixed per instance. It becomes the first configuration-ID byte and decides whether the
        /// fixed cloud URLs are written.
        /// </summary>
        private readonly ConfId_WhoEncodedEnum confId_WhoEncoded;

        /// <summary>
        /// The who-encoded value is not validated here. An undefined value fails later inside
        /// GenConfId, which EncodeSectionGlobal records as a global-section encode error when the
        /// firmware supports remote configuration.
        /// </summary>
        public ConfigurationBuilderULogger(LogMessageEventHandler aLogMessageEvent, 
            ConfId_WhoEncodedEnum confId_WhoEncoded = ConfId_WhoEncodedEnum.MelvitiaVision)
            : base(aLogMessageEvent)
        {
            this.confId_WhoEncoded = confId_WhoEncoded;
        }

        /// <summary>
        /// Derives GeneralAlarmAcoustic and GeneralAlarmLED from the detailed settings. Acoustic is
        /// on only when some enabled source asks for sound and the hardware has acoustic signaling;
        /// LED is on when any enabled source asks for LED. Encode calls this before the alarm byte
        /// is written, and Decode calls it after channels are loaded, so the stored general flags
        /// follow the detailed ones.
        /// </summary>
        void OptimizeGlobalAlarmSignalingSettings()
        {
            // výchozí nastavení
            bool acousticEnabled = false;
            bool ledEnabled = false;

            // paměť naplněna
            acousticEnabled |= (conf.Alarms.AlarmMemoryLimitAcoustic && conf.Alarms.AlarmMemoryLimitEnabled);

            // chyby systému
            bool AlarmSystemErrorEnabled =
                conf.Alarms.SystemAlarmMeasurementError |
                conf.Alarms.SystemAlarmConfigurationError |
                conf.Alarms.SystemAlarmExternalPowerLost |
                conf.Alarms.SystemAlarmBatteryLow |
                conf.Alarms.SystemAlarmBatteryDischarged;

            // System-error sound counts only when at least one of the five system alarm kinds is
            // enabled. For example, SystemAlarmActionAcoustic true with all five kinds false
            // leaves acoustic unaffected.
            acousticEnabled |= (conf.Alarms.SystemAlarmActionAcoustic && AlarmSystemErrorEnabled);

            // paměť naplněna
            ledEnabled |= (conf.Alarms.AlarmMemoryLimitLED && conf.Alarms.AlarmMemoryLimitEnabled);

            // chyby systému
            ledEnabled |= conf.Alarms.SystemAlarmActionLED;

            // kanály
            foreach (ChannelULogger chan in conf.Channels)
            {
                //Alarm1
                acousticEnabled |= (chan.Alarms[0].ActivateAcoustic && chan.Alarms[0].Enabled);

                //Alarm 2
                acousticEnabled |= (chan.Alarms[1].ActivateAcoustic && chan.Alarms[1].Enabled);

                //Alarm1
                ledEnabled |= (chan.Alarms[0].ActivateLED && chan.Alarms[0].Enabled);

                //Alarm2
                ledEnabled |= (chan.Alarms[1].ActivateLED && chan.Alarms[1].Enabled);
            }

            // Example: with only channel 2 alarm 1 enabled, asking for sound and LED, on a device
            // without acoustic hardware, GeneralAlarmAcoustic ends false and GeneralAlarmLED true.
            conf.Alarms.GeneralAlarmAcoustic = (acousticEnabled && conf.AcousticSignalingIncluded);

            // The LED result counts SystemAlarmActionLED on its own, without the enabled-kinds
            // check used for sound.
            conf.Alarms.GeneralAlarmLED = ledEnabled;
        }

        /// <summary>
        /// Builds a text dump of the general and detailed alarm-signaling flags, titled encode or
        /// decode by aLoad. It writes the dump to a timestamped file under the Temp folder of the
        /// local application data directory. File.WriteAllText does not create that folder, and
        /// nothing here catches its exceptions.
        /// </summary>
        void GlobalAlarmSignalingSettingsDebugInfo(bool aLoad)
        {
            // default debug for encode
            string aResult = "[DEBUG ALARM SIGNALING - ENCODE]";

            // load debug
            if (aLoad)
            {
                aResult = "[DEBUG ALARM SIGNALING - DECODE]";
            }

            aResult = aResult + Environment.NewLine + "acoustic: " + conf.Alarms.GeneralAlarmAcoustic.ToString();
            aResult += Environment.NewLine + "led     : " + conf.Alarms.GeneralAlarmLED.ToString();

            //paměť naplněna
            aResult += Environment.NewLine + "memory limit - enabled: " + conf.Alarms.AlarmMemoryLimitEnabled.ToString();
            aResult += Environment.NewLine + "memory limit - acoustic: " + conf.Alarms.AlarmMemoryLimitAcoustic.ToString();
            aResult += Environment.NewLine + "memory limit - led: " + conf.Alarms.AlarmMemoryLimitLED.ToString();

            // chyby systému
            bool AlarmSystemErrorEnabled =
                conf.Alarms.SystemAlarmMeasurementError |
                conf.Alarms.SystemAlarmConfigurationError |
                conf.Alarms.SystemAlarmExternalPowerLost |
                conf.Alarms.SystemAlarmBatteryLow |
                conf.Alarms.SystemAlarmBatteryDischarged;

            aResult += Environment.NewLine + "system errors - enabled: " + AlarmSystemErrorEnabled.ToString();
            aResult += Environment.NewLine + "system errors - acoustic: " + conf.Alarms.SystemAlarmActionAcoustic.ToString();
            aResult += Environment.NewLine + "system errors - led: " + conf.Alarms.SystemAlarmActionLED.ToString();

            // kanaly
            foreach (ChannelULogger chan in conf.Channels)
            {
                // Channel number padded to two digits, so 3 becomes 03.
                aResult += Environment.NewLine + $"<kanal {chan.Number.ToString("D2")}>";

                //Alarm 1
                aResult += Environment.NewLine + "Alarm 1 enabled: " + chan.Alarms[0].Enabled.ToString();
                aResult += Environment.NewLine + "A1 acoustic: " + chan.Alarms[0].ActivateAcoustic.ToString();
                aResult += Environment.NewLine + "A1 led: " + chan.Alarms[0].ActivateLED.ToString();

                //Alarm 2
                aResult += Environment.NewLine + "Alarm 2 enabled: " + chan.Alarms[1].Enabled.ToString();
                aResult += Environment.NewLine + "A2 acoustic: " + chan.Alarms[1].ActivateAcoustic.ToString();
                aResult += Environment.NewLine + "A2 led: " + chan.Alarms[1].ActivateLED.ToString();
            }

            // vypis
            string aAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string aFileName = "Temp\\signalingdump_encode-" + DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss") + ".txt";

            if (aLoad)
            {
                aFileName = "Temp\\signalingdump_decode-" + DateTime.Now.ToString("yyyy-MM-dd_hh-mm-ss") + ".txt";
            }

            // Path.Combine joins the folder with a relative name that already contains the Temp
            // subfolder and a backslash separator.
            System.IO.File.WriteAllText(System.IO.Path.Combine(aAppDataPath, aFileName), aResult);
        }

        /// <summary>
        /// Reads the four security flags from the admin security byte. aIndex must be the
        /// admin-area start, because IDX_SECURITY is relative to it. Passwords are not read back;
        /// only encode writes their hashes.
        /// </summary>
        private void DecodeSecurityUsers(int aIndex)
        {
            conf.Security.Enabled = data[aIndex + IDX_SECURITY].GetBit(BIT_SECURITY_ENABLED);
            conf.Security.IsPowerUser = data[aIndex + IDX_SECURITY].GetBit(BIT_SECURITY_POWER_USER_ENABLED);
            conf.Security.IsUser2 = data[aIndex + IDX_SECURITY].GetBit(BIT_SECURITY_USER_LEVEL_2_ENABLED);
            conf.Security.IsUser1 = data[aIndex + IDX_SECURITY].GetBit(BIT_SECURITY_USER_LEVEL_1_ENABLED);
        }

        /// <summary>
        /// Maps the low three bits of byte 67 to a display duration; the values 0, 3, 4, 5 and 6
        /// all fall to No.
        /// </summary>
        private void DecodeLCDActivity(int aValue)
        {
            switch (aValue)
            {
                case 1: conf.DeviceTerminal.LCDActivity = LCDActivityEnum.Show3seconds; break;
                case 2: conf.DeviceTerminal.LCDActivity = LCDActivityEnum.Show6seconds; break;
                case 7: conf.DeviceTerminal.LCDActivity = LCDActivityEnum.Show15seconds; break;
                default: conf.DeviceTerminal.LCDActivity = LCDActivityEnum.No; break;
            }
        }

        /// <summary>
        /// aValue arrives already masked with 0x18, so only 0, 8, 16 and 24 are possible; 0 gives
        /// No.
        /// </summary>
        private void DecodeLCDIntensity(int aValue)
        {
            switch (aValue)
            {
                case 8: conf.DeviceTerminal.LCDIntensity = LCDIntensityEnum.Low; break;
                case 16: conf.DeviceTerminal.LCDIntensity = LCDIntensityEnum.Medium; break;
                case 24: conf.DeviceTerminal.LCDIntensity = LCDIntensityEnum.High; break;
                default: conf.DeviceTerminal.LCDIntensity = LCDIntensityEnum.No; break;
            }
        }

        /// <summary>
        /// Unpacks the record byte at global offset 2 plus the interval (6) and time-shift (7)
        /// bytes. RecordAlarmChangesAndBinar is set true regardless of the stored bit, matching
        /// EncodeRecordSettings, which always writes that bit as 1.
        /// </summary>
        private void DecodeRecordSettings(int aIndex)
        {
            //RecordWriteMethod
            conf.RecordWriteMethod = RecordWriteMethodEnum.Continuously;
            if (data[aIndex + IDX_RECORD_SETTINGS].GetBit(BIT_RECORD_WRITE_METHOD))
            {
                conf.RecordWriteMethod = RecordWriteMethodEnum.Memory;
            }

            //RecordWithInterval
            conf.RecordWithInterval = data[aIndex + IDX_RECORD_SETTINGS].GetBit(BIT_RECORD_WITH_INTERVAL);

            //RecordTimeShift
            conf.IsRecordTimeShifted = data[aIndex + IDX_RECORD_SETTINGS].GetBit(BIT_RECORD_TIME_IS_SHIFTED);

            //RecordTimeShift
            conf.RecordTimeShift = data[aIndex + IDX_RECORD_TIME_SHIFT];

            //RecordAlarmChangesAndBinar
            conf.RecordAlarmChangesAndBinar = true;

            // RecordType
            conf.RecordType = RecordTypeULoggerEnum.Fast;
            // Bit 2 set means Long; clear means Fast.
            if (data[aIndex + IDX_RECORD_SETTINGS].GetBit(BIT_RECORD_TYPE))
            {
                conf.RecordType = RecordTypeULoggerEnum.Long;
            }


            // RecordMode
            conf.RecordMode = RecordModeEnum.Instant;

            // pokud je zapisovano s intervalem a typ zapisu je rychlý:
            if (conf.RecordWithInterval)
            {
                // Average mode is honored only for interval recording of the Fast type. In every
                // other case the stored mode bit is ignored and Instant is kept, and
                // EncodeRecordSettings clears the bit in those cases.
                if (conf.RecordType == RecordTypeULoggerEnum.Fast)
                {
                    if (data[aIndex + IDX_RECORD_SETTINGS].GetBit(BIT_RECORD_MODE))
                    {
                        conf.RecordMode = RecordModeEnum.Average;
                    }
                }
            }

            //RecordInterval
            conf.RecordInterval = (int)data[aIndex + IDX_RECORD_INTERVAL];
            // The byte is unsigned, so only values above 19 trigger the fallback index 3; 0xFF,
            // for example, becomes 3.
            if (conf.RecordInterval < 0 || conf.RecordInterval > 19)
            {
                conf.RecordInterval = 3; //default hodnota
            }
        }

        /// <summary>
        /// Fills conf.Alarms from the global-area alarm bytes. The general acoustic and signal-out
        /// flags start from the hardware flags set by DecodeSectionFactorySettings, so the factory
        /// area must be decoded first. The acoustic and LED flags are recomputed later by
        /// OptimizeGlobalAlarmSignalingSettings.
        /// </summary>
        private void DecodeGlobalAlarmSettings(int aIndex)
        {
            //GeneralAlarmAcoustic
            conf.Alarms.GeneralAlarmAcoustic = conf.AcousticSignalingIncluded;
            conf.Alarms.GeneralAlarmLED = true;

            // SignalOUTIncluded is forced false during factory decoding, so this is false after a
            // normal Decode.
            conf.Alarms.GeneralAlarmSignalOUT = conf.SignalOUTIncluded;
            conf.Alarms.GeneralAlarmSignalOUTInversion = data[aIndex + IDX_ALARM_SIGNALING_SETTING].GetBit(BIT_ALARM_SIGNALING_SIGNAL_OUT_INVERTED) ? SignalOUTActivityTypeEnum.Low : SignalOUTActivityTypeEnum.High;

            conf.Alarms.AlarmMemoryLimit = (byte)data[aIndex + IDX_MEMORY_LIMIT];
            // Any stored percentage above 100 is folded to 101, the disabled marker. For example,
            // 0xFF becomes 101 and AlarmMemoryLimitEnabled false; EncodeGlobalAlarmSettings writes
            // 101 when the limit is disabled.
            if (data[aIndex + IDX_MEMORY_LIMIT] > 100)
                conf.Alarms.AlarmMemoryLimit = (byte)101;

            //AlarmMemoryLimitEnabled + AlarmMemoryLimit
            conf.Alarms.AlarmMemoryLimitEnabled = (conf.Alarms.AlarmMemoryLimit != 101);
            conf.Alarms.AlarmMemoryLimitAcoustic = data[aIndex + IDX_ALARM_SIGNALING_SETTING].GetBit(BIT_ALARM_SIGNALING_MEMORY_LIMIT_ACOUSTIC);
            conf.Alarms.AlarmMemoryLimitLED = data[aIndex + IDX_ALARM_SIGNALING_SETTING].GetBit(BIT_ALARM_SIGNALING_MEMORY_LIMIT_LED);
            conf.Alarms.AlarmMemoryLimitSignalOUT = data[aIndex + IDX_ALARM_SIGNALING_SETTING].GetBit(BIT_ALARM_SIGNALING_MEMORY_LIMIT_SIGNAL_OUT);

            //SystemAlarmExternalPowerLost - chyba externího napájení

            //12 bajt - 00000001 - prvni bit 
            //bajt 12 - 00000010 - 2 bit
            //bajt 12 - 00000100 - 3 bit
            //bajt 12 - 00001000 - 4 bit
            //bajt 12 - 00010000 - 5 bit

            conf.Alarms.SystemAlarmExternalPowerLost = data[aIndex + IDX_ALARM_SYSTEM].GetBit(BIT_ALARM_SYSTEM_EXTERNAL_POWER_LOST);
            conf.Alarms.SystemAlarmMeasurementError = data[aIndex + IDX_ALARM_SYSTEM].GetBit(BIT_ALARM_SYSTEM_MEASUREMENT_ERROR);
            conf.Alarms.SystemAlarmConfigurationError = data[aIndex + IDX_ALARM_SYSTEM].GetBit(BIT_ALARM_SYSTEM_CONFIGURATION_ERROR);
            conf.Alarms.SystemAlarmBatteryLow = data[aIndex + IDX_ALARM_SYSTEM].GetBit(BIT_ALARM_SYSTEM_BATTERY_LOW);
            conf.Alarms.SystemAlarmBatteryDischarged = data[aIndex + IDX_ALARM_SYSTEM].GetBit(BIT_ALARM_SYSTEM_BATTERY_DISCHARGED);

            conf.Alarms.SystemAlarmActionAcoustic = data[aIndex + IDX_ALARM_SYSTEM].GetBit(BIT_ALARM_SYSTEM_ACTION_ACOUSTIC);
            conf.Alarms.SystemAlarmActionLED = data[aIndex + IDX_ALARM_SYSTEM].GetBit(BIT_ALARM_SYSTEM_ACTION_LCD);
            conf.Alarms.SystemAlarmActionSignalOUT = data[aIndex + IDX_ALARM_SYSTEM].GetBit(BIT_ALARM_SYSTEM_ACTION_SIGNAL_OUT);

            // UInt16 at bytes 60-61, read in BitConverter's byte order (little-endian on
            // little-endian platforms).
            conf.Alarms.SystemAlarmDelay = BitConverter.ToUInt16(data, aIndex + IDX_ALARM_SYSTEM_DELAY);

            conf.Alarms.GeneralAlarmDeactivationFromDevice = data[aIndex + IDX_ALARM_PREFERENCES].GetBit(BIT_ALARM_MUTE_FROM_DEVICE);
            conf.Alarms.GeneralAlarmDeactivationFromRemote = data[aIndex + IDX_ALARM_PREFERENCES].GetBit(BIT_ALARM_MUTE_FROM_REMOTE);
            conf.Alarms.GeneralAlarmDeactivationIsAppliedToAcoustic = data[aIndex + IDX_ALARM_PREFERENCES].GetBit(BIT_ALARM_MUTE_ACOUSTIC);
            conf.Alarms.GeneralAlarmDeactivationIsAppliedToLED = data[aIndex + IDX_ALARM_PREFERENCES].GetBit(BIT_ALARM_MUTE_LED);
            conf.Alarms.GeneralAlarmDeactivationIsAppliedToSignalOUT = data[aIndex + IDX_ALARM_PREFERENCES].GetBit(BIT_ALARM_MUTE_SIGNAL_OUT);
            // Reactivation counts as enabled when the low byte of the interval is non-zero; the
            // full UInt16 at bytes 10-11 becomes the interval two lines below.
            conf.Alarms.GeneralAlarmDeactivationReactivateEnabled = (int)data[aIndex + IDX_ALARM_MUTE_INTERVAL] != 0;
            conf.Alarms.LatchedAlarms = data[aIndex + IDX_ALARM_PREFERENCES].GetBit(BIT_ALARM_LATCHED);
            conf.Alarms.GeneralAlarmDeactivationReactivateInterval = BitConverter.ToUInt16(data, (aIndex + IDX_ALARM_MUTE_INTERVAL));


            conf.Alarms.AlarmTimeRestriction.IsAppliedToSystemAlarm = data[aIndex + IDX_ALARM_PREFERENCES].GetBit(BIT_ALARM_TIME_RESTRICTION_WITH_SYSTEM_ALARM);
            conf.Alarms.AlarmTimeRestriction.Enabled = data[aIndex + IDX_ALARM_PREFERENCES].GetBit(BIT_ALARM_TIME_RESTRICTION);
            // Byte 88 holds the daily-window flag in bit 7 and one bit per weekday in bits 0-6,
            // Monday in bit 0. DaysOfWeek is rebuilt from None, so no earlier value remains.
            conf.Alarms.AlarmTimeRestriction.DailyTime = data[aIndex + IDX_ALARM_TIME_RESTRICTION].GetBit(BIT_ALARM_TIME_RESTRICTION_DAILY_ENABLED);
            conf.Alarms.AlarmTimeRestriction.DaysOfWeek = WeekDaysEnum.None;
            if (data[aIndex + IDX_ALARM_TIME_RESTRICTION].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_MONDAY))
            {
                conf.Alarms.AlarmTimeRestriction.DaysOfWeek |= WeekDaysEnum.Monday;
            }

            if (data[aIndex + IDX_ALARM_TIME_RESTRICTION].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_TUESDAY))
            {
                conf.Alarms.AlarmTimeRestriction.DaysOfWeek |= WeekDaysEnum.Tuesday;
            }

            if (data[aIndex + IDX_ALARM_TIME_RESTRICTION].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_WEDNESDAY))
            {
                conf.Alarms.AlarmTimeRestriction.DaysOfWeek |= WeekDaysEnum.Wednesday;
            }

            if (data[aIndex + IDX_ALARM_TIME_RESTRICTION].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_THURSDAY))
            {
                conf.Alarms.AlarmTimeRestriction.DaysOfWeek |= WeekDaysEnum.Thurthday;
            }

            if (data[aIndex + IDX_ALARM_TIME_RESTRICTION].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_FRIDAY))
            {
                conf.Alarms.AlarmTimeRestriction.DaysOfWeek |= WeekDaysEnum.Friday;
            }

            if (data[aIndex + IDX_ALARM_TIME_RESTRICTION].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_SATURDAY))
            {
                conf.Alarms.AlarmTimeRestriction.DaysOfWeek |= WeekDaysEnum.Saturday;
            }

            if (data[aIndex + IDX_ALARM_TIME_RESTRICTION].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_SUNDAY))
            {
                conf.Alarms.AlarmTimeRestriction.DaysOfWeek |= WeekDaysEnum.Sunday;
            }

            UInt32 iTimeInSeconds = 0;
            iTimeInSeconds = BitConverter.ToUInt32(data, aIndex + IDX_ALARM_TIME_RESTRICTION_FROM);
            // Seconds since midnight stored as UInt32. The (int) cast turns values of 2^31 and
            // above negative, and a negative TimeSpan is then replaced by zero. For example,
            // 0xFFFFFFFF casts to -1 and ends as 00:00:00, while 27000 gives 07:30:00.
            conf.Alarms.AlarmTimeRestriction.DailyTimeFrom = new TimeSpan(0, 0, (int)iTimeInSeconds);
            if (conf.Alarms.AlarmTimeRestriction.DailyTimeFrom.TotalMilliseconds < 0)
            {
                conf.Alarms.AlarmTimeRestriction.DailyTimeFrom = new TimeSpan(0, 0, 0);
            }

            // The window end at bytes 84-87 uses the same conversion and the same negative-to-zero
            // fallback.
            iTimeInSeconds = BitConverter.ToUInt32(data, aIndex + IDX_ALARM_TIME_RESTRICTION_TO);
            conf.Alarms.AlarmTimeRestriction.DailyTimeTo = new TimeSpan(0, 0, (int)iTimeInSeconds);
            if (conf.Alarms.AlarmTimeRestriction.DailyTimeTo.TotalMilliseconds < 0)
            {
                conf.Alarms.AlarmTimeRestriction.DailyTimeTo = new TimeSpan(0, 0, 0);
            }
        }

        /// <summary>
        /// Reads up to four screen bytes from global offset 72; the low nibble is the top line and
        /// the high nibble the bottom line. Reading stops at the first byte whose low nibble is
        /// 0x0F, the filler EncodeDeviceScreenSettings writes into unused slots. Example: 0x92
        /// gives a top line for channel ID 2 and a time bottom line; 0x88 gives a screen with both
        /// lines None.
        /// </summary>
        private void DecodeDeviceScreenSettings(int aIndex)
        {
            int iLinesCount = 0;

            byte iTopLine = (byte)(data[aIndex + IDX_DEVICE_SCREEN_PREFERENCES + iLinesCount] & 0x0F);
            byte iBottomLine = (byte)((data[aIndex + IDX_DEVICE_SCREEN_PREFERENCES + iLinesCount] & 0xF0) >> 4);

            while ((iLinesCount < 4) && (iTopLine != 0x0F))
            {
                DeviceScreen tScreen = new DeviceScreen(conf);

                // A top nibble of 0-7 selects a channel ID; 8 to 0x0E give None.
                if ((iTopLine >= 0) && (iTopLine < 0x8))
                {
                    tScreen.LineTop.Mode = ScreenLineMode.Channel;
                    tScreen.LineTop.ChannelID = iTopLine;
                }
                else
                {
                    tScreen.LineTop.Mode = ScreenLineMode.None;
                }
                if ((iBottomLine >= 0) && (iBottomLine < 0x8))
                {
                    tScreen.LineBottom.Mode = ScreenLineMode.Channel;
                    tScreen.LineBottom.ChannelID = iBottomLine;
                }
                else
                {
                    // A bottom nibble of 9 is the time display; 8 and 0x0A-0x0F give None.
                    if (iBottomLine == 0x09)
                    {
                        tScreen.LineBottom.Mode = ScreenLineMode.Time;
                    }
                    else
                    {
                        tScreen.LineBottom.Mode = ScreenLineMode.None;
                    }
                }
                conf.DeviceTerminal.ScreenPreferences.Add(tScreen);

                iLinesCount++;

                iTopLine = (byte)(data[aIndex + IDX_DEVICE_SCREEN_PREFERENCES + iLinesCount] & 0x0F);
                iBottomLine = (byte)((data[aIndex + IDX_DEVICE_SCREEN_PREFERENCES + iLinesCount] & 0xF0) >> 4);
            }
        }

        /// <summary>
        /// Decodes both alarms of one channel. aChanIndex (0-7) places the SMS texts and
        /// aChanOffset (0x80 * index) places the channel block. aChan.Type and Measuring must
        /// already be set, since binary channels get fixed limits and alarms of a non-measuring
        /// channel are forced off. conf.Modem.SMSRecipients must already be filled, so the modem
        /// area has to be decoded before the channels.
        /// </summary>
        private void DecodeChannelAlarms(int aChanIndex, int aChanOffset, ChannelULogger aChan, ConfigurationBuilderULoggerError aErrorSummary)
        {
            int aChanStartIndex = confStartIndex + IDX_FLASH_AREA_CHANNELS;
            // Alarm texts start at the modem area + 0x100, which is 0xB00 from the image start;
            // IDX_FLASH_AREA_ADMIN is used here only for its value, 256.
            int alarm_sms_start_offset = confStartIndex + IDX_FLASH_AREA_MODEM + IDX_FLASH_AREA_ADMIN;
            int alarm_sms_text_offset = 0;

            for (int i = 0; i < 2; i++)
            {
                // Alarm i uses mode byte 2 + i, and it is enabled only when both the mode bit and
                // the channel's Measuring flag are set.
                aChan.Alarms[i].Enabled = data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].GetBit(BIT_CHAN_ALARM_MODE_ALARM_ENABLED) && aChan.Measuring;
                if (aChan.IsBinar)
                {
                    // Binary channels compare a 0/1 state, so the limit is fixed at 0.5 with no
                    // hysteresis and the stored floats are ignored.
                    aChan.Alarms[i].Limit = 0.5f;
                    aChan.Alarms[i].Hysteresis = 0;
                }
                else
                {
                    // Alarm 0 reads its limit and hysteresis at 48 and 52, alarm 1 at 56 and 60 (a
                    // step of 8).
                    aChan.Alarms[i].Limit = BitConverter.ToSingle(data, aChanStartIndex + IDX_CHAN_ALARM_LIMIT + i * 8 + aChanOffset);
                    aChan.Alarms[i].Hysteresis = BitConverter.ToSingle(data, aChanStartIndex + IDX_CHAN_ALARM_HYSTERESIS + i * 8 + aChanOffset);
                }
                aChan.Alarms[i].Direction = data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].GetBit(BIT_CHAN_ALARM_MODE_DIRECTION) ? AlarmDirectionEnum.Negative : AlarmDirectionEnum.Positive;
                // The delay is a UInt16 at 4 for alarm 0 and at 6 for alarm 1.
                aChan.Alarms[i].Delay = (int)BitConverter.ToUInt16(data, aChanStartIndex + IDX_CHAN_ALARM_DELAY + i * 2 + aChanOffset);
                aChan.Alarms[i].ActivateAcoustic = data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].GetBit(BIT_CHAN_ALARM_MODE_ACTIVATE_ACOUSTIC);
                aChan.Alarms[i].ActivateLED = data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].GetBit(BIT_CHAN_ALARM_MODE_ACTIVATE_LED);
                aChan.Alarms[i].ActivateSignalOUT = data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].GetBit(BIT_CHAN_ALARM_MODE_ACTIVATE_SIGNAL_OUT);
                aChan.Alarms[i].MeasurementErrorAsLimitExceeding = data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].GetBit(BIT_CHAN_ALARM_MODE_MEASUREMENT_ERROR_AS_LIMIT_EXCEEDING);

                // sms odeslani alarmu
                {
                    // nastavit priznak
                    aChan.Alarms[i].AlarmSMSSending.SendOnExpirationIsUsed = true;

                    // vysledky najdenych recipientu
                    MsgRecipient aModemRecipient = null;

                    // zabezpecime novy list, aby neobsahoval zadne ID
                    aChan.Alarms[i].AlarmSMSSending.SendOnBeginning.Clear();
                    aChan.Alarms[i].AlarmSMSSending.SendOnExpiration.Clear();

                    // najdi recipienty ID 0-3
                    for (int iRecipCount = 0; iRecipCount < 4; iRecipCount++)
                    {
                        // Recipients are looked up by ID, and IDs with an empty phone number were
                        // never added to SMSRecipients, so their bits are ignored. The bit index
                        // is i * 4 + ID: recipient 2 of alarm 1, for example, is bit 6 of byte 72
                        // (start) or byte 73 (end).
                        aModemRecipient = conf.Modem.SMSRecipients.FirstOrDefault(o => o.ID == iRecipCount);

                        // pokud recipient nalezen:
                        if (aModemRecipient != null)
                        {
                            //zda-li je ID pritomne:
                            if (data[aChanStartIndex + IDX_CHAN_ALARM_SMS_ON_BEGINNING + aChanOffset].GetBit(i * 4 + iRecipCount))
                            {
                                aChan.Alarms[i].AlarmSMSSending.SendOnBeginning.Add(aModemRecipient);
                            }

                            //zda-li je ID pritomne:
                            if (data[aChanStartIndex + IDX_CHAN_ALARM_SMS_ON_EXPIRATION + aChanOffset].GetBit(i * 4 + iRecipCount))
                            {
                                aChan.Alarms[i].AlarmSMSSending.SendOnExpiration.Add(aModemRecipient);
                            }
                        }
                    }
                }

                //nastav index pro komentare

                alarm_sms_text_offset = aChanIndex * 64 + (i * 32);

                // Each channel owns 64 bytes of text, 32 per alarm: 16 for the start message, then
                // 16 for the end message. For channel slot 2, alarm 1, the offset is 2 * 64 + 32 =
                // 160, so its messages sit at 0xB00 + 160 and 0xB00 + 176 from the image start,
                // each read as up to 15 characters.
                aChan.Alarms[i].AlarmSMSSending.MessageOnBeginning =
                    DecodeULoggerString(data, (alarm_sms_start_offset + alarm_sms_text_offset), 16);

                aChan.Alarms[i].AlarmSMSSending.MessageOnExpiration =
                    DecodeULoggerString(data, (alarm_sms_start_offset + alarm_sms_text_offset + 16), 16);
            }
        }

        /// <summary>
        /// Decodes cable correction from the channel block; aIndex is the channel-area start. The
        /// settings byte selects the mode: 0 means off (mode Auto, probe P10), 0xF0 Auto, 0xF1
        /// Manual, and any other value below 0xF2 a probe type. Values 0xF2 and up also take the
        /// probe branch but leave CableCorrectionEnabled false.
        /// </summary>
        private void DecodeCableCorrection(int aIndex, int aChanOffset, ChannelULogger aChan)
        {
            byte iCableCorrectionProbe = (byte)(data[aIndex + IDX_PROBE_CORRECTION_SETTINGS + aChanOffset]);
            aChan.CableCorrectionEnabled = (0 != iCableCorrectionProbe && iCableCorrectionProbe < 0xF2);
            switch (iCableCorrectionProbe)
            {
                case 0:
                    aChan.CableCorrectionMode = CableCorrectionModeEnum.Auto;
                    aChan.CableCorrectionProbe = CableCorrectionProbeEnum.P10;
                    break;
                case 0xF0: // auto
                    aChan.CableCorrectionMode = CableCorrectionModeEnum.Auto;
                    break;
                case 0xF1: // manual
                    aChan.CableCorrectionMode = CableCorrectionModeEnum.Manual;
                    break;
                default:
                    aChan.CableCorrectionMode = CableCorrectionModeEnum.Probe;
                    // A byte that is not a defined CableCorrectionProbeEnum value falls back to
                    // P10.
                    aChan.CableCorrectionProbe = (Enum.IsDefined(typeof(CableCorrectionProbeEnum), (int)data[aIndex + IDX_PROBE_CORRECTION_SETTINGS + aChanOffset])) ? (CableCorrectionProbeEnum)data[aIndex + IDX_PROBE_CORRECTION_SETTINGS + aChanOffset] : CableCorrectionProbeEnum.P10;
                    break;
            }
            aChan.CableResistance = BitConverter.ToSingle(data, aIndex + IDX_PROBE_CORRECTION_RESISTANCE + aChanOffset);
            aChan.CableLength = data[aIndex + IDX_PROBE_CORRECTION_LENGTH + aChanOffset];
            // The cross-section is stored in hundredths, so byte 150 gives 1.5.
            aChan.CableCrossSection = data[aIndex + IDX_PROBE_CORRECTION_CROSS_SECTION + aChanOffset] / 100.0f;
        }

        /// <summary>
        /// Reads the SMS daily limits from the modem area. Zero means no limit, and the maximum is
        /// then set to 500 with external power or 50 on battery. Older firmware (IsFwEqualLess88)
        /// uses one byte each at 8 and 9; newer firmware uses a UInt16 each at 8 and 18.
        /// </summary>
        private void DecodeModemSMSLimits(int aIdx)
        {
            if (conf.IsFwEqualLess88)
            {
                conf.Modem.SMSSendingLimitEnabled = (data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_VER_0_88] != 0);
                conf.Modem.SMSSendingMaxPerDay = (data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_VER_0_88] != 0) ? (int)(data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_VER_0_88]) : 500;
                conf.Modem.SMSSendingBattLimitEnabled = (data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_BATTERY_VER_0_88] != 0);
                conf.Modem.SMSSendingMaxPerDayWithBattery = (data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_BATTERY_VER_0_88] != 0) ? (int)(data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_BATTERY_VER_0_88]) : 50;
            }
            else
            {
                // Example: bytes 0x2C 0x01 at 8-9 give 300, so the limit is enabled with 300
                // messages per day.
                int value = BitConverter.ToUInt16(data, aIdx + IDX_MODEM_SMS_MAX_PER_DAY);

                conf.Modem.SMSSendingLimitEnabled = (value != 0);
                conf.Modem.SMSSendingMaxPerDay = (value != 0) ? (int)(value) : 500;

                value = BitConverter.ToUInt16(data, aIdx + IDX_MODEM_SMS_MAX_PER_DAY_BATTERY);

                conf.Modem.SMSSendingBattLimitEnabled = (value != 0);
                conf.Modem.SMSSendingMaxPerDayWithBattery = (value != 0) ? (int)(value) : 50;
            }
        }

        /// <summary>
        /// Reads a physical unit from an 8-byte field, looking at the first 7 bytes only, and zero
        /// bytes are skipped rather than ending the text. Byte 0xB0 becomes the degree sign and
        /// other bytes from 0x80 up become '_'. ASCII characters outside the wider unit pattern,
        /// which also admits '/' and space, become '_'. Example: 0xB0 'C' followed by zeros gives
        /// °C.
        /// </summary>
        private string DecodePhysicalUnit(byte[] aData, int aStartIndex)
        {
            string aResult = "";
            string aChar;

            for (int i = aStartIndex; i < (aStartIndex + 8 - 1); i++)
            {
                if (aData[i] < 0x80)
                {
                    if (aData[i] != 0x00)
                    {
                        aChar = Encoding.ASCII.GetString(aData, i, 1);
                        aResult += (Regex.IsMatch(aChar, @"^([a-zA-Z0-9 \-_:;°%!=+()\/])*$")) ? aChar : "_";
                    }
                }
                else
                {
                    aResult += (aData[i] == 0xB0) ? "°" : "_";
                }
            }

            return aResult;
        }

        /// <summary>
        /// Reads text from a field of aLen bytes, looking at the first aLen - 1 bytes. Zero and
        /// 0xFF bytes are skipped, so 'A' 0 'B' reads as AB. Other bytes of 0x80 and up, and ASCII
        /// characters rejected by ALLOWED_CHARS_PATTERN, become '_', so 'A' 0xE9 'B' reads as A_B.
        /// </summary>
        private string DecodeULoggerString(byte[] aData, int aStartIndex, int aLen)
        {
            string aResult = "";
            string aChar;

            for (int i = aStartIndex; i < (aStartIndex + aLen - 1); i++)
            {
                if (aData[i] < 0x80)
                {
                    if (aData[i] != 0x00)
                    {
                        aChar = Encoding.ASCII.GetString(aData, i, 1);
                        aResult += (Regex.IsMatch(aChar, ALLOWED_CHARS_PATTERN)) ? aChar : "_";
                    }
                }
                else
                {
                    if (aData[i] != 0xFF) aResult += "_";
                }
            }

            return aResult;
        }

        /// <summary>
        /// Decodes the 126-byte factory block at the image start. A CRC mismatch is recorded and
        /// logged, but decoding continues, so the caller gets both the values and the error. The
        /// remaining reads share one try: an exception stops the rest of this block and records
        /// factoryDefaultUnexpectedDecodeError, while later sections are still attempted.
        /// </summary>
        private void DecodeSectionFactorySettings(ConfigurationBuilderULoggerError aErrorSummary)
        {
            int StartIndex = confStartIndex;

            if (ValidateCRC(data, StartIndex, CRC_BLOCK_SIZE_FACT_DEF) == false)
            {
                aErrorSummary.AddError(ConfigurationBuilderULoggerErrorEnum.factoryDefaultCRCDecodeError);
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, "DecodeSectionFactorySettings"), null));
            }

            try
            {
                // Copies the 4 serial bytes into the existing SerialNumber.Data array; a null or
                // shorter array throws into the catch below.
                Array.Copy(data, (StartIndex + IDX_SERIAL_NUMBER), conf.SerialNumber.Data, 0, 4);

                // ModemVer is later compared against the 2G modem-version list when the JSON
                // version is chosen, which is one reason the factory block is decoded before the
                // modem block.
                conf.ModemVer = data[StartIndex + IDX_MODEM_VER];

                //VendorID
                conf.DevKind = data[StartIndex + IDX_KIND];
                // Kind is the raw kind byte offset by 2304 (0x900); DevKind keeps the raw byte for
                // the 50 and 0x80 checks elsewhere.
                conf.Kind = 2304 + data[StartIndex + IDX_KIND];

                //Model
                conf.Model = DecodeULoggerString(data, StartIndex + IDX_MODEL, LEN_MODEL);

                //DealerID
                conf.DealerID = data[StartIndex + IDX_DEALER_ID];

                // Hardware option byte 113: bits 3 to 7 give Ethernet, MUX, modem, acoustic
                // signaling and whether acoustic signaling can be deactivated. Bits 0-2 are not
                // read here.
                conf.EthernetInterfaceIncluded = data[StartIndex + IDX_DEVICE_HW_OPTION].GetBit(BIT_ETHERNET_INTERFACE_INCLUDED);
                conf.MUXIncluded = data[StartIndex + IDX_DEVICE_HW_OPTION].GetBit(BIT_MUX_INCLUDED);
                conf.ModemIncluded = data[StartIndex + IDX_DEVICE_HW_OPTION].GetBit(BIT_SMS_MODEM_INCLUDED);
                conf.AcousticSignalingIncluded = data[StartIndex + IDX_DEVICE_HW_OPTION].GetBit(BIT_ACOUSTIC_SIGNALING_INCLUDED);
                conf.AcousticSignalingCanBeDeactivated = data[StartIndex + IDX_DEVICE_HW_OPTION].GetBit(BIT_ACOUSTIC_SIGNALING_CAN_BE_DEACTIVATED);

                // Signal-out hardware is reported absent whatever the image says, which in turn
                // makes GeneralAlarmSignalOUT false in DecodeGlobalAlarmSettings.
                conf.SignalOUTIncluded = false;

                conf.ProbePressureVersion = data[StartIndex + IDX_PROBE_PRESSURE_VERSION];
                conf.ProbeCO2Version = data[StartIndex + IDX_PROBE_CO2_VERSTION];

                float iTempFloat; uint iTempUInt;
                // BytesToFloat reports whether the 4 bytes form a usable float. For any other
                // state the current configuration value is left in place instead of being
                // overwritten.
                if (Numerics.BytesToFloat(data, StartIndex + IDX_CALIB_BATTERY_K, out iTempFloat, out iTempUInt) == FloatStateEnum.Ok)
                {
                    conf.CalibrationBatteryK = System.Convert.ToDouble(iTempFloat);
                }
                if (Numerics.BytesToFloat(data, StartIndex + IDX_CALIB_BATTERY_Q, out iTempFloat, out iTempUInt) == FloatStateEnum.Ok)
                {
                    conf.CalibrationBatteryQ = System.Convert.ToDouble(iTempFloat);
                }
                if (Numerics.BytesToFloat(data, StartIndex + IDX_CALIB_PROBE_INTERNAL_TEMPERATURE_K, out iTempFloat, out iTempUInt) == FloatStateEnum.Ok)
                {
                    conf.CalibrationProbeInternalTemperatureK = System.Convert.ToDouble(iTempFloat);
                }
                if (Numerics.BytesToFloat(data, StartIndex + IDX_CALIB_PROBE_INTERNAL_TEMPERATURE_Q, out iTempFloat, out iTempUInt) == FloatStateEnum.Ok)
                {
                    conf.CalibrationProbeInternalTemperatureQ = System.Convert.ToDouble(iTempFloat);
                }
                conf.CalibrationRTCOscilator = data[StartIndex + IDX_CALIB_RTC_OSCILATOR];
            }
            catch (Exception aExc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, "DecodeSectionFactorySettings"), aExc));
                aErrorSummary.AddError(ConfigurationBuilderULoggerErrorEnum.factoryDefaultUnexpectedDecodeError);
            }
        }

        /// <summary>
        /// Decodes the admin block at 0x100: the security and CFR flags, the calibration dates and
        /// the interval. As in the factory block, a bad CRC is reported and decoding still
        /// proceeds.
        /// </summary>
        private void DecodeSectionAdminConfiguration(ConfigurationBuilderULoggerError aErrorSummary)
        {
            int StartIndex = confStartIndex + IDX_FLASH_AREA_ADMIN;

            if (ValidateCRC(data, StartIndex, CRC_BLOCK_SIZE_COMMON) == false)
            {
                aErrorSummary.AddError(ConfigurationBuilderULoggerErrorEnum.adminSectionCRCDecodeError);
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, "DecodeSectionAdminConfiguration"), null));
            }

            try
            {
                conf.Security.Enabled = data[StartIndex + IDX_SECURITY].GetBit(BIT_SECURITY_ENABLED);
                conf.CFR21Part11 = data[StartIndex + IDX_SECURITY].GetBit(BIT_SECURITY_CFR21_PART_11); 
                // Calibration dates are 4-byte values at admin offsets 192 and 196; the interval
                // is the single byte at 200.
                conf.CalibrationDate = DateTimeConverts.BytesToDateTime(data, StartIndex + IDX_CALIB_DATE);
                conf.CalibrationExpirationDate = DateTimeConverts.BytesToDateTime(data, StartIndex + IDX_CALIB_EXPIRATION_DATE);
                conf.CalibrationInterval = data[StartIndex + IDX_CALIB_INTERVAL];

                // Re-reads the security-enabled bit together with the user-level bits from the
                // same byte.
                DecodeSecurityUsers(StartIndex);
            }
            catch (Exception aExc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, "DecodeSectionAdminConfiguration"), aExc));
                aErrorSummary.AddError(ConfigurationBuilderULoggerErrorEnum.adminSectionUnexpectedDecodeError);
            }
        }

        /// <summary>
        /// Decodes the global block at 0x200. It must run after DecodeSectionFactorySettings,
        /// because it reads Kind, DevKind and the hardware flags set there. One try covers the
        /// whole block: an exception stops the remaining fields, while the fields already assigned
        /// keep their decoded values.
        /// </summary>
        private void DecodeSectionGlobalConfiguration(ConfigurationBuilderULoggerError aErrorSummary)
        {
            int aIndex = confStartIndex + IDX_FLASH_AREA_GLOBAL;

            if (ValidateCRC(data, aIndex, CRC_BLOCK_SIZE_COMMON) == false)
            {
                aErrorSummary.AddError(ConfigurationBuilderULoggerErrorEnum.globalSectionCRCDecodeError);
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, "DecodeSectionGlobalConfiguration"), null));
            }

            try
            {
                //Description:
                conf.DeviceDescription = DecodeULoggerString(data, (aIndex + IDX_DEVICE_DESCRIPTION), LEN_DEVICE_DESCRIPTION);

                conf.TemperatureUnitDefault = TemperatureUnitEnum.Celsium;
                if (data[aIndex + IDX_TEMPERATURE_UNIT_DEFAULT].GetBit(BIT_TEMPERATURE_UNIT_DEFAULT))
                {
                    conf.TemperatureUnitDefault = TemperatureUnitEnum.Fahrenheit;
                }
                conf.AutoStart = data[aIndex + IDX_AUTO_START_ENABLED].GetBit(BIT_AUTO_START_ENABLED);
                // The auto-start time is a 4-byte date value at global offset 56, converted by
                // DateTimeConverts.
                conf.AutoStartTime = DateTimeConverts.BytesToDateTime(data, (aIndex + IDX_AUTO_START_TIME));
                conf.IsControlledByExternalSignal = data[aIndex + IDX_EXTERNAL_SIGNAL_CONTROL_ENABLED].GetBit(BIT_EXTERNAL_SIGNAL_CONTROL_ENABLED);
                conf.ExternalSignalPolarity = ExternalSignalPolarityEnum.High;
                if (data[aIndex + IDX_EXTERNAL_SIGNAL_POLARITY].GetBit(BIT_EXTERNAL_SITNAL_POLARITY))
                {
                    conf.ExternalSignalPolarity = ExternalSignalPolarityEnum.Low;
                }
                conf.IsSignalOUTRefreshed = data[aIndex + IDX_SIGNAL_OUT_REFRESHED].GetBit(BIT_SIGNAL_OUT_REFRESHED);
                conf.SignalOUTRefreshInterval = data[aIndex + IDX_SIGNAL_OUT_REFRESH_INTERVAL];
                conf.PressureRecalcToSeaLevel = data[aIndex + IDX_PRESSURE_TO_SEA_LEVEL].GetBit(BIT_PRESSURE_TO_SEA_LEVEL);

                float iTempFloat = 0.0f;
                // For kinds with a pressure channel, an exception from setting the unit reaches
                // the outer catch and marks the whole global section as failed. For other kinds
                // the same exception is swallowed and the unit keeps its previous value.
                if (ConfUtils.HasULoggerPressureChannel(conf.Kind))
                {
                    conf.PressureUnit.DataValue = data[aIndex + IDX_PRESSURE_UNIT];
                }
                else
                {
                    try
                    {
                        conf.PressureUnit.DataValue = data[aIndex + IDX_PRESSURE_UNIT];
                    }
                    catch
                    {
                        // ignorovat nastaveni pro zarizeni ktera nemaji tlakovy kanal
                    }
                }

                uint invalidValue = 0;
                // The pressure floats replace the current values only when BytesToFloat reports
                // Ok.
                if (Numerics.BytesToFloat(data, aIndex + IDX_PRESSURE_DEFAULT_ATMOSPHERIC, out iTempFloat, out invalidValue) == FloatStateEnum.Ok)
                {
                    conf.PressureDefaultAtmospheric = System.Convert.ToDouble(iTempFloat);
                }
                if (Numerics.BytesToFloat(data, aIndex + IDX_PRESSURE_CORRECTION, out iTempFloat, out invalidValue) == FloatStateEnum.Ok)
                {
                    conf.PressureRecalcToSeaLevelCorrection = System.Convert.ToDouble(iTempFloat);
                }

                // Fast charge is read only for device kind 50 on firmware 2.0.0 or later;
                // otherwise FastchargeEnabled keeps its previous value.
                if ((conf.DevKind == 50) && !conf.IsFwLess2_0_0)
                {
                    conf.FastchargeEnabled = data[aIndex + IDX_FASTCHARGE_ENABLED].GetBit(BIT_FASTCHARGE_ENABLED);
                }

                conf.DeviceTerminal.KeypadEnabled = data[aIndex + IDX_KEYPAD_ENABLED].GetBit(BIT_KEYPAD_ENABLED);
                conf.DeviceTerminal.LCDEnabled = data[aIndex + IDX_LCD_ENABLED].GetBit(BIT_LCD_ENABLED);
                conf.DeviceTerminal.LCDAuto = data[aIndex + IDX_LCD_AUTO].GetBit(BIT_LCD_AUTO);
                conf.DeviceTerminal.ShowMinMaxWhenLCDAuto = data[aIndex + IDX_MIN_MAX_SHOW_WHEN_LCD_AUTO].GetBit(BIT_MIN_MAX_SHOW_WHEN_LCD_AUTO);
                conf.DeviceTerminal.SwitchOnDeviceByButton = data[aIndex + IDX_SWITCH_DEVICE_ON_BY_BUTTON].GetBit(BIT_SWITCH_DEVICE_ON_BY_BUTTON);
                conf.DeviceTerminal.SwitchOffDeviceByButton = data[aIndex + IDX_SWITCH_DEVICE_OFF_BY_BUTTON].GetBit(BIT_SWITCH_DEVICE_OFF_BY_BUTTON);
                conf.DeviceTerminal.MinMaxResetByButton = data[aIndex + IDX_MIN_MAX_RESET_BY_BUTTON].GetBit(BIT_MIN_MAX_RESET_BY_BUTTON);

                // Both calls take byte 67 with different masks, as described at IDX_LCD_ACTIVITY.
                DecodeLCDActivity(data[aIndex + IDX_LCD_ACTIVITY] & 0x07);
                DecodeLCDIntensity(data[aIndex + IDX_LCD_ACTIVITY] & 0x18);

                // Screens are appended to the existing ScreenPreferences list, which is not
                // cleared here.
                DecodeDeviceScreenSettings(aIndex);

                DecodeRecordSettings(aIndex);

                //TimeZone
                if (data[aIndex + IDX_TIME_ZONE] == 0x80)
                {
                    conf.TimeZone.Enabled = false;
                }
                else
                {
                    conf.TimeZone.Enabled = true;
                }

                // The raw byte is stored even when 0x80 marks the zone disabled, so DataValue then
                // holds 0x80.
                conf.TimeZone.DataValue = (byte)data[aIndex + IDX_TIME_ZONE];

                conf.RS232ModemCommSpeed = RS232ModemCommSpeedEnum.B115200; //default
                // An undefined speed byte keeps the B115200 default.
                if (Enum.IsDefined(typeof(RS232ModemCommSpeedEnum), (int)data[aIndex + IDX_RS232_MODEM_COMM_SPEED]))
                {
                    conf.RS232ModemCommSpeed = (RS232ModemCommSpeedEnum)data[aIndex + IDX_RS232_MODEM_COMM_SPEED];
                }

                {
                    // Example: byte 0x35 gives refresh value 5 from the low nibble and CO2 value 3
                    // from the high nibble. Each is kept only when its IsDefined check passes;
                    // otherwise Interval30 or Interval60 stays.
                    byte tMRIValue = (byte)(data[aIndex + IDX_MEASUREMENT_INTERVALS_SETTING] & 0x0F);

                    conf.MeasurementRefreshInterval = MeasurementRefreshIntervalEnum.Interval30; //default
                    if (Enum.IsDefined(typeof(MeasurementRefreshIntervalEnum), (int)tMRIValue))
                    {
                        conf.MeasurementRefreshInterval = (MeasurementRefreshIntervalEnum)tMRIValue;
                    }
                }

                {
                    byte tPressureValue = (byte)((data[aIndex + IDX_MEASUREMENT_INTERVALS_SETTING] & 0xF0) >> 4);

                    conf.CO2MeasurementInterval = CO2MeasurementIntervalEnum.Interval60; //default
                    if (Enum.IsDefined(typeof(MeasurementRefreshIntervalEnum), (int)tPressureValue))
                    {
                        conf.CO2MeasurementInterval = (CO2MeasurementIntervalEnum)tPressureValue;
                    }
                }


                //Battery
                conf.BatteryReplacedTime = DateTimeConverts.BytesToDateTime(data, aIndex + IDX_BATTERY_CHANGE_DATE);
                // Needs AcousticSignalingIncluded and SignalOUTIncluded from the factory section.
                DecodeGlobalAlarmSettings(aIndex);
                int batt = data[aIndex + IDX_BATTERY_MODEL];
                // Only the low nibble encodes the battery type; an undefined value falls back to
                // LiSOCl2.
                batt &= 0x000F;
                if (Enum.IsDefined(typeof(BatteryTypeEnum), batt))
                {
                    conf.BatteryType = (BatteryTypeEnum)batt;
                }
                else
                {
                    conf.BatteryType = BatteryTypeEnum.LiSOCl2;
                }

                //SpecialServiceCommLogDM:
                conf.SpecialServiceRecords.CommLogDeviceModem = SpecialServiceRecordsCommLogEnum.Disabled;
                // Communication logging: bit 0 turns it on, and bit 2 (All) wins over bit 1
                // (ErrorsOnly); bit 0 with neither level bit leaves Disabled. Examples: 0x05 gives
                // All, 0x03 ErrorsOnly, and 0x02 Disabled.
                if (data[aIndex + IDX_SPECIAL_SERVICE].GetBit(BIT_SPECIAL_SERVICE_COMM_LOG_ENABLED))
                {
                    if (data[aIndex + IDX_SPECIAL_SERVICE].GetBit(BIT_SPECIAL_SERVICE_COMM_LOG_ALL))
                    {
                        conf.SpecialServiceRecords.CommLogDeviceModem = SpecialServiceRecordsCommLogEnum.All;
                    }
                    else
                    {
                        if (data[aIndex + IDX_SPECIAL_SERVICE].GetBit(BIT_SPECIAL_SERVICE_COMM_LOG_ERRORS_ONLY))
                        {
                            conf.SpecialServiceRecords.CommLogDeviceModem = SpecialServiceRecordsCommLogEnum.ErrorsOnly;
                        }
                    }
                }

                conf.SpecialServiceRecords.SMSLog = data[aIndex + IDX_SPECIAL_SERVICE].GetBit(BIT_SPECIAL_SERVICE_SMS_LOG);
                conf.SpecialServiceRecords.AuditTrail = data[aIndex + IDX_SPECIAL_SERVICE].GetBit(BIT_SPECIAL_SERVICE_AUDIT_TRAIL);

                // Hex text of the 7 configuration-ID bytes; EncodeSectionGlobal refreshes the same
                // property after writing a new ID.
                conf.ConfIdHexaStr = data.ByteArrayToString(aIndex + IDX_CONF_ID, LEN_CONF_ID);
            }
            catch (Exception aExc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, "DecodeSectionGlobalConfiguration"), aExc));
                aErrorSummary.AddError(ConfigurationBuilderULoggerErrorEnum.globalUnexpectedDecodeError);
            }
        }

        /// <summary>
        /// Sets InputNumber 1-4 from the numbered binary, counter and event types; other types
        /// leave InputNumber unchanged.
        /// </summary>
        private void SetBinAndCntChannelInputNumber(ChannelULogger aChan)
        {
            switch (aChan.Type)
            {
                case ChannelTypeEnum.Binary1:
                case ChannelTypeEnum.Counter1:
                case ChannelTypeEnum.Event1:
                    aChan.InputNumber = 1;
                    break;
                case ChannelTypeEnum.Binary2:
                case ChannelTypeEnum.Counter2:
                case ChannelTypeEnum.Event2:
                    aChan.InputNumber = 2;
                    break;
                case ChannelTypeEnum.Binary3:
                case ChannelTypeEnum.Counter3:
                case ChannelTypeEnum.Event3:
                    aChan.InputNumber = 3;
                    break;
                case ChannelTypeEnum.Binary4:
                case ChannelTypeEnum.Counter4:
                case ChannelTypeEnum.Event4:
                    aChan.InputNumber = 4;
                    break;
            }
        }

        /// <summary>
        /// Checks the four 0x100-byte channel sections. Each holds two channels, with its CRC in
        /// the last two bytes, which are also the last bytes of the second channel's block. Each
        /// failure becomes a separate error item naming section 0-3; section 2, for example, covers
        /// channel slots 4 and 5 from image offset 768 + 0x200 = 1280.
        /// </summary>
        private void ValidateChannelsSectionsCRC(ConfigurationBuilderULoggerError aErrorSummary)
        {
            int aChanStartIndex = confStartIndex + IDX_FLASH_AREA_CHANNELS;
            int aSectionIndex = 0;

            for (int iSection = 0; iSection < 4; iSection++)
            {
                aSectionIndex = aChanStartIndex + iSection * 0x100;

                if (ValidateCRC(data, aSectionIndex, CRC_BLOCK_SIZE_COMMON) == false)
                {
                    aErrorSummary.Add(new ConfigurationBuilderULoggerErrorItem(ConfigurationBuilderULoggerErrorEnum.channelSectionCRCDecodeError, "", String.Format("CRC error in channel section {0}", iSection)));
                    string aSource = String.Format("ValidateChannelsSectionsCRC(section_id {0})", iSection);
                    OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, aSource), null));
                }
            }
        }

        /// <summary>
        /// Builds conf.Channels from the eight slots. A slot is used only when its factory-area
        /// type byte is a defined ChannelTypeEnum value other than None. Skipped slots leave gaps,
        /// so Number (slot + 1) is not the list position. One try covers all slots, so an exception
        /// keeps the channels already added and drops the rest.
        /// </summary>
        private void DecodeSectionChannelConfiguration(ConfigurationBuilderULoggerError aErrorSummary)
        {
            // CRC failures are only recorded; the channels are still decoded from the same bytes.
            ValidateChannelsSectionsCRC(aErrorSummary);

            try
            {
                int aIndex = confStartIndex;
                int aChanStartIndex = confStartIndex + IDX_FLASH_AREA_CHANNELS;
                int aChanAdjustStartIndex = confStartIndex + IDX_FLASH_AREA_ADMIN;
                ChannelULogger aChan = null;

                int aAdjsOffset = 0;
                int aAdjsAdminOffset = 0;
                int aChanOffset = 0;  // cislo kanalu * 128
                int aOptionsOffset = 0;

                for (int chanIdx = 0; chanIdx < CHANNELS_COUNT_MAX; chanIdx++)
                {
                    aChan = new ChannelULogger(conf);
                    // Example: slot 3 gives block offset 0x180 inside the channel area and options
                    // offset 12 in the factory options table.
                    aChanOffset = 0x80 * chanIdx;
                    aOptionsOffset = IDX_CHAN_OPTIONS_OFFSET * chanIdx;

                    if (Enum.IsDefined(typeof(ChannelTypeEnum), (int)data[aIndex + IDX_CHAN_TYPE + chanIdx]))
                    {
                        if ((ChannelTypeEnum)data[aIndex + IDX_CHAN_TYPE + chanIdx] != ChannelTypeEnum.None)
                        {
                            aChan.Type = (ChannelTypeEnum)data[aIndex + IDX_CHAN_TYPE + chanIdx];
                            aChan.Number = (byte)(chanIdx + 1);

                            // Settings byte 0 of the channel block: bit 0 measuring, bit 1
                            // recording, bit 2 user calibration, bit 3 counter overflow error, bit
                            // 4 binary input type.
                            aChan.Measuring = data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].GetBit(BIT_CHAN_SETTINGS_MEASURING);
                            aChan.Recording = data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].GetBit(BIT_CHAN_SETTINGS_RECORDING);
                            aChan.CounterOverflowErrorEnabled = data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].GetBit(BIT_CHAN_SETTINGS_COUNTER_OVERFLOW_ERROR_ENABLED);

                            // The description is 16 bytes at offset 16, giving at most 15
                            // characters; the unit is the 8-byte field at 64.
                            aChan.Description = DecodeULoggerString(data, aChanStartIndex + IDX_CHAN_DESCRIPTION + aChanOffset, LEN_CHAN_DESCRIPTION);
                            // Only the low two bits count, so decimals range from 0 to 3.
                            aChan.Decimals = (byte)(data[aChanStartIndex + IDX_CHAN_DECIMALS + aChanOffset] & 0x03);
                            aChan.PhysicalUnit = DecodePhysicalUnit(data, aChanStartIndex + IDX_CHAN_PHYSICAL_UNIT + aChanOffset);

                            aChan.DecimalsAndPhysicalUnitAvailable = data[aIndex + IDX_CHAN_OPTIONS + aOptionsOffset].GetBit(BIT_CHAN_OPTIONS_DECIMALS_AND_PHYSICAL_UNIT_EDITABLE);

                            // Two 4-bit source channel references packed into the factory options
                            // byte at 83 + 4 * slot, low nibble first.
                            aChan.ComputedSource[0] = (byte)(data[aIndex + IDX_CHAN_OPTIONS_COMPUTED_SOURCE_GLOBAL + aOptionsOffset] & 0x0F);
                            aChan.ComputedSource[1] = (byte)((data[aIndex + IDX_CHAN_OPTIONS_COMPUTED_SOURCE_GLOBAL + aOptionsOffset] & 0xF0) >> 4);

                            if (aChan.Type == ChannelTypeEnum.ThermalComp || aChan.Type == ChannelTypeEnum.TypeK || aChan.Type == ChannelTypeEnum.TypeT || aChan.Type == ChannelTypeEnum.TypeJ)
                            {
                                byte iThermocoupleType = data[aChanStartIndex + IDX_CHAN_OPTIONS_THERMOCOUPLE_TYPE + aChanOffset];
                                // Thermocouple type bytes above 6 fall back to 0.
                                if (iThermocoupleType > 6)
                                {
                                    iThermocoupleType = 0;
                                }
                                aChan.ThermocoupleType = iThermocoupleType;
                            }

                            // Computed and dewpoint channels reuse the user-calibration float
                            // slots as coefficients A, B and C (offsets 32, 36 and 40). They take
                            // their two source channels from the nibbles of byte 78 and the
                            // formula from byte 77, and user calibration is switched off for them.
                            if ((aChan.Type == ChannelTypeEnum.Computed) || (aChan.Type == ChannelTypeEnum.Dewpoint))
                            {
                                aChan.UserCalibrationAvailable = false;
                                aChan.UserCalibration.Enabled = false;

                                //Recalculation - Koeficienty
                                aChan.Recalculation.Enabled = true;
                                aChan.Recalculation.KoeficientA = BitConverter.ToSingle(data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_A_SOURCE + aChanOffset);
                                aChan.Recalculation.KoeficientB = BitConverter.ToSingle(data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_B_SOURCE + aChanOffset);
                                aChan.Recalculation.KoeficientC = BitConverter.ToSingle(data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_A_TARGET + aChanOffset);
                                aChan.Recalculation.ChannelX = (byte)(data[aChanStartIndex + IDX_CHAN_OPTIONS_COMPUTED_SOURCE + aChanOffset] & 0x0F);
                                aChan.Recalculation.ChannelY = (byte)((data[aChanStartIndex + IDX_CHAN_OPTIONS_COMPUTED_SOURCE + aChanOffset] & 0xF0) >> 4);
                                aChan.Recalculation.Formula = data[aChanStartIndex + IDX_CHAN_OPTIONS_COMPUTED_FORMULA + aChanOffset];
                            }
                            else
                            {
                                // Other channel types read whether user calibration is offered
                                // from the factory options byte, then read the two-point
                                // calibration floats (A/B source and target) at 32 to 44.
                                aChan.UserCalibrationAvailable = data[aIndex + IDX_CHAN_OPTIONS + aOptionsOffset].GetBit(BIT_CHAN_OPTIONS_USER_CALIBRATION_AVAILABLE);
                                aChan.UserCalibration.Enabled = data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].GetBit(BIT_CHAN_SETTINGS_USER_CALIBRATION_ENABLED);
                                aChan.UserCalibration.PointASource = BitConverter.ToSingle(data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_A_SOURCE + aChanOffset);
                                aChan.UserCalibration.PointBSource = BitConverter.ToSingle(data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_B_SOURCE + aChanOffset);
                                aChan.UserCalibration.PointATarget = BitConverter.ToSingle(data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_A_TARGET + aChanOffset);
                                aChan.UserCalibration.PointBTarget = BitConverter.ToSingle(data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_B_TARGET + aChanOffset);
                            }

                            // Binary and counter channels also read the input number, the on/off
                            // texts and the LCD symbol. With a MUX fitted, the input type is fixed
                            // to ByLevel and the stored bit is ignored.
                            if (aChan.IsBinar || aChan.IsCounter)
                            {
                                // The input number follows the numbered type; Counter3, for
                                // example, gives 3.
                                SetBinAndCntChannelInputNumber(aChan);

                                if (conf.MUXIncluded)
                                {
                                    aChan.BinaryInputType = BinaryInputTypeEnum.ByLevel;
                                }
                                else
                                {
                                    aChan.BinaryInputType = data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].GetBit(BIT_CHAN_BINARY_INPUT_TYPE) ? BinaryInputTypeEnum.BySource : BinaryInputTypeEnum.ByLevel;
                                }

                                aChan.BinarDescriptionOn = DecodeULoggerString(data, aChanStartIndex + IDX_CHAN_BINAR_STATE_DESCRIPTION_ON + aChanOffset, LEN_CHAN_BINAR_STATE_DESCRIPTION);
                                aChan.BinarDescriptionOff = DecodeULoggerString(data, aChanStartIndex + IDX_CHAN_BINAR_STATE_DESCRIPTION_OFF + aChanOffset, LEN_CHAN_BINAR_STATE_DESCRIPTION);
                                // Undefined symbol bytes fall back to ON_OFF.
                                aChan.BinarSymbol = Enum.IsDefined(typeof(BinarSymbolEnum), (int)data[aChanStartIndex + IDX_CHAN_BINAR_LCD_SYMBOL + aChanOffset]) ? (BinarSymbolEnum)data[aChanStartIndex + IDX_CHAN_BINAR_LCD_SYMBOL + aChanOffset] : BinarSymbolEnum.ON_OFF;
                            }

                            // Must follow the Type and Measuring assignments above, because
                            // DecodeChannelAlarms reads both.
                            DecodeChannelAlarms(chanIdx, aChanOffset, aChan, aErrorSummary);

                            DecodeCableCorrection(aChanStartIndex, aChanOffset, aChan);

                            //Service Adjustment
                            aAdjsOffset = chanIdx * LEN_CHAN_SERVICE_ADJUSTMENT_POINTS_SETTING;
                            // Points take 16 bytes per slot from the admin-area start; constants
                            // take 8 bytes per slot from admin + 128. Example: slot 2 reads its
                            // points at admin + 32 and K/Q at admin + 144 and 148.
                            aAdjsAdminOffset = chanIdx * LEN_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANTS + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT;

                            aChan.ServiceAdjustment.PointAValue = BitConverter.ToSingle(data, aChanAdjustStartIndex + aAdjsOffset + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_VALUE);
                            aChan.ServiceAdjustment.PointBValue = BitConverter.ToSingle(data, aChanAdjustStartIndex + aAdjsOffset + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_VALUE);
                            aChan.ServiceAdjustment.PointAADC = BitConverter.ToSingle(data, aChanAdjustStartIndex + aAdjsOffset + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_ADC);
                            aChan.ServiceAdjustment.PointBADC = BitConverter.ToSingle(data, aChanAdjustStartIndex + aAdjsOffset + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_ADC);
                            aChan.ServiceAdjustment.CalibConstK = BitConverter.ToSingle(data, aChanAdjustStartIndex + aAdjsAdminOffset + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_K);
                            aChan.ServiceAdjustment.CalibConstQ = BitConverter.ToSingle(data, aChanAdjustStartIndex + aAdjsAdminOffset + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_Q);

                            // A channel is added only after all of its fields have been decoded,
                            // so a failure partway through a channel leaves that channel out.
                            conf.Channels.Add(aChan);
                        }
                    }
                }
            }
            catch (Exception aExc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, "DecodeSectionChannelConfiguration"), aExc));
                aErrorSummary.AddError(ConfigurationBuilderULoggerErrorEnum.channelUnexpectedDecodeError);
            }
        }

        /// <summary>
        /// Decodes the SMS and data-sending settings from three places: the modem area at 0xA00
        /// (aIndex), the global area (aIndex_d) for flag bytes, phone numbers and bitmaps, and the
        /// software area at 0xD00 (aIndex_e) for aliases and notes. Recipients are decoded first,
        /// because the bitmaps later in this method and DecodeChannelAlarms afterwards look them up
        /// by ID. Firmware-dependent branches need conf.Firmware set beforehand.
        /// </summary>
        private void DecodeSectionModemConfiguration(ConfigurationBuilderULoggerError aErrorSummary)
        {
            int aIndex = confStartIndex + IDX_FLASH_AREA_MODEM;

            if (ValidateCRC(data, aIndex, CRC_BLOCK_SIZE_COMMON) == false)
            {
                aErrorSummary.AddError(ConfigurationBuilderULoggerErrorEnum.modemCRCDecodeError);
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, "DecodeSectionModemConfiguration"), null));
            }

            try
            {
                int aIndex_e = confStartIndex + IDX_FLASH_AREA_SOFTWARE;
                int aIndex_d = confStartIndex + IDX_FLASH_AREA_GLOBAL; // preneseno z global settings

                // SIM use is read only when IsFwLess96 is false. SMS support is assumed for
                // firmware below 120; from 120 on, bit 5 set means SMS is not supported.
                conf.Modem.UseSIM = !conf.IsFwLess96 && data[aIndex_d + IDX_MODEM_GLOBAL].GetBit(BIT_MODEM_USE_SIM);
                conf.Modem.SupportSMS = conf.IsFwLess120 || !data[aIndex_d + IDX_MODEM_GLOBAL].GetBit(BIT_MODEM_UNSUPPORT_SMS);

                string iPin = StringHelper.GetTerminatedString(data, (aIndex + IDX_MODEM_PIN), LEN_MODEM_PIN, 0xFF).TrimEnd(new char[] { '\0' });
                // A PIN that is empty or contains anything other than digits becomes 0000.
                conf.Modem.SIMPin = System.Text.RegularExpressions.Regex.IsMatch(iPin, @"^\d+$") ? iPin : "0000";

                // SMS uzivatele
                conf.Modem.SMSAliasMode = SMSAliasModeEnum.None;

                // nove prvky
                MsgRecipient tNewRecipient = null;

                for (byte tRecipID = 0; tRecipID < CONST_SMS_USER_MAX_COUNT; tRecipID++)
                {
                    // inicializuj prvek a priprav ke cteni
                    tNewRecipient = new MsgRecipient(conf, MsgSendingType.SMS);
                    tNewRecipient.ID = tRecipID;
                    // Slot ID reads its phone at global + 96 + 18 * ID, its alias at software + 24
                    // * ID and its note at software + 96 + 24 * ID; slot 2, for example, reads its
                    // phone at global + 132.
                    tNewRecipient.Address = StringHelper.GetTerminatedString(data, aIndex_d + IDX_MODEM_SMS_USER_PHONE_NUMBER + (tRecipID * 18), 18, 0xFF).Trim(new[] { '\0' });
                    tNewRecipient.Alias = StringHelper.GetTerminatedString(data, aIndex_e + IDX_MODEM_SMS_USER_ALIAS + (tRecipID * 24), 24, 0xFF).Trim(new[] { '\0' });
                    tNewRecipient.Note = StringHelper.GetTerminatedString(data, aIndex_e + IDX_MODEM_SMS_USER_NOTE + (tRecipID * 24), 24, 0xFF).Trim(new[] { '\0' });
                    // The enabled flag is bit ID of global byte 95.
                    tNewRecipient.Enabled = data[aIndex_d + IDX_MODEM_SMS_USER_ENABLED].GetBit(tRecipID);

                    // pridej prvek pouze pokud nema prazdne telefonni cislo
                    if (!string.IsNullOrEmpty(tNewRecipient.Address))
                    {
                        // Only slots with a phone number become recipients, so later lookups by ID
                        // return null for empty slots and their bitmap bits are ignored.
                        conf.Modem.SMSRecipients.Add(tNewRecipient);
                    }
                }


                //AlarmSMSRepeating
                conf.Modem.AlarmSMSRepeating = data[aIndex_d + IDX_MODEM_GLOBAL].GetBit(BIT_MODEM_ALARM_SMS_REPEATING_ENABLED);

                //AlarmSMSRepeatingInterval
                byte iV = data[(aIndex + IDX_MODEM_ALARM_SMS_REPEATING_INTEVAL)];
                // Intervals above 8 are clamped to 8.
                conf.Modem.AlarmSMSRepeatingInterval = (iV > 8) ? (byte)8 : iV;

                //SMSSendingLimit*
                DecodeModemSMSLimits(aIndex);

                // naplneni pameti
                conf.Modem.MemoryLimitAlarmSMSRecipients.SendOnExpirationIsUsed = false;
                conf.Modem.MemoryLimitAlarmSMSRecipients.MessageOnBeginning = string.Empty;
                conf.Modem.MemoryLimitAlarmSMSRecipients.MessageOnExpiration = string.Empty;

                // chyby systemu
                conf.Modem.SystemAlarmSMSRecipients.SendOnExpirationIsUsed = true;
                conf.Modem.SystemAlarmSMSRecipients.MessageOnBeginning = string.Empty;
                conf.Modem.SystemAlarmSMSRecipients.MessageOnExpiration = string.Empty;

                // KeepAliveSMS
                conf.Modem.KeepAliveSMS.Recipients.SendOnExpirationIsUsed = false;
                conf.Modem.KeepAliveSMS.Recipients.MessageOnBeginning = string.Empty;
                conf.Modem.KeepAliveSMS.Recipients.MessageOnExpiration = string.Empty;

                {
                    // cteni denni casoveho intervalu
                    Int32 tDailyTime = (Int32)BitConverter.ToUInt32(data, aIndex + IDX_MODEM_KEEP_ALIVE_SMS_DAY_TIME);
                    // UInt32 seconds cast to int; values of 2^31 and above turn negative and are
                    // replaced by zero.
                    conf.Modem.KeepAliveSMS.DayTime = new TimeSpan(0, 0, tDailyTime);
                    if (conf.Modem.KeepAliveSMS.DayTime.TotalMilliseconds < 0)
                    {
                        conf.Modem.KeepAliveSMS.DayTime = new TimeSpan(0, 0, 0);
                    }
                }

                // odesilani denni spravy pri napajeni
                conf.Modem.KeepAliveSMS.SettingsWithExternalPower.Enabled = data[aIndex_d + IDX_MODEM_GLOBAL].GetBit(BIT_MODEM_KEEP_ALIVE_SMS_EXT_POWER_ENABLED);

                {
                    byte tExtTemp = data[aIndex + IDX_MODEM_KEEP_ALIVE_SMS_EXT_POWER_INTERVAL];
                    // 0, 0x10 (16) and anything above 20 fall back to 8, so 12 stays 12 and 16
                    // becomes 8. The battery interval below follows the same rule.
                    switch (tExtTemp)
                    {
                        case 0x00:
                        case 0x10:
                            tExtTemp = 8;
                            break;

                        default:
                            if (tExtTemp > 20)
                            {
                                tExtTemp = 8;
                            }
                            break;
                    }

                    // cteni
                    conf.Modem.KeepAliveSMS.SettingsWithExternalPower.Interval = tExtTemp;
                }

                // odesilani denni spravy pri baterii
                conf.Modem.KeepAliveSMS.SettingsWithBattery.Enabled = data[aIndex_d + IDX_MODEM_GLOBAL].GetBit(BIT_MODEM_KEEP_ALIVE_SMS_BATTERY_ENABLED);

                {
                    byte tBattTemp = data[aIndex + IDX_MODEM_KEEP_ALIVE_SMS_BATTERY_INTERVAL];
                    switch (tBattTemp)
                    {
                        case 0x00:
                        case 0x10:
                            tBattTemp = 8;
                            break;

                        default:
                            if (tBattTemp > 20)
                            {
                                tBattTemp = 8;
                            }
                            break;
                    }

                    // cteni
                    conf.Modem.KeepAliveSMS.SettingsWithBattery.Interval = tBattTemp;
                }

                // preskenujeme a fieldy naplnime
                MsgRecipient aModemRecipient = null;
                // Bitmaps in the global area: byte 91 bits 0-3 for memory-limit alarms; byte 90
                // bits 0-3 for system-alarm start and bits 4-7 for its end; byte 94 bits 0-3 for
                // KeepAliveSMS.Machines and bits 4-7 for KeepAliveSMS.Recipients. Example: byte 94
                // = 0x21 adds ID 0 to Machines and ID 1 to Recipients.
                for (int iRecipCount = 0; iRecipCount < CONST_SMS_USER_MAX_COUNT; iRecipCount++)
                {
                    aModemRecipient = conf.Modem.SMSRecipients.FirstOrDefault(o => o.ID == iRecipCount);

                    if (aModemRecipient != null)
                    {
                        if (data[aIndex_d + IDX_MODEM_MEMORY_LIMIT_SMS_RECIPIENTS].GetBit(iRecipCount))
                        {
                            conf.Modem.MemoryLimitAlarmSMSRecipients.SendOnBeginning.Add(aModemRecipient);
                        }

                        if (data[aIndex_d + IDX_MODEM_SYSTEM_ALARM_SMS_RECIPIENTS].GetBit(iRecipCount))
                        {
                            conf.Modem.SystemAlarmSMSRecipients.SendOnBeginning.Add(aModemRecipient);
                        }

                        if (data[aIndex_d + IDX_MODEM_SYSTEM_ALARM_SMS_RECIPIENTS].GetBit(4 + iRecipCount))
                        {
                            conf.Modem.SystemAlarmSMSRecipients.SendOnExpiration.Add(aModemRecipient);
                        }

                        // zda-li je ID pritomne:
                        if (data[aIndex_d + IDX_MODEM_KEEP_ALIVE_SMS_RECIPIENTS].GetBit(iRecipCount))
                        {
                            conf.Modem.KeepAliveSMS.Machines.SendOnBeginning.Add(aModemRecipient);
                        }

                        // zda-li je ID pritomne:
                        if (data[aIndex_d + IDX_MODEM_KEEP_ALIVE_SMS_RECIPIENTS].GetBit(4 + iRecipCount))
                        {
                            conf.Modem.KeepAliveSMS.Recipients.SendOnBeginning.Add(aModemRecipient);
                        }
                    }
                }

                //Gprs
                conf.Modem.Gprs.SendingToMelvitiaCloud = data[aIndex + IDX_MODEM_JSON_SETTINGS].GetBit(BIT_MODEM_JSON_SENDING_TO_MELVITIA_CLOUD);
                conf.Modem.Gprs.GettingGeoLocation = data[aIndex + IDX_MODEM_JSON_SETTINGS].GetBit(BIT_MODEM_JSON_GETTING_GEO_LOCATION);
                conf.Modem.APN = StringHelper.GetTerminatedString(data, (aIndex + IDX_MODEM_APN), LEN_MODEM_APN, 0xFF).Trim(new char[] { '\0' });
                conf.Modem.Login = StringHelper.GetTerminatedString(data, (aIndex + IDX_MODEM_LOGIN), LEN_MODEM_LOGIN, 0xFF).Trim(new char[] { '\0' });
                conf.Modem.Password = StringHelper.GetTerminatedString(data, (aIndex + IDX_MODEM_PASSWORD), LEN_MODEM_PASSWORD, 0xFF).Trim(new char[] { '\0' });
                conf.Modem.Gprs.Enabled = data[aIndex + IDX_MODEM_JSON_SETTINGS].GetBit(BIT_MODEM_JSON_ENABLED);

                // The cloud-sending flag read above is cleared for firmware below 120 and whenever
                // the application-constants flag tested here is false.
                if (conf.IsFwLess120 || !((AppConsts)TurtleConsts.Instance).IsMelvitia)
                {
                    conf.Modem.Gprs.SendingToMelvitiaCloud = false;
                }

                // The URL reader is given both 0x00 and 0xFF as terminators; the other text fields
                // here get only 0xFF and then have zero characters trimmed.
                conf.Modem.Gprs.URL = StringHelper.GetTerminatedString(data, (aIndex + IDX_MODEM_JSON_URL), LEN_MODEM_JSON_URL, new byte[] { 0x00, 0xFF }).Trim(new char[] { '\0' });

                conf.Modem.Gprs.Key = StringHelper.GetTerminatedString(data, (aIndex + IDX_MODEM_JSON_KEY), LEN_MODEM_JSON_KEY, 0xFF).Trim(new char[] { '\0' });

                // cteni denni doby odeslani
                {
                    // The daily send time is in seconds since midnight at modem offset 20, with
                    // the same negative-to-zero fallback.
                    Int32 tDailyTime = (Int32)BitConverter.ToUInt32(data, aIndex + IDX_MODEM_JSON_DAY_TIME);
                    conf.Modem.Gprs.DayTime = new TimeSpan(0, 0, tDailyTime);
                    if (conf.Modem.Gprs.DayTime.TotalMilliseconds < 0)
                    {
                        conf.Modem.Gprs.DayTime = new TimeSpan(0, 0, 0);
                    }
                }

                // cteni verze JSON
                byte tJSONVersion = data[aIndex + IDX_MODEM_JSON_VERSION];

                // Firmware below 102 always uses the default JSON version. Newer firmware keeps
                // the stored byte unless it exceeds the Json maximum-version constant tested here
                // while cloud sending is off or ModemVer is in the 2G modem list; then the default
                // is used as well.
                if (conf.IsFwLess102)
                {
                    tJSONVersion = Json.DEFAULT_VALUE_JSON_VERSION;
                }
                // min. fw 1.0.3
                else if (tJSONVersion > Json.MAX_NONCOMETCLDSENDING_JSON_VERSION)
                {
                    if (!conf.Modem.Gprs.SendingToMelvitiaCloud || ConfigurationULogger.MODEM_VER_M66_2G.Contains(conf.ModemVer))
                    {
                        tJSONVersion = Json.DEFAULT_VALUE_JSON_VERSION;
                    }
                }

                conf.Modem.Gprs.JSONVersion = tJSONVersion;
                // The ICCID version starts at its default and is replaced by the stored byte only
                // from firmware 2.0.0.
                conf.Modem.Gprs.JSONICCIDVer = Json.DEFAULT_VALUE_JSON_ICCID_VER;

                //Version od FW2.0.0
                if (!conf.IsFwLess2_0_0)
                {
                    conf.Modem.Gprs.JSONICCIDVer = data[aIndex + IDX_MODEM_JSON_ICCID_VERSION];
                }

                // vychozi hodnoty
                ushort tDayLimit = BitConverter.ToUInt16(data, aIndex + IDX_MODEM_JSON_DAY_LIMIT_IN_POWER);
                // Zero means no daily limit, and the value shown is then 1000; a stored 250, for
                // example, gives an enabled limit of 250.
                conf.Modem.Gprs.SettingsOfPowerMode.DayLimit = (tDayLimit != 0) ? tDayLimit : (ushort)1000;
                conf.Modem.Gprs.SettingsOfPowerMode.DayLimitEnabled = (tDayLimit != 0);
                tDayLimit = BitConverter.ToUInt16(data, aIndex + IDX_MODEM_JSON_DAY_LIMIT_IN_BATT);
                conf.Modem.Gprs.SettingsOfBatteryMode.DayLimit = (tDayLimit != 0) ? tDayLimit : (ushort)1000;
                conf.Modem.Gprs.SettingsOfBatteryMode.DayLimitEnabled = (tDayLimit != 0);

                // External-power mode never uses a buffer, and EncodeSectionModemConfiguration
                // writes 1 for it.
                conf.Modem.Gprs.SettingsOfPowerMode.IsBufferUsed = false;
                conf.Modem.Gprs.SettingsOfPowerMode.BufferSize = 1;

                // cteni Interval (z power)
                byte tTempB = data[aIndex + IDX_MODEM_JSON_INTERVAL_IN_POWER];
                // Interval values of 0 or above 20 fall back to 1, and so does 16 when cloud
                // sending is on. EncodeSectionModemConfiguration writes 17 in place of 16 in that
                // same case.
                if ((tTempB == 0x00) ||
                    (conf.Modem.Gprs.SendingToMelvitiaCloud && (tTempB == 16)) ||
                    (tTempB > 20))
                {
                    tTempB = 1;
                }
                conf.Modem.Gprs.SettingsOfPowerMode.Interval = tTempB;

                // cteni Sending Enabled (z bit flags)
                conf.Modem.Gprs.SettingsOfPowerMode.SendingEnabled = data[aIndex + IDX_MODEM_JSON_SETTINGS].GetBit(BIT_MODEM_JSON_SENDING_IN_POWER);

                // cteni SendingOnAlarm (z bit flags)
                conf.Modem.Gprs.SettingsOfPowerMode.SendingOnAlarm = data[aIndex + IDX_MODEM_JSON_SETTINGS].GetBit(BIT_MODEM_JSON_SENDING_ON_ALARM_IN_POWER);

                if (conf.IsFwLess96)
                {
                    // Before firmware 96 the battery buffer is not read; it is reported as unused
                    // with size 1.
                    conf.Modem.Gprs.SettingsOfBatteryMode.IsBufferUsed = false;
                    conf.Modem.Gprs.SettingsOfBatteryMode.BufferSize = 1;
                }
                else
                {
                    // cteni IsBufferUsed
                    byte tBufferSize = data[aIndex + IDX_MODEM_JSON_BUFFER_IN_BATT];
                    // Buffer size 0 or above 50 becomes 1, and 1 means no buffer. For example, 10
                    // gives a buffer of 10, while 0xFF gives 1 and IsBufferUsed false.
                    if (tBufferSize == 0 || tBufferSize > 50) tBufferSize = 1;
                    conf.Modem.Gprs.SettingsOfBatteryMode.IsBufferUsed = (tBufferSize != 1);
                    conf.Modem.Gprs.SettingsOfBatteryMode.BufferSize = tBufferSize;
                }

                // cteni Interval (z batt)
                byte tTempA = data[aIndex + IDX_MODEM_JSON_INTERVAL_IN_BATT];
                if ((tTempA == 0x00) ||
                    (conf.Modem.Gprs.SendingToMelvitiaCloud && (tTempA == 16)) ||
                    (tTempA > 20))
                {
                    tTempA = 1;
                }
                conf.Modem.Gprs.SettingsOfBatteryMode.Interval = tTempA;

                // cteni Sending Enabled (z bit flags)
                conf.Modem.Gprs.SettingsOfBatteryMode.SendingEnabled = data[aIndex + IDX_MODEM_JSON_SETTINGS].GetBit(BIT_MODEM_JSON_SENDING_IN_BATT);

                // cteni SendingOnAlarm (z bit flags)
                conf.Modem.Gprs.SettingsOfBatteryMode.SendingOnAlarm = data[aIndex + IDX_MODEM_JSON_SETTINGS].GetBit(BIT_MODEM_JSON_SENDING_ON_ALARM_IN_BATT);

                // cteni RemoveNotSentMessageFlagEnabled
                bool tRemoveIfNotSentFlagEnabled = data[aIndex + IDX_MODEM_JSON_SETTINGS].GetBit(BIT_MODEM_JSON_REMOVE_NOT_SENT_MESSAGE);

                // Must come after both buffer settings are known. Removing unsent messages is
                // allowed only when neither mode uses a buffer, and it is forced off below
                // firmware 102.
                if (conf.IsFwLess102)
                {
                    conf.Modem.Gprs.RemoveNotSentMessage = false;
                }
                // min. fw 1.0.3
                else
                {
                    // remove flag je platny jen po bufferu 1
                    conf.Modem.Gprs.RemoveNotSentMessage = tRemoveIfNotSentFlagEnabled &&
                        !conf.Modem.Gprs.SettingsOfPowerMode.IsBufferUsed &&
                        !conf.Modem.Gprs.SettingsOfBatteryMode.IsBufferUsed;
                }

                // remote conf
                if (conf.FwSupportsRemoteConf)
                {
                    // Only bit 1 is read back; encoding sets bits 0 and 1 to the same value.
                    conf.Modem.Gprs.RemoteConfEnabled = data[aIndex + IDX_MODEM_JSON_REMCONFFLAG].GetBit(BIT_MODEM_REMCONFFLAG_1);
                }
                else
                {
                    conf.Modem.Gprs.RemoteConfEnabled = false;
                }
            }
            catch (Exception aExc)
            {
                OnLogMessageEvent(this, new LogMessageEventArgs(ServiceUtils.LogTypeEnum.ErrorOutputMessage, String.Format(Melvitia.Configuration.Builder.Resources.StrLocal.LogMessageUL, "DecodeSectionModemConfiguration"), aExc));
                aErrorSummary.AddError(ConfigurationBuilderULoggerErrorEnum.modemUnexpectedDecodeError);
            }
        }

        /// <summary>
        /// Decodes CO2 monitor bytes 176-189 of the global area; Decode calls it only for DevKind
        /// 0x80, after the other sections. It has no try/catch of its own, so an exception here
        /// leaves Decode. Byte 179 equal to 0x7F means the time restriction is off, but its bits
        /// are still unpacked into DailyTime and DaysOfWeek.
        /// </summary>
        private void DecodeSectionCO2Monitor(ConfigurationBuilderULoggerError errSum)
        {
            //od ver 3.3.2:
            //B176: LCD interval pro cteni CO2
            //B177: CO2 limit 1
            //B178: CO2 limit 2
            //B179: intervalove omezeni
            //B180~183: (uint32) cas zapnuti od pulnoci
            //B184~187: (uint32) cas vypnuti od pulnoci
            //B188~189: (uint16) Prodleva mezi akustickými upozorněními [s]
            //B190~191: CRC16

            int aIndex = confStartIndex + IDX_FLASH_AREA_GLOBAL;

            //B176: LCD interval pro cteni CO2
            conf.CMonInt = data[aIndex + IDX_CMMON_INT];

            //B177: CO2 limit 1 (v ppm)
            conf.CMonBpNAl1 = data[aIndex + IDX_CMMON_BP_NAL1];

            //B178: CO2 limit 2 (v ppm)
            conf.CMonBpNAl2 = data[aIndex + IDX_CMMON_BP_NAL2];

            //B179: intervalove omezeni
            conf.CMonTimeRest.Enabled = (data[aIndex + IDX_CMMON_REST] != 0x7F);
            // Same bit layout as the alarm time-restriction byte: bit 7 is the daily flag, bits
            // 0-6 are Monday to Sunday.
            conf.CMonTimeRest.DailyTime = data[aIndex + IDX_CMMON_REST].GetBit(BIT_ALARM_TIME_RESTRICTION_DAILY_ENABLED);

            conf.CMonTimeRest.DaysOfWeek = WeekDaysEnum.None;
            if (data[aIndex + IDX_CMMON_REST].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_MONDAY))
            {
                conf.CMonTimeRest.DaysOfWeek |= WeekDaysEnum.Monday;
            }

            if (data[aIndex + IDX_CMMON_REST].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_TUESDAY))
            {
                conf.CMonTimeRest.DaysOfWeek |= WeekDaysEnum.Tuesday;
            }

            if (data[aIndex + IDX_CMMON_REST].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_WEDNESDAY))
            {
                conf.CMonTimeRest.DaysOfWeek |= WeekDaysEnum.Wednesday;
            }

            if (data[aIndex + IDX_CMMON_REST].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_THURSDAY))
            {
                conf.CMonTimeRest.DaysOfWeek |= WeekDaysEnum.Thurthday;
            }

            if (data[aIndex + IDX_CMMON_REST].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_FRIDAY))
            {
                conf.CMonTimeRest.DaysOfWeek |= WeekDaysEnum.Friday;
            }

            if (data[aIndex + IDX_CMMON_REST].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_SATURDAY))
            {
                conf.CMonTimeRest.DaysOfWeek |= WeekDaysEnum.Saturday;
            }

            if (data[aIndex + IDX_CMMON_REST].GetBit(BIT_ALARM_TIME_RESTRICTION_DAY_SUNDAY))
            {
                conf.CMonTimeRest.DaysOfWeek |= WeekDaysEnum.Sunday;
            }

            //B180~183: (uint32) cas zapnuti od pulnoci
            UInt32 iTimeInSeconds = BitConverter.ToUInt32(data, aIndex + IDX_CMMON_TIME_ON);
            // Seconds since midnight; 79200, for example, gives 22:00:00.
            conf.CMonTimeRest.DailyTimeFrom = new TimeSpan(0, 0, (int)iTimeInSeconds);

            //B184~187: (uint32) cas vypnuti od pulnoci
            iTimeInSeconds = BitConverter.ToUInt32(data, aIndex + IDX_CMMON_TIME_OFF);
            conf.CMonTimeRest.DailyTimeTo = new TimeSpan(0, 0, (int)iTimeInSeconds);

            //B188~189: (uint16) Prodleva mezi akustickými upozorněními [s]
            conf.CMonAudioRep = BitConverter.ToUInt16(data, aIndex + IDX_CMMON_AUIDO_REP);
        }

        /// <summary>
        /// Writes the admin security byte and the password hashes. Each password is hashed with
        /// SHA-1 over its Encoding.Default bytes, whose result depends on the runtime's default
        /// encoding, and the first 8 of the 20 hash bytes go into that user's slot. A null password
        /// leaves the slot unchanged. Disabling security or a user clears only enable bits, leaving
        /// stored hashes. Exceptions record securityUsersEncodeError.
        /// </summary>
        private void EncodeSecurityUsers(int aIndex)
        {
            try
            {
                data[aIndex + IDX_SECURITY].SetBit(BIT_SECURITY_ENABLED, conf.Security.Enabled);

                if (conf.Security.Enabled && (conf.Security.AdminPass != null))
                {
                    byte[] aPassHash = new SHA1CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(conf.Security.AdminPass));
                    Array.Copy(aPassHash, 0, data, aIndex + IDX_SECURITY_PASSWORD_ADMIN, 8);
                    // Bit 0 of the security byte is cleared whenever an admin hash is written.
                    data[aIndex + IDX_SECURITY].SetBit(BIT_SECURITY_BIT0, false);
                }

                if (conf.Security.Enabled)
                {
                    data[aIndex + IDX_SECURITY].SetBit(BIT_SECURITY_POWER_USER_ENABLED, conf.Security.IsPowerUser);
                    if (conf.Security.IsPowerUser && (conf.Security.PowerUserPass != null))
                    {
                        byte[] aPassHash = new SHA1CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(conf.Security.PowerUserPass));
                        Array.Copy(aPassHash, 0, data, aIndex + IDX_SECURITY_PASSWORD_POWER_USER, 8);
                    }

                    data[aIndex + IDX_SECURITY].SetBit(BIT_SECURITY_USER_LEVEL_2_ENABLED, conf.Security.IsUser2);
                    if (conf.Security.IsUser2 && (conf.Security.User2Pass != null))
                    {
                        byte[] aPassHash = new SHA1CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(conf.Security.User2Pass));
                        Array.Copy(aPassHash, 0, data, aIndex + IDX_SECURITY_PASSWORD_USER_LEVEL_2, 8);
                    }

                    data[aIndex + IDX_SECURITY].SetBit(BIT_SECURITY_USER_LEVEL_1_ENABLED, conf.Security.IsUser1);
                    if (conf.Security.IsUser1 && (conf.Security.User1Pass != null))
                    {
                        byte[] aPassHash = new SHA1CryptoServiceProvider().ComputeHash(Encoding.Default.GetBytes(conf.Security.User1Pass));
                        Array.Copy(aPassHash, 0, data, aIndex + IDX_SECURITY_PASSWORD_USER_LEVEL_1, 8);
                    }
                }
                else
                {
                    // With security off, all user-level enable bits are cleared together.
                    data[aIndex + IDX_SECURITY].SetBit(BIT_SECURITY_POWER_USER_ENABLED, false);
                    data[aIndex + IDX_SECURITY].SetBit(BIT_SECURITY_USER_LEVEL_2_ENABLED, false);
                    data[aIndex + IDX_SECURITY].SetBit(BIT_SECURITY_USER_LEVEL_1_ENABLED, false);
                }
            }
            catch
            {
                errSum.AddError(ConfigurationBuilderULoggerErrorEnum.securityUsersEncodeError);
            }
        }

        /// <summary>
        /// aIndex here is the absolute position of the first screen byte. Each screen becomes one
        /// byte: the low nibble is the top line (channel ID, or 8 for none) and the high nibble the
        /// bottom line (channel ID shifted left 4, 0x90 for time, 0x80 for none). Remaining slots
        /// up to four get 0x0F, where DecodeDeviceScreenSettings stops. Example: top channel 2 with
        /// time below gives 0x92.
        /// </summary>
        private void EncodeDeviceScreenSettings(int aIndex)
        {
            int cntr = aIndex;

            foreach (var item in conf.DeviceTerminal.ScreenPreferences)
            {
                // The byte is rebuilt from zero, so no bits of the previous screen remain before
                // the nibbles are added.
                data[cntr] = 0x00;

                if (item.LineTop.Mode == ScreenLineMode.Channel)
                {
                    data[cntr] += item.LineTop.ChannelID;
                }
                else
                {
                    data[cntr] += 0x08;
                }

                switch (item.LineBottom.Mode)
                {
                    case ScreenLineMode.Channel:
                        data[cntr] += (byte)(item.LineBottom.ChannelID << 4);
                        break;
                    case ScreenLineMode.Time:
                        data[cntr] += 0x90;
                        break;
                    default:
                        data[cntr] += 0x80;
                        break;
                }

                cntr++;
            }
            // posledny screen
            for (; cntr < aIndex + 4; cntr++)
            {
                data[cntr] = 0x0F;
            }
        }

        /// <summary>
        /// Sets the bits of the record byte at global offset 2 individually, so its other bits keep
        /// their previous values, then writes the interval and time-shift bytes.
        /// </summary>
        private void EncodeRecordSettings(int aIndex)
        {
            //Record write method
            data[aIndex + IDX_RECORD_SETTINGS].SetBit(BIT_RECORD_WRITE_METHOD, conf.RecordWriteMethod.Equals(RecordWriteMethodEnum.Memory));

            data[aIndex + IDX_RECORD_SETTINGS].SetBit(BIT_RECORD_WITH_INTERVAL, conf.RecordWithInterval);
            data[aIndex + IDX_RECORD_SETTINGS].SetBit(BIT_RECORD_TIME_IS_SHIFTED, conf.IsRecordTimeShifted);

            data[aIndex + IDX_RECORD_TIME_SHIFT] = conf.RecordTimeShift;

            //Konstantné
            data[aIndex + IDX_RECORD_SETTINGS].SetBit(BIT_RECORD_ALARM_CHANGES_AND_BINAR, true);

            //RecordType
            data[aIndex + IDX_RECORD_SETTINGS].SetBit(BIT_RECORD_TYPE, conf.RecordType.Equals(RecordTypeULoggerEnum.Long));

            // Average mode is stored only for interval recording of the Fast type; otherwise the
            // mode bit is cleared, matching the rule in DecodeRecordSettings.
            if (conf.RecordWithInterval && conf.RecordType.Equals(RecordTypeULoggerEnum.Fast))
            {
                data[aIndex + IDX_RECORD_SETTINGS].SetBit(BIT_RECORD_MODE, conf.RecordMode.Equals(RecordModeEnum.Average));
            }
            else
            {
                data[aIndex + IDX_RECORD_SETTINGS].SetBit(BIT_RECORD_MODE, false);
            }

            // Not range-checked here; DecodeRecordSettings replaces values above 19 with 3 on the
            // next read.
            data[aIndex + IDX_RECORD_INTERVAL] = (byte)conf.RecordInterval;
        }

        /// <summary>
        /// Writes the alarm fields of the global area bit by bit. A value that cannot be
        /// represented, such as a negative time window, throws inside Convert.ToUInt32, and
        /// EncodeSectionGlobal records that as globalSectionEncodeError.
        /// </summary>
        private void EncodeGlobalAlarmSettings(int aIndex)
        {
            //GeneralAlarmAcoustic

            data[aIndex + IDX_ALARM_SIGNALING_SETTING].SetBit(BIT_ALARM_SIGNALING_ACOUSTIC, conf.Alarms.GeneralAlarmAcoustic);
            data[aIndex + IDX_ALARM_SIGNALING_SETTING].SetBit(BIT_ALARM_SIGNALING_LED, conf.Alarms.GeneralAlarmLED);
            data[aIndex + IDX_ALARM_SIGNALING_SETTING].SetBit(BIT_ALARM_SIGNALING_SIGNAL_OUT, conf.Alarms.GeneralAlarmSignalOUT);
            data[aIndex + IDX_ALARM_SIGNALING_SETTING].SetBit(BIT_ALARM_SIGNALING_SIGNAL_OUT_INVERTED, conf.Alarms.GeneralAlarmSignalOUTInversion == SignalOUTActivityTypeEnum.Low);
            // 101 marks the memory-limit alarm as disabled, the same marker
            // DecodeGlobalAlarmSettings uses.
            data[aIndex + IDX_MEMORY_LIMIT] = conf.Alarms.AlarmMemoryLimitEnabled ? conf.Alarms.AlarmMemoryLimit : (byte)101;
            data[aIndex + IDX_ALARM_SIGNALING_SETTING].SetBit(BIT_ALARM_SIGNALING_MEMORY_LIMIT_ACOUSTIC, conf.Alarms.AlarmMemoryLimitAcoustic);
            data[aIndex + IDX_ALARM_SIGNALING_SETTING].SetBit(BIT_ALARM_SIGNALING_MEMORY_LIMIT_LED, conf.Alarms.AlarmMemoryLimitLED);
            data[aIndex + IDX_ALARM_SIGNALING_SETTING].SetBit(BIT_ALARM_SIGNALING_MEMORY_LIMIT_SIGNAL_OUT, conf.Alarms.AlarmMemoryLimitSignalOUT);

            //12 bajt - 00000001 - prvni bit 
            //bajt 12 - 00000010 - 2 bit
            //bajt 12 - 00000100 - 3 bit
            //bajt 12 - 00001000 - 4 bit
            //bajt 12 - 00010000 - 5 bit
            data[aIndex + IDX_ALARM_SYSTEM].SetBit(BIT_ALARM_SYSTEM_MEASUREMENT_ERROR, conf.Alarms.SystemAlarmMeasurementError);
            data[aIndex + IDX_ALARM_SYSTEM].SetBit(BIT_ALARM_SYSTEM_CONFIGURATION_ERROR, conf.Alarms.SystemAlarmConfigurationError);
            data[aIndex + IDX_ALARM_SYSTEM].SetBit(BIT_ALARM_SYSTEM_EXTERNAL_POWER_LOST, conf.Alarms.SystemAlarmExternalPowerLost);
            data[aIndex + IDX_ALARM_SYSTEM].SetBit(BIT_ALARM_SYSTEM_BATTERY_LOW, conf.Alarms.SystemAlarmBatteryLow);
            data[aIndex + IDX_ALARM_SYSTEM].SetBit(BIT_ALARM_SYSTEM_BATTERY_DISCHARGED, conf.Alarms.SystemAlarmBatteryDischarged);

            data[aIndex + IDX_ALARM_SYSTEM].SetBit(BIT_ALARM_SYSTEM_ACTION_ACOUSTIC, conf.Alarms.SystemAlarmActionAcoustic);
            data[aIndex + IDX_ALARM_SYSTEM].SetBit(BIT_ALARM_SYSTEM_ACTION_LCD, conf.Alarms.SystemAlarmActionLED);
            data[aIndex + IDX_ALARM_SYSTEM].SetBit(BIT_ALARM_SYSTEM_ACTION_SIGNAL_OUT, conf.Alarms.SystemAlarmActionSignalOUT);

            // SystemAlarmDelay is cast to ushort and written in BitConverter byte order at 60-61.
            byte[] xx = BitConverter.GetBytes((ushort)conf.Alarms.SystemAlarmDelay);
            Array.Copy(xx, 0, data, aIndex + IDX_ALARM_SYSTEM_DELAY, 2);

            data[aIndex + IDX_ALARM_PREFERENCES].SetBit(BIT_ALARM_MUTE_FROM_DEVICE, conf.Alarms.GeneralAlarmDeactivationFromDevice); /*(DEFAULT)*/
            data[aIndex + IDX_ALARM_PREFERENCES].SetBit(BIT_ALARM_MUTE_FROM_REMOTE, conf.Alarms.GeneralAlarmDeactivationFromRemote);
            data[aIndex + IDX_ALARM_PREFERENCES].SetBit(BIT_ALARM_MUTE_ACOUSTIC, conf.Alarms.GeneralAlarmDeactivationIsAppliedToAcoustic); /*(DEFAULT)*/
            data[aIndex + IDX_ALARM_PREFERENCES].SetBit(BIT_ALARM_MUTE_LED, conf.Alarms.GeneralAlarmDeactivationIsAppliedToLED);
            data[aIndex + IDX_ALARM_PREFERENCES].SetBit(BIT_ALARM_MUTE_SIGNAL_OUT, conf.Alarms.GeneralAlarmDeactivationIsAppliedToSignalOUT);

            data[aIndex + IDX_ALARM_PREFERENCES].SetBit(BIT_ALARM_LATCHED, conf.Alarms.LatchedAlarms);


            // When reactivation is off, the interval is written as 0, which Decode reads as
            // disabled.
            UInt16 iValue = 0;
            if (conf.Alarms.GeneralAlarmDeactivationReactivateEnabled)
            {
                iValue = (UInt16)conf.Alarms.GeneralAlarmDeactivationReactivateInterval;
            }

            Byte[] bytesMute = BitConverter.GetBytes(iValue);
            Array.Copy(bytesMute, 0, data, aIndex + IDX_ALARM_MUTE_INTERVAL, 2);

            data[aIndex + IDX_ALARM_PREFERENCES].SetBit(BIT_ALARM_TIME_RESTRICTION_WITH_SYSTEM_ALARM, conf.Alarms.AlarmTimeRestriction.IsAppliedToSystemAlarm);
            data[aIndex + IDX_ALARM_PREFERENCES].SetBit(BIT_ALARM_TIME_RESTRICTION, conf.Alarms.AlarmTimeRestriction.Enabled);

            // Alarm time restriction
            data[aIndex + IDX_ALARM_TIME_RESTRICTION].SetBit(BIT_ALARM_TIME_RESTRICTION_DAILY_ENABLED, conf.Alarms.AlarmTimeRestriction.DailyTime);
            data[aIndex + IDX_ALARM_TIME_RESTRICTION].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_MONDAY, conf.Alarms.AlarmTimeRestriction.DaysOfWeek.HasFlag(WeekDaysEnum.Monday));
            data[aIndex + IDX_ALARM_TIME_RESTRICTION].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_TUESDAY, conf.Alarms.AlarmTimeRestriction.DaysOfWeek.HasFlag(WeekDaysEnum.Tuesday));
            data[aIndex + IDX_ALARM_TIME_RESTRICTION].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_WEDNESDAY, conf.Alarms.AlarmTimeRestriction.DaysOfWeek.HasFlag(WeekDaysEnum.Wednesday));
            data[aIndex + IDX_ALARM_TIME_RESTRICTION].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_THURSDAY, conf.Alarms.AlarmTimeRestriction.DaysOfWeek.HasFlag(WeekDaysEnum.Thurthday));
            data[aIndex + IDX_ALARM_TIME_RESTRICTION].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_FRIDAY, conf.Alarms.AlarmTimeRestriction.DaysOfWeek.HasFlag(WeekDaysEnum.Friday));
            data[aIndex + IDX_ALARM_TIME_RESTRICTION].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_SATURDAY, conf.Alarms.AlarmTimeRestriction.DaysOfWeek.HasFlag(WeekDaysEnum.Saturday));
            data[aIndex + IDX_ALARM_TIME_RESTRICTION].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_SUNDAY, conf.Alarms.AlarmTimeRestriction.DaysOfWeek.HasFlag(WeekDaysEnum.Sunday));

            uint x;
            // The window start and end are stored as whole seconds since midnight;
            // Convert.ToUInt32 rounds, so 07:30:00 becomes 27000.
            x = Convert.ToUInt32(conf.Alarms.AlarmTimeRestriction.DailyTimeFrom.TotalSeconds);
            Byte[] iTemp4B = BitConverter.GetBytes(x);
            Array.Copy(iTemp4B, 0, data, aIndex + IDX_ALARM_TIME_RESTRICTION_FROM, 4);

            x = Convert.ToUInt32(conf.Alarms.AlarmTimeRestriction.DailyTimeTo.TotalSeconds);
            iTemp4B = BitConverter.GetBytes(x);
            Array.Copy(iTemp4B, 0, data, aIndex + IDX_ALARM_TIME_RESTRICTION_TO, 4);
        }

        /// <summary>
        /// Mirror of DecodeChannelAlarms: writes both alarms into the channel block and their
        /// 16-byte SMS texts at 0xB00 + 64 * slot + 32 * alarm. Mode bits are set individually, so
        /// bits not named here keep their earlier values. Delay goes through Convert.ToUInt16, so a
        /// negative value or one above 65535 throws and the channel section records
        /// channelSectionEncodeError.
        /// </summary>
        private void EncodeChannelAlarms(int aChanIdx, int aChanOffset, ChannelULogger aChan)
        {
            int aChanStartIndex = confStartIndex + IDX_FLASH_AREA_CHANNELS;
            int alarm_sms_start_offset = confStartIndex + IDX_FLASH_AREA_MODEM + IDX_FLASH_AREA_ADMIN;
            int alarm_sms_text_offset = 0;

            for (int i = 0; i < 2; i++)
            {
                data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].SetBit(BIT_CHAN_ALARM_MODE_ALARM_ENABLED, aChan.Alarms[i].Enabled);
                Array.Copy(BitConverter.GetBytes(aChan.Alarms[i].Limit), 0, data, aChanStartIndex + IDX_CHAN_ALARM_LIMIT + i * 8 + aChanOffset, 4);
                Array.Copy(BitConverter.GetBytes(aChan.Alarms[i].Hysteresis), 0, data, aChanStartIndex + IDX_CHAN_ALARM_HYSTERESIS + i * 8 + aChanOffset, 4);
                data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].SetBit(BIT_CHAN_ALARM_MODE_DIRECTION, aChan.Alarms[i].Direction.Equals(AlarmDirectionEnum.Negative));
                Array.Copy(BitConverter.GetBytes(Convert.ToUInt16(aChan.Alarms[i].Delay)), 0, data, aChanStartIndex + IDX_CHAN_ALARM_DELAY + i * 2 + aChanOffset, 2);
                data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].SetBit(BIT_CHAN_ALARM_MODE_ACTIVATE_ACOUSTIC, aChan.Alarms[i].ActivateAcoustic);
                data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].SetBit(BIT_CHAN_ALARM_MODE_ACTIVATE_LED, aChan.Alarms[i].ActivateLED);
                data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].SetBit(BIT_CHAN_ALARM_MODE_ACTIVATE_SIGNAL_OUT, aChan.Alarms[i].ActivateSignalOUT);
                data[aChanStartIndex + IDX_CHAN_ALARM_MODE + i + aChanOffset].SetBit(BIT_CHAN_ALARM_MODE_MEASUREMENT_ERROR_AS_LIMIT_EXCEEDING, aChan.Alarms[i].MeasurementErrorAsLimitExceeding);

                //pripravit pro SMS
                MsgRecipient aModemRecipient = null;

                for (int iRecipCount = 0; iRecipCount < 4; iRecipCount++)
                {
                    aModemRecipient = aChan.Alarms[i].AlarmSMSSending.SendOnBeginning.FirstOrDefault(o => o.ID == iRecipCount);
                    // Bit (i * 4) + ID is set when a recipient with that ID is in the list and
                    // cleared otherwise; recipients with IDs outside 0-3 are not written.
                    data[aChanStartIndex + IDX_CHAN_ALARM_SMS_ON_BEGINNING + aChanOffset].SetBit((i * 4) + iRecipCount, (aModemRecipient != null));

                    aModemRecipient = aChan.Alarms[i].AlarmSMSSending.SendOnExpiration.FirstOrDefault(o => o.ID == iRecipCount);
                    data[aChanStartIndex + IDX_CHAN_ALARM_SMS_ON_EXPIRATION + aChanOffset].SetBit((i * 4) + iRecipCount, (aModemRecipient != null));
                }

                alarm_sms_text_offset = aChanIdx * 64 + (i * 32);

                // Texts are cut to 15 characters to fit the 16-byte field.
                EncodeULoggerString(aChan.Alarms[i].AlarmSMSSending.MessageOnBeginning, ref data, alarm_sms_start_offset + alarm_sms_text_offset, 16);
                EncodeULoggerString(aChan.Alarms[i].AlarmSMSSending.MessageOnExpiration, ref data, alarm_sms_start_offset + alarm_sms_text_offset + 16, 16);
            }
        }

        /// <summary>
        /// Writes the cable-correction bytes of one channel. When enabled, the settings byte is
        /// 0xF0 for Auto, 0xF1 for Manual or the probe enum value, followed by resistance, length
        /// and cross-section. When disabled, only the settings byte is set to 0 and the other bytes
        /// are left as they are.
        /// </summary>
        private void EncodeCableCorrection(int aIndex, int aChanOffset, ChannelULogger aChan)
        {
            if (aChan.CableCorrectionEnabled)
            {
                switch (aChan.CableCorrectionMode)
                {
                    case CableCorrectionModeEnum.Auto:
                        data[aIndex + IDX_PROBE_CORRECTION_SETTINGS + aChanOffset] = 0xF0;
                        break;
                    case CableCorrectionModeEnum.Manual:
                        data[aIndex + IDX_PROBE_CORRECTION_SETTINGS + aChanOffset] = 0xF1;
                        break;
                    case CableCorrectionModeEnum.Probe:
                        data[aIndex + IDX_PROBE_CORRECTION_SETTINGS + aChanOffset] = (byte)aChan.CableCorrectionProbe;
                        break;
                }
                Array.Copy(BitConverter.GetBytes(aChan.CableResistance), 0, data, aIndex + IDX_PROBE_CORRECTION_RESISTANCE + aChanOffset, 4);
                data[aIndex + IDX_PROBE_CORRECTION_LENGTH + aChanOffset] = aChan.CableLength;
                byte iTempCableCrossSectionByte = 0;
                try
                {
                    // The cross-section is stored in hundredths, and Convert.ToByte rounds, so 1.5
                    // becomes 150. A negative value, or one whose hundredths round above 255,
                    // overflows; the error is recorded and 0 is written instead.
                    iTempCableCrossSectionByte = Convert.ToByte(aChan.CableCrossSection * 100.0f);
                }
                catch { this.errSum.AddError(ConfigurationBuilderULoggerErrorEnum.cableCorrectionConvertError); }
                data[aIndex + IDX_PROBE_CORRECTION_CROSS_SECTION + aChanOffset] = iTempCableCrossSectionByte;
            }
            else
            {
                data[aIndex + IDX_PROBE_CORRECTION_SETTINGS + aChanOffset] = 0x00;
            }
        }

        /// <summary>
        /// Mirror of DecodeModemSMSLimits, writing 0 for a disabled limit. Older firmware gets the
        /// limits cast to byte. For newer firmware Convert.ToUInt16 runs before the enabled check,
        /// so a value above 65535 throws even when that limit is disabled, and the modem section
        /// records modemSectionEncodeError.
        /// </summary>
        private void EncodeModemSMSLimits(int aIdx)
        {

            if (conf.IsFwEqualLess88)
            {
                if (conf.Modem.SMSSendingLimitEnabled)
                {
                    data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_VER_0_88] = (byte)conf.Modem.SMSSendingMaxPerDay;
                }
                else
                {
                    data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_VER_0_88] = 0x00;
                }

                // batt
                if (conf.Modem.SMSSendingBattLimitEnabled)
                {
                    data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_BATTERY_VER_0_88] = (byte)conf.Modem.SMSSendingMaxPerDayWithBattery;
                }
                else
                {
                    data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_BATTERY_VER_0_88] = 0x00;
                }
            }
            else
            {
                // Velikost pole pouze 16 bitu, 65535
                byte[] iByte = BitConverter.GetBytes(Convert.ToUInt16(conf.Modem.SMSSendingMaxPerDay));

                // power
                if (conf.Modem.SMSSendingLimitEnabled)
                {
                    Array.Copy(iByte, 0, data, aIdx + IDX_MODEM_SMS_MAX_PER_DAY, 2); // 2 bajty == 16 bitu !            
                }
                else
                {
                    // 16 nul
                    data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY] = 0x00;
                    data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY + 0x01] = 0x00;
                }

                // Velikost pole pouze 16 bitu, 65535
                iByte = BitConverter.GetBytes(Convert.ToUInt16(conf.Modem.SMSSendingMaxPerDayWithBattery));

                // batt
                if (conf.Modem.SMSSendingBattLimitEnabled)
                {
                    Array.Copy(iByte, 0, data, aIdx + IDX_MODEM_SMS_MAX_PER_DAY_BATTERY, 2);  // 2 bajty == 16 bitu !
                }
                else
                {
                    // 16 nul
                    data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_BATTERY] = 0x00;
                    data[aIdx + IDX_MODEM_SMS_MAX_PER_DAY_BATTERY + 0x01] = 0x00;
                }
            }
        }

        /// <summary>
        /// Writes a physical unit into an 8-byte field. It clears all 8 bytes, keeps at most 7
        /// characters, replaces characters outside the unit pattern with '_', and writes the degree
        /// sign as the single byte 0xB0 that DecodePhysicalUnit expects. The text is split on '°'
        /// because Encoding.ASCII would turn that sign into '?'. Example: °C splits into an empty
        /// piece and C, giving 0xB0, 'C', then zeros.
        /// </summary>
        private void EncodePhysicalUnit(string aInput, ref byte[] aData, int aStartIndex)
        {
            int firstHorzIndex = (aInput.Length >= 8) ? 7 : aInput.Length;
            string inputFixed;
            string inputFixedChar;
            string inputFiltered;
            int i;
            byte[] aPhysUnitAscii;

            //reset text
            for (int cntr = 0; cntr < 8; cntr++) aData[aStartIndex + cntr] = 0x00;

            //cut text
            inputFixed = aInput.Substring(0, firstHorzIndex);

            //regex
            inputFiltered = "";
            for (i = 0; i < firstHorzIndex; i++)
            {
                inputFixedChar = inputFixed.Substring(i, 1);
                inputFiltered += Regex.IsMatch(inputFixedChar, @"^([a-zA-Z0-9 \-_:;°%!=+()\/])*$") ? inputFixedChar : "_";
            }

            if (inputFiltered.Contains("°"))
            {
                string[] aPhysUnitRaw = inputFiltered.Split('°');

                int rawI = aStartIndex;
                for (int cntr = 0; cntr < aPhysUnitRaw.Length; cntr++)
                {
                    aPhysUnitAscii = Encoding.ASCII.GetBytes(aPhysUnitRaw[cntr]);
                    Array.Copy(aPhysUnitAscii, 0, aData, rawI, aPhysUnitAscii.Length);
                    rawI += aPhysUnitAscii.Length;

                    // 0xB0 goes only between pieces, so a trailing degree sign still yields one
                    // 0xB0 through the empty last piece; C° gives 'C' followed by 0xB0.
                    if (cntr + 1 < aPhysUnitRaw.Length)
                    {
                        aData[rawI] = 0xB0;
                        rawI += 1;
                    }
                }
            }
            else
            {
                aPhysUnitAscii = Encoding.ASCII.GetBytes(inputFiltered);
                Array.Copy(aPhysUnitAscii, 0, aData, aStartIndex, aPhysUnitAscii.Length);
            }
        }

        /// <summary>
        /// Writes text into a field of aMaxLen bytes. It zeros the whole field, keeps at most
        /// aMaxLen - 1 characters so the last byte stays 0, filters each character through
        /// ALLOWED_CHARS_PATTERN and writes the ASCII bytes. A 20-character description in a
        /// 16-byte field keeps its first 15 characters. A null aInput throws on Length, and the
        /// calling section's catch records it.
        /// </summary>
        private void EncodeULoggerString(string aInput, ref byte[] aData, int aStartIndex, int aMaxLen)
        {
            int firstHorzIndex = (aInput.Length >= aMaxLen) ? (aMaxLen - 1) : aInput.Length;
            string inputFixed;
            string inputFixedChar;
            string inputFiltered;
            int i;
            byte[] aPhysUnitAscii;

            //reset text
            for (int cntr = 0; cntr < aMaxLen; cntr++) aData[aStartIndex + cntr] = 0x00;

            //cut text
            inputFixed = aInput.Substring(0, firstHorzIndex);

            //regex
            inputFixedChar = "";
            inputFiltered = "";
            for (i = 0; i < firstHorzIndex; i++)
            {
                inputFixedChar = inputFixed.Substring(i, 1);
                inputFiltered += Regex.IsMatch(inputFixedChar, ALLOWED_CHARS_PATTERN) ? inputFixedChar : "_";
            }

            aPhysUnitAscii = Encoding.ASCII.GetBytes(inputFiltered);
            Array.Copy(aPhysUnitAscii, 0, aData, aStartIndex, aPhysUnitAscii.Length);
        }

        /// <summary>
        /// Writes CO2 monitor bytes 176-189 of the global area. When the time restriction is off,
        /// byte 179 becomes 0x7F; when it is on, each of its eight bits is set from DailyTime and
        /// the weekday flags. The times go through Convert.ToUInt32, so a negative TimeSpan throws,
        /// and since nothing here catches it the exception leaves Encode.
        /// </summary>
        private void EncodeCO2Monitor()
        {
            //od ver 3.3.2:
            //B176: LCD interval pro cteni CO2
            //B177: CO2 limit 1
            //B178: CO2 limit 2
            //B179: intervalove omezeni
            //B180~183: (uint32) cas zapnuti od pulnoci
            //B184~187: (uint32) cas vypnuti od pulnoci
            //B188~189: (uint16) Prodleva mezi akustickými upozorněními [s]
            //B190~191: CRC16
            int aIndex = confStartIndex + IDX_FLASH_AREA_GLOBAL;
            byte[] iTemp4B;

            //B176: LCD interval pro cteni CO2
            data[aIndex + IDX_CMMON_INT] = conf.CMonInt;

            //B177: CO2 limit 1 (v ppm)
            data[aIndex + IDX_CMMON_BP_NAL1] = conf.CMonBpNAl1;

            //B178: CO2 limit 2 (v ppm)
            data[aIndex + IDX_CMMON_BP_NAL2] = conf.CMonBpNAl2;

            //B179: intervalove omezeni
            if (conf.CMonTimeRest.Enabled)
            {
                data[aIndex + IDX_CMMON_REST].SetBit(BIT_ALARM_TIME_RESTRICTION_DAILY_ENABLED, conf.CMonTimeRest.DailyTime);
                data[aIndex + IDX_CMMON_REST].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_MONDAY, conf.CMonTimeRest.DaysOfWeek.HasFlag(WeekDaysEnum.Monday));
                data[aIndex + IDX_CMMON_REST].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_TUESDAY, conf.CMonTimeRest.DaysOfWeek.HasFlag(WeekDaysEnum.Tuesday));
                data[aIndex + IDX_CMMON_REST].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_WEDNESDAY, conf.CMonTimeRest.DaysOfWeek.HasFlag(WeekDaysEnum.Wednesday));
                data[aIndex + IDX_CMMON_REST].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_THURSDAY, conf.CMonTimeRest.DaysOfWeek.HasFlag(WeekDaysEnum.Thurthday));
                data[aIndex + IDX_CMMON_REST].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_FRIDAY, conf.CMonTimeRest.DaysOfWeek.HasFlag(WeekDaysEnum.Friday));
                data[aIndex + IDX_CMMON_REST].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_SATURDAY, conf.CMonTimeRest.DaysOfWeek.HasFlag(WeekDaysEnum.Saturday));
                data[aIndex + IDX_CMMON_REST].SetBit(BIT_ALARM_TIME_RESTRICTION_DAY_SUNDAY, conf.CMonTimeRest.DaysOfWeek.HasFlag(WeekDaysEnum.Sunday));
            }
            else
            {
                data[aIndex + IDX_CMMON_REST] = 0x7F;
            }

            //B180~183: (uint32) cas zapnuti od pulnoci
            uint x = Convert.ToUInt32(conf.CMonTimeRest.DailyTimeFrom.TotalSeconds);
            iTemp4B = BitConverter.GetBytes(x);
            Array.Copy(iTemp4B, 0, data, aIndex + IDX_CMMON_TIME_ON, 4);

            //B184~187: (uint32) cas vypnuti od pulnoci
            x = Convert.ToUInt32(conf.CMonTimeRest.DailyTimeTo.TotalSeconds);
            iTemp4B = BitConverter.GetBytes(x);
            Array.Copy(iTemp4B, 0, data, aIndex + IDX_CMMON_TIME_OFF, 4);

            //B188~189: (uint16) Prodleva mezi akustickými upozorněními
            iTemp4B = BitConverter.GetBytes(conf.CMonAudioRep);
            // Only the first two bytes produced by GetBytes are copied, in BitConverter byte
            // order.
            Array.Copy(iTemp4B, 0, data, aIndex + IDX_CMMON_AUIDO_REP, 2);
        }

        /// <summary>
        /// Writes the admin area: calibration dates and interval, then security. The
        /// service-adjustment values in this same area are written later by
        /// EncodeSectionChannelConfiguration. Any exception is recorded as adminSectionEncodeError.
        /// </summary>
        private void EncodeSectionAdmin()
        {
            try
            {
                int aIndex = confStartIndex + IDX_FLASH_AREA_ADMIN;

                DateTimeConverts.DateTimeToBytes(conf.CalibrationDate, data, aIndex + IDX_CALIB_DATE);
                DateTimeConverts.DateTimeToBytes(conf.CalibrationExpirationDate, data, aIndex + IDX_CALIB_EXPIRATION_DATE);
                data[aIndex + IDX_CALIB_INTERVAL] = conf.CalibrationInterval;

                EncodeSecurityUsers(aIndex);
            }
            catch
            {
                this.errSum.AddError(ConfigurationBuilderULoggerErrorEnum.adminSectionEncodeError);
            }
        }

        /// <summary>
        /// Writes the global area field by field; bits and bytes not named here keep whatever the
        /// caller's buffer held. Any exception, from a null description to an undefined who-encoded
        /// value in GenConfId, records globalSectionEncodeError and skips the remaining fields.
        /// </summary>
        private void EncodeSectionGlobal()
        {
            try
            {
                int aIndex = confStartIndex + IDX_FLASH_AREA_GLOBAL;

                //Description:
                EncodeULoggerString(conf.DeviceDescription, ref data, aIndex + IDX_DEVICE_DESCRIPTION, LEN_DEVICE_DESCRIPTION);

                // Flags in bytes 0 and 1 are written with SetBit, so the other bits of those
                // shared bytes stay as they were.
                data[aIndex + IDX_TEMPERATURE_UNIT_DEFAULT].SetBit(BIT_TEMPERATURE_UNIT_DEFAULT, conf.TemperatureUnitDefault == TemperatureUnitEnum.Fahrenheit);
                data[aIndex + IDX_AUTO_START_ENABLED].SetBit(BIT_AUTO_START_ENABLED, conf.AutoStart);
                DateTimeConverts.DateTimeToBytes(conf.AutoStartTime, data, aIndex + IDX_AUTO_START_TIME);
                data[aIndex + IDX_EXTERNAL_SIGNAL_CONTROL_ENABLED].SetBit(BIT_EXTERNAL_SIGNAL_CONTROL_ENABLED, conf.IsControlledByExternalSignal);
                data[aIndex + IDX_EXTERNAL_SIGNAL_POLARITY].SetBit(BIT_EXTERNAL_SITNAL_POLARITY, conf.ExternalSignalPolarity == ExternalSignalPolarityEnum.Low);
                data[aIndex + IDX_SIGNAL_OUT_REFRESHED].SetBit(BIT_SIGNAL_OUT_REFRESHED, conf.IsSignalOUTRefreshed);
                data[aIndex + IDX_SIGNAL_OUT_REFRESH_INTERVAL] = (byte)conf.SignalOUTRefreshInterval;
                data[aIndex + IDX_PRESSURE_TO_SEA_LEVEL].SetBit(BIT_PRESSURE_TO_SEA_LEVEL, conf.PressureRecalcToSeaLevel);

                // Pressure values are stored as 4-byte floats, so Convert.ToSingle narrows the
                // double.
                Array.Copy(BitConverter.GetBytes(Convert.ToSingle(conf.PressureDefaultAtmospheric)), 0, data, aIndex + IDX_PRESSURE_DEFAULT_ATMOSPHERIC, 4);
                Array.Copy(BitConverter.GetBytes(Convert.ToSingle(conf.PressureRecalcToSeaLevelCorrection)), 0, data, aIndex + IDX_PRESSURE_CORRECTION, 4);

                // The pressure unit byte is written for every kind, although decode tolerates
                // failures for kinds without a pressure channel.
                data[aIndex + IDX_PRESSURE_UNIT] = conf.PressureUnit.DataValue;

                if ((conf.DevKind == 50) && !conf.IsFwLess2_0_0)
                {
                    data[aIndex + IDX_FASTCHARGE_ENABLED].SetBit(BIT_FASTCHARGE_ENABLED, conf.FastchargeEnabled);
                }
                
                data[aIndex + IDX_KEYPAD_ENABLED].SetBit(BIT_KEYPAD_ENABLED, conf.DeviceTerminal.KeypadEnabled);
                data[aIndex + IDX_LCD_ENABLED].SetBit(BIT_LCD_ENABLED, conf.DeviceTerminal.LCDEnabled);
                data[aIndex + IDX_LCD_AUTO].SetBit(BIT_LCD_AUTO, conf.DeviceTerminal.LCDAuto);
                data[aIndex + IDX_MIN_MAX_SHOW_WHEN_LCD_AUTO].SetBit(BIT_MIN_MAX_SHOW_WHEN_LCD_AUTO, conf.DeviceTerminal.ShowMinMaxWhenLCDAuto);
                data[aIndex + IDX_SWITCH_DEVICE_ON_BY_BUTTON].SetBit(BIT_SWITCH_DEVICE_ON_BY_BUTTON, conf.DeviceTerminal.SwitchOnDeviceByButton);
                data[aIndex + IDX_SWITCH_DEVICE_OFF_BY_BUTTON].SetBit(BIT_SWITCH_DEVICE_OFF_BY_BUTTON, conf.DeviceTerminal.SwitchOffDeviceByButton);
                data[aIndex + IDX_MIN_MAX_RESET_BY_BUTTON].SetBit(BIT_MIN_MAX_RESET_BY_BUTTON, conf.DeviceTerminal.MinMaxResetByButton);


                // Screen bytes start at global offset 72.
                EncodeDeviceScreenSettings(aIndex + IDX_DEVICE_SCREEN_PREFERENCES);

                EncodeRecordSettings(aIndex);

                // When the zone is disabled, 0x80 replaces its value; Decode tests for that
                // marker.
                if (conf.TimeZone.Enabled)
                {
                    data[aIndex + IDX_TIME_ZONE] = (byte)conf.TimeZone.DataValue;
                }
                else
                {
                    data[aIndex + IDX_TIME_ZONE] = 0x80;
                }

                // Written as the enum's numeric value; Decode falls back to B115200 for values the
                // enum lacks.
                data[aIndex + IDX_RS232_MODEM_COMM_SPEED] = (byte)conf.RS232ModemCommSpeed;

                // The two nibbles are replaced one at a time. The first mask keeps the CO2 nibble
                // and adds the refresh value; the second keeps that low nibble and adds the CO2
                // value shifted up. Refresh 5 and CO2 3, for example, give 0x35.
                data[aIndex + IDX_MEASUREMENT_INTERVALS_SETTING] &= 0xF0;
                data[aIndex + IDX_MEASUREMENT_INTERVALS_SETTING] += (byte)conf.MeasurementRefreshInterval;

                data[aIndex + IDX_MEASUREMENT_INTERVALS_SETTING] &= 0x0F;
                data[aIndex + IDX_MEASUREMENT_INTERVALS_SETTING] += (byte)((int)conf.CO2MeasurementInterval << 4);

                DateTimeConverts.DateTimeToBytes(conf.BatteryReplacedTime, data, aIndex + IDX_BATTERY_CHANGE_DATE);
                // Uses the general flags computed by OptimizeGlobalAlarmSignalingSettings at the
                // start of Encode.
                EncodeGlobalAlarmSettings(aIndex);

                //SpecialServiceCommLogDM:
                data[aIndex + IDX_SPECIAL_SERVICE] = (byte)(!conf.SpecialServiceRecords.CommLogDeviceModem.Equals(SpecialServiceRecordsCommLogEnum.Disabled) ? 1 : 0);
                // The byte was just reset to 0 or 1, so a level bit is set only for the chosen
                // level, and the SMS-log and audit bits are written again below.
                switch (conf.SpecialServiceRecords.CommLogDeviceModem)
                {
                    case SpecialServiceRecordsCommLogEnum.ErrorsOnly:
                        data[aIndex + IDX_SPECIAL_SERVICE].SetBit(BIT_SPECIAL_SERVICE_COMM_LOG_ERRORS_ONLY, true);
                        break;
                    case SpecialServiceRecordsCommLogEnum.All:
                        data[aIndex + IDX_SPECIAL_SERVICE].SetBit(BIT_SPECIAL_SERVICE_COMM_LOG_ALL, true);
                        break;
                }

                data[aIndex + IDX_SPECIAL_SERVICE].SetBit(BIT_SPECIAL_SERVICE_SMS_LOG, conf.SpecialServiceRecords.SMSLog);
                data[aIndex + IDX_SPECIAL_SERVICE].SetBit(BIT_SPECIAL_SERVICE_AUDIT_TRAIL, conf.SpecialServiceRecords.AuditTrail);

                if (conf.FwSupportsRemoteConf)
                {
                    // A new ID is written on every encode: the who-encoded byte, the current local
                    // wall-clock seconds since the epoch, the local offset in quarter hours and
                    // one random byte. ConfIdHexaStr is then updated to match the buffer.
                    GenConfId(data, aIndex + IDX_CONF_ID, confId_WhoEncoded, DateTimeOffset.Now, (byte)NumericUtils.RandomNext(0, 255));
                    conf.ConfIdHexaStr = data.ByteArrayToString(aIndex + IDX_CONF_ID, LEN_CONF_ID);
                }
            }
            catch
            {
                this.errSum.AddError(ConfigurationBuilderULoggerErrorEnum.globalSectionEncodeError);
            }
        }

        /// <summary>
        /// Writes the modem settings into the modem, global and software areas and, for
        /// remote-configuration firmware, the configuration URL into the global-additions area.
        /// Fields that the current firmware flags exclude are left unchanged in the buffer. Any
        /// exception, for example from a null text or an out-of-range number, records
        /// modemSectionEncodeError and skips the rest of the section.
        /// </summary>
        private void EncodeSectionModemConfiguration()
        {
            try
            {
                int aIndex = confStartIndex + IDX_FLASH_AREA_MODEM;
                int aIndex_e = confStartIndex + IDX_FLASH_AREA_SOFTWARE;
                int aIndex_d = confStartIndex + IDX_FLASH_AREA_GLOBAL;
                int aIndex_gadd = confStartIndex + IDX_FLASH_AREA_GLOBAL_ADDITIONS;

                if (!conf.IsFwLess96)
                {
                    data[aIndex_d + IDX_MODEM_GLOBAL].SetBit(BIT_MODEM_USE_SIM, conf.Modem.UseSIM);
                }

                if (!conf.IsFwLess120)
                {
                    data[aIndex_d + IDX_MODEM_GLOBAL].SetBit(BIT_MODEM_UNSUPPORT_SMS, !conf.Modem.SupportSMS);
                }

                // PIN bytes come from Encoding.Default, cut to 4 and zero-padded through the
                // 4-byte buffer, so "12" is written as '1', '2', 0, 0.
                byte[] iB = Encoding.Default.GetBytes(conf.Modem.SIMPin);
                byte[] iBB = new byte[4];
                Array.Copy(iB, 0, iBB, 0, (iB.Length > 4) ? 4 : iB.Length);
                Array.Copy(iBB, 0, data, aIndex + IDX_MODEM_PIN, 4);

                MsgRecipient aModemRecipient = null;

                for (int i = 0; i < CONST_SMS_USER_MAX_COUNT; i++)
                {
                    aModemRecipient = conf.Modem.SMSRecipients.FirstOrDefault(o => o.ID == i);

                    // An empty slot gets an all-zero phone field and its enabled bit cleared; its
                    // alias and note bytes in the software area are left as they were.
                    if (aModemRecipient is null)
                    {
                        EncodeULoggerString(string.Empty, ref data, aIndex_d + IDX_MODEM_SMS_USER_PHONE_NUMBER + (i * 18), 18);
                        data[aIndex_d + IDX_MODEM_SMS_USER_ENABLED].SetBit(i, false);
                    }
                    else
                    {
                        StringHelper.GetZeroTerminatedBytes(aModemRecipient.Address, ref data, aIndex_d + IDX_MODEM_SMS_USER_PHONE_NUMBER + (i * 18), 18);
                        StringHelper.GetZeroTerminatedBytes(aModemRecipient.Alias, ref data, aIndex_e + IDX_MODEM_SMS_USER_ALIAS + (i * 24), 24);
                        StringHelper.GetZeroTerminatedBytes(aModemRecipient.Note, ref data, aIndex_e + IDX_MODEM_SMS_USER_NOTE + (i * 24), 24);
                        data[aIndex_d + IDX_MODEM_SMS_USER_ENABLED].SetBit(i, aModemRecipient.Enabled);
                    }
                }

                data[aIndex_d + IDX_MODEM_GLOBAL].SetBit(BIT_MODEM_ALARM_SMS_REPEATING_ENABLED, conf.Modem.AlarmSMSRepeating);

                data[aIndex + IDX_MODEM_ALARM_SMS_REPEATING_INTEVAL] = conf.Modem.AlarmSMSRepeatingInterval;

                EncodeModemSMSLimits(aIndex);

                {
                    // Keep-alive send time as UInt32 seconds; a negative TimeSpan throws in
                    // Convert.ToUInt32.
                    Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(conf.Modem.KeepAliveSMS.DayTime.TotalSeconds)), 0, data, aIndex + IDX_MODEM_KEEP_ALIVE_SMS_DAY_TIME, 4);

                    data[aIndex_d + IDX_MODEM_GLOBAL].SetBit(BIT_MODEM_KEEP_ALIVE_SMS_EXT_POWER_ENABLED, conf.Modem.KeepAliveSMS.SettingsWithExternalPower.Enabled);
                    data[aIndex_d + IDX_MODEM_GLOBAL].SetBit(BIT_MODEM_KEEP_ALIVE_SMS_BATTERY_ENABLED, conf.Modem.KeepAliveSMS.SettingsWithBattery.Enabled);

                    // Intervals are written as stored; DecodeSectionModemConfiguration maps 0, 16
                    // and values above 20 back to 8.
                    data[aIndex + IDX_MODEM_KEEP_ALIVE_SMS_EXT_POWER_INTERVAL] = conf.Modem.KeepAliveSMS.SettingsWithExternalPower.Interval;
                    data[aIndex + IDX_MODEM_KEEP_ALIVE_SMS_BATTERY_INTERVAL] = conf.Modem.KeepAliveSMS.SettingsWithBattery.Interval;

                    // vynulujeme
                    data[aIndex_d + IDX_MODEM_SYSTEM_ALARM_SMS_RECIPIENTS] = 0x00;
                    // All three bitmap bytes are zeroed first so that bits of removed recipients
                    // do not remain. Bits are then set only for IDs that exist in SMSRecipients.
                    data[aIndex_d + IDX_MODEM_MEMORY_LIMIT_SMS_RECIPIENTS] = 0x00;
                    data[aIndex_d + IDX_MODEM_KEEP_ALIVE_SMS_RECIPIENTS] = 0x00;

                    // projedeme
                    for (byte tID = 0; tID < CONST_SMS_USER_MAX_COUNT; tID++)
                    {
                        // A recipient listed for an alarm but missing from SMSRecipients is
                        // skipped, matching decode, which resolves only IDs present there.
                        if (conf.Modem.SMSRecipients.FirstOrDefault(o => o.ID == tID) != null)
                        {
                            if (conf.Modem.MemoryLimitAlarmSMSRecipients.SendOnBeginning.FirstOrDefault(o => o.ID == tID) != null)
                            {
                                data[aIndex_d + IDX_MODEM_MEMORY_LIMIT_SMS_RECIPIENTS].SetBit(tID, true);
                            }

                            if (conf.Modem.SystemAlarmSMSRecipients.SendOnBeginning.FirstOrDefault(o => o.ID == tID) != null)
                            {
                                data[aIndex_d + IDX_MODEM_SYSTEM_ALARM_SMS_RECIPIENTS].SetBit(tID, true);
                            }

                            if (conf.Modem.SystemAlarmSMSRecipients.SendOnExpiration.FirstOrDefault(o => o.ID == tID) != null)
                            {
                                data[aIndex_d + IDX_MODEM_SYSTEM_ALARM_SMS_RECIPIENTS].SetBit(tID + 4, true);
                            }

                            if (conf.Modem.KeepAliveSMS.Machines.SendOnBeginning.FirstOrDefault(o => o.ID == tID) != null)
                            {
                                data[aIndex_d + IDX_MODEM_KEEP_ALIVE_SMS_RECIPIENTS].SetBit(tID, true);
                            }

                            if (conf.Modem.KeepAliveSMS.Recipients.SendOnBeginning.FirstOrDefault(o => o.ID == tID) != null)
                            {
                                data[aIndex_d + IDX_MODEM_KEEP_ALIVE_SMS_RECIPIENTS].SetBit(tID + 4, true);
                            }
                        }
                    }
                }

                // Gprs
                StringHelper.GetZeroTerminatedBytes((conf.Modem.APN).Trim(), ref data, aIndex + IDX_MODEM_APN, LEN_MODEM_APN);
                // Login and APN are trimmed; the password is written as given.
                StringHelper.GetZeroTerminatedBytes((conf.Modem.Login).Trim(), ref data, aIndex + IDX_MODEM_LOGIN, LEN_MODEM_LOGIN);
                StringHelper.GetZeroTerminatedBytes((conf.Modem.Password), ref data, aIndex + IDX_MODEM_PASSWORD, LEN_MODEM_PASSWORD);
                data[aIndex + IDX_MODEM_JSON_SETTINGS].SetBit(BIT_MODEM_JSON_ENABLED, conf.Modem.Gprs.Enabled);

                // With cloud sending on, firmware 120 or later and the application-constants flag
                // set, a fixed cloud endpoint encoded by the address-coding helper replaces the
                // user URL. The exception is an instance created as the cloud encoder (the third
                // ConfId_WhoEncodedEnum value), which leaves the URL bytes in the buffer
                // untouched.
                if (conf.Modem.Gprs.SendingToMelvitiaCloud && !conf.IsFwLess120 && ((AppConsts)TurtleConsts.Instance).IsMelvitia)
                {
                    if (confId_WhoEncoded != ConfId_WhoEncodedEnum.MelvitiaCloud)
                    {
                        Array.Copy(MelvitiaCloudAddrCoding.Encode("http://telemetry.example/ULogger/Ingress", LEN_MODEM_JSON_URL), 0, data, aIndex + IDX_MODEM_JSON_URL, LEN_MODEM_JSON_URL);
                    }
                }
                else
                {
                    StringHelper.GetZeroTerminatedBytes((conf.Modem.Gprs.URL).Trim(), ref data, aIndex + IDX_MODEM_JSON_URL, LEN_MODEM_JSON_URL);
                }

                // The remote-configuration URL in the global-additions area follows the same
                // exception for the cloud encoder, and Encode later passes that block's start to
                // SetConfCRC16.
                if (conf.FwSupportsRemoteConf && confId_WhoEncoded != ConfId_WhoEncodedEnum.MelvitiaCloud) {
                    Array.Copy(MelvitiaCloudAddrCoding.Encode("http://telemetry.example/rc", LEN_MODEM_JSON_URL), 0, data, aIndex_gadd + IDX_GLOBAL_ADDITIONS_POST_CONF_URL, LEN_MODEM_JSON_URL);
                }

                StringHelper.GetZeroTerminatedBytes((conf.Modem.Gprs.Key).Trim(), ref data, aIndex + IDX_MODEM_JSON_KEY, LEN_MODEM_JSON_KEY);
                // Data-sending day time as UInt32 seconds at modem offset 20.
                Array.Copy(BitConverter.GetBytes(Convert.ToUInt32(conf.Modem.Gprs.DayTime.TotalSeconds)), 0, data, (aIndex + IDX_MODEM_JSON_DAY_TIME), 4);

                //min. FWver 1.0.2
                if (!conf.IsFwLess102)
                {
                    // The JSON version and ICCID version bytes are written only from firmware 102
                    // and 2.0.0 respectively.
                    data[aIndex + IDX_MODEM_JSON_VERSION] = conf.Modem.Gprs.JSONVersion;
                }

                if (!conf.IsFwLess2_0_0)
                {
                    //Version od FW2.0.0
                    data[aIndex + IDX_MODEM_JSON_ICCID_VERSION] = conf.Modem.Gprs.JSONICCIDVer;
                }

                // For the interval bytes below, an interval of 16 with cloud sending on is written
                // as 17; decoding a stored 16 in that case yields 1.
                data[aIndex + IDX_MODEM_JSON_SETTINGS].SetBit(BIT_MODEM_JSON_SENDING_TO_MELVITIA_CLOUD, conf.Modem.Gprs.SendingToMelvitiaCloud);
                data[aIndex + IDX_MODEM_JSON_SETTINGS].SetBit(BIT_MODEM_JSON_GETTING_GEO_LOCATION, conf.Modem.Gprs.GettingGeoLocation);

                // odesilani v napajeni enabled
                data[aIndex + IDX_MODEM_JSON_SETTINGS].SetBit(BIT_MODEM_JSON_SENDING_IN_POWER, conf.Modem.Gprs.SettingsOfPowerMode.SendingEnabled);

                // odesilani v napajeni na alarm
                data[aIndex + IDX_MODEM_JSON_SETTINGS].SetBit(BIT_MODEM_JSON_SENDING_ON_ALARM_IN_POWER, conf.Modem.Gprs.SettingsOfPowerMode.SendingOnAlarm);

                // denni limit
                if (conf.Modem.Gprs.SettingsOfPowerMode.DayLimitEnabled)
                    Array.Copy(BitConverter.GetBytes(conf.Modem.Gprs.SettingsOfPowerMode.DayLimit), 0, data, aIndex + IDX_MODEM_JSON_DAY_LIMIT_IN_POWER, 2);
                else
                    Array.Copy(BitConverter.GetBytes((ushort)0), 0, data, aIndex + IDX_MODEM_JSON_DAY_LIMIT_IN_POWER, 2);

                // odesilat interval v power (perioda hodin)
                if ((conf.Modem.Gprs.SettingsOfPowerMode.Interval == 16) && conf.Modem.Gprs.SendingToMelvitiaCloud)
                    data[aIndex + IDX_MODEM_JSON_INTERVAL_IN_POWER] = 17;
                else
                    data[aIndex + IDX_MODEM_JSON_INTERVAL_IN_POWER] = conf.Modem.Gprs.SettingsOfPowerMode.Interval;

                // odesilani v baterii enabled
                data[aIndex + IDX_MODEM_JSON_SETTINGS].SetBit(BIT_MODEM_JSON_SENDING_IN_BATT, conf.Modem.Gprs.SettingsOfBatteryMode.SendingEnabled);

                // odesilani v baterii na alarm
                data[aIndex + IDX_MODEM_JSON_SETTINGS].SetBit(BIT_MODEM_JSON_SENDING_ON_ALARM_IN_BATT, conf.Modem.Gprs.SettingsOfBatteryMode.SendingOnAlarm);

                // denni limit
                if (conf.Modem.Gprs.SettingsOfBatteryMode.DayLimitEnabled)
                    Array.Copy(BitConverter.GetBytes(conf.Modem.Gprs.SettingsOfBatteryMode.DayLimit), 0, data, aIndex + IDX_MODEM_JSON_DAY_LIMIT_IN_BATT, 2);
                else
                    Array.Copy(BitConverter.GetBytes((ushort)0), 0, data, aIndex + IDX_MODEM_JSON_DAY_LIMIT_IN_BATT, 2);

                // odesilat interval v baterie (perioda hodin)
                if ((conf.Modem.Gprs.SettingsOfBatteryMode.Interval == 16) && conf.Modem.Gprs.SendingToMelvitiaCloud)
                    data[aIndex + IDX_MODEM_JSON_INTERVAL_IN_BATT] = 17;
                else
                    data[aIndex + IDX_MODEM_JSON_INTERVAL_IN_BATT] = conf.Modem.Gprs.SettingsOfBatteryMode.Interval;


                // buffer
                if (!conf.IsFwLess96)
                {
                    // From firmware 96 the battery buffer size is written, with 1 meaning no
                    // buffer, and the external-power buffer is fixed at 1.
                    if (conf.Modem.Gprs.SettingsOfBatteryMode.IsBufferUsed)
                    {
                        data[aIndex + IDX_MODEM_JSON_BUFFER_IN_BATT] = conf.Modem.Gprs.SettingsOfBatteryMode.BufferSize;
                    }
                    else
                    {
                        data[aIndex + IDX_MODEM_JSON_BUFFER_IN_BATT] = 1;
                    }

                    data[aIndex + IDX_MODEM_JSON_BUFFER_IN_POWER] = 1;
                }

                // buffer flagy:
                bool tRemoveIfNotSentFlagEnabled = conf.Modem.Gprs.RemoveNotSentMessage &&
                   !conf.Modem.Gprs.SettingsOfPowerMode.IsBufferUsed &&
                   !conf.Modem.Gprs.SettingsOfBatteryMode.IsBufferUsed;

                // The remove-unsent flag is written set only when neither mode buffers and the
                // firmware is 102 or later, the same rule DecodeSectionModemConfiguration applies.
                if (conf.IsFwLess102)
                {
                    tRemoveIfNotSentFlagEnabled = false;
                }

                data[aIndex + IDX_MODEM_JSON_SETTINGS].SetBit(BIT_MODEM_JSON_REMOVE_NOT_SENT_MESSAGE, tRemoveIfNotSentFlagEnabled);

                // remote conf
                if (conf.FwSupportsRemoteConf)
                {
                    // Both remote-configuration bits carry the same value; decoding reads bit 1.
                    data[aIndex + IDX_MODEM_JSON_REMCONFFLAG].SetBit(BIT_MODEM_REMCONFFLAG_0, conf.Modem.Gprs.RemoteConfEnabled);
                    data[aIndex + IDX_MODEM_JSON_REMCONFFLAG].SetBit(BIT_MODEM_REMCONFFLAG_1, conf.Modem.Gprs.RemoteConfEnabled);
                }
            }
            catch
            {
                this.errSum.AddError(ConfigurationBuilderULoggerErrorEnum.modemSectionEncodeError);
            }
        }

        /// <summary>
        /// Writes each channel whose Number is 1-8 into block 0x80 * (Number - 1); slots without a
        /// channel are left untouched. The type byte and options in the factory area are not
        /// written. Where bytes are shared, SetBit changes only the named bits, so the other bits
        /// keep their values.
        /// </summary>
        private void EncodeSectionChannelConfiguration()
        {
            try
            {
                int aChanStartIndex = confStartIndex + IDX_FLASH_AREA_CHANNELS;
                int aChanAdjustStartIndex = confStartIndex + IDX_FLASH_AREA_ADMIN;
                ChannelULogger aChan = null;

                int aChanOffset = 0;  // cislo kanalu * 128
                int aAdjsOffset = 0;
                int aAdjsAdminOffset = 0;

                for (int chanIdx = 0; chanIdx < 8; chanIdx++)
                {
                    // If two channels share a number, FirstOrDefault picks the first one.
                    aChan = conf.Channels.FirstOrDefault(o => o.Number == (chanIdx + 1));

                    if (aChan != null)
                    {
                        aChanOffset = 0x80 * chanIdx;

                        //Measuring
                        data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].SetBit(BIT_CHAN_SETTINGS_MEASURING, aChan.Measuring);
                        //Recording
                        data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].SetBit(BIT_CHAN_SETTINGS_RECORDING, aChan.Recording);
                        //CounterOverflowErrorEnabled
                        data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].SetBit(BIT_CHAN_SETTINGS_COUNTER_OVERFLOW_ERROR_ENABLED, aChan.CounterOverflowErrorEnabled);
                        //Description
                        EncodeULoggerString(aChan.Description, ref data, aChanStartIndex + IDX_CHAN_DESCRIPTION + aChanOffset, LEN_CHAN_DESCRIPTION);
                        //Decimals
                        data[aChanStartIndex + IDX_CHAN_DECIMALS + aChanOffset] = aChan.Decimals;
                        //PhysicalUnit:
                        EncodePhysicalUnit(aChan.PhysicalUnit, ref data, aChanStartIndex + IDX_CHAN_PHYSICAL_UNIT + aChanOffset);

                        if (aChan.Type == ChannelTypeEnum.ThermalComp || aChan.Type == ChannelTypeEnum.TypeK || aChan.Type == ChannelTypeEnum.TypeT || aChan.Type == ChannelTypeEnum.TypeJ)
                        {
                            // The thermocouple byte is written only for the four
                            // thermocouple-related types; other channels leave offset 79
                            // unchanged.
                            data[aChanStartIndex + IDX_CHAN_OPTIONS_THERMOCOUPLE_TYPE + aChanOffset] = aChan.ThermocoupleType;
                        }

                        if ((aChan.Type == ChannelTypeEnum.Computed) || (aChan.Type == ChannelTypeEnum.Dewpoint))
                        {
                            //Recalculation - Koeficienty
                            Array.Copy(BitConverter.GetBytes(aChan.Recalculation.KoeficientA), 0, data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_A_SOURCE + aChanOffset, 4);
                            Array.Copy(BitConverter.GetBytes(aChan.Recalculation.KoeficientB), 0, data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_B_SOURCE + aChanOffset, 4);
                            Array.Copy(BitConverter.GetBytes(aChan.Recalculation.KoeficientC), 0, data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_A_TARGET + aChanOffset, 4);

                            // Source channels are packed with X in the low nibble and Y in the
                            // high nibble, as decoded.
                            data[aChanStartIndex + IDX_CHAN_OPTIONS_COMPUTED_SOURCE + aChanOffset] = (byte)(aChan.Recalculation.ChannelX + (aChan.Recalculation.ChannelY << 4));

                            data[aChanStartIndex + IDX_CHAN_OPTIONS_COMPUTED_FORMULA + aChanOffset] = aChan.Recalculation.Formula;
                        }
                        else
                        {
                            //UserCalibrationEnabled
                            data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].SetBit(BIT_CHAN_SETTINGS_USER_CALIBRATION_ENABLED, aChan.UserCalibration.Enabled);

                            // User-calibration points share offsets 32-40 with the recalculation
                            // coefficients, so only one of the two sets is stored per channel,
                            // chosen by type.
                            Array.Copy(BitConverter.GetBytes(aChan.UserCalibration.PointASource), 0, data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_A_SOURCE + aChanOffset, 4);
                            Array.Copy(BitConverter.GetBytes(aChan.UserCalibration.PointBSource), 0, data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_B_SOURCE + aChanOffset, 4);
                            Array.Copy(BitConverter.GetBytes(aChan.UserCalibration.PointATarget), 0, data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_A_TARGET + aChanOffset, 4);
                            Array.Copy(BitConverter.GetBytes(aChan.UserCalibration.PointBTarget), 0, data, aChanStartIndex + IDX_CHAN_USER_CALIBRATION_B_TARGET + aChanOffset, 4);
                        }

                        if (aChan.IsBinar || aChan.IsCounter)
                        {
                            //BinaryInputType
                            data[aChanStartIndex + IDX_CHAN_SETTINGS + aChanOffset].SetBit(BIT_CHAN_BINARY_INPUT_TYPE, aChan.BinaryInputType.Equals(BinaryInputTypeEnum.BySource));
                            //BinarDescriptionOn
                            EncodeULoggerString(aChan.BinarDescriptionOn, ref data, aChanStartIndex + IDX_CHAN_BINAR_STATE_DESCRIPTION_ON + aChanOffset, LEN_CHAN_BINAR_STATE_DESCRIPTION);
                            //BinarDescriptionOff
                            EncodeULoggerString(aChan.BinarDescriptionOff, ref data, aChanStartIndex + IDX_CHAN_BINAR_STATE_DESCRIPTION_OFF + aChanOffset, LEN_CHAN_BINAR_STATE_DESCRIPTION);
                            //BinarSymbol
                            data[aChanStartIndex + IDX_CHAN_BINAR_LCD_SYMBOL + aChanOffset] = (byte)aChan.BinarSymbol;
                        }

                        // Alarm bytes, SMS bitmaps and texts come next, then cable correction and
                        // service adjustment, all at the same offsets decode reads.
                        EncodeChannelAlarms(chanIdx, aChanOffset, aChan);

                        EncodeCableCorrection(aChanStartIndex, aChanOffset, aChan);

                        //Service Adjustment
                        aAdjsOffset = chanIdx * LEN_CHAN_SERVICE_ADJUSTMENT_POINTS_SETTING;
                        // Example: slot 5 writes its points at admin + 80 and its constants at
                        // admin + 168 and 172.
                        aAdjsAdminOffset = chanIdx * LEN_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANTS + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT;

                        Array.Copy(BitConverter.GetBytes(aChan.ServiceAdjustment.PointAValue), 0, this.data, aChanAdjustStartIndex + aAdjsOffset + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_VALUE, 4);
                        Array.Copy(BitConverter.GetBytes(aChan.ServiceAdjustment.PointBValue), 0, this.data, aChanAdjustStartIndex + aAdjsOffset + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_VALUE, 4);
                        Array.Copy(BitConverter.GetBytes(aChan.ServiceAdjustment.PointAADC), 0, this.data, aChanAdjustStartIndex + aAdjsOffset + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_A_ADC, 4);
                        Array.Copy(BitConverter.GetBytes(aChan.ServiceAdjustment.PointBADC), 0, this.data, aChanAdjustStartIndex + aAdjsOffset + IDX_CHAN_SERVICE_ADJUSTMENT_POINT_B_ADC, 4);
                        Array.Copy(BitConverter.GetBytes(aChan.ServiceAdjustment.CalibConstK), 0, this.data, aChanAdjustStartIndex + aAdjsAdminOffset + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_K, 4);
                        Array.Copy(BitConverter.GetBytes(aChan.ServiceAdjustment.CalibConstQ), 0, this.data, aChanAdjustStartIndex + aAdjsAdminOffset + IDX_CHAN_SERVICE_ADJUSTMENT_CALIBRATION_CONSTANT_Q, 4);
                    }
                }
            }
            catch
            {
                this.errSum.AddError(ConfigurationBuilderULoggerErrorEnum.channelSectionEncodeError);
            }
        }

//---------------------------------------------------------------------------------
        public bool Encode(Configuration.Types.Configuration aInput, ref byte[] aOutput, int aIndex, out ConfigurationBuilderError aError)
        {
            // Encodes aInput into aOutput from aIndex and returns true when no error was recorded.
            // The buffer must hold 0xE00 bytes from aIndex, otherwise ArgumentException is thrown.
            // Sections write only their own fields, so bytes the configuration does not describe
            // keep their current values.
            aError = new ConfigurationBuilderULoggerError();

            if ((aIndex < 0) || ((aOutput.Length - aIndex) < 0xE00))
            {
                throw new ArgumentException(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage3);
            }

            // Shared state for all section helpers is set here. A configuration that is not a
            // ConfigurationULogger leaves conf null, and the first helper that uses it throws out
            // of Encode.
            errSum = aError as ConfigurationBuilderULoggerError;

            conf = aInput as ConfigurationULogger;

            confStartIndex = aIndex;

            data = aOutput;

            // The general alarm flags are derived before the global section writes them.
            OptimizeGlobalAlarmSignalingSettings();

            EncodeSectionAdmin();

            EncodeSectionGlobal();

            EncodeSectionModemConfiguration();

            EncodeSectionChannelConfiguration();

            // CO2 monitor bytes are written only for device kind 0x80.
            if (conf.DevKind == 0x80)
            {
                EncodeCO2Monitor();
            }

            // Runs last, after every section and the CO2 block have been written. It is called on
            // each block start that ValidateCRC checks on decode, plus the global-additions block.
            SetConfCRC16(data, confStartIndex + IDX_FLASH_AREA_ADMIN);
            SetConfCRC16(data, confStartIndex + IDX_FLASH_AREA_GLOBAL);
            SetConfCRC16(data, confStartIndex + IDX_FLASH_AREA_CHANNELS);
            SetConfCRC16(data, confStartIndex + IDX_FLASH_AREA_CHANNELS + 0x100);
            SetConfCRC16(data, confStartIndex + IDX_FLASH_AREA_CHANNELS + 0x200);
            SetConfCRC16(data, confStartIndex + IDX_FLASH_AREA_CHANNELS + 0x300);
            SetConfCRC16(data, confStartIndex + IDX_FLASH_AREA_GLOBAL_ADDITIONS);
            SetConfCRC16(data, confStartIndex + IDX_FLASH_AREA_MODEM);

            // Errors recorded by any section make the result false; the buffer still holds
            // whatever the sections wrote.
            return !aError.IsError;
        }

        /// <summary>
        /// Decode without device-time information: both times are passed as DateTime values with
        /// zero ticks and low voltage as false.
        /// </summary>
        public bool Decode(byte[] aInput, int aIndex, Configuration.Types.Configuration aOutput, Melvitia.Types.FirmwareMelvitiaType aFw, out ConfigurationBuilderError aErrorSummary)
        {
            return this.Decode(aInput, aIndex, aOutput, new DateTime(0L), new DateTime(0L), false, aFw, out aErrorSummary);
        }

        /// <summary>
        /// Fills aOutput from the image at aIndex and returns true when no section recorded an
        /// error. aOutput must be a ConfigurationULogger, since the cast throws otherwise, and aFw
        /// must be non-null. Sections run in dependency order: factory, admin, global, modem and
        /// channels, then the derived alarm flags and, for kind 0x80, the CO2 monitor block.
        /// </summary>
        public bool Decode(byte[] aInput, int aIndex, Configuration.Types.Configuration aOutput, DateTime aDeviceTime, DateTime aRelatedSystemTime, bool aLowVoltage, FirmwareMelvitiaType aFw, out ConfigurationBuilderError aErrorSummary)
        {
            aErrorSummary = new ConfigurationBuilderULoggerError();
            data = aInput;

            conf = (ConfigurationULogger)aOutput;

            errSum = aErrorSummary as ConfigurationBuilderULoggerError;

            // Time and low-voltage state are set before the firmware check, so they are applied
            // even when Decode returns false for a null aFw.
            conf.SetTime(aDeviceTime, aRelatedSystemTime, false);
            conf.LowVoltage = aLowVoltage;

            if (aFw == null)
            {
                errSum.AddError(ConfigurationBuilderULoggerErrorEnum.firmwareNullError);
                return false;
            }

            // Set before any section runs, ahead of the firmware-dependent branches in the global
            // and modem sections.
            conf.Firmware = aFw;

            // Only the start index is checked here, not the image length.
            if ((aIndex < 0) || (aIndex > aInput.Length))
            {
                throw new ArgumentException(Melvitia.Configuration.Builder.Resources.StrLocal.ExcMessage7);
            }

            confStartIndex = aIndex;

            DecodeSectionFactorySettings(errSum);

            DecodeSectionAdminConfiguration(errSum);

            DecodeSectionGlobalConfiguration(errSum);

            DecodeSectionModemConfiguration(errSum);

            DecodeSectionChannelConfiguration(errSum);

            // Runs after channels are decoded, because it reads their alarm settings.
            OptimizeGlobalAlarmSignalingSettings();

            if (conf.DevKind == 0x80)
            {
                DecodeSectionCO2Monitor(errSum);
            }

            return !aErrorSummary.IsError;
        }


        //-----------------------
        private bool ValidateCRC(byte[] aInput, int aIndex, int aSize)
        {
            // Compares the CRC stored in the two bytes after the checked range with
            // Crc16.CalcCRC16 over aSize bytes from aIndex. The stored value is high byte first
            // and is reversed before BitConverter reads it, so bytes 0x12 0x34 give 0x1234 on a
            // little-endian platform.
            ushort aTempCRC;


            byte[] aCRC = new byte[2];


            Array.Copy(aInput, aIndex + aSize, aCRC, 0, 2);


            aTempCRC = BitConverter.ToUInt16(aCRC.Reverse().ToArray(), 0);



            ushort aCalculatedCRC = Crc16.CalcCRC16(aInput, aIndex, aSize);
            bool iValid = (aTempCRC == aCalculatedCRC);
            return iValid;
        }

        /// <summary>
        /// Writes a 7-byte configuration ID at offset. Byte 0 is the who-encoded value, bytes 1-4
        /// the seconds since the epoch of the wall-clock time (offset ignored), byte 5 the UTC
        /// offset in quarter hours and byte 6 the nonce. An undefined who-encoded value throws
        /// InvalidDataException before anything is written.
        /// </summary>
        public static void GenConfId(byte[] destBytes, int offset, ConfId_WhoEncodedEnum whoEncoded, DateTimeOffset dto, byte nonce)
        {
            if (!ConfId_WhoEncodedEnumValidValues.Contains((byte)whoEncoded))
            {
                throw new System.IO.InvalidDataException($"Inavlid value of whoEncoded: {whoEncoded}");
            }
            destBytes[offset] = (byte)whoEncoded;
            DtoToSecs2000(dto, true, destBytes, offset + 1);
            destBytes[offset + 5] = OffsetToTz15(dto.Offset);
            destBytes[offset + 6] = nonce;
        }

        /// <summary>
        /// Reads an ID written by GenConfId. A first byte that is not a ConfId_WhoEncodedEnum value
        /// throws InvalidDataException.
        /// </summary>
        public static void ParseConfId(byte[] sourceBytes, int offset, out ConfId_WhoEncodedEnum whoEncoded, out DateTimeOffset dto, out byte nonce)
        {
            if (sourceBytes == null)
            {
                throw new System.ArgumentNullException("sourceBytes");
            }

            bool noTimezone = false;
            // The length check admits a 6-byte form. Seven bytes from offset give the full ID;
            // exactly six give the form without a time-zone byte, where the time gets a zero
            // offset and the nonce comes from byte 5; fewer throw.
            if ((offset < 0) || (offset + 7 > sourceBytes.Length))
            {
                if (offset + 6 > sourceBytes.Length)
                {
                    throw new ArgumentOutOfRangeException();
                }
                noTimezone = true;
            }

            var whoEncodedByteVal = sourceBytes[offset];
            
            if (!ConfId_WhoEncodedEnumValidValues.Contains(whoEncodedByteVal))
            {
                throw new System.IO.InvalidDataException($"Inavlid value of whoEncoded: {whoEncodedByteVal}");
            }
            whoEncoded = (ConfId_WhoEncodedEnum)whoEncodedByteVal;
            if (!noTimezone)
            {
                // With a time-zone byte, the seconds are applied as wall-clock time with the
                // stored offset, the inverse of GenConfId's ignore-offset encoding.
                dto = Secs2000ToDto(sourceBytes, offset + 1, Tz15ToOffset(sourceBytes[offset + 5]));
                nonce = sourceBytes[offset + 6];
            }
            else
            {
                dto = Secs2000ToDto(sourceBytes, offset + 1, TimeSpan.Zero);
                nonce = sourceBytes[offset + 5];
            }
        }

        /// <summary>
        /// Converts a UTC offset to signed quarter hours in one byte, storing negatives in two's
        /// complement. Examples: +02:00 gives 8, +05:45 gives 23, and -05:00 gives -20, stored as
        /// 236. Math.Round rounds halves to even. 128 is the NaN result and is read back as a zero
        /// offset.
        /// </summary>
        public static byte OffsetToTz15(TimeSpan offset)
        {
            var doubleToRound = offset.TotalHours / 0.25;
            if (Double.IsNaN(doubleToRound))
            {
                return 128;
            }
            int val = (int)Math.Round(doubleToRound);
            if (val >= 0)
            {
                return (byte)val;
            }
            else
            {
                return (byte)(val + 256);
            }
        }

        /// <summary>
        /// Inverse of OffsetToTz15: 128 means zero and values above 127 are negative, so 236
        /// becomes -20 quarter hours, or -05:00. Bytes decoding to more than 14 hours either way,
        /// such as 127 for 31.75 hours, are rejected later by the DateTimeOffset constructor in
        /// Secs2000ToDto.
        /// </summary>
        public static TimeSpan Tz15ToOffset(byte a15minutTimezone)
        {
            if (a15minutTimezone == 128)
            {
                return TimeSpan.Zero;
            }
            int val = a15minutTimezone;

            if (val > 127) {
                val -= 256;
            }
            return TimeSpan.FromHours(val * 0.25);
        }

        /// <summary>
        /// Seconds from DTO_2000_1_1_UTC. With ignoreOffset the wall-clock parts are compared;
        /// otherwise the absolute instants are. One day after the epoch at +02:00 gives 86400 with
        /// ignoreOffset and 79200 without.
        /// </summary>
        public static uint DtoToSecs2000(DateTimeOffset dto, bool ignoreOffset)
        {
            return (uint) ( ignoreOffset ? ( dto.DateTime - DTO_2000_1_1_UTC.DateTime ).TotalSeconds : ( dto - DTO_2000_1_1_UTC ).TotalSeconds );
        }

        /// <summary>
        /// Writes the same value as 4 bytes in BitConverter byte order at aIndex.
        /// </summary>
        public static void DtoToSecs2000(DateTimeOffset dto, bool ignoreOffset, byte[] aBytes, int aIndex)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(DtoToSecs2000(dto, ignoreOffset)), 0, aBytes, aIndex, 4);
        }

        /// <summary>
        /// Builds a time whose wall-clock is the epoch plus the seconds, labelled with offset. No
        /// conversion between zones happens, so pairing it with DtoToSecs2000 in ignore-offset mode
        /// restores the original wall-clock time and offset.
        /// </summary>
        public static DateTimeOffset Secs2000ToDto(uint seconds, TimeSpan offset)
        {
            return new DateTimeOffset(DTO_2000_1_1_UTC.DateTime.AddSeconds(seconds), offset);
        }

        /// <summary>
        /// Reads the UInt32 at index and converts it as the overload above does.
        /// </summary>
        public static DateTimeOffset Secs2000ToDto(byte[] bytes, int index, TimeSpan offset)
        {
            return Secs2000ToDto(BitConverter.ToUInt32(bytes, index) , offset);
        }

    }
}
