/*
 * Lets the user map the columns of an already-loaded DataTable onto country fields, then turns
 * each row into a CountryCode and matches it against the known country codes. The constructor
 * builds a ColumnInfo list: a placeholder entry with index -1 comes first, then one entry per
 * table column. It hands that list to a ViewModel, which preselects columns by name from a JSON
 * settings file. On OK the view model's Error must be empty; the mapping is then saved and
 * ReadDatas runs through ThreadProxy while the progress bar blocks closing. ReadDatasCallback sets
 * DialogResult, after which callers read Result, MatchingSuccess and MatchingFailure.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ExeclImprotCountry.xaml 的交互逻辑
    /// </summary>
    public partial class ExeclImprotCountry : BaseWindow
    {
        /// <summary>
        /// One selectable column: its zero-based ordinal in the DataTable and its trimmed name. An
        /// Index of -1 marks the placeholder entry that means no column is chosen.
        /// </summary>
        private class ColumnInfo
        {
            public ColumnInfo(string columnName, int index)
            {
                this.Index = index;
                // Null or whitespace names become an empty string, so the case-insensitive name
                // comparisons in ViewModel never receive null.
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

            public override string ToString()
            {
                // Shows a one-based position, e.g. Index 2 with name "Code" displays as "3.Code".
                // The placeholder shows its fixed text instead, and FilterComboBox always keeps
                // items whose text equals that placeholder.
                if (this.Index >= 0)
                {
                    return string.Format("{0}.{1}", this.Index + 1, this.ColumnName);
                }
                return "请选择";
            }
        }

        /// <summary>
        /// Binding source for the dialog: one selected ColumnInfo per country field, change
        /// notification for the selectors, and validation that requires only the SMT code column.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            #region  Implementation of INotifyPropertyChanged
            [field:NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged += value; } remove { _propertyChanged -= value; } }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion

            /// <summary>
            /// Preselects each field by matching the saved column name case-insensitively against
            /// the list. For example, a saved "smt" selects a column named "SMT". A saved name that
            /// is absent from the current table leaves that field null.
            /// </summary>
            public ViewModel(List<ColumnInfo> columnList)
            {
                this.ColumnList = columnList;

                Dictionary<string, string> config = this.ReadConfig();
                string columnName;

                if (config.TryGetValue("CountryNameCNColumn", out columnName))
                {
                    this.CountryNameCNColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("CountryNameENColumn", out columnName))
                {
                    this.CountryNameENColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("SmtCodeColumn", out columnName))
                {
                    this.SmtCodeColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("EmsCodeColumn", out columnName))
                {
                    this.EmsCodeColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("NormalPartitionColumn", out columnName))
                {
                    this.NormalPartitionColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
                if (config.TryGetValue("RegisteredPartitionColumn", out columnName))
                {
                    this.RegisteredPartitionColumn = this.ColumnList.FirstOrDefault(c => string.Compare(c.ColumnName, columnName, true) == 0);
                }
            }

            public List<ColumnInfo> ColumnList { get; private set; }


            private ColumnInfo _countryNameCNColumn;
            public ColumnInfo CountryNameCNColumn
            {
                get
                {
                    return this._countryNameCNColumn;
                }
                set
                {
                    // Reference comparison; PropertyChanged is raised only when a different
                    // ColumnInfo instance is assigned.
                    if (this._countryNameCNColumn != value)
                    {
                        this._countryNameCNColumn = value;
                        this.OnPropertyChanged("CountryNameCNColumn");
                    }
                }
            }


            private ColumnInfo _countryNameEN;
            public ColumnInfo CountryNameENColumn
            {
                get
                {
                    return this._countryNameEN;
                }
                set
                {
                    if (this._countryNameEN != value)
                    {
                        this._countryNameEN = value;
                        this.OnPropertyChanged("CountryNameENColumn");
                    }
                }
            }


            private ColumnInfo _smtCodeColumn;
            public ColumnInfo SmtCodeColumn
            {
                get
                {
                    return this._smtCodeColumn;
                }
                set
                {
                    if (this._smtCodeColumn != value)
                    {
                        this._smtCodeColumn = value;
                        this.OnPropertyChanged("SmtCodeColumn");
                    }
                }
            }

            private ColumnInfo _emsCodeColumn;
            public ColumnInfo EmsCodeColumn
            {
                get
                {
                    return this._emsCodeColumn;
                }
                set
                {
                    if (this._emsCodeColumn != value)
                    {
                        this._emsCodeColumn = value;
                        this.OnPropertyChanged("EmsCodeColumn");
                    }
                }
            }

            private ColumnInfo _normalPartitionColumn;
            public ColumnInfo NormalPartitionColumn
            {
                get
                {
                    return this._normalPartitionColumn;
                }
                set
                {
                    if (this._normalPartitionColumn != value)
                    {
                        this._normalPartitionColumn = value;
                        this.OnPropertyChanged("NormalPartitionColumn");
                    }
                }
            }

            private ColumnInfo _registeredPartitionColumn;
            public ColumnInfo RegisteredPartitionColumn
            {
                get
                {
                    return this._registeredPartitionColumn;
                }
                set
                {
                    if (this._registeredPartitionColumn != value)
                    {
                        this._registeredPartitionColumn = value;
                        this.OnPropertyChanged("RegisteredPartitionColumn");
                    }
                }
            }

            /// <summary>
            /// The single settings path shared by SaveConfig and ReadConfig.
            /// </summary>
            private string GetConfigFile()
            {
                return System.IO.Path.Combine(AppUtility.SettingsPath, "ImportCountryForExcel.json");
            }

            /// <summary>
            /// Stores column names rather than indexes, so a later table with reordered columns
            /// still maps by header. Null fields are left out of the file and stay unselected on
            /// the next load.
            /// </summary>
            public void SaveConfig()
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                if (this.CountryNameCNColumn != null)
                {
                    dict["CountryNameCNColumn"] = this.CountryNameCNColumn.ColumnName;
                }
                if (this.CountryNameENColumn != null)
                {
                    dict["CountryNameENColumn"] = this.CountryNameENColumn.ColumnName;
                }
                if (this.SmtCodeColumn != null)
                {
                    dict["SmtCodeColumn"] = this.SmtCodeColumn.ColumnName;
                }
                if (this.EmsCodeColumn != null)
                {
                    dict["EmsCodeColumn"] = this.EmsCodeColumn.ColumnName;
                }
                if (this.NormalPartitionColumn != null)
                {
                    dict["NormalPartitionColumn"] = this.NormalPartitionColumn.ColumnName;
                }
                if (this.RegisteredPartitionColumn != null)
                {
                    dict["RegisteredPartitionColumn"] = this.RegisteredPartitionColumn.ColumnName;
                }

                SerializeHelper.Serialize(dict, GetConfigFile(), SerializeType.Json);
            }

            /// <summary>
            /// Any exception while reading or parsing gives an empty dictionary, so the constructor
            /// then preselects nothing.
            /// </summary>
            private Dictionary<string, string> ReadConfig()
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

            #region IDataErrorInfo
            /// <summary>
            /// Joins the non-blank messages of the validated properties. Only SmtCodeColumn is
            /// checked, so an empty result means the import may start.
            /// </summary>
            public string Error
            {
                get
                {
                    IList<string> errors = new List<string>(){
                        this["SmtCodeColumn"],
                    };

                    return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    if (columnName == "SmtCodeColumn")
                    {
                        // Both null and the placeholder (Index -1) count as not chosen. ReadDatas
                        // reads the SMT column with no index check and depends on this rule.
                        if (this.SmtCodeColumn == null || this.SmtCodeColumn.Index < 0)
                        {
                            return "请选择对应的速卖通简码";
                        }
                    }
                    return string.Empty;
                }
            }
            #endregion
        }

        private readonly ViewModel _viewModel;
        private readonly DataTable _dataTable;

        public ExeclImprotCountry(DataTable dataTable)
        {
            this.InitializeComponent();

            this._dataTable = dataTable;
            List<ColumnInfo> columnList = new List<ColumnInfo>();
            // The placeholder goes first so the selectors can show a "nothing chosen" entry.
            columnList.Add(new ColumnInfo("请选择", -1));
            // Counts table columns separately from list positions, so each ColumnInfo.Index is the
            // DataTable ordinal, one less than its list position.
            int columnIndex = 0;
            foreach (DataColumn c in this._dataTable.Columns)
            {
                columnList.Add(new ColumnInfo(c.ColumnName, columnIndex));
                columnIndex++;
            }

            this.DataContext = this._viewModel = new ViewModel(columnList);
        }

        /// <summary>
        /// While the background read runs, closing is cancelled and a message is shown instead.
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
            // The order matters: validate, persist the mapping, then start the background read, so
            // a saved mapping always passed validation.
            string error = this._viewModel.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                this._viewModel.SaveConfig();

                this.IsShowProgressBar = true;
                this.ProgressMessage = Lang.LoadingDatasMessage;
                // ReadDatas runs off the UI thread; ReadDatasCallback receives its outcome,
                // including any exception.
                ThreadProxy.Execute(this.ReadDatas, this.ReadDatasCallback, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        public List<CountryCode> Result { get; private set; }
        public int MatchingSuccess { get; private set; }
        public int MatchingFailure { get; private set; }

        private void ReadDatas()
        {
            // A field with no selection becomes -1, which the loop below treats as not mapped.
            int countryNameCNIndex = this._viewModel.CountryNameCNColumn == null ? -1 : this._viewModel.CountryNameCNColumn.Index, countryNameENIndex = this._viewModel.CountryNameENColumn == null ? -1 : this._viewModel.CountryNameENColumn.Index, smtCodeIndex = this._viewModel.SmtCodeColumn == null ? -1 : this._viewModel.SmtCodeColumn.Index, emsCodeIndex = this._viewModel.EmsCodeColumn == null ? -1 : this._viewModel.EmsCodeColumn.Index, normalPartitionIndex = this._viewModel.NormalPartitionColumn == null ? -1 : this._viewModel.NormalPartitionColumn.Index, registeredPartitionIndex = this._viewModel.RegisteredPartitionColumn == null ? -1 : this._viewModel.RegisteredPartitionColumn.Index;
            List<CountryCode> countryList = new List<CountryCode>(this._dataTable.Rows.Count);
            for (int rowIndex = 0; rowIndex < this._dataTable.Rows.Count; rowIndex++)
            {
                string countryCNName = string.Empty, countryENName = string.Empty, emsCode = string.Empty;
                // No index check here, because Error only allows OK once a real SMT column is
                // selected.
                string smtCode = this._dataTable.Rows[rowIndex][smtCodeIndex].ToString();
                if (countryNameCNIndex >= 0)
                {
                    countryCNName = this._dataTable.Rows[rowIndex][countryNameCNIndex].ToString();
                }
                if (countryNameENIndex >= 0)
                {
                    countryENName = this._dataTable.Rows[rowIndex][countryNameENIndex].ToString();
                }
                if (emsCodeIndex >= 0)
                {
                    emsCode = this._dataTable.Rows[rowIndex][emsCodeIndex].ToString();
                }
                // Partitions default to 0 when the column is unmapped or the cell does not parse
                // as an int. For example, "3" gives 3, while "3.5" or an empty cell gives 0.
                int normalPartition = 0, registeredPartition = 0, value;
                if (normalPartitionIndex >= 0 && int.TryParse(this._dataTable.Rows[rowIndex][normalPartitionIndex].ToString(), out value))
                {
                    normalPartition = value;
                }
                if (registeredPartitionIndex >= 0 && int.TryParse(this._dataTable.Rows[rowIndex][registeredPartitionIndex].ToString(), out value))
                {
                    registeredPartition = value;
                }

                CountryCode country = new CountryCode(smtCode, countryENName, countryCNName, emsCode, normalPartition, registeredPartition);
                // Rows whose resulting Code is blank are dropped and are counted in neither total.
                if (!string.IsNullOrWhiteSpace(country.Code))
                {
                    // Uses exact, case-sensitive equality against the codes held by
                    // CountryCodeBll. A miss leaves SelectCountry null, but the row is still
                    // added.
                    country.SelectCountry = CountryCodeBll.EnsureInstance().CountryCodes.FirstOrDefault(c => c.Code == country.Code);
                    if (country.SelectCountry != null)
                    {
                        this.MatchingSuccess++;
                    }
                    else
                    {
                        this.MatchingFailure++;
                    }
                    countryList.Add(country);
                }
            }
            // Result is assigned only after every row has been read.
            this.Result = countryList;
        }

        private void ReadDatasCallback(ThreadProxyCallbackResult obj)
        {
            // Clears the progress state first, so OnClosing no longer blocks the window from
            // closing.
            this.IsShowProgressBar = false;
            this.ProgressMessage = string.Empty;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // Setting DialogResult to true closes the dialog, telling the caller that Result
                // is ready.
                this.DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
