/*
 * Shows a sales report in a list and exports the selected rows to an Excel file. The nested view
 * model loads the report on a background thread through ThreadProxy. It pages through the
 * inventory API and either appends daily rows directly or merges rows per product. Changing the
 * report type or either date reloads the data. A type change also raises OnTypeChanged, which the
 * window uses to resize grid columns. To export, Button_Click checks the selection and picks a
 * template name, ExportExcel asks which template columns to use, and Export asks for a save path
 * before Exports writes the workbook with NPOI in the background.
 */
using Gif.Components;
using JSON.GTA.API.Contract;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Newtonsoft.Json.Linq;
using System.IO;
using JSON.GTA.BLL;
using JSON.Libraries.ExcelTemplate;
using NPOI.SS.UserModel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventorySalesReport.xaml 的交互逻辑
    /// </summary>
    public partial class InventorySalesReport : BaseWindow
    {
        /// <summary>
        /// View model whose SType decides the template name in Button_Click and which performs the
        /// export.
        /// </summary>
        InventorySalesReportViewModel _viewModel;
        public InventorySalesReport()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Handler for the view model's OnTypeChanged event, whose sender is the new ReportType
        /// value rather than the view model. Columns are found by matching headers against the
        /// named columns, so each of the three must be present in gridView.Columns. A width of 0
        /// hides a column: Product shows Sku (200) and Quantity (60) and hides the time column,
        /// while Day does the reverse with a 135-wide date column. Any other type leaves the widths
        /// as they are.
        /// </summary>
        private void _viewModel_OnTypeChanged(object sender, EventArgs e)
        {
            var sku = this.gridView.Columns.FirstOrDefault(c => c.Header == SkuColumn.Header);
            var quantity = this.gridView.Columns.FirstOrDefault(c => c.Header == QuantityColumn.Header);
            var date = this.gridView.Columns.FirstOrDefault(c => c.Header == TimeQuantumColumn.Header);
            switch ((ReportType)sender)
            {
                case ReportType.Product:
                    sku.Width = 200;
                    quantity.Width = 60;
                    date.Width = 0;
                    break;
                case ReportType.Day:
                    sku.Width = 0;
                    quantity.Width = 0;
                    date.Width = 135;
                    break;
            }
        }
        /// <summary>
        /// Stops with a message when no row is selected; otherwise picks the template by report
        /// type and hands the selected rows to ExportExcel.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                // The product template is the default and is kept for any type other than Product
                // and Day.
                var fileName = "销售记录-产品.xls";
                switch (_viewModel.SType)
                {
                    case ReportType.Product:
                        fileName = "销售记录-产品.xls";
                        break;
                    case ReportType.Day:
                        fileName = "销售记录-日.xls";
                        break;
                }
                _viewModel.ExportExcel(GetSelectedItems(), fileName);
            }
        }
        /// <summary>
        /// Builds a new list from the rows currently selected in listView, so IsCheck and
        /// Button_Click each read the selection separately.
        /// </summary>
        public List<SalesReport> GetSelectedItems()
        {
            var salesItems = this.listView.GetSelectedItems<SalesReport>();
            return salesItems.ToList();
        }
        private bool IsCheck()
        {
            var salesItems = GetSelectedItems();
            if (salesItems.Count == 0)
            {
                MessageBoxHelper.ShowMessage("请选择记录");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Only a checked state selects everything; unchecked or indeterminate (null) clears
            // the selection.
            if (((CheckBox)sender).IsChecked == true) { listView.SelectAll(); return; }
            listView.UnselectAll();
        }

        #region ViewModel
        /// <summary>
        /// ViewModel
        /// </summary>
        private class InventorySalesReportViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// 属性改变事件
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// Latest date offered for the report; the constructor sets it to yesterday.
            /// </summary>
            private DateTime _maxTime;

            /// <summary>
            /// Sheet built by the most recent export; each export replaces it.
            /// </summary>
            private ExportSheet _sheet;

            /// <summary>
            /// Path from the save dialog, filled by Export through out and read later by Exports on
            /// the background thread.
            /// </summary>
            private string _saveFile;
            /// <summary>
            /// 属性改变事件
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            /// <summary>
            /// 改变属性值
            /// </summary>
            /// <param name="propertyName">属性名称</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // With no subscribers the notification is simply skipped.
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            public DateTime MaxTime
            {
                get
                {
                    return _maxTime;
                }
                set
                {
                    if (_maxTime != value)
                    {
                        _maxTime = value;
                        this.OnPropertyChanged("MaxTime");
                    }
                }
            }
            /// <summary>
            /// Datas must exist before any load, because LoadData clears it and Load fills it. The
            /// dates are set through their backing fields, so construction starts no load; both
            /// dates begin at yesterday's date.
            /// </summary>
            public InventorySalesReportViewModel()
            {
                this.Datas = new ObservableCollection<SalesReport>();
                MaxTime = DateTime.Now.Date.AddDays(-1);
                _timeStart = MaxTime;
                _timeEnd = MaxTime;
            }
            /// <summary>
            /// Clears the collection and runs Load on a background thread, starting at page 1 with
            /// 100 rows per page; DefaultCallback ends the waiting state.
            /// </summary>
            public void LoadData()
            {
                this.IsWaiting = true;
                this.WaitMessage = "数据加载中.....";
                this.Datas.Clear();
                ThreadProxy.Execute<ReportType, DateTime, DateTime, int, int>(Load, this.SType, this.TimeStart, this.TimeEnd, 1, 100, DefaultCallback);
            }
            /// <summary>
            /// The do-while always fetches the first page, even when PageCount is 0. pageIndex is
            /// incremented before the loop test. For example, with PageCount 3 it fetches pages 1,
            /// 2 and 3; after page 3 pageIndex is 4, 3 &gt;= 4 is false, and the loop stops.
            /// </summary>
            private void Load(ReportType type, DateTime timeStart, DateTime timeEnd, int pageIndex, int pageSize)
            {
                List<SalesReport> products = new List<SalesReport>();

                ListResult<SalesReport> result;
                do
                {
                    result = ApiClient.GetInventoryClient().GetSalesReport(type, timeStart, timeEnd, pageIndex, pageSize);
                    pageIndex++;
                    if (type == ReportType.Day)
                    {
                        // Daily rows need no merging, so each page is shown as soon as it arrives.
                        foreach (var item in result.Items)
                        {
                            ObservableCollectionExt.AddForThread(Datas, item);
                        }
                    }
                    else if (type == ReportType.Product)
                    {
                        // Product rows are buffered because one product can appear on several
                        // pages and must be merged only after all pages are in.
                        products.AddRange(result.Items);
                    }
                } while (result.PageCount >= pageIndex);

                if (type == ReportType.Product)
                {
                    // One row per ProductId. Amounts, fees, profit, logistics cost and quantity
                    // are summed, UnitCost is a plain average of the rows, and Sku comes from the
                    // first row. For example, rows with Quantity 2 and 3 and UnitCost 10 and 20
                    // give Quantity 5 and UnitCost 15. Fields not set here, such as DeliverDate,
                    // keep their default value.
                    foreach (var group in products.GroupBy(d => d.ProductId))
                    {
                        ObservableCollectionExt.AddForThread(Datas, new SalesReport()
                        {
                            ProductId = group.Key,
                            TotalAmount = group.Sum(d => d.TotalAmount),
                            Profit = group.Sum(d => d.Profit),
                            EscrowFee = group.Sum(d => d.EscrowFee),
                            Quantity = group.Sum(d => d.Quantity),
                            SellerLogisticsCost = group.Sum(d => d.SellerLogisticsCost),
                            UnitCost = group.Average(d => d.UnitCost),
                            Sku = group.FirstOrDefault().Sku,
                        });
                    }
                }
            }
            /// <summary>
            /// Ends the waiting state and shows the error message if the load failed; WaitMessage
            /// is left unchanged.
            /// </summary>
            public void DefaultCallback(ThreadProxyCallbackResult e)
            {
                this.IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                    return;
                }
            }
            /// <summary>
            /// 报表集合
            /// </summary>
            public ObservableCollection<SalesReport> Datas
            {
                get { return this._datas; }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }

            private ObservableCollection<SalesReport> _datas;

            /// <summary>
            /// 多线程等待
            /// </summary>
            public bool IsWaiting
            {
                get { return this._IsWaiting; }
                set
                {
                    if (_IsWaiting != value)
                    {
                        _IsWaiting = value;
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            private bool _IsWaiting;
            /// <summary>
            /// 等待提示消息
            /// </summary>
            public string WaitMessage
            {
                get { return this._WaitMessage; }
                set
                {
                    if (_WaitMessage != value)
                    {
                        _WaitMessage = value;
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
            }
            private string _WaitMessage;
            /// <summary>
            /// 报表类型
            /// </summary>
            public ReportType SType
            {
                get { return _sType; }
                set
                {
                    if (_sType != value)
                    {
                        _sType = value;
                        this.OnPropertyChanged("SType");
                        // Order matters: the property notification goes out first, then the
                        // reload, then OnTypeChanged with the new value as sender and null args,
                        // which the window's handler casts back to ReportType.
                        this.LoadData();
                        if (OnTypeChanged != null) { OnTypeChanged(value, null); }
                    }
                }
            }

            public event EventHandler OnTypeChanged;

            private ReportType _sType;
            /// <summary>
            /// 起始日期
            /// </summary>
            public DateTime TimeStart
            {
                get
                {
                    return this._timeStart;
                }
                set
                {
                    if (_timeStart != value)
                    {
                        _timeStart = value;
                        this.OnPropertyChanged("TimeStart");
                        // Any change reloads, even when the start is after the end; the validation
                        // below only reports that case.
                        this.LoadData();
                    }
                }
            }
            private DateTime _timeStart;
            /// <summary>
            /// 截止日期
            /// </summary>
            public DateTime TimeEnd
            {
                get
                {
                    return this._timeEnd;
                }
                set
                {
                    if (_timeEnd != value)
                    {
                        _timeEnd = value;
                        this.OnPropertyChanged("TimeEnd");
                        this.LoadData();
                    }
                }
            }
            private DateTime _timeEnd;
            /// <summary>
            /// Joins the messages for both date properties with "、". Both are joined even when
            /// empty, so a valid range gives the separator alone.
            /// </summary>
            public string Error
            {
                get
                {
                    List<string> props = new List<string>()
                    {
                        this["TimeStart"],
                        this["TimeEnd"]
                    };
                    return string.Join("、", props);
                }
            }
            /// <summary>
            /// Both date properties report the same message when the start date is later than the
            /// end date. Equal dates are valid, and any other property name yields an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "TimeStart":
                            if (this.TimeStart > this.TimeEnd) { return "起始日期不能大于截止日期"; }
                            break;
                        case "TimeEnd":
                            if (this.TimeStart > this.TimeEnd) { return "起始日期不能大于截止日期"; }
                            break;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// The template is read from Inventory/ExcelTemplates/&lt;fileName&gt; under the
            /// executable path, sheet 0. A .config file with the same name sits beside it and is
            /// passed to the column picker. Cancelling the picker ends the export with nothing
            /// written.
            /// </summary>
            public void ExportExcel(List<SalesReport> datas, string fileName)
            {
                var path = System.IO.Path.Combine(AppUtility.ExecPath, "Inventory", "ExcelTemplates", fileName);
                var info = new ExcelTemplateInfo(path, 0);
                var configPath = System.IO.Path.ChangeExtension(info.TemplateFile, ".config");
                var columns = ExcelTemplate.GetTemplateColumns(info);
                var dialog = new SelectExportColumns(columns.ExcelColumns, configPath);
                if (dialog.ShowDialog() == true)
                {
                    var selectedColumns = dialog.SelectedColumns;
                    var items = datas.Cast<SalesReport>().ToArray();
                    this.Export(items, selectedColumns, fileName);
                }
            }
            private void Export(SalesReport[] data, ExcelColumn[] orders, string filename)
            {
                // Offers .xlsx and .xls and suggests the template name. Only a confirmed dialog
                // starts the background export, and its callback ends the waiting state before
                // reporting failure or success.
                if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out _saveFile, filename))
                {
                    this.IsWaiting = true;
                    this.WaitMessage = "正在导出数据....";
                    ThreadProxy.Execute<SalesReport[], ExcelColumn[]>(Exports, data, orders, result =>
                    {
                        this.IsWaiting = false;
                        this.WaitMessage = "";
                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                            return;
                        }
                        MessageBoxHelper.ShowMessage("导出成功");
                    });
                }
            }

            /// <summary>
            /// Creates one ExportColumn per enum value, then reorders them so the chosen columns
            /// come first, in the picker's order. For each chosen column i, the matching entry at n
            /// is swapped into position i. For example, with [A,B,C] and chosen [C,A]: i=0 swaps C
            /// from 2 to 0, giving [C,B,A]; i=1 swaps A from 2 to 1, giving [C,A,B]. The loop
            /// indexes dstColumns by i, so the number of chosen columns must not exceed the number
            /// of enum values.
            /// </summary>
            private void Exports(SalesReport[] data, ExcelColumn[] columns)
            {
                var items = ExportColumn.CreateItems<InventorySalesReportExcelExcelImport>(Enum.GetValues(typeof(InventorySalesReportExcelExcelImport)).Cast<InventorySalesReportExcelExcelImport>().ToArray());
                var dstColumns = new List<ExportColumn>(items);
                for (int i = 0; i < columns.Count(); i++)
                {
                    for (int n = 0; n < dstColumns.Count(); n++)
                    {
                        if (columns[i].Title == dstColumns[n].Title)
                        {
                            ExportColumn col = dstColumns[n];
                            dstColumns[n] = dstColumns[i];
                            dstColumns[i] = col;
                        }
                    }
                }
                _sheet = new ExportSheet(ExportDataSource.First, dstColumns.ToArray());
                // Clears every selection first, so only the titles chosen in the picker are marked
                // below and exported.
                foreach (var item in _sheet.Columns)
                {
                    item.IsSelected = false;
                }
                foreach (var col in columns)
                {
                    foreach (var item in _sheet.Columns)
                    {
                        if (col.Title == item.Title)
                        {
                            item.IsSelected = true;
                        }
                    }
                }
                // Writes to the path chosen earlier in the save dialog.
                this.Exports(_sheet, _saveFile, data);
            }

            /// <summary>
            /// FileMode.Create overwrites an existing file, and the workbook format follows the
            /// save file's extension. With no selected columns, an empty workbook is still written.
            /// productColumns is passed by ref and not read afterwards here.
            /// </summary>
            private void Exports(ExportSheet sheet, string saveFile, SalesReport[] data)
            {
                using (var stream = new FileStream(saveFile, FileMode.Create))
                {
                    IWorkbook workbook = ExcelUtility.CreateWorkbook(System.IO.Path.GetExtension(saveFile));
                    Dictionary<string, int> productColumns = new Dictionary<string, int>();

                    if (sheet.SelectedColumns != null && sheet.SelectedColumns.Length > 0)
                    {
                        sheet.Export(workbook, data.Cast<SalesReport>().ToArray(), ref productColumns, this.GetExcelColumnForProduct, false);
                    }

                    workbook.Write(stream);
                    workbook.Close();
                }
            }

            /// <summary>
            /// Maps a column Id to the SalesReport property it shows. An Id without a case throws
            /// ArgumentOutOfRangeException, so each enum value exported needs a case here.
            /// </summary>
            private ExcelColumn<SalesReport> GetExcelColumnForProduct(ExportColumn column)
            {
                if (column == null)
                    throw new ArgumentNullException("column");
                switch ((InventorySalesReportExcelExcelImport)column.Id)
                {
                    case InventorySalesReportExcelExcelImport.Sku:
                        return new ExcelColumn<SalesReport>(column, o => o.Sku);

                    case InventorySalesReportExcelExcelImport.DeliverDate:
                        return new ExcelColumn<SalesReport>(column, o => o.DeliverDate);

                    case InventorySalesReportExcelExcelImport.TotalAmount:
                        return new ExcelColumn<SalesReport>(column, o => o.TotalAmount);

                    case InventorySalesReportExcelExcelImport.EscrowFee:
                        return new ExcelColumn<SalesReport>(column, o => o.EscrowFee);

                    case InventorySalesReportExcelExcelImport.UnitCost:
                        return new ExcelColumn<SalesReport>(column, o => o.UnitCost);

                    case InventorySalesReportExcelExcelImport.SellerLogisticsCost:
                        return new ExcelColumn<SalesReport>(column, o => o.SellerLogisticsCost);

                    case InventorySalesReportExcelExcelImport.Profit:
                        return new ExcelColumn<SalesReport>(column, o => o.Profit);

                    case InventorySalesReportExcelExcelImport.Quantity:
                        return new ExcelColumn<SalesReport>(column, o => o.Quantity);

                    default:
                        throw new ArgumentOutOfRangeException("Id");
                }
            }

            /// <summary>
            /// Ends the waiting state and reports failure or success; a null result shows no
            /// message.
            /// </summary>
            private void ExportExcelCallBack(ThreadProxyCallbackResult result)
            {
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
                if (result != null)
                {
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("导出成功!");
                    }
                }
            }
        }
        #endregion
    }
}
