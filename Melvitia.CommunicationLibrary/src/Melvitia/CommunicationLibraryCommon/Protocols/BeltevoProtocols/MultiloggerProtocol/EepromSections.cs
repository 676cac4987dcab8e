using System;
using System.Collections;
using System.Collections.Generic;

namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol
{
    /// <summary>
    /// Sections of the Multilogger configuration EEPROM (256 pages of 256 bytes).
    /// </summary>
    [Flags]
    public enum EepromSectionsEnum
    {
        /// <summary>
        /// Each section is one bit so that sections can be combined. The bits rise in the same
        /// order as the sections' addresses in the map below.
        /// </summary>
        eepromSectionV_SwitchedOn_NCONF = 0x001,
        eepromSectionV_Global_Conf = 0x002,
        eepromSectionV_ChannelSet_1to4 = 0x004,
        eepromSectionV_SpareBlock1 = 0x008,
        eepromSectionV_SEC_Users_Set = 0x010,
        eepromSectionV_Factory_Calib_Const = 0x020,
        eepromSectionV_Factory_Data = 0x040,
        eepromSectionV_Ethernet_Config = 0x080,
        /// <summary>Special: every configuration section (ExpandSpecialSection).</summary>
        eepromSectionV_Channels_Set = 0x100,
        /// <summary>Special: the whole EEPROM as it is.</summary>
        eepromSectionV_whole = 0x200,

        /// <summary>The sections that the measured data are decoded with (ConfigurationBuilderMultilogger.DecodeForRecord).</summary>
        EepromMeasuredData = eepromSectionV_SwitchedOn_NCONF | eepromSectionV_Global_Conf | eepromSectionV_ChannelSet_1to4
    }

    /// <summary>
    /// Position of a section in the EEPROM image.
    /// </summary>
    public class SectionAddressInfo
    {
        public SectionAddressInfo(int index, int length)
        {
            Index = index;
            Length = length;
        }

        public int Index { get; private set; }

        public int Length { get; private set; }
    }

    public static class EepromSectionPagesHelper
    {
        public const int PAGE_SIZE = 256;
        public const int PAGES_COUNT = 256;

        /// <summary>
        /// These flags stand for several sections and have no entry in the address map.
        /// </summary>
        private const EepromSectionsEnum SPECIAL_SECTIONS = EepromSectionsEnum.eepromSectionV_Channels_Set | EepromSectionsEnum.eepromSectionV_whole;

        /// <summary>
        /// The sections in the order of their pages, each as long as ConfigurationBuilderMultilogger reads it
        /// (NCONF and SwitchedOn at the end of page 0, which the PC never writes; a CRC at the end of each 256-byte page
        /// of the global, channel, calibration and Ethernet sections; 16 users of 16 bytes and their passwords).
        /// </summary>
        private static readonly Dictionary<EepromSectionsEnum, SectionAddressInfo> sectionAddresses = new Dictionary<EepromSectionsEnum, SectionAddressInfo>()
        {
            { EepromSectionsEnum.eepromSectionV_SwitchedOn_NCONF, new SectionAddressInfo(0x0000, 0x100) },
            { EepromSectionsEnum.eepromSectionV_Global_Conf, new SectionAddressInfo(0x0100, 0x100) },
            { EepromSectionsEnum.eepromSectionV_ChannelSet_1to4, new SectionAddressInfo(0x0200, 0x400) },
            { EepromSectionsEnum.eepromSectionV_SpareBlock1, new SectionAddressInfo(0x0600, 0x100) },
            { EepromSectionsEnum.eepromSectionV_SEC_Users_Set, new SectionAddressInfo(0x0700, 0x200) },
            { EepromSectionsEnum.eepromSectionV_Factory_Calib_Const, new SectionAddressInfo(0x0900, 0x100) },
            { EepromSectionsEnum.eepromSectionV_Factory_Data, new SectionAddressInfo(0x0A00, 0x100) },
            { EepromSectionsEnum.eepromSectionV_Ethernet_Config, new SectionAddressInfo(0x0B00, 0x300) },
        };

        /// <summary>
        /// Replaces the special sections by the configuration sections they stand for.
        /// </summary>
        public static EepromSectionsEnum ExpandSpecialSection(EepromSectionsEnum sections)
        {
            // Without a special flag, the input is returned unchanged, including bits that have no
            // map entry.
            if ((sections & SPECIAL_SECTIONS) == 0)
            {
                return sections;
            }
            // The special bits are cleared and every mapped section is set. Both special flags
            // therefore expand to the same set, 0x0000..0x0DFF, which is 14 pages.
            EepromSectionsEnum result = sections & ~SPECIAL_SECTIONS;
            foreach (EepromSectionsEnum section in sectionAddresses.Keys)
            {
                result |= section;
            }
            return result;
        }

        /// <summary>
        /// Index and length of a section in the EEPROM image (of several sections: from the first to the end of the last).
        /// </summary>
        public static SectionAddressInfo GetSectionAddressInfo(EepromSectionsEnum sections)
        {
            // whole must be tested before expansion. Expanded, it would cover only 0x0000..0x0DFF
            // instead of all 65536 bytes.
            if (sections.HasFlag(EepromSectionsEnum.eepromSectionV_whole))
            {
                return new SectionAddressInfo(0, PAGES_COUNT * PAGE_SIZE);
            }
            sections = ExpandSpecialSection(sections);
            // Gaps between the chosen sections are included. Global_Conf with Ethernet_Config
            // gives index 0x0100 and length 0x0D00.
            int start = int.MaxValue;
            int end = 0;
            foreach (KeyValuePair<EepromSectionsEnum, SectionAddressInfo> entry in sectionAddresses)
            {
                if (sections.HasFlag(entry.Key))
                {
                    start = Math.Min(start, entry.Value.Index);
                    end = Math.Max(end, entry.Value.Index + entry.Value.Length);
                }
            }
            // With no mapped bit set (for example 0), end stays 0 and start stays int.MaxValue.
            if (end == 0)
            {
                throw new ArgumentException(string.Format("Unknown EEPROM section ({0}).", sections), "sections");
            }
            return new SectionAddressInfo(start, end - start);
        }

        /// <summary>
        /// The EEPROM pages (0..255) that hold the sections.
        /// </summary>
        public static BitArray GetPageFlags(EepromSectionsEnum sections)
        {
            // The bits start false. Unlike GetSectionAddressInfo, input with no mapped bit returns
            // an empty page set and does not throw.
            BitArray pages = new BitArray(PAGES_COUNT);
            if (sections.HasFlag(EepromSectionsEnum.eepromSectionV_whole))
            {
                pages.SetAll(true);
                return pages;
            }
            sections = ExpandSpecialSection(sections);
            foreach (KeyValuePair<EepromSectionsEnum, SectionAddressInfo> entry in sectionAddresses)
            {
                if (sections.HasFlag(entry.Key))
                {
                    // Every section starts and ends on a page boundary, so the divisions are
                    // exact. ChannelSet_1to4 (0x0200, 0x400) marks pages 2 to 5.
                    for (int page = entry.Value.Index / PAGE_SIZE; page < (entry.Value.Index + entry.Value.Length) / PAGE_SIZE; page++)
                    {
                        pages[page] = true;
                    }
                }
            }
            return pages;
        }
    }
}
