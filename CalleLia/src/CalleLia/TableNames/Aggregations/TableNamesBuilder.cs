/*
 * Builds lookup tables of database table names keyed by the length of each aggregation interval.
 * Build walks the configured intervals, asks AggregationIntervalConverter for each interval's name
 * suffix and TimeSpan, and stores CreateItem's result under that TimeSpan.
 * PrecompStateTableNamesBuilder makes one name per interval, while AggregationTableNamesBuilder
 * makes a dictionary of names keyed by IntEval ident.
 */
using System;
using System.Collections.Generic;

using CalleLia.Enums;

using CalleLia.Converters;

namespace CalleLia.TableNames.Aggregations
{
    public abstract class TableNamesBuilder<TItem, TSet>
        where TSet : TableNames<TItem>, new()
    {
        protected string baseName;

        protected AggregationIntervalEnum[] intervals;

        protected abstract TItem CreateItem(string intervalSuffix);


        public TableNamesBuilder(string baseName, AggregationIntervalEnum[] intervals)
        {
            this.baseName = baseName;
            this.intervals = intervals;
        }

        /// <summary>
        /// Tahle metoda vytvori dictionary z nazvy pro hlavni agregace pro jednotlive intervaly
        /// </summary>
        /// <returns></returns>
        public TSet Build()
        {
            TSet result = new TSet();

            foreach (AggregationIntervalEnum interval in intervals)
            {
                string intervalSuffix;
                TimeSpan timeSpan;
                AggregationIntervalConverter.GetValues(interval, out intervalSuffix, out timeSpan);
                // Dictionary.Add throws if two intervals convert to the same TimeSpan, so no two
                // intervals in the list may share a length.
                result.Add(timeSpan, CreateItem(intervalSuffix));
            }
            return result;
        }
    }


    public class PrecompStateTableNamesBuilder : TableNamesBuilder<string, PrecompStateTableNames>
    {
        protected override string CreateItem(string intervalSuffix)
        {
            // With base name "XReportPrecompState" and suffix S, this gives
            // "XReportPrecompStateSDT".
            return baseName + intervalSuffix + "DT";
        }

        public PrecompStateTableNamesBuilder(string baseName, AggregationIntervalEnum[] intervals)
        : base(baseName, intervals)
        { }
    }

    public class AggregationTableNamesBuilder : TableNamesBuilder<Dictionary<int, string>, AggregationTableNames>
    {
        int[] intEvalIdentList;

        protected override Dictionary<int, string> CreateItem(string intervalSuffix)
        {
            Dictionary<int, string> eventDict = new Dictionary<int, string>();
            // Adds one entry per ident. A repeated ident makes Add throw, and an empty list gives
            // an empty dictionary.
            foreach (int intEvalId in intEvalIdentList)
            {
                eventDict.Add(intEvalId, string.Format("{0}{1}{2}{3}", baseName, intervalSuffix, "DT", intEvalId));
            }
            return eventDict;

        }
        public AggregationTableNamesBuilder(string baseName, AggregationIntervalEnum[] intervals, int[] intEvalIdentList)
        : base(baseName, intervals)
        { this.intEvalIdentList = intEvalIdentList; }
    }
}
