/*
 * Backs the order settings dialog for one Ali shop. The constructor loads an editable
 * AliShopSetting and a few separate properties from the shop, and the UI binds to them and gets
 * change notifications through PropertyChanged. Save writes the edits either to every associated
 * Ali shop or only to the shop the model was built for, then records that choice in
 * AliSetting.Current. Update does the per-shop work: it copies the edited fields onto that shop's
 * live setting, persists it through AccountBLL, and throws when the store reports failure, which
 * Save turns into a message box.
 */
using System.ComponentModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using System;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 订单设置
    /// </summary>
    public class OrderSettingViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; NonSerialized keeps subscribed handlers out of
        /// binary serialization of the model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Explicit add/remove so handlers are kept in the field above, which OnPropertyChanged
        /// invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// With no subscribers nothing happens. Each setter below calls this only when the value
        /// actually changes, so assigning the same value raises no event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// The editable settings object the dialog binds to; Update reads most of the values it
        /// writes from here rather than from the shop's own setting.
        /// </summary>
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
        /// The default order load range chosen from DateTimeSpan.OrderItems; Update splits it back
        /// into OrderDefaultLoadUnit and OrderDefaultLoadValue.
        /// </summary>
        private DateTimeSpan _orderDefaultReadDate;
        public DateTimeSpan OrderDefaultReadDate
        {
            get { return _orderDefaultReadDate; }
            set
            {
                if (_orderDefaultReadDate != value)
                {
                    _orderDefaultReadDate = value;
                    OnPropertyChanged("OrderDefaultReadDate");
                }
            }
        }

        /// <summary>
        /// Mirrors MergeProduct as a bool; it is mapped on load and mapped back on Update.
        /// </summary>
        private bool _isMergeProduct;
        public bool IsMergeProduct
        {
            get { return _isMergeProduct; }

            set
            {
                if (_isMergeProduct != value)
                {
                    _isMergeProduct = value;
                    OnPropertyChanged("IsMergeProduct");
                }
            }
        }

        /// <summary>
        /// Chooses the Save path: true writes to all associated Ali shops, false only to Shop; it
        /// is also stored in AliSetting.Current.AllShopForOrder.
        /// </summary>
        private bool _allShopOrderSettingConsistent;
        /// <summary>
        /// 多店铺保持一致
        /// </summary>
        public bool AllShopOrderSettingConsistent
        {
            get { return _allShopOrderSettingConsistent; }
            set { if (_allShopOrderSettingConsistent != value)
                {
                    _allShopOrderSettingConsistent = value;
                    OnPropertyChanged("AllShopOrderSettingConsistent");

                }
            }
        }

        /// <summary>
        /// 付款后自动提交订单
        /// </summary>
        private PayAmountSubmit _payAmountSubmitEnum;
        /// <summary>
        /// Held here rather than in ShopSetting; the constructor reads it from the shop's live
        /// setting and Update writes it back.
        /// </summary>
        public PayAmountSubmit PayAmountSubmitEnum
        {
            get { return _payAmountSubmitEnum; }
            set
            {
                if (_payAmountSubmitEnum != value)
                {
                    _payAmountSubmitEnum = value;
                    OnPropertyChanged("PayAmountSubmitEnum");
                }
            }
        }

        /// <summary>
        /// Selected country codes; assigning them also rebuilds CountryText.
        /// </summary>
        private String[] _countryCodes;
        /// <summary>
        /// 可指派发货国家列表
        /// </summary>
        public String[] CountryCodes
        {
            get { return _countryCodes; }
            set
            {
                if (_countryCodes != value)
                {
                    _countryCodes = value;
                    OnPropertyChanged("CountryCodes");
                    // When this check fails, CountryText is cleared.
                    if (CountryCodes.IsEmptyAndGreaterThanZero())
                    {
                        // Names come from CountryCodeBll's list, in that list's order, for each
                        // entry whose Code appears in CountryCodes, joined with "、". With more
                        // than four codes only the first four matching names are shown, e.g. six
                        // codes give four names; codes with no match in the list add nothing.
                        if (CountryCodes.Count() > 4)
                        {
                            CountryText = string.Join("、", CountryCodeBll.EnsureInstance().CountryCodes.Where(o => CountryCodes.Contains(i => i == o.Code)).Take(4).Select(o => o.CnName));
                        }
                        else
                        {
                            CountryText = string.Join("、", CountryCodeBll.EnsureInstance().CountryCodes.Where(o => CountryCodes.Contains(i => i == o.Code)).Select(o => o.CnName));
                        }
                    }
                    else
                    {
                        CountryText = string.Empty;
                    }
                }
            }
        }

        private string _countryText;
        /// <summary>
        /// 可发货国家列表
        /// </summary>
        public string CountryText
        {
            get { return _countryText; }
            set
            {
                if (_countryText != value)
                {
                    _countryText = value;
                    OnPropertyChanged("CountryText");
                }
            }
        }
        /// <summary>
        /// The shop this model was opened for; without the all-shops option Save updates only it.
        /// </summary>
        OnlineShop Shop;
        public OrderSettingViewModels(OnlineShop _shop)
        {
            Shop = _shop;
            // ShopSetting is whatever DeSerialization returns for the Serialization of the shop's
            // setting, and the dialog edits that object; changes reach shop.Setting only when
            // Update copies the fields across.
            ShopSetting = (_shop.Setting as AliShopSetting).DeSerialization((_shop.Setting as AliShopSetting).Serialization()) as AliShopSetting;
            //防止旧版本空值异常，强制设置为按付款时间分割
            if (ShopSetting.SelectedArchiveTime == SeparateOrderTime.Not || ShopSetting.SelectedArchiveTime == SeparateOrderTime.All)
            {
                ShopSetting.SelectedArchiveTime = SeparateOrderTime.Month6;
            }
            // Any MergeProduct value other than MergeProductName reads as false, and Update then
            // saves it back as Nonjoinder.
            IsMergeProduct = ShopSetting.MergeProduct == MergeProductEnum.MergeProductName;
            // Picks the OrderItems entry whose Unit and Value both match the stored defaults; if
            // none match, FirstOrDefault yields the type's default.
            OrderDefaultReadDate = DateTimeSpan.OrderItems.Where(m => m.Unit == ShopSetting.OrderDefaultLoadUnit && m.Value == ShopSetting.OrderDefaultLoadValue).FirstOrDefault();
            // The all-shops flag lives in AliSetting.Current, not in the shop's setting.
            this.AllShopOrderSettingConsistent = AliSetting.Current.AllShopForOrder;

            // PayAmountSubmitEnum and CountryCodes are read from the shop's live setting, not from
            // ShopSetting above. Assigning CountryCodes here also fills CountryText through its
            // setter.
            AliShopSetting tmpSetting = Shop.Setting as AliShopSetting;
            this.PayAmountSubmitEnum = tmpSetting.PayAmountSubmitEnum;
            this.CountryCodes = tmpSetting.CountryCodes;
        }


        /// <summary>
        /// Exceptions, including the one Update throws, are caught here and shown in a message box,
        /// so callers never see them. In the all-shops loop an exception stops at the failing shop:
        /// shops updated before it stay saved, and AllShopForOrder is not written.
        /// </summary>
        public void Save()
        {
            try
            {
                // Only shops with ShopType.Ali are touched; other associated shops are skipped.
                if (AllShopOrderSettingConsistent)
                {
                    foreach (var shop in AppContext.AssociatedShops)
                    {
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
                // Stored after the shop updates, so it is saved only when every Update succeeded.
                AliSetting.Current.AllShopForOrder = AllShopOrderSettingConsistent;
                AliSetting.Current.Save();    
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }

        }

        /// <summary>
        /// Copies the dialog's values onto shop.Setting and persists it; the direct cast throws
        /// InvalidCastException for a setting that is not an AliShopSetting.
        /// </summary>
        public void Update(OnlineShop shop)
        {
            AliShopSetting shopSetting = (AliShopSetting)shop.Setting;
            // The copy runs for every shop when the all-shops flag is on, otherwise only for Shop;
            // any other shop passed in is still persisted with its setting as it was.
            if (AllShopOrderSettingConsistent||shop ==Shop)
            {
                shopSetting.OrderDefaultLoadUnit = OrderDefaultReadDate.Unit;
                shopSetting.OrderDefaultLoadValue = OrderDefaultReadDate.Value;
                shopSetting.OrderPictureSize = ShopSetting.OrderPictureSize;
                shopSetting.OrderProductImgSize = ShopSetting.OrderProductImgSize;
                shopSetting.OrderSortFiled = ShopSetting.OrderSortFiled;
                shopSetting.IsSearchOnlineOrder = ShopSetting.IsSearchOnlineOrder;
                shopSetting.OfWordcquireData = ShopSetting.OfWordcquireData;
                shopSetting.CallAndPhoneSetting = ShopSetting.CallAndPhoneSetting;
                // Reverse of the constructor's mapping: true gives MergeProductName, false gives
                // Nonjoinder.
                shopSetting.MergeProduct = IsMergeProduct ? MergeProductEnum.MergeProductName : MergeProductEnum.Nonjoinder;
                shopSetting.InfringementOfWord = ShopSetting.InfringementOfWord;
                shopSetting.ProductSourceViewSetting = ShopSetting.ProductSourceViewSetting;
                shopSetting.AutoPrintMarkForm = ShopSetting.AutoPrintMarkForm;
                shopSetting.AutoQuickLogisticMessage = ShopSetting.AutoQuickLogisticMessage;
                shopSetting.IncludeRiskControlForWaitSend = ShopSetting.IncludeRiskControlForWaitSend;
                shopSetting.IsVisibilitySalesReturnForWaitSend = ShopSetting.IsVisibilitySalesReturnForWaitSend;
                shopSetting.IsVisibilityVirtualDeliver = ShopSetting.IsVisibilityVirtualDeliver;
                shopSetting.LogisticsType = ShopSetting.LogisticsType;
                shopSetting.SelectedArchiveTime = ShopSetting.SelectedArchiveTime;
                shopSetting.WarnningFate = ShopSetting.WarnningFate;
                //分单自定义
                shopSetting.IsWarnning = ShopSetting.IsWarnning;
                shopSetting.IsSelectGroup = ShopSetting.IsSelectGroup;
                shopSetting.IsAbnormalNameMark = ShopSetting.IsAbnormalNameMark;
                shopSetting.IsZipAbnormalMark = ShopSetting.IsZipAbnormalMark;
                shopSetting.IsMergeableMark = ShopSetting.IsMergeableMark;
                shopSetting.IsAddressMark = ShopSetting.IsAddressMark;
                shopSetting.IsFilterWarehouse = ShopSetting.IsFilterWarehouse;
                shopSetting.IsOpenWarehouse = ShopSetting.IsOpenWarehouse;
                shopSetting.IsPayAmountSubmit = ShopSetting.IsPayAmountSubmit;
                shopSetting.IsSyncOrder = ShopSetting.IsSyncOrder;
                shopSetting.DownloadOrderSetting = ShopSetting.DownloadOrderSetting;
                shopSetting.IsVisibilityFreezeForWaitSend = ShopSetting.IsVisibilityFreezeForWaitSend;
                // These two come from the model's own properties, matching where the constructor
                // loaded them from.
                shopSetting.PayAmountSubmitEnum = PayAmountSubmitEnum;
                shopSetting.CountryCodes = CountryCodes;
                shopSetting.AutoMerge = ShopSetting.AutoMerge;
            }
            AccountBLL accountBLL = new AccountBLL();
            // A false result becomes an exception so Save can report it; the fields above are
            // already assigned on shop.Setting by then.
            if (!accountBLL.UpdateShopForSetting(shop, shop.Setting))
            {
                throw new Exception("保存产品设置失败。");
            }
            // AliSetting.Current is saved after each shop and again by Save at the end.
            AliSetting.Current.Save();    
        }
    }
}
