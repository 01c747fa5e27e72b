/*
 * Exports one Wish order to an .xlsx file through OrderExportBLL and reads the workbook back with
 * NPOI. The order is added on the fixture's server under its own merchant, and a token is issued
 * for that merchant. ProgramHost.Run hands the token to the static Export body, which reads it
 * with ProgramHost.Arg. Export deselects every column and selects three order columns and two
 * product columns. It then writes the file and checks that the first data row of each sheet holds
 * just those values.
 */
using System.IO;
using System.Linq;
using JSON.GTA.Excel;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The order page's Excel export (128 OrderExportBLL, as 126 OrderManage calls it)
    /// </summary>
    [Collection("WishServer")]
    public class OrderExportTests
    {
        private readonly WishServerFixture _fixture;

        public OrderExportTests(WishServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void SelectedColumnsOfInvoicesAndTheirOrdersAreWrittenToTheWorkbook()
        {
            _fixture.Server.AddMerchant("merchant-export");
            _fixture.AddOrder("merchant-export", "x-1", "CONFIRMED", 1);
            ProgramHost.Run(Export, "token", _fixture.Server.IssueToken("merchant-export"));
        }

        static void Export()
        {
            var wishShop = new WishShop { ShopSeqID = 1, ShopName = "wish-export", ShopMerchantId = "merchant-export", ShopToken = ProgramHost.Arg("token"), IsEnable = true };
            // The tracking number is set on the invoice object only, so the exported "LX9" must
            // come from the invoice rather than the server.
            var invoice = new WishInvoice(new JSON.GTA.Wish.API.OrderAPI().GetOneOrder("x-1", wishShop), wishShop) { TrackingNumber = "LX9" };
            var bll = new OrderExportBLL();
            ExportSheet[] sheets = bll.GetSheets();
            // Every column is cleared first so only the five chosen below are written; a column
            // selected by default would add a cell and shift the asserted indexes.
            foreach (var column in sheets.SelectMany(s => s.Columns))
                column.IsSelected = false;
            foreach (var column in sheets[0].Columns.Where(c => c.Id == (int)ExportOrderFields.OrderId || c.Id == (int)ExportOrderFields.Consignee || c.Id == (int)ExportOrderFields.TrackingNo))
                column.IsSelected = true;
            foreach (var column in sheets[1].Columns.Where(c => c.Id == (int)ExportOrderProductFields.ThirdPartySKU || c.Id == (int)ExportOrderProductFields.ProductQty))
                column.IsSelected = true;
            // A GUID in the temp file name keeps repeated runs from colliding; the file is deleted
            // once the checks pass.
            string file = Path.Combine(Path.GetTempPath(), "wish-export-" + System.Guid.NewGuid().ToString("N") + ".xlsx");

            bll.Export(sheets, file, new[] { invoice });

            using (var stream = File.OpenRead(file))
            {
                IWorkbook book = new XSSFWorkbook(stream);
                Assert.Equal(2, book.NumberOfSheets);
                // Data is read from row 1 onward, and the three selected order columns fill cells
                // 0 to 2.
                IRow order = book.GetSheetAt(0).GetRow(1);
                Assert.Equal(new[] { "x-1", "Ann Lee", "LX9" }, Enumerable.Range(0, 3).Select(i => order.GetCell(i).ToString()).ToArray());
                IRow product = book.GetSheetAt(1).GetRow(1);
                // SKU "SKU-x-1" and quantity "3" are the values of the order as the server returns
                // it.
                Assert.Equal("SKU-x-1", product.GetCell(0).ToString());
                Assert.Equal("3", product.GetCell(1).ToString());
                // There is no second product row, because the one order yields a single product
                // line.
                Assert.Null(book.GetSheetAt(1).GetRow(2));
            }
            File.Delete(file);
        }
    }
}
