// Stand-in for the MSX file utilities (Melvitia.MSXUtils: MSXEntries and its blocks, MSXCodec.ParseRecordInformation, RecordInformation).
using System;

namespace Melvitia.MSXUtils
{
    /// <summary>One block of an MSX file record.</summary>
    public class MSXBlock
    {
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The blocks of a device record in an MSX file: record information (see <see cref="MSXCodec.ParseRecordInformation"/>),
    /// the device configuration image and the device information (device time, related system time, auto-start time).
    /// </summary>
    public abstract class MSXEntries
    {
        protected MSXEntries()
        {
            RecInfoBlock = new MSXBlock();
            DevConfBlock = new MSXBlock();
            DevInfoBlock = new MSXBlock();
        }

        public MSXBlock RecInfoBlock { get; private set; }

        public MSXBlock DevConfBlock { get; private set; }

        public MSXBlock DevInfoBlock { get; private set; }
    }

    /// <summary>What the record information block says.</summary>
    public class RecordInformation
    {
        public bool IsValid { get; set; }

        public int FirmwareVersion { get; set; }
    }

    public static class MSXCodec
    {
        /// <summary>
        /// Parses the record information block: [0..1] "RI", [2..5] firmware version of the recording device (int32, little-endian),
        /// [6..7] reserved. A missing, short or unmarked block is not valid.
        /// </summary>
        public static RecordInformation ParseRecordInformation(byte[] data)
        {
            RecordInformation info = new RecordInformation();
            if (data != null && data.Length >= 8 && data[0] == (byte)'R' && data[1] == (byte)'I')
            {
                info.IsValid = true;
                info.FirmwareVersion = BitConverter.ToInt32(data, 2);
            }
            return info;
        }
    }
}
