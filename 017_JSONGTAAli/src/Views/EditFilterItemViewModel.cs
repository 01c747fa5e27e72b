/*
 * This view model edits one order filter condition in a dialog. The constructor turns an
 * OrderFilterItem into a typed model (FilterItem) through OrderFilterItemHelper and records the
 * field kind in FilterType. SetValue then copies that model's stored strings into the bindable
 * properties that this kind uses. Bound views edit those properties, and GetValue writes them back
 * into the same FilterItem object, turning selections into string lists, or null when nothing is
 * chosen. Each setter raises PropertyChanged only when the new value differs, and IDataErrorInfo
 * checks only the MinValue/MaxValue pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.Ali.Entity.FilterType;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using ConditionKind = JSON.GTA.API.Contract.FilterConditionKinds;

namespace JSON.GTA.Ali.Views
{
    public class EditFilterItemViewModel:INotifyPropertyChanged,IDataErrorInfo
    {
        /// <summary>
        /// Backing delegate for the explicit event accessors below; the NonSerialized mark keeps
        /// subscribers out of the object's state for any formatter that honors that attribute.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Custom add/remove accessors store handlers in _propertyChanged with Delegate.Combine and
        /// Delegate.Remove, so OnPropertyChanged must read that field rather than the event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
            _propertyChanged = (PropertyChangedEventHandler) Delegate.Combine(_propertyChanged, value);
            }
            remove
            {
                _propertyChanged = (PropertyChangedEventHandler) Delegate.Remove(_propertyChanged, value);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first so the null check and the call use the same
            // delegate even if a subscriber is removed in between.
            var handler = _propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The order matters here: FilterType and FilterItem must both be assigned before SetValue,
        /// because SetValue switches on FilterType and casts FilterItem to the model type that the
        /// case expects.
        /// </summary>
        public EditFilterItemViewModel(OrderFilterItem filterItem)
        {
            // The default condition is "contains"; SetValue replaces it only for kinds whose
            // stored data is non-empty, so a new or empty filter opens with this default.
            SelectFilterCondition = ConditionKind.包含;
            FilterType = filterItem.FilterField;
            FilterItem = OrderFilterItemHelper.OrderFilterItemConverter(filterItem);
            SetValue();
        }

        /// <summary>
        /// Holds the typed model whose concrete class depends on FilterType (StringArrayModel,
        /// ContainsModel, IntervalModel or IntervalMaxModel); both SetValue and GetValue cast it
        /// with "as" and dereference the result, so the model must match the case for its kind.
        /// </summary>
        private IOrderFilterType _filterItem;
        public IOrderFilterType FilterItem
        {
            get { return _filterItem; }
            set
            {
                if (_filterItem != value)
                {
                    _filterItem = value;
                    OnPropertyChanged("FilterItem");
                }
            }
        }

        private FilterFieldEnum _filterType;
        public FilterFieldEnum FilterType
        {
            get { return _filterType; }
            set
            {
                if (_filterType != value)
                {
                    _filterType = value;
                    OnPropertyChanged("FilterType");
                }
            }
        }

        /// <summary>
        /// Selected shops for the Shop kind; SetValue fills it with a lazy query over
        /// AppContext.AssociatedShops, and GetValue casts each entry back to OnlineShop to read its
        /// ShopId.
        /// </summary>
        private IEnumerable _selectShops;
        public IEnumerable SelectShops
        {
            get { return _selectShops; }
            set
            {
                if (_selectShops != value)
                {
                    _selectShops = value;
                    OnPropertyChanged("SelectShops");
                }
            }
        }

        /// <summary>
        /// The contains / not-contains choice shared by every list-based kind; GetValue turns it
        /// into the model's IsContains flag, which is true only when this equals 包含.
        /// </summary>
        private FilterConditionKinds _selectFilterCondition;
        public FilterConditionKinds SelectFilterCondition
        {
            get { return _selectFilterCondition; }
            set
            {
                if (_selectFilterCondition != value)
                {
                    _selectFilterCondition = value;
                    OnPropertyChanged("SelectFilterCondition");
                }
            }
        }

        /// <summary>
        /// Free list of strings for the text and time kinds; SetValue always replaces it with a
        /// fresh collection for those kinds, so GetValue can call Any() on it without a null check.
        /// </summary>
        private ObservableCollection<string> _multiSelectListByString;
        public ObservableCollection<string> MultiSelectListByString
        {
            get { return _multiSelectListByString; }
            set
            {
                if (_multiSelectListByString != value)
                {
                    _multiSelectListByString = value;
                    OnPropertyChanged("MultiSelectListByString");
                }
            }
        }

        private LogisticsState[] _logisticsStatus;
        public LogisticsState[] LogisticsStatus
        {
            get { return _logisticsStatus; }
            set
            {
                if (_logisticsStatus != value)
                {
                    _logisticsStatus = value;
                    OnPropertyChanged("LogisticsStatus");
                }
            }
        }

        /// <summary>
        /// Lower bound kept as text so the input box can be blank; a stored bound of zero is never
        /// copied in, so zero and blank look the same in the view.
        /// </summary>
        private string _minValue;
        public string MinValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    // Both names are raised on each change because the indexer validates MinValue
                    // against MaxValue; notifying both makes a data-error binding re-read the
                    // message for the two fields together.
                    _minValue = value;
                    OnPropertyChanged("MaxValue");
                    OnPropertyChanged("MinValue");
                }
            }
        }

        /// <summary>
        /// Upper bound as text; like MinValue it also raises both names, so clearing or changing
        /// one bound re-runs validation on the other.
        /// </summary>
        private string _maxValue;
        public string MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    OnPropertyChanged("MaxValue");
                    OnPropertyChanged("MinValue");
                }
            }
        }

        /// <summary>
        /// Parsed product-property entries for the ProductPropertyItem kind; only SetValue creates
        /// this collection, because the setter is private.
        /// </summary>
        private ObservableCollection<OrderProductPropertyCollection> _productPropertyList;

        public ObservableCollection<OrderProductPropertyCollection> ProductPropertyList
        {
            get { return _productPropertyList; }
            private set
            {
                if (_productPropertyList != value)
                {
                    _productPropertyList = value;
                    OnPropertyChanged("ProductPropertyList");
                }
            }
        }

        /// <summary>
        /// Member marks chosen for the OrderMarker kind; they are matched and stored by SeqId, and
        /// only SetValue assigns the collection.
        /// </summary>
        private ObservableCollection<MemberMark> _markList;

        public ObservableCollection<MemberMark> MarkList
        {
            get { return _markList; }
            private set
            {
                if (_markList != value)
                {
                    _markList = value;
                    OnPropertyChanged("MarkList");
                }
            }
        }

        /// <summary>
        /// Logistics entries for both the LogisticsWay and LogisticsCompany kinds; both kinds read
        /// from the same AllLogisticses list and store SeqId strings.
        /// </summary>
        private ObservableCollection<MemberAliLogisticsWay> _selectLogistics;
        public ObservableCollection<MemberAliLogisticsWay> SelectLogistics 
        {
            get { return _selectLogistics; }
            set
            {
                if (_selectLogistics != value)
                {
                    _selectLogistics = value;
                    OnPropertyChanged("SelectLogistics");
                }
            }
        }

        /// <summary>
        /// Selected order states; SetValue assigns an AliOrderState array parsed from stored names,
        /// and GetValue writes each item's ToString(), which for an enum is its name, so the two
        /// sides round-trip.
        /// </summary>
        private IEnumerable _orderStatus;
        public IEnumerable OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                if (_orderStatus != value)
                {
                    _orderStatus = value;
                    OnPropertyChanged("OrderStatus");
                }
            }
        }

        /// <summary>
        /// Selected commodity traits; its items come from the fixed CommodityCharacteristics labels
        /// and are saved as those same strings.
        /// </summary>
        private IEnumerable _selectCommodityCharacteristics;
        public IEnumerable SelectCommodityCharacteristics
        {
            get { return _selectCommodityCharacteristics; }
            set
            {
                if (_selectCommodityCharacteristics != value)
                {
                    _selectCommodityCharacteristics = value;
                    OnPropertyChanged("SelectCommodityCharacteristics");
                }
            }
        }

        /// <summary>
        /// Selected logistics states, stored by enum name and parsed back with Enum.Parse in
        /// SetValue.
        /// </summary>
        private IEnumerable _selectLogisticsStatus;
        public IEnumerable SelectLogisticsStatus
        {
            get { return _selectLogisticsStatus; }
            set
            {
                if (_selectLogisticsStatus != value)
                {
                    _selectLogisticsStatus = value;
                    OnPropertyChanged("SelectLogisticsStatus");
                }
            }
        }

        /// <summary>
        /// Every LogisticsState value, rebuilt as a new array on each read to serve as the list of
        /// options.
        /// </summary>
        public LogisticsState[] LogisticsStates
        {
            get { return Enum.GetValues(typeof(LogisticsState)).Cast<LogisticsState>().ToArray(); }
        }

        /// <summary>
        /// A fixed option list, rebuilt on each read; the stored filter keeps these exact labels,
        /// so editing a label would stop older stored values from matching.
        /// </summary>
        public string[] CommodityCharacteristics
        {
            get { return new string[] {"含电池", "纯电池", "化妆品(非液体)", "易碎品"}; }
        }

        /// <summary>
        /// The chosen digit rule for the IsConditionNumber kind; it is null when unset, and
        /// GetValue then stores null Datas instead of a one-item list.
        /// </summary>
        private int? _isConditionNumber;

        public int? IsConditionNumber
        {
            get { return _isConditionNumber; }
            set
            {
                if (_isConditionNumber != value)
                {
                    _isConditionNumber = value;
                    OnPropertyChanged("IsConditionNumber");
                }
            }
        }

        /// <summary>
        /// Every value of the ConditionKind alias, offered as the choices for
        /// SelectFilterCondition.
        /// </summary>
        public Array FilterConditionKinds
        {
            get { return Enum.GetValues(typeof (ConditionKind)); }
        }

        /// <summary>
        /// A tri-state choice: null means no choice and makes GetValue clear the stored data, while
        /// true or false is saved as "True" or "False" by bool.ToString().
        /// </summary>
        private bool? _isAePlusOrder;
        public bool? IsAePlusOrder
        {
            get { return _isAePlusOrder; }
            set
            {
                if (_isAePlusOrder != value)
                {
                    _isAePlusOrder = value;
                    OnPropertyChanged("IsAePlusOrder");
                }
            }
        }

        private bool? _isBlackList;
        public bool? IsBlackList
        {
            get { return _isBlackList; }
            set
            {
                if (_isBlackList != value)
                {
                    _isBlackList = value;
                    OnPropertyChanged("IsBlackList");
                }
            }
        }

        /// <summary>
        /// A hand-picked set of eleven AliOrderState values in display order, rather than every
        /// enum value; a state left out here cannot be chosen in the view, but SetValue still
        /// parses it from stored data.
        /// </summary>
        public AliOrderState[] AliOrderStatus
        {
            get
            {
                return new[] {AliOrderState.WaitBuyerPay, AliOrderState.WaitSellerSend, AliOrderState.WaitBuyerReceive, AliOrderState.Success,AliOrderState.RiskControl,AliOrderState.WaitSellerReceiveRefund,AliOrderState.WaitBuyerConfirmGoods,AliOrderState.Finish,AliOrderState.Cancel,AliOrderState.SellerRefuseRefund,AliOrderState.PaiedPending};
            }
        }

        /// <summary>
        /// The values "1", "2" and "3" line up with the integers saved for IsConditionNumber:
        /// stored "3" becomes 3 in SetValue, and GetValue writes 3 back as "3".
        /// </summary>
        public Dictionary<string, string> IsContainsNumberSelects
        {
            get { return new Dictionary<string, string> {{"包含数字", "1"}, {"不包含数字", "2"}, {"首字母为数字", "3"}}; }
        }

        /// <summary>
        /// Each label maps to the bool that GetValue saves, through IsAePlusOrder, as "True" or
        /// "False".
        /// </summary>
        public Dictionary<string, bool> IsAEPlusOrderSelects
        {
            get { return new Dictionary<string, bool> {{"AEPlus订单", true}, {"非AEPlus订单", false}}; }
        }

        /// <summary>
        /// A yes/no choice for IsBlackList; the bool is saved in the same single-string form as
        /// IsAePlusOrder.
        /// </summary>
        public Dictionary<string, bool> BlackListSelects
        {
            get { return new Dictionary<string, bool> { { "是", true }, { "否", false } }; }
        }

        /// <summary>
        /// Selected send-goods operators; they are saved by enum name and parsed back with
        /// Enum.Parse into SendGoodsOperator values.
        /// </summary>
        private IEnumerable _sendGoodsOperators;
        public IEnumerable SendGoodsOperators
        {
            get { return _sendGoodsOperators; }
            set
            {
                if (_sendGoodsOperators != value)
                {
                    _sendGoodsOperators = value;
                    OnPropertyChanged("SendGoodsOperators");
                }
            }
        }

        /// <summary>
        /// Countries chosen for the Country kind, matched to stored data by CountryCode.Code;
        /// SetValue always creates this collection so GetValue can test it with Any().
        /// </summary>
        private ObservableCollection<CountryCode> _filterCountries;
        public ObservableCollection<CountryCode> FilterCountries
        {
            get { return _filterCountries; }
            set
            {
                if (_filterCountries != value)
                {
                    _filterCountries = value;
                    OnPropertyChanged("FilterCountries");
                }
            }
        }

        /// <summary>
        /// Offers only displayed, authorized shops of the Ali type; the query is lazy and re-runs
        /// on each enumeration, while SetValue picks stored shops from the unfiltered
        /// AssociatedShops.
        /// </summary>
        public IEnumerable<OnlineShop> OnlineShops
        {
            get { return AppContext.AssociatedShops.Where(s => s.IsDisplay && s.ShopType==ShopType.Ali && s.Authrized); }
        } 

        //核心方法，将结构数据值赋于界面
        private void SetValue()
        {
            // Each case casts FilterItem to the model for its kind and, for most kinds, returns
            // early when Datas is null or empty, leaving the UI properties at their defaults and
            // the condition at "contains".
            switch (FilterType)
            {
                // Stored Datas are shop ids as strings, so a shop matches when ShopId.ToString()
                // equals one of them; ids with no matching shop are simply left out.
                case FilterFieldEnum.Shop:
                    var shopMode = FilterItem as StringArrayModel;
                    if (shopMode.Datas == null || !shopMode.Datas.Any())
                    {
                        break;
                    }
                    // This assigns a deferred Where query, so its result is worked out each time
                    // the selection is enumerated instead of being copied at this point.
                    SelectShops =
                        AppContext.AssociatedShops.Where(s => shopMode.Datas.Contains(s.ShopId.ToString()));
                    break;
                case FilterFieldEnum.Country:
                    var countryMode = FilterItem as ContainsModel;
                    // The collection is created before the empty check so that GetValue always
                    // finds a non-null list, even for a filter with no stored countries.
                    FilterCountries = new ObservableCollection<CountryCode>();
                    if (countryMode.Datas == null || !countryMode.Datas.Any())
                    {
                        break;
                    }
                    SelectFilterCondition = countryMode.IsContains ? ConditionKind.包含 : ConditionKind.不包含;
                    // Codes with no entry in CountryCodeBll's list are dropped without error, and
                    // the next GetValue saves only the codes that matched.
                    FilterCountries.AddRangeForThread(CountryCodeBll.EnsureInstance().CountryCodes.Where(s => countryMode.Datas.Contains(s.Code)));
                    break;
                // Freight uses IntervalMaxModel, and zero means "no bound": a stored minimum of 0
                // and maximum of 50 leave MinValue null and set MaxValue to "50". The break inside
                // the braces ends the whole switch case.
                case FilterFieldEnum.Freight:
                    {
                        var freight = FilterItem as IntervalMaxModel;
                        if (freight.MinValue!=0)
                        {
                            MinValue = freight.MinValue.ToString();
                        }
                        if (freight.MaxValue == 0)
                            break;
                        MaxValue = freight.MaxValue.ToString();
                    }
                    break;
                // These five kinds share IntervalModel and follow the same zero-means-unset rule
                // as Freight; the inner break skips MaxValue when it is 0.
                case FilterFieldEnum.CarriageSettled:
                case FilterFieldEnum.OrderAmount:
                case FilterFieldEnum.ProductCost:
                case FilterFieldEnum.GrossProfits:
                case FilterFieldEnum.GapPrice: {
                    var intervalMode = FilterItem as IntervalModel;
                        if (intervalMode.MinValue != 0)
                        {
                            MinValue = intervalMode.MinValue.ToString();
                        }
                        if (intervalMode.MaxValue == 0)
                            break;
                        MaxValue = intervalMode.MaxValue.ToString();
                     }
                    break;
                // Stored names are parsed with Enum.Parse, which throws ArgumentException for any
                // name that is not an AliOrderState member.
                case FilterFieldEnum.OrderStatus:
                    var orderMode = FilterItem as ContainsModel;
                    if (orderMode.Datas == null || !orderMode.Datas.Any())
                    {
                        break;
                    }
                    SelectFilterCondition = orderMode.IsContains ? ConditionKind.包含 : ConditionKind.不包含;
                    // The parsed states become an array in stored order; the condition is restored
                    // from IsContains before the selection is set.
                    OrderStatus =
                        orderMode.Datas.Select(s => (AliOrderState) Enum.Parse(typeof (AliOrderState), s)).ToArray();
                    break;
                // Same shape as OrderStatus, but parsing into SendGoodsOperator values.
                case FilterFieldEnum.SendGoodsOperator:
                    var sendGoodsOperatorItem = FilterItem as ContainsModel;
                    if (sendGoodsOperatorItem.Datas == null || !sendGoodsOperatorItem.Datas.Any())
                    {
                        break;
                    }
                    SelectFilterCondition = sendGoodsOperatorItem.IsContains ? ConditionKind.包含 : ConditionKind.不包含;
                    SendGoodsOperators =
                        sendGoodsOperatorItem.Datas.Select(s => (SendGoodsOperator) Enum.Parse(typeof (SendGoodsOperator), s)).ToArray();
                    break;
                // These kinds keep plain strings, so the stored Datas are copied into the list
                // unchanged, in order and with any duplicates.
                case FilterFieldEnum.BuyerName:
                case FilterFieldEnum.OrderStatusChangeTime:
                case FilterFieldEnum.OrderGenerationTime:
                case FilterFieldEnum.PaymentTime:
                case FilterFieldEnum.PlatformOrderNumber:
                case FilterFieldEnum.SKU:
                case FilterFieldEnum.MarkerName:
                case FilterFieldEnum.ProductProerties:
                case FilterFieldEnum.ProductTitle:
                    var containModel = FilterItem as ContainsModel;
                    // A fresh list is created even when there is no data, which GetValue relies on
                    // when it checks MultiSelectListByString.Any().
                    MultiSelectListByString = new ObservableCollection<string>();
                    if (containModel.Datas == null || !containModel.Datas.Any())
                    {
                        break;
                    }
                    SelectFilterCondition = containModel.IsContains ? ConditionKind.包含 : ConditionKind.不包含;
                    MultiSelectListByString.AddRangeForThread(containModel.Datas);
                    break;
                // Each stored string is parsed by OrderProductPropertyCollection.TryCreate; an
                // entry that does not parse is skipped, so it is missing from the list that the
                // next GetValue saves.
                case FilterFieldEnum.ProductPropertyItem:
                    var propertyMode = FilterItem as StringArrayModel;
                    ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>();
                    if (propertyMode.Datas == null || !propertyMode.Datas.Any())
                    {
                        break;
                    }
                    {
                        // This extra block only scopes the loop; its break exits the switch once
                        // every entry has been tried.
                        foreach (var propertyStr in propertyMode.Datas)
                        {
                            OrderProductPropertyCollection property;
                            if (OrderProductPropertyCollection.TryCreate(propertyStr, out property))
                                ProductPropertyList.Add(property);
                        }
                        break;
                    }
                
                // Marks are matched to stored SeqId strings from MarkBLL.Instance.Items; a stored
                // id with no matching mark is dropped.
                case FilterFieldEnum.OrderMarker:
                    var markMode = FilterItem as ContainsModel;
                    MarkList = new ObservableCollection<MemberMark>();
                    if (markMode.Datas == null || !markMode.Datas.Any())
                    {
                        break;
                    }
                    // The matching list is built before the condition is set; the two steps do not
                    // depend on each other.
                    MarkList.AddRangeForThread(MarkBLL.Instance.Items.Where(m => markMode.Datas.Contains(m.SeqId.ToString())));
                    SelectFilterCondition = markMode.IsContains ? ConditionKind.包含 : ConditionKind.不包含;
                    break;
                // Both logistics kinds share one lookup: stored SeqId strings are matched against
                // LogisticsBLL's AllLogisticses, and the matches are added to SelectLogistics.
                case FilterFieldEnum.LogisticsWay:
                case FilterFieldEnum.LogisticsCompany:
                    var logisticsMode = FilterItem as ContainsModel;
                    SelectLogistics = new ObservableCollection<MemberAliLogisticsWay>();
                    if (logisticsMode.Datas == null || !logisticsMode.Datas.Any())
                    {
                        break;
                    }
                    SelectFilterCondition = logisticsMode.IsContains ? ConditionKind.包含 : ConditionKind.不包含;
                    var ss=LogisticsBLL.EnsureInstance().AllLogisticses.Where(
                        l =>
                            logisticsMode.Datas.Contains(l.SeqId.ToString()));
                    SelectLogistics.AddRangeForThread(ss);
                    break;
                // Only the first stored string counts; for example, Datas of ["2"] gives
                // IsConditionNumber 2 through ToInt32.
                case FilterFieldEnum.IsConditionNumber:
                    var isConditionNumberItem = FilterItem as StringArrayModel;
                    if (isConditionNumberItem.Datas == null || !isConditionNumberItem.Datas.Any())
                    {
                        break;
                    }
                    IsConditionNumber = isConditionNumberItem.Datas.FirstOrDefault()?.ToInt32();
                    break;
                // Each stored name must be a LogisticsState member, because Enum.Parse throws
                // ArgumentException otherwise.
                case FilterFieldEnum.LogisticsState:
                    var l1 = FilterItem as StringArrayModel;
                    if (l1.Datas == null || !l1.Datas.Any())
                    {
                        break;
                    }
                    SelectLogisticsStatus =
                        l1.Datas.Select(s => (LogisticsState) Enum.Parse(typeof (LogisticsState), s)).ToArray();
                    break;
                // Stored traits are already strings; the cast and ToArray only turn Datas into an
                // array for the selection.
                case FilterFieldEnum.CommodityCharacteristics:
                    var commodity = FilterItem as StringArrayModel;
                    if (commodity.Datas == null || !commodity.Datas.Any())
                    {
                        break;
                    }
                    SelectCommodityCharacteristics =
                       commodity.Datas.Select(s => (string)s).ToArray();
                    break;
                // Only the first stored string is read, and GetValue writes "True" or "False",
                // which is converted back through ToBoolean.
                case FilterFieldEnum.IsAePlusOrder:
                    var isAePlusOrderItem = FilterItem as StringArrayModel;
                    if (isAePlusOrderItem.Datas == null || !isAePlusOrderItem.Datas.Any())
                    {
                        break;
                    }
                    IsAePlusOrder = isAePlusOrderItem.Datas.FirstOrDefault()?.ToBoolean();
                    break;
                // Same single-value rule as IsAePlusOrder, written as a positive check instead of
                // an early break.
                case FilterFieldEnum.IsBlackList:
                    var item = FilterItem as StringArrayModel;
                    if (item.Datas != null && item.Datas.Any())
                    {
                        IsBlackList = item.Datas.FirstOrDefault()?.ToBoolean();
                    }
                    break;
            }
        }

        /// <summary>
        /// 保存结果
        /// </summary>
        public void GetValue()
        {
            // The reverse of SetValue: for each kind it writes the edited properties into the
            // FilterItem object in place. An empty choice sets Datas to null, and IsContains is
            // updated only when data is written, so the caller should read FilterItem after this
            // call.
            switch (FilterType)
            {
                // Each selected entry must be an OnlineShop, because the cast would throw for any
                // other type; the ids are stored as strings so that SetValue can match them with
                // ShopId.ToString().
                case FilterFieldEnum.Shop:
                    var shopMode = FilterItem as StringArrayModel;
                    var shopData = new List<string>();
                    if (SelectShops != null)
                    {
                        foreach (var selectedItem in SelectShops)
                        {
                            shopData.Add(((OnlineShop)selectedItem).ShopId.ToString());
                        }
                    }
                    // No shops, whether the selection is null or empty, gives null Datas instead
                    // of an empty list.
                    if (shopData.Any())
                    {
                        shopMode.Datas = shopData;
                    }
                    else
                    {
                        shopMode.Datas = null;
                    }
                    break;
                // Country codes are saved in the order they appear in FilterCountries, together
                // with the contains flag taken from the current condition.
                case FilterFieldEnum.Country:
                    var countryMode = FilterItem as ContainsModel;
                    if (FilterCountries.Any())
                    {
                        countryMode.Datas = FilterCountries.Select(s => s.Code).ToList();
                        countryMode.IsContains = _selectFilterCondition == ConditionKind.包含;
                    }
                    else
                    {
                        countryMode.Datas = null;
                    }
                    break;
                // Any text that double.TryParse rejects, including blank or null, saves as 0;
                // since SetValue treats 0 as unset, "abc" for the minimum shows as an empty box
                // next time. Parsing follows the current culture.
                case FilterFieldEnum.Freight:
                    {
                        var freight = FilterItem as IntervalMaxModel;
                        double convert;
                        if (double.TryParse(MinValue, out convert))
                        {
                            freight.MinValue = convert;
                        }
                        else
                            freight.MinValue = 0;
                        if (double.TryParse(MaxValue, out convert))
                        {
                            freight.MaxValue = convert;
                        }
                        else
                            freight.MaxValue = 0;
                    }
                    break;
                // These kinds parse the two bounds the same way as Freight but store them in
                // IntervalModel; text that fails to parse becomes 0.
                case FilterFieldEnum.CarriageSettled:
                case FilterFieldEnum.OrderAmount:
                case FilterFieldEnum.ProductCost:
                case FilterFieldEnum.GrossProfits:
                    var intervalMode = FilterItem as IntervalModel;
                        double value;
                        if (double.TryParse(MinValue, out value))
                        {
                            intervalMode.MinValue = value;
                        }
                        else 
                            intervalMode.MinValue = 0;
                        if (double.TryParse(MaxValue, out value))
                        {
                            intervalMode.MaxValue = value;
                        }
                        else intervalMode.MaxValue = 0;
                    break;
                // Each selected AliOrderState is saved by name, and the condition is saved only
                // when at least one state is chosen.
                case FilterFieldEnum.OrderStatus:
                    var orderStatusMode = FilterItem as ContainsModel;
                    if (OrderStatus != null)
                    {
                        var statusData = new List<string>();
                        foreach (var selectedItem in OrderStatus)
                        {
                            statusData.Add(selectedItem.ToString());
                        }
                        if (statusData.Any())
                        {
                            orderStatusMode.Datas = statusData;
                            orderStatusMode.IsContains = _selectFilterCondition == ConditionKind.包含;
                        }
                    }
                    else
                    {
                        orderStatusMode.Datas = null;
                    }
                    break;
                // Operators are saved by enum name, the form that SetValue parses back with
                // Enum.Parse.
                case FilterFieldEnum.SendGoodsOperator:
                    var sendGoodsOperatorMode = FilterItem as ContainsModel;
                    if (SendGoodsOperators != null)
                    {
                        var operatorDatas = new List<string>();
                        foreach (var selectedItem in SendGoodsOperators)
                        {
                            operatorDatas.Add(selectedItem.ToString());
                        }
                        if (operatorDatas.Any())
                        {
                            sendGoodsOperatorMode.Datas = operatorDatas;
                            sendGoodsOperatorMode.IsContains = _selectFilterCondition == ConditionKind.包含;
                        }
                    }
                    else
                    {
                        sendGoodsOperatorMode.Datas = null;
                    }
                    break;
                // The typed strings are copied as they are, with no trimming or removal of
                // duplicates, and an empty list clears the stored data.
                case FilterFieldEnum.BuyerName:
                case FilterFieldEnum.OrderStatusChangeTime:
                case FilterFieldEnum.OrderGenerationTime:
                case FilterFieldEnum.PaymentTime:
                case FilterFieldEnum.PlatformOrderNumber:
                case FilterFieldEnum.SKU:
                case FilterFieldEnum.MarkerName:
                case FilterFieldEnum.ProductProerties:
                case FilterFieldEnum.ProductTitle:
                    var containModel = FilterItem as ContainsModel;
                    if (MultiSelectListByString.Any())
                    {
                        containModel.Datas = MultiSelectListByString.ToList();
                        containModel.IsContains = _selectFilterCondition == ConditionKind.包含;
                    }
                    else
                    {
                        containModel.Datas = null;
                    }
                    break;
                // Each property entry is saved through its ToString(), which must produce text
                // that OrderProductPropertyCollection.TryCreate accepts for the value to load
                // again.
                case FilterFieldEnum.ProductPropertyItem:
                    var propertyMode = FilterItem as StringArrayModel;
                    if (ProductPropertyList.Any())
                    {
                        var propertyData = new List<string>();
                        foreach (var markerItem in ProductPropertyList)
                        {
                            propertyData.Add(markerItem.ToString());
                        }
                        propertyMode.Datas = propertyData;
                    }
                    else
                    {
                        propertyMode.Datas = null;
                    }
                    break;
                // Marks are saved by SeqId string, the same key SetValue uses to find them in
                // MarkBLL.
                case FilterFieldEnum.OrderMarker:
                    var markMode = FilterItem as ContainsModel;
                    if (MarkList.Any())
                    {
                        markMode.Datas = MarkList.Select(s => s.SeqId.ToString()).ToList();
                        markMode.IsContains = _selectFilterCondition == ConditionKind.包含;
                    }
                    else
                    {
                        markMode.Datas = null;
                    }
                    break;
                // Both logistics kinds save the SeqId of each chosen entry along with the contains
                // flag.
                case FilterFieldEnum.LogisticsWay:
                case FilterFieldEnum.LogisticsCompany:
                    var logisticsMode = FilterItem as ContainsModel;
                    if (SelectLogistics.Any())
                    {
                        logisticsMode.Datas = SelectLogistics.Select(s => s.SeqId.ToString()).ToList();
                        logisticsMode.IsContains = _selectFilterCondition == ConditionKind.包含;
                    }
                    else
                    {
                        logisticsMode.Datas = null;
                    }
                    break;
                // The nullable int is saved as a single string, for example 1 becomes ["1"], and
                // null clears the data.
                case FilterFieldEnum.IsConditionNumber:
                    var isConditionNumberMode = FilterItem as StringArrayModel;

                    if (_isConditionNumber != null)
                    {
                        isConditionNumberMode.Datas = new List<string>(){_isConditionNumber.ToString()};
                    }
                    else
                    {
                        isConditionNumberMode.Datas = null;
                    }
                    break;
                // Selected LogisticsState values are saved by enum name.
                case FilterFieldEnum.LogisticsState:
                    var l1 = FilterItem as StringArrayModel;
                    if (SelectLogisticsStatus != null)
                    {
                        var statusData = new List<string>();
                        foreach (var selectedItem in SelectLogisticsStatus)
                        {
                            statusData.Add(selectedItem.ToString());
                        }
                        if (statusData.Any())
                        {
                            l1.Datas = statusData;
                        }
                    }
                    else
                    {
                        l1.Datas = null;
                    }
                    break;
                // The selected labels are saved as the same strings that CommodityCharacteristics
                // lists.
                case FilterFieldEnum.CommodityCharacteristics:
                    var commodity1 = FilterItem as StringArrayModel;

                    if (SelectCommodityCharacteristics != null)
                    {
                        var statusData = new List<string>();
                        foreach (var selectedItem in SelectCommodityCharacteristics)
                        {
                            statusData.Add(selectedItem.ToString());
                        }
                        if (statusData.Any())
                        {
                        commodity1.Datas = statusData;                           
                        }
                    }
                    else
                    {
                        commodity1.Datas = null;
                    } 
                    break;
                // A chosen value is saved as a single-item list holding "True" or "False"; no
                // choice clears the data.
                case FilterFieldEnum.IsAePlusOrder:
                    var isAePlusOrderItem = FilterItem as StringArrayModel;
                    if (_isAePlusOrder != null)
                    {
                        isAePlusOrderItem.Datas = new List<string>() { _isAePlusOrder.ToString() };
                    }
                    else
                    {
                        isAePlusOrderItem.Datas = null;
                    }
                    break;
                // Same single-string storage as IsAePlusOrder, for the blacklist flag.
                case FilterFieldEnum.IsBlackList:
                    var item = FilterItem as StringArrayModel;
                    if (_isBlackList != null)
                    {
                        item.Datas = new List<string>() { _isBlackList.ToString() };
                    }
                    else
                    {
                        item.Datas = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// The object-level message comes from the GetError extension; field checks are in the
        /// indexer below.
        /// </summary>
        public string Error
        {
            get { return this.GetError(); }
        }

        /// <summary>
        /// WPF asks this indexer for each bound property name; an empty string means the field is
        /// valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var result = string.Empty;
                // Only the two bound fields are checked, and both get the same message so that
                // either box can show the conflict.
                if (columnName == "MinValue" || columnName == "MaxValue")
                {
                    if (MinValue.ToDouble(0) != 0 && MaxValue.ToDouble(0) != 0)
                        if (MinValue.ToDouble(0) > MaxValue.ToDouble(0))
                        {
                            result = "最小值不能大于最大值";
                        }
                }
                return result;
            }
        }
    }
}
