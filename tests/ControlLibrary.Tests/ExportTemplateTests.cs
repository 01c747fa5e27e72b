/*
 * Tests ExportTemplateEditor, which keeps the ticked columns of export sheets, their order and the
 * IsCoale option as a named XML template in a folder. The constructor takes the sheets, the
 * folder, a template name or null, and a flag. The flag is true for a new template or a copy and
 * false to edit the named one. Opening a name applies that template to the sheets passed in. Apply
 * and Save return null on success and a message otherwise. CheckName checks a name against the
 * files in the folder, and ReadIsCoale reads the option straight from a template file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Excel;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The column choice behind ExportExcelDialog: the columns ticked and their order are kept as a
    /// named export template that the exports apply again.
    /// </summary>
    public class ExportTemplateTests : IDisposable
    {
        /// <summary>
        /// xunit creates an instance for each test, so each test gets its own folder, which Dispose
        /// deletes.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "export-templates-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Columns 1 and 3 are ticked when the sheets are built.
        /// </summary>
        private static ExportSheet[] Sheets()
        {
            return new[]
            {
                new ExportSheet(ExportDataSource.Order, new[]
                {
                    new ExportColumn(ExcelColumnType.String) { Id = 1, Title = "订单号", IsSelected = true },
                    new ExportColumn(ExcelColumnType.String) { Id = 2, Title = "买家" },
                    new ExportColumn(ExcelColumnType.Decimal) { Id = 3, Title = "金额", IsSelected = true },
                }),
            };
        }

        private static string[] Selected(ExportSheet[] sheets)
        {
            // The titles come in the sheet's column order, so they show the order as well as the
            // choice.
            return sheets[0].SelectedColumns.Select(c => c.Title).ToArray();
        }

        [Fact]
        public void AChoiceSavedAsATemplateIsAppliedAgainWithItsOrderAndMergeOption()
        {
            var editor = new ExportTemplateEditor(Sheets(), _folder, null, true);
            var sheet = editor.Sheets[0];
            sheet.Columns[1].IsSelected = true;          // 买家
            sheet.Columns[0].IsSelected = false;         // 订单号
            sheet.SelectedColumn = sheet.Columns[2];     // 金额 to the top
            // Each Move(-1) moves the selected column up one place: 金额 goes from third to first,
            // giving 金额, 订单号, 买家, of which 金额 and 买家 are ticked.
            sheet.Move(-1);
            sheet.Move(-1);
            editor.IsCoale = true;

            Assert.Null(editor.Apply());
            // The name is trimmed, so the file is 订单导出.xml.
            Assert.Null(editor.Save(" 订单导出 "));

            var reopened = Sheets();
            // Opening the saved name applies it to the freshly built sheets, reordering and
            // reticking them.
            var again = new ExportTemplateEditor(reopened, _folder, "订单导出", false);
            Assert.Equal(new[] { "金额", "买家" }, Selected(reopened));
            Assert.True(again.IsCoale);
            Assert.Equal("订单导出", again.Name);
            Assert.Equal("True", ExportTemplateEditor.ReadIsCoale(Path.Combine(_folder, "订单导出.xml")));
        }

        [Fact]
        public void NothingTickedIsRefused()
        {
            var editor = new ExportTemplateEditor(Sheets(), _folder, null, true);
            // With every column unticked, Apply refuses.
            editor.Sheets[0].SetAll(false);

            Assert.Equal("请至少选择一列", editor.Apply());
        }

        [Fact]
        public void NamesMustBeGivenWithoutSpecialCharactersAndNotTaken()
        {
            Directory.CreateDirectory(_folder);
            // This file makes 已有 a taken name, since names are checked against the .xml files in
            // the folder.
            File.WriteAllText(Path.Combine(_folder, "已有.xml"), "<ExcelTemplate />");

            Assert.Equal("请输入模板名称", ExportTemplateEditor.CheckName("  ", _folder, null, true));
            Assert.StartsWith("模板名称不能包含", ExportTemplateEditor.CheckName("a/b", _folder, null, true));
            Assert.Equal("模板名称已存在", ExportTemplateEditor.CheckName("已有", _folder, null, true));
            // editing a template may keep its own name, a copy may not
            Assert.Null(ExportTemplateEditor.CheckName("已有", _folder, "已有", false));
            // As a copy (true) the own name counts as taken; when editing (false) it does not.
            Assert.Equal("模板名称已存在", ExportTemplateEditor.CheckName("已有", _folder, "已有", true));
        }

        [Fact]
        public void ACopyIsOfferedUnderANewNameAndRenamingAnEditedTemplateMovesIt()
        {
            var first = new ExportTemplateEditor(Sheets(), _folder, null, true);
            first.Apply();
            first.Save("甲");

            // A copy is offered under the source's name with "-副本" appended.
            Assert.Equal("甲-副本", new ExportTemplateEditor(Sheets(), _folder, "甲", true).Name);

            var edit = new ExportTemplateEditor(Sheets(), _folder, "甲", false);
            edit.Apply();
            // Saving an edited template under a new name removes the old file.
            Assert.Null(edit.Save("乙"));
            Assert.False(File.Exists(Path.Combine(_folder, "甲.xml")));
            Assert.True(File.Exists(Path.Combine(_folder, "乙.xml")));
            // The option was never set on 甲, so its saved value is False.
            Assert.Equal("False", XDocument.Load(Path.Combine(_folder, "乙.xml")).Root.Attribute("IsCoale").Value);
        }

        [Fact]
        public void MovingStopsAtTheEndsAndAMissingTemplateLeavesTheSheetsAsTheyAre()
        {
            var sheets = Sheets();
            // 不存在 has no file, so the sheets keep the ticks they were built with.
            var editor = new ExportTemplateEditor(sheets, _folder, "不存在", false);
            var sheet = editor.Sheets[0];
            sheet.SelectedColumn = sheet.Columns[0];
            // Moving the first column up and the last one down change nothing.
            sheet.Move(-1);
            sheet.SelectedColumn = sheet.Columns[2];
            sheet.Move(1);
            editor.Apply();

            Assert.Equal(new[] { "订单号", "金额" }, Selected(sheets));
            Assert.False(editor.IsCoale);
            // For a missing file ReadIsCoale gives an empty string.
            Assert.Equal(string.Empty, ExportTemplateEditor.ReadIsCoale(Path.Combine(_folder, "不存在.xml")));
        }
    }
}
