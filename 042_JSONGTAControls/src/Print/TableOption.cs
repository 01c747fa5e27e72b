/*
 * Lays out the columns of a report table from a list of TableColumnOption children, mixing fixed
 * widths with ratio shares of the leftover width. A first pass totals, over visible columns, the
 * fixed widths in pixels plus one pixel each for borders, and the ratio weights; a second pass
 * gives every column its ActualWidth and applies it. The optional header table then copies each
 * column's width and visibility by index.
 */
using FastReport;
using FastReport.Table;

namespace JSON.GTA.Controls.Print
{
    public class TableOption : GroupOption
    {
        public TableOption()
        {

        }

        public string TableName { get; set; }
        public string TableHeaderName { get; set; }

        public override bool Process(Report report)
        {
            if (Options != null)
            {
                var tableObj = report.FindObject(TableName) as FastReport.Table.TableObject;
                if (tableObj != null)
                {
                    var ratioSum = 0f;
                    var notRatioWidth = 0f;
                    // Every child must be a TableColumnOption, since the loop casts each item to
                    // that type.
                    foreach (TableColumnOption column in Options)
                    {
                        if (column.IsVisible)
                        {
                            switch (column.Unit)
                            {
                                case Unit.Centimeter:
                                    notRatioWidth += PageOption.CentimeterToPixel(column.Width);
                                    break;
                                case Unit.Pixel:
                                    notRatioWidth += column.Width;
                                    break;
                                case Unit.Ratio:
                                    ratioSum += column.Width;
                                    break;
                            }

                            notRatioWidth += 1; //border width
                        }
                    }

                    // Example: a 500 px table with visible columns of 100 px, ratio 1 and ratio 3
                    // leaves 500 - (100 + 3) = 397, so the ratio columns get 99.25 and 297.75 px.
                    var left = tableObj.Width - notRatioWidth;
                    // Hidden columns also get an ActualWidth here, although they were left out of
                    // both totals.
                    foreach (TableColumnOption column in Options)
                    {
                        switch (column.Unit)
                        {
                            case Unit.Centimeter:
                                column.ActualWidth = PageOption.CentimeterToPixel(column.Width);
                                break;
                            case Unit.Pixel:
                                column.ActualWidth = column.Width;
                                break;
                            case Unit.Ratio:
                                column.ActualWidth = left / ratioSum * column.Width;
                                break;
                        }

                        column.Process(report);
                    }

                    var tableHeaderObj = report.FindObject(TableHeaderName) as FastReport.Table.TableObject;
                    // The header is updated only when its column count equals the table's.
                    if (tableHeaderObj != null && tableHeaderObj.ColumnCount == tableObj.ColumnCount)
                    {
                        for (int i = 0; i < tableHeaderObj.ColumnCount; i++)
                        {
                            tableHeaderObj.Columns[i].Width = tableObj.Columns[i].Width;
                            tableHeaderObj.Columns[i].Visible = tableObj.Columns[i].Visible;
                        }
                    }
                }

                // True whenever Options exists, even if the table was not found.
                return true;
            }

            return false;
        }
    }
}
