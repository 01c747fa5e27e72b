/*
 * Holds the product-identification settings of an eBay listing for data binding. These are brand
 * and MPN, barcodes (EAN, GTIN, ISBN, UPC), provider product ids and detail URLs, the stock-photo
 * URL, and the flags that govern matching, prefilling and stock-photo use. Every property raises
 * PropertyChanged with its own name when set to a different value. The class only stores these
 * values and performs no checks or lookups of its own.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayProductListingDetails : INotifyPropertyChanged
    {
        /// <summary>
        /// Explicit backing field so that NonSerialized applies; formatters that honor the
        /// attribute leave the subscribers out.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged = null;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        /// <summary>
        /// Raises PropertyChanged for the given name and does nothing while no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _brand;
        /// <summary>
        /// 品牌
        /// </summary>
        public string Brand
        {
            get { return _brand; }
            set
            {
                // String setters compare by value and case, so "abc" to "ABC" raises the event,
                // and so does null to "".
                if (_brand != value)
                {
                    _brand = value;
                    // The literal passed must equal the property name exactly, or listeners keyed
                    // on Brand will not see the change.
                    OnPropertyChanged("Brand");
                }
            }
        }

        private string _mPN;

        /// <summary>
        /// 制造商产品编号
        /// </summary>
        public string MPN
        {
            get { return _mPN; }
            set
            {
                if (_mPN != value)
                {
                    _mPN = value;
                    OnPropertyChanged("MPN");
                }
            }
        }
        private string[] _copyright;

        /// <summary>
        /// 产品版权
        /// </summary>
        public string[] Copyright
        {
            get { return _copyright; }
            set
            {
                // The array compares by reference: a new array with the same elements still raises
                // the event, while editing elements in place raises nothing.
                if (_copyright != value)
                {
                    _copyright = value;
                    OnPropertyChanged("Copyright");
                }
            }
        }

        private string _detailsURL;

        /// <summary>
        /// 与产品相关的产品提供商的地址信息
        /// </summary>
        public string DetailsURL
        {
            get { return _detailsURL; }
            set
            {
                if (_detailsURL != value)
                {
                    _detailsURL = value;
                    OnPropertyChanged("DetailsURL");
                }
            }
        }

        private string _eAN;

        /// <summary>
        /// 产品的国际条形码
        /// </summary>
        public string EAN
        {
            get { return _eAN; }
            set
            {
                // Barcode strings are stored exactly as given, with no length or digit check in
                // this class.
                if (_eAN != value)
                {
                    _eAN = value;
                    OnPropertyChanged("EAN");
                }
            }
        }


        private string _gTIN;

        /// <summary>
        /// 产品的全球贸易项目代码
        /// </summary>
        public string GTIN
        {
            get { return _gTIN; }
            set
            {
                if (_gTIN != value)
                {
                    _gTIN = value;
                    OnPropertyChanged("GTIN");
                }
            }
        }

        private bool _includePrefilledItemInformation;

        /// <summary>
        /// 指示是否预填Item详细信息
        /// </summary>
        public bool IncludePrefilledItemInformation
        {
            get { return _includePrefilledItemInformation; }
            set
            {
                // Booleans start false, so setting false before any true raises nothing.
                if (_includePrefilledItemInformation != value)
                {
                    _includePrefilledItemInformation = value;
                    OnPropertyChanged("IncludePrefilledItemInformation");
                }
            }
        }

        private bool _includeStockPhotoURL;

        /// <summary>
        /// 返回的信息是否包括eBay存储的产品图片URL
        /// </summary>
        public bool IncludeStockPhotoURL
        {
            get { return _includeStockPhotoURL; }
            set
            {
                if (_includeStockPhotoURL != value)
                {
                    _includeStockPhotoURL = value;
                    OnPropertyChanged("IncludeStockPhotoURL");
                }
            }
        }

        private string _iSBN;

        /// <summary>
        /// 图书行业的国际标准书号
        /// </summary>
        public string ISBN
        {
            get { return _iSBN; }
            set
            {
                if (_iSBN != value)
                {
                    _iSBN = value;
                    OnPropertyChanged("ISBN");
                }
            }
        }

        private bool _listIfNoProduct;

        /// <summary>
        /// 指示在未找到匹配的已注册产品时是否继续刊登
        /// </summary>
        public bool ListIfNoProduct
        {
            get { return _listIfNoProduct; }
            set
            {
                // The matching flags ListIfNoProduct, UseFirstProduct and
                // ReturnSearchResultOnDuplicates are independent setters, and no combination of
                // them is checked here.
                if (_listIfNoProduct != value)
                {
                    _listIfNoProduct = value;
                    OnPropertyChanged("ListIfNoProduct");
                }
            }
        }

        private string _productDetailsURL;

        /// <summary>
        /// 产品详细信息的地址
        /// </summary>
        public string ProductDetailsURL
        {
            get { return _productDetailsURL; }
            set
            {
                if (_productDetailsURL != value)
                {
                    _productDetailsURL = value;
                    OnPropertyChanged("ProductDetailsURL");
                }
            }
        }

        private string _productID;

        /// <summary>
        /// 标识可获得已注册产品信息的产品提供者上的产品标识符
        /// </summary>
        public string ProductID
        {
            get { return _productID; }
            set
            {
                if (_productID != value)
                {
                    _productID = value;
                    OnPropertyChanged("ProductID");
                }
            }
        }


        private string _productReferenceID;

        /// <summary>
        /// 与productID字段关联，标识可获得已注册产品信息的产品提供者上的产品标识符
        /// </summary>
        public string ProductReferenceID
        {
            get { return _productReferenceID; }
            set
            {
                if (_productReferenceID != value)
                {
                    // Kept separate from ProductID: setting one neither changes nor raises a
                    // notification for the other.
                    _productReferenceID = value;
                    OnPropertyChanged("ProductReferenceID");
                }
            }
        }

        private bool _returnSearchResultOnDuplicates;

        /// <summary>
        /// 如果发现试图进入的产品被发现是重复的，是否返回搜索结果
        /// </summary>
        public bool ReturnSearchResultOnDuplicates
        {
            get { return _returnSearchResultOnDuplicates; }
            set
            {
                if (_returnSearchResultOnDuplicates != value)
                {
                    _returnSearchResultOnDuplicates = value;
                    OnPropertyChanged("ReturnSearchResultOnDuplicates");
                }
            }
        }

        private string _stockPhotoURL;

        /// <summary>
        /// 已注册产品的产品图片的URL
        /// </summary>
        public string StockPhotoURL
        {
            get { return _stockPhotoURL; }
            set
            {
                // This URL is independent of IncludeStockPhotoURL and UseStockPhotoURLAsGallery;
                // setting either flag neither fills nor clears it.
                if (_stockPhotoURL != value)
                {
                    _stockPhotoURL = value;
                    OnPropertyChanged("StockPhotoURL");
                }
            }
        }

        private string _uPC;

        /// <summary>
        /// 北美国际产品的代码。
        /// </summary>
        public string UPC
        {
            get { return _uPC; }
            set
            {
                if (_uPC != value)
                {
                    _uPC = value;
                    OnPropertyChanged("UPC");
                }
            }
        }

        private bool _useFirstProduct;

        /// <summary>
        /// 如果找到匹配的多个产品，是否使用第一个产品
        /// </summary>
        public bool UseFirstProduct
        {
            get { return _useFirstProduct; }
            set
            {
                if (_useFirstProduct != value)
                {
                    _useFirstProduct = value;
                    OnPropertyChanged("UseFirstProduct");
                }
            }
        }

        private bool _useStockPhotoURLAsGallery;

        /// <summary>
        /// 是否使用产品图片作为橱窗图片
        /// </summary>
        public bool UseStockPhotoURLAsGallery
        {
            get { return _useStockPhotoURLAsGallery; }
            set
            {
                if (_useStockPhotoURLAsGallery != value)
                {
                    _useStockPhotoURLAsGallery = value;
                    OnPropertyChanged("UseStockPhotoURLAsGallery");
                }
            }
        }
    }
}
