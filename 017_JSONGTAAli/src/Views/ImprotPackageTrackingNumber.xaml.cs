/*
 * Lets the user map the columns of an already loaded DataTable onto package fields, then turns
 * every row into a LogisticsInfo. The constructor fills an ImportPackageColumnsViewModel with the
 * column choices. OK_Click validates and saves the selection, then runs ReadDatas on a worker
 * through ThreadProxy. Its callback, ReadDatasCallback, ends the dialog with DialogResult true on
 * success. Result is assigned only by ReadDatas, before the callback sets DialogResult. While the
 * progress bar is shown, the window refuses to close.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using ColumnInfo = JSON.GTA.ControlLibrary.ImportPackageColumnsViewModel.ColumnInfo;
using LogisticsHelper = JSON.GTA.Logistics.LogisticsHelper;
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
        public ImprotPackageTrackingNumber(Order orderBLL, DataTable dataTable)
        {
            this.InitializeComponent();
            _orderBLL = orderBLL;
            _dataTable = dataTable;
            // The first entry is a placeholder with index -1, meaning no column is chosen; real
            // columns get their zero-based position, so columns A, B, C give placeholder -1, A 0,
            // B 1, C 2, which matches the DataRow indexer used in ReadDatas.
            List<ColumnInfo> columnInfoList = new List<ColumnInfo>();
            columnInfoList.Add(new ColumnInfo("请选择", -1));
            var index = 0;
            foreach (DataColumn item in _dataTable.Columns)
            {
                columnInfoList.Add(new ColumnInfo(item.ColumnName, index));
                index++;
            }
            base.DataContext = _viewModel = new ImportPackageColumnsViewModel(columnInfoList, lang.PackageCodeColumnNotNull, lang.TrackingNumberColumnNotNull);
        }
        #endregion

        #region 属性
        /// <summary>
        /// 获取导入结果
        /// </summary>
        public List<LogisticsInfo> Result { get; private set; }
        #endregion


        #region Field
        private readonly ImportPackageColumnsViewModel _viewModel;
        private readonly DataTable _dataTable;
        private readonly Order _orderBLL;
        #endregion

        #region Event Member
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled while the background read is running, so the dialog cannot go
            // away under the worker.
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
            // An empty or whitespace Error from the view model means the mapping is valid; any
            // other text is shown and nothing is read.
            var error = this._viewModel.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                // The mapping is saved before reading starts, so it is kept even if reading fails
                // afterwards.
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

        private void ReadDatas()
        {
            // Every unselected mapping becomes -1, which the optional fields below (shipping way,
            // weight, freight and both remarks) test with >= 0 before touching a cell.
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
                item.PackageCode = this._dataTable.Rows[i][packageCodeColumn].ToString();
                item.TrackingNumber = this._dataTable.Rows[i][trackingNumberColumn].ToString();
                double weight;
                // A cell that does not parse as a double leaves Weight unset instead of failing
                // the row; Freight below follows the same rule.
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
                    // The cell text is passed to SetLocalRemark together with the view model's
                    // IsCoverLocalRemark flag.
                    item.SetLocalRemark(this._dataTable.Rows[i][localRemarkColumn].ToString(), this._viewModel.IsCoverLocalRemark);
                }
                result.Add(item);
            }
            // Shipping ways are resolved in a second pass: the distinct names are mapped once
            // against all known logistics, then each row looks up its own name, so 500 rows naming
            // 3 carriers need one mapping over 3 names; result[i] matches table row i because rows
            // were added in order.
            if (shippingWayColumn >= 0)
            {
                var shippingWays = new string[result.Count];
                for (int i = 0; i < this._dataTable.Rows.Count; i++)
                {
                    shippingWays[i] = this._dataTable.Rows[i][shippingWayColumn].ToString();
                }
                var mapping = LogisticsHelper.MappingLogisitcs(shippingWays.Distinct().ToArray(), LogisticsBLL.EnsureInstance().Logisticses.ToArray());
                for (int i = 0; i < shippingWays.Length; i++)
                {
                    result[i].LogisticsID = mapping[shippingWays[i]].SeqId;
                }
            }
            // Result is assigned only after every row has been read; an exception thrown earlier
            // leaves it unchanged and reaches ReadDatasCallback as an error.
            this.Result = result;
        }

        private void ReadDatasCallback(ThreadProxyCallbackResult obj)
        {
            // The progress flag is cleared first, because setting DialogResult below closes the
            // window, and OnClosing would cancel that close while the flag is still true.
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
