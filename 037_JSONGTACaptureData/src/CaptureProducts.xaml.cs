/*
 * Code-behind for the collected-links window. Buttons hand the selected ProductListInfo rows, or
 * the pasted URL text, to CaptureProductViewModel, which does the loading, importing, deleting and
 * collecting. Import and delete first check that rows are selected. Collecting runs
 * CollectManagerCollect through ThreadProxy while the view model shows a wait message, then
 * reports the counts and passes any collected products on to import.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GTA.Collect.Model;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// 已采集链接（服务端的采集箱）：按来源平台、认领状态和关键字列出，导入店铺、删除，粘贴网址采集
    /// </summary>
    public partial class CaptureProducts : BaseWindow
    {
        private readonly CaptureProductViewModel _viewModel;

        public CaptureProducts(OnlineShop currentShop, CaptureDelegate.ImportProduct importDelegate)
        {
            InitializeComponent();
            DataContext = _viewModel = new CaptureProductViewModel(currentShop, importDelegate);
        }

        /// <summary>
        /// Re-read from the list on each access, so it always reflects the current selection; items
        /// of other types are skipped.
        /// </summary>
        private ProductListInfo[] SelectedProducts
        {
            get { return listProducts.SelectedItems.OfType<ProductListInfo>().ToArray(); }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.LoadProduct();
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedProducts.Length == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NotChooseProduct);
                return;
            }
            _viewModel.Import(false, SelectedProducts);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedProducts.Length == 0)
            {
                MessageBoxHelper.ShowMessage(lang.NotChooseProduct);
                return;
            }
            if (MessageBoxHelper.Confirm("确定删除选中的商品吗？", this))
            {
                _viewModel.DeleteProduct(SelectedProducts);
            }
        }

        private void Collect_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在采集……";
            ThreadProxy.Execute<string, object>(_viewModel.CollectManagerCollect, urlText.Text, result =>
            {
                // The wait state is cleared before the error check, so the indicator is removed on
                // success and on failure.
                _viewModel.IsWaiting = false;
                _viewModel.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // The result is expected to be an array of success count, failure count and a
                // product dictionary; the casts throw if it has any other shape.
                object[] counts = (object[])result.Result;
                MessageBoxHelper.ShowMessage(string.Format("采集成功 {0} 个，失败 {1} 个", counts[0], counts[1]));
                var products = (Dictionary<string, int>)counts[2];
                // Import is offered only when at least one product was collected.
                if (products.Count > 0)
                {
                    _viewModel.ImportGetByPlatformId(products);
                }
            });
        }
    }
}
