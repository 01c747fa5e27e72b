using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.ViewModels;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// ImprotPackageTrackingNumber.xaml 的交互逻辑
    /// </summary>
    public partial class ImprotPackageTrackingNumber : BaseWindow
    {
        /// <summary>
        /// Holds the column choices; its Error decides whether OK may start the import.
        /// </summary>
        readonly ViewModel _viewModel;

        readonly DataTable _dataTable;
        /// <summary>
        /// Initializes a new instance of the <see cref="ImprotPackageTrackingNumber"/> class.
        /// </summary>
        /// <param name="dataTable">The data table.</param>
        public ImprotPackageTrackingNumber(DataTable dataTable)
        {
            InitializeComponent();
            _dataTable = dataTable;
            // Slot 0 is a placeholder with index -1, so the list is offset by one from the table's
            // columns; each real entry keeps its own zero-based table index.
            var columnList = new List<ColumnInfo>();
            columnList.Add(new ColumnInfo("请选择", -1));
            var index = 0;
            foreach (DataColumn col in _dataTable.Columns)
            {
                columnList.Add(new ColumnInfo(col.ColumnName, index));
                index++;
            }
            // Building the view model reads the saved mapping, so this must run after the column
            // list is complete.
            DataContext = _viewModel = new ViewModel(columnList);
        }

        /// <summary>
        /// 在执行导入时不允许窗口关闭
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing while the background read runs would drop its callback onto a closed dialog,
            // so the close is refused until the progress bar is cleared.
            if (IsShowProgressBar)
            {
                e.Cancel = true;
                MessageBoxHelper.ShowMessage(Lang.RunningNotCloseWindow);
            }
            base.OnClosing(e);
        }


        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Only the package code and tracking number columns are required; the other four may
            // stay unselected.
            var error = _viewModel.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                // The mapping is saved before the read starts, so it persists even if the read
                // then fails.
                _viewModel.SaveConfig();
                IsShowProgressBar = true;
                ProgressMessage = Lang.LoadingDatasMessage;
                ThreadProxy.Execute(ReadDatas, ReadDatasCallback);
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }
        /// <summary>
        /// 获取导入的结果
        /// </summary>
        /// <value>The result.</value>
        public List<LogisticsInfo> Result { get; private set; }
        /// <summary>
        /// Reads the datas.
        /// </summary>
        void ReadDatas()
        {
            // Unselected columns become -1; the placeholder also carries -1, so both cases read
            // the same.
            var packageCodeIndex = _viewModel.PackageCodeColumn == null ? -1 : _viewModel.PackageCodeColumn.Index;
            var trackingNumberIndex = _viewModel.TrackingNumberColumn == null ? -1 : _viewModel.TrackingNumberColumn.Index;
            var shippingWayIndex = _viewModel.ShippingWayColumn == null ? -1 : _viewModel.ShippingWayColumn.Index;
            var weightIndex = _viewModel.WeightColumn == null ? -1 : _viewModel.WeightColumn.Index;
            var freightIndex = _viewModel.FreightColumn == null ? -1 : _viewModel.FreightColumn.Index;
            var logisticsRemarkIndex = _viewModel.LogisticsRemarkColumn == null ? -1 : _viewModel.LogisticsRemarkColumn.Index;
            var result = new List<LogisticsInfo>(_dataTable.Rows.Count);
            for (var i = 0; i < _dataTable.Rows.Count; i++)
            {
                var record = new LogisticsInfo();
                // These two indexes are not checked here; OK_Click only starts the read when Error
                // is empty, which requires both to be 0 or more. The package id comes first: it
                // loads the invoice, whose values would replace the fields set below.
                record.PackageId = _dataTable.Rows[i][packageCodeIndex].ToString();
                record.TrackingNumber = _dataTable.Rows[i][trackingNumberIndex].ToString();
                // A value that does not parse, such as an empty cell or "abc", leaves the field at
                // its default instead of failing the row.
                double number;
                if (weightIndex >= 0 && double.TryParse(_dataTable.Rows[i][weightIndex].ToString(), out number))
                {
                    record.GrossWeight = number;
                }
                if (freightIndex >= 0 && double.TryParse(_dataTable.Rows[i][freightIndex].ToString(), out number))
                {
                    record.Freight = number;
                }
                if (logisticsRemarkIndex >= 0)
                {
                    record.ShippingRemark = _dataTable.Rows[i][logisticsRemarkIndex].ToString();
                }
                if (shippingWayIndex >= 0)
                {
                    record.ShippingType = _dataTable.Rows[i][shippingWayIndex].ToString();
                }
                // Every table row yields a record, including rows whose package code is blank.
                result.Add(record);
            }
            // Result is set only after all rows are read, so a failure partway leaves it
            // unassigned.
            Result = result;
        }
        /// <summary>
        /// Handles the completion of reading the datas.
        /// </summary>
        /// <param name="obj">The obj.</param>
        void ReadDatasCallback(ThreadProxyCallbackResult obj)
        {
            // The progress bar is cleared first so that OnClosing allows the DialogResult close
            // below.
            IsShowProgressBar = false;
            ProgressMessage = string.Empty;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Backs the six column combo boxes and validates the two required ones through
        /// IDataErrorInfo.
        /// </summary>
        class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            [NonSerialized()]
            PropertyChangedEventHandler _propertyChanged;
            ColumnInfo _packageCodeColumn;
            ColumnInfo _trackingNumber;
            ColumnInfo _shippingWayColumn;
            ColumnInfo _weightColumn;
            ColumnInfo _freightColumn;
            ColumnInfo _logisticsRemarkColumn;
            public ViewModel(List<ColumnInfo> columnList)
            {
                ColumnList = columnList;
                // ReadConfig returns an empty dictionary when the file is missing or unreadable,
                // so a first run starts with nothing selected.
                var config = ReadConfig();

                string columnName;
                if (config.TryGetValue("PackageCode", out columnName))
                {
                    // Saved names are matched case-insensitively; a name no longer in the sheet
                    // gives null, which the required-column check rejects.
                    PackageCodeColumn = ColumnList
                        .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("TrackingNumber", out columnName))
                {
                    TrackingNumberColumn = ColumnList
                        .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("ShippingWay", out columnName))
                {
                    ShippingWayColumn = ColumnList
                        .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("Weight", out columnName))
                {
                    WeightColumn = ColumnList
                        .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("Freight", out columnName))
                {
                    FreightColumn = ColumnList
                        .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("LogisticsRemark", out columnName))
                {
                    LogisticsRemarkColumn = ColumnList
                        .FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
            }
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }




            public List<ColumnInfo> ColumnList { get; private set; }

            public ColumnInfo PackageCodeColumn
            {
                get { return _packageCodeColumn; }
                set
                {
                    // Reference comparison: ColumnInfo does not override equality, so only the
                    // same list entry counts as unchanged.
                    if (!(_packageCodeColumn == value))
                    {
                        _packageCodeColumn = value;
                        OnPropertyChanged("PackageCodeColumn");
                    }
                }
            }

            public ColumnInfo TrackingNumberColumn
            {
                get { return _trackingNumber; }
                set
                {
                    if (!(_trackingNumber == value))
                    {
                        _trackingNumber = value;
                        OnPropertyChanged("TrackingNumberColumn");
                    }
                }
            }

            public ColumnInfo ShippingWayColumn
            {
                get { return _shippingWayColumn; }
                set
                {
                    if (!(_shippingWayColumn == value))
                    {
                        _shippingWayColumn = value;
                        OnPropertyChanged("ShippingWayColumn");
                    }
                }
            }

            public ColumnInfo WeightColumn
            {
                get { return _weightColumn; }
                set
                {
                    if (!(_weightColumn == value))
                    {
                        _weightColumn = value;
                        OnPropertyChanged("WeightColumn");
                    }
                }
            }

            public ColumnInfo FreightColumn
            {
                get { return _freightColumn; }
                set
                {
                    if (!(_freightColumn == value))
                    {
                        _freightColumn = value;
                        OnPropertyChanged("FreightColumn");
                    }
                }
            }

            public ColumnInfo LogisticsRemarkColumn
            {
                get { return _logisticsRemarkColumn; }
                set
                {
                    if (!(_logisticsRemarkColumn == value))
                    {
                        _logisticsRemarkColumn = value;
                        OnPropertyChanged("LogisticsRemarkColumn");
                    }
                }
            }

            /// <summary>
            /// Joins the messages for the two required columns, one per line; empty means the
            /// import may proceed.
            /// </summary>
            public string Error
            {
                get
                {
                    var properties = new string[] { this["PackageCodeColumn"], this["TrackingNumberColumn"] };
                    return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "PackageCodeColumn":
                            // Null covers a saved name that matched nothing; a negative index
                            // covers the "请选择" entry.
                            if (PackageCodeColumn == null || PackageCodeColumn.Index < 0)
                            {
                                return lang.PackageCodeColumnNotNull;
                            }
                            break;
                        case "TrackingNumberColumn":
                            if (TrackingNumberColumn == null || TrackingNumberColumn.Index < 0)
                            {
                                return lang.TrackingNumberColumnNotNull;
                            }
                            break;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// The settings file lives in a "Setting" folder beside the assembly, created on
            /// demand, so saving needs write access there.
            /// </summary>
            string GetConfigFile()
            {
                var exePath = Assembly.GetExecutingAssembly().Location;
                var exeDir = Path.GetDirectoryName(exePath);
                var configDir = Path.Combine(exeDir, "Setting");
                if (!Directory.Exists(configDir))
                {
                    Directory.CreateDirectory(configDir);
                }
                return Path.Combine(configDir, "ImportPackageInfoForExcel.json");
            }
            public void SaveConfig()
            {
                var config = new Dictionary<string, string>();
                // The placeholder is not null, so choosing "请选择" saves its name; on reload it
                // matches the placeholder again and the field stays unset.
                if (PackageCodeColumn != null)
                {
                    config["PackageCode"] = PackageCodeColumn.ColumnName;
                }

                if (TrackingNumberColumn != null)
                {
                    config["TrackingNumber"] = TrackingNumberColumn.ColumnName;
                }

                if (ShippingWayColumn != null)
                {
                    config["ShippingWay"] = ShippingWayColumn.ColumnName;
                }

                if (WeightColumn != null)
                {
                    config["Weight"] = WeightColumn.ColumnName;
                }

                if (FreightColumn != null)
                {
                    config["Freight"] = FreightColumn.ColumnName;
                }

                if (LogisticsRemarkColumn != null)
                {
                    config["LogisticsRemark"] = LogisticsRemarkColumn.ColumnName;
                }
                // The whole file is rewritten each time; columns left null are dropped from it.
                SerializeHelper.Serialize(config, GetConfigFile(), SerializeType.Json);
            }
            Dictionary<string, string> ReadConfig()
            {
                try
                {
                    return SerializeHelper.Deserialize<Dictionary<string, string>>(GetConfigFile(), SerializeType.Json);
                }
                catch
                {
                    return new Dictionary<string, string>();
                }
            }
        }
        /// <summary>
        /// One combo box entry: a table column index, or -1 for the placeholder, with its trimmed
        /// name.
        /// </summary>
        class ColumnInfo
        {
            public ColumnInfo(string columnName, int index)
            {
                Index = index;
                if (string.IsNullOrWhiteSpace(columnName))
                {
                    ColumnName = string.Empty;
                }
                else
                {
                    ColumnName = columnName.Trim();
                }
            }
            public int Index { get; private set; }
            public string ColumnName { get; private set; }

            public override string ToString()
            {
                if (Index >= 0)
                {
                    // Shown one-based, e.g. index 2 named "Weight" displays as "3.Weight".
                    return string.Format("{0}.{1}", Index + 1, ColumnName);
                }
                return "请选择";
            }
        }
    }
}
