/*
 * Checks the Excel export. ExportColumn.CreateItems builds one column per attributed enum member,
 * Column maps each column id to a reader of Order, and ExportSheet.Export writes orders into an
 * NPOI workbook. A second test saves a sheet's chosen columns to an XML template and applies them
 * to a fresh sheet, which then selects the same titles in the saved order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JSON.GTA.Excel;
using NPOI.SS.UserModel;
using Xunit;

namespace Basic.Tests
{
    /// <summary>
    /// The attributes give each column its cell type, title and default flags. NotExported carries
    /// none, so CreateItems yields three columns.
    /// </summary>
    public enum OrderFields
    {
        [ExportColumn(ExcelColumnType.String, Title = "订单号", IsSelected = true, IsAli = true)]
        OrderId = 1,
        [ExportColumn(ExcelColumnType.Decimal, Title = "金额", IsSelected = true, IsDH = true)]
        Amount,
        [ExportColumn(ExcelColumnType.String, Title = "产品")]
        Product,
        NotExported,
    }

    public class ExcelExportTests
    {
        public class Order
        {
            public string Id;
            public decimal Amount;
            public string[] Products;
        }

        /// <summary>
        /// Maps a column to its reader. Id and amount give one value per order, while products give
        /// a list written one element per row, so an order spans as many rows as it has products.
        /// </summary>
        private static ExcelColumn<Order> Column(ExportColumn column)
        {
            switch ((OrderFields)column.Id)
            {
                case OrderFields.OrderId: return new ExcelColumn<Order>(column, o => o.Id);
                case OrderFields.Amount: return new ExcelColumn<Order>(column, o => o.Amount);
                default: return new ExcelColumn<Order>(column, o => o.Products, p => p);
            }
        }

        [Fact]
        public void OrdersAreWrittenWithOneRowPerProduct()
        {
            var columns = ExportColumn.CreateItems((OrderFields[])Enum.GetValues(typeof(OrderFields)));
            Assert.Equal(3, columns.Length);
            Assert.True(columns[0].IsAli && columns[1].IsDH && !columns[2].IsSelected);
            // The product column starts unselected and is switched on so its cells are written.
            columns[2].IsSelected = true;
            var sheet = new ExportSheet(ExportDataSource.Order, columns);
            var book = ExcelUtility.CreateWorkbook(".xls");
            var names = new Dictionary<string, int>();

            // A1's two products take rows 1 and 2 with some cells merged, and A2 follows in row 3.
            // The second export, given the same names dictionary, gets a new sheet whose name has
            // the suffix (2).
            sheet.Export(book, new[] { new Order { Id = "A1", Amount = 12.5m, Products = new[] { "Shirt", "Hat" } }, new Order { Id = "A2", Amount = 3 } }, ref names, Column, true);
            sheet.Export(book, new Order[0], ref names, Column);

            ISheet written = book.GetSheetAt(0);
            Assert.Equal("订单", written.SheetName);
            Assert.Equal("订单(2)", book.GetSheetAt(1).SheetName);
            Assert.Equal("金额", written.GetRow(0).GetCell(1).StringCellValue);
            Assert.Equal(12.5, written.GetRow(1).GetCell(1).NumericCellValue);
            Assert.Equal("Hat", written.GetRow(2).GetCell(2).StringCellValue);
            Assert.Equal("A2", written.GetRow(3).GetCell(0).StringCellValue);
            Assert.True(written.NumMergedRegions > 0);
        }

        [Fact]
        public void TemplateKeepsTheChosenColumnsInTheirOrder()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                // The columns are given with the amount before the order id and the product
                // unselected. No file exists yet at the new path, so the first SetTemplate call
                // leaves this choice there.
                var chosen = new ExportSheet(ExportDataSource.Order, new[] { new ExportColumn { Title = "金额", IsSelected = true }, new ExportColumn { Title = "订单号", IsSelected = true }, new ExportColumn { Title = "产品" } });
                ExcelUtility.SetTemplate(new[] { chosen }, path);

                var fresh = new ExportSheet(ExportDataSource.Order, ExportColumn.CreateItems((OrderFields[])Enum.GetValues(typeof(OrderFields))));
                // The fresh sheet lists its columns in enum order. After this call its selection
                // follows the saved titles and order instead.
                ExcelUtility.SetTemplate(new[] { fresh }, path);

                Assert.Equal(new[] { "金额", "订单号" }, Array.ConvertAll(fresh.SelectedColumns, c => c.Title));
            }
            finally
            {
                // The temporary template is removed even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}
