/*
 * Shows one product's sales records for a date range and lets the user export them through an
 * Excel template. The window creates a private view model that loads data once on construction and
 * again whenever TimeStart or TimeEnd changes. LoadData clears Datas and hands Load to
 * ThreadProxy.Execute; Load pages through the inventory API, appending every record, and
 * DefaultCallback ends the waiting state. The export button passes a copy of Datas to ExportExcel,
 * which asks for columns and a file name before handing the export to ThreadProxy.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using JSON.Libraries.ExcelTemplate;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ProductSalesReport.xaml 的交互逻辑
    /// </summary>
    public partial class ProductSalesReport : BaseWindow
    {
        #region
        /// <summary>
        /// This instance is also the DataContext, so the bindings and the export button work on the
        /// same view model.
        /// </summary>
        private ProductSalesReportViewModel _viewModel;

        public ProductSalesReport(Product product)
        {
            InitializeComponent();

            this.DataContext = _viewModel = new ProductSalesReportViewModel(product);
        }
        #endregion
        #region

        /// <summary>
        /// View model holding the product, the date range, the loaded records and the waiting
        /// state. Each property raises PropertyChanged only when its value actually changes.
        /// </summary>
        private class ProductSalesReportViewModel : INotifyPropertyChanged
        {

            #region  INotifyPropertyChanged

            /// <summary>
            /// Marked NonSerialized so the subscribed handlers are left out if the view model is
            /// serialized.
            /// </summary>
            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }

            /// <summary>
            /// Handlers are invoked only when at least one is attached.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            #region

            /// <summary>
            /// Set to yesterday in the constructor; nothing shown here changes it afterwards.
            /// </summary>
            private DateTime _maxTime;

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
                        OnPropertyChanged("MaxTime");
                    }
                }
            }

            public ProductSalesReportViewModel(Product product)
            {
                Product = product;
                Datas = new ObservableCollection<SalesReport>();
                // On day 15 of a month the range runs from day 1 to day 14 of that month. On day
                // 1, yesterday is the last day of the previous month, so the range covers that
                // whole month.
                var maxTime = DateTime.Now.Date.AddDays(-1);
                MaxTime = maxTime;
                // The backing fields are written directly because the TimeStart and TimeEnd
                // setters would each call LoadData. The single call below loads once.
                _timeStart = new DateTime(maxTime.Year, maxTime.Month, 1);
                _timeEnd = maxTime;
                LoadData();
            }

            public void LoadData()
            {
                // The waiting flag and message are set and old records removed before the request
                // starts. The first request asks for page 1 with 100 records per page.
                IsWaiting = true;
                WaitMessage = "数据加载中.....";
                Datas.Clear();
                ThreadProxy.Execute(Load, Product.Id, TimeStart, TimeEnd, 1, 100, DefaultCallback);
            }

            /// <summary>
            /// Requests pages starting at pageIndex until the API's PageCount is passed. With
            /// PageCount 3, pageIndex becomes 2, 3 and 4 after each request, and the loop stops
            /// after the third. With PageCount 0 or 1, only one request is made.
            /// </summary>
            void Load(long productId, DateTime timeStart, DateTime timeEnd, int pageIndex, int pageSize)
            {
                ListResult<SalesReport> reports;
                do
                {
                    reports = ApiClient.GetInventoryClient().GetSalesReportByProduct(productId, timeStart, timeEnd, pageIndex, pageSize);
                    pageIndex++;
                    foreach (var item in reports.Items)
                    {
                        // Records are appended in the order the API returns them, page after page.
                        Datas.AddForThread(item);
                    }
                } while (reports.PageCount >= pageIndex);
            }

            /// <summary>
            /// The waiting flag is cleared on success and on error; WaitMessage keeps its text. An
            /// error's message is shown to the user.
            /// </summary>
            public void DefaultCallback(ThreadProxyCallbackResult e)
            {
                IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }
            public Product Product
            {
                get
                {
                    return _product;
                }
                set
                {
                    if (_product != value)
                    {
                        _product = value;
                        OnPropertyChanged("Product");
                    }
                }
            }
            Product _product;

            public ObservableCollection<SalesReport> Datas
            {
                get
                {
                    return _datas;
                }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }
            ObservableCollection<SalesReport> _datas;

            public bool IsWaiting
            {
                get
                {
                    return _IsWaiting;
                }
                set
                {
                    if (_IsWaiting != value)
                    {
                        _IsWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }
            bool _IsWaiting;

            public string WaitMessage
            {
                get
                {
                    return _WaitMessage;
                }
                set
                {
                    if (_WaitMessage != value)
                    {
                        _WaitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }
            string _WaitMessage;

            public DateTime TimeStart
            {
                get
                {
                    return _timeStart;
                }
                set
                {
                    // Setting the start and then the end date starts two loads, and each one
                    // clears Datas first.
                    if (_timeStart != value)
                    {
                        _timeStart = value;
                        OnPropertyChanged("TimeStart");
                        //如果修改开始时间则重新获取数据
                        LoadData();
                    }
                }
            }
            DateTime _timeStart;
            public DateTime TimeEnd
            {
                get
                {
                    return _timeEnd;
                }
                set
                {
                    // Same reload rule as TimeStart: any real change to the end date starts a new
                    // load.
                    if (_timeEnd != value)
                    {
                        _timeEnd = value;
                        OnPropertyChanged("TimeEnd");
                        //如果修改结束时间则重新获取数据
                        LoadData();
                    }
                }
            }
            DateTime _timeEnd;

            #endregion

            #region

            /// <summary>
            /// The template is read from Inventory/ExcelTemplates under the executable's path. Its
            /// column choices are kept in a file of the same name with a .config extension, which
            /// the column window receives. The export is queued only if the user confirms both the
            /// column window and the save dialog; cancelling either one ends the method with no
            /// change.
            /// </summary>
            public void ExportExcel(List<SalesReport> datas)
            {
                #region
                ExcelTemplateInfo template = new ExcelTemplateInfo(Path.Combine(AppUtility.ExecPath, "Inventory", "ExcelTemplates", "产品销售记录.xls"));
                var configFile = Path.ChangeExtension(template.TemplateFile, ".config");
                var templateInfo = BLL.ExcelTemplate.GetTemplateColumns(template);
                var selectColumWindow = new SelectExportColumns(templateInfo.ExcelColumns, configFile);
                if (selectColumWindow.ShowDialog() == true)
                {
                    templateInfo.SelectedColumns = selectColumWindow.SelectedColumns;
                    var saveDialog = new SaveFileDialog();
                    saveDialog.CheckPathExists = true;
                    // The save dialog suggests the template's own file name and extension as
                    // defaults.
                    saveDialog.FileName = Path.GetFileName(template.TemplateFile);
                    saveDialog.DefaultExt = Path.GetExtension(template.TemplateFile);
                    saveDialog.Filter = String.Format("{0}|*.{0}", saveDialog.DefaultExt);
                    if (saveDialog.ShowDialog() == true)
                    {
                        IsWaiting = true;
                        WaitMessage = Utilities.lang.ExportExcelLoad;
                        // InventoryBLL's ExportExcel is given the chosen columns, the target path
                        // and the passed records, with ExportExcelCallBack receiving the result.
                        ThreadProxy.Execute(BLL.InventoryBLL.EnsureInstance().ExportExcel,
                                     templateInfo, saveDialog.FileName, datas, ExportExcelCallBack);
                    }
                }
                #endregion
            }

            /// <summary>
            /// Resets the waiting state and message, then reports either the error message or
            /// success. A null result shows no message.
            /// </summary>
            void ExportExcelCallBack(ThreadProxyCallbackResult result)
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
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
            #endregion

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ToList copies the current records, so the export works on a fixed list even if a
            // reload later clears Datas.
            _viewModel.ExportExcel(_viewModel.Datas.ToList());
        }
        #endregion
    }
}
