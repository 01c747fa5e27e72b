/*
 * Lets the user pick an Excel file, match its column headers to the caller's list of
 * ExcelMappingColumn in a modal window, and returns the chosen mapping together with the sheet's
 * rows. ShowDialog reads the workbook, builds a ViewModel and shows the window. When the window is
 * accepted it optionally drops rows that repeat the selected primary-key values, resolves
 * multi-select columns and saves the mapping as XML. The ViewModel constructor reads that saved
 * mapping back on the next import. AutomaticCorresponding does the header matching alone, without
 * showing a window.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ImportExeclMapping.xaml 的交互逻辑
    /// </summary>
    public partial class ImportExeclMapping : BaseWindow
    {
        public ImportExeclMapping()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The OK button runs the same validation as the close prompt. It then leaves the shared
        /// Determine flag false, even when validation fails and the window stays open.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            OK();
            Determine = false;
        }
        /// <summary>
        /// Returns false and leaves the window open when the user declines the overwrite warning or
        /// when any mapping row still carries an Error text. If the DataContext is not a ViewModel,
        /// both checks are skipped and the window is accepted.
        /// </summary>
        private bool OK()
        {
            var items = DataContext as ViewModel;
            if (items != null)
            {
                // A ticked IsCheckBox on any row means existing data may be overwritten, so an
                // explicit Yes is required before the window can close.
                if (items.Maps.Any(m => m.IsCheckBox) && !MessageBoxHelper.ConfirmYesNo("存在数据覆盖,请确认!",null)) { return false; }
                if (items.Maps.Any(m => !string.IsNullOrWhiteSpace(m.Error)))
                {
                    MessageBoxHelper.ShowMessage("请选择必填项！");
                    return false;
                }
            }
            // Setting DialogResult closes the modal window. OnClosing then sees a value and skips
            // its save prompt.
            DialogResult = true;
            return true;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        /// <summary>
        /// Static, so one value is shared by every instance. It is true only after the close
        /// prompt's save path ran, and OK_Click sets it back to false.
        /// </summary>
        public static bool Determine { get; set; }
        /// <summary>
        /// Runs for every close. Closes from OK or Cancel have already set DialogResult, so only
        /// closing by other means, such as the title-bar button, reaches the prompt.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!DialogResult.HasValue)
            {
                // Yes means validate as if OK had been pressed, and keep the window open if
                // validation fails. No discards the mapping, but only when the cancel button is
                // visible; otherwise the close is refused, so the user must finish the mapping.
                if (MessageBoxHelper.Confirm(lang.ConfirmIsSave))
                {
                    Determine = true;
                    if (!OK())
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                else if (!cancel.IsVisible)
                    e.Cancel = true;
            }

        }
        /// <summary>
        /// Must run on the UI thread, because it shows an OpenFileDialog and a modal window. It
        /// returns null when no file is chosen, when the window is not accepted or when anything
        /// throws. Check controls whether primary-key deduplication is offered, and tips is shown
        /// to the user through the view model.
        /// </summary>
        public static Tuple<List<ExcelMappingColumn>, DataTable> ShowDialog(List<ExcelMappingColumn> mappingColumn, String settingFileName, string excelFileName = null, Visibility Check = Visibility.Collapsed,string tips="")
        {
            ImportExcelBLL ei = ImportExcelBLL.Instance;
            if (Application.Current.IsUIThread())
            {
                try
                {
                    // With no file name given, the user picks one. Cancelling leaves excelFileName
                    // null, both branches below are skipped and null is returned.
                    if (excelFileName == null)
                    {
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                        openFileDialog.FilterIndex = 2;
                        if (openFileDialog.ShowDialog() == true)
                        {
                            excelFileName = openFileDialog.FileName;
                        }
                    }
                    // The reader is chosen by where ".xlsx" appears in the name. For example,
                    // "a.xls" gives -1 and uses the .xls reader, while "a.xlsx" gives 1 and uses
                    // the "Tall" reader. A name that begins with ".xlsx" gives 0, matches neither
                    // branch and returns null.
                    if (excelFileName != null && excelFileName.IndexOf(".xlsx") < 0)
                    {
                        var workbook = ExcelHelper.ReadTemplateWorkbook(excelFileName);
                        // data is disposed when this block ends, so the table handed back is the
                        // copy taken first. The dialog and the deduplication loop read from data
                        // while it is still alive.
                        using (DataTable data = ei.GenerateDataFromExcel(workbook))
                        {
                            var result = data.Copy();
                            ImportExeclMapping win = new ImportExeclMapping();
                            var viewModel = new ViewModel(mappingColumn, data, settingFileName, Check,tips);
                            win.DataContext = viewModel;
                            if (win.ShowDialog() == true)
                            {
                                var resultColumn = viewModel.Maps.ToList();
                                // Deduplication runs only when the caller made the check option
                                // visible and the user chose one or more key columns.
                                if (Check == Visibility.Visible && viewModel.PrimaryKey != null && viewModel.PrimaryKey.Length > 0)
                                {
                                    // Clear drops the rows but keeps the columns, so rows from
                                    // data can be re-added by ItemArray.
                                    result.Clear();
                                    foreach (DataRow row in data.Rows)
                                    {
                                        string sql = "";
                                        int i = 0;
                                        foreach (var item in viewModel.PrimaryKey)
                                        {
                                            // Builds a DataTable.Select filter. Column names are
                                            // bracketed with "]" and "\" escaped, and values are
                                            // quoted with single quotes doubled. For example, keys
                                            // Sku and Size on a row with O'Neil and M give
                                            // [Sku]='O''Neil' and [Size]='M'.
                                            sql += "[" + item.Replace("\\", "\\\\").Replace("]", "\\]") + "]='" + row[item].ToString().Replace("'", "''") + "'";
                                            if (i < viewModel.PrimaryKey.Length - 1)
                                            {
                                                sql += " and ";
                                            }
                                            i++;
                                        }
                                        if (!string.IsNullOrEmpty(sql))
                                        {
                                            // A row is kept only if no row already kept has the
                                            // same key values, so the first occurrence in sheet
                                            // order wins. Comparison uses the values' ToString
                                            // forms.
                                            if (result.Select(sql).Length == 0)
                                            {
                                                result.Rows.Add(row.ItemArray);
                                            }
                                        }
                                        else
                                        {
                                            result.Rows.Add(row.ItemArray);
                                        }
                                    }
                                }

                                #region 处理多选下拉框
                                // A multi-select column is bound to several sheet columns. Its
                                // saved MultiColumnNames are turned into ColumnInfo objects taken
                                // from the same Values list the window used.
                                List<ExcelMappingColumn> columns = resultColumn.Where(m => m.IsMultiSelect).ToList();
                                if (columns != null && columns.Count > 0)
                                {
                                    foreach (var item in columns)
                                    {
                                        if (item.MultiColumnNames != null && item.MultiColumnNames.Length >= 0)
                                        {
                                            var attrs = new ColumnInfo[item.MultiColumnNames.Length];
                                            for (int i = 0; i < item.MultiColumnNames.Length; i++)
                                            {
                                                // A saved name that no longer exists in the sheet
                                                // leaves a null entry in this position, so
                                                // ColumnNames can contain nulls.
                                                attrs[i] = viewModel.Values.Where(m => m.ColumnName == item.MultiColumnNames[i]).FirstOrDefault();
                                            }
                                            item.ColumnNames = attrs;
                                            if (attrs.Count() > 0)
                                            {
                                                // The first entry (possibly null) also becomes the
                                                // single AttrValue, for code that reads only one
                                                // column.
                                                item.AttrValue = attrs[0];
                                            }
                                            else
                                            {
                                                item.AttrValue = null;
                                            }
                                        }
                                    }
                                }
                                #endregion

                                var back = new Tuple<List<ExcelMappingColumn>, DataTable>(resultColumn, result);
                                // The accepted mapping is written as XML to the file GetConfigFile
                                // gives for settingFileName. The ViewModel constructor reads saved
                                // settings for the same name through ReadConfig.
                                var setting = ei.GetConfigFile(settingFileName);
                                            SerializeHelper.Serialize(resultColumn, setting, SerializeType.XML);
                                return back;
                            }

                        }
                    }
                    else if (excelFileName != null && excelFileName.IndexOf(".xlsx") > 0)
                    {
                        // This is the same flow as the .xls branch, using the "Tall" workbook
                        // reader and table builder.
                        var workbook = ExcelHelper.ReadTemplateWorkbookTall(excelFileName);
                        using (DataTable data = ei.GenerateDataFromExcelTall(workbook))
                        {
                            var result = data.Copy();
                            ImportExeclMapping win = new ImportExeclMapping();
                            var viewModel = new ViewModel(mappingColumn, data, settingFileName, Check, tips);
                            win.DataContext = viewModel;
                            if (win.ShowDialog() == true)
                            {
                                var resultColumn = viewModel.Maps.ToList();
                                // Deduplication is identical to the .xls branch: the first row for
                                // each combination of key values is kept.
                                if (Check == Visibility.Visible && viewModel.PrimaryKey != null && viewModel.PrimaryKey.Length > 0)
                                {
                                    result.Clear();
                                    foreach (DataRow row in data.Rows)
                                    {
                                        string sql = "";
                                        int i = 0;
                                        foreach (var item in viewModel.PrimaryKey)
                                        {
                                            sql += "[" + item.Replace("\\", "\\\\").Replace("]", "\\]") + "]='" + row[item].ToString().Replace("'", "''") + "'";
                                            if (i < viewModel.PrimaryKey.Length - 1)
                                            {
                                                sql += " and ";
                                            }
                                            i++;
                                        }
                                        if (!string.IsNullOrEmpty(sql))
                                        {
                                            if (result.Select(sql).Length == 0)
                                            {
                                                result.Rows.Add(row.ItemArray);
                                            }
                                        }
                                        else
                                        {
                                            result.Rows.Add(row.ItemArray);
                                        }
                                    }
                                }

                                #region 处理多选下拉框
                                List<ExcelMappingColumn> columns = resultColumn.Where(m => m.IsMultiSelect).ToList();
                                if (columns != null && columns.Count > 0)
                                {
                                    foreach (var item in columns)
                                    {
                                        if (item.MultiColumnNames != null && item.MultiColumnNames.Length >= 0)
                                        {
                                            var attrs = new ColumnInfo[item.MultiColumnNames.Length];
                                            for (int i = 0; i < item.MultiColumnNames.Length; i++)
                                            {
                                                attrs[i] = viewModel.Values.Where(m => m.ColumnName == item.MultiColumnNames[i]).FirstOrDefault();
                                            }
                                            item.ColumnNames = attrs;
                                            if (attrs.Count() > 0)
                                            {
                                                item.AttrValue = attrs[0];
                                            }
                                            else
                                            {
                                                item.AttrValue = null;
                                            }
                                        }
                                    }
                                }
                                #endregion

                                var back = new Tuple<List<ExcelMappingColumn>, DataTable>(resultColumn, result);
                                var setting = ei.GetConfigFile(settingFileName);
                                SerializeHelper.Serialize(resultColumn, setting, SerializeType.XML);
                                return back;
                            }

                        }
                    }
                }
                catch 
                {
                    // Any exception from reading the file, showing the window, filtering or saving
                    // ends here with this message, and the method returns null.
                    MessageBoxHelper.ShowMessage("暂不支持当前Execl格式，请使用简单Execl格式");
                }
            }
            else
            {
                // When called from another thread, the call is marshalled to the UI thread and
                // waited for synchronously, and the tuple built there is returned.
                return (Tuple<List<ExcelMappingColumn>, DataTable>)Application.Current.Dispatcher.Invoke(new Func<List<ExcelMappingColumn>, string, string, Visibility, string, Tuple<List<ExcelMappingColumn>, DataTable>>(ShowDialog), mappingColumn, settingFileName, excelFileName, Check, tips);
            }
            // This is reached on cancel, on an unaccepted window, on an unrecognised extension or
            // after the error message.
            return null;
        }


        /// <summary>
        /// 自动对应
        /// </summary>
        /// <param name="mappingColumn"></param>
        /// <param name="excelFileName"></param>
        /// <returns></returns>
        public static Tuple<List<ExcelMappingColumn>, DataTable> AutomaticCorresponding(List<ExcelMappingColumn> mappingColumn, string excelFileName)
        {
            // No window is shown, no deduplication is done and nothing is saved. Headers are
            // matched to the caller's mapping objects, which are changed in place.
            ImportExcelBLL ei = ImportExcelBLL.Instance;
            DataTable data = null;
            if (excelFileName != null&&excelFileName.IndexOf(".xlsx")<0)
            {                           
                var workbook = ExcelHelper.ReadTemplateWorkbook(excelFileName);
                data = ei.GenerateDataFromExcel(workbook);
            }
            else if (excelFileName != null&&excelFileName.IndexOf(".xlsx")>0)
            {
                var workbook = ExcelHelper.ReadTemplateWorkbookTall(excelFileName);
                data = ei.GenerateDataFromExcelTall(workbook);
            }
            // Each header gets its zero-based column position, the same numbering the ViewModel
            // constructor uses.
            List<ColumnInfo> values = new List<ColumnInfo>();
            int k = 0;
            foreach (DataColumn col in data.Columns)
            {
                ColumnInfo item = new ColumnInfo(col.ColumnName, k);
                values.Add(item);
                k++;
            }
            foreach (var item in mappingColumn)
            {
                // This is a substring match, unlike the exact match used in ViewModel. For
                // example, DisplayName "Price" matches the header "Unit Price (USD)", and the
                // first header that contains it in column order wins.
                var colum = values.Where(o => (o.ColumnName.Contains(item.DisplayName))).FirstOrDefault();
                // Items with no matching header keep whatever AttrValue they already had.
                if (colum != null)
                {
                    item.AttrValue = colum;
                }
            }
            var resultColumn = new Tuple<List<ExcelMappingColumn>, DataTable>(mappingColumn, data);
            data.Dispose();
            return resultColumn;

        }
        /// <summary>
        /// This is the menu's re-match action. It sets each row from the header equal to its
        /// DisplayName.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModel).Mapping();
        }
        /// <summary>
        /// Holds the window's data: the mapping rows (Maps), the header choices offered for each
        /// row (Values), the plain header names (Keys) and the user's primary-key choice.
        /// </summary>
        private class ViewModel
        {
            public ViewModel(List<ExcelMappingColumn> mappingColumn, DataTable dataTable, string fileName, Visibility check,string tips)
            {
                Check = check;
                // Settings saved by an earlier accepted import, matched below to the current
                // columns by DisplayName.
                var settingColumns = ImportExcelBLL.Instance.ReadConfig(fileName);

                var values = new List<ColumnInfo>();
                int i = 0;
                foreach (DataColumn col in dataTable.Columns)
                {
                    ColumnInfo item = new ColumnInfo(col.ColumnName, i);
                    values.Add(item);
                    i++;
                }
                foreach (var item in mappingColumn)
                {
                    var settingColumn = settingColumns.Where(m => m.DisplayName == item.DisplayName).FirstOrDefault();
                    ColumnInfo columnInfo = null;

                    // A saved overwrite tick is restored only for rows that show the checkbox.
                    if (settingColumn != null && item.IsShowCheckBox)
                    {
                        item.IsCheckBox = settingColumn.IsCheckBox;
                    }

                    // Multi-select rows get back their saved list of column names; their single
                    // column is resolved later in ShowDialog.
                    if (settingColumn != null && item.IsMultiSelect)
                    {
                        item.MultiColumnNames = settingColumn.MultiColumnNames;
                    }
                    else if (settingColumn != null
                        && settingColumn.AttrValue != null
                        && item.IsEnabled)
                    {
                        // A saved choice is reused only if a header with that exact name still
                        // exists in this sheet. Otherwise columnInfo stays null and the row keeps
                        // its incoming AttrValue.
                        columnInfo = values.Where(m => m.ColumnName == settingColumn.AttrValue.ColumnName).FirstOrDefault();
                    }
                    else
                    {
                        // With no usable saved choice, a header exactly equal to the DisplayName
                        // is chosen.
                        columnInfo = values.Where(m => m.ColumnName == item.DisplayName).FirstOrDefault();
                    }
                    if (columnInfo != null)
                    {
                        item.AttrValue = columnInfo;
                    }
                }
                // Keys is taken before the placeholder is added, so it lists only the real
                // headers.
                Keys = values.Select(m => m.ColumnName).ToArray();
                // Index -1 marks the unselected placeholder, which is placed first in the choices.
                values.Insert(0, new ColumnInfo("请选择", -1));
                Values = values;
                // The array holds the same objects as the caller's list, so edits made in the
                // window reach the caller and the resultColumn list built from Maps.
                Maps = mappingColumn.ToArray();
                Tips=tips;
            }
            public ExcelMappingColumn[] Maps { get; private set; }
            public List<ColumnInfo> Values { get; private set; }
            public string[] Keys { get; set; }
            /// <summary>
            /// Nothing in this class assigns it; ShowDialog reads it after the window is accepted
            /// to choose the deduplication columns.
            /// </summary>
            public string[] PrimaryKey { get; set; }
            public System.Windows.Visibility Check { get; set; }
            public string Tips { get; set; }
            /// <summary>
            /// Matches by exact, case-sensitive DisplayName. Rows without such a header keep their
            /// current choice.
            /// </summary>
            public void Mapping()
            {
                for (var i = 0; i < Maps.Length; i++)
                {
                    var item = Values.Where(m => m.ColumnName == Maps[i].DisplayName).FirstOrDefault();
                    if (item != null)
                    {
                        Maps[i].AttrValue = item;
                    }
                }
            }
        }
    }
}
