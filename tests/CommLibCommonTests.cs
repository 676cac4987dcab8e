using System.Collections;
using System.Linq;
using Melvitia.CommunicationLibrary.Protocols.CommeterProtocol;
using Melvitia.CommunicationLibrary.Protocols.XportFlashProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol;
using Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol;
using Xunit;

namespace Melvitia.Tests
{
    public class CommLibCommonTests
    {
        private static int[] SetPages(BitArray pages)
        {
            return Enumerable.Range(0, pages.Length).Where(i => pages[i]).ToArray();
        }

        [Fact]
        public void MultiloggerMeasuredDataPagesAreNconfGlobalAndChannels()
        {
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, SetPages(EepromSectionPagesHelper.GetPageFlags(EepromSectionsEnum.EepromMeasuredData)));
            Assert.Equal(256, SetPages(EepromSectionPagesHelper.GetPageFlags(EepromSectionsEnum.eepromSectionV_whole)).Length);
        }

        [Fact]
        public void MultiloggerAllSectionsExpandWithoutSpecialSections()
        {
            // ConfigurationBuilderMultilogger throws when it meets a special section after the expansion
            EepromSectionsEnum all = EepromSectionPagesHelper.ExpandSpecialSection(EepromSectionsEnum.eepromSectionV_Channels_Set);
            Assert.False(all.HasFlag(EepromSectionsEnum.eepromSectionV_Channels_Set));
            Assert.False(all.HasFlag(EepromSectionsEnum.eepromSectionV_whole));
            Assert.True(all.HasFlag(EepromSectionsEnum.eepromSectionV_Ethernet_Config));
            SectionAddressInfo span = EepromSectionPagesHelper.GetSectionAddressInfo(all);
            Assert.Equal(0, span.Index);
            Assert.Equal(14 * 256, span.Length);
        }

        [Fact]
        public void ULoggerConfigurationPagesMatchTheBuilderImage()
        {
            // ConfigurationBuilderULogger's image is 0xE00 bytes from flash 0x7600
            Assert.Equal(Enumerable.Range(0x76, 14).ToArray(), SetPages(ULoggerConfMemSectionPagesHelper.GetPageFlags(MemSectionsEnum.All)));
            Assert.Equal(Enumerable.Range(0x76, 8).ToArray(), SetPages(ULoggerConfMemSectionPagesHelper.GetPageFlags(MemSectionsEnum.DataMemoryInfo)));
            Assert.Empty(SetPages(ULoggerConfMemSectionPagesHelper.GetPageFlags(MemSectionsEnum.InfoB | MemSectionsEnum.InfoD)));
            // information memory C is written at InfoD + 128 after erasing ADDRESS_DEL_INFO_C
            uint infoC = ULoggerConfMemSectionPagesHelper.InfoBADCMapTable[MemSectionsEnum.InfoD].CommAddr + 128;
            Assert.Equal(Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol.Consts.ADDRESS_DEL_INFO_C,
                new[] { (byte)(infoC >> 24), (byte)(infoC >> 16), (byte)(infoC >> 8), (byte)infoC });
        }

        [Fact]
        public void AStateIsHighByteFirstAndBitsAreRead()
        {
            ushort aState = AStateHelper.ByteArrayToAState(new byte[] { 0xFF, 0x12, 0x01 }, 1);
            Assert.Equal(0x1201, aState);
            Assert.Equal(new byte[] { 0x12, 0x01 }, AStateHelper.AStateToByteArray(aState));
            Assert.True(AStateHelper.ULogger.GetAStateBit(aState, AStateBitsULoggerEnum.MemoryFull));
            Assert.False(AStateHelper.Multilogger.GetAStateBit(0x1200, AStateBitsMultiloggerEnum.BackupOfLastRecord));
        }

        [Fact]
        public void WebSensor2ReadsFillTheConfigurationBufferOnce()
        {
            var reads = WebS2ConfMemHelper.GetListOfReads(WebS2ConfSectionsEnum.All);
            Assert.All(reads, r => Assert.True(r.Length <= 16 && r.NToResponse == r.Length * 256));
            Assert.Equal(Enumerable.Range(0, 7936).ToArray(),
                reads.SelectMany(r => Enumerable.Range(r.OffsetSectionInBuffer, r.NToResponse)).OrderBy(i => i).ToArray());
        }

        [Fact]
        public void XPortWriteCarriesAreaNumberAndRecord()
        {
            var packet = new XPortFlashRequestPacket { Job = Job.WRITE, Area = AreaEnum.Email, Data = new byte[Melvitia.CommunicationLibraryCommon.Protocols.XPortFlashProtocol.Consts.AREA_LENS[AreaEnum.Email]] };
            new XPortFlashPacketBuilder().BuildPacket(packet);
            Assert.Equal(3, packet.RawPacket[3] & 0x0F);
            Assert.Equal(4 + 128, packet.RawPacket.Length);
        }

        [Fact]
        public void CommeterReadEepromRequestHasLengthAndChecksum()
        {
            var request = new CommeterProtocolRequest(0x05, 0x1F, 0xF0);
            new CommeterPacketBuilder().BuildPacket(request.Packet);
            Assert.Equal(new byte[] { 0x05, 0x03, 0x1F, 0xF0, unchecked((byte)(0x05 + 0x03 + 0x1F + 0xF0)) }, request.Packet.RawPacket);
        }
    }
}
