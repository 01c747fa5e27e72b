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
using ColumnInfo = JSON.GTA.ControlLibrary.ImportPackageColumnsViewModel.ColumnInfo;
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
        readonly ImportPackageColumnsViewModel _viewModel;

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
            DataContext = _viewModel = new ImportPackageColumnsViewModel(columnList, lang.PackageCodeColumnNotNull, lang.TrackingNumberColumnNotNull);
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
    }
}
