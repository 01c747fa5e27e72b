/*
 * Exports selected columns of data sources to Excel through NPOI, and saves or applies column
 * templates. ExportBook creates the file and picks the workbook format from the extension. It then
 * hands each sheet that has selected columns to a caller-supplied writer, together with one shared
 * sheet-name dictionary. That writer is expected to call Export<T>, which writes a header row and
 * then one or more rows per record. ExcelUtility.SetTemplate changes Columns and IsSelected, so it
 * has to run before ExportBook for a saved template to affect the output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace JSON.GTA.Excel
{
    /// <summary>
    /// 导出的一张工作表：可选的列与选中的列（按列的顺序）
    /// </summary>
    public class ExportSheet
    {
        /// <summary>
        /// 在 startRow 处插入 rowCount 行（其下的行下移），新行的行高与各列样式取自 sourceRow
        /// </summary>
        public static void MyInsertRow(ISheet sheet, int startRow, int rowCount, IRow sourceRow)
        {
            if (sheet == null)
                throw new ArgumentNullException("sheet");
            // ShiftRows only runs when rows exist at or below startRow. Example: LastRowNum 5,
            // startRow 3, rowCount 2 moves rows 3–5 down to 5–7, and rows 3 and 4 are then created
            // empty.
            if (sheet.LastRowNum >= startRow)
                sheet.ShiftRows(startRow, sheet.LastRowNum, rowCount, true, false);
            for (int i = 0; i < rowCount; i++)
            {
                IRow row = sheet.CreateRow(startRow + i);
                if (sourceRow == null)
                    continue;
                row.Height = sourceRow.Height;
                // NPOI reports FirstCellNum as -1 for a row without cells, so the start is clamped
                // to 0. LastCellNum is one past the last cell, so the loop bound is exclusive.
                for (int c = Math.Max((int)sourceRow.FirstCellNum, 0); c < sourceRow.LastCellNum; c++)
                {
                    ICell source = sourceRow.GetCell(c);
                    // Only the style is copied; new cells get no value. Gaps in the source row
                    // stay gaps.
                    if (source != null)
                        row.CreateCell(c).CellStyle = source.CellStyle;
                }
            }
        }

        public ExportSheet(ExportDataSource dataSouece, IEnumerable<ExportColumn> columns)
        {
            DataSouece = dataSouece;
            // A null columns argument gives an empty list and null entries are dropped. The array
            // converts implicitly to ExportColumnList.
            Columns = (columns ?? new ExportColumn[0]).Where(c => c != null).ToArray();
        }

        public ExportDataSource DataSouece { get; private set; }

        public ExportColumnList Columns { get; set; }

        /// <summary>
        /// 套用的导出模板为这张表记下的列（标题，按模板的顺序）；没有套用模板时为空
        /// （017 MSOrderManage 据此决定导出时是否合并单元格）
        /// </summary>
        public List<string> ExcelManageDatas { get; set; }

        public ExportColumn[] SelectedColumns
        {
            // Recomputed on every read, in the current order of Columns, so template reordering
            // shows up here.
            get { return Columns.Where(c => c.IsSelected).ToArray(); }
        }

        /// <summary>
        /// 表名：数据源的显示名；同一工作簿中重名时加序号，sheetNames 记下已用的表名
        /// </summary>
        private string GetSheetName(ref Dictionary<string, int> sheetNames)
        {
            // Example: the first sheet named Orders stays "Orders", the second becomes "Orders(2)"
            // and the third "Orders(3)". TryGetValue leaves count at 0 for an unseen name.
            string name = DisplayHelper.GetDisplayName(DataSouece);
            int count;
            sheetNames.TryGetValue(name, out count);
            sheetNames[name] = count + 1;
            return count == 0 ? name : string.Format("{0}({1})", name, count + 1);
        }

        /// <summary>
        /// 把选了列的工作表写进新文件 saveFile（格式按扩展名）：writeSheet 写一张表（数据源由它按 DataSouece 取，
        /// 同一工作簿已用的表名随之传下）。
        /// </summary>
        public static void ExportBook(ExportSheet[] sheets, string saveFile, Action<ExportSheet, IWorkbook, Dictionary<string, int>> writeSheet)
        {
            // FileMode.Create overwrites an existing file at saveFile.
            using (var fileStream = new FileStream(saveFile, FileMode.Create))
            {
                var book = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                var sheetNames = new Dictionary<string, int>();
                // Sheets with no selected column get no worksheet and no name in sheetNames.
                foreach (var sheet in sheets.Where(s => s.SelectedColumns != null && s.SelectedColumns.Length > 0))
                {
                    writeSheet(sheet, book, sheetNames);
                }
                // The workbook is written in one go after all sheets are built, then closed while
                // the stream is still open.
                book.Write(fileStream);
                book.Close();
            }
        }

        /// <summary>
        /// 把数据写成一张表：首行为列标题，每个数据占一行或（有子项列时）子项数那么多行；
        /// mergeCells 时非子项列在这几行中合并。
        /// </summary>
        public void Export<T>(IWorkbook book, IEnumerable<T> datas, ref Dictionary<string, int> sheetNames, Func<ExportColumn, ExcelColumn<T>> getColumn, bool mergeCells = false)
        {
            // Columns keep the order of SelectedColumns; index i is both the header cell and the
            // data cell position.
            var columns = SelectedColumns.Select(getColumn).ToArray();
            ISheet sheet = book.CreateSheet(GetSheetName(ref sheetNames));
            IRow header = sheet.CreateRow(0);
            for (int i = 0; i < columns.Length; i++)
                header.CreateCell(i).SetCellValue(columns[i].Column.Title);

            int rowIndex = 1;
            foreach (T data in datas ?? new T[0])
            {
                var values = columns.Select(c => c.GetValues(data)).ToArray();
                // One record takes as many rows as its longest value array, with a minimum of 1.
                // Example: value lengths 1, 3 and 0 give 3 rows. With no columns, DefaultIfEmpty
                // yields 1.
                int rows = Math.Max(1, values.Select(v => v.Length).DefaultIfEmpty(1).Max());
                // All of the record's rows are created first, so GetRow below never returns null
                // for these indexes.
                for (int r = 0; r < rows; r++)
                    sheet.CreateRow(rowIndex + r);
                for (int i = 0; i < columns.Length; i++)
                {
                    // A column with fewer values than rows leaves its lower cells uncreated; a
                    // column with zero values writes nothing.
                    for (int r = 0; r < values[i].Length; r++)
                        SetCell(sheet.GetRow(rowIndex + r).CreateCell(i), columns[i].Column.Type, values[i][r]);
                    // Only columns without GetItems are merged, vertically over the record's rows.
                    // Their value sits in the top cell.
                    if (mergeCells && rows > 1 && columns[i].GetItems == null)
                        sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex + rows - 1, i, i));
                }
                rowIndex += rows;
            }
        }

        private static void SetCell(ICell cell, ExcelColumnType type, object value)
        {
            // A null value leaves the created cell blank.
            if (value == null)
                return;
            double number;
            switch (type)
            {
                case ExcelColumnType.Integer:
                case ExcelColumnType.Long:
                case ExcelColumnType.UInt:
                case ExcelColumnType.Decimal:
                    // Numeric types go through an invariant string and are parsed back; for
                    // example 12.50m becomes the number 12.5. Text that does not parse falls
                    // through and is written as a string.
                    if (double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                    {
                        cell.SetCellValue(number);
                        return;
                    }
                    break;
                case ExcelColumnType.Time:
                    if (value is DateTime)
                    {
                        // A DateTime is written as text in this fixed format, not as an Excel
                        // date. Other values in a Time column fall through to text.
                        cell.SetCellValue(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"));
                        return;
                    }
                    break;
            }
            // A sequence of strings is written one item per line. A plain string is not
            // IEnumerable<string>, so it takes the Convert.ToString branch.
            var many = value as IEnumerable<string>;
            cell.SetCellValue(many != null ? string.Join(Environment.NewLine, many) : Convert.ToString(value));
        }
    }

    public static class ExcelUtility
    {
        /// <summary>
        /// 按文件扩展名建工作簿：.xlsx 为 2007 格式，其余为 2003 格式
        /// </summary>
        public static IWorkbook CreateWorkbook(string extension)
        {
            // The comparison ignores case. Any other extension, including null, gives the .xls
            // (HSSF) format.
            if (string.Equals(extension, ".xlsx", StringComparison.OrdinalIgnoreCase))
                return new XSSFWorkbook();
            return new HSSFWorkbook();
        }

        /// <summary>
        /// 导出模板（XML，按标题记下各表选中的列及其顺序）：文件已有时把它用到这些表上，否则把这些表的选择存为模板
        /// </summary>
        public static void SetTemplate(ExportSheet[] sheets, string path)
        {
            // If the template file exists it is only applied, never rewritten, so later selection
            // changes are not saved back.
            if (File.Exists(path))
            {
                var saved = XDocument.Load(path).Root.Elements("Sheet").ToArray();
                foreach (var sheet in sheets)
                {
                    // Sheets are matched on DataSource.ToString(); a sheet with no saved entry
                    // keeps its columns and selection unchanged.
                    var element = saved.FirstOrDefault(s => (string)s.Attribute("DataSource") == sheet.DataSouece.ToString());
                    if (element == null)
                        continue;
                    var titles = element.Elements("Column").Select(c => (string)c.Attribute("Title")).ToList();
                    sheet.ExcelManageDatas = titles;
                    foreach (var column in sheet.Columns)
                        column.IsSelected = titles.Contains(column.Title);
                    // Selected columns take their template position and unselected ones sort after
                    // them. OrderBy is stable, so those keep their previous order. Example: titles
                    // B, A and columns A, B, C give B, A, C with C unselected.
                    sheet.Columns = sheet.Columns.OrderBy(c => c.IsSelected ? titles.IndexOf(c.Title) : titles.Count).ToArray();
                }
                return;
            }
            // Path.GetFullPath lets a relative path resolve, so the directory can be created.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            // Every sheet is saved, including one with no selected columns (an empty Sheet
            // element). A null title is saved as an empty string.
            new XDocument(new XElement("ExcelTemplate", sheets.Select(sheet => new XElement("Sheet",
                new XAttribute("DataSource", sheet.DataSouece),
                sheet.SelectedColumns.Select(c => new XElement("Column", new XAttribute("Title", c.Title ?? string.Empty)))))))
                .Save(path);
        }
    }

    /// <summary>
    /// 工作表的列：可按位置插入列（017 ProductsManageViewModel 导出时插入更多的自定义名称列），
    /// 与 ExportColumn[] 相互转换，原来按数组读写 Columns 的代码照旧
    /// </summary>
    public class ExportColumnList : List<ExportColumn>
    {
        /// <summary>
        /// A null sequence gives an empty list.
        /// </summary>
        public ExportColumnList(IEnumerable<ExportColumn> columns) : base(columns ?? new ExportColumn[0])
        {
        }

        /// <summary>
        /// Lets code written against ExportColumn[] keep reading Length.
        /// </summary>
        public int Length
        {
            get { return Count; }
        }

        public static implicit operator ExportColumnList(ExportColumn[] columns)
        {
            // A null array stays null. Otherwise the items go into a new list, so later changes to
            // the array do not reach it.
            return columns == null ? null : new ExportColumnList(columns);
        }

        public static implicit operator ExportColumn[](ExportColumnList columns)
        {
            // ToArray makes a new array each time, so writing into the returned array does not
            // change the list.
            return columns == null ? null : columns.ToArray();
        }
    }
}
