/*
 * A dialog in which the user picks an eBay site from the site countries set as its data context.
 * The constructor takes the shop and a mode flag. In add mode, confirming copies the chosen site's
 * code, ID and currency into a new product and loads its categories through ThreadProxy. It then
 * replaces this window with the category selection window. In the other mode, confirming only sets
 * DialogResult, and the caller reads selectSite.
 */
using System;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Windows.Controls;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.BLL;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// 选择国家或地区窗口
    /// </summary>
    public partial class SelectCountry : BaseWindow
    {
        /// <summary>
        /// 选择商品分类、属性视图模型
        /// </summary>
        private SelectProductCategoryViewModel _viewModel;
        public SelectProductCategoryViewModel ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        /// <summary>
        /// 选中的站点
        /// </summary>
        public EbaySiteDetails selectSite;
        private OnlineShop _currentShop = null;
        public EbayItemBusinessProduct NewProduct { get; set; }
        private EbayBaseDetailsBLL _eBayBaseDetailsBLL;
        private bool isAdd = true;

        /// <param name="bl">true=新增产品,false=调整价格</param>
        public SelectCountry(bool bl, OnlineShop currentShop)
        {
            _currentShop = currentShop;
            isAdd = bl;
           this.ViewModel = new SelectProductCategoryViewModel();
            // The data context is set before InitializeComponent. If no site details are held for
            // this shop, Refresh is called first, and Data is read again for the site country
            // list.
            _eBayBaseDetailsBLL=  EbayBaseDetailsBLL.EnsureInstances(_currentShop);
            if(_eBayBaseDetailsBLL.Data != null)
            {
                DataContext = _eBayBaseDetailsBLL.Data.EbaySiteCountry;
            }
            else
            {
                _eBayBaseDetailsBLL.Refresh(currentShop, 0, false);
                DataContext = _eBayBaseDetailsBLL.Data.EbaySiteCountry;

            }
            
            InitializeComponent();
            
        }

        /// <summary>
        /// 确定按钮EventHandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_OK(object sender, RoutedEventArgs e)
        {
            if (lBoxCountry.SelectedItem != null)
            {
                NewProduct = new EbayItemBusinessProduct(_currentShop);
                var site = (EbaySiteDetails)lBoxCountry.SelectedItem;
                selectSite = site;
                if (isAdd)
                {
                    // Enum.Parse needs site.Site to match an EbaySiteCodeType member name exactly.
                    NewProduct.Site = (EbaySiteCodeType)Enum.Parse(typeof(EbaySiteCodeType), site.Site);
                    NewProduct.SiteID = site.SiteID;
                    NewProduct.Currency = site.Currency.ToString();
                    // ViewModel.LoadCategory is run with the product and shop through ThreadProxy.
                    // Open_SelectProductCategory receives the result when it finishes.
                    ThreadProxy.Execute<EbayItemBusinessProduct, OnlineShop>(ViewModel.LoadCategory, NewProduct, _currentShop, Open_SelectProductCategory);
                }
                else
                {

                    // Setting DialogResult closes a window shown with ShowDialog, and the caller
                    // can then read selectSite.
                    this.DialogResult = true;
                }
            }
        }
        /// <summary>
        /// 打开分类目录及属性窗口
        /// </summary>
        /// <param name="result"></param>
        private void Open_SelectProductCategory(ThreadProxyCallbackResult result)
        {
            // On error the message is shown and this window stays open. Otherwise the product
            // prepared in Button_OK goes to the category window, which is created before this one
            // closes.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }

            var view = new SelectProductCategory(NewProduct, true);
            Close();
            view.Show();
        }
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void Button_NO(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
