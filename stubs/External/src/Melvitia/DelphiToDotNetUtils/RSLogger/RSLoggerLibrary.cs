// Stand-in for the Delphi RS-logger configuration library wrapper (RSLoggerLibrary, LibConfiguration, LibChannelConfiguration, RSLoggers): parses and builds the 512-byte configuration EEPROM image.
using System;
using System.Collections.Generic;
using DelphiToDotNetUtils;

namespace Melvitia.DelphiToDotNetUtils.RSLogger
{
    /*
     * RS-logger configuration image: EEPROM 0x000..0x1FF as the service reads it (RSLoggerReadConfOpThread).
     * Multi-byte numbers are big-endian, floats IEEE single, dates BCD day/month/century/year, texts padded with 0xFF.
     *   0x000 flags: b0 DevDEV_ON, b1 DevBIN_ON, b2 DevMAG_ON, b3 DevMAG_OFF, b4 DevDLY_ON, b5 DevMOD_SAV_ON, b6 DevMIMO_AL, b7 NonCyclic
     *   0x001 flags: b0 DevLEVEL_ON, b1 DevOVRFL_ON, b2 DevCounterIncrement, b3 DevDisp_on, b4 DevIndal_trv, b5 DevMinmax_on, b6 DevCMM_MAG, b7 PassProtect
     *   0x002 flags: b0 ShowDP, b1 ShowDiff, b2 ShowBinCh, b3 ShowVoltCh, b4 DiffChannel, b5 DiffCounterChannel, b6 DPChannel, b7 DevADCLin
     *   0x004 device type (uint16; read by RSLoggerPingOpThread), 0x006 record interval in seconds (uint32)
     *   0x00A nominal and 0x00C actual battery capacity (uint16), 0x00E battery capacity in percent, 0x012 kept (battery exchange mark)
     *   0x013 measuring cycles count (uint32), 0x018 battery calibration constant (float), 0x01C password hash (16 bytes)
     *   0x030 + 10 * (n - 1), channels 1..6: [0] b0 exists, b1 on, b2 external, b3 switchable, b4 alarm, b5..b7 decimal places;
     *         [1] type; [2] alarm high, [6] alarm low (float)
     *   0x06C + 24 * (n - 1), channels 1..6: description (8), unit (4), binary ON text (6), binary OFF text (6)
     *   0x0FC company code (kept), 0x100 serial number (BCD), 0x104 production date, 0x108 battery replacement date
     *         (as RSLoggerSetBaterryExchangeOpThread writes it), 0x110 device description (32; read by RSLoggerPingOpThread)
     *   0x130 + 48 * (n - 1), channels 1..4 (5 and 6 are computed channels and hold no calibration): service K, Q, value low, value high
     *         (float), ADC low, ADC high, reference ADC low, reference ADC high (uint16), user calibration from low, from high, to low,
     *         to high, user K, user Q (float)
     *   0x1F0 ADC linearisation corrections (8 signed bytes)
     * RSLoggerPingOpThread reads 0x080..0x17F (EEPROM read: address high, address low, count - 1), so its indexes 124, 128 and 144
     * are 0x0FC, 0x100 and 0x110 here. The firmware version is not in the image: the caller passes it to GetConfiguration.
     */

    /// <summary>RS-logger device kinds (the library's device type numbers).</summary>
    public enum RSLoggers
    {
        rsTH = 0,
        rsTHRF = 1,
        rsTHDRF = 2,
        rsTC = 3,
        rsTCRF = 4,
        rsTU = 5,
        rsSG = 6,
        rsSGE = 7,
        rsSGRF = 8,
        rsSGX = 9,
        rsSGMINI1 = 10,
        rsDL2 = 11,
        rsDL5 = 12,
        rsDLRF = 13,
        rsBL = 14,
        rsBLX = 15,
        rsMUX = 16,
    }

    /// <summary>Device part of an RS-logger configuration.</summary>
    public struct LibConfiguration
    {
        public int Firmware;
        public int SerialNumber;
        public int DeviceType;
        public byte[] Description;
        public int DescriptionLen;
        public double DateOfProduction;
        public bool DevDEV_ON;
        public bool DevBIN_ON;
        public bool DevMAG_ON;
        public bool DevMAG_OFF;
        public bool DevDLY_ON;
        public bool DevMOD_SAV_ON;
        public double DateOfBatteryReplace;
        public int DevBatNomCapacity;
        public int DevBatActCapacity;
        public int DevBatPercCapacity;
        public double DevBattCalibration;
        public int MeasuringCyclesCount;
        public bool DevMIMO_AL;
        public int RecordIntervalSec;
        public bool NonCyclic;
        public bool DevLEVEL_ON;
        public bool DevOVRFL_ON;
        public bool DevCounterIncrement;
        public bool DevDisp_on;
        public bool DevIndal_trv;
        public bool DevMinmax_on;
        public bool DevCMM_MAG;
        public bool ShowDP;
        public bool ShowDiff;
        public bool ShowBinCh;
        public bool ShowVoltCh;
        public bool PassProtect;
        public byte[] PassHash;
        public bool DiffChannel;
        public bool DiffCounterChannel;
        public bool DPChannel;
        public bool DevADCLin;
        public int[] DevADCLinCorr;

        /// <summary>Allocates the arrays.</summary>
        public void Initialize()
        {
            Description = new byte[256];
            PassHash = new byte[RSLoggerLibrary.PASS_HASH_LEN];
            DevADCLinCorr = new int[RSLoggerLibrary.ADC_LIN_CORR_LEN];
        }
    }

    /// <summary>One channel of an RS-logger configuration.</summary>
    public struct LibChannelConfiguration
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
        public bool ChanExternal;
        public bool ChanSwitchable;
        public byte[] ChanBinOnDescription;
        public int ChanBinOnDescriptionLen;
        public byte[] ChanBinOffDescription;
        public int ChanBinOffDescriptionLen;
        public bool ChanAlarm;
        public double ChanAlarmH;
        public double ChanAlarmL;
        public double ChanUserCalFromLo;
        public double ChanUserCalFromHi;
        public double ChanUserCalToLo;
        public double ChanUserCalToHi;
        public double chanUserCalK;
        public double chanUserCalQ;
        public double ChanCalK;
        public double ChanCalQ;
        public double ChanCalValueLo;
        public double ChanCalValueHi;
        public int ChanCalADCLo;
        public int ChanCalADCHi;
        public int ChanRefADCLo;
        public int ChanRefADCHi;

        /// <summary>Allocates the arrays; a new channel record describes an existing channel.</summary>
        public void Initialize()
        {
            ChanExists = true;
            ChanDescription = new byte[256];
            ChanUnit = new byte[256];
            ChanBinOnDescription = new byte[256];
            ChanBinOffDescription = new byte[256];
        }
    }

    /// <summary>Converts an RS-logger configuration image to the library structures and back.</summary>
    public class RSLoggerLibrary : ConfigurationLibrary<LibConfiguration, LibChannelConfiguration>
    {
        private const int IMAGE_LEN = 0x200;
        internal const int PASS_HASH_LEN = 16;
        internal const int ADC_LIN_CORR_LEN = 8;
        private const int CHANNEL_COUNT = 6;
        private const int CALIBRATED_CHANNEL_COUNT = 4;

        private const int IDX_FLAGS_A = 0x000;
        private const int IDX_FLAGS_B = 0x001;
        private const int IDX_FLAGS_C = 0x002;
        private const int IDX_DEVICE_TYPE = 0x004;
        private const int IDX_RECORD_INTERVAL = 0x006;
        private const int IDX_BAT_NOM_CAPACITY = 0x00A;
        private const int IDX_BAT_ACT_CAPACITY = 0x00C;
        private const int IDX_BAT_PERC_CAPACITY = 0x00E;
        private const int IDX_MEAS_CYCLES = 0x013;
        private const int IDX_BAT_CALIBRATION = 0x018;
        private const int IDX_PASS_HASH = 0x01C;
        private const int IDX_CHANNELS = 0x030;
        private const int LEN_CHANNEL = 10;
        private const int IDX_CHANNEL_TEXTS = 0x06C;
        private const int LEN_CHANNEL_TEXTS = 24;
        private const int IDX_COMPANY_CODE = 0x0FC;
        private const int IDX_SERIAL_NUMBER = 0x100;
        private const int IDX_PRODUCTION_DATE = 0x104;
        private const int IDX_BATTERY_DATE = 0x108;
        private const int IDX_DESCRIPTION = 0x110;
        private const int LEN_DESCRIPTION = 32;
        private const int IDX_CALIBRATIONS = 0x130;
        private const int LEN_CALIBRATION = 48;
        private const int IDX_ADC_LIN_CORR = 0x1F0;

        /// <summary>Parses a configuration image read from a device with the given firmware version.</summary>
        public void GetConfiguration(byte[] raw, int fw)
        {
            if (!CheckImage(raw, IMAGE_LEN, "image"))
                return;
            if (LibImage.GetUInt16(raw, IDX_DEVICE_TYPE) == 0xFFFF)
            {
                ErrorReports.Add("The configuration image is erased (no device type).");
                return;
            }

            try
            {
                LibConfiguration c = new LibConfiguration();
                c.Initialize();
                c.Firmware = fw;
                c.SerialNumber = LibImage.GetBcdSerial(raw, IDX_SERIAL_NUMBER);
                c.DeviceType = LibImage.GetUInt16(raw, IDX_DEVICE_TYPE);
                c.Description = LibImage.GetText(raw, IDX_DESCRIPTION, LEN_DESCRIPTION, out c.DescriptionLen);
                c.DateOfProduction = LibImage.GetBcdDate(raw, IDX_PRODUCTION_DATE);
                c.DateOfBatteryReplace = LibImage.GetBcdDate(raw, IDX_BATTERY_DATE);

                c.DevDEV_ON = LibImage.GetBit(raw, IDX_FLAGS_A, 0);
                c.DevBIN_ON = LibImage.GetBit(raw, IDX_FLAGS_A, 1);
                c.DevMAG_ON = LibImage.GetBit(raw, IDX_FLAGS_A, 2);
                c.DevMAG_OFF = LibImage.GetBit(raw, IDX_FLAGS_A, 3);
                c.DevDLY_ON = LibImage.GetBit(raw, IDX_FLAGS_A, 4);
                c.DevMOD_SAV_ON = LibImage.GetBit(raw, IDX_FLAGS_A, 5);
                c.DevMIMO_AL = LibImage.GetBit(raw, IDX_FLAGS_A, 6);
                c.NonCyclic = LibImage.GetBit(raw, IDX_FLAGS_A, 7);
                c.DevLEVEL_ON = LibImage.GetBit(raw, IDX_FLAGS_B, 0);
                c.DevOVRFL_ON = LibImage.GetBit(raw, IDX_FLAGS_B, 1);
                c.DevCounterIncrement = LibImage.GetBit(raw, IDX_FLAGS_B, 2);
                c.DevDisp_on = LibImage.GetBit(raw, IDX_FLAGS_B, 3);
                c.DevIndal_trv = LibImage.GetBit(raw, IDX_FLAGS_B, 4);
                c.DevMinmax_on = LibImage.GetBit(raw, IDX_FLAGS_B, 5);
                c.DevCMM_MAG = LibImage.GetBit(raw, IDX_FLAGS_B, 6);
                c.PassProtect = LibImage.GetBit(raw, IDX_FLAGS_B, 7);
                c.ShowDP = LibImage.GetBit(raw, IDX_FLAGS_C, 0);
                c.ShowDiff = LibImage.GetBit(raw, IDX_FLAGS_C, 1);
                c.ShowBinCh = LibImage.GetBit(raw, IDX_FLAGS_C, 2);
                c.ShowVoltCh = LibImage.GetBit(raw, IDX_FLAGS_C, 3);
                c.DiffChannel = LibImage.GetBit(raw, IDX_FLAGS_C, 4);
                c.DiffCounterChannel = LibImage.GetBit(raw, IDX_FLAGS_C, 5);
                c.DPChannel = LibImage.GetBit(raw, IDX_FLAGS_C, 6);
                c.DevADCLin = LibImage.GetBit(raw, IDX_FLAGS_C, 7);

                c.RecordIntervalSec = LibImage.GetInt32(raw, IDX_RECORD_INTERVAL);
                c.DevBatNomCapacity = LibImage.GetUInt16(raw, IDX_BAT_NOM_CAPACITY);
                c.DevBatActCapacity = LibImage.GetUInt16(raw, IDX_BAT_ACT_CAPACITY);
                c.DevBatPercCapacity = raw[IDX_BAT_PERC_CAPACITY];
                c.MeasuringCyclesCount = LibImage.GetInt32(raw, IDX_MEAS_CYCLES);
                c.DevBattCalibration = LibImage.GetFloat(raw, IDX_BAT_CALIBRATION);
                for (int i = 0; i < ADC_LIN_CORR_LEN; i++)
                    c.DevADCLinCorr[i] = (sbyte)raw[IDX_ADC_LIN_CORR + i];
                Array.Copy(raw, IDX_PASS_HASH, c.PassHash, 0, PASS_HASH_LEN);

                List<LibChannelConfiguration> channels = new List<LibChannelConfiguration>();
                for (int n = 1; n <= CHANNEL_COUNT; n++)
                {
                    LibChannelConfiguration ch = new LibChannelConfiguration();
                    ch.Initialize();
                    ch.ChanNumber = n;

                    int idx = IDX_CHANNELS + LEN_CHANNEL * (n - 1);
                    ch.ChanExists = LibImage.GetBit(raw, idx, 0);
                    ch.ChanOn = LibImage.GetBit(raw, idx, 1);
                    ch.ChanExternal = LibImage.GetBit(raw, idx, 2);
                    ch.ChanSwitchable = LibImage.GetBit(raw, idx, 3);
                    ch.ChanAlarm = LibImage.GetBit(raw, idx, 4);
                    ch.ChanDecimalPlaces = raw[idx] >> 5;
                    ch.ChanType = raw[idx + 1];
                    ch.ChanAlarmH = LibImage.GetFloat(raw, idx + 2);
                    ch.ChanAlarmL = LibImage.GetFloat(raw, idx + 6);

                    idx = IDX_CHANNEL_TEXTS + LEN_CHANNEL_TEXTS * (n - 1);
                    ch.ChanDescription = LibImage.GetText(raw, idx, 8, out ch.ChanDescriptionLen);
                    ch.ChanUnit = LibImage.GetText(raw, idx + 8, 4, out ch.ChanUnitLen);
                    ch.ChanBinOnDescription = LibImage.GetText(raw, idx + 12, 6, out ch.ChanBinOnDescriptionLen);
                    ch.ChanBinOffDescription = LibImage.GetText(raw, idx + 18, 6, out ch.ChanBinOffDescriptionLen);

                    if (n <= CALIBRATED_CHANNEL_COUNT)
                    {
                        idx = IDX_CALIBRATIONS + LEN_CALIBRATION * (n - 1);
                        ch.ChanCalK = LibImage.GetFloat(raw, idx);
                        ch.ChanCalQ = LibImage.GetFloat(raw, idx + 4);
                        ch.ChanCalValueLo = LibImage.GetFloat(raw, idx + 8);
                        ch.ChanCalValueHi = LibImage.GetFloat(raw, idx + 12);
                        ch.ChanCalADCLo = LibImage.GetUInt16(raw, idx + 16);
                        ch.ChanCalADCHi = LibImage.GetUInt16(raw, idx + 18);
                        ch.ChanRefADCLo = LibImage.GetUInt16(raw, idx + 20);
                        ch.ChanRefADCHi = LibImage.GetUInt16(raw, idx + 22);
                        ch.ChanUserCalFromLo = LibImage.GetFloat(raw, idx + 24);
                        ch.ChanUserCalFromHi = LibImage.GetFloat(raw, idx + 28);
                        ch.ChanUserCalToLo = LibImage.GetFloat(raw, idx + 32);
                        ch.ChanUserCalToHi = LibImage.GetFloat(raw, idx + 36);
                        ch.chanUserCalK = LibImage.GetFloat(raw, idx + 40);
                        ch.chanUserCalQ = LibImage.GetFloat(raw, idx + 44);
                    }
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

        /// <summary>Writes Configuration and ChannelsConfiguration into the image (a new one when raw is null); other bytes are kept.</summary>
        public void SetConfiguration(ref byte[] raw)
        {
            ErrorReports.Clear();
            LibConfiguration c = Configuration;
            byte[] img = LibImage.Target(raw, IMAGE_LEN);
            if (raw == null)
            {
                for (int i = 0; i < 4; i++)
                    img[IDX_COMPANY_CODE + i] = 0xFF;
            }

            if (c.SerialNumber < 0 || c.SerialNumber > 99999999)
            {
                ErrorReports.Add("The serial number " + c.SerialNumber + " does not fit 4 BCD bytes.");
                return;
            }

            LibImage.SetBcdSerial(img, IDX_SERIAL_NUMBER, c.SerialNumber);
            LibImage.SetUInt16(img, IDX_DEVICE_TYPE, c.DeviceType);
            LibImage.SetText(img, IDX_DESCRIPTION, LEN_DESCRIPTION, c.Description);
            LibImage.SetBcdDate(img, IDX_PRODUCTION_DATE, c.DateOfProduction);
            LibImage.SetBcdDate(img, IDX_BATTERY_DATE, c.DateOfBatteryReplace);

            LibImage.SetBit(img, IDX_FLAGS_A, 0, c.DevDEV_ON);
            LibImage.SetBit(img, IDX_FLAGS_A, 1, c.DevBIN_ON);
            LibImage.SetBit(img, IDX_FLAGS_A, 2, c.DevMAG_ON);
            LibImage.SetBit(img, IDX_FLAGS_A, 3, c.DevMAG_OFF);
            LibImage.SetBit(img, IDX_FLAGS_A, 4, c.DevDLY_ON);
            LibImage.SetBit(img, IDX_FLAGS_A, 5, c.DevMOD_SAV_ON);
            LibImage.SetBit(img, IDX_FLAGS_A, 6, c.DevMIMO_AL);
            LibImage.SetBit(img, IDX_FLAGS_A, 7, c.NonCyclic);
            LibImage.SetBit(img, IDX_FLAGS_B, 0, c.DevLEVEL_ON);
            LibImage.SetBit(img, IDX_FLAGS_B, 1, c.DevOVRFL_ON);
            LibImage.SetBit(img, IDX_FLAGS_B, 2, c.DevCounterIncrement);
            LibImage.SetBit(img, IDX_FLAGS_B, 3, c.DevDisp_on);
            LibImage.SetBit(img, IDX_FLAGS_B, 4, c.DevIndal_trv);
            LibImage.SetBit(img, IDX_FLAGS_B, 5, c.DevMinmax_on);
            LibImage.SetBit(img, IDX_FLAGS_B, 6, c.DevCMM_MAG);
            LibImage.SetBit(img, IDX_FLAGS_B, 7, c.PassProtect);
            LibImage.SetBit(img, IDX_FLAGS_C, 0, c.ShowDP);
            LibImage.SetBit(img, IDX_FLAGS_C, 1, c.ShowDiff);
            LibImage.SetBit(img, IDX_FLAGS_C, 2, c.ShowBinCh);
            LibImage.SetBit(img, IDX_FLAGS_C, 3, c.ShowVoltCh);
            LibImage.SetBit(img, IDX_FLAGS_C, 4, c.DiffChannel);
            LibImage.SetBit(img, IDX_FLAGS_C, 5, c.DiffCounterChannel);
            LibImage.SetBit(img, IDX_FLAGS_C, 6, c.DPChannel);
            LibImage.SetBit(img, IDX_FLAGS_C, 7, c.DevADCLin);

            LibImage.SetInt32(img, IDX_RECORD_INTERVAL, c.RecordIntervalSec);
            LibImage.SetUInt16(img, IDX_BAT_NOM_CAPACITY, c.DevBatNomCapacity);
            LibImage.SetUInt16(img, IDX_BAT_ACT_CAPACITY, c.DevBatActCapacity);
            img[IDX_BAT_PERC_CAPACITY] = (byte)c.DevBatPercCapacity;
            LibImage.SetInt32(img, IDX_MEAS_CYCLES, c.MeasuringCyclesCount);
            LibImage.SetFloat(img, IDX_BAT_CALIBRATION, (float)c.DevBattCalibration);
            for (int i = 0; c.DevADCLinCorr != null && i < Math.Min(ADC_LIN_CORR_LEN, c.DevADCLinCorr.Length); i++)
            {
                if (c.DevADCLinCorr[i] < sbyte.MinValue || c.DevADCLinCorr[i] > sbyte.MaxValue)
                {
                    ErrorReports.Add("The ADC linearisation correction " + c.DevADCLinCorr[i] + " does not fit a signed byte.");
                    return;
                }
                img[IDX_ADC_LIN_CORR + i] = (byte)c.DevADCLinCorr[i];
            }
            if (c.PassHash != null)
                Array.Copy(c.PassHash, 0, img, IDX_PASS_HASH, Math.Min(PASS_HASH_LEN, c.PassHash.Length));

            foreach (LibChannelConfiguration ch in ChannelsConfiguration)
            {
                int n = ch.ChanNumber;
                if (!CheckChannelNumber(n, CHANNEL_COUNT))
                    return;

                int idx = IDX_CHANNELS + LEN_CHANNEL * (n - 1);
                img[idx] = (byte)(ch.ChanDecimalPlaces << 5);
                LibImage.SetBit(img, idx, 0, ch.ChanExists);
                LibImage.SetBit(img, idx, 1, ch.ChanOn);
                LibImage.SetBit(img, idx, 2, ch.ChanExternal);
                LibImage.SetBit(img, idx, 3, ch.ChanSwitchable);
                LibImage.SetBit(img, idx, 4, ch.ChanAlarm);
                img[idx + 1] = (byte)ch.ChanType;
                LibImage.SetFloat(img, idx + 2, (float)ch.ChanAlarmH);
                LibImage.SetFloat(img, idx + 6, (float)ch.ChanAlarmL);

                idx = IDX_CHANNEL_TEXTS + LEN_CHANNEL_TEXTS * (n - 1);
                LibImage.SetText(img, idx, 8, ch.ChanDescription);
                LibImage.SetText(img, idx + 8, 4, ch.ChanUnit);
                LibImage.SetText(img, idx + 12, 6, ch.ChanBinOnDescription);
                LibImage.SetText(img, idx + 18, 6, ch.ChanBinOffDescription);

                if (n <= CALIBRATED_CHANNEL_COUNT)
                {
                    idx = IDX_CALIBRATIONS + LEN_CALIBRATION * (n - 1);
                    LibImage.SetFloat(img, idx, (float)ch.ChanCalK);
                    LibImage.SetFloat(img, idx + 4, (float)ch.ChanCalQ);
                    LibImage.SetFloat(img, idx + 8, (float)ch.ChanCalValueLo);
                    LibImage.SetFloat(img, idx + 12, (float)ch.ChanCalValueHi);
                    LibImage.SetUInt16(img, idx + 16, ch.ChanCalADCLo);
                    LibImage.SetUInt16(img, idx + 18, ch.ChanCalADCHi);
                    LibImage.SetUInt16(img, idx + 20, ch.ChanRefADCLo);
                    LibImage.SetUInt16(img, idx + 22, ch.ChanRefADCHi);
                    LibImage.SetFloat(img, idx + 24, (float)ch.ChanUserCalFromLo);
                    LibImage.SetFloat(img, idx + 28, (float)ch.ChanUserCalFromHi);
                    LibImage.SetFloat(img, idx + 32, (float)ch.ChanUserCalToLo);
                    LibImage.SetFloat(img, idx + 36, (float)ch.ChanUserCalToHi);
                    LibImage.SetFloat(img, idx + 40, (float)ch.chanUserCalK);
                    LibImage.SetFloat(img, idx + 44, (float)ch.chanUserCalQ);
                }
            }

            raw = img;
        }
    }
}
