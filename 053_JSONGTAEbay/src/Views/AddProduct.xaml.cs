/*
 * Dialog for a new product that either saves it locally as a draft or saves and publishes it to
 * the product's eBay site. Both actions close the dialog only when the view model call succeeds
 * and otherwise show the error.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// 添加产品（选好分类后由 SelectProductCategory 打开）：编辑新产品的基本信息，保存为草稿或保存并刊登到 eBay
    /// </summary>
    public partial class AddProduct : BaseWindow
    {
        private readonly ProductViewModel _viewModel;

        public AddProduct(EbayItemBusinessProduct product)
        {
            InitializeComponent();
            // 选择分类时已为该产品建好视图模型（AddProductViewModel.GetProductViewModel）
            _viewModel = ProductViewModel.thisViewModel != null && ProductViewModel.thisViewModel.Product == product
                ? ProductViewModel.thisViewModel
                : new ProductViewModel { Product = product };
            DataContext = _viewModel;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saved as a local draft with no online status.
                _viewModel.AddProduct(_viewModel.Product, ProductLocalStatus.Draft, ProductOnLineStatus.None);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Publish_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Publishing uses the product's own SiteID. Any exception leaves the window open.
                _viewModel.AddProduct(_viewModel.Product, _viewModel.Product.SiteID, true);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
    }
}
