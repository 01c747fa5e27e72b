// Stand-in for FastReport .NET (not served here): tables of a .frx report.
using System.Collections.Generic;
using System.Linq;

namespace FastReport.Table
{
    public class TableObject : ReportComponentBase
    {
        /// <summary>
        /// A new copy each call, unlike FastReport's live column collection.
        /// </summary>
        public List<TableColumn> Columns
        {
            get { return ChildObjects.OfType<TableColumn>().ToList(); }
        }

        public List<TableRow> Rows
        {
            get { return ChildObjects.OfType<TableRow>().ToList(); }
        }

        public int ColumnCount
        {
            get { return Columns.Count; }
        }
    }

    public class TableColumn : ComponentBase
    {
    }

    public class TableRow : ComponentBase
    {
    }

    public class TableCell : TextObject
    {
    }
}
