/*
 * Backs an editor for one saved order filter. The constructor copies an existing
 * OrderFilterConditions, or defaults for a new one, into bindable properties that the user then
 * edits. SaveOrEditorFilterFile builds a fresh OrderFilterConditions from the current values and
 * hands it to CustomFilterBLL. Numeric bounds are nullable doubles in the view and plain numbers
 * in the stored filter, so an empty field is stored as 0. Marks, countries and logistics ways are
 * stored as identifiers and looked up again from shared lists on load. The IDataErrorInfo members
 * check the min/max pairs and the file name, and each paired setter announces both ends so both
 * errors are re-read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// The filter passed to the constructor, or null for a new one, decides whether the properties
    /// are filled from a source. DeleteFilterFile and RemoveFilterID both read _sourceFilter
    /// without a null check, so they only work when a filter was passed in.
    /// </summary>
    class OrderFilterViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Receives the finished filter in SaveOrEditorFilterFile and performs deletes by Id.
        /// </summary>
        private readonly CustomFilterBLL _filterBLL;
        /// <summary>
        /// Filter being edited, or null when creating one. Its Id is copied into each save, and
        /// RemoveFilterID clears that Id on this same object.
        /// </summary>
        private readonly OrderFilterConditions _sourceFilter;
        /// <summary>
        /// Used only when _quickTemplate is set, to validate the filter before it is saved.
        /// </summary>
        private readonly QuickTemplateBLL _quickTemplateBLL;
        /// <summary>
        /// Optional. When set, saving first validates the filter against this template's
        /// LogisticsServiceName and may ask the user to confirm.
        /// </summary>
        private QuickTemplateInfo _quickTemplate;
        /// <summary>
        /// The business objects are created before GetFilterFile runs. The other lookups that
        /// GetFilterFile needs come from their own EnsureInstance or Instance accessors.
        /// </summary>
        public OrderFilterViewModels(OrderFilterConditions filter, QuickTemplateInfo quickTemplate)
        {
            _sourceFilter = filter;
            _quickTemplate = quickTemplate;
            _filterBLL = CustomFilterBLL.CreateInstances();
            _quickTemplateBLL = QuickTemplateBLL.CreateInstances();
            // Runs after every field above is assigned. No handler can be attached yet, so the
            // setters it calls change values without notifying anyone.
            GetFilterFile();
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Properties are identified by string literals, so each name passed here must match its
        /// property exactly for bindings and the error indexer to line up.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private ObservableCollection<CountryCode> _filterCountries;
        /// <summary>
        /// Selected countries. Stays null for a new filter or when no code was stored or matched,
        /// and only each entry's Code is kept on save.
        /// </summary>
        public ObservableCollection<CountryCode> FilterCountries
        {
            get { return _filterCountries; }
            set
            {
                // Collections are compared by reference, so assigning a different instance with
                // the same items still raises a notice.
                if (_filterCountries != value)
                {
                    _filterCountries = value;
                    OnPropertyChanged("FilterCountries");
                }
            }
        }


        private double? _maxPrice;
        /// <summary>
        /// Announces both MaxPrice and MinPrice because each one's error text in the indexer
        /// depends on the other. For example, with MinPrice 5, raising MaxPrice from 3 to 8 also
        /// clears the MinPrice message, which a bound view re-reads only after a notice.
        /// </summary>
        public double? MaxPrice
        {
            get { return _maxPrice; }
            set
            {
                // This is a nullable comparison: null to null counts as no change, while null to 0
                // is a change and raises a notice.
                if (_maxPrice != value)
                {
                    _maxPrice = value;
                    OnPropertyChanged("MaxPrice");
                    OnPropertyChanged("MinPrice");
                }
            }
        }

        private double? _minPrice;
        /// <summary>
        /// Mirrors MaxPrice and announces both ends of the price pair.
        /// </summary>
        public double? MinPrice
        {
            get { return _minPrice; }
            set
            {
                if (_minPrice != value)
                {
                    _minPrice = value;
                    OnPropertyChanged("MinPrice");
                    OnPropertyChanged("MaxPrice");
                }
            }
        }

        private double? _minWeight;
        /// <summary>
        /// The weight bounds notify only themselves. The indexer has no case for them, so no
        /// min/max check applies.
        /// </summary>
        public double? MinWeight
        {
            get { return _minWeight; }
            set
            {
                if (_minWeight != value)
                {
                    _minWeight = value;
                    OnPropertyChanged("MinWeight");
                }
            }
        }

        private double? _maxWeight;
        public double? MaxWeight
        {
            get { return _maxWeight; }
            set
            {
                if (_maxWeight != value)
                {
                    _maxWeight = value;
                    OnPropertyChanged("MaxWeight");
                }
            }
        }

        private double? _minCount;
        /// <summary>
        /// The count pair uses the same two-notice pattern as the price pair, since the MinCount
        /// and MaxCount messages compare against each other.
        /// </summary>
        public double? MinCount
        {
            get { return _minCount; }
            set
            {
                if (_minCount != value)
                {
                    _minCount = value;
                    OnPropertyChanged("MinCount");
                    OnPropertyChanged("MaxCount");
                }
            }
        }

        private double? _maxCount;
        public double? MaxCount
        {
            get { return _maxCount; }
            set
            {
                if (_maxCount != value)
                {
                    _maxCount = value;
                    OnPropertyChanged("MaxCount");
                    OnPropertyChanged("MinCount");
                }
            }
        }

        private double? _minProductPrice;
        /// <summary>
        /// The product price pair notifies both ends for the same reason as MinCount and MaxCount.
        /// </summary>
        public double? MinProductPrice
        {
            get { return _minProductPrice; }
            set
            {
                if (_minProductPrice != value)
                {
                    _minProductPrice = value;
                    OnPropertyChanged("MinProductPrice");
                    OnPropertyChanged("MaxProductPrice");
                }
            }
        }

        private double? _maxProductPrice;
        public double? MaxProductPrice
        {
            get { return _maxProductPrice; }
            set
            {
                if (_maxProductPrice != value)
                {
                    _maxProductPrice = value;
                    OnPropertyChanged("MaxProductPrice");
                    OnPropertyChanged("MinProductPrice");
                }
            }
        }

        private double? _maxShippingCost;
        /// <summary>
        /// The shipping cost pair also notifies both ends. Unlike the price bounds, these load back
        /// exactly as stored, so an empty field saved as 0 reopens showing 0.
        /// </summary>
        public double? MaxShippingCost
        {
            get { return _maxShippingCost; }
            set
            {
                if (_maxShippingCost != value)
                {
                    _maxShippingCost = value;
                    OnPropertyChanged("MaxShippingCost");
                    OnPropertyChanged("MinShippingCost");
                }
            }
        }
        private double? _minShippingCost;
        /// <summary>
        /// Raises the same two notices as MaxShippingCost, in the opposite order.
        /// </summary>
        public double? MinShippingCost
        {
            get { return _minShippingCost; }
            set
            {
                if (_minShippingCost != value)
                {
                    _minShippingCost = value;
                    OnPropertyChanged("MaxShippingCost");
                    OnPropertyChanged("MinShippingCost");
                }
            }
        }

        private double? _receiverWordCount;
        /// <summary>
        /// The receiver counts are edited as doubles but stored as int through a truncating cast.
        /// For example, 3.7 is saved as 3 and -0.5 as 0.
        /// </summary>
        public double? ReceiverWordCount
        {
            get { return _receiverWordCount; }
            set
            {
                if (_receiverWordCount != value)
                {
                    _receiverWordCount = value;
                    OnPropertyChanged("ReceiverWordCount");
                }
            }
        }
        private double? _receiverCharCount;
        public double? ReceiverCharCount
        {
            get { return _receiverCharCount; }
            set
            {
                if (_receiverCharCount != value)
                {
                    _receiverCharCount = value;
                    OnPropertyChanged("ReceiverCharCount");
                }
            }
        }

        private AliOrderState[] _orderStatus;
        /// <summary>
        /// Handed to the stored filter as the same array reference. It is null when nothing was
        /// stored.
        /// </summary>
        public AliOrderState[] OrderStatus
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

        private SendGoodsOperator[] _sendGoodsOperators;
        /// <summary>
        /// Same handling as OrderStatus: the array passes both ways by reference and stays null
        /// when the source had none.
        /// </summary>
        public SendGoodsOperator[] SendGoodsOperators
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


        private double? _minOrderFinishDay;
        /// <summary>
        /// The finish-day bounds round-trip like the price bounds: a stored value of 0 or less
        /// reopens as empty.
        /// </summary>
        public double? MinOrderFinishDay
        {
            get { return _minOrderFinishDay; }
            set
            {
                if (_minOrderFinishDay != value)
                {
                    _minOrderFinishDay = value;
                    OnPropertyChanged("MinOrderFinishDay");
                }
            }
        }
        private double? _maxOrderFinishDay;
        public double? MaxOrderFinishDay
        {
            get { return _maxOrderFinishDay; }
            set
            {
                if (_maxOrderFinishDay != value)
                {
                    _maxOrderFinishDay = value;
                    OnPropertyChanged("MaxOrderFinishDay");
                }
            }
        }


        private int _sort;
        /// <summary>
        /// Copied straight into the stored filter. A new filter starts at 9999.
        /// </summary>
        public int Sort
        {
            get { return _sort; }
            set
            {
                if (_sort != value)
                {
                    _sort = value;
                    OnPropertyChanged("Sort");
                }
            }
        }

        private string _fileName;
        /// <summary>
        /// Name of the saved filter. Error stays non-empty while it is blank, and RemoveFilterID
        /// appends a suffix when it still equals the source's name.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        private ObservableCollection<string> _productSkuCodeList;
        /// <summary>
        /// The setter is private, so only GetFilterFile replaces this collection, and it always
        /// assigns a non-null one. Saving calls ToArray on it without a null check and depends on
        /// that.
        /// </summary>
        public ObservableCollection<string> ProductSkuCodeList
        {
            get { return _productSkuCodeList; }
            private set
            {
                if (_productSkuCodeList != value)
                {
                    _productSkuCodeList = value;
                    OnPropertyChanged("ProductSkuCodeList");
                }
            }
        }

        private ObservableCollection<string> _productNameList;

        /// <summary>
        /// Publicly settable, but saving calls ToArray on it without a null check, so it must stay
        /// non-null after construction.
        /// </summary>
        public ObservableCollection<string> ProductNameList
        {
            get { return _productNameList; }
            set
            {
                if (_productNameList != value)
                {
                    _productNameList = value;
         OnPropertyChanged("ProductNameList");
                }
            }          
        }

        private ObservableCollection<string> _paymentMethodList;
        /// <summary>
        /// Same rule as ProductNameList: saving calls ToArray directly on it, so it must not be set
        /// to null.
        /// </summary>
        public ObservableCollection<string> PaymentMethodList
        {
            get { return _paymentMethodList; }
            set
            {
                if (_paymentMethodList != value)
                {
                    _paymentMethodList = value;
                    OnPropertyChanged("PaymentMethodList");
                }
            }
        }

        private LogisticsState[] _logisticsStatus;

        /// <summary>
        /// Stored as the filter's LogisticsStates. Left null unless the source had at least one
        /// state.
        /// </summary>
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


        private ObservableCollection<OrderProductPropertyCollection> _productPropertyList;
        /// <summary>
        /// The setter is private and the collection is non-null after construction, like
        /// ProductSkuCodeList.
        /// </summary>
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

        private ObservableCollection<MemberMark> _markList;
 /// <summary>
 /// Saved as each mark's SeqId. An empty list is stored as null, and loading turns null back into
 /// an empty collection.
 /// </summary>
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

        private ObservableCollection<MemberAliLogisticsWay> _buyerLogistics;

        /// <summary>
        /// Buyer-side logistics choices, stored as SeqId strings in LogisticsList. Null both before
        /// any selection and when nothing was stored.
        /// </summary>
        public ObservableCollection<MemberAliLogisticsWay> BuyerLogistics
        {
            get { return _buyerLogistics; }
            set
            {
                if (_buyerLogistics != value)
                {
                    _buyerLogistics = value;
                    OnPropertyChanged("BuyerLogistics");
                }
            }
        }

        private ObservableCollection<MemberAliLogisticsWay> _sellerLogisticsWays;
        /// <summary>
        /// Uses the same storage and lookup as BuyerLogistics, but reads and writes
        /// LogisticsWayList.
        /// </summary>
        public ObservableCollection<MemberAliLogisticsWay> SellerLogisticsWays
        {
            get { return _sellerLogisticsWays; }
            set
            {
                if (_sellerLogisticsWays != value)
                {
                    _sellerLogisticsWays = value;
                    OnPropertyChanged("SellerLogisticsWays");
                }
            }
        }

        private FilterConditionKinds _selectSellerLogisticsWaysFCKinds;
        /// <summary>
        /// Each Select…FCKinds value is copied to the field of the same name on the stored filter
        /// when saving and restored on load.
        /// </summary>
        public FilterConditionKinds SelectSellerLogisticsWaysFCKinds
        {
            get { return _selectSellerLogisticsWaysFCKinds; }
            set
            {
                if (_selectSellerLogisticsWaysFCKinds != value)
                {
                    _selectSellerLogisticsWaysFCKinds = value;
                    OnPropertyChanged("SelectSellerLogisticsWaysFCKinds");
                }
            }
        }

        private List<FilterConditionKinds> _filterConditionKindsItems;

        public List<FilterConditionKinds> FilterConditionKindsItems
        {
            get { return _filterConditionKindsItems; }
            set
            {
                if (_filterConditionKindsItems != value)
                {
                    _filterConditionKindsItems = value;
                    OnPropertyChanged("FilterConditionKindsItems");
                }
            }
        }

        private FilterConditionKinds _selectOrderStatusFCKinds;
        public FilterConditionKinds SelectOrderStatusFCKinds
        {
            get { return _selectOrderStatusFCKinds; }
            set
            {
                if (_selectOrderStatusFCKinds != value)
                {
                    _selectOrderStatusFCKinds = value;
                    OnPropertyChanged("SelectOrderStatusFCKinds");
                }
            }
        }



        private FilterConditionKinds _selectSendGoodsFCKinds;
        /// <summary>
        /// Maps to SelectSendGoodsOperatorsFCKinds on the stored filter; the names differ on the
        /// two sides.
        /// </summary>
        public FilterConditionKinds SelectSendGoodsFCKinds
        {
            get { return _selectSendGoodsFCKinds; }
            set
            {
                if (_selectSendGoodsFCKinds != value)
                {
                    _selectSendGoodsFCKinds = value;
                    OnPropertyChanged("SelectSendGoodsFCKinds");
                }
            }
        }

        private FilterConditionKinds _selectCountryFCKinds;

        public FilterConditionKinds SelectCountryFCKinds
        {
            get { return _selectCountryFCKinds; }
            set
            {
                if (_selectCountryFCKinds != value)
                {
                    _selectCountryFCKinds = value;
                    OnPropertyChanged("SelectCountryFCKinds");
                }
            }
        }

        private FilterConditionKinds _selectMarkFCKinds;

        public FilterConditionKinds SelectMarkFCKinds
        {
            get { return _selectMarkFCKinds; }
            set
            {
                if (_selectMarkFCKinds != value)
                {
                    _selectMarkFCKinds = value;
                    OnPropertyChanged("SelectMarkFCKinds");
                }
            }
        }
        private FilterConditionKinds _selectSkuCodeFCKinds;

        public FilterConditionKinds SelectSkuCodeFCKinds
        {
            get { return _selectSkuCodeFCKinds; }
            set
            {
                if (_selectSkuCodeFCKinds != value)
                {
                    _selectSkuCodeFCKinds = value;
                    OnPropertyChanged("SelectSkuCodeFCKinds");
                }
            }
        }

        private FilterConditionKinds _selectPaymentMethodFCKinds;

        public FilterConditionKinds SelectPaymentMethodFCKinds
        {
            get { return _selectPaymentMethodFCKinds; }
            set
            {
                if (_selectPaymentMethodFCKinds != value)
                {
                    _selectPaymentMethodFCKinds = value;
                    OnPropertyChanged("SelectPaymentMethodFCKinds");
                }
            }
        }

        private FilterConditionKinds _selectProductNameFCKinds;
        public FilterConditionKinds SelectProductNameFCKinds
        {
            get { return _selectProductNameFCKinds; }
            set
            {
                if (_selectProductNameFCKinds != value)
                {
                    _selectProductNameFCKinds = value;
                    OnPropertyChanged("SelectProductNameFCKinds");
                }
            }
        }

        private FilterConditionKinds _selectLogistcFCKinds;

        public FilterConditionKinds SelectLogistcFCKinds
        {
            get { return _selectLogistcFCKinds; }
            set
            {
                if (_selectLogistcFCKinds != value)
                {
                    _selectLogistcFCKinds = value;
                    OnPropertyChanged("SelectLogistcFCKinds");
                }
            }
        }
        private bool? _isContainsNumber;

        /// <summary>
        /// Nullable, so an unset state is kept as null. It is copied both ways without conversion.
        /// </summary>
        public bool? IsContainsNumber
        {
            get { return _isContainsNumber; }
            set
            {
                if (_isContainsNumber != value) 
                {
                    _isContainsNumber = value;
                    OnPropertyChanged("IsContainsNumber");
                }
            }
        }

        private bool? isoften;

        /// <summary>
        /// Written to the stored filter's Isoftened field on save.
        /// </summary>
        public bool? Isoften
        {
            get { return isoften; }
            set
            {
                if (isoften != value) 
                {
                    isoften = value;
                    OnPropertyChanged("Isoften");
                }
            }
        }

        private bool _isMatchingMaxPrice;

        /// <summary>
        /// A plain bool, so it always has a value to store and is restored directly on load.
        /// </summary>
        public bool IsMatchingMaxPrice
        {
            get { return _isMatchingMaxPrice; }
            set
            {
                if (_isMatchingMaxPrice != value)
                {
                    _isMatchingMaxPrice = value;
                    OnPropertyChanged("IsMatchingMaxPrice");
                }
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public bool SaveOrEditorFilterFile()
        {
            try
            {
                // A new object is built on every call rather than editing _sourceFilter. The
                // source only supplies the Id below, so saving never changes it.
                OrderFilterConditions filter = new OrderFilterConditions();
                // Empty bounds are stored as 0. GetFilterFile turns any value not above 0 back
                // into empty, so a null MaxPrice saves as 0 and reopens as null.
                filter.MaxPrice = this.MaxPrice == null ? 0 : this.MaxPrice.Value;
                filter.MinPrice = this.MinPrice == null ? 0 : this.MinPrice.Value;
                filter.MinWeight = this.MinWeight == null ? 0 : this.MinWeight.Value;
                filter.MaxWeight = this.MaxWeight == null ? 0 : this.MaxWeight.Value;
                filter.MinCount = this.MinCount == null ? 0 : this.MinCount.Value;
                filter.MaxCount = this.MaxCount == null ? 0 : this.MaxCount.Value;
                filter.MinProductPrice = MinProductPrice == null ? 0 : this.MinProductPrice.Value;
                filter.MaxProductPrice = this.MaxProductPrice == null ? 0 : this.MaxProductPrice.Value;
                filter.MaxShippingCost = this.MaxShippingCost ?? 0;
                filter.MinShippingCost = this.MinShippingCost ?? 0;
                // Truncating cast: for example, 12.9 characters are stored as 12.
                filter.ReceiverCharCount = (int)(this.ReceiverCharCount ?? 0);
                filter.ReceiverWordCount = (int)(this.ReceiverWordCount ?? 0);
                filter.Sort = Sort;
                filter.MinOrderFinishDay = this.MinOrderFinishDay.HasValue ? this.MinOrderFinishDay.Value : 0;
                filter.MaxOrderFinishDay = this.MaxOrderFinishDay.HasValue ? this.MaxOrderFinishDay.Value : 0;
                filter.Isoftened = Isoften;
                // An empty selection is stored as null rather than as an empty array, the same as
                // marks and both logistics lists below.
                if (FilterCountries != null && FilterCountries.Count > 0)
                {
                    filter.CountryCodes = FilterCountries.Select(c => c.Code).ToArray();
                }
                else
                {
                    filter.CountryCodes = null;
                }
                // These arrays are assigned by reference, so the stored filter and this view model
                // share them.
                filter.OrderOnlineStatus = OrderStatus;
                filter.SendGoodsOperators = SendGoodsOperators;
                // Unguarded ToArray calls. These three lists and ProductNameList must be non-null,
                // which GetFilterFile ensures in both of its branches.
                filter.ProductPropertyList = ProductPropertyList.ToArray();
                filter.ProductSkuCodeList = ProductSkuCodeList.ToArray();
                filter.PaymentMethodList = PaymentMethodList.ToArray();
                filter.IsMatchingMaxPrice = IsMatchingMaxPrice;
                if (MarkList == null || MarkList.Count == 0)
                {
                    filter.MarkIdList = null;
                }
                else
                {
                    filter.MarkIdList = MarkList.Select(m => m.SeqId).ToArray();
                }
                filter.FileName = FileName;

                // When editing, the saved filter carries the source's current Id. After
                // RemoveFilterID that Id is Guid.Empty.
                if (_sourceFilter != null)
                {
                    filter.Id = _sourceFilter.Id;
                }

                if (BuyerLogistics != null && BuyerLogistics.Count > 0)
                {
                    // SeqId is stored as text and parsed back with Convert.ToInt32 on load; for
                    // example, SeqId 42 is stored as "42".
                    filter.LogisticsList = BuyerLogistics.Select(p => p.SeqId.ToString()).ToArray();
                }
                else
                {
                    filter.LogisticsList = null;
                }

                if (SellerLogisticsWays != null && SellerLogisticsWays.Count > 0)
                {
                    filter.LogisticsWayList = SellerLogisticsWays.Select(p => p.SeqId.ToString()).ToArray();
                }
                else
                {
                    filter.LogisticsWayList = null;
                }

                filter.ProductNameList = ProductNameList.ToArray();
                filter.SelectCountryFCKinds = SelectCountryFCKinds;
                filter.SelectMarkFCKinds = SelectMarkFCKinds;
                filter.SelectLogistcFCKinds = SelectLogistcFCKinds;
                filter.SelectSellerLogisticsWaysFCKinds = SelectSellerLogisticsWaysFCKinds;
                filter.SelectSkuCodeFCKinds = SelectSkuCodeFCKinds;
                filter.SelectPaymentMethodFCKinds = SelectPaymentMethodFCKinds;
                filter.SelectOrderStatusFCKinds = SelectOrderStatusFCKinds;
                filter.SelectSendGoodsOperatorsFCKinds = SelectSendGoodsFCKinds;
                filter.SelectProductNameFCKinds = SelectProductNameFCKinds;
                filter.IsContainsNumber = IsContainsNumber;
                // Every save marks the filter IsOnline. On reload, marks are therefore matched by
                // SeqId and logistics entries by parsed numeric id.
                filter.IsOnline = true;
                filter.LogisticsStates = LogisticsStatus;
                // With a quick template, the finished filter is checked against its logistics
                // service name before saving. A non-blank result is shown in a yes/no prompt, and
                // answering no returns false with nothing saved.
                if (_quickTemplate != null)
                {
                        // Runs after every field is set, so the check sees the complete filter
                        // that would be stored.
                        string strValidation = _quickTemplateBLL.ValidationSmtLogisticsALL(
                            _quickTemplate.LogisticsServiceName, filter);
                        if (!string.IsNullOrWhiteSpace(strValidation))
                        {
                            if (!MessageBoxHelper.ConfirmYesNo(strValidation))
                            {
                                return false;
                            }
                        }
                }
                // Returns the result of SaveData unchanged.
                return _filterBLL.SaveData(filter);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        #region 加载筛选文件

        /// <summary>
        /// Fills the properties from _sourceFilter, or with defaults for a new filter. In both
        /// branches the four lists that saving converts with ToArray, plus MarkList, end up
        /// non-null.
        /// </summary>
        private void GetFilterFile()
        {
            if (_sourceFilter != null)
            {
                // Only values above 0 show as set, so 0 (the stored form of an empty bound) and
                // any negative value load as empty. For example, MinPrice 0 becomes null and
                // MinPrice 2.5 stays 2.5.
                MaxPrice = _sourceFilter.MaxPrice > 0 ? new double?(_sourceFilter.MaxPrice) : null;
                MinPrice = _sourceFilter.MinPrice > 0 ? new double?(_sourceFilter.MinPrice) : null as double?;
                MinWeight = _sourceFilter.MinWeight > 0 ? new double?(_sourceFilter.MinWeight) : null as double?;
                MaxWeight = _sourceFilter.MaxWeight > 0 ? new double?(_sourceFilter.MaxWeight) : null as double?;
                MinCount = _sourceFilter.MinCount > 0 ? new double?(_sourceFilter.MinCount) : null as double?;
                MaxCount = _sourceFilter.MaxCount > 0 ? new double?(_sourceFilter.MaxCount) : null as double?;
                MinProductPrice = _sourceFilter.MinProductPrice > 0 ? new double?(_sourceFilter.MinProductPrice) : null as double?;
                MaxProductPrice = _sourceFilter.MaxProductPrice > 0 ? new double?(_sourceFilter.MaxProductPrice) : null as double?;
                // No conversion here: the shipping bounds and receiver counts are assigned
                // directly, so a stored 0 shows as 0.
                MaxShippingCost = _sourceFilter.MaxShippingCost;
                MinShippingCost = _sourceFilter.MinShippingCost;
                ReceiverCharCount = _sourceFilter.ReceiverCharCount;
                ReceiverWordCount = _sourceFilter.ReceiverWordCount;
                MinOrderFinishDay = _sourceFilter.MinOrderFinishDay > 0 ? new double?(_sourceFilter.MinOrderFinishDay) : null as double?;
                MaxOrderFinishDay = _sourceFilter.MaxOrderFinishDay > 0 ? new double?(_sourceFilter.MaxOrderFinishDay) : null as double?;
                // Each stored code is matched against the CountryCodeBll list, and a code with no
                // match is dropped. For example, two stored codes of which only one is in the list
                // give a one-item collection.
                if (_sourceFilter.CountryCodes != null && _sourceFilter.CountryCodes.Length > 0)
                {
                    List<CountryCode> list = new List<CountryCode>();
                    foreach (string item in _sourceFilter.CountryCodes)
                    {
                        // string.Compare with ignoreCase set to true returns 0 for text that
                        // differs only in case, so "us" and "US" match.
                        CountryCode filterCode = CountryCodeBll.EnsureInstance().CountryCodes.FirstOrDefault(c => string.Compare(c.Code, item, true) == 0);
                        if (filterCode != null)
                        {
                            list.Add(filterCode);
                        }
                    }
                    FilterCountries = new ObservableCollection<CountryCode>(list);
                }
                // Empty arrays are skipped, leaving the property at its default null, so missing
                // and empty input look the same afterwards.
                if (_sourceFilter.OrderOnlineStatus != null && _sourceFilter.OrderOnlineStatus.Length > 0)
                {
                    OrderStatus = _sourceFilter.OrderOnlineStatus;
                }
                if (_sourceFilter.SendGoodsOperators != null && _sourceFilter.SendGoodsOperators.Length > 0)
                {
                    SendGoodsOperators = _sourceFilter.SendGoodsOperators;
                }
                if (_sourceFilter.LogisticsStates != null && _sourceFilter.LogisticsStates.Length > 0)
                {
                    LogisticsStatus = _sourceFilter.LogisticsStates;
                }
                // Which id a stored number refers to depends on IsOnline: SeqId for online
                // filters, LocalSeqId otherwise. Ids with no mark in MarkBLL.Instance.Items are
                // left out without notice.
                if (_sourceFilter.MarkIdList != null && _sourceFilter.MarkIdList.Length > 0)
                {
                    if (_sourceFilter.IsOnline)
                    {
                        MarkList =
                      new ObservableCollection<MemberMark>(
                          MarkBLL.Instance.Items.Where(
                              m => _sourceFilter.MarkIdList.Contains(m.SeqId)));
                    }
                    else
                    {
                        MarkList =
                            new ObservableCollection<MemberMark>(
                                MarkBLL.Instance.Items.Where(
                                    m => _sourceFilter.MarkIdList.Contains(m.LocalSeqId)));                    
                    }
                 
                }
                else
                {
                    MarkList = new ObservableCollection<MemberMark>();
                }
                // A stored list is copied into a new ObservableCollection, and null becomes an
                // empty one, so later edits do not touch the source's array.
                if (_sourceFilter.ProductPropertyList != null)
                {
                    ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>(_sourceFilter.ProductPropertyList);
                }
                else
                {
                    ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>();
                }
                if (_sourceFilter.ProductSkuCodeList != null)
                {
                    ProductSkuCodeList = new ObservableCollection<string>(_sourceFilter.ProductSkuCodeList);
                }
                else
                {
                    ProductSkuCodeList = new ObservableCollection<string>();
                }

                if (_sourceFilter.PaymentMethodList != null)
                {
                    PaymentMethodList = new ObservableCollection<string>(_sourceFilter.PaymentMethodList);
                }
                else
                {
                    PaymentMethodList = new ObservableCollection<string>();
                }
                if (_sourceFilter.ProductNameList != null)
                {
                    ProductNameList = new ObservableCollection<string>(_sourceFilter.ProductNameList);
                }
                else
                {
                    ProductNameList = new ObservableCollection<string>();
                }

                // Each stored entry is looked up in the full logistics list, taken once as a List
                // before the loop. Entries with no match are skipped, and the result keeps the
                // stored order.
                if (_sourceFilter.LogisticsList != null && _sourceFilter.LogisticsList.Count() > 0)
                {
                    List<MemberAliLogisticsWay> BuyerLogisticsList = new List<MemberAliLogisticsWay>();
                    List<MemberAliLogisticsWay> itemList =
                        LogisticsBLL.EnsureInstance().AllLogisticses.ToList();

                    foreach (string item in _sourceFilter.LogisticsList)
                    {
                        MemberAliLogisticsWay MemberLogistics = null;
                        if (_sourceFilter.IsOnline)
                        {
                            // Online entries are numeric ids. Convert.ToInt32 throws on text such
                            // as "abc" or on numbers outside int range, and the catch turns that
                            // into a skipped entry rather than a failed load.
                            try
                            {
                                int id = Convert.ToInt32(item);
                                MemberLogistics = itemList.FirstOrDefault(p => p.SeqId.Equals(id));
                            }
                            catch
                            {
                                MemberLogistics = null;
                            }
                        }
                        else
                        {
                            // Offline entries are matched by substring against each way's ToString
                            // text, taking the first way whose text contains the entry.
                            MemberLogistics = itemList.FirstOrDefault(p => p.ToString().IndexOf(item) != -1);
                        }

                        if (MemberLogistics != null)
                        {
                            BuyerLogisticsList.Add(MemberLogistics);
                        }
                    }

                    BuyerLogistics = new ObservableCollection<MemberAliLogisticsWay>(BuyerLogisticsList);
                }

                // Same lookup as for buyer logistics, applied to LogisticsWayList and assigned to
                // SellerLogisticsWays.
                if (_sourceFilter.LogisticsWayList != null && _sourceFilter.LogisticsWayList.Count() > 0)
                {
                    List<MemberAliLogisticsWay> itemwayList = new List<MemberAliLogisticsWay>();
                    List<MemberAliLogisticsWay> itemList =
                        LogisticsBLL.EnsureInstance().AllLogisticses.ToList();

                    foreach (string item in _sourceFilter.LogisticsWayList)
                    {
                        MemberAliLogisticsWay Logistics = null;
                        if (_sourceFilter.IsOnline)
                        {
                            try
                            {
                                int id = Convert.ToInt32(item);
                                Logistics = itemList.FirstOrDefault(p => p.SeqId.Equals(id));
                            }
                            catch
                            {
                                Logistics = null;
                            }
                        }
                        else
                        {
                            Logistics = itemList.FirstOrDefault(p => p.ToString().IndexOf(item) != -1);
                        }

                        if (Logistics != null)
                        {
                            itemwayList.Add(Logistics);
                        }
                    }

                    SellerLogisticsWays = new ObservableCollection<MemberAliLogisticsWay>(itemwayList);
                }
                // The scalar settings are copied last. None of these setters touch another
                // property, so their order does not matter.
                SelectOrderStatusFCKinds = _sourceFilter.SelectOrderStatusFCKinds; 
                SelectSendGoodsFCKinds = _sourceFilter.SelectSendGoodsOperatorsFCKinds;
                SelectCountryFCKinds = _sourceFilter.SelectCountryFCKinds;
                SelectMarkFCKinds = _sourceFilter.SelectMarkFCKinds;
                SelectSkuCodeFCKinds = _sourceFilter.SelectSkuCodeFCKinds;
                SelectPaymentMethodFCKinds = _sourceFilter.SelectPaymentMethodFCKinds;
                SelectLogistcFCKinds = _sourceFilter.SelectLogistcFCKinds;
                SelectSellerLogisticsWaysFCKinds = _sourceFilter.SelectSellerLogisticsWaysFCKinds;
                SelectProductNameFCKinds = _sourceFilter.SelectProductNameFCKinds;
                IsContainsNumber = _sourceFilter.IsContainsNumber;
                IsMatchingMaxPrice = _sourceFilter.IsMatchingMaxPrice;
                FileName = _sourceFilter.FileName;
                Sort = _sourceFilter.Sort;
            }
            else
            {
                // New filter: Sort starts at 9999, and the list collections start empty so they
                // can be filled and saved. Other properties keep their defaults: null, false or
                // the enum's default value.
                Sort = 9999;
                MarkList = new ObservableCollection<MemberMark>();
                ProductSkuCodeList = new ObservableCollection<string>();
                PaymentMethodList = new ObservableCollection<string>();
                ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>();
                ProductNameList = new ObservableCollection<string>();
            }
        }
        #endregion
        #region 删除筛选文件
        /// <summary>
        /// 删除筛选文件
        /// </summary>
        /// <returns></returns>
        public bool DeleteFilterFile()
        {
            // Deletes by the source's Id, so a filter must have been passed to the constructor.
            // After RemoveFilterID the Id used is Guid.Empty.
            return _filterBLL.DeleteFilterFile(_sourceFilter.Id);
        }
        #endregion
        /// <summary>
        /// 移除筛选条件的ID，保存时变更为另存
        /// </summary>

        public void RemoveFilterID()
        {
            // The fixed suffix is added only when the name still equals the source's, so a name
            // the user already changed is kept as typed.
            if (_sourceFilter.FileName == FileName)
            {
                FileName += "_另存";
            }
            // Clearing the Id on the caller's object makes the next SaveOrEditorFilterFile copy
            // Guid.Empty instead of the old Id.
            _sourceFilter.Id = Guid.Empty;
        }

        #region IDataErrorInfo

        /// <summary>
        /// Runs the indexer for nine properties and joins the non-blank messages with newlines, so
        /// an empty string means all nine pass. ReceiverCharCount and ReceiverWordCount have
        /// indexer cases but are not part of this total.
        /// </summary>
        public string Error
        {
            get {

                string[] errorMessages = {
                                         this["MaxPrice"],
                                         this["MinPrice"],
                                         this["MaxShippingCost"],
                                         this["MinShippingCost"],
                                     this["FileName"],
                                    this["MinCount"],
                                    this["MaxCount"],
                                    this["MinProductPrice"],
                                    this["MaxProductPrice"]
                                     };
                return string.Join(Environment.NewLine, errorMessages.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the message for one property, or string.Empty for any name without a case,
        /// including the weight and finish-day bounds.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "MaxPrice":
                        {
                            // Null means no bound and is always valid. A set MaxPrice must be
                            // above 0, which is stricter than the other bounds that allow 0:
                            // MaxPrice 0 fails here while MinPrice 0 passes.
                            if (MaxPrice != null)
                            {
                                if (MaxPrice.Value <= 0)
                                {
                                    return "最大价格必须大于零";
                                }
                                else if (MaxPrice != null && MinPrice != null && MaxPrice.Value < MinPrice.Value)
                                {
                                    return "最大价格不能小于最小价格";
                                }
                            }
                        }
                        break;
                    case "MinPrice":
                        {
                            // The order check runs from both sides. With MinPrice 5 and MaxPrice
                            // 3, both MinPrice and MaxPrice return a message.
                            if (MinPrice != null)
                            {
                                if (MinPrice.Value < 0)
                                {
                                    return "最小价格必须大于或等于零";
                                }
                                else if (MaxPrice != null && MaxPrice != null && MinPrice.Value > MaxPrice.Value)
                                {
                                    return "最小价格不能大于最大价格";
                                }
                            }

                        }
                        break;
                    case "MaxShippingCost":
                        {
                            // The shipping bounds allow 0 and fail only when negative or out of
                            // order. For example, MaxShippingCost 2 with MinShippingCost 4 gives a
                            // message for each.
                            if (MaxShippingCost != null)
                            {
                                if (MaxShippingCost.Value < 0)
                                {
                                    return "最大运费必须大于或等于零"; 
                                }
                                else if (MaxShippingCost != null && MinShippingCost != null && MaxShippingCost.Value < MinShippingCost.Value)
                                {
                                    return "最大运费不能小于最小价格";
                                }
                            }
                        }
                        break;
                    case "MinShippingCost":
                        {
                            // Mirrors the MaxShippingCost case with the comparison reversed, so an
                            // out-of-order pair flags both properties.
                            if (MinShippingCost != null)
                            {
                                if (MinShippingCost.Value < 0)
                                {
                                    return "最小运费必须大于或等于零";
                                }
                                else if (MaxShippingCost != null && MinShippingCost != null && MinShippingCost.Value > MaxShippingCost.Value)
                                {
                                    return "最小运费不能大于最大价格";
                                }
                            }
                        }
                        break;
                    case "ReceiverCharCount":
                        {
                            // Only negative values fail. Fractional counts pass here and are
                            // truncated on save.
                            if (ReceiverCharCount != null)
                            {
                                if (ReceiverCharCount.Value < 0)
                                {
                                    return "收件人字数必须大于零";
                                }
                            }
                        }
                        break;
                    case "ReceiverWordCount":
                        {
                            // Same rule as ReceiverCharCount: only a negative value returns a
                            // message.
                            if (ReceiverWordCount != null)
                            {
                                if (ReceiverWordCount.Value < 0)
                                {
                                    return "收件人单词数必须大于零";
                                }
                            }
                        }
                        break;
                    case "FileName":
                        {
                            // Blank and whitespace-only names both fail, so Error is never empty
                            // until a name is typed.
                            if (string.IsNullOrWhiteSpace(FileName))
                            {
                                return "搜索名称不能为空";
                            }
                        }
                        break;
                    case "MinCount":
                        {
                            // Uses a strict comparison, so equal bounds pass: MinCount 2 with
                            // MaxCount 2 is valid for both properties.
                            if (MinCount != null)
                            {
                                if (MinCount.Value < 0)
                                {
                                    return "最小数量必须大于零";
                                }
                                else if (MinCount != null && MaxCount != null && MinCount.Value > MaxCount.Value)
                                {
                                    return "最小数量不能大于最大数量";
                                }
                            }
                        }
                        break;
                    case "MaxCount":
                        {
                            // Same comparison as MinCount, so equal counts pass here too.
                            if (MaxCount != null)
                            {
                                if (MaxCount.Value < 0)
                                {
                                    return "最大数量必须大于零";
                                }
                                else if (MinCount != null && MaxCount != null && MinCount.Value > MaxCount.Value)
                                {
                                    return "最大数量不能小于等于最小数量";
                                }
                            }
                        }
                        break;
                    case "MinProductPrice":
                        {
                            // Zero passes, and the order check matches the one in the
                            // MaxProductPrice case, so an out-of-order pair flags both properties.
                            if (MinProductPrice != null)
                            {
                                if (MinProductPrice.Value < 0)
                                {
                                    return "最小产品价格必须大于零";
                                }
                                else if (MinProductPrice != null && MaxProductPrice != null && MinProductPrice.Value > MaxProductPrice.Value)
                                {
                                    return "最小产品价格不能大于最大产品价格";
                                }
                            }
                        }
                        break;
                    case "MaxProductPrice":
                        {
                            if (MaxProductPrice != null)
                            {
                                if (MaxProductPrice.Value < 0)
                                {
                                    return "最大产品价格必须大于零";
                                }
                                else if (MinProductPrice != null && MaxProductPrice != null && MinProductPrice.Value > MaxProductPrice.Value)
                                {
                                    return "最大产品价格不能小于最小产品价格";
                                }
                            }
                        }
                        break;
                }

                // Returned for every valid value and for any property name without a case.
                return string.Empty;

               
            }
        }

        #endregion
    }
}
