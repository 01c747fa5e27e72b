// Stand-in for FastReport .NET (not served here): the data dictionary's connections and tables.
using System;
using System.Collections.Generic;

namespace FastReport.Data
{
    public class DataConnectionBase
    {
        public string Name { get; set; }

        /// <summary>Called with the connection's tables when its schema is built.</summary>
        public Action<List<TableDataSource>> InitSchema { get; set; }
    }

    public class TableDataSource
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public string TableName { get; set; }
        public object DataSource { get; set; }
    }
}
