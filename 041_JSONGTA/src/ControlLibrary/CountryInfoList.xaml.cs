/*
 * Shows country code records in a window, lets the user filter them and edit them one at a time,
 * and updates them in bulk from an Excel sheet. The import reads the first sheet into a string
 * DataTable and lets the ExeclImprotCountry dialog turn it into records. It then runs
 * CountryViewModels.UpdateCountrys through ThreadProxy, with DefaultCallBack as the completion
 * handler. Failed records are offered to the CountryMatching dialog, and the ones the user matches
 * go back through the same update and callback, so the cycle repeats until nothing fails or the
 * user declines. The nested view model holds the displayed collection, the wait flag and the
 * progress text.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using NPOI.HSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;


namespace JSON.GTA.ControlLibrary
{
    public partial class CountryInfoList : BaseWindow
    {
        /// <summary>
        /// Created in the constructor and set as DataContext, so the event handlers and the
        /// bindings work on one shared instance.
        /// </summary>
        CountryViewModels _viewModels;

        public CountryInfoList()
        {
            InitializeComponent();
            this.DataContext = _viewModels = new CountryViewModels();
        }

        #region
        private void ExeclImprot_Click(object sender, RoutedEventArgs e)
        {
            #region
            try
            {
                var openFileDialog = new OpenFileDialog();
                // FilterIndex is one-based, so 1 preselects the first pair, the .xls filter.
                openFileDialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                openFileDialog.FilterIndex = 1;
                var result = openFileDialog.ShowDialog();
                if (result == true)
                {
                    var excelFile = openFileDialog.FileName;
                    // The result is handed to GenerateDataFromExcel, so it is an HSSFWorkbook, the
                    // NPOI type for the .xls format.
                    var book = JSON.GTA.Utilities.ExcelHelper.ReadTemplateWorkbook(excelFile);
                    // The table only lives while the import dialog is open; what gets updated
                    // afterwards is the dialog's own Result, not the table.
                    using (DataTable dataSource = GenerateDataFromExcel(book))
                    {
                        ExeclImprotCountry execlImprotCountryDialog = new ExeclImprotCountry(dataSource);
                        execlImprotCountryDialog.Owner = Window.GetWindow(this);
                        result = execlImprotCountryDialog.ShowDialog();
                        if (result == true)
                        {
                            var recoreds = execlImprotCountryDialog.Result;
                            // Raised before the background update starts and cleared at the top of
                            // DefaultCallBack, so the wait state covers the whole run.
                            this._viewModels.IsWaiting = true;
                            ThreadProxy.Execute<CountryCode[], Dictionary<int, CountryCode[]>>
                                (_viewModels.UpdateCountrys, recoreds.ToArray(), DefaultCallBack);
                        }
                    }

                }
            }
            catch
            {
                // Any exception in the block ends here with one fixed message, whether it comes
                // from reading the file, building the table or the dialog.
                MessageBoxHelper.ShowMessage("暂不支持当前Execl格式，请使用简单Execl格式");
                return;
            }
            #endregion
        }

        /// <summary>
        /// Completion handler for every background run of UpdateCountrys, including the reruns it
        /// starts itself. Errors are shown and stop the flow; otherwise any failed records can be
        /// matched by hand and resent.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            this._viewModels.IsWaiting = false;

            if (null != result)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // UpdateCountrys always returns exactly one entry: the key is the success count
                // and the value holds the records that failed. Only that first entry is read
                // below.
                Dictionary<int, CountryCode[]> resultDic = result.Result as Dictionary<int, CountryCode[]>;

                if (resultDic.Values.ToArray()[0].Count() > 0)
                {
                    // The confirmation text gets the success count and the failure count; for
                    // example, five records with two failures give 3 and 2.
                    if (MessageBoxHelper.ConfirmYesNo(string.Format(Lang.CountryMatchingResults, resultDic.Keys.ToArray()[0], resultDic.Values.ToArray()[0].Count()), this))
                    {
                        CountryMatching dialog = new CountryMatching(resultDic.Values.ToArray()[0]);
                        dialog.Owner = Window.GetWindow(this);
                        var dlgResult = dialog.ShowDialog();
                        if (dlgResult == true)
                        {
                            // Only records given a match in the dialog are resent; if none were,
                            // the cycle ends here with IsWaiting already cleared.
                            if (dialog.CountryList.Count() > 0)
                            {
                                this._viewModels.IsWaiting = true;
                                ThreadProxy.Execute<CountryCode[], Dictionary<int, CountryCode[]>>
                                     (_viewModels.UpdateCountrys, dialog.CountryList.ToArray(), DefaultCallBack);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the first sheet into a DataTable with one string column per header cell in row 0
        /// and one row per later sheet row. All values go through GetCellValue, so every cell
        /// becomes text.
        /// </summary>
        private DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            DataTable dtTable = new DataTable("importTable");

            var sheet = workbook.GetSheetAt(0);
            var headerRow = sheet.GetRow(0);

            //构造列
            for (int colIndex = 0; colIndex < headerRow.Cells.Count; colIndex++)
            {
                string headerName = GetCellValue(headerRow.GetCell(colIndex));
                string colName = headerName;
                int colNameCount = 0;
                // Duplicate headers get a numbered suffix; for example, three "Code" headers
                // become "Code", "Code(1)" and "Code(2)".
                while (dtTable.Columns.Contains(colName))
                {
                    colNameCount++;
                    colName = string.Format("{0}({1})", headerName, colNameCount);
                }
                dtTable.Columns.Add(new System.Data.DataColumn(colName, typeof(string)));
            }

            //构造数据
            for (int rowIndex = 1; rowIndex <= sheet.LastRowNum; rowIndex++)
            {
                // Row 0 is the header, so data starts at 1. LastRowNum is the zero-based index of
                // the last row, which is why the loop bound is inclusive. Missing rows come back
                // null and are skipped.
                var currentRow = sheet.GetRow(rowIndex);
                if (currentRow == null)
                    continue;

                // LastCellNum is one past the last cell index and is negative for a row with no
                // cells. Taking the minimum drops cells beyond the header width, and columns the
                // row never reaches stay DBNull.
                var rowColsCount = Math.Min(currentRow.LastCellNum, dtTable.Columns.Count);
                if (rowColsCount <= 0)
                    continue;

                var newRow = dtTable.NewRow();
                for (int colIndex = 0; colIndex < rowColsCount; colIndex++)
                {
                    newRow[colIndex] = GetCellValue(currentRow.GetCell(colIndex));
                }
                dtTable.Rows.Add(newRow);
            }

            return dtTable;
        }

        /// <summary>
        /// Returns the text of a boolean, numeric or string cell. A null cell, any other cell type
        /// or an exception while reading gives an empty string.
        /// </summary>
        private string GetCellValue(NPOI.SS.UserModel.ICell cell)
        {
            if (null != cell)
            {
                try
                {
                    switch (cell.CellType)
                    {
                        case NPOI.SS.UserModel.CellType.Boolean:
                            var val1 = cell.BooleanCellValue;
                            return val1.ToString();
                        // Numeric cells, which in Excel include dates, become the double's default
                        // string in the current culture; for example, 86 gives "86".
                        case NPOI.SS.UserModel.CellType.Numeric:
                            var val2 = cell.NumericCellValue;
                            return val2.ToString();
                        case NPOI.SS.UserModel.CellType.String:
                            return cell.StringCellValue;
                        // Formula, blank and error cells fall through to the empty string at the
                        // end.
                        default: break;
                    }
                }
                catch
                {
                    //ignore
                }
            }

            return string.Empty;
        }
        #endregion

        private void EditItem_Click(object sender, RoutedEventArgs e)
        {
            // The row's Hyperlink carries its CountryCode in Tag; the editor starts from it, and
            // its edited fields are read back only after OK.
            EditorCountry isdal = new EditorCountry(((Hyperlink)sender).Tag as CountryCode);
            isdal.Owner = Window.GetWindow(this);
            var resul = isdal.ShowDialog();
            if (resul == true)
            {
                // The editor's CountryCode property is passed in the emsCode position of
                // UpdateCountry.
                _viewModels.UpdateCountry(isdal.SmtCountryCode, isdal.CountryCode, isdal.CountryEN, isdal.CountryCN, isdal.EmsNormalPartition, isdal.EmsRegisteredPartition);
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.SearchCountry(this.txtSearch.Text);
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            this.txtSearch.Text = string.Empty;
            _viewModels.SearchCountry(this.txtSearch.Text);
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _viewModels.SearchCountry(this.txtSearch.Text);
            }
        }

        /// <summary>
        /// Acts only when the box becomes empty, so clearing the text restores the full list at
        /// once, while typing filters nothing until Enter or Search.
        /// </summary>
        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtSearch.Text))
            {
                _viewModels.SearchCountry(this.txtSearch.Text);
            }
        }

        #region ViewModels
        /// <summary>
        /// Binding source for the list window. CountryDatas is the displayed subset of the records
        /// the BLL holds, IsWaiting marks a background update, and WaitMessage carries its running
        /// counts.
        /// </summary>
        public class CountryViewModels : INotifyPropertyChanged
        {
            /// <summary>
            /// Holds every record; CountryDatas is only a view built from it, and each search
            /// rebuilds from here.
            /// </summary>
            CountryCodeBll bll = CountryCodeBll.EnsureInstance();
            public CountryViewModels()
            {
                this.CountryDatas = new ObservableCollection<CountryCode>(bll.CountryCodes);
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler eventHandler = this.PropertyChanged;
                if (eventHandler != null)
                {
                    eventHandler(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            ObservableCollection<CountryCode> _countryDatas;

            public ObservableCollection<CountryCode> CountryDatas
            {
                get { return _countryDatas; }
                set
                {
                    if (this._countryDatas != value)
                    {
                        this._countryDatas = value;
                        this.OnPropertyChanged("CountryDatas");
                    }
                }
            }

            string _waitMessage;

            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }

            bool _isWaiting;

            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }

            /// <summary>
            /// Updates existing records one by one and returns the success count together with the
            /// records that failed. It runs through ThreadProxy, and its result feeds
            /// DefaultCallBack.
            /// </summary>
            public Dictionary<int, CountryCode[]> UpdateCountrys(CountryCode[] countrys)
            {
                int i = 0;
                int z = 0;
                var list = new List<CountryCode>();
                var recordList = new Dictionary<int, CountryCode[]>();
                for (int index = 0; index < countrys.Length; index++)
                {
                    // A match chosen in CountryMatching replaces the record's own code, which lets
                    // a failed record succeed on the rerun.
                    if (null != countrys[index].SelectCountry)
                        countrys[index].Code = countrys[index].SelectCountry.Code;

                    // A record whose code is not already in the BLL list counts as a failure: this
                    // method only updates records, it never adds them.
                    var country = bll.CountryCodes.FirstOrDefault(c => c.Code == countrys[index].Code);
                    if (null != country)
                    {
                        // Blank text fields and partitions of zero or less are filled from the
                        // existing record, so an import only has to carry the columns it changes.
                        if (string.IsNullOrWhiteSpace(countrys[index].CnName))
                            countrys[index].CnName = country.CnName;

                        if (string.IsNullOrWhiteSpace(countrys[index].EnName))
                            countrys[index].EnName = country.EnName;

                        if (string.IsNullOrWhiteSpace(countrys[index].EmsCode))
                            countrys[index].EmsCode = country.EmsCode;

                        if (countrys[index].EmsNormalPartition <= 0)
                            countrys[index].EmsNormalPartition = country.EmsNormalPartition;

                        if (countrys[index].EmsRegisteredPartition <= 0)
                            countrys[index].EmsRegisteredPartition = country.EmsRegisteredPartition;


                        if (bll.UpdateCountry(countrys[index]))
                        {
                            // The displayed collection is only touched when the record is
                            // currently shown, so an active search filter is not widened by the
                            // import.
                            if (CountryDatas.FirstOrDefault(c => c.Code == countrys[index].Code) != null)
                            {
                                this.CountryDatas.InsertOrReplaceForThread<CountryCode>(countrys[index], (x, y) => x.Code == y.Code);
                            }
                            i++;
                            // Updated after each record, so the bound progress text shows the
                            // running success and failure counts.
                            WaitMessage = string.Format("更新成功{0},失败{1}", i, z);
                        }
                        else
                        {
                            z++;
                            list.Add(countrys[index]);
                            WaitMessage = string.Format("更新成功{0},失败{1}", i, z);
                        }
                    }
                    else
                    {
                        z++;
                        list.Add(countrys[index]);
                        WaitMessage = string.Format("更新成功{0},失败{1}", i, z);
                    }

                }
                MessageBoxHelper.ShowMessage(string.Format("更新成功{0},失败{1}", i, z));

                // For example, five records with three updated, one rejected by the BLL and one
                // unknown code give {3: [the two failed records]}.
                recordList.Add(i, list.ToArray());

                return recordList;

            }

            /// <summary>
            /// Builds a new CountryCode from the editor values and, if the BLL accepts it, puts it
            /// into the displayed collection matched by Code. It returns whether the BLL accepted
            /// it, and any exception goes back to the caller.
            /// </summary>
            public bool UpdateCountry(string smtCode, string emsCode, string enName, string cnName, int? emsNormalPartition, int? emsRegisteredPartition)
            {
                try
                {
                    var c = new CountryCode(smtCode, enName, cnName, emsCode, emsNormalPartition, emsRegisteredPartition);
                    if (bll.UpdateCountry(c))
                    {
                        this.CountryDatas.InsertOrReplaceForThread<CountryCode>(c, (x, y) => x.Code == y.Code);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Rebuilds CountryDatas from the BLL list: the full list for a blank key, otherwise
            /// the matching records. If the BLL list is null or empty, the current display is left
            /// unchanged.
            /// </summary>
            public void SearchCountry(string searchKey)
            {
                IList<CountryCode> data = new List<CountryCode>();
                if (bll.CountryCodes != null && bll.CountryCodes.Count() > 0)
                {
                    if (string.IsNullOrWhiteSpace(searchKey))
                    {
                        CountryDatas = new ObservableCollection<CountryCode>(bll.CountryCodes);
                        return;
                    }
                    foreach (var item in bll.CountryCodes)
                    {
                        // Case-insensitive substring match against CnName, EnName, Code and then
                        // EmsCode; the else-if chain adds each record at most once.
                        if (null != item.CnName && item.CnName.IndexOf(searchKey, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            data.Add(item);
                        }
                        else if (null != item.EnName && item.EnName.IndexOf(searchKey, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            data.Add(item);
                        }
                        else if (null != item.Code && item.Code.IndexOf(searchKey, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            data.Add(item);
                        }
                        else if (null != item.EmsCode && item.EmsCode.IndexOf(searchKey, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            data.Add(item);
                        }
                    }

                    // Assigning a new collection raises the CountryDatas change, so the bound list
                    // picks up the new set.
                    CountryDatas = new ObservableCollection<CountryCode>(data);
                }
            }
        }

        #endregion
    }
}
