/*
 * Exercises ImportExcelBLL in two stages on workbooks built in memory with NPOI.
 * GenerateDataFromExcelTall reads the first sheet into a DataTable named after the sheet, taking
 * the first row as headers. GetTableSource<T> then builds one T per table row from
 * ExcelMappingColumn entries, each pairing a header and a column index with a property name. A
 * cell that fails to convert leaves its property at its default, and the failure is gathered into
 * ErrorMessage.
 */
using System.Collections.Generic;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// Excel import: the first sheet of a workbook read into a table, then its rows mapped onto
    /// entities through the columns the seller matched.
    /// </summary>
    public class ExcelImportTests
    {
        /// <summary>
        /// Target entity for the mapping. Multiple_S receives several mapped columns at once,
        /// joined as header:value pairs separated by semicolons.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public decimal? Price { get; set; }
            public int Qty { get; set; }
            public string Code { get; set; }
            public string Multiple_S { get; set; }
        }

        /// <summary>
        /// Builds a one-sheet workbook named "Goods". A double becomes a numeric cell and a string
        /// a text cell. A null creates no cell at all, so a row can hold gaps.
        /// </summary>
        private static XSSFWorkbook Workbook(params object[][] rows)
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("Goods");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    if (rows[r][c] is double)
                        row.CreateCell(c).SetCellValue((double)rows[r][c]);
                    else if (rows[r][c] != null)
                        row.CreateCell(c).SetCellValue((string)rows[r][c]);
                }
            }
            return workbook;
        }

        /// <summary>
        /// Maps one property to a single column, found by its header and its zero-based index in
        /// the table.
        /// </summary>
        private static ExcelMappingColumn Map(string displayName, string attrName, int index)
        {
            return new ExcelMappingColumn(displayName, attrName) { AttrValue = new ColumnInfo(displayName, index) };
        }

        [Fact]
        public void RowsAreReadAndMappedOntoEntities()
        {
            var bll = new ImportExcelBLL();
            // The third row holds no values and one cell of spaces only, yet it still counts as
            // blank and is dropped. The header "Sku" appears twice.
            var table = bll.GenerateDataFromExcelTall(Workbook(
                new object[] { "Name", "Price", "Qty", "Sku", "Sku", "Color", "Size" },
                new object[] { "Lamp", 12.5d, 3d, "A", "01", "Red", "L" },
                new object[] { null, null, null, null, "  " },
                new object[] { "Phone", 12345678901d, 1d, "B", "02", "Blue", "M" }));

            Assert.Equal("Goods", table.TableName);
            // the repeated header is numbered, the blank row is skipped, big numbers keep their digits
            Assert.Equal("Sku(1)", table.Columns[4].ColumnName);
            Assert.Equal(2, table.Rows.Count);
            // Row 1 is the phone, because the blank row was skipped. Its price, stored as a double
            // cell, reads back as the digit string 12345678901 rather than in exponent form.
            Assert.Equal("12345678901", table.Rows[1][1]);

            var mapping = new List<ExcelMappingColumn>
            {
                Map("Name", "Name", 0), Map("Price", "Price", 1), Map("Qty", "Qty", 2),
                new ExcelMappingColumn("Sku", "Code") { ColumnNames = new[] { new ColumnInfo("Sku", 3), new ColumnInfo("Sku(1)", 4) } },
                Map("Color", "Multiple_S", 5), Map("Size", "Multiple_S", 6),
            };
            var items = bll.GetTableSource<Item>(mapping, table);

            Assert.Equal(2, items.Length);
            Assert.Equal("Lamp", items[0].Name);
            Assert.Equal(12.5m, items[0].Price);
            Assert.Equal(3, items[0].Qty);
            Assert.Equal("A01", items[0].Code);
            Assert.Equal("Color:Red;Size:L", items[0].Multiple_S);
            // ErrorMessage stays null when every mapped cell converted.
            Assert.Null(bll.ErrorMessage);
        }

        [Fact]
        public void ACellThatDoesNotConvertIsLeftEmptyAndReported()
        {
            var bll = new ImportExcelBLL();
            var table = bll.GenerateDataFromExcelTall(Workbook(
                new object[] { "Name", "Price" },
                new object[] { "Lamp", "cheap" }));

            // The text "cheap" cannot become the decimal? Price.
            var items = bll.GetTableSource<Item>(new List<ExcelMappingColumn> { Map("Name", "Name", 0), Map("Price", "Price", 1) }, table);

            Assert.Equal("Lamp", items[0].Name);
            // Price stays null after the failed conversion. Multiple_S is null because no column
            // was mapped to it.
            Assert.Null(items[0].Price);
            Assert.Null(items[0].Multiple_S);
            // The message locates the cell by data row (1, the first row below the headers) and by
            // column (2), and names the header.
            Assert.Contains("第1行,第2列  Price列对应出错!", bll.ErrorMessage);
        }

        [Fact]
        public void AWorkbookWithoutAHeaderRowIsRefused()
        {
            var bll = new ImportExcelBLL();
            var workbook = new XSSFWorkbook();
            workbook.CreateSheet("Empty");

            // A sheet without any row is refused with this message. ThrowsAny is used because only
            // the message is checked, not the exception type.
            var error = Assert.ThrowsAny<System.Exception>(() => bll.GenerateDataFromExcelTall(workbook));
            Assert.Equal("Excel错误,请检查是否有数据！", error.Message);
            // Asking for a mapping that was never saved gives an empty result rather than an
            // error.
            Assert.Empty(bll.ReadConfig("no-such-mapping"));
        }
    }
}
