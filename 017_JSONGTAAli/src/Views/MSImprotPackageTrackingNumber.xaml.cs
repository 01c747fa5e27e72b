using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Data;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.BLL;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    public partial class MSImprotPackageTrackingNumber: BaseWindow
    {
        private readonly ViewModel _viewModel;
        private readonly DataTable _dataTable;
        private readonly MSOrderBLL _msOrderBLL;

        public MSImprotPackageTrackingNumber(MSOrderBLL msOrderBLL, DataTable dataTable)
        {
            this.InitializeComponent();
            this._msOrderBLL = msOrderBLL;
            this._dataTable = dataTable;
            List<ColumnInfo> columnList = new List<ColumnInfo>();
            // The placeholder at index -1 always comes first, so the combo boxes can show "not
            // chosen". Real columns follow with zero-based indexes that match DataTable column
            // positions. For example, a table with columns A and B gives the list placeholder(-1),
            // A(0), B(1).
            columnList.Add(new ColumnInfo("请选择", -1));
            int index = 0;
            foreach (DataColumn column in this._dataTable.Columns)
            {
                columnList.Add(new ColumnInfo(column.ColumnName, index));
                index++;
            }
            this.DataContext = this._viewModel = new ViewModel(columnList);
        }

        /// <summary>
        /// Closing is blocked while the import runs. Otherwise the background read would finish
        /// against a closed window and set DialogResult on it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.IsShowProgressBar)
            {
                e.Cancel = true;
                MessageBoxHelper.ShowMessage(Lang.RunningNotCloseWindow);
            }
            base.OnClosing(e);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            string error = this._viewModel.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                // The mapping is saved before the import starts, so it is kept even if reading the
                // rows fails.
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

        public List<MSScanningEditorLogistics> Result { get; private set; }

        /// <summary>
        /// This runs on a worker thread through ThreadProxy. It reads the view model and the table
        /// but does not touch the UI directly, and it hands its output over only through Result.
        /// </summary>
        private void ReadDatas()
        {
            // Any column left unselected, or kept on the "请选择" placeholder, resolves to -1.
            // Optional columns are skipped at -1. The package-code and tracking-number columns are
            // used without a check, because Error has already required both to be at index zero or
            // higher before this runs.
            int packageCodeIndex = this._viewModel.PackageCodeColumn == null ? -1 : this._viewModel.PackageCodeColumn.Index;
            int trackingIndex = this._viewModel.TrackingNumberColumn == null ? -1 : this._viewModel.TrackingNumberColumn.Index;
            int shippingWayIndex = this._viewModel.ShippingWayColumn == null ? -1 : this._viewModel.ShippingWayColumn.Index;
            int weightIndex = this._viewModel.WeightColumn == null ? -1 : this._viewModel.WeightColumn.Index;
            int freightIndex = this._viewModel.FreightColumn == null ? -1 : this._viewModel.FreightColumn.Index;
            int logisticsRemarkIndex = this._viewModel.LogisticsRemarkColumn == null ? -1 : this._viewModel.LogisticsRemarkColumn.Index;
            int localRemarkIndex = this._viewModel.LocalRemark == null ? -1 : this._viewModel.LocalRemark.Index;
            List<MSScanningEditorLogistics> items = new List<MSScanningEditorLogistics>(this._dataTable.Rows.Count);
            for (int i = 0; i < this._dataTable.Rows.Count; i++)
            {
                MSScanningEditorLogistics item = new MSScanningEditorLogistics(this._msOrderBLL, false);
                item.PackageCode = this._dataTable.Rows[i][packageCodeIndex].ToString();
                item.TrackingNumber = this._dataTable.Rows[i][trackingIndex].ToString();
                double value;
                // A weight or freight cell that is empty or not numeric is left at the item's
                // default rather than failing the whole import.
                if (weightIndex >= 0 && double.TryParse(this._dataTable.Rows[i][weightIndex].ToString(), out value))
                {
                    item.Weight = value;
                }
                if (freightIndex >= 0 && double.TryParse(this._dataTable.Rows[i][freightIndex].ToString(), out value))
                {
                    item.Freight = value;
                }
                if (logisticsRemarkIndex >= 0)
                {
                    item.Memo = this._dataTable.Rows[i][logisticsRemarkIndex].ToString();
                }
                if (localRemarkIndex >= 0)
                {
                    // The view model's overwrite flag is passed through with each local remark, so
                    // the same choice applies to every row.
                    item.SetLocalRemark(this._dataTable.Rows[i][localRemarkIndex].ToString(), this._viewModel.IsCoverLocalRemark);
                }
                items.Add(item);
            }
            // Shipping-method text is matched to carriers after every row is built. Each distinct
            // text is looked up once, and the result is then applied back to every row by
            // position, so title[i] must line up with items[i].
            if (shippingWayIndex >= 0)
            {
                string[] title = new string[items.Count];
                for (int i = 0; i < this._dataTable.Rows.Count; i++)
                {
                    title[i] = this._dataTable.Rows[i][shippingWayIndex].ToString();
                }
                // The lookup passes only distinct texts. The result is then indexed directly by
                // every row's text, which assumes the map has an entry for each distinct text.
                // Otherwise the indexer throws and the error reaches the callback.
                Dictionary<string, MemberAliLogisticsWay> map = LogisticsHelper.MappingLogisitcs(title.Distinct().ToArray(), LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), false);
                for (int i = 0; i < title.Length; i++)
                {
                    // Row count and list count are equal, because items was filled with one entry
                    // per row in the loop above.
                    items[i].LogisticsID = map[title[i]].SeqId;
                }
            }

            this.Result = items;
        }

        private void ReadDatasCallback(ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            this.ProgressMessage = string.Empty;
            // Success closes the dialog with true. After that, callers can read Result.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                this.DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// This backs the column pickers. It restores the last saved mapping by column name, not by
        /// position, so a sheet whose columns were reordered still maps correctly.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private ColumnInfo _packageCodeColumn;
            private ColumnInfo _trackingNumber;
            private ColumnInfo _shippingWayColumn;
            private ColumnInfo _weightColumn;
            private ColumnInfo _freightColumn;
            private ColumnInfo _logisticsRemarkColumn;
            private ColumnInfo _localRemark;
            private bool _isCoverLocalRemark;

            public ViewModel(List<ColumnInfo> columnList)
            {
                this.ColumnList = columnList;
                var map = ReadConfig();
                string columnName;
                if (map.TryGetValue("PackageCode", out columnName))
                {
                    // Names are matched case-insensitively against trimmed column names. If a
                    // saved name is not in this sheet, the property gets null, which counts as not
                    // chosen.
                    this.PackageCodeColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (map.TryGetValue("TrackingNumber", out columnName))
                {
                    this.TrackingNumberColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (map.TryGetValue("ShippingWay", out columnName))
                {
                    this.ShippingWayColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (map.TryGetValue("Weight", out columnName))
                {
                    this.WeightColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (map.TryGetValue("Freight", out columnName))
                {
                    this.FreightColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (map.TryGetValue("LogisticsRemark", out columnName))
                {
                    this.LogisticsRemarkColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (map.TryGetValue("LocalRemark", out columnName))
                {
                    this.LocalRemark = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }

                if (map.TryGetValue("IsCoverLocalRemark", out columnName))
                {
                    // A value is true only if it equals "True", ignoring case. Any other stored
                    // text leaves the flag false.
                    this.IsCoverLocalRemark = string.Compare(columnName, true.ToString(), true) == 0;
                }
            }

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(String propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public List<ColumnInfo> ColumnList { get; private set; }

            public ColumnInfo PackageCodeColumn
            {
                get { return this._packageCodeColumn; }
                set
                {
                    if (this._packageCodeColumn != value)
                    {
                        this._packageCodeColumn = value;
                        this.OnPropertyChanged("PackageCodeColumn");
                    }
                }
            }

            public ColumnInfo TrackingNumberColumn
            {
                get { return this._trackingNumber; }
                set
                {
                    if (this._trackingNumber != value)
                    {
                        this._trackingNumber = value;
                        this.OnPropertyChanged("TrackingNumberColumn");
                    }
                }
            }

            public ColumnInfo ShippingWayColumn
            {
                get { return this._shippingWayColumn; }
                set
                {
                    if (this._shippingWayColumn != value)
                    {
                        this._shippingWayColumn = value;
                        this.OnPropertyChanged("ShippingWayColumn");
                    }
                }
            }

            public ColumnInfo WeightColumn
            {
                get { return this._weightColumn; }
                set
                {
                    if (this._weightColumn != value)
                    {
                        this._weightColumn = value;
                        this.OnPropertyChanged("WeightColumn");
                    }
                }
            }

            public ColumnInfo FreightColumn
            {
                get { return this._freightColumn; }
                set
                {
                    if (this._freightColumn != value)
                    {
                        this._freightColumn = value;
                        this.OnPropertyChanged("FreightColumn");
                    }
                }
            }

            public ColumnInfo LogisticsRemarkColumn
            {
                get { return this._logisticsRemarkColumn; }
                set
                {
                    if (this._logisticsRemarkColumn != value)
                    {
                        this._logisticsRemarkColumn = value;
                        this.OnPropertyChanged("LogisticsRemarkColumn");
                    }
                }
            }

            public ColumnInfo LocalRemark
            {
                get { return this._localRemark; }
                set
                {
                    if (this._localRemark != value)
                    {
                        this._localRemark = value;
                        this.OnPropertyChanged("LocalRemark");
                    }
                }
            }

            public bool IsCoverLocalRemark
            {
                get { return this._isCoverLocalRemark; }
                set
                {
                    if (this._isCoverLocalRemark != value)
                    {
                        this._isCoverLocalRemark = value;
                        this.OnPropertyChanged("IsCoverLocalRemark");
                    }
                }
            }

            /// <summary>
            /// Only the package-code and tracking-number columns are required. The other columns
            /// are optional. The messages for both are joined line by line, and an empty string
            /// means the input is valid.
            /// </summary>
            public string Error
            {
                get 
                {
                    string[] validateFields = new string[] { this["PackageCodeColumn"], this["TrackingNumberColumn"] };
                    return string.Join(Environment.NewLine, validateFields.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "PackageCodeColumn":
                            {
                                // The placeholder entry has Index -1, so choosing it fails the
                                // check the same way as choosing nothing.
                                if (this.PackageCodeColumn == null || this.PackageCodeColumn.Index < 0)
                                {
                                    return lang.PackageCodeColumnNotNull;
                                }
                            }
                            break;
                        case "TrackingNumberColumn":
                            {
                                if (this.TrackingNumberColumn == null || this.TrackingNumberColumn.Index < 0)
                                {
                                    return lang.TrackingNumberColumnNotNull;
                                }
                            }
                            break; 
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// The settings folder sits next to the executing assembly and is created on first use.
            /// </summary>
            private string GetConfigFile()
            {
                string settingPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Setting");
                if (!Directory.Exists(settingPath))
                {
                    Directory.CreateDirectory(settingPath);
                }
                return Path.Combine(settingPath, "ImportPackageInfoForExcel.json");
            }

            public void SaveConfig()
            {
                Dictionary<string, string> map = new Dictionary<string, string>();
                // A null selection leaves its key out, so next time that field starts empty. The
                // placeholder is stored under its own name, which matches no trimmed real column
                // unless a column has that exact name.
                if (this.PackageCodeColumn != null)
                {
                    map["PackageCode"] = this.PackageCodeColumn.ColumnName;
                }
                if (this.TrackingNumberColumn != null)
                {
                    map["TrackingNumber"] = this.TrackingNumberColumn.ColumnName;
                }
                if (this.ShippingWayColumn != null)
                {
                    map["ShippingWay"] = this.ShippingWayColumn.ColumnName;
                }
                if (this.WeightColumn != null)
                {
                    map["Weight"] = this.WeightColumn.ColumnName;
                }
                if (this.FreightColumn != null)
                {
                    map["Freight"] = this.FreightColumn.ColumnName;
                }
                if (this.LogisticsRemarkColumn != null)
                {
                    map["LogisticsRemark"] = this.LogisticsRemarkColumn.ColumnName;
                }
                if (this.LocalRemark != null)
                {
                    map["LocalRemark"] = this.LocalRemark.ColumnName;
                }
                // The flag is always written, as "True" or "False", which is the form the
                // constructor reads back.
                map["IsCoverLocalRemark"] = this.IsCoverLocalRemark.ToString();
                SerializeHelper.Serialize(map, this.GetConfigFile(), SerializeType.Json);
            }

            /// <summary>
            /// A missing or unreadable config file gives an empty map. Every field then starts
            /// unselected and the flag starts false.
            /// </summary>
            private Dictionary<string, string> ReadConfig()
            {
                try
                {
                    return SerializeHelper.Deserialize<Dictionary<string, string>>(this.GetConfigFile(), SerializeType.Json);
                }
                catch (Exception)
                {
                    return new Dictionary<string, string>();
                }
            }
        }

        private class ColumnInfo
        {
            public ColumnInfo(string columnName, int index)
            {
                this.Index = index;
                // A blank or null header is stored as an empty string, so name comparisons never
                // see null.
                if (string.IsNullOrWhiteSpace(columnName))
                {
                    this.ColumnName = string.Empty;
                }
                else
                {
                    this.ColumnName = columnName.Trim();
                }
            }

            public int Index { get; private set; }

            public string ColumnName { get; private set; }

            /// <summary>
            /// The label is one-based for display, so index 0 shows as "1.Name". Only the
            /// placeholder shows the prompt text.
            /// </summary>
            public override string ToString()
            {
                if (this.Index >= 0)
                {
                    return string.Format("{0}.{1}", this.Index + 1, this.ColumnName);
                }
                else
                {
                    return "请选择";
                }
            }
        }
    }

}
