/*
 * Lets the user map the columns of an already loaded DataTable to package code, tracking number,
 * shipping way, weight, freight and remark fields, then turns each row into an
 * MSScanningEditorLogistics item. The constructor builds the column choices. OK_Click checks the
 * view model's Error, saves the mapping and runs ReadDatas through ThreadProxy. ReadDatasCallback
 * then either shows the error or closes the dialog with a true result. Callers read Result once
 * the dialog returns true. While the progress bar is shown, closing the window is refused.
 */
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
using ColumnInfo = JSON.GTA.ControlLibrary.ImportPackageColumnsViewModel.ColumnInfo;
using LogisticsHelper = JSON.GTA.Logistics.LogisticsHelper;

namespace JSON.GTA.Ali.Views
{
    public partial class MSImprotPackageTrackingNumber: BaseWindow
    {
        private readonly ImportPackageColumnsViewModel _viewModel;
        private readonly DataTable _dataTable;
        private readonly MSOrderBLL _msOrderBLL;

        public MSImprotPackageTrackingNumber(MSOrderBLL msOrderBLL, DataTable dataTable)
        {
            this.InitializeComponent();
            this._msOrderBLL = msOrderBLL;
            this._dataTable = dataTable;
            // The first entry is a placeholder with index -1, the value ReadDatas treats as not
            // chosen. Real columns follow with their zero-based position, so columns A and B
            // become A->0 and B->1.
            List<ColumnInfo> columnList = new List<ColumnInfo>();
            columnList.Add(new ColumnInfo("请选择", -1));
            int index = 0;
            foreach (DataColumn column in this._dataTable.Columns)
            {
                columnList.Add(new ColumnInfo(column.ColumnName, index));
                index++;
            }
            this.DataContext = this._viewModel = new ImportPackageColumnsViewModel(columnList, lang.PackageCodeColumnNotNull, lang.TrackingNumberColumnNotNull);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is cancelled while IsShowProgressBar is set, which covers the time between
            // OK_Click starting the read and ReadDatasCallback clearing the flag.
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
                // The mapping is saved before reading starts, so it is kept even when the read
                // later reports an error.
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
        /// Filled only by ReadDatas, and only after every row has been processed. It stays unset if
        /// reading stops early.
        /// </summary>
        public List<MSScanningEditorLogistics> Result { get; private set; }

        private void ReadDatas()
        {
            // An unselected mapping becomes -1. Package code and tracking number are read without
            // the >= 0 check that guards the optional columns below.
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
                // A cell that does not parse as a double, such as an empty cell or "abc", leaves
                // Weight or Freight at the item's existing value instead of failing the row.
                double value;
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
                    // The IsCoverLocalRemark choice from the view model is passed along with the
                    // cell text.
                    item.SetLocalRemark(this._dataTable.Rows[i][localRemarkIndex].ToString(), this._viewModel.IsCoverLocalRemark);
                }
                items.Add(item);
            }
            if (shippingWayIndex >= 0)
            {
                // The array holds one entry per row in row order, so title[i] and items[i] always
                // describe the same row.
                string[] title = new string[items.Count];
                for (int i = 0; i < this._dataTable.Rows.Count; i++)
                {
                    title[i] = this._dataTable.Rows[i][shippingWayIndex].ToString();
                }
                // Names are de-duplicated before mapping, so rows "A", "B", "A" send only "A" and
                // "B". The lookup below uses the per-row array, which gives each row the SeqId
                // mapped for its own name.
                Dictionary<string, MemberAliLogisticsWay> map = LogisticsHelper.MappingLogisitcs(title.Distinct().ToArray(), LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), false);
                for (int i = 0; i < title.Length; i++)
                {
                    items[i].LogisticsID = map[title[i]].SeqId;
                }
            }

            this.Result = items;
        }

        private void ReadDatasCallback(ThreadProxyCallbackResult obj)
        {
            // The progress state is cleared in both branches, so OnClosing lets the window close
            // again after either outcome.
            this.IsShowProgressBar = false;
            this.ProgressMessage = string.Empty;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // Setting DialogResult to true closes the dialog, which signals to the caller that
                // Result is filled.
                this.DialogResult = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
