/*
 * Plain settable holder for a prefix, a starting year, a count of future years and a separator.
 */
namespace Common.NetStandard.VM
{
    public class YearCompoundObjectNameCfg
    {
        public string Prefix { get; set; }
        public int FromYear { get; set; }
        public int FutureYearsCnt { get; set; }
        public string Separator{ get; set; }

    }

}
