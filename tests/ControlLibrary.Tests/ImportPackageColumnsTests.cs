using System.Collections.Generic;
using System.IO;
using JSON.GTA.ControlLibrary;
using Xunit;
using ColumnInfo = JSON.GTA.ControlLibrary.ImportPackageColumnsViewModel.ColumnInfo;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The column choices of the Excel tracking-number import (eBay, Wish and Ali windows): saved by
    /// column name, restored on the next sheet, and the two required columns checked.
    /// </summary>
    public class ImportPackageColumnsTests
    {
        private const string PackageMissing = "package code column?", TrackingMissing = "tracking number column?";

        private static List<ColumnInfo> Columns(params string[] names)
        {
            var list = new List<ColumnInfo> { new ColumnInfo("请选择", -1) };
            for (int i = 0; i < names.Length; i++)
                list.Add(new ColumnInfo(names[i], i));
            return list;
        }

        [Fact]
        public void Saved_choices_come_back_by_name_and_a_missing_required_column_is_reported()
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(ImportPackageColumnsViewModel).Assembly.Location), "Setting", "ImportPackageInfoForExcel.json");
            File.Delete(file);

            var first = new ImportPackageColumnsViewModel(Columns("Package", "Tracking", "Weight"), PackageMissing, TrackingMissing);
            Assert.Equal(PackageMissing + System.Environment.NewLine + TrackingMissing, first.Error);
            first.PackageCodeColumn = first.ColumnList[1];
            first.TrackingNumberColumn = first.ColumnList[2];
            first.WeightColumn = first.ColumnList[3];
            Assert.Equal(string.Empty, first.Error);
            first.SaveConfig();

            // the next sheet: other order, other case, no tracking column
            var next = new ImportPackageColumnsViewModel(Columns(" WEIGHT ", "memo", "package"), PackageMissing, TrackingMissing);
            Assert.Equal(2, next.PackageCodeColumn.Index);
            Assert.Equal(0, next.WeightColumn.Index);
            Assert.Null(next.TrackingNumberColumn);
            Assert.Equal(TrackingMissing, next.Error);

            // the placeholder counts as no choice
            next.TrackingNumberColumn = next.ColumnList[0];
            Assert.Equal(TrackingMissing, next["TrackingNumberColumn"]);
            File.Delete(file);
        }
    }
}
