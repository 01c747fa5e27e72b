/*
 * Loads eBay categories for a product's site through a CategoryBLL chosen per shop, either the
 * current shop or one passed in. It exposes IsLoadData and Message so a bound view can show a
 * loading state. Unlike AddProductViewModel, a failed refresh is caught here rather than rethrown.
 */
namespace JSON.GTA.Ebay.ViewModel
{
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Ebay.BLL;
    using JSON.GTA.Ebay.Entity;
    using JSON.GTA.Entity;
    using JSON.GTA.Security;
    using JSON.GTA.Utilities;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using AppContext = JSON.GTA.AppContext;
    using Lang = JSON.GTA.Ebay.BLL.Lang;

    public class SelectProductCategoryViewModel : INotifyPropertyChanged
    {
        #region 私有变量

        private CategoryBLL _categoryBLL;

        private bool _isLoadData;

        private string _message;

        private PropertyChangedEventHandler _propertyChanged;

        #endregion 私有变量

        private void Initialize(EbayItemBusinessProduct product)
        {
            _categoryBLL = CategoryBLL.EnsureInstances(AppContext.CurrentShop);
        }
        public void LoadCategory(EbayItemBusinessProduct product)
        {
            // Initialize must run first, because Load_SelectProductCategory calls through
            // _categoryBLL, which is only assigned by Initialize or by the shop overload.
            Initialize(product);
            Load_SelectProductCategory(product);
        }

        /// <summary>
        /// 在工作线程中加载该店铺、该产品站点的分类（SelectCountry 调用）
        /// </summary>
        public void LoadCategory(EbayItemBusinessProduct product, OnlineShop shop)
        {
            // The given shop replaces any CategoryBLL stored by an earlier call, and the refresh
            // below then uses it.
            _categoryBLL = CategoryBLL.EnsureInstances(shop);
            Load_SelectProductCategory(product);
        }
     
        private CategoryBLL Load_SelectProductCategory(EbayItemBusinessProduct product)
        {
            try
            {
                IsLoadData = true;

                Message = Lang.CategoryNotLoadNodeValue;

                // The site comes from the product, so a null product throws here and is handled by
                // the catch below.
                _categoryBLL.RefreCategoryData(product.SiteID, false);

                IsLoadData = false;

                return _categoryBLL;
            }
            catch
            {
                // Any exception is caught: the flag is reset and the same instance is returned, so
                // LoadCategory callers get no sign that loading failed.
                IsLoadData = false;
                return _categoryBLL;
            }
        }

        #region INotifyPropertyChanged 成员

        public bool IsLoadData
        {
            get { return _isLoadData; }
            set
            {
                if (_isLoadData != value)
                {
                    _isLoadData = value;
                    OnPropertyChanged("IsLoadData");
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                // Notifications fire only on a real change and are sent through the private
                // handler field behind the PropertyChanged event.
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
