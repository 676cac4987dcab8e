using System;
using System.Collections.Generic;

namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol
{
    /// <summary>
    /// Lengths of the WebSensor2 answers (the same as the ULogger's: device states 30 bytes, measured data 0x74 bytes
    /// basic, 0xD4 full).
    /// </summary>
    public enum WebS2PingLengthsEnum : byte
    {
        ReadDeviceStatesNRespBasic = 30,
        AllValuesNRespBasic = 0x74,
        AllValuesNRespFull = 0xD4
    }

    /// <summary>
    /// Sections of the WebSensor2 configuration memory (7936 bytes = 31 pages of 256 bytes).
    /// Nothing in the code fixes the sections; the memory is split in page-aligned parts.
    /// </summary>
    [Flags]
    public enum WebS2ConfSectionsEnum
    {
        Factory = 0x01,
        Global = 0x02,
        Channels = 0x04,
        Network = 0x08,
        All = Factory | Global | Channels | Network
    }

    /// <summary>
    /// One ReadConfiguration command: the address in the configuration memory, the number of 256-byte pages sent as
    /// the data byte, the length of the answer and where the answer goes in the configuration buffer.
    /// </summary>
    public class WebS2ConfMemRead
    {
        public int Address { get; set; }

        public byte Length { get; set; }

        public int NToResponse { get; set; }

        public int OffsetSectionInBuffer { get; set; }
    }

    public static class WebS2ConfMemHelper
    {
        public const int PAGE_SIZE = 256;
        /// <summary>
        /// 31 pages * 256 = 7936. The section table covers pages 0..30 without a gap.
        /// </summary>
        public const int CONF_MEM_SIZE = 7936;

        /// <summary>Pages of one read at most (as the other Beltevo devices read).</summary>
        private const int MAX_PAGES_IN_READ = 16;

        private static readonly Dictionary<WebS2ConfSectionsEnum, Tuple<int, int>> sectionPages = new Dictionary<WebS2ConfSectionsEnum, Tuple<int, int>>()
        {
            // first page, pages count
            { WebS2ConfSectionsEnum.Factory, Tuple.Create(0, 1) },
            { WebS2ConfSectionsEnum.Global, Tuple.Create(1, 2) },
            { WebS2ConfSectionsEnum.Channels, Tuple.Create(3, 16) },
            { WebS2ConfSectionsEnum.Network, Tuple.Create(19, 12) },
        };

        /// <summary>
        /// The reads that fetch the sections, in the order of their addresses.
        /// </summary>
        public static List<WebS2ConfMemRead> GetListOfReads(WebS2ConfSectionsEnum sections)
        {
            List<WebS2ConfMemRead> reads = new List<WebS2ConfMemRead>();
            foreach (KeyValuePair<WebS2ConfSectionsEnum, Tuple<int, int>> entry in sectionPages)
            {
                // Flags that are not in the table add no read, so 0 gives an empty list.
                if (!sections.HasFlag(entry.Key))
                {
                    continue;
                }
                // A section longer than MAX_PAGES_IN_READ is split into several reads. With the
                // current table every section fits one read. Channels (pages 3..18) gives address
                // 0x300, Length 16, 4096 bytes. Network (19..30) gives 0x1300, Length 12, 3072
                // bytes.
                for (int page = entry.Value.Item1; page < entry.Value.Item1 + entry.Value.Item2; page += MAX_PAGES_IN_READ)
                {
                    // The last chunk takes the pages that are left, never more than 16, so the
                    // byte cast cannot overflow.
                    int pages = Math.Min(MAX_PAGES_IN_READ, entry.Value.Item1 + entry.Value.Item2 - page);
                    // Address and buffer offset are equal because the buffer mirrors the memory
                    // from address 0. This lets each answer be placed independently of the others.
                    reads.Add(new WebS2ConfMemRead()
                    {
                        Address = page * PAGE_SIZE,
                        Length = (byte)pages,
                        NToResponse = pages * PAGE_SIZE,
                        OffsetSectionInBuffer = page * PAGE_SIZE
                    });
                }
            }
            return reads;
        }
    }
}
