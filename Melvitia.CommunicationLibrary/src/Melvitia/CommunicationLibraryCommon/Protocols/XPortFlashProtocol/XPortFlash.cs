using System;
using System.Collections.Generic;

namespace Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol
{
    public enum Job
    {
        Read,
        Write,
        Reset,
        READ = Read,
        WRITE = Write,
        RESET = Reset
    }

    /// <summary>
    /// Setup records of the Lantronix XPort, named as its setup menu names them.
    /// </summary>
    public enum AreaEnum
    {
        /// <summary>
        /// These enum values (0..4) are not the record numbers. AreaToNumber gives the record
        /// numbers; Email is 3, not 2.
        /// </summary>
        Server,
        Channel1,
        Email,
        Expert,
        Security
    }

    /// <summary>
    /// Firmware generations of the XPort; they differ in the data of the reset request.
    /// </summary>
    public enum VersionEnum
    {
        OLD,
        NEW
    }

    /// <summary>
    /// Headers of the XPort requests. The low nibble of byte 3 of the read and write headers is the area number, the low
    /// nibble of byte 1 of the write header says whether the XPort stays without reset. Nothing in the code fixes the
    /// header bytes, the record lengths and the reset data; plain values.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// The area number goes into the low nibble of byte 3. Reading Expert (5) sends 0x00 0x00
        /// 0x00 0xE5.
        /// </summary>
        public static readonly byte[] READ_HEADER_MASK = new byte[] { 0x00, 0x00, 0x00, 0xE0 };
        public static readonly byte[] WRITE_HEADER_MASK = new byte[] { 0x00, 0x00, 0x00, 0xD0 };
        /// <summary>
        /// The reset header carries no area number; the firmware generation selects its 2 data
        /// bytes.
        /// </summary>
        public static readonly byte[] RESET_HEADER = new byte[] { 0x00, 0x00, 0x00, 0xC0 };

        /// <summary>Data length of each setup record.</summary>
        public static readonly IDictionary<AreaEnum, int> AREA_LENS = new Dictionary<AreaEnum, int>()
        {
            { AreaEnum.Server, 128 },
            { AreaEnum.Channel1, 128 },
            { AreaEnum.Email, 128 },
            { AreaEnum.Expert, 128 },
            { AreaEnum.Security, 128 },
        };

        /// <summary>Data of the reset request (2 bytes) for each firmware generation.</summary>
        public static readonly IDictionary<VersionEnum, byte[]> RESET_DATA = new Dictionary<VersionEnum, byte[]>()
        {
            { VersionEnum.OLD, new byte[] { 0x00, 0x00 } },
            { VersionEnum.NEW, new byte[] { 0x00, 0x01 } },
        };
    }

    public static class AreaHelper
    {
        /// <summary>
        /// Number of the setup record (the item of the XPort setup menu: 0 Server, 1 Channel 1, 3 E-mail, 5 Expert,
        /// 6 Security).
        /// </summary>
        public static int AreaToNumber(AreaEnum area)
        {
            switch (area)
            {
                case AreaEnum.Server:
                    return 0;
                case AreaEnum.Channel1:
                    return 1;
                case AreaEnum.Email:
                    return 3;
                case AreaEnum.Expert:
                    return 5;
                case AreaEnum.Security:
                    return 6;
                // Reached only for numbers cast to AreaEnum that are outside its members.
                default:
                    throw new ArgumentException(string.Format("Unknown XPort area ({0}).", area), "area");
            }
        }
    }
}
