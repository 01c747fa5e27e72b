/*
 * Code-behind for a window that manages SKU pairings for overseas warehouses. It fills the company
 * and page-size pickers, binds to one OverseaLocationManageViewModels instance, and turns button
 * and checkbox events into calls on that view model. Search, import, add and delete all end with
 * the view model's Load refreshing Data. Both exports pass a file name to a view model method
 * through ThreadProxy, and CallbackMethod reports the outcome. Selection is kept in each row's
 * Selected flag, and SelectedCount is recomputed from those flags after checkbox events.
 */
using System;
using JSON.GTA.LogisticsNew.BLL;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract.Entity.SkuPairing;
using JSON.GTA.Utilities;
using Willv.Logistics.Sdk.Enums;
namespace JSON.GTA.Ali.Views.OverseaLocation
{
    /// <summary>
    /// OverseaLocationManage
    /// </summary>
    public partial class OverseaLocationManage : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor and also set as DataContext, so the bindings and the
        /// handlers share the same state.
        /// </summary>
        private OverseaLocationManageViewModels viewModels;

        public OverseaLocationManage()
        {
            this.InitializeComponent();
            this._companys.ItemsSource = LogisticsBLL.CreateInstance().OverseasCompanys;

            // Only these two page sizes are offered, and the view model starts at 100, the first
            // entry.
            this.cbxPageSize.ItemsSource = new int[] { 100, 200 };

            this.DataContext = this.viewModels = new OverseaLocationManageViewModels();
        }

        void SearchForScanAndInput_Click(object sender, RoutedEventArgs e)
        {
            var content = string.Empty;
            if (InputDialog.ShowInputDialog("输入(将换行自动替换成逗号)", true, ref content) && !string.IsNullOrWhiteSpace(content))
            {
                // Turns the dialog text into a semicolon-joined search: if SplitExt yields A, an
                // empty piece and B, Search becomes A;B. Setting Search does not reload the list;
                // the change takes effect when the search button calls Load.
                this.viewModels.Search = string.Join(";", content.SplitExt("\r\n").Where(o => !string.IsNullOrWhiteSpace(o)));
            }
        }

        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            if (this.viewModels.Data.Where(o => o.Selected).IsEmptyAndGreaterThanZero())
            {
                if (MessageBoxHelper.ConfirmYesNo("是否删除选中项"))
                {
                    // Only the Ids of the selected rows are passed. The view model's delete
                    // callback reports the result and reloads the list.
                    viewModels.Delete(this.viewModels.Data.Where(o => o.Selected).Select(o => o.Id).ToArray());
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("选择需要删除的项");
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            ImportOverseaLocation import = new ImportOverseaLocation(this.viewModels.Company);
            if (import.ShowDialog() == true)
            {
                // Refreshes only when the import dialog reports success.
                this.viewModels.Load();
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            AddOverseaLocation alop = new AddOverseaLocation(this.viewModels.Company);
            alop.ShowDialog();
            // Reloads whatever the dialog returned, so the list is also refreshed after a cancel.
            this.viewModels.Load();
        }

        private void ExportForExcel_version_Click(object sender, RoutedEventArgs e)
        {
            if (viewModels.Data.Where(o => o.Selected).IsEmptyAndGreaterThanZero())
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                dialog.FilterIndex = 0;
                // The default name is the literal Ali_ prefix followed by the current date and
                // time to the second, so each export gets a distinct name.
                dialog.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
                if (dialog.ShowDialog() == true)
                {
                    // Only the selected rows, copied into a list, are exported. ExportRecord
                    // writes them to the chosen file, and CallbackMethod reports the outcome.
                    ThreadProxy.Execute<List<SkuPairingModel>, string>(this.viewModels.ExportRecord, this.viewModels.Data.Where(o => o.Selected).ToList(), dialog.FileName, this.CallbackMethod);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("选择需要导出的项");
            }
        }

        private void ExportToAll_Click(object sender, RoutedEventArgs e)
        {
            // The guard checks the rows currently loaded, but ExportToAll fetches its rows from
            // the server for the current company instead of using Data.
            if (this.viewModels.Data.IsEmptyAndGreaterThanZero())
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                dialog.FilterIndex = 0;
                dialog.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
                if (dialog.ShowDialog() == true)
                {
                    ThreadProxy.Execute<string>(this.viewModels.ExportToAll, dialog.FileName, CallbackMethod);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("导出数据为空");
            }
        }

        /// <summary>
        /// Shared by both exports. It shows the worker's error message if there was one, and
        /// otherwise a success notice.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("导出成功");
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Applies the header checkbox state to every loaded row; checked means selected.
            if (this.viewModels.Data.IsEmptyAndGreaterThanZero())
            {
                CheckBox cbox = sender as CheckBox;
                foreach (var item in this.viewModels.Data)
                {
                    item.Selected = cbox.IsChecked == true;
                }
            }

            // Runs even when the guard fails, so the count stays in step with Data.
            this.viewModels.SelectedCount = this.viewModels.Data.Where(o => o.Selected).Count();
        }

        private void search_Click(object sender, RoutedEventArgs e)
        {
            this.viewModels.Load();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Only one row's checkbox changed, so only the count needs recomputing.
            this.viewModels.SelectedCount = this.viewModels.Data.Where(o => o.Selected).Count();
        }
    }
}
