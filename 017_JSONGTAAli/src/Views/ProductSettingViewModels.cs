/*
 * Holds the product settings of one Ali shop for binding: the constructor copies eight values from
 * the shop's AliShopSetting into notifying properties and reads the all-shops flag from
 * AliSetting.Current. Save sends the edited values either to every associated Ali shop or only to
 * the model's own shop through Update, then stores the flag. Update writes the properties onto a
 * shop's setting and persists it through AccountBLL, throwing on failure so Save can show the
 * message.
 */
using System.ComponentModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using System;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 产品 商品设置
    /// </summary>
    public class ProductSettingViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged, excluded from binary serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Does nothing without subscribers; setters call it only when a value changes.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private AliShopSetting _shopSetting;
        public AliShopSetting ShopSetting
        {
            get { return _shopSetting; }
            set
            {
                if (_shopSetting != value)
                {
                    _shopSetting = value;
                    OnPropertyChanged("ShopSetting");
                }
            }
        }

        /// <summary>
        /// When true, Save applies these values to all associated Ali shops; stored globally as
        /// AliSetting.Current.AllShopForProduct.
        /// </summary>
        private bool _allShopProductSettingConsistent;
        public bool AllShopProductSettingConsistent
        {
            get { return _allShopProductSettingConsistent; }
            set
            {
                if(_allShopProductSettingConsistent != value)
                {
                    _allShopProductSettingConsistent = value;
                    OnPropertyChanged("AllShopProductSettingConsistent");
                }
            }
        }

        private bool _publishSynchronization;
        public bool PublishSynchronization
        {
            get { return _publishSynchronization; }
            set
            {
                if (_publishSynchronization != value)
                {
                    _publishSynchronization = value;
                    OnPropertyChanged("PublishSynchronization");
                }
            }
        }

        private bool _autoRepeatProduct;
        public bool AutoRepeatProduct
        {
            get { return _autoRepeatProduct; }
            set { if (_autoRepeatProduct != value)
                {
                    _autoRepeatProduct = value;
                    OnPropertyChanged("AutoRepeatProduct");
                }
            }
        }

        private bool _autoSyncProduct;
        public bool AutoSyncProduct
        {
            get { return _autoSyncProduct; }
            set
            {
                if (_autoSyncProduct != value)
                {
                    _autoSyncProduct = value;
                    OnPropertyChanged("AutoSyncProduct");
                }
            }
        }

        private bool _isSelectGroup;
        public bool IsSelectGroup
        {
            get { return _isSelectGroup; }
            set { if (_isSelectGroup != value) { _isSelectGroup = value; OnPropertyChanged("IsSelectGroup"); } }
        }


        private ProductPictureSize _pictureSize;
        public ProductPictureSize PictureSize
        {
            get { return _pictureSize; }
            set
            {
                if (_pictureSize != value)
                {
                    _pictureSize = value;
                    OnPropertyChanged("PictureSize");
                }
            }
        }

        private bool _isMinPrice;
        public bool IsMinPrice
        {
            get { return _isMinPrice; }
            set
            {
                if (_isMinPrice != value)
                {
                    _isMinPrice = value;
                    OnPropertyChanged("IsMinPrice");
                }
            }
        }

        /// <summary>
        /// Kept as text exactly as entered; IsMinPrice is a separate switch, and both are stored as
        /// they are with no parsing here.
        /// </summary>
        private string _minPrice;
        public string MinPrice
        {
            get { return _minPrice; }
            set
            {
                if (_minPrice != value)
                {
                    _minPrice = value;
                    OnPropertyChanged("MinPrice");
                }
            }
        }

        private bool _isAutoRemoveTort;
        /// <summary>
        /// 保存时，自动去除侵权词
        /// </summary>
        public bool IsAutoRemoveTort
        {
            get { return _isAutoRemoveTort; }
            set
            {
                if (_isAutoRemoveTort != value)
                {
                    _isAutoRemoveTort = value;
                    OnPropertyChanged("IsAutoRemoveTort");
                }
            }
        }

        /// <summary>
        /// The shop the dialog was opened for; the code-behind also passes it to the banned word
        /// and tort windows.
        /// </summary>
        public OnlineShop Shop { get; set; }
        /// <summary>
        /// 产品 商品设置
        /// </summary>
        public ProductSettingViewModels(OnlineShop _shop)
        {
            Shop = _shop;
            // The as cast keeps the same reference, so ShopSetting is the shop's live setting; a
            // setting of another type makes it null and the reads below throw. Values are copied
            // into the properties, so edits through them do not touch the setting until Update.
            ShopSetting = _shop.Setting as AliShopSetting;
            IsAutoRemoveTort = ShopSetting.IsAutoRemoveTort;
            AutoSyncProduct = ShopSetting.AutoSyncProduct;
            AutoRepeatProduct = ShopSetting.AutoRepeatProduct;
            IsSelectGroup = ShopSetting.IsSelectGroup;
            PublishSynchronization = ShopSetting.PublishSynchronization;
            PictureSize = ShopSetting.PictureSize;
            MinPrice = ShopSetting.MinPrice;
            IsMinPrice = ShopSetting.IsMinPrice;
            // Read from AliSetting.Current, so its last saved state applies to whichever shop
            // opens the dialog.
            this.AllShopProductSettingConsistent = AliSetting.Current.AllShopForProduct;
        }


        /// <summary>
        /// Exceptions from Update are caught and shown. In the all-shops loop a failure stops at
        /// that shop after earlier ones were saved, leaving AllShopForProduct unwritten.
        /// </summary>
        public void Save()
        {
            try
            {
                if (AllShopProductSettingConsistent)
                {
                    foreach (var shop in AppContext.AssociatedShops)
                    {
                        // Non-Ali associated shops are skipped.
                        if (shop.ShopType == ShopType.Ali)
                        {
                            Update(shop);
                        }
                    }
                }
                else
                {
                    Update(Shop);
                }
                AliSetting.Current.AllShopForProduct = AllShopProductSettingConsistent;
                AliSetting.Current.Save();    
            }
            catch(Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }

        }

        /// <summary>
        /// Direct cast, so a setting that is not an AliShopSetting throws InvalidCastException.
        /// </summary>
        public void Update(OnlineShop shop)
        {
            AliShopSetting shopSetting = (AliShopSetting)shop.Setting;
            // Values are copied for every shop under the all-shops flag, otherwise only for Shop;
            // any other shop is persisted with its setting as it was.
            if (AllShopProductSettingConsistent || shop == Shop)
            {
                shopSetting.IsAutoRemoveTort = IsAutoRemoveTort;
                shopSetting.AutoSyncProduct = AutoSyncProduct;
                shopSetting.AutoRepeatProduct = AutoRepeatProduct;
                shopSetting.IsSelectGroup = IsSelectGroup;
                shopSetting.PublishSynchronization = PublishSynchronization;
                shopSetting.PictureSize = PictureSize;
                //设置最低价格
                shopSetting.MinPrice = MinPrice;
                shopSetting.IsMinPrice = IsMinPrice;
            }
            AccountBLL accountBLL = new AccountBLL();
            // The fields are already assigned when this fails; the exception leaves them in memory
            // and reaches Save's catch.
            if (!accountBLL.UpdateShopForSetting(shop, shop.Setting))
            {
                throw new Exception("保存产品设置失败。");
            }
            // Runs once per shop and again in Save.
            AliSetting.Current.Save();    
        }
    }
}
