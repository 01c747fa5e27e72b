/*
 * Shows the stored exchange rates in a WPF window for editing, saving and exporting to Excel. The
 * constructor binds the window to itself, fills Datas on a background call through ThreadProxy,
 * and clears IsWaiting in the callback. Save compares each edited rate with the list stored under
 * AllRateKey, matching by EnName, and shows the changes in a dialog before writing the list back
 * as JSON. Export copies the rates divided by 100, asks for a file, and queues a task that writes
 * the workbook, turning each column title into a cell value through ExcelColumnForProduct_Price.
 */
using JSON.GTA.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;
using JSON.GTA.Tasks;
using NPOI.SS.UserModel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ExchangeRate.xaml 的交互逻辑
    /// </summary>
    public partial class ExchangeRate : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Excel_fresh sets this before it queues the export task, and Export_fresh passes it on to
        /// the sheet export.
        /// </summary>
        public Func<ExportColumn, ExcelColumn<JSON.GTA.Entity.ExchangeRate>> FuncAliProduct;
        /// <summary>
        /// The key under which the whole rate list is read and saved as JSON.
        /// </summary>
        public const string AllRateKey = "AllRateSetting";
        public ExchangeRate()
        {
            this.InitializeComponent();
            // With the window as its own DataContext, XAML bindings resolve to Datas, IsWaiting
            // and WaiMessage.
            this.DataContext = this;
            // The collection must exist before load runs, because load adds to it.
            Datas = new ObservableCollection<JSON.GTA.Entity.ExchangeRate>();
            this.IsWaiting = true;
            // IsWaiting stays true until DefaultCallback runs after load.
            ThreadProxy.Execute(load, DefaultCallback);

        }

        void load()
        {
            // A null or empty AllRates leaves Datas empty.
            if (RateHelper.Current.AllRates != null && RateHelper.Current.AllRates.Count > 0)
            {
                foreach (var rate in RateHelper.Current.AllRates)
                {
                    // Each entry is a new instance, so grid edits change these objects and not the
                    // ones in RateHelper's list.
                    Datas.AddForThread(new JSON.GTA.Entity.ExchangeRate(rate.CnName, rate.EnName, rate.Rate, rate.RealTimeCurrency));
                }
            }
        }
        private void DefaultCallback(ThreadProxyCallbackResult e)
        {
            IsWaiting = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
        }
        /// <summary>
        /// Explicit accessors store subscribers in the private _propertyChanged field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 属性
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
           
        }

        private ObservableCollection<JSON.GTA.Entity.ExchangeRate> _datas;
        /// <summary>
        /// 汇率
        /// </summary>
        public ObservableCollection<JSON.GTA.Entity.ExchangeRate> Datas
        {
            get
            {
                return this._datas;
            }
            set
            {
                // Only a different collection instance raises the change; assigning the same one
                // does nothing.
                if (!ReferenceEquals(this._datas, value))
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }


        private bool _isWaiting;
        /// <summary>
        /// 窗体是否繁忙
        /// </summary>
        public bool IsWaiting
        {
            get { return this._isWaiting; }
            set
            {
                // Raises a change only when the value really differs, so repeated sets do not fire
                // extra notifications.
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }
        private string _waiMessage;
        /// <summary>
        /// 提示信息
        /// </summary>
        public string WaiMessage
        {
            get { return this._waiMessage; }
            set
            {
                if (this._waiMessage != value)
                {
                    this._waiMessage = value;
                    this.OnPropertyChanged("WaiMessage");
                }
            }
        }



        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var records = new List<ReatEditRecords>();
            if (this.Datas != null && this.Datas.Any())
            {
                // A null result means no list is stored yet, so the current list is saved without
                // any comparison.
                var savedRates = RateHelper.Current.ReadRate(AllRateKey, SerializeType.Json);
                if (savedRates == null)
                {
                    RateHelper.Current.SaveRate(AllRateKey, this.Datas == null ? null : this.Datas.ToList(), SerializeType.Json);
                    Close();
                }
                else
                {
                    foreach (var data in this.Datas)
                    {
                        // Rates are matched by EnName; a currency that has no stored match gets a
                        // null oldRate, which always counts as changed.
                        var saved = savedRates.FirstOrDefault(t => t.EnName == data.EnName);
                        decimal? oldRate = saved == null ? (decimal?)null : saved.Rate;
                        if (oldRate != data.Rate)
                        {
                            // The label reads as one unit of the currency. An unmatched currency
                            // is recorded with an old rate of 0; for example, a stored 7.1 edited
                            // to 7.2 gives a record of old 7.1, new 7.2.
                            records.Add(new ReatEditRecords(string.Format("1{0}({1})", data.CnName, data.EnName), oldRate.GetValueOrDefault(), data.Rate));
                        }
                    }
                }
            }
            if (records != null && records.Any())
            {
                var recordWindow = new ReatEditRecord(records);
                recordWindow.ShowDialog();
                // Saves only if the dialog reports isSave; otherwise the window closes and the
                // edits are dropped.
                if (recordWindow.isSave)
                {
                    RateHelper.Current.SaveRate(AllRateKey, this.Datas == null ? null : this.Datas.ToList(), SerializeType.Json);
                }
            }
            Close();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var orders = new List<JSON.GTA.Entity.ExchangeRate>();
                foreach (var data in Datas)
                {
                    // Both rates are divided by 100 for the export only; for example, 680 becomes
                    // 6.8, and Datas keeps its values.
                    orders.Add(new JSON.GTA.Entity.ExchangeRate(data.CnName, data.EnName, data.Rate / 100, data.RealTimeCurrency / 100));
                }

                var eportsheetlist = new List<ExportColumn>();
                // These titles must match the cases in ExcelColumnForProduct_Price exactly, or the
                // export throws.
                eportsheetlist.Add(new ExportColumn(ExcelColumnType.String) { Title = "币种", IsSelected = true });
                eportsheetlist.Add(new ExportColumn(ExcelColumnType.String) { Title = "固定汇率(兑换人民币)", IsSelected = true });
                eportsheetlist.Add(new ExportColumn(ExcelColumnType.String) { Title = "实时汇率(兑换人民币)", IsSelected = true });
                Excel_fresh(new ExportSheet[] { new ExportSheet(ExportDataSource.汇率, eportsheetlist.ToArray()) }, orders.ToArray());
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }


        public void Excel_fresh(ExportSheet[] sheets, JSON.GTA.Entity.ExchangeRate[] orders, bool Specification = false)
        {
            string saveFile;
            // If the dialog is cancelled, no task is queued.
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out saveFile))
            {
                FuncAliProduct = ExcelColumnForProduct_Price;
                // Only the first sheet is passed to the task, together with the file path, the
                // rows and the Specification flag.
                TaskEngine.AddTask(new GTATask("执行导出产品信息...", new Action<ExportSheet, string, JSON.GTA.Entity.ExchangeRate[], bool, GTATask>(Export_fresh), true, true, sheets[0], saveFile, orders, Specification));
            }
        }
        public void Export_fresh(ExportSheet sheet, string saveFile, JSON.GTA.Entity.ExchangeRate[] data, bool Specification, GTATask task)
        {
            // FileMode.Create overwrites any existing file at that path.
            using (var fs = new System.IO.FileStream(saveFile, System.IO.FileMode.Create))
            {
                // The workbook format follows the chosen extension, .xlsx or .xls.
                var workbook = ExcelUtility.CreateWorkbook(System.IO.Path.GetExtension(saveFile));
                Dictionary<string, int> dict = new Dictionary<string, int>();
                // With no selected columns, an empty workbook is still written.
                if (sheet.SelectedColumns != null && sheet.SelectedColumns.Length > 0)
                {
                    if (task != null)
                        task.Message = "正在导出汇率数据,请稍后....";
                    sheet.Export(workbook, data, ref dict, FuncAliProduct, false);
                }
                workbook.Write(fs);
                workbook.Close();
                if (task != null)
                {
                    task.Message = "导出汇率信息完成";
                    task.Title = "导出结束";
                }
            }
        }
        ExcelColumn<JSON.GTA.Entity.ExchangeRate> ExcelColumnForProduct_Price(ExportColumn arg)
        {
            switch (arg.Title)
            {
                case "币种":
                    return new ExcelColumn<JSON.GTA.Entity.ExchangeRate>(arg, o => o.CnName);
                case "固定汇率(兑换人民币)":
                    // Six decimal places, so 6.8 is written as "6.800000".
                    return new ExcelColumn<JSON.GTA.Entity.ExchangeRate>(arg, o => o.Rate.ToString("0.000000"));
                case "实时汇率(兑换人民币)":
                    return new ExcelColumn<JSON.GTA.Entity.ExchangeRate>(arg, o => o.RealTimeCurrency.ToString("0.000000"));
                default:
                    // Any other title ends the export with ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException("Id");
            }
        }
    }
}
