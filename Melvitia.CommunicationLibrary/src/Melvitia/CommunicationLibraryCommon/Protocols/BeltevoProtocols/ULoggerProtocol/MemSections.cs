using System;
using System.Collections;
using System.Collections.Generic;

namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol
{
    /// <summary>
    /// Sections of the ULogger configuration memory. The read image (66048 bytes) holds information memory B and A at
    /// 0x000, D and C at 0x100, and flash page n at 0x200 + n * 256.
    /// </summary>
    [Flags]
    public enum MemSectionsEnum
    {
        /// <summary>Information memory B (with A, which is only read).</summary>
        Bcom = 0x01,
        /// <summary>Information memory D and C.</summary>
        Scommapp = 0x02,
        /// <summary>Information memory B, to write.</summary>
        InfoB = 0x04,
        /// <summary>Information memory D and C, to write.</summary>
        InfoD = 0x08,
        /// <summary>The configuration in the flash (0x7600..0x83FF, ConfigurationBuilderULogger's 0xE00 bytes), with both
        /// information memories when read.</summary>
        Comm = 0x10,
        /// <summary>The configuration pages that the data memory is decoded with (factory .. global additions).</summary>
        DataMemoryInfo = 0x20,
        /// <summary>
        /// All includes Comm, so GetPageFlags gives the 14 configuration pages for it.
        /// </summary>
        All = Bcom | Scommapp | InfoB | InfoD | Comm | DataMemoryInfo
    }

    /// <summary>
    /// Address of a section in the device (CommAddr, the sub-address) and in the read image (SwAddr).
    /// </summary>
    public class ULoggerConfMemAddress
    {
        public ULoggerConfMemAddress(uint commAddr, uint swAddr)
        {
            CommAddr = commAddr;
            SwAddr = swAddr;
        }

        public uint CommAddr { get; private set; }

        public uint SwAddr { get; private set; }
    }

    public static class ULoggerConfMemSectionPagesHelper
    {
        /// <summary>
        /// 256 pages of 256 bytes cover the 64 KiB flash. With the 0x200 bytes of information
        /// memory in front, the read image is 66048 bytes.
        /// </summary>
        public const int PAGES_COUNT = 256;

        /// <summary>First flash page of the configuration (0x7600) and the pages of the sections.</summary>
        private const int CONF_FIRST_PAGE = 0x76;
        /// <summary>
        /// 14 pages from 0x76 end at 0x83, which is flash 0x7600..0x83FF (0xE00 bytes). The 8
        /// DataMemoryInfo pages are the first of these, 0x7600..0x7DFF.
        /// </summary>
        private const int CONF_PAGES_COUNT = 14;
        private const int DATA_MEMORY_INFO_PAGES_COUNT = 8;

        /// <summary>
        /// Information memories B (with A) and D (with C): 256 bytes read, 128 bytes of B, D and C written.
        /// </summary>
        public static readonly IReadOnlyDictionary<MemSectionsEnum, ULoggerConfMemAddress> InfoBADCMapTable = new Dictionary<MemSectionsEnum, ULoggerConfMemAddress>()
        {
            { MemSectionsEnum.Bcom, new ULoggerConfMemAddress(0x81001900, 0x000) },
            { MemSectionsEnum.InfoB, new ULoggerConfMemAddress(0x81001900, 0x000) },
            { MemSectionsEnum.Scommapp, new ULoggerConfMemAddress(0x81001800, 0x100) },
            { MemSectionsEnum.InfoD, new ULoggerConfMemAddress(0x81001800, 0x100) },
        };

        /// <summary>
        /// The flash pages (0..255, sub-address 0x81 00 page 00) that hold the sections.
        /// </summary>
        public static BitArray GetPageFlags(MemSectionsEnum sections)
        {
            BitArray pages = new BitArray(PAGES_COUNT);
            int count = 0;
            // Comm is checked first, and its pages include the DataMemoryInfo pages. The
            // information-memory flags alone give no page; they are addressed through
            // InfoBADCMapTable.
            if (sections.HasFlag(MemSectionsEnum.Comm))
            {
                count = CONF_PAGES_COUNT;
            }
            else if (sections.HasFlag(MemSectionsEnum.DataMemoryInfo))
            {
                count = DATA_MEMORY_INFO_PAGES_COUNT;
            }
            // A count of 0 leaves every bit false.
            for (int page = CONF_FIRST_PAGE; page < CONF_FIRST_PAGE + count; page++)
            {
                pages[page] = true;
            }
            return pages;
        }
    }
}
