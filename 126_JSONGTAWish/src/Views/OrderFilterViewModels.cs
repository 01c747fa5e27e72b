/*
 * Holds the editable state of one saved order filter for a data-bound view. The constructor copies
 * an existing OrderFilterConditions into change-notifying properties, or sets defaults when none
 * is given. SaveOrEditorFilterFile later builds a fresh OrderFilterConditions from those
 * properties and passes it to OrderBLL.SaveData, carrying over the source Id when there is one.
 * DeleteFilterFile removes the record by that same Id. IDataErrorInfo checks the price and
 * shipping ranges and requires a non-blank FileName, and each range setter raises notices for both
 * ends so the paired rule is checked again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// 订单筛选条件 实体类
    /// </summary>
    internal class OrderFilterViewModels : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Fields

        /// <summary>
        /// 订单BLL
        /// </summary>
        private readonly OrderBLL _orderBLL;

        /// <summary>
        /// 数据源实体
        /// </summary>
        private readonly OrderFilterConditions _sourceFilter;

        #region 字母搜索条件

        /// <summary>
        /// Letter search value. It is 9999 for a new filter, copied from the source otherwise, and
        /// saved unchanged.
        /// </summary>
        private int _sort;

        #endregion

        #region 国家筛选条件 目的地

        /// <summary>
        /// Stays null for a new filter or when the source holds no country codes. On save, only
        /// each entry's Code is kept.
        /// </summary>
        private ObservableCollection<CountryCode> _filterCountries;

        #endregion

        #region 价格筛选条件

        /// <summary>
        /// Nullable so that an empty box means no limit. Loading turns a stored value of 0 or less
        /// into null, and saving turns null back into 0.
        /// </summary>
        private double? _maxPrice;

        private double? _minPrice;

        #endregion

        #region 运费筛选条件

        /// <summary>
        /// Shipping bounds pass through as nullable in both directions, with none of the 0 mapping
        /// used for prices.
        /// </summary>
        private double? _maxShippingCost;

        private double? _minShippingCost;

        #endregion

        #region 订单状态筛选条件

        /// <summary>
        /// Stays null unless the source holds at least one status.
        /// </summary>
        private WishOrderOnlineState[] _orderStatus;

        #endregion

        #region 订单保存名称

        private string _fileName;

        #endregion

        #region 产品SKU

        /// <summary>
        /// GetFilterFile assigns a collection in every branch, so this is never null after
        /// construction. SaveOrEditorFilterFile calls ToArray on it without a null check and
        /// depends on that.
        /// </summary>
        private ObservableCollection<string> _productSkuCodeList;

        #endregion

        #region 产品属性条件

        /// <summary>
        /// Like the SKU list, this is given a collection in every branch of GetFilterFile and is
        /// read without a null check on save.
        /// </summary>
        private ObservableCollection<OrderProductPropertyCollection> _productPropertyList;

        #endregion

        #region 标记条件

        /// <summary>
        /// Set to an empty collection in every branch of GetFilterFile that finds no stored marks,
        /// and to the matching marks otherwise.
        /// </summary>
        private ObservableCollection<MemberMark> _markList;

        #endregion

        #region 快速运达check

        /// <summary>
        /// The True/False pair stands for the three states of the stored IsWishExpress value. With
        /// neither checked, the saved filter keeps its default. With both checked, the False check
        /// is applied last on save and wins.
        /// </summary>
        private bool _isWishExpressT;

        private bool _isWishExpressF;

        #endregion

        #region 尾程物流check

        /// <summary>
        /// Same True/False pairing as the express checks, applied to AdvancedLogistics on save.
        /// </summary>
        private bool _isAdvancedLogisticsT;

        private bool _isAdvancedLogisticsF;

        #endregion

        #endregion

        #region Public Constructors

        /// <summary>
        /// 构造一个新的实例
        /// </summary>
        /// <param name="filter">The filter.</param> 
        public OrderFilterViewModels(OrderFilterConditions filter)
        {
            //设置数据源对象
            _sourceFilter = filter;
            //订单BLL
            _orderBLL = OrderBLL.CreateInstance(AppContext.CurrentShop);
            // GetFilterFile reads _sourceFilter, so it has to run after that field is assigned.
            GetFilterFile();
        }

        #endregion

        #region Attributes

        /// <summary>
        /// The property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the property changed event.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // Nothing is raised while no handler is attached, for example during the loading done
            // by the constructor.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 字母搜索条件
        /// </summary>
        public int Sort
        {
            get { return _sort; }
            set
            {
                // Notifies only on a real change, so assigning the current value again raises no
                // event.
                if (_sort != value)
                {
                    _sort = value;
                    OnPropertyChanged("Sort");
                }
            }
        }

        /// <summary>
        /// 国家筛选条件 目的地
        /// </summary>
        public ObservableCollection<CountryCode> FilterCountries
        {
            get { return _filterCountries; }
            set
            {
                // Compares references, so assigning a new collection with the same countries still
                // raises a notice.
                if (_filterCountries != value)
                {
                    _filterCountries = value;
                    OnPropertyChanged("FilterCountries");
                }
            }
        }

        /// <summary>
        /// 最大销售价格
        /// </summary>
        public double? MaxPrice
        {
            get { return _maxPrice; }
            set
            {
                if (_maxPrice != value)
                {
                    _maxPrice = value;
                    OnPropertyChanged("MaxPrice");
                    // Also raising MinPrice makes bound views query the indexer for MinPrice
                    // again, because its rule compares against MaxPrice.
                    this.OnPropertyChanged("MinPrice");
                }
            }
        }

        /// <summary>
        /// 最小销售价格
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
                    // Raises MaxPrice as well, so the "max not less than min" message is refreshed
                    // along with this field.
                    this.OnPropertyChanged("MaxPrice");

                }
            }
        }

        /// <summary>
        /// 最大运费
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
                    this.OnPropertyChanged("MinShippingCost");
                }
            }
        }

        /// <summary>
        /// 最小运费
        /// </summary>
        public double? MinShippingCost
        {
            get { return _minShippingCost; }
            set
            {
                if (_minShippingCost != value)
                {
                    _minShippingCost = value;
                    // Both shipping names are raised here too, so the paired range rule is
                    // re-checked no matter which end changed.
                    OnPropertyChanged("MaxShippingCost");
                    this.OnPropertyChanged("MinShippingCost");
                }
            }
        }

        /// <summary>
        /// 订单状态筛选条件
        /// </summary>
        public WishOrderOnlineState[] OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                // Arrays are compared by reference, so a new array with the same states still
                // counts as a change.
                if (_orderStatus != value)
                {
                    _orderStatus = value;
                    OnPropertyChanged("OrderStatus");
                }
            }
        }

        /// <summary>
        /// 订单搜索名称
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
        /// Sku 条件集合
        /// </summary>
        public ObservableCollection<string> ProductSkuCodeList
        {
            get { return _productSkuCodeList; }
            // The setter is private, so views edit this collection in place rather than replacing
            // it.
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
        /// 产品属性条件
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
        /// 销售标记 搜索条件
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
        /// 快速运达 True
        /// </summary>
        public bool IsWishExpressT
        {
            get { return _isWishExpressT; }
            set
            {
                if (_isWishExpressT != value)
                {
                    _isWishExpressT = value;
                }
            }
        }

        /// <summary>
        /// 快速运达 False
        /// </summary>
        public bool IsWishExpressF
        {
            get { return _isWishExpressF; }
            set
            {
                if (_isWishExpressF != value)
                {
                    _isWishExpressF = value;
                }
            }
        }

        /// <summary>
        /// 尾程物流 True
        /// </summary>
        public bool IsAdvancedLogisticsT
        {
            get { return _isAdvancedLogisticsT; }
            set
            {
                if (_isAdvancedLogisticsT != value)
                {
                    _isAdvancedLogisticsT = value;
                }
            }
        }

        /// <summary>
        /// 尾程物流 False
        /// </summary>
        public bool IsAdvancedLogisticsF
        {
            get { return _isAdvancedLogisticsF; }
            set
            {
                if (_isAdvancedLogisticsF != value)
                {
                    _isAdvancedLogisticsF = value;
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// 保存订单筛选文件
        /// </summary>
        public bool SaveOrEditorFilterFile()
        {
            try
            {
                #region Filter Xml
                //创建文件实体
                OrderFilterConditions filter = new OrderFilterConditions();
                // Null is saved as 0, and GetFilterFile maps 0 back to null. For example, an empty
                // MaxPrice saves as 0 and reloads as empty, while 25.5 round-trips unchanged.
                filter.MaxPrice = MaxPrice.HasValue ? MaxPrice.Value : 0;
                filter.MinPrice = MinPrice.HasValue ? MinPrice.Value : 0;
                // Shipping costs keep their null, so an empty box stays null in the saved filter.
                filter.MaxShippingCost = MaxShippingCost;
                filter.MinShippingCost = MinShippingCost;
                filter.Sort = Sort;

                #region 快速运达check

                // The two checks are applied in order, so when both are set the later false
                // assignment overwrites true.
                if (this.IsWishExpressT)
                {
                    filter.IsWishExpress = true;
                }
                if (this.IsWishExpressF)
                {
                    filter.IsWishExpress = false;
                }
                #endregion

                #region 高级物流check
                if (this.IsAdvancedLogisticsT)
                {
                    filter.AdvancedLogistics = true;
                }
                if (this.IsAdvancedLogisticsF)
                {
                    filter.AdvancedLogistics = false;
                }
                #endregion

                // An empty or missing selection is stored as null rather than as an empty array.
                if (FilterCountries != null && FilterCountries.Count > 0)
                {
                    filter.CountryCodes = FilterCountries.Select(c => c.Code).ToArray();
                }
                else
                {
                    filter.CountryCodes = null;
                }
                filter.OrderOnlineStatus = OrderStatus;
                // Both lists are copied into arrays, so later edits to the collections do not
                // change the saved filter.
                filter.ProductPropertyList = this.ProductPropertyList.ToArray();
                filter.ProductSkuCodeList = this.ProductSkuCodeList.ToArray();
                // Always true on save, so MarkIdList below holds SeqId values. On load,
                // GetFilterFile matches by SeqId when this flag is true and by LocalSeqId
                // otherwise.
                filter.isOnlineMark = true;
                // No selected marks is stored as null, which the loader treats the same as an
                // empty list.
                if (this.MarkList == null || this.MarkList.Count == 0)
                {
                    filter.MarkIdList = null;
                }
                else
                {
                    filter.MarkIdList = this.MarkList.Select(m => m.SeqId).ToArray();
                }


                filter.FileName = FileName;
                #endregion

                // A new filter gets no Id here. An edited one carries the source Id into the
                // object that is saved.
                if (_sourceFilter != null)
                {
                    filter.Id = _sourceFilter.Id;
                }
                // Returns whatever boolean SaveData reports.
                return _orderBLL.SaveData(filter);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 获取订单搜索文件信息 
        /// </summary>
        private void GetFilterFile()
        {
            // With a source filter every field is loaded from it. Without one, only Sort and the
            // three list collections get defaults.
            if (_sourceFilter != null)
            {
                //最大价格
                if (_sourceFilter.MaxPrice > 0)
                {
                    // A stored price of 0 or less loads as null so the box shows empty. For
                    // example, a stored 0 becomes null and a stored 12 stays 12.
                    MaxPrice = _sourceFilter.MaxPrice;
                }
                else
                {
                    MaxPrice = null;
                }

                //最小价格
                if (_sourceFilter.MinPrice > 0)
                {
                    MinPrice = _sourceFilter.MinPrice;
                }
                else
                {
                    MinPrice = null;
                }

                //最大运费
                MaxShippingCost = _sourceFilter.MaxShippingCost;

                //最小运费
                MinShippingCost = _sourceFilter.MinShippingCost;

                #region 快速运达
                // Each check is set only by its matching stored value, and both start unchecked.
                if (_sourceFilter.IsWishExpress == true)
                {
                    // Writes the backing field directly. The setter raises no notice, so this has
                    // the same effect as assigning the property.
                    this._isWishExpressT = true;
                }

                if (_sourceFilter.IsWishExpress == false)
                {
                    this.IsWishExpressF = true;
                }
                #endregion


                #region 高级物流

                // A stored true checks only the True box and a stored false only the False box,
                // matching how the save step writes the value back.
                if (_sourceFilter.AdvancedLogistics == true)
                {
                    this.IsAdvancedLogisticsT = true;
                }

                if (_sourceFilter.AdvancedLogistics == false)
                {
                    this.IsAdvancedLogisticsF = true;
                }

                #endregion


                //国家
                if (_sourceFilter.CountryCodes != null && _sourceFilter.CountryCodes.Length > 0)
                {
                    // Rebuilds a CountryCode for each stored code. The English name is taken from
                    // the first WishCountryInfo entry whose code matches ignoring case, and the
                    // other constructor arguments are empty strings and zeros.
                    List<CountryCode> countryCodes = new List<CountryCode>();
                    foreach (var item in _sourceFilter.CountryCodes)
                    {
                        CountryCode countryCode = new CountryCode(item, WishCountryInfo.EnsureInstance().Datas.FirstOrDefault(c => string.Compare(c.CountryCode, item, true) == 0).CountryEnName, string.Empty, string.Empty, 0, 0);
                        if (countryCode != null)
                        {
                            countryCodes.Add(countryCode);
                        }
                    }
                    // Assigned only when codes exist, so FilterCountries otherwise keeps its null.
                    FilterCountries = new ObservableCollection<CountryCode>(countryCodes);
                }

                //订单状态
                if (_sourceFilter.OrderOnlineStatus != null && _sourceFilter.OrderOnlineStatus.Length > 0)
                {
                    // An empty stored array is not copied, which leaves OrderStatus null.
                    OrderStatus = _sourceFilter.OrderOnlineStatus;
                }

                if (_sourceFilter.MarkIdList != null && _sourceFilter.MarkIdList.Length > 0)
                {
                    // Stored ids are matched against the marks in MarkBLL.Instance.Items, and ids
                    // with no matching mark are dropped. For example, if the stored list is {3, 7}
                    // and only mark 3 exists, MarkList holds one mark.
                    if (_sourceFilter.isOnlineMark == true)
                    {
                        MarkList = new ObservableCollection<MemberMark>(MarkBLL.Instance.Items.Where(m => _sourceFilter.MarkIdList.Contains(m.SeqId)));
                    }
                    else
                    {
                        MarkList = new ObservableCollection<MemberMark>(MarkBLL.Instance.Items.Where(m => _sourceFilter.MarkIdList.Contains(m.LocalSeqId)));
                    }

                }
                else
                {
                    MarkList = new ObservableCollection<MemberMark>();
                }


                //产品属性
                if (_sourceFilter.ProductPropertyList != null)
                {
                    // The collection is built from a copy of the stored array's items, so adding
                    // or removing entries does not alter the source array.
                    ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>(_sourceFilter.ProductPropertyList);
                }
                else
                {
                    ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>();
                }

                //Sku code列表
                if (_sourceFilter.ProductSkuCodeList != null)
                {
                    // A missing stored list becomes an empty collection, keeping this property
                    // non-null for the save step.
                    ProductSkuCodeList = new ObservableCollection<string>(_sourceFilter.ProductSkuCodeList);
                }
                else
                {
                    ProductSkuCodeList = new ObservableCollection<string>();
                }

                //文件名称
                FileName = _sourceFilter.FileName;

                #region 搜索字母

                // The stored Sort is copied as is, with no default applied.
                this.Sort = _sourceFilter.Sort;

                #endregion
            }
            else
            {
                // Prices, shipping costs, countries, status and file name stay null for a new
                // filter. Only these four members are initialised here.
                this.Sort = 9999;
                this.MarkList = new ObservableCollection<MemberMark>();
                this.ProductSkuCodeList = new ObservableCollection<string>();
                this.ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>();
            }
        }

        /// <summary>
        /// 删除订单筛选文件 
        /// </summary>
        public void DeleteFilterFile()
        {
            // Uses the source filter's Id, so this needs the instance to have been constructed
            // with a non-null filter.
            _orderBLL.DeleteFilterFile(_sourceFilter.Id);
        }

        #endregion

        #region 数据验证

        /// <summary>
        /// 验证错误信息
        /// </summary>
        public string Error
        {
            get
            {
                // Collects the indexer messages for the five checked fields.
                string[] ERR = new string[] {
                this["MaxPrice"],
                this["MinPrice"],
                this["MaxShippingCost"],
                this["MinShippingCost"],
                this["FileName"]};
                // Blank messages are dropped and the rest are joined one per line. A fully valid
                // state gives an empty string.
                return string.Join(Environment.NewLine, ERR.Where(e => !string.IsNullOrWhiteSpace(e)));
            }

        }

        /// <summary>
        /// 验证字段的错误信息
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "MaxPrice":
                        // MaxPrice must be above zero while MinPrice may be zero. For example,
                        // MaxPrice 10 with MinPrice 20 makes both fields report an error.
                        if (MaxPrice != null && MaxPrice <= 0)
                            return "最大价格必须大于零";
                        if (MaxPrice != null && MinPrice != null && MaxPrice < MinPrice)
                            return "最大价格不能小于最小价格";
                        break;
                    case "MinPrice":
                        if (MinPrice != null && MinPrice < 0)
                            return "最小价格必须大于或等于零";
                        if (MinPrice != null && MaxPrice != null && MinPrice > MaxPrice)
                            return "最小价格不能大于最大价格";
                        break;
                    case "MaxShippingCost":
                        // Both shipping bounds allow zero. Only negative values or a reversed
                        // range are reported.
                        if (MaxShippingCost != null && MaxShippingCost < 0)
                            return "最大运费必须大于或等于零";
                        if (MaxShippingCost != null && MinShippingCost != null && MaxShippingCost < MinShippingCost)
                            return "最大运费不能小于最小价格";
                        break;
                    case "MinShippingCost":
                        if (MinShippingCost != null && MinShippingCost < 0)
                            return "最小运费必须大于或等于零";
                        if (MaxShippingCost != null && MinShippingCost != null && MinShippingCost > MaxShippingCost)
                            return "最小运费不能大于最大价格";
                        break;
                    case "FileName":
                        // FileName is required, so a new filter shows an error until a name is
                        // entered.
                        if (string.IsNullOrWhiteSpace(FileName))
                            return "搜索名称不能为空";
                        break;
                    default:
                        break;
                }

                // An empty string means valid. This also applies to any column name not listed
                // above.
                return string.Empty;
            }
        }
        #endregion
    }
}
