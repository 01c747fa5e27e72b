/*
 * Builds a FastReport template in memory from an XML string, with one A4 page, a data band holding
 * three text objects and a three-column table, and an option tree of a page, a table and a
 * vertical panel under one group. PrintConfig, created through its non-public constructor with
 * Activator, saves that tree to a unique temp .config file, and PrintConfig.Load reads it back
 * against a report so Process can apply each option to its named object. Each test loads a fresh
 * report, and Dispose deletes the temp file after each test, since xUnit creates a new class
 * instance per test.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using FastReport;
using FastReport.Table;
using JSON.GTA.Controls.Print;
using Xunit;

namespace Controls.Tests
{
    /// <summary>
    /// A print template's settings (its ".config" file) as PrintConfig loads them and applies them
    /// to the template.
    /// </summary>
    public class PrintOptionTests : IDisposable
    {
        private const string Template =
            "<Report>" +
            "<ReportPage Name=\"Page1\" PaperWidth=\"210\" PaperHeight=\"297\" LeftMargin=\"10\" TopMargin=\"10\" RightMargin=\"10\" BottomMargin=\"10\">" +
            "<DataBand Name=\"Data1\" Width=\"718\" Height=\"300\" DataSource=\"Package\">" +
            "<TextObject Name=\"Title\" Width=\"300\" Height=\"40\" Text=\"[Prefix] order\" />" +
            "<TextObject Name=\"Sender\" Width=\"300\" Height=\"30\" Text=\"[Package.Name]\" />" +
            "<TextObject Name=\"Note\" Width=\"300\" Height=\"20\" Text=\"note\" />" +
            "<TableObject Name=\"Table1\" Width=\"500\" Height=\"20\">" +
            "<TableColumn Name=\"Col1\" Width=\"100\" /><TableColumn Name=\"Col2\" Width=\"100\" /><TableColumn Name=\"Col3\" Width=\"100\" />" +
            "</TableObject>" +
            "</DataBand></ReportPage></Report>";

        private readonly string _file = Path.Combine(Path.GetTempPath(), "PrintOptionTests-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            File.Delete(_file);
        }

        private static Report LoadTemplate()
        {
            var report = new Report();
            report.LoadFromString(Template);
            return report;
        }

        private static GroupOption CreateOptions()
        {
            // Paper sizes and margins are set in centimetres; after Process the page shows 100 ×
            // 150 millimetres.
            var page = new PageOption("页面", "Page1", new string[0], null, 1)
            {
                PaperWidth = 10,
                PaperHeight = 15,
                LeftMargin = 0.5f,
                RightMargin = 0.5f,
            };
            var table = new TableOption
            {
                Title = "表格",
                TableName = "Table1",
                Options = new ObservableCollection<Option>
                {
                    new TableColumnOption("编号", "Col1", Unit.Pixel, true, 97),
                    new TableColumnOption("名称", "Col2", Unit.Ratio, true, 1),
                    new TableColumnOption("数量", "Col3", Unit.Ratio, true, 3),
                },
            };
            // The panel starts its first visible item at Top 10 and stacks the rest under it.
            var panel = new VerticalPanelOption
            {
                Title = "内容",
                Top = 10,
                Options = new ObservableCollection<Option>
                {
                    new PrefixVerticalItemOption("标题", null, "Title", "SO"),
                    new VerticalItemOption("备注", "Note", false),
                    new VerticalItemOption("发件人", "Sender"),
                },
            };
            return new GroupOption("全部", new Option[] { page, table, panel });
        }

        [Fact]
        public void SavedSettingsAreLoadedAndApplied()
        {
            // The true argument lets Activator call the non-public parameterless constructor.
            var config = (PrintConfig)Activator.CreateInstance(typeof(PrintConfig), true);
            config.Options = new Option[] { CreateOptions() };
            config.ConfigFile = _file;
            Assert.True(config.Save());

            var report = LoadTemplate();
            var loaded = PrintConfig.Load(_file, report);
            Assert.True(loaded.HasOptions);
            loaded.Process(report);

            var page = (ReportPage)report.FindObject("Page1");
            Assert.Equal(100f, page.PaperWidth, 3);
            Assert.Equal(150f, page.PaperHeight, 3);
            // Column width is the paper width less both margins: 100 − 5 − 5 = 90 mm.
            Assert.Equal(90f, page.Columns.Width, 3);
            Assert.Equal("SO order", ((TextObject)report.FindObject("Title")).Text);
            // The hidden note takes no room, so the sender sits right under the title.
            Assert.False(((TextObject)report.FindObject("Note")).Visible);
            // The title starts at the panel's Top 10 and is 40 high, so the sender lands at 50.
            Assert.Equal(50f, ((TextObject)report.FindObject("Sender")).Top, 3);
        }

        [Fact]
        public void TableShareRestByRatioAfterFixedColumns()
        {
            var report = LoadTemplate();
            var table = (TableOption)CreateOptions().Options[1];
            Assert.True(table.Process(report));
            var columns = ((TableObject)report.FindObject("Table1")).Columns;
            // 500 px less 97 fixed and 3 borders leaves 400, shared 1 : 3.
            Assert.Equal(97f, columns[0].Width, 3);
            // Each ratio share is 400 / (1 + 3) = 100, giving 100 and 300.
            Assert.Equal(100f, columns[1].Width, 3);
            Assert.Equal(300f, columns[2].Width, 3);
        }

        [Fact]
        public void OptionsWhoseTargetIsMissingReportFalse()
        {
            var report = LoadTemplate();
            // Process returns false when the named page or column isn't in the report, and the
            // FixedOption on Title returns false as well.
            Assert.False(new PageOption("页面", "NoPage", new string[0], null, 1).Process(report));
            Assert.False(new TableColumnOption("列", "NoColumn", Unit.Pixel, true, 10).Process(report));
            Assert.False(new FixedOption("固定", "Title", false, "x").Process(report));
            // Nothing was saved to this test's file, so Load returns null.
            Assert.Null(PrintConfig.Load(_file, report));
            // Without a file name there is nowhere to save.
            Assert.False(((PrintConfig)Activator.CreateInstance(typeof(PrintConfig), true)).Save());
        }

        [Fact]
        public void WiderLeftAreaNarrowsAndMovesTheRight()
        {
            var report = LoadTemplate();
            // LeftWidth 7 against the base width 6 is one centimetre more: objects in the left
            // list (Title) widen by it, those in the right list (Sender) narrow by it and move
            // right by it.
            var page = new HorizontalPageOption("页面", "Page1", new string[0], null, 1,
                new[] { "Title" }, new[] { "Sender" }, 6) { LeftWidth = 7 };
            Assert.True(page.Process(report));
            var oneCentimeter = Option.CentimeterToPixel(1);
            // At 96 pixels per inch one centimetre is 96 / 2.54 ≈ 37.8 pixels.
            Assert.Equal(37.8f, oneCentimeter, 1);
            Assert.Equal(300 + oneCentimeter, ((TextObject)report.FindObject("Title")).Width, 3);
            Assert.Equal(300 - oneCentimeter, ((TextObject)report.FindObject("Sender")).Width, 3);
            Assert.Equal(oneCentimeter, ((TextObject)report.FindObject("Sender")).Left, 3);
        }

        [Fact]
        public void ColumnCountBelowOneIsOne()
        {
            // The setter raises any count below 1 to 1, for 0 and for negatives alike.
            var page = new PageOption { ColumnCount = 3 };
            page.ColumnCount = 0;
            Assert.Equal(1, page.ColumnCount);
            page.ColumnCount = -2;
            Assert.Equal(1, page.ColumnCount);
        }

        [Fact]
        public void GroupKeepsParentsAndMovesChildren()
        {
            var group = CreateOptions();
            var page = group.Options[0];
            var panel = group.Options[2];
            // The group sets itself as Parent of each child it is given.
            Assert.Same(group, page.Parent);
            // Up is disabled for the first child and Down for the last; Down on the page moves it
            // to index 1.
            Assert.False(GroupOption.Up.CanExecute(page));
            Assert.False(GroupOption.Down.CanExecute(panel));
            Assert.True(GroupOption.Down.CanExecute(page));
            GroupOption.Down.Execute(page);
            Assert.Equal(1, group.Options.IndexOf(page));

            group.Options.Remove(page);
            // Removing a child from Options clears its Parent.
            Assert.Null(page.Parent);
            // An option outside any group cannot move.
            Assert.False(GroupOption.Up.CanExecute(page));
        }
    }
}
