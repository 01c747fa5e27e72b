/*
 * Holds the editable state of one issue filter for the filter window and converts between that
 * state and the IssueFilter entity. The constructor always fills IssueStatus with the display name
 * of every AliIssueStatusEnum value. It then copies a given filter's fields, resolving stored shop
 * identities and country codes into OnlineShop and CountryCode objects; without a filter it starts
 * with empty collections. IDataErrorInfo supplies per-field messages through the indexer and Error
 * gathers them for the save check, while SaveOrEditorFilterFile rebuilds an IssueFilter from the
 * current state and hands it to IssueFilterBLL.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    [Serializable]
    class IssueFilterViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        IssueFilterBLL bll;

        /// <summary>
        /// Event subscribers live in an explicit field so that NonSerialized can be applied to it,
        /// keeping handlers out of serialized data; the custom add and remove accessors forward to
        /// this field.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Guid.Empty for a new filter, otherwise the loaded filter's Id; it is copied unchanged
        /// into every IssueFilter that is saved.
        /// </summary>
        Guid Id;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Called by the property setters, each of which calls it only when the assigned value
        /// differs from the stored one.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool HasId
        {
            get { return (Id != Guid.Empty); }
        }

        string _filterName;
        public string FilterName
        {
            get { return _filterName; }
            set
            {
                if (_filterName != value)
                {
                    _filterName = value;
                    OnPropertyChanged("FilterName");
                }
            }
        }
        /// <summary>
        /// Collection setters compare references, so replacing a collection with a new instance
        /// raises a notification, while adding to or clearing the existing instance relies on
        /// ObservableCollection's own change events.
        /// </summary>
        ObservableCollection<OnlineShop> _shops;
        public ObservableCollection<OnlineShop> Shops
        {
            get { return _shops; }
            set
            {
                if (_shops != value)
                {
                    _shops = value;
                    OnPropertyChanged("Shops");
                }
            }
        }
        /// <summary>
        /// Filled by the constructor with the display name of every status value; the statuses that
        /// get saved are passed to SaveOrEditorFilterFile separately and are not read from here.
        /// </summary>
        string[] _issueStatus;
        public string[] IssueStatus
        {
            get { return _issueStatus; }
            set
            {
                if (_issueStatus != value)
                {
                    _issueStatus = value;
                    OnPropertyChanged("IssueStatus");
                }
            }
        }

        int? _buyerNameChar;
        public int? BuyersNameChar
        {
            get { return _buyerNameChar; }
            set
            {
                if (_buyerNameChar != value)
                {
                    _buyerNameChar = value;
                    OnPropertyChanged("BuyersNameChar");
                }
            }
        }

        int? _buyerNameWord;
        public int? BuyerNameWord
        {
            get { return _buyerNameWord; }
            set
            {
                if (_buyerNameWord != value)
                {
                    _buyerNameWord = value;
                    OnPropertyChanged("BuyerNameWord");
                }
            }
        }
        ObservableCollection<CountryCode> _countryName;
        public ObservableCollection<CountryCode> CountryName
        {
            get { return _countryName; }
            set
            {
                if (_countryName != value)
                {
                    _countryName = value;
                    OnPropertyChanged("CountryName");
                }
            }
        }

        double? _minProductAmount;
        public double? MinProductAmount
        {
            get { return _minProductAmount; }
            set
            {
                if (_minProductAmount != value)
                {
                    _minProductAmount = value;
                    OnPropertyChanged("MinProductAmount");
                }
            }
        }

        double? _maxProductAmount;
        public double? MaxProductAmount
        {
            get { return _maxProductAmount; }
            set
            {
                if (_maxProductAmount != value)
                {
                    _maxProductAmount = value;
                    OnPropertyChanged("MaxProductAmount");
                }
            }
        }

        double? _minLimitRefundAmount;
        public double? MinLimitRefundAmount
        {
            get { return _minLimitRefundAmount; }
            set
            {
                if (_minLimitRefundAmount != value)
                {
                    _minLimitRefundAmount = value;
                    OnPropertyChanged("MinLimitRefundAmount");
                }
            }
        }

        double? _maxLimitRefundAmount;
        public double? MaxLimitRefundAmount
        {
            get { return _maxLimitRefundAmount; }
            set
            {
                if (_maxLimitRefundAmount != value)
                {
                    _maxLimitRefundAmount = value;
                    OnPropertyChanged("MaxLimitRefundAmount");
                }
            }
        }
        ObservableCollection<string> _skuCode;
        public ObservableCollection<string> SkuCode
        {
            get { return _skuCode; }
            set
            {
                if (_skuCode != value)
                {
                    _skuCode = value;
                    OnPropertyChanged("SkuCode");
                }
            }
        }
        ObservableCollection<string> _skuProperties;
        public ObservableCollection<string> SkuProperties
        {
            get { return _skuProperties; }
            set
            {
                if (_skuProperties != value)
                {
                    _skuProperties = value;
                    OnPropertyChanged("SkuProperties");
                }
            }
        }
        /// <summary>
        /// A new filter keeps 999, while a loaded filter overwrites it with its own value.
        /// </summary>
        int _orderById = 999;
        public int OrderById
        {
            get { return _orderById; }
            set
            {
                if (_orderById != value)
                {
                    _orderById = value;
                    OnPropertyChanged("OrderById");
                }
            }
        }

        public IssueFilterViewModel(IssueFilter filter = null)
        {
            this.bll = IssueFilterBLL.Create();


            // Set before the filter branch so that new and loaded filters both get the full status
            // list.
            IssueStatus = ((AliIssueStatusEnum[])Enum.GetValues(typeof(AliIssueStatusEnum))).Select(item => DisplayHelper.GetDisplayName(item)).ToArray();

            if (filter != null)
            {
                this.Id = filter.Id;
                this.OrderById = filter.OrderById;
                this.BuyersNameChar = filter.BuyersNameChar;
                this.BuyerNameWord = filter.BuyersNameWord;
                this.FilterName = filter.FilterName;

                this.MaxLimitRefundAmount = filter.MaxLimitRefundAmount;
                this.MaxProductAmount = filter.MaxProductAmount;
                this.MinLimitRefundAmount = filter.MinLimitRefundAmount;
                this.MinProductAmount = filter.MinProductAmount;

                // New collections are built from the filter's arrays, so edits made in the window
                // stay in the view model until a save builds a fresh entity.
                this.SkuProperties = new ObservableCollection<string>(filter.SkuProperties);
                this.SkuCode = new ObservableCollection<string>(filter.SkuCode);

                var shops = new List<OnlineShop>();
                // Only shops present in AppContext.AssociatedShops are kept, in that list's order,
                // and a stored identity with no matching shop is dropped.
                foreach (var item in AppContext.AssociatedShops)
                {
                    if (filter.Shops.Contains(item.ShopIdentity))
                    {
                        shops.Add(item);
                    }
                }
                this.Shops = new ObservableCollection<OnlineShop>(shops);

                var contrys = CountryCodeBll.EnsureInstance().CountryCodes;
                var conryNames = new List<CountryCode>();
                foreach (string item in filter.CountryName)
                {
                    // A code with no match in the country table adds a null entry, because
                    // FirstOrDefault returns null for a reference type.
                    conryNames.Add(contrys.FirstOrDefault(i => i.Code == item));
                }
                this.CountryName = new ObservableCollection<CountryCode>(conryNames);
            }
            else
            {
                this.Shops = new ObservableCollection<OnlineShop>();
                this.CountryName = new ObservableCollection<CountryCode>();
                this.SkuProperties = new ObservableCollection<string>();
                this.SkuCode = new ObservableCollection<string>();
            }
        }

        public bool SaveOrEditorFilterFile(AliIssueStatusEnum[] status)
        {
            // The entity is rebuilt from the current state on every save: collections are
            // flattened back to shop identities and country codes, and IssueStatus comes from the
            // caller's argument.
            var filter = new IssueFilter
            {
                Id = this.Id,
                OrderById = this.OrderById,
                BuyersNameChar = this.BuyersNameChar,
                BuyersNameWord = this.BuyerNameWord,
                CountryName = CountryName.Select(n => n.Code).ToArray(),
                FilterName = this.FilterName,
                IssueStatus = status,
                MaxLimitRefundAmount = this.MaxLimitRefundAmount,
                MaxProductAmount = this.MaxProductAmount,
                MinLimitRefundAmount = this.MinLimitRefundAmount,
                MinProductAmount = this.MinProductAmount,
                Shops = Shops.Select(i => i.ShopIdentity).ToArray(),
                SkuCode = this.SkuCode.ToArray(),
                SkuProperties = this.SkuProperties.ToArray()
            };

            // Returns the business layer's result, which the window uses to decide whether to
            // close.
            return bll.SaveOrEditorFilterFile(filter);
        }

        public bool DeleteFilterFile(Guid name)
        {
            return bll.DeleteFilterFile(name);
        }

        #region 数据验证

        public string Error
        {
            get
            {
                // Checked in this fixed order, so messages appear in it; a min/max conflict is
                // reported under both fields, so a minimum price of 10 with a maximum of 5 yields
                // both price messages.
                string[] errors = new string[] {
                    this["MaxProductAmount"],
                    this["MinProductAmount"],
                    this["MaxLimitRefundAmount"],
                    this["MinLimitRefundAmount"],
                    this["BuyersNameChar"],
                    this["BuyerNameWord"],
                    this["FilterName"]
                };
                // Empty messages are filtered out, so the result is an empty string when every
                // checked field is valid.
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Column names not listed fall through to an empty string, meaning no error, and
                // null numeric fields are never in error.
                switch (columnName)
                {
                    case "MaxProductAmount":
                        if (this.MaxProductAmount.HasValue)
                        {
                            // Zero is rejected for the maximum price but allowed for the minimum.
                            if (this.MaxProductAmount <= 0)
                            {
                                return "最大单价必须大于零";
                            }
                            // A nullable comparison with a null minimum is false, so the range
                            // check applies only when both bounds are set, and equal bounds pass.
                            if (this.MaxProductAmount < this.MinProductAmount)
                            {
                                return "最大单价不能小于最小价格";
                            }
                        }
                        break;
                    case "MinProductAmount":
                        if (this.MinProductAmount.HasValue)
                        {
                            if (this.MinProductAmount < 0)
                            {
                                return "最小单价必须大于或等于零";
                            }
                            if (this.MinProductAmount.HasValue)
                            {
                                // Applies the same pairwise range check as the maximum, from the
                                // minimum field's side.
                                if (this.MaxProductAmount < this.MinProductAmount)
                                {
                                    return "最小单价不能大于最大价格";
                                }
                            }
                        }
                        break;

                    case "MaxLimitRefundAmount":
                        if (this.MaxLimitRefundAmount.HasValue)
                        {
                            // A refund maximum of zero is accepted, unlike the price maximum.
                            if (this.MaxLimitRefundAmount < 0)
                            {
                                return "最大退款金额必须大于或等于零";
                            }
                            if (this.MaxLimitRefundAmount < this.MinLimitRefundAmount)
                            {
                                return "最大退款金额不能小于最小价格";
                            }
                        }
                        break;
                    case "MinLimitRefundAmount":
                        if (this.MinLimitRefundAmount.HasValue)
                        {
                            if (this.MinLimitRefundAmount < 0)
                            {
                                return "最小退款金额必须大于或等于零";
                            }
                            if (this.MinLimitRefundAmount.HasValue)
                            {
                                if (this.MaxLimitRefundAmount < this.MinLimitRefundAmount)
                                {
                                    return "最小退款金额不能大于最大价格";
                                }
                            }
                        }
                        break;

                    case "BuyersNameChar":
                        if (this.BuyersNameChar.HasValue)
                        {
                            // Only negative counts are rejected, so zero passes.
                            if (this.BuyersNameChar < 0)
                            {
                                return "买家名称字数必须大于零";
                            }
                        }
                        break;
                    case "BuyerNameWord":
                        if (this.BuyerNameWord.HasValue)
                        {
                            if (this.BuyerNameWord < 0)
                            {
                                return "买家名称单词数必须大于零";
                            }
                        }
                        break;
                    case "FilterName":
                        // Null, empty and whitespace-only names all fail, which makes the name the
                        // only field that must be filled in.
                        if (string.IsNullOrWhiteSpace(this.FilterName))
                        {
                            return "模版名称不能为空";
                        }
                        break;

                }
                return string.Empty;
            }
        }
        #endregion
    }
}
