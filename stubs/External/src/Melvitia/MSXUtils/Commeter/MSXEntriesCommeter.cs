// Stand-in for the MSX file utilities: the Commeter record (Melvitia.MSXUtils.Commeter.MSXEntriesCommeter).
namespace Melvitia.MSXUtils.Commeter
{
    /// <summary>MSX record of a Commeter: DevConfBlock holds the 256-byte configuration block.</summary>
    public class MSXEntriesCommeter : MSXEntries
    {
    }
}
