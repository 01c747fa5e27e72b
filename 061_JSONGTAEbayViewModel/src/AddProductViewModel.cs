/*
 * Backs the add-product view by getting the category and product business objects for the current
 * shop. It wraps each loading call so that IsLoadData is true while the call runs and Message
 * holds a loading text. The loading calls are a product view model by entity or by sequence ID,
 * and a category refresh for a site. Both values raise PropertyChanged through a hand-written
 * event, so a bound view can show progress. A failure resets IsLoadData and rethrows the original
 * exception.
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

    public class AddProductViewModel : INotifyPropertyChanged
    {
        #region 私有变量

        /// <summary>
        /// Replaced by a new ProductViewModel on every GetProductViewModel call, so only the most
        /// recently loaded one is kept.
        /// </summary>
        private ProductViewModel _ViewModel;

        private ProductBLL _productBLL;

        private CategoryBLL _categoryBLL;

        private bool _isLoadData;

        private string _message;

        private PropertyChangedEventHandler _propertyChanged;

        #endregion 私有变量

        #region 构造函数

        public AddProductViewModel(EbayItemBusinessProduct product)
        {
            // Assigned through the property, so PropertyChanged is raised, though no handler can
            // be attached yet inside the constructor.
            CategoryBLL = CategoryBLL.EnsureInstances(AppContext.CurrentShop);

            // Categories are refreshed for the product's site only when a product is given; a null
            // product skips this step.
            if (product != null)
            {
                CategoryBLL.RefreCategoryData(product.SiteID, false);
            }

            _productBLL = ProductBLL.CreateInstance(AppContext.CurrentShop);
        }
        #endregion

        public EbayItemBusinessProduct GetProductViewModel(EbayItemBusinessProduct product)
        {
            try
            {
                IsLoadData = true;

                // Message is set before loading and never cleared afterwards, so it keeps this
                // text after IsLoadData falls back to false.
                Message = Lang.CategoryNotLoadNodeValue;

                _ViewModel = new ProductViewModel();
                _ViewModel.GetProductViewModel(product);

                IsLoadData = false;
                // This overload hands back only the loaded entity, while the seqID overload
                // returns the whole view model.
                return _ViewModel.Product;
            }
            catch
            {
                IsLoadData = false;
                // A bare throw keeps the original stack trace; the flag is reset first so the view
                // does not stay in its loading state.
                throw;
            }
        }

        public ProductViewModel GetProductViewModel(int seqID)
        {
            try
            {
                IsLoadData = true;

                Message = Lang.CategoryNotLoadNodeValue;

                _ViewModel = new ProductViewModel();
                _ViewModel.GetProductViewModel(seqID);

                IsLoadData = false;
                return _ViewModel;
            }
            catch
            {
                IsLoadData = false;
                throw;
            }
        }

        public void RefreCategoryData(Int32 siteID, bool isRefre)
        {
            try
            {
                IsLoadData = true;

                Message = Lang.CategoryNotLoadNodeValue;

                CategoryBLL.RefreCategoryData(siteID, isRefre);
                IsLoadData = false;
            }
            catch
            {
                IsLoadData = false;
                throw;
            }
        }

        public EbayBasicConfig GetLastInput()
        {
            return _productBLL.GetLocalList();
        }

        #region 属性

        public CategoryBLL CategoryBLL
        {
            get
            {
                return _categoryBLL;
            }
            private set
            {
                // Each setter raises PropertyChanged only when the value actually changes, so
                // assigning the same value twice notifies once.
                if (this._categoryBLL != value)
                {
                    this._categoryBLL = value;
                    OnPropertyChanged("CategoryBLL");
                }
            }
        }

        /// <summary>
        /// 是否加载数据
        /// </summary>
        public bool IsLoadData
        {
            get { return _isLoadData; }
            set
            {
                if (this._isLoadData != value)
                {
                    this._isLoadData = value;
                    OnPropertyChanged("IsLoadData");
                }
            }
        }

        /// <summary>
        /// 加载提示信息
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        #endregion

        /// <summary>
        /// Handlers are stored in a private delegate field, so OnPropertyChanged invokes that field
        /// rather than the event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null and nothing is raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
