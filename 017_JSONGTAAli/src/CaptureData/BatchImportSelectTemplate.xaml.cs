/*
 * Runs the batch import of captured products into shops as a three-step wizard over one view
 * model. Step 0 converts the products by template and loads their category attributes, step 1
 * prepares SKU matching, and step 2 saves. ShowStep is the single place that syncs the current
 * step, the visible layer and the button states. Saving matches the SKU attributes and saves on a
 * background thread, then reports the counts and closes the dialog.
 */
using System;
using System.Linq;
using System.Windows;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.CaptureData.CaptureDelegate;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 采集产品批量导入速卖通店铺（ProductImport 的批量路径）：三步（编辑基本信息、设置系统属性、设置规格属性）
    /// 由 BatchImportProductViewModel 完成转换、属性映射和保存；保存后产品在店铺的产品列表中
    /// </summary>
    public partial class BatchImportSelectTemplate : BaseWindow
    {
        private readonly BatchImportProductViewModel _viewModel;
        private readonly CallBackDetailTemplates _detailTemplates;
        /// <summary>
        /// Index of the wizard step now shown; it also indexes CaptureDatas.
        /// </summary>
        private int _step;

        public BatchImportSelectTemplate(CaptureProduct[] captureProducts, OnlineShop[] toShops, CallBackDetailTemplates detailTemplates = null)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new BatchImportProductViewModel(captureProducts, toShops);
            _detailTemplates = detailTemplates;
            ShowStep(0);
        }

        private void ShowStep(int step)
        {
            _step = step;
            // CaptureDatas must have an entry for every step shown, or this index throws.
            _viewModel.CaptureDataSelect = _viewModel.CaptureDatas[step];
            basicLayer.Visibility = step == 0 ? Visibility.Visible : Visibility.Collapsed;
            attributeLayer.Visibility = step == 1 ? Visibility.Visible : Visibility.Collapsed;
            skuLayer.Visibility = step == 2 ? Visibility.Visible : Visibility.Collapsed;
            previousButton.IsEnabled = step > 0;
            // Next and Save are driven by the length of CaptureDatas, while only three layers
            // exist, so the two must agree.
            nextButton.IsEnabled = step < _viewModel.CaptureDatas.Length - 1;
            saveButton.IsEnabled = step == _viewModel.CaptureDatas.Length - 1;
        }

        private void AddDetailTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (_detailTemplates != null)
            {
                // The template list may be null; afterwards the view model reloads so the
                // templates added in the callback show up.
                _detailTemplates(true, _viewModel.productBasis.TmeplateList?.ToList(), null);
                _viewModel.LoadForUpdateOradd();
            }
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            if (_step > 0)
                ShowStep(_step - 1);
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_step == 0)
                {
                    // 基本信息：按模板转换全部产品，再载入它们类目的属性
                    _viewModel.ConvertProduct(_viewModel.SelectMarketImageIndex);
                    _viewModel.InitDatas();
                }
                else if (_step == 1)
                {
                    // 系统属性映射完成，准备规格匹配
                    _viewModel.InSkuDatas();
                }
                // The step only advances if the work above did not throw; on an exception the
                // message is shown and the wizard stays on the current step.
                ShowStep(_step + 1);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            // The first delegate runs off the UI thread, in order SKU matching then save; the
            // second gets its outcome.
            ThreadProxy.Execute(() =>
            {
                _viewModel.MatchProductSkuAttr();
                _viewModel.Save();
            }, result =>
            {
                // The waiting state is cleared before the error check, so it ends on failure too.
                _viewModel.IsWaiting = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                MessageBoxHelper.ShowMessage(string.Format("导入完成：成功 {0} 个，失败 {1} 个", _viewModel.successCount, _viewModel.failureCount));
                // Setting DialogResult closes the window and tells the caller that the import ran.
                this.DialogResult = true;
            });
        }
    }
}
