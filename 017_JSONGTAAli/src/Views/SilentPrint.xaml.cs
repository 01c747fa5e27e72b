/*
 * Prints shipping labels for a batch of order packets to a chosen printer and shows each packet's
 * print status. The window fills the printer and print-mode lists, restores the last printer and
 * mode from a settings file, and on Print hands SilentPrintViewModels.PrintOperation to
 * ThreadProxy.Execute, whose callback clears the wait state and reports errors. PrintOperation
 * walks Datas, gets one PDF per packet from MSOrderBLL, sends it to PrintService, marks the row
 * Succeed or Abnormal, and saves the printer and mode after each successful print. After each
 * processed row it rebuilds the per-state counts and the filtered DatasDisplay. Closing or
 * cancelling sets IsClose, which makes the loop skip the remaining rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using JSON.GTA.API.Contract;
using JSON.GTA.Caching;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.API;
using JSON.GTA.ControlLibrary;
using System.IO;
using System.Collections.ObjectModel;
using JSON.GTA.Controls;
using System.ComponentModel;
using PdfPrintingNet;
using System.Drawing.Printing;
using Newtonsoft.Json;
using GTA.Collect.Model;
using JSON.GTA.Entity;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Entity.CaiNiao;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SilentPrint.xaml 的交互逻辑
    /// </summary>
    public partial class SilentPrint : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor and used by the Print callback and the close and cancel
        /// handlers.
        /// </summary>
        SilentPrintViewModels ViewModels;
        public SilentPrint(OrderPacketInfo[] orderPacketInfos, MSOrderBLL mSOrderBLL)
        {
            InitializeComponent();
            this.DataContext = ViewModels = new SilentPrintViewModels(orderPacketInfos, mSOrderBLL);
            // InstalledPrinters holds printer name strings, so the saved name restored by Wrila
            // can be matched as the SelectedItem.
            cmbPrinterName.ItemsSource = PrinterSettings.InstalledPrinters;
            // Each pair's Value is a PdfGenerationType name that Print_Click parses, and its Key
            // is the text shown to the user.
            searchMode.ItemsSource = GetPrintType();
            // Runs after both ItemsSource assignments, because a saved selection can only match
            // items that are already loaded.
            Wrila();
            _PrintStates.ItemsSource = new PrintState[] { PrintState.All, PrintState.Abnormal, PrintState.Succeed, PrintState.Cancel, PrintState.Await };
            // Closing the window sets IsClose, so a PrintOperation loop still running skips the
            // rows it has not reached.
            this.Closed += ClosedChagde;
        }
        /// <summary>
        /// Restores selections from the settings file that PrintOperation writes: line one is the
        /// printer name and line two the print-mode value. If the file is missing, the current
        /// selections are kept.
        /// </summary>
        public void Wrila()
        {
           var pararmeterPath = Path.Combine(AppUtility.ExecPath, "Platforms\\Ali\\Setting", "PrintSettings");
            if (File.Exists(pararmeterPath))
            {
               var parameters= File.ReadAllLines(pararmeterPath, System.Text.Encoding.UTF8);
                if (parameters.IsEmptyAndGreaterThanZero())
                {
                    cmbPrinterName.SelectedItem = parameters[0];
                }
                // The mode is only restored when a second line exists. A file holding just a
                // printer name leaves the mode unchanged.
                if (parameters.Length > 1)
                {
                    searchMode.SelectedValue = parameters[1];
                }
            }
        }
        private IEnumerable<KeyValuePair<string, string>> GetPrintType()
        {
            return new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string,string>("面单","Sort"),
                new KeyValuePair<string,string>("面单+商家编码和数量","Sku"),
                new KeyValuePair<string,string>("面单+拣货单","Invoice"),
                new KeyValuePair<string,string>("面单+拣货单(仓位+商品简述)","Invoice2")
            };
        }
        private void ClosedChagde(object sender, EventArgs e)
        {
            ViewModels.IsClose = true;
        }

        /// <summary>
        /// OrderNumber is filled from the packet's PackageCode in Convert, so this copies package
        /// codes, one per line.
        /// </summary>
        private void CopyOrderNumber_Click(object sender, RoutedEventArgs e)
        {
            var selected = listView.GetSelectedItems<PrintData>();
            if (selected.IsEmptyAndGreaterThanZero())
            {
                ClipboardUtility.SetText(string.Join(Environment.NewLine, selected.Select(o => o.OrderNumber)));
            }
        }

        private void CopyTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            var selected = listView.GetSelectedItems<PrintData>();
            if (selected.IsEmptyAndGreaterThanZero())
            {
                ClipboardUtility.SetText(string.Join(Environment.NewLine, selected.Select(o => o.TrackingNumber)));
            }
        }

        /// <summary>
        /// A printer must be selected. The print mode falls back to Sort when SelectedValue is null
        /// or not a string: `as string` gives null, TryParse fails, and Sort is used.
        /// </summary>
        private void Print_Click(object sender, RoutedEventArgs e)
        {

            if (!string.IsNullOrEmpty(cmbPrinterName.SelectedItem?.ToString()))
            {
                if (!Enum.TryParse<PdfGenerationType>(searchMode.SelectedValue as string, out PdfGenerationType dx))
                {
                    dx = PdfGenerationType.Sort;
                }

                ViewModels.IsWaiting = true;
                ViewModels.WaitMessage = "正在打印";
                // PrintOperation receives the parsed mode and the view model's MSOrderBLL. The
                // callback clears the wait indicator and shows the error, if any, from the
                // operation.
                ThreadProxy.Execute(ViewModels.PrintOperation,
                   dx, ViewModels.MSOrderBLL,
                    obj =>
                    {
                        ViewModels.IsWaiting = false;
                        ViewModels.WaitMessage = "";
                        if (obj.HasError)
                        {
                            MessageBoxHelper.ShowMessage(obj.Error.Message);
                        }
                    });
            }
            else
            {
                MessageBoxHelper.ShowMessage("打印机选项不能为空");
            }
        }

        private void Preview_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// IsClose is set before DialogResult so a running print loop stops taking new rows;
        /// setting DialogResult false also closes the window.
        /// </summary>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            ViewModels.IsClose = true;
            this.DialogResult = false;
        }

        /// <summary>
        /// When the printer selection becomes null, the saved printer and mode are read again from
        /// the settings file.
        /// </summary>
        private void CmbPrinterName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbPrinterName.SelectedItem == null)
            {
                Wrila();
            }
        }

        /// <summary>
        /// Like the printer handler: a null mode selection re-reads both saved settings.
        /// </summary>
        private void SearchMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (searchMode.SelectedItem == null)
            {
                Wrila();
            }
        }
    }

    /// <summary>
    /// Datas holds every row and DatasDisplay the rows matching PrintStateSelectItem.
    /// PrintStateCount holds the per-state totals for the filter. Each property raises
    /// PropertyChanged only when its value actually changes.
    /// </summary>
    public class SilentPrintViewModels : INotifyPropertyChanged
    {
        #region entity

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ObservableCollection<PrintData> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }
        public ObservableCollection<PrintData> DatasDisplay
        {
            get { return _datasDisplay; }
            set
            {
                if (_datasDisplay != value)
                {
                    _datasDisplay = value;
                    OnPropertyChanged("DatasDisplay");
                }
            }
        }
        public string PrinterName
        {
            get { return _printerName; }
            set
            {
                if (_printerName != value)
                {
                    _printerName = value;
                    OnPropertyChanged("PrinterName");
                }
            }
        }
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }
        public bool IsClose
        {
            get { return _isClose; }
            set
            {
                if (_isClose != value)
                {
                    _isClose = value;
                    OnPropertyChanged("IsClose");
                }
            }
        }
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }
        public Dictionary<PrintState, int> PrintStateCount
        {
            get { return _printStateCount; }
            set
            {
                if (_printStateCount != value)
                {
                    _printStateCount = value;
                    OnPropertyChanged("PrintStateCount");
                }
            }
        }
        /// <summary>
        /// Setting a different state also rebuilds DatasDisplay through OnChange, so picking a
        /// filter refreshes the list.
        /// </summary>
        public PrintState PrintStateSelectItem
        {
            get { return _printStateSelectItem; }
            set
            {
                if (_printStateSelectItem != value)
                {
                    _printStateSelectItem = value;
                    OnPropertyChanged("PrintStateSelectItem");
                    OnChange();
                }
            }
        }
        public bool IsPrint
        {
            get { return _isPrint; }
            set
            {
                if (_isPrint != value)
                {
                    _isPrint = value;
                    OnPropertyChanged("IsPrint");
                }
            }
        }


        private ObservableCollection<PrintData> _datas = new ObservableCollection<PrintData>();
        private ObservableCollection<PrintData> _datasDisplay = new ObservableCollection<PrintData>();
        private bool _isPrint = true;
        private string _printerName;
        private bool _isWaiting;
        private bool _isClose;
        private string _waitMessage;
        private Dictionary<PrintState, int> _printStateCount;
        private PrintState _printStateSelectItem;
        #endregion
        /// <summary>
        /// Stored so Print_Click can pass it back into PrintOperation.
        /// </summary>
        public MSOrderBLL MSOrderBLL;
        /// <summary>
        /// Order matters: rows must exist before counting, and counts before picking the first key.
        /// The setter only acts on a change, so DatasDisplay is filled here only when that first
        /// key differs from the field's default PrintState.
        /// </summary>
        public SilentPrintViewModels(OrderPacketInfo[] orderPacketInfos, MSOrderBLL mSOrderBLL)
        {
            MSOrderBLL = mSOrderBLL;
            Convert(orderPacketInfos);
            this.PrintStateCountChange();
            this.PrintStateSelectItem = this.PrintStateCount.FirstOrDefault().Key;
        }
        /// <summary>
        /// Appends one row per packet without clearing Datas, using the packet's PackageCode as the
        /// order number. A null array throws.
        /// </summary>
        public void Convert(OrderPacketInfo[] orderPacketInfos)
        {
            foreach (var item in orderPacketInfos)
            {
                this.Datas.Add(new PrintData(item, item.PackageCode, item.TrackingNumber));
            }
        }
        /// <summary>
        /// A new dictionary is built each time so the property setter sees a new reference and
        /// raises PropertyChanged. Example: rows in Succeed, Abnormal and Await give All 3,
        /// Abnormal 1, Succeed 1, Await 1. A row in Cancel is counted only under All.
        /// </summary>
        public void PrintStateCountChange()
        {
            this.PrintStateCount = new Dictionary<PrintState, int>();
            this.PrintStateCount.Add(PrintState.All, this.Datas.Count());
            this.PrintStateCount.Add(PrintState.Abnormal, this.Datas.Where(o => o.State == PrintState.Abnormal).Count());
            this.PrintStateCount.Add(PrintState.Succeed, this.Datas.Where(o => o.State == PrintState.Succeed).Count());
            this.PrintStateCount.Add(PrintState.Await, this.Datas.Where(o => o.State == PrintState.Await).Count());
        }
        /// <summary>
        /// A new collection is assigned instead of editing the old one, so the DatasDisplay binding
        /// is notified. All copies every row, and any other state keeps only the rows in that
        /// state.
        /// </summary>
        public void OnChange()
        {
            this.DatasDisplay = new ObservableCollection<PrintData>();
            if (PrintStateSelectItem == PrintState.All)
            {
                this.DatasDisplay = new ObservableCollection<PrintData>(this.Datas);
            }
            else
            {
                this.DatasDisplay = new ObservableCollection<PrintData>(this.Datas.Where(o => o.State == this.PrintStateSelectItem));
            }
        }

        /// <summary>
        /// Processes rows in order. A failing row is marked Abnormal with its message and the loop
        /// continues. Each run uses its own GUID-named temp folder for the PDFs, and the folder is
        /// deleted at the end.
        /// </summary>
        public void PrintOperation(PdfGenerationType pdf, MSOrderBLL mSOrderBLL)
        {
            int index = 0;
            var temp = System.IO.Path.Combine(AppUtility.ExecPath, "_temp", "PDF", Guid.NewGuid().ToString());
            try
            {
                var service = new JSON.GTA.Ali.BLL.PrintService(PrinterName);
                foreach (var item in Datas)
                {
                    try
                    {
                        // continue jumps past the count refresh and the index increment, so
                        // skipped rows keep their state.
                        if (IsClose)
                        {
                            continue;
                        }
                        // index counts the rows finished so far, so with 5 rows the message goes
                        // 0/5, 1/5 and so on up to 4/5.
                        WaitMessage = $"正在打印:{index}/{Datas.Count()}";
                        string pdfPath = null;
                        if (mSOrderBLL != null)
                        {
                            // Without an MSOrderBLL, pdfPath stays null and is passed to
                            // StartPrint as is.
                            pdfPath = mSOrderBLL.GetOnlinePrintLables(item.Info.ShipOrder.CurrentShop, pdf, item.Info, item.TrackingNumber, temp);
                        }
                        PdfPrint.Status status = service.StartPrint(pdfPath);
                        // Only Ready counts as success. Any other status is thrown below and lands
                        // in the per-row catch, which marks the row Abnormal.
                        if (status == PdfPrint.Status.Ready)
                        {
                            // The printer and mode are saved after every successful print so Wrila
                            // can restore them when the window next opens. Line order must match
                            // what Wrila reads.
                            if (PrinterName != null)
                            {
                                string parameterPath = Path.Combine(AppUtility.ExecPath, "Platforms\\Ali\\Setting", "PrintSettings");
                                List<string> result = new List<string>() { PrinterName, pdf.ToString() };
                                if (System.IO.File.Exists(parameterPath))
                                {
                                    System.IO.File.WriteAllLines(parameterPath, result);
                                }
                                else
                                {
                                    // The stream from File.Create is disposed at once so
                                    // WriteAllLines can open the new file.
                                    using (File.Create(parameterPath))
                                    {

                                    }
                                    System.IO.File.WriteAllLines(parameterPath, result);
                                }
                            }

                            item.State = PrintState.Succeed;
                        }
                        else
                        {
                            throw new Exception("打印状态为:" + status.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        item.State = PrintState.Abnormal;
                        item.Exception = ex.Message;
                    }
                    // Refreshes the filter counts and the visible list after every processed row,
                    // so progress shows as it goes.
                    this.PrintStateCountChange();
                    this.OnChange();
                    index++;
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            finally
            {
                // Cleanup errors are swallowed, including when the folder was never created.
                try
                {
                    System.IO.Directory.Delete(temp, true);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Returns an empty string for every column name.
        /// </summary>
        public string this[string columnName]
        {
            get { return string.Empty; }
        }
    }

    /// <summary>
    /// One row per order packet. Info keeps the source packet that PrintOperation sends to
    /// MSOrderBLL, and State and Exception record the outcome of printing that row.
    /// </summary>
    public class PrintData : INotifyPropertyChanged
    {
        #region entity

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public OrderPacketInfo Info { get; private set; }
        public PrintData(OrderPacketInfo info, string orderNumber, string trackingNumber)
        {
            this.Info = info;
            this.OrderNumber = orderNumber;
            this.TrackingNumber = trackingNumber;
        }
        public string OrderNumber
        {
            get { return _orderNumber; }
            set
            {
                if (_orderNumber != value)
                {
                    _orderNumber = value;
                    OnPropertyChanged("OrderNumber");
                }
            }
        }
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set
            {
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }
        public PrintState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }
        public string Exception
        {
            get { return _exception; }
            set
            {
                if (_exception != value)
                {
                    _exception = value;
                    OnPropertyChanged("Exception");
                }
            }
        }
        public DateTime? PrintTime
        {
            get { return _printTime; }
            set
            {
                if (_printTime != value)
                {
                    _printTime = value;
                    OnPropertyChanged("PrintTime");
                }
            }
        }
        private string _orderNumber;
        private string _trackingNumber;
        private PrintState _state;
        private string _exception;
        private DateTime?
            _printTime;
        #endregion
    }
}
