/*
 * Builds an .xls template with NPOI, fills it through ExcelTemplates.Export from a list of items,
 * and reads cells back with GetDataFromFile. The template's settings come from an .ini file beside
 * it. A second test checks that Template.Compile reports Razor compile errors.
 */
using System.Collections.Generic;
using System.IO;
using JSON.Libraries.ExcelTemplate;
using JSON.Libraries.ExcelTemplate.Engine;
using NPOI.HSSF.UserModel;
using Xunit;

namespace Core.Tests
{
    public class ExcelTemplateTests
    {
        public class Item
        {
            public string Sku { get; set; }
            /// <summary>
            /// The template doubles Price, and decimal keeps its scale: 1.5 becomes 3.0 and 4
            /// becomes 8, which is why the expected strings differ in form.
            /// </summary>
            public decimal Price { get; set; }
        }

        /// <summary>
        /// A template: row 1 holds the titles, row 2 the Razor cell templates.
        /// </summary>
        private static string MakeTemplate(string dir)
        {
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("Items");
            var titles = sheet.CreateRow(1);
            titles.CreateCell(0).SetCellValue("SKU");
            titles.CreateCell(1).SetCellValue("Price");
            var data = sheet.CreateRow(2);
            data.CreateCell(0).SetCellValue("@Model.Sku");
            data.CreateCell(1).SetCellValue("@(Model.Price * 2)");
            string file = Path.Combine(dir, "items.xls");
            using (var stream = File.Create(file))
                workbook.Write(stream);
            // The .ini shares the template's base name and carries the Style settings;
            // SetWidth=false is read back through GetTemplateColumns.
            File.WriteAllText(Path.Combine(dir, "items.ini"), "[Style]\nSetWidth=false\n");
            return file;
        }

        [Fact]
        public void ExportFillsTheTemplateAndTheExportReadsBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                string template = MakeTemplate(dir);
                Assert.False(ExcelTemplates.GetTemplateColumns(template).Setting.SetWidth);
                string saved = Path.Combine(dir, "out.xls");
                var items = new List<Item> { new Item { Sku = "A-1", Price = 1.5m }, new Item { Sku = "B-2", Price = 4m } };

                ExcelTemplates.Export(template, saved, items, new string[0]);

                // Lookup is by sheet, value column and key column. The key "a-1" finds the row
                // holding "A-1", so the match ignores case, and a key with no row returns the
                // supplied default.
                Assert.Equal("3.0", ExcelTemplates.GetDataFromFile(saved, "Items", "Price", "SKU", "a-1"));
                Assert.Equal("8", ExcelTemplates.GetDataFromFile(saved, "Items", "Price", "SKU", "B-2"));
                Assert.Equal("none", ExcelTemplates.GetDataFromFile(saved, "Items", "Price", "SKU", "C-3", "none"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ATemplateThatDoesNotCompileReportsItsErrors()
        {
            // An incomplete expression must throw, and the exception carries both the compiler
            // errors and the template text.
            var ex = Assert.Throws<TemplateCompilationException>(() => Template.Compile("@(Model.Sku +)"));
            Assert.NotEmpty(ex.Errors);
            Assert.Equal("@(Model.Sku +)", ex.Template);
        }
    }
}
