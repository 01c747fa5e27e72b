using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ImprotPackageTrackingNumber.xaml 的交互逻辑
    /// </summary>
    public partial class ImprotPackageTrackingNumber
    {
        #region 构造函数
        /// <summary>
        /// Builds the column choices from the sheet's columns and hands them to the view model,
        /// which restores the last saved mapping. The table must already hold its columns, because
        /// only the column list is read here.
        /// </summary>
        public ImprotPackageTrackingNumber(Order orderBLL, DataTable dataTable)
        {
            this.InitializeComponent();
            _orderBLL = orderBLL;
            _dataTable = dataTable;
            List<ColumnInfo> columnInfoList = new List<ColumnInfo>();
            // Placeholder entry with index -1; validation and ReadDatas treat any negative index
            // as "no column chosen".
            columnInfoList.Add(new ColumnInfo("请选择", -1));
            var index = 0;
            // Index counts from 0 in DataTable column order, so ColumnInfo.Index can be used
            // directly as a row indexer in ReadDatas.
            foreach (DataColumn item in _dataTable.Columns)
            {
                columnInfoList.Add(new ColumnInfo(item.ColumnName, index));
                index++;
            }
            base.DataContext = _viewModel = new ViewModel(columnInfoList);
        }
        #endregion

        #region 属性
        /// <summary>
        /// 获取导入结果
        /// </summary>
        public List<LogisticsInfo> Result { get; private set; }
        #endregion

        #region 类
        /// <summary>
        /// Holds the chosen column for each field, checks that the two required fields are set, and
        /// saves or loads the mapping as a JSON file in the Setting folder.
        /// </summary>
        private class ViewModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
        {
            public ViewModel(List<ColumnInfo> columnList)
            {
                this.ColumnList = columnList;
                // A saved mapping is matched by column name, ignoring case, not by position, so it
                // still applies when columns are reordered. A name missing from the current sheet
                // yields null, leaving that field unselected.
                var config = this.ReadConfig();
                string temp;
                if (config.TryGetValue("PackageCode", out temp))
                {
                    this.PackageCodeColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, temp, true) == 0);
                }
                if (config.TryGetValue("TrackingNumber", out temp))
                {
                    this.TrackingNumberColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, temp, true) == 0);
                }
                if (config.TryGetValue("ShippingWay", out temp))
                {
                    this.ShippingWayColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, temp, true) == 0);
                }
                if (config.TryGetValue("Weight", out temp))
                {
                    this.WeightColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, temp, true) == 0);
                }
                if (config.TryGetValue("Freight", out temp))
                {
                    this.FreightColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, temp, true) == 0);
                }
                if (config.TryGetValue("LogisticsRemark", out temp))
                {
                    this.LogisticsRemarkColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, temp, true) == 0);
                }
                if (config.TryGetValue("LocalRemark", out temp))
                {
                    this.LocalRemark = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, temp, true) == 0);
                }
                if (config.TryGetValue("IsCoverLocalRemark", out temp))
                {
                    // Matches the text written by bool.ToString() in SaveConfig, ignoring case.
                    // Any other text leaves the flag false.
                    this.IsCoverLocalRemark = string.Compare(temp, true.ToString(), true) == 0;
                }
            }

            #region INotifyPropertyChanged Members

            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// 成员属性发生更改Event
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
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
            /// 触发Property Changed Event
            /// </summary>
            /// <param name="propertyName"></param>
            protected virtual void OnPropertyChanged(String propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
            private ColumnInfo _packageCodeColumn;
            #endregion
            #region 属性
            /// <summary>
            /// 所有列
            /// </summary>
            public List<ColumnInfo> ColumnList { get; private set; }
            /// <summary>
            /// 包裹编号对应的列
            /// </summary>
            public ColumnInfo PackageCodeColumn
            {
                get
                {
                    return this._packageCodeColumn;
                }
                set
                {
                    if (this._packageCodeColumn != value)
                    {
                        this._packageCodeColumn = value;
                        OnPropertyChanged("PackageCodeColumn");
                    }
                }
            }
            private ColumnInfo _trackingNumber;
            /// <summary>
            /// 物流单号对应的列
            /// </summary>
            public ColumnInfo TrackingNumberColumn
            {
                get
                {
                    return this._trackingNumber;
                }
                set
                {
                    if (this._trackingNumber != value)
                    {
                        this._trackingNumber = value;
                        OnPropertyChanged("TrackingNumberColumn");
                    }
                }
            }
            private ColumnInfo _shippingWayColumn;
            /// <summary>
            /// 物流方式对应的列
            /// </summary>
            public ColumnInfo ShippingWayColumn
            {
                get
                {
                    return this._shippingWayColumn;
                }
                set
                {
                    if (this._shippingWayColumn != value)
                    {
                        this._shippingWayColumn = value;
                        OnPropertyChanged("ShippingWayColumn");
                    }
                }
            }
            private ColumnInfo _weightColumn;
            /// <summary>
            /// 物流重量对应的列
            /// </summary>
            public ColumnInfo WeightColumn
            {
                get
                {
                    return this._weightColumn;
                }
                set
                {
                    if (this._weightColumn != value)
                    {
                        this._weightColumn = value;
                        OnPropertyChanged("WeightColumn");
                    }
                }
            }
            private ColumnInfo _freightColumn;
            /// <summary>
            /// 物流费用对应的列
            /// </summary>
            public ColumnInfo FreightColumn
            {
                get
                {
                    return this._freightColumn;
                }
                set
                {
                    if (this._freightColumn != value)
                    {
                        this._freightColumn = value;
                        OnPropertyChanged("FreightColumn");
                    }
                }
            }
            private ColumnInfo _logisticsRemarkColumn;
            /// <summary>
            /// 物流备注对应的列
            /// </summary>
            public ColumnInfo LogisticsRemarkColumn
            {
                get
                {
                    return this._logisticsRemarkColumn;
                }
                set
                {
                    if (this._logisticsRemarkColumn != value)
                    {
                        this._logisticsRemarkColumn = value;
                        OnPropertyChanged("LogisticsRemarkColumn");
                    }
                }
            }
            private ColumnInfo _localRemark;
            /// <summary>
            /// 本地备注
            /// </summary>
            public ColumnInfo LocalRemark
            {
                get
                {
                    return this._localRemark;
                }
                set
                {
                    if (this._localRemark != value)
                    {
                        this._localRemark = value;
                        OnPropertyChanged("LocalRemark");
                    }
                }
            }
            private bool _isCoverLocalRemark;
            /// <summary>
            /// 覆盖本地备注
            /// </summary>
            public bool IsCoverLocalRemark
            {
                get
                {
                    return this._isCoverLocalRemark;
                }
                set
                {
                    if (this._isCoverLocalRemark != value)
                    {
                        this._isCoverLocalRemark = value;
                        OnPropertyChanged("IsCoverLocalRemark");
                    }
                }
            }
            #endregion

            #region IDataErrorInfo Members

            /// <summary>
            /// Only the package code and tracking number columns are required. Each non-blank
            /// message goes on its own line, and an empty result means the mapping is valid.
            /// </summary>
            public string Error
            {
                get
                {
                    var args = new string[]
                    {
                        this["PackageCodeColumn"],
                        this["TrackingNumberColumn"]
                    };
                    return string.Join(Environment.NewLine, args.Where(e => string.IsNullOrWhiteSpace(e) == false));
                }
            }
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "PackageCodeColumn":
                            // The placeholder counts as unselected, so a null selection and index
                            // -1 produce the same message.
                            if (this.PackageCodeColumn == null || this.PackageCodeColumn.Index < 0)
                            {
                                return Lang.PackageCodeColumnNotNull;
                            }
                            break;
                        case "TrackingNumberColumn":
                            if (this.TrackingNumberColumn == null || this.TrackingNumberColumn.Index < 0)
                            {
                                return Lang.TrackingNumberColumnNotNull;
                            }
                            break;
                        default:
                            break;
                    }
                    return string.Empty;
                }
            }

            #endregion

            #region Config
            private string GetConfigFile()
            {
                var execPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                var path = Path.Combine(execPath, "Setting");
                if (Directory.Exists(path) == false)
                {
                    Directory.CreateDirectory(path);
                }
                return Path.Combine(path, "ImportPackageInfoForExcel.json");
            }
            /// <summary>
            /// The placeholder is saved as well, under its name "请选择". On the next load it matches
            /// the placeholder entry again, because that entry's name is the same text.
            /// </summary>
            public void SaveConfig()
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                if (this.PackageCodeColumn != null)
                {
                    dic["PackageCode"] = this.PackageCodeColumn.ColumnName;
                }
                if (this.TrackingNumberColumn != null)
                {
                    dic["TrackingNumber"] = this.TrackingNumberColumn.ColumnName;
                }
                if (this.ShippingWayColumn != null)
                {
                    dic["ShippingWay"] = this.ShippingWayColumn.ColumnName;
                }
                if (this.WeightColumn != null)
                {
                    dic["Weight"] = this.WeightColumn.ColumnName;
                }
                if (this.FreightColumn != null)
                {
                    dic["Freight"] = this.FreightColumn.ColumnName;
                }
                if (this.LogisticsRemarkColumn != null)
                {
                    dic["LogisticsRemark"] = this.LogisticsRemarkColumn.ColumnName;
                }
                if (this.LocalRemark != null)
                {
                    dic["LocalRemark"] = this.LocalRemark.ColumnName;
                }
                dic["IsCoverLocalRemark"] = this.IsCoverLocalRemark.ToString();
                SerializeHelper.Serialize(dic, this.GetConfigFile(), SerializeType.Json);
            }
            /// <summary>
            /// A missing or unreadable file, or any deserialization error, gives an empty mapping,
            /// so the dialog opens with nothing selected.
            /// </summary>
            private Dictionary<string, string> ReadConfig()
            {
                try
                {
                    return SerializeHelper.Deserialize<Dictionary<string, string>>(this.GetConfigFile(), SerializeType.Json);
                }
                catch
                {
                    return new Dictionary<string, string>();
                }
            }
            #endregion
        }

        /// <summary>
        /// Index is -1 for the placeholder, otherwise the 0-based column position. The name is
        /// trimmed, and a null or blank name becomes an empty string.
        /// </summary>
        private class ColumnInfo
        {
            public ColumnInfo(string columnName, int index)
            {
                this.Index = index;
                if (string.IsNullOrWhiteSpace(columnName))
                {
                    this.ColumnName = string.Empty;
                }
                else
                {
                    this.ColumnName = columnName.Trim();
                }
            }

            #region 属性
            /// <summary>
            /// 列编号
            /// </summary>
            public int Index { get; private set; }
            /// <summary>
            /// 列名称
            /// </summary>
            public string ColumnName { get; private set; }
            #endregion

            #region Members

            public override string ToString()
            {
                if (this.Index >= 0)
                {
                    // Shows a 1-based number before the name. For example, index 2 named "运单号"
                    // displays as "3.运单号".
                    return string.Format("{0}.{1}", (this.Index + 1), this.ColumnName);
                }

                return "请选择";
            }

            #endregion
        }
        #endregion

        #region Field
        private readonly ViewModel _viewModel;
        private readonly DataTable _dataTable;
        private readonly Order _orderBLL;
        #endregion

        #region Event Member
        /// <summary>
        /// Closing is blocked while the background import is running, so the dialog cannot end
        /// before its callback sets DialogResult.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this.IsShowProgressBar)
            {
                e.Cancel = true;
                MessageBoxHelper.ShowMessage(Lang.RunningNotCloseWindow);
            }
            base.OnClosing(e);
        }
        #endregion

        #region Button Click Event
        private void OK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var error = this._viewModel.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                // The mapping is saved as soon as it passes validation, before the import runs, so
                // it is kept even if the import later fails.
                this._viewModel.SaveConfig();
                this.IsShowProgressBar = true;
                this.ProgressMessage = Lang.LoadingDatasMessage;
                ThreadProxy.Execute(this.ReadDatas, this.ReadDatasCallback, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        /// <summary>
        /// Runs on a worker thread through ThreadProxy. It builds one LogisticsInfo per sheet row,
        /// in row order, so result[i] matches row i.
        /// </summary>
        private void ReadDatas()
        {
            var packageCodeColumn = this._viewModel.PackageCodeColumn == null ? -1 : this._viewModel.PackageCodeColumn.Index;
            var trackingNumberColumn = this._viewModel.TrackingNumberColumn == null ? -1 : this._viewModel.TrackingNumberColumn.Index;
            var shippingWayColumn = this._viewModel.ShippingWayColumn == null ? -1 : this._viewModel.ShippingWayColumn.Index;
            var weightColumn = this._viewModel.WeightColumn == null ? -1 : this._viewModel.WeightColumn.Index;
            var freightColumn = this._viewModel.FreightColumn == null ? -1 : this._viewModel.FreightColumn.Index;
            var logisticsRemarkColumn = this._viewModel.LogisticsRemarkColumn == null ? -1 : this._viewModel.LogisticsRemarkColumn.Index;
            var localRemarkColumn = this._viewModel.LocalRemark == null ? -1 : this._viewModel.LocalRemark.Index;
            var result = new List<LogisticsInfo>(this._dataTable.Rows.Count);
            for (int i = 0; i < this._dataTable.Rows.Count; i++)
            {
                var item = new LogisticsInfo(this._orderBLL, false);
                // No check is made here that the index is at least 0. This relies on OK_Click
                // having run the Error validation first.
                item.PackageCode = this._dataTable.Rows[i][packageCodeColumn].ToString();
                item.TrackingNumber = this._dataTable.Rows[i][trackingNumberColumn].ToString();
                double weight;
                // Weight and freight are set only when the cell parses as a double under the
                // current culture. A blank or non-numeric cell leaves the default value in place.
                if (weightColumn >= 0 && double.TryParse(this._dataTable.Rows[i][weightColumn].ToString(), out weight))
                {
                    item.Weight = weight;
                }
                double freight;
                if (freightColumn >= 0 && double.TryParse(this._dataTable.Rows[i][freightColumn].ToString(), out freight))
                {
                    item.Freight = freight;
                }
                if (logisticsRemarkColumn >= 0)
                {
                    item.Memo = this._dataTable.Rows[i][logisticsRemarkColumn].ToString();
                }
                if (localRemarkColumn >= 0)
                {
                    item.SetLocalRemark(this._dataTable.Rows[i][localRemarkColumn].ToString(), this._viewModel.IsCoverLocalRemark);
                }
                result.Add(item);
            }
            // Carrier names are resolved once per distinct value against the current shop's
            // logistics list, then applied to each row by its text.
            if (shippingWayColumn >= 0)
            {
                var shippingWays = new string[result.Count];
                for (int i = 0; i < this._dataTable.Rows.Count; i++)
                {
                    shippingWays[i] = this._dataTable.Rows[i][shippingWayColumn].ToString();
                }
                var mapping = LogisticsHelper.MappingLogisitcs(shippingWays.Distinct().ToArray(), LogisticsBLL.EnsureInstance(this._orderBLL.CurrentShop).Logisticses.ToArray());
                for (int i = 0; i < shippingWays.Length; i++)
                {
                    // Every distinct name passed in must have an entry in the mapping, or this
                    // indexer throws. That exception reaches the callback as an error, and Result
                    // stays unset.
                    result[i].LogisticsID = mapping[shippingWays[i]].ID;
                }
            }
            this.Result = result;
        }

        /// <summary>
        /// Runs when the worker finishes. On error the dialog stays open so the mapping can be
        /// changed; otherwise DialogResult true closes it and Result holds the records.
        /// </summary>
        private void ReadDatasCallback(ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            this.ProgressMessage = string.Empty;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                base.DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.DialogResult = false;
        }
        #endregion
    }
}
