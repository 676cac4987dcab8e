// Stand-in for the Delphi Commeter D configuration library wrapper (CommeterDLibrary, LibDConfiguration, LibDChannelConfiguration): parses and builds the 256-byte configuration block.
using System;
using System.Collections.Generic;

namespace DelphiToDotNetUtils
{
    /*
     * Commeter configuration block: EEPROM 0x1F00..0x1FFF as the service reads it (CommeterReadConfOpThread).
     * Multi-byte numbers are big-endian, floats IEEE single, dates BCD day/month/century/year, texts padded with 0xFF.
     *   0x00 flags: b0 DevDEV_ON, b1 PassProtect, b2 DiffChannel, b3 DPChannel; 0x01 temperature inputs type (0 internal, 1 external)
     *   0x02 record interval in seconds (uint32), 0x06 pressure offset (float), 0x0A production date
     *   0x12 record mode: 0 continual cyclic, 1 continual linear (non-cyclic), 2 manual (read by CommeterReadCurrentDevStatesOpThread)
     *   0x13 password hash (16 bytes)
     *   0x28 + 42 * (n - 1), channels 1..4: [0] b0 exists, b1 on, b2 switchable, b3 alarm, b5..b7 decimal places; [1] type;
     *        [2] alarm high, [6] alarm low, [10] calibration K, [14] calibration Q, [18] value low, [22] value high (float),
     *        [26] ADC low, [28] ADC high (uint16), [30] description (8), [38] unit (4)
     *   0xD0 device description (16), 0xEE device type, 0xF0 serial number (BCD), 0xF4 record type 0x1F, 0xF5 firmware version
     *        (all four read by CommeterPingOpThread / CommeterReadConfOpThread)
     * SetConfiguration writes what a user may change; the factory data (firmware, serial number, production date, computed channel
     * flags, channel descriptions, units, decimal places and switchability) stay as the image holds them.
     */

    /// <summary>Device part of a Commeter configuration.</summary>
    public struct LibDConfiguration
    {
        public int Firmware;
        public int SerialNumber;
        public int DeviceType;
        public byte[] Description;
        public int DescriptionLen;
        public double DateOfProduction;
        public bool DevDEV_ON;
        public bool ManualRecord;
        public int RecordIntervalSec;
        public bool NonCyclic;
        public bool PassProtect;
        public byte[] PassHash;
        public bool DiffChannel;
        public bool DPChannel;
        public double DevPressureOffset;
        public byte TemperatureInputsType;

        /// <summary>Allocates the arrays.</summary>
        public void Initialize()
        {
            Description = new byte[256];
            PassHash = new byte[CommeterDLibrary.PASS_HASH_LEN];
        }
    }

    /// <summary>One channel of a Commeter configuration.</summary>
    public struct LibDChannelConfiguration
    {
        public bool ChanExists;
        public int ChanNumber;
        public byte[] ChanDescription;
        public int ChanDescriptionLen;
        public int ChanType;
        public int ChanDecimalPlaces;
        public byte[] ChanUnit;
        public int ChanUnitLen;
        public bool ChanOn;
        public bool ChanSwitchable;
        public bool ChanAlarm;
        public double ChanAlarmH;
        public double ChanAlarmL;
        public double ChanCalK;
        public double ChanCalQ;
        public double ChanCalValueLo;
        public double ChanCalValueHi;
        public int ChanCalADCLo;
        public int ChanCalADCHi;

        /// <summary>Allocates the arrays; a new channel record describes an existing channel.</summary>
        public void Initialize()
        {
            ChanExists = true;
            ChanDescription = new byte[256];
            ChanUnit = new byte[256];
        }
    }

    /// <summary>Converts a Commeter configuration block to the library structures and back.</summary>
    public class CommeterDLibrary : ConfigurationLibrary<LibDConfiguration, LibDChannelConfiguration>
    {
        private const int IMAGE_LEN = 0x100;
        internal const int PASS_HASH_LEN = 16;
        private const int CHANNEL_COUNT = 4;
        private const byte RECORD_TYPE = 0x1F;

        private const int IDX_FLAGS = 0x00;
        private const int IDX_TEMP_INPUTS_TYPE = 0x01;
        private const int IDX_RECORD_INTERVAL = 0x02;
        private const int IDX_PRESSURE_OFFSET = 0x06;
        private const int IDX_PRODUCTION_DATE = 0x0A;
        private const int IDX_RECORD_MODE = 0x12;
        private const int IDX_PASS_HASH = 0x13;
        private const int IDX_CHANNELS = 0x28;
        private const int LEN_CHANNEL = 42;
        private const int IDX_DESCRIPTION = 0xD0;
        private const int LEN_DESCRIPTION = 16;
        private const int IDX_DEVICE_TYPE = 0xEE;
        private const int IDX_SERIAL_NUMBER = 0xF0;
        private const int IDX_RECORD_TYPE = 0xF4;
        private const int IDX_FIRMWARE = 0xF5;

        private const byte RECORD_MODE_CYCLIC = 0;
        private const byte RECORD_MODE_LINEAR = 1;
        private const byte RECORD_MODE_MANUAL = 2;

        /// <summary>Parses a configuration block read from a device.</summary>
        public void GetConfiguration(byte[] raw)
        {
            if (!CheckImage(raw, IMAGE_LEN, "block"))
                return;
            if (raw[IDX_RECORD_TYPE] != RECORD_TYPE)
            {
                ErrorReports.Add("The block is not a configuration record (type 0x" + raw[IDX_RECORD_TYPE].ToString("X2") + ").");
                return;
            }

            try
            {
                LibDConfiguration c = new LibDConfiguration();
                c.Initialize();
                c.Firmware = raw[IDX_FIRMWARE];
                c.SerialNumber = LibImage.GetBcdSerial(raw, IDX_SERIAL_NUMBER);
                c.DeviceType = raw[IDX_DEVICE_TYPE];
                c.Description = LibImage.GetText(raw, IDX_DESCRIPTION, LEN_DESCRIPTION, out c.DescriptionLen);
                c.DateOfProduction = LibImage.GetBcdDate(raw, IDX_PRODUCTION_DATE);
                c.DevDEV_ON = LibImage.GetBit(raw, IDX_FLAGS, 0);
                c.PassProtect = LibImage.GetBit(raw, IDX_FLAGS, 1);
                c.DiffChannel = LibImage.GetBit(raw, IDX_FLAGS, 2);
                c.DPChannel = LibImage.GetBit(raw, IDX_FLAGS, 3);
                c.TemperatureInputsType = raw[IDX_TEMP_INPUTS_TYPE];
                c.RecordIntervalSec = LibImage.GetInt32(raw, IDX_RECORD_INTERVAL);
                c.DevPressureOffset = LibImage.GetFloat(raw, IDX_PRESSURE_OFFSET);
                Array.Copy(raw, IDX_PASS_HASH, c.PassHash, 0, PASS_HASH_LEN);
                c.ManualRecord = raw[IDX_RECORD_MODE] == RECORD_MODE_MANUAL;
                c.NonCyclic = raw[IDX_RECORD_MODE] == RECORD_MODE_LINEAR;

                List<LibDChannelConfiguration> channels = new List<LibDChannelConfiguration>();
                for (int n = 1; n <= CHANNEL_COUNT; n++)
                {
                    LibDChannelConfiguration ch = new LibDChannelConfiguration();
                    ch.Initialize();
                    ch.ChanNumber = n;

                    int idx = IDX_CHANNELS + LEN_CHANNEL * (n - 1);
                    ch.ChanExists = LibImage.GetBit(raw, idx, 0);
                    ch.ChanOn = LibImage.GetBit(raw, idx, 1);
                    ch.ChanSwitchable = LibImage.GetBit(raw, idx, 2);
                    ch.ChanAlarm = LibImage.GetBit(raw, idx, 3);
                    ch.ChanDecimalPlaces = raw[idx] >> 5;
                    ch.ChanType = raw[idx + 1];
                    ch.ChanAlarmH = LibImage.GetFloat(raw, idx + 2);
                    ch.ChanAlarmL = LibImage.GetFloat(raw, idx + 6);
                    ch.ChanCalK = LibImage.GetFloat(raw, idx + 10);
                    ch.ChanCalQ = LibImage.GetFloat(raw, idx + 14);
                    ch.ChanCalValueLo = LibImage.GetFloat(raw, idx + 18);
                    ch.ChanCalValueHi = LibImage.GetFloat(raw, idx + 22);
                    ch.ChanCalADCLo = LibImage.GetUInt16(raw, idx + 26);
                    ch.ChanCalADCHi = LibImage.GetUInt16(raw, idx + 28);
                    ch.ChanDescription = LibImage.GetText(raw, idx + 30, 8, out ch.ChanDescriptionLen);
                    ch.ChanUnit = LibImage.GetText(raw, idx + 38, 4, out ch.ChanUnitLen);
                    channels.Add(ch);
                }

                Configuration = c;
                ChannelsConfiguration = channels;
            }
            catch (FormatException ex)
            {
                ErrorReports.Add(ex.Message);
            }
        }

        /// <summary>Writes the user part of Configuration and ChannelsConfiguration into the block (a new one when raw is null).</summary>
        public void SetConfiguration(ref byte[] raw)
        {
            ErrorReports.Clear();
            LibDConfiguration c = Configuration;
            byte[] img = LibImage.Target(raw, IMAGE_LEN);
            img[IDX_RECORD_TYPE] = RECORD_TYPE;

            img[IDX_DEVICE_TYPE] = (byte)c.DeviceType;
            LibImage.SetText(img, IDX_DESCRIPTION, LEN_DESCRIPTION, c.Description);
            LibImage.SetBit(img, IDX_FLAGS, 0, c.DevDEV_ON);
            LibImage.SetBit(img, IDX_FLAGS, 1, c.PassProtect);
            img[IDX_TEMP_INPUTS_TYPE] = c.TemperatureInputsType;
            LibImage.SetFloat(img, IDX_PRESSURE_OFFSET, (float)c.DevPressureOffset);
            if (c.PassHash != null)
                Array.Copy(c.PassHash, 0, img, IDX_PASS_HASH, Math.Min(PASS_HASH_LEN, c.PassHash.Length));
            if (c.ManualRecord)
            {
                img[IDX_RECORD_MODE] = RECORD_MODE_MANUAL;
            }
            else
            {
                img[IDX_RECORD_MODE] = c.NonCyclic ? RECORD_MODE_LINEAR : RECORD_MODE_CYCLIC;
                LibImage.SetInt32(img, IDX_RECORD_INTERVAL, c.RecordIntervalSec);
            }

            foreach (LibDChannelConfiguration ch in ChannelsConfiguration)
            {
                int n = ch.ChanNumber;
                if (!CheckChannelNumber(n, CHANNEL_COUNT))
                    return;

                int idx = IDX_CHANNELS + LEN_CHANNEL * (n - 1);
                LibImage.SetBit(img, idx, 0, ch.ChanExists);
                LibImage.SetBit(img, idx, 1, ch.ChanOn);
                LibImage.SetBit(img, idx, 3, ch.ChanAlarm);
                img[idx + 1] = (byte)ch.ChanType;
                LibImage.SetFloat(img, idx + 2, (float)ch.ChanAlarmH);
                LibImage.SetFloat(img, idx + 6, (float)ch.ChanAlarmL);
                LibImage.SetFloat(img, idx + 10, (float)ch.ChanCalK);
                LibImage.SetFloat(img, idx + 14, (float)ch.ChanCalQ);
                LibImage.SetFloat(img, idx + 18, (float)ch.ChanCalValueLo);
                LibImage.SetFloat(img, idx + 22, (float)ch.ChanCalValueHi);
                LibImage.SetUInt16(img, idx + 26, ch.ChanCalADCLo);
                LibImage.SetUInt16(img, idx + 28, ch.ChanCalADCHi);
            }

            raw = img;
        }
    }
}
