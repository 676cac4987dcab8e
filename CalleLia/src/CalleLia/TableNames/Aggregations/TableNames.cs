using System;
using System.Collections.Generic;

namespace CalleLia.TableNames.Aggregations
{
    /// <summary>
    /// Slovník názvů tabulek pro daný interval.
    /// Klíčem je délka intervalu (TimeSpan).
    /// Hodnotou je string (pro stavové) a slovník <IntEval/string> (pro ostatní sady).
    /// </summary>
    public class TableNames<TValue> : Dictionary<TimeSpan, TValue>
    {
        /// <summary>
        /// Keys are interval lengths, so two intervals with the same TimeSpan cannot both be
        /// stored.
        /// </summary>
        public TableNames()
        { }
    }

    /// <summary>
    /// Holds one table name per interval length.
    /// </summary>
    public class PrecompStateTableNames : TableNames<string>
    {
        public PrecompStateTableNames()
        { }
    }

    /// <summary>
    /// For each interval length, holds an inner map from int-eval id to table name.
    /// </summary>
    public class AggregationTableNames : TableNames<Dictionary<int, string>>
    {
        public AggregationTableNames()
        { }
    }
}
