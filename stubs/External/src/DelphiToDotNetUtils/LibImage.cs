// Part of the stand-ins for the Delphi configuration libraries (RSLoggerLibrary, CommeterDLibrary): field access to their EEPROM images.
using System;
using System.Collections.Generic;

namespace DelphiToDotNetUtils
{
    /// <summary>
    /// Reads and writes the fields of a device configuration image: big-endian numbers, IEEE floats,
    /// BCD dates (day, month, century, year) and text fields padded with 0xFF.
    /// </summary>
    internal static class LibImage
    {
        public static int GetUInt16(byte[] img, int idx)
        {
            return (img[idx] << 8) | img[idx + 1];
        }

        public static void SetUInt16(byte[] img, int idx, int value)
        {
            img[idx] = (byte)(value >> 8);
            img[idx + 1] = (byte)value;
        }

        public static int GetInt32(byte[] img, int idx)
        {
            return (img[idx] << 24) | (img[idx + 1] << 16) | (img[idx + 2] << 8) | img[idx + 3];
        }

        public static void SetInt32(byte[] img, int idx, int value)
        {
            SetUInt16(img, idx, value >> 16);
            SetUInt16(img, idx + 2, value);
        }

        public static float GetFloat(byte[] img, int idx)
        {
            return BitConverter.Int32BitsToSingle(GetInt32(img, idx));
        }

        public static void SetFloat(byte[] img, int idx, float value)
        {
            SetInt32(img, idx, BitConverter.SingleToInt32Bits(value));
        }

        public static bool GetBit(byte[] img, int idx, int bit)
        {
            return (img[idx] & (1 << bit)) != 0;
        }

        public static void SetBit(byte[] img, int idx, int bit, bool value)
        {
            if (value)
                img[idx] |= (byte)(1 << bit);
            else
                img[idx] &= (byte)~(1 << bit);
        }

        private static int FromBcd(byte b)
        {
            int hi = b >> 4, lo = b & 0x0F;
            if (hi > 9 || lo > 9)
                throw new FormatException("Invalid BCD byte 0x" + b.ToString("X2"));
            return hi * 10 + lo;
        }

        private static byte ToBcd(int value)
        {
            return (byte)(((value / 10 % 10) << 4) | (value % 10));
        }

        /// <summary>Serial number as 4 BCD bytes, most significant first (12345678 = 12 34 56 78).</summary>
        public static int GetBcdSerial(byte[] img, int idx)
        {
            int sn = 0;
            for (int i = 0; i < 4; i++)
                sn = sn * 100 + FromBcd(img[idx + i]);
            return sn;
        }

        public static void SetBcdSerial(byte[] img, int idx, int sn)
        {
            for (int i = 3; i >= 0; i--)
            {
                img[idx + i] = ToBcd(sn % 100);
                sn /= 100;
            }
        }

        /// <summary>Date as BCD day, month, century, year of century; an erased or invalid date reads as OLE date 0.</summary>
        public static double GetBcdDate(byte[] img, int idx)
        {
            try
            {
                DateTime d = new DateTime(FromBcd(img[idx + 2]) * 100 + FromBcd(img[idx + 3]), FromBcd(img[idx + 1]), FromBcd(img[idx]));
                return d.ToOADate();
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentOutOfRangeException)
            {
                return 0;
            }
        }

        public static void SetBcdDate(byte[] img, int idx, double oaDate)
        {
            DateTime d = DateTime.FromOADate(oaDate);
            img[idx] = ToBcd(d.Day);
            img[idx + 1] = ToBcd(d.Month);
            img[idx + 2] = ToBcd(d.Year / 100);
            img[idx + 3] = ToBcd(d.Year % 100);
        }

        /// <summary>Copies a text field (ends at 0x00, 0xFF or the field's end) into a 256-byte library array.</summary>
        public static byte[] GetText(byte[] img, int idx, int fieldLen, out int len)
        {
            byte[] text = new byte[256];
            len = 0;
            while (len < fieldLen && img[idx + len] != 0x00 && img[idx + len] != 0xFF)
            {
                text[len] = img[idx + len];
                len++;
            }
            return text;
        }

        /// <summary>Writes the bytes of a library array up to its first 0x00 (at most fieldLen) and pads the field with 0xFF.</summary>
        public static void SetText(byte[] img, int idx, int fieldLen, byte[] text)
        {
            int n = 0;
            if (text != null)
            {
                while (n < fieldLen && n < text.Length && text[n] != 0x00)
                {
                    img[idx + n] = text[n];
                    n++;
                }
            }
            for (; n < fieldLen; n++)
                img[idx + n] = 0xFF;
        }

        /// <summary>The image to write into: a copy of the caller's, filled up with zeros to at least size bytes.</summary>
        public static byte[] Target(byte[] raw, int size)
        {
            byte[] img = new byte[Math.Max(size, raw == null ? 0 : raw.Length)];
            if (raw != null)
                Array.Copy(raw, img, raw.Length);
            return img;
        }
    }

    /// <summary>
    /// What the configuration library wrappers share: the structures of the last parsed image, the errors of the last call
    /// and the checks that start a conversion.
    /// </summary>
    public abstract class ConfigurationLibrary<TConfiguration, TChannelConfiguration> : IDisposable
    {
        protected ConfigurationLibrary()
        {
            ErrorReports = new List<string>();
            ChannelsConfiguration = new List<TChannelConfiguration>();
        }

        /// <summary>Errors of the last GetConfiguration/SetConfiguration.</summary>
        public List<string> ErrorReports { get; private set; }

        public TConfiguration Configuration { get; set; }

        public List<TChannelConfiguration> ChannelsConfiguration { get; set; }

        /// <summary>Clears ErrorReports; false, with the error reported, when raw is shorter than imageLen.</summary>
        protected bool CheckImage(byte[] raw, int imageLen, string imageName)
        {
            ErrorReports.Clear();
            if (raw == null || raw.Length < imageLen)
            {
                ErrorReports.Add("The configuration " + imageName + " must have " + imageLen + " bytes.");
                return false;
            }
            return true;
        }

        /// <summary>False, with the error reported, when there is no channel n (1..channelCount).</summary>
        protected bool CheckChannelNumber(int n, int channelCount)
        {
            if (n < 1 || n > channelCount)
            {
                ErrorReports.Add("There is no channel " + n + ".");
                return false;
            }
            return true;
        }

        public void Dispose()
        {
        }
    }
}
