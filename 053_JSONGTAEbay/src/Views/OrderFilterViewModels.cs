/*
 * Backs an editing form for a saved order filter: it unpacks an OrderFilterConditions into
 * bindable nullable properties and collections, checks them through IDataErrorInfo, and writes
 * them back as a new OrderFilterConditions through CustomFilterBLL. The constructor calls
 * GetFilterFile, which either copies the given filter or, when it is null, sets defaults for a new
 * one; SaveOrEditorFilterFile later reverses that mapping. For several numeric bounds the stored
 * filter uses zero to mean unset, so loading turns zero or below into null and saving turns null
 * into zero. The given filter object is kept for its Id and FileName, which RemoveFilterID changes
 * before a save-as and DeleteFilterFile uses to delete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// 条件筛选视图模型
    /// </summary>
    internal class OrderFilterViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Obtained once in the constructor through CreateInstances; saving and deleting both go
        /// through this instance.
        /// </summary>
        private readonly CustomFilterBLL _filterBLL;
        /// <summary>
        /// The filter being edited, or null when creating a new one. GetFilterFile reads it,
        /// SaveOrEditorFilterFile copies only its Id, and RemoveFilterID changes its Id in place,
        /// so the caller's object changes as well.
        /// </summary>
        private readonly OrderFilterConditions _sourceFilter;
        #region 条件属性数据源

        /// <summary>
        /// Country entities found in CountryCodeBll when loading; only their Code values are
        /// written back on save.
        /// </summary>
        private ObservableCollection<CountryCode> _filterCountries;
        /// <summary>
        /// Null means no bound was entered. For the price, weight, count and product price pairs
        /// the stored filter holds zero instead of null.
        /// </summary>
        private double? _maxPrice;
        private double? _minPrice;
        private double? _minWeight;
        private double? _maxWeight;
        private int? _minCount;
        private int? _maxCount;
        private double? _minProductPrice;
        private double? _maxProductPrice;
        /// <summary>
        /// Unlike the pairs above, the shipping costs and the two receiver counts are nullable in
        /// the stored filter too, so they pass through unchanged in both directions.
        /// </summary>
        private double? _maxShippingCost;
        private double? _minShippingCost;
        private double? _receiverWordCount;
        private double? _receiverCharCount;
        /// <summary>
        /// Left null when the stored filter has no statuses.
        /// </summary>
        private EbayOrderStatusCodeType[] _orderStatus;
        /// <summary>
        /// Ordering index of the saved filter; GetFilterFile gives a new filter 9999.
        /// </summary>
        private int _sort;
        private string _fileName;
        /// <summary>
        /// Never null after construction: GetFilterFile assigns this and the next two collections
        /// in both of its branches, and their setters are private, which SaveOrEditorFilterFile
        /// relies on when it calls ToArray on them.
        /// </summary>
        private ObservableCollection<string> _productSkuCodeList;
        private ObservableCollection<OrderProductPropertyCollection> _productPropertyList;
        private ObservableCollection<MemberMark> _markList;
        private ObservableCollection<MemberAliLogisticsWay> _buyerLogistics;

        private List<FilterConditionKinds> _filterConditionKindsItems;
        private FilterConditionKinds _selectOrderStatusFCKinds;
        private FilterConditionKinds _selectCountryFCKinds;
        private FilterConditionKinds _selectMarkFCKinds;
        private FilterConditionKinds _selectSkuCodeFCKinds;
        private FilterConditionKinds _selectLogistcFCKinds;
        private bool? _isContainsNumber;      //是否包含字母

        private bool? isoften;
        #endregion
        /// <summary>
        /// Pass null to start a new filter. Both fields are assigned before GetFilterFile runs
        /// because it reads _sourceFilter; its setter calls raise PropertyChanged before any view
        /// can have subscribed, so nothing is notified.
        /// </summary>
        public OrderFilterViewModels(OrderFilterConditions filter)
        {
            _sourceFilter = filter;
            _filterBLL = CustomFilterBLL.CreateInstances();
            GetFilterFile();
        }
        #region 通知事件

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // PropertyChanged is null while nothing is bound, and the check skips raising in that
            // case.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region 条件属性

        /// <summary>
        /// 国家
        /// </summary>
        public ObservableCollection<CountryCode> FilterCountries
        {
            get { return _filterCountries; }
            set
            {
                // The reference check keeps PropertyChanged from firing when the same collection
                // is set again; the items of a different collection are not compared.
                if (_filterCountries != value)
                {
                    _filterCountries = value;
                    OnPropertyChanged("FilterCountries");
                }
            }
        }

        /// <summary>
        /// 价格<=maxvalue
        /// </summary>
        public double? MaxPrice
        {
            get { return _maxPrice; }
            set
            {
                // Raising MinPrice too makes a bound view ask the indexer for MinPrice again,
                // because its range error depends on MaxPrice. Example: Min 20 and Max 10 flag
                // both fields; changing Max to 30 clears both at once.
                if (_maxPrice != value)
                {
                    _maxPrice = value;
                    OnPropertyChanged("MaxPrice");
                    OnPropertyChanged("MinPrice");
                }
            }
        }

        /// <summary>
        /// 价格>=minvalue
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



        /// <summary>
        /// 重量>=minvalue
        /// </summary>
        public double? MinWeight
        {
            get { return _minWeight; }
            set
            {
                // Unlike the price pair, the weight pair neither notifies its partner nor has a
                // case in the indexer, so no range check applies to it.
                if (_minWeight != value)
                {
                    _minWeight = value;
                    OnPropertyChanged("MinWeight");
                }
            }
        }

        /// <summary>
        /// 重量<=maxValue
        /// </summary>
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

        /// <summary>
        /// 订单件数>=minvalue
        /// </summary>
        public int? MinCount
        {
            get { return _minCount; }
            set
            {
                // Notifies MaxCount as well so that its "not below the minimum" check is evaluated
                // again, the same pairing as the price bounds.
                if (_minCount != value)
                {
                    _minCount = value;
                    OnPropertyChanged("MinCount");
                    OnPropertyChanged("MaxCount");
                }
            }
        }

        /// <summary>
        /// 订单件数<=maxvalue
        /// </summary>
        public int? MaxCount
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

        /// <summary>
        /// 产品价格>=minvalue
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

        /// <summary>
        /// 产品价格<=maxvalue
        /// </summary>
        public double? MaxProductPrice
        {
            get { return _maxProductPrice; }
            set
            {
                // Paired with MinProductPrice the same way as the price bounds so both range
                // errors refresh together.
                if (_maxProductPrice != value)
                {
                    _maxProductPrice = value;
                    OnPropertyChanged("MaxProductPrice");
                    OnPropertyChanged("MinProductPrice");
                }
            }
        }

        /// <summary>
        /// 运费<=maxvalue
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

        /// <summary>
        /// 运费>=minvalue
        /// </summary>
        public double? MinShippingCost
        {
            get { return _minShippingCost; }
            set
            {
                if (_minShippingCost != value)
                {
                    // Raises both names like MaxShippingCost does, so either shipping field's
                    // range error refreshes when the other changes.
                    _minShippingCost = value;
                    OnPropertyChanged("MaxShippingCost");
                    OnPropertyChanged("MinShippingCost");
                }
            }
        }

        /// <summary>
        /// 收件人词数量大于等于minvalue
        /// </summary>
        public double? ReceiverWordCount
        {
            get { return _receiverWordCount; }
            set
            {
                // No partner property; the indexer only rejects negative values for this and
                // ReceiverCharCount.
                if (_receiverWordCount != value)
                {
                    _receiverWordCount = value;
                    OnPropertyChanged("ReceiverWordCount");
                }
            }
        }

        /// <summary>
        /// 收件的字数大于等于minvalue
        /// </summary>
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

        /// <summary>
        /// 订单状态
        /// </summary>
        public EbayOrderStatusCodeType[] OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                // Arrays are compared by reference, so assigning a new array holding the same
                // statuses still notifies.
                if (_orderStatus != value)
                {
                    _orderStatus = value;
                    OnPropertyChanged("OrderStatus");
                }
            }
        }

        /// <summary>
        /// 排序索引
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

        /// <summary>
        /// 文件名称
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

        /// <summary>
        /// 商品货号
        /// </summary>
        public ObservableCollection<string> ProductSkuCodeList
        {
            get { return _productSkuCodeList; }
            // Private setter: the collection is replaced only by GetFilterFile, and views edit its
            // items in place.
            private set
            {
                if (_productSkuCodeList != value)
                {
                    _productSkuCodeList = value;
                    OnPropertyChanged("ProductSkuCodeList");
                }
            }
        }

        /// <summary>
        /// 多值属性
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

        /// <summary>
        /// 订单标记属性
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

        /// <summary>
        /// 买家物流属性
        /// </summary>
        public ObservableCollection<MemberAliLogisticsWay> BuyerLogistics
        {
            get { return _buyerLogistics; }
            // Public setter with no null guard of its own; the save and load methods never touch
            // this collection.
            set
            {
                if (_buyerLogistics != value)
                {
                    _buyerLogistics = value;
                    OnPropertyChanged("BuyerLogistics");
                }
            }
        }

        /// <summary>
        /// 过滤规则的类型
        /// </summary>
        public List<FilterConditionKinds> FilterConditionKindsItems
        {
            // The list of filter kinds the view can choose from for the Select…FCKinds properties
            // below.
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

        /// <summary>
        /// 订单状态的过滤类型
        /// </summary>
        public FilterConditionKinds SelectOrderStatusFCKinds
        {
            get { return _selectOrderStatusFCKinds; }
            set
            {
                // Saved and restored with the filter along with the country, mark and SKU kinds.
                if (_selectOrderStatusFCKinds != value)
                {
                    _selectOrderStatusFCKinds = value;
                    OnPropertyChanged("SelectOrderStatusFCKinds");
                }
            }
        }

        /// <summary>
        /// 国家的过滤类型
        /// </summary>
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

        /// <summary>
        /// 标记的过滤类型
        /// </summary>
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

        /// <summary>
        /// 商品货号的过滤类型
        /// </summary>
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

        /// <summary>
        /// 物流方式的过滤类型
        /// </summary>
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

        /// <summary>
        /// 地址中是否包含字母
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

        /// <summary>
        /// 加热过滤
        /// </summary>
        public bool? Isoften
        {
            get { return isoften; }
            set { if (isoften != value) { isoften = value; OnPropertyChanged("Isoften"); } }
        }
        #endregion

        #region 筛选文件操作
        /// <summary>
        /// 保存或编辑新的自定义的过滤文件
        /// </summary>
        public bool SaveOrEditorFilterFile()
        {
            // Builds a fresh OrderFilterConditions from the current property values rather than
            // editing _sourceFilter, then hands it to CustomFilterBLL.SaveData; whether the save
            // creates or updates depends on the Id copied below.
            try
            {
                OrderFilterConditions filter = new OrderFilterConditions();
                // Null bounds become 0, which GetFilterFile reads back as unset. Example: MaxPrice
                // null saves 0 and reloads as null; an entered 0 also reloads as null, since only
                // values above zero are restored.
                filter.MaxPrice = MaxPrice.HasValue ? MaxPrice.Value : 0;
                filter.MinPrice = MinPrice.HasValue ? MinPrice.Value : 0;
                filter.MinWeight = MinWeight.HasValue ? MinWeight.Value : 0;
                filter.MaxWeight = MaxWeight.HasValue ? MaxWeight.Value : 0;
                filter.MinCount = MinCount.HasValue ? MinCount.Value : 0;
                filter.MaxCount = MaxCount.HasValue ? MaxCount.Value : 0;
                filter.MinProductPrice = MinProductPrice.HasValue ? MinProductPrice.Value : 0;
                filter.MaxProductPrice = MaxProductPrice.HasValue ? MaxProductPrice.Value : 0;
                // These four are nullable in the stored filter, so a value of zero survives a save
                // and reload here.
                filter.MaxShippingCost = MaxShippingCost;
                filter.MinShippingCost = MinShippingCost;
                filter.ReceiverCharCount = ReceiverCharCount;
                filter.ReceiverWordCount = ReceiverWordCount;
                filter.Sort = Sort;
                filter.Isoftened = this.Isoften;
                // An empty selection is stored as null rather than an empty array; GetFilterFile
                // treats both the same and leaves FilterCountries untouched.
                if (FilterCountries != null && FilterCountries.Count > 0)
                {
                    filter.CountryCodes = FilterCountries.Select(c => c.Code).ToArray();
                }
                else { filter.CountryCodes = null; }
                filter.OrderOnlineStatus = OrderStatus;
                // Safe to call ToArray without a null check because GetFilterFile always assigns
                // both collections; copying to arrays detaches the stored filter from the bound
                // collections.
                filter.ProductPropertyList = ProductPropertyList.ToArray();
                filter.ProductSkuCodeList = ProductSkuCodeList.ToArray();
                if (MarkList==null||MarkList.Count==0)
                {
                    filter.MarkIdList = null;
                }
                else
                {
                    // Mark IDs are taken from SeqId, which matches the IsOnline value set below
                    // when the filter is loaded again.
                    filter.MarkIdList = MarkList.Select(m => m.SeqId).ToArray();
                }
                filter.FileName = FileName;
                // Copying the source Id makes the save an edit of that filter. With no source
                // filter, Id keeps whatever a new OrderFilterConditions starts with; after
                // RemoveFilterID it is Guid.Empty.
                if (_sourceFilter != null)
                {
                    filter.Id = _sourceFilter.Id;
                }
                filter.SelectCountryFCKinds = SelectCountryFCKinds;
                filter.SelectMarkFCKinds = SelectMarkFCKinds;
                filter.SelectSkuCodeFCKinds = SelectSkuCodeFCKinds;
                filter.SelectOrderStatusFCKinds = SelectOrderStatusFCKinds;
                filter.IsContainsNumber = IsContainsNumber;
                // Always set, so on reload GetFilterFile matches mark IDs against SeqId, the same
                // field saved above.
                filter.IsOnline = true;
                // SaveData's result is returned as is; any exception from building or saving
                // reaches the caller through the catch below.
                return _filterBLL.SaveData(filter);
            }
            catch (Exception ls)
            {
                throw ls;
            }
        }

        /// <summary>
        /// 读取自选过滤文件数据
        /// </summary>
        private void GetFilterFile()
        {
            // Runs once from the constructor. The null branch prepares an empty form; the other
            // copies every stored condition into the bindable properties.
            if (_sourceFilter != null)
            {
                #region 基本值重新复制
                // Stored values of zero or below become null so the form shows an empty box
                // instead of 0.
                MaxPrice = _sourceFilter.MaxPrice > 0 ? _sourceFilter.MaxPrice : (double?)null;
                MinPrice = _sourceFilter.MinPrice > 0 ? _sourceFilter.MinPrice : (double?)null;
                MinWeight = _sourceFilter.MinWeight > 0 ? _sourceFilter.MinWeight : (double?)null;
                MaxWeight = _sourceFilter.MaxWeight > 0 ? _sourceFilter.MaxWeight : (double?)null;
                MinCount = _sourceFilter.MinCount > 0 ? _sourceFilter.MinCount : (int?)null;
                MaxCount = _sourceFilter.MaxCount > 0 ? _sourceFilter.MaxCount : (int?)null;
                MinProductPrice = _sourceFilter.MinProductPrice > 0 ? _sourceFilter.MinProductPrice : (double?)null;
                MaxProductPrice = _sourceFilter.MaxProductPrice > 0 ? _sourceFilter.MaxProductPrice : (double?)null;
                MaxShippingCost = _sourceFilter.MaxShippingCost;
                MinShippingCost = _sourceFilter.MinShippingCost;
                ReceiverCharCount = _sourceFilter.ReceiverCharCount;
                ReceiverWordCount = _sourceFilter.ReceiverWordCount;

                #endregion
                #region 更新集合数据

                // Codes are matched case-insensitively against the known country list and unknown
                // codes are dropped. Example: stored {"us", "zz"} with only "US" known gives one
                // country. When no codes are stored, FilterCountries stays null rather than an
                // empty collection.
                if (_sourceFilter.CountryCodes != null && _sourceFilter.CountryCodes.Length > 0)
                {
                    var cl = new List<CountryCode>();
                    foreach (var item in _sourceFilter.CountryCodes)
                    {
                        // The full country list is scanned once per stored code, so the cost grows
                        // with both counts.
                        var c = CountryCodeBll.EnsureInstance().CountryCodes.FirstOrDefault(m => string.Compare(m.Code, item, true) == 0);
                        if (c != null)
                        {
                            cl.Add(c);
                        }
                    }
                    FilterCountries = new ObservableCollection<CountryCode>(cl);
                }
                if (_sourceFilter.OrderOnlineStatus != null && _sourceFilter.OrderOnlineStatus.Length > 0)
                {
                    OrderStatus = _sourceFilter.OrderOnlineStatus;
                }
                if (_sourceFilter.MarkIdList != null && _sourceFilter.MarkIdList.Length > 0)
                {
                    // IsOnline picks which ID the stored list holds: SeqId when set, LocalSeqId
                    // otherwise. Only marks still present in MarkBLL.Instance.Items are kept; IDs
                    // with no matching mark vanish silently.
                    if (_sourceFilter.IsOnline)
                    {
                        MarkList = new ObservableCollection<MemberMark>(MarkBLL.Instance.Items.Where(m => _sourceFilter.MarkIdList.Contains(m.SeqId)));
                    }
                    else
                    {
                        MarkList = new ObservableCollection<MemberMark>(MarkBLL.Instance.Items.Where(m => _sourceFilter.MarkIdList.Contains(m.LocalSeqId)));
                    }
                    
                }
                else { MarkList = new ObservableCollection<MemberMark>(); }
                if (_sourceFilter.ProductPropertyList != null)
                {
                    // Copying into a new collection means edits in the form do not change the
                    // stored array until the filter is saved.
                    ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>(_sourceFilter.ProductPropertyList);
                }
                else { ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>(); }
                if (_sourceFilter.ProductSkuCodeList != null)
                {
                    ProductSkuCodeList = new ObservableCollection<string>(_sourceFilter.ProductSkuCodeList);
                }
                else { ProductSkuCodeList = new ObservableCollection<string>(); }


                #endregion
                #region 其它必要信息
                // The condition kinds are copied as stored, with no check against
                // FilterConditionKindsItems.
                SelectOrderStatusFCKinds = _sourceFilter.SelectOrderStatusFCKinds;
                SelectCountryFCKinds = _sourceFilter.SelectCountryFCKinds;
                SelectMarkFCKinds = _sourceFilter.SelectMarkFCKinds;
                SelectSkuCodeFCKinds = _sourceFilter.SelectSkuCodeFCKinds;
                IsContainsNumber = _sourceFilter.IsContainsNumber;
                FileName = _sourceFilter.FileName;
                Sort = _sourceFilter.Sort;
                #endregion
            }
            else
            {
                // Defaults for a new filter: a high sort index and empty collections; every other
                // condition stays null.
                Sort = 9999;
                MarkList = new ObservableCollection<MemberMark>();
                ProductSkuCodeList = new ObservableCollection<string>();
                ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>();
            }
        }

        /// <summary>
        /// 删除当前的自定义的筛选文件
        /// </summary>
        public void DeleteFilterFile()
        {
            // Requires the view model to have been built with a filter, since _sourceFilter.Id is
            // read directly; after RemoveFilterID this passes Guid.Empty.
            _filterBLL.DeleteFilterFile(_sourceFilter.Id);
        }

        /// <summary>
        /// Prepares a save-as of a loaded filter: call it before SaveOrEditorFilterFile so the save
        /// does not reuse the loaded Id. Requires a non-null source filter.
        /// </summary>
        public void RemoveFilterID()
        {
            // Only an unchanged name gets the suffix, so the copy does not carry the loaded name;
            // a name already edited by the user is kept. Example: "Daily" becomes "Daily_另存".
            if (_sourceFilter.FileName == FileName)
            {
                FileName = FileName + "_另存";
            }
            // Clears the Id on the shared source object, so the next SaveOrEditorFilterFile copies
            // Guid.Empty instead of the loaded Id.
            _sourceFilter.Id = Guid.Empty;
        }

        #endregion

        #region 数据验证

        /// <summary>
        /// Collects the indexer messages for the listed properties into one text. ReceiverCharCount
        /// and ReceiverWordCount are not among them, so their messages show up only per field.
        /// </summary>
        public string Error
        {
            get
            {
                var vallist = new string[]
                {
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
                // Valid fields return an empty string and are filtered out; with every field valid
                // the result is an empty string. Example: MinPrice 20, MaxPrice 10 and no FileName
                // give three lines.
                return string.Join(Environment.NewLine, vallist.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Returns the first failing message for the named property, or an empty string when it is
        /// valid or the name has no case. A null value skips all its checks.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    #region 验证价格的大小范围
                    case "MaxPrice":
                        if (MaxPrice.HasValue)
                        {
                            if (MaxPrice.Value <= 0)
                            {
                                return "最大价格必须大于零";
                            }
                            // A comparison with a null MinPrice is false, so only an entered
                            // minimum above the maximum produces this error.
                            if (MaxPrice < MinPrice)
                            {
                                return "最大价格不能小于最小价格";
                            }
                        }
                        break;
                    case "MinPrice":
                        if (MinPrice.HasValue)
                        {
                            // Zero is allowed for the minimum price while the maximum must be
                            // above zero; saving turns either zero into the unset value anyway.
                            if (MinPrice.Value < 0)
                            {
                                return "最小价格必须大于或等于零";
                            }

                            // Same outcome as the lifted comparison alone; a null MaxPrice cannot
                            // fail the range check.
                            if (MaxPrice.HasValue)
                            {
                                if (MaxPrice < MinPrice)
                                {
                                    return "最小价格不能大于最大价格";
                                }
                            }
                        }
                        break;
                    #endregion
                    #region 验证最大运费的范围
                    case "MaxShippingCost":
                        if (MaxShippingCost.HasValue)
                        {
                            // Both shipping bounds allow zero, matching their nullable storage
                            // where zero is kept.
                            if (MaxShippingCost.Value < 0)
                            {
                                return "最大运费必须大于或等于零";
                            }
                            if (MaxShippingCost < MinShippingCost)
                            {
                                return "最大运费不能小于最小运费";
                            }
                        }
                        break;
                    case "MinShippingCost":
                        if (MinShippingCost.HasValue)
                        {
                            if (MinShippingCost.Value < 0)
                            {
                                return "最小运费必须大于或等于零";
                            }
                            if (MaxShippingCost.HasValue)
                            {
                                if (MaxShippingCost < MinShippingCost)
                                {
                                    return "最小运费不能大于最大运费";
                                }
                            }
                        }
                        break;
                    #endregion
                    #region 收件人字数，单词数

                    case "ReceiverCharCount":
                        if (ReceiverCharCount.HasValue)
                        {
                            // Only negatives are rejected, so zero passes for both receiver
                            // counts.
                            if (ReceiverCharCount.Value < 0)
                            {
                                return "收件人字数必须大于零";
                            }
                        }
                        break;
                    case "ReceiverWordCount":
                        if (ReceiverWordCount.HasValue)
                        {
                            if (ReceiverWordCount.Value < 0)
                            {
                                return "收件人单词数必须大于零";
                            }
                        }
                        break;
                    #endregion

                    case "FileName":
                        // Required for every save; a new filter starts with a null FileName and
                        // reports this error until it is named.
                        if (String.IsNullOrWhiteSpace(FileName))
                        {
                            return "搜索名称不能为空";
                        }
                        break;
                    #region 订单数量
                    case "MinCount":
                        if (MinCount.HasValue)
                        {
                            // Counts must be at least 1; the lifted comparison below is false when
                            // MaxCount is null, so a lone minimum passes.
                            if (MinCount.Value <= 0)
                            {
                                return "最小数量必须大于零";
                            }
                            if (MinCount > MaxCount)
                            {
                                return "最小数量不能大于最大数量";
                            }
                        }
                        break;
                    case "MaxCount":
                         if (MaxCount.HasValue)
                         {
                             if (MaxCount.Value <= 0)
                             {
                                 return "最大数量必须大于零";
                             }
                             // Equal minimum and maximum pass, since only a minimum strictly
                             // greater than the maximum fails.
                             if (MinCount > MaxCount)
                             {
                                 return "最大数量不能小于等于最小数量";
                             }
                         }
                         break;
                    #endregion
                    #region 产品价格
                    case "MinProductPrice":
                        if (MinProductPrice.HasValue)
                        {
                            // Both product price bounds must be above zero, unlike the order price
                            // minimum, which allows zero.
                            if (MinProductPrice.Value <= 0)
                            {
                                return "最小产品价格必须大于零";
                            }
                            if (MinProductPrice > MaxProductPrice)
                            {
                                return "最小产品价格不能大于最大产品价格";
                            }
                        }
                        break;

                    case "MaxProductPrice":
                        if (MaxProductPrice.HasValue)
                        {
                            if (MaxProductPrice.Value <= 0)
                            {
                                return "最大产品价格必须大于零";
                            }
                            // A null MinProductPrice makes this false, so a lone maximum only
                            // needs to be positive.
                            if (MaxProductPrice < MinProductPrice)
                            {
                                return "最大产品价格不能小于最小产品价格";
                            }
                        }
                        break;
                    #endregion
                }
                // Reached for valid values and for property names without a case, such as Sort or
                // the weight bounds.
                return string.Empty;
            }
        }
        #endregion
    }
}
