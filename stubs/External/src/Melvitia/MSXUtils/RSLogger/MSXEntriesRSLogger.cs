// Stand-in for the MSX file utilities: the RS-logger record (Melvitia.MSXUtils.RSLogger.MSXEntriesRSLogger).
namespace Melvitia.MSXUtils.RSLogger
{
    /// <summary>
    /// MSX record of an RS logger: DevConfBlock holds the 512-byte configuration image; DevInfoBlock holds 32 bytes:
    /// [0..7] device time and [8..15] related system time (DateTime.ToBinary), [16] auto-start minute, [17] hour, [18] day (BCD).
    /// </summary>
    public class MSXEntriesRSLogger : MSXEntries
    {
    }
}
