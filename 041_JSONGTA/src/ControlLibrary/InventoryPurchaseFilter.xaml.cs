/*
 * Provides a dialog for creating or editing a saved inventory purchase search scheme: a name plus
 * optional lower and upper bounds on unit cost, weight, stock quantity, creation time, purchase
 * quantity and 7, 30 and 60 day average daily sales, with on-sale and category choices. The window
 * builds a private ViewModel from an optional FilterInfo and uses it as DataContext, and its
 * button handlers call into it. The view model copies the FilterInfo into properties and validates
 * them through IDataErrorInfo. On save it writes them back into a FilterInfo that InventoryBLL
 * persists; on delete it removes the scheme by Id through the same BLL.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryPurchaseFilter.xaml
    /// </summary>
    public partial class InventoryPurchaseFilter : BaseWindow
    {
        /// <summary>
        /// Same instance as the DataContext, so the click handlers act on exactly the state the
        /// bound controls edit.
        /// </summary>
        private ViewModel _viewModel;
        /// <summary>
        /// A null filter means a new scheme. A non-null one is edited in place and can also be
        /// deleted.
        /// </summary>
        public InventoryPurchaseFilter(FilterInfo filter = null)
        {
            InitializeComponent();
            // The ViewModel is fully built before it is assigned, so the property changes it
            // raises while loading the filter have no subscribers yet. The null check in
            // OnPropertyChanged keeps that from throwing.
            this.DataContext = _viewModel = new ViewModel(filter);

            if (filter != null)
            {
                // The delete button is shown only in edit mode, which is the only case where the
                // view model holds a FilterInfo whose Id Delete can use.
                butDelete.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Asks for confirmation with the scheme name wrapped in bold markup, then deletes it and
        /// closes the window. Declining the prompt leaves the window open and unchanged.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            //删除文件
            if (MessageBoxHelper.Confirm(string.Format("确定删除 <b>{0}</b> ", _viewModel.FileName)))
            {
                // The dialog result carries whether the deletion was reported as successful.
                // Setting DialogResult in WPF requires the window to have been opened with
                // ShowDialog.
                this.DialogResult = _viewModel.Delete();
                this.Close();
            }
        }

        /// <summary>
        /// Validates every field first through Error and saves only when no message is present. It
        /// closes with true only if Save succeeds; a false from Save leaves the window open without
        /// any message.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Error is an empty string when every rule passes, so any non-blank text means at
                // least one field is invalid.
                if (string.IsNullOrWhiteSpace(_viewModel.Error))
                {
                    //保存采购查询方案
                    if (_viewModel.Save())
                    {
                        this.DialogResult = true;
                        this.Close();
                    }
                }
                else
                {
                    // Error already holds one message per line, so all the messages appear in one
                    // box. For example, an inverted price range yields two lines, one from each
                    // bound.
                    MessageBoxHelper.ShowMessage(string.Join(Environment.NewLine, _viewModel.Error));
                }
            }
            catch (Exception ex)
            {
                // Any exception raised while saving, including one thrown inside InventoryBLL, is
                // shown as its message and the dialog stays open for correction.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Ends the dialog without saving or deleting anything. Setting DialogResult closes a
            // window shown with ShowDialog, and the value passed here is true.
            this.DialogResult = true;
        }

        /// <summary>
        /// Holds the editable bounds of one scheme, reports per-field validation through
        /// IDataErrorInfo, and maps to and from FilterInfo. Every range pair is optional: a null
        /// bound applies no limit on that side and skips the checks that involve it.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// Null when creating a scheme. Otherwise it is the caller's FilterInfo, which Save
            /// updates directly and Delete uses for its Id.
            /// </summary>
            private readonly FilterInfo _filterInfo;
            /// <summary>
            /// Obtained once through EnsureInstance in the constructor and used by both Save and
            /// Delete.
            /// </summary>
            private readonly InventoryBLL _inventoryBLL;

            /// <summary>
            /// Reads InventoryCategoryBLL.Current on every access instead of caching it, giving the
            /// view a path to the category BLL through its DataContext.
            /// </summary>
            public InventoryCategoryBLL InventoryCategoryBLL
            {
                get { return InventoryCategoryBLL.Current; }
            }

            public ViewModel(FilterInfo filter)
            {
                _inventoryBLL = InventoryBLL.EnsureInstance();

                _filterInfo = filter;
                // Fields are loaded only in edit mode. A new scheme starts with every property
                // null, so only the FileName rule fails until a name is typed.
                if (_filterInfo != null)
                {
                    GetFilterData();
                }
            }

            /// <summary>
            /// The attribute targets the compiler-generated delegate field behind the event, not
            /// the event itself.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// The names passed by the setters must match the property names exactly, or bindings
            /// and validation tied to that property will not refresh.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private string _fileName;
            /// <summary>
            /// The scheme's display name. It is required by validation and shown in the delete
            /// confirmation.
            /// </summary>
            public string FileName
            {
                get { return _fileName; }
                set
                {
                    // Each setter stores the value and notifies only when it actually changes, so
                    // assigning the same value raises no event. Every property below follows this
                    // pattern.
                    if (_fileName != value)
                    {
                        _fileName = value;
                        OnPropertyChanged("FileName");
                    }
                }
            }

            private decimal? _minUnitCost;
            public decimal? MinUnitCost
            {
                get { return _minUnitCost; }
                set
                {
                    // Nullable comparison: going from null to a value, or from a value back to
                    // null, counts as a change and raises the notification.
                    if (_minUnitCost != value)
                    {
                        _minUnitCost = value;
                        OnPropertyChanged("MinUnitCost");
                    }
                }
            }

            private decimal? _maxUnitCost;
            public decimal? MaxUnitCost
            {
                get { return _maxUnitCost; }
                set
                {
                    if (_maxUnitCost != value)
                    {
                        _maxUnitCost = value;
                        OnPropertyChanged("MaxUnitCost");
                    }
                }
            }

            private decimal? _minWeight;
            public decimal? MinWeight
            {
                get { return _minWeight; }
                set
                {
                    if (_minWeight !=value)
                    {
                        _minWeight = value;
                        OnPropertyChanged("MinWeight");
                    }
                }
            }

            private decimal? _maxWeight;
            public decimal? MaxWeight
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

            private int? _minQuantity;
            public int? MinQuantity
            {
                get { return _minQuantity; }
                set
                {
                    if (_minQuantity != value)
                    {
                        _minQuantity = value;
                        OnPropertyChanged("MinQuantity");
                    }
                }
            }

            private int? _maxQuantity;
            public int? MaxQuantity
            {
                get { return _maxQuantity; }
                set
                {
                    if (_maxQuantity != value)
                    {
                        _maxQuantity = value;
                        OnPropertyChanged("MaxQuantity");
                    }
                }
            }

            /// <summary>
            /// OnSale and CategoryId have no validation case, so any value, including null, is
            /// accepted and saved as is.
            /// </summary>
            private bool? _onSale;
            public bool? OnSale
            {
                get { return _onSale; }
                set
                {
                    if (_onSale != value)
                    {
                        _onSale = value;
                        OnPropertyChanged("OnSale");
                    }
                }
            }

            private int? _categoryId;
            public int? CategoryId
            {
                get { return _categoryId; }
                set
                {
                    if (_categoryId != value)
                    {
                        _categoryId = value;
                        OnPropertyChanged("CategoryId");
                    }
                }
            }

            /// <summary>
            /// The backing field names differ from the property. Notifications and validation both
            /// use the property name MinCreateDateTime.
            /// </summary>
            private DateTime? _minCreateTime;
            public DateTime? MinCreateDateTime
            {
                get { return _minCreateTime; }
                set
                {
                    if (_minCreateTime != value)
                    {
                        _minCreateTime = value;
                        OnPropertyChanged("MinCreateDateTime");
                    }
                }
            }

            private DateTime? _maxCreateTime;
            public DateTime? MaxCreateDateTime
            {
                get { return _maxCreateTime; }
                set
                {
                    if (_maxCreateTime != value)
                    {
                        _maxCreateTime = value;
                        OnPropertyChanged("MaxCreateDateTime");
                    }
                }
            }

            private int? _minBuyQuantity;
            public int? MinBuyQuantity
            {
                get { return _minBuyQuantity; }
                set
                {
                    if (_minBuyQuantity != value)
                    {
                        _minBuyQuantity = value;
                        OnPropertyChanged("MinBuyQuantity");
                    }
                }
            }

            private int? _maxBuyQuantity;
            public int? MaxBuyQuantity
            {
                get { return _maxBuyQuantity; }
                set
                {
                    if (_maxBuyQuantity != value)
                    {
                        _maxBuyQuantity = value;
                        OnPropertyChanged("MaxBuyQuantity");
                    }
                }
            }

            /// <summary>
            /// The 7, 30 and 60 day average sales bounds are double? values, so fractional daily
            /// rates can be entered, unlike the int? quantity bounds.
            /// </summary>
            private double? _minAvgQuantity7;
            public double? MinAvgQuantity7
            {
                get { return _minAvgQuantity7; }
                set
                {
                    if (_minAvgQuantity7 != value)
                    {
                        _minAvgQuantity7 = value;
                        OnPropertyChanged("MinAvgQuantity7");
                    }
                }
            }

            private double? _maxAvgQuantity7;
            public double? MaxAvgQuantity7
            {
                get { return _maxAvgQuantity7; }
                set
                {
                    if (_maxAvgQuantity7 != value)
                    {
                        _maxAvgQuantity7 = value;
                        OnPropertyChanged("MaxAvgQuantity7");
                    }
                }
            }


            private double? _minAvgQuantity30;
            public double? MinAvgQuantity30
            {
                get { return _minAvgQuantity30; }
                set
                {
                    if (_minAvgQuantity30 != value)
                    {
                        _minAvgQuantity30 = value;
                        OnPropertyChanged("MinAvgQuantity30");
                    }
                }
            }

            private double? _maxAvgQuantity30;
            public double? MaxAvgQuantity30
            {
                get { return _maxAvgQuantity30; }
                set
                {
                    if (_maxAvgQuantity30 != value)
                    {
                        _maxAvgQuantity30 = value;
                        OnPropertyChanged("MaxAvgQuantity30");
                    }
                }
            }

            private double? _minAvgQuantity60;
            public double? MinAvgQuantity60
            {
                get { return _minAvgQuantity60; }
                set
                {
                    if (_minAvgQuantity60 != value)
                    {
                        _minAvgQuantity60 = value;
                        OnPropertyChanged("MinAvgQuantity60");
                    }
                }
            }

            private double? _maxAvgQuantity60;
            public double? MaxAvgQuantity60
            {
                get { return _maxAvgQuantity60; }
                set
                {
                    if (_maxAvgQuantity60 != value)
                    {
                        _maxAvgQuantity60 = value;
                        OnPropertyChanged("MaxAvgQuantity60");
                    }
                }
            }

            /// <summary>
            /// Builds the whole-form message by evaluating the indexer for each listed property
            /// name. OnSale and CategoryId are not listed, and the order of the entries sets the
            /// order of the messages.
            /// </summary>
            public string Error
            {
                get
                {
                    string[] validationProperties =
                    {
                        this["FileName"],
                        this["MinUnitCost"],
                        this["MaxUnitCost"],
                        this["MinWeight"],
                        this["MaxWeight"],
                        this["MinQuantity"],
                        this["MaxQuantity"],
                        this["MinCreateDateTime"],
                        this["MaxCreateDateTime"],
                        this["MaxBuyQuantity"],
                        this["MinBuyQuantity"],
                        this["MinAvgQuantity7"],
                        this["MinAvgQuantity30"],
                        this["MinAvgQuantity60"],
                        this["MaxAvgQuantity7"],
                        this["MaxAvgQuantity30"],
                        this["MaxAvgQuantity60"]
                    };

                    // Blank results are dropped and the rest are joined with new lines. Example:
                    // MinUnitCost 10 with MaxUnitCost 5 fails both the MinUnitCost and MaxUnitCost
                    // checks, so two lines are returned, the minimum's message first.
                    return String.Join(Environment.NewLine, validationProperties.Where(e => !String.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// Per-property rule, also used by Error. It returns a message for the first broken
            /// rule of that property, or an empty string when the rules pass or the name is not
            /// handled.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "FileName":
                            // Whitespace-only names count as empty, so a name made only of spaces
                            // cannot be saved.
                            if (String.IsNullOrWhiteSpace(FileName))
                            {
                                return "搜索名称不能为空";
                            }
                            break;
                        case "MinUnitCost":
                            if (MinUnitCost.HasValue)
                            {
                                // The minimum price may be zero but not negative. Compare the
                                // maximum, which must be strictly above zero.
                                if (MinUnitCost.Value < 0)
                                {
                                    return "最小价格必须大于或等于零";
                                }

                                // Both ends report an inverted range, each with its own wording,
                                // so whichever of the two fields is checked flags it. Equal bounds
                                // pass because only strictly less is rejected: min 5 and max 5 is
                                // valid.
                                if (MaxUnitCost.HasValue && MaxUnitCost < MinUnitCost)
                                {
                                    return "最小价格不能大于最大价格";
                                }
                            }
                            break;

                        case "MaxUnitCost":
                            if (MaxUnitCost.HasValue)
                            {
                                // A maximum of 0 is rejected even with no minimum set. Max 0 with
                                // min null fails here, while min 0 with max null passes.
                                if (MaxUnitCost <= 0)
                                {
                                    return "最大价格必须大于零";
                                }

                                if (MinUnitCost.HasValue && MaxUnitCost < MinUnitCost)
                                {
                                    return "最大价格不能小于最小价格";
                                }
                            }
                            break;

                        case "MinWeight":
                            if (MinWeight.HasValue)
                            {
                                if (MinWeight.Value < 0)
                                {
                                    return "最小重量必须大于或等于零";
                                }

                                // Weight follows the same rules as price: the minimum may be zero,
                                // the maximum must be positive, and equal bounds pass.
                                if (MaxWeight.HasValue && MaxWeight < MinWeight)
                                {
                                    return "最小重量不能大于最大重量";
                                }
                            }
                            break;

                        case "MaxWeight":
                            if (MaxWeight.HasValue)
                            {
                                if (MaxWeight <= 0)
                                {
                                    return "最大重量必须大于零";
                                }

                                if (MinWeight.HasValue && MaxWeight < MinWeight)
                                {
                                    return "最大重量不能小于最小重量";
                                }
                            }
                            break;

                        // Stock quantity has no sign rule, so negative bounds are allowed; only an
                        // inverted range fails.
                        case "MinQuantity":
                            if (MinQuantity.HasValue)
                            {
                                if (MaxQuantity.HasValue && MaxQuantity < MinQuantity)
                                {
                                    return "最小库存不能大于最大库存";
                                }
                            }
                            break;

                        case "MaxQuantity":
                            if (MaxQuantity.HasValue)
                            {
                                if (MinQuantity.HasValue && MaxQuantity < MinQuantity)
                                {
                                    return "最大库存不能小于最小库存";
                                }
                            }
                            break;

                        case "MinCreateDateTime":
                            if (MinCreateDateTime.HasValue)
                            {
                                // Only the order of the two dates is checked. Equal times pass,
                                // and neither date is compared with the current time.
                                if (MaxCreateDateTime.HasValue && MaxCreateDateTime < MinCreateDateTime)
                                {
                                    return "创建时间不可比后一个大";
                                }
                            }
                            break;

                        case "MaxCreateDateTime":
                            if (MaxCreateDateTime.HasValue)
                            {
                                if (MinCreateDateTime.HasValue && MaxCreateDateTime < MinCreateDateTime)
                                {
                                    return "创建时间不可比前一个小";
                                }
                            }
                            break;

                        case "MinBuyQuantity":
                            if (MinBuyQuantity.HasValue)
                            {
                                if (MaxBuyQuantity.HasValue && MaxBuyQuantity < MinBuyQuantity)
                                {
                                    return "采购数量不可比前一个小";
                                }
                            }
                            break;
                        case "MaxBuyQuantity":
                            if (MaxBuyQuantity.HasValue)
                            {
                                // Written as Min > Max, which is the same test as in the
                                // MinBuyQuantity case, so both fields flag the same inverted
                                // range.
                                if (MinBuyQuantity.HasValue && MinBuyQuantity > MaxBuyQuantity)
                                {
                                    return "采购数量不可比后一个大";
                                }
                            }
                            break;
                        // For the 7, 30 and 60 day average sales pairs only the order is checked,
                        // so negative or fractional values pass on their own.
                        case "MinAvgQuantity7":
                            if (MinAvgQuantity7.HasValue)
                            {
                                if (MaxAvgQuantity7.HasValue && MaxAvgQuantity7 < MinAvgQuantity7)
                                {
                                    return "7天日销量不可比前一个小";
                                }
                            }
                            break;
                        case "MaxAvgQuantity7":
                            if (MaxAvgQuantity7.HasValue)
                            {
                                if (MinAvgQuantity7.HasValue && MinAvgQuantity7 > MaxAvgQuantity7)
                                {
                                    return "7天日销量不可比后一个大";
                                }
                            }
                            break;
                        case "MinAvgQuantity30":
                            if (MinAvgQuantity30.HasValue)
                            {
                                if (MaxAvgQuantity30.HasValue && MaxAvgQuantity30 < MinAvgQuantity30)
                                {
                                    return "30天日销量不可比前一个小";
                                }
                            }
                            break;
                        case "MaxAvgQuantity30":
                            if (MaxAvgQuantity30.HasValue)
                            {
                                if (MinAvgQuantity30.HasValue && MinAvgQuantity30 > MaxAvgQuantity30)
                                {
                                    return "30天日销量不可比后一个大";
                                }
                            }
                            break;
                        case "MinAvgQuantity60":
                            if (MinAvgQuantity60.HasValue)
                            {
                                if (MaxAvgQuantity60.HasValue && MaxAvgQuantity60 < MinAvgQuantity60)
                                {
                                    return "60天日销量不可比前一个小";
                                }
                            }
                            break;
                        case "MaxAvgQuantity60":
                            if (MaxAvgQuantity60.HasValue)
                            {
                                if (MinAvgQuantity60.HasValue && MinAvgQuantity60 > MaxAvgQuantity60)
                                {
                                    return "60天日销量不可比后一个大";
                                }
                            }
                            break;
                    }
                    // Reached when the rules for the requested name pass, or when the name matches
                    // no case.
                    return string.Empty;
                }
            }

            /// <summary>
            /// Copies every stored bound into the properties through their setters. The creation
            /// time bounds come from the FilterInfo's purchase create time fields.
            /// </summary>
            private void GetFilterData()
            {
                FileName = _filterInfo.FileName;
                MinUnitCost = _filterInfo.MinUnitCost;
                MaxUnitCost = _filterInfo.MaxUnitCost;
                MinWeight = _filterInfo.MinWeight;
                MaxWeight = _filterInfo.MaxWeight;
                MinQuantity = _filterInfo.MinQuantity;
                MaxQuantity = _filterInfo.MaxQuantity;
                MinCreateDateTime = _filterInfo.MinPurchaseCreateTime;
                MaxCreateDateTime = _filterInfo.MaxPurchaseCreateTime;
                OnSale = _filterInfo.OnSale;
                MinBuyQuantity = _filterInfo.MinBuyQuantity;
                MaxBuyQuantity = _filterInfo.MaxBuyQuantity;
                MinAvgQuantity7 = _filterInfo.MinAvgQuantity7;
                MaxAvgQuantity7 = _filterInfo.MaxAvgQuantity7;
                MinAvgQuantity30 = _filterInfo.MinAvgQuantity30;
                MaxAvgQuantity30 = _filterInfo.MaxAvgQuantity30;
                MinAvgQuantity60 = _filterInfo.MinAvgQuantity60;
                MaxAvgQuantity60 = _filterInfo.MaxAvgQuantity60;
                CategoryId = _filterInfo.CategoryId;
            }

            /// <summary>
            /// 删除筛选器
            /// </summary>
            public bool Delete()
            {
                // Uses the Id of the FilterInfo passed at construction, so it is only usable in
                // edit mode. It returns whatever DeleteFilterFile reports.
                return _inventoryBLL.DeleteFilterFile(_filterInfo.Id);
            }

            /// <summary>
            /// 保存筛选器
            /// </summary>
            public bool Save()
            {
                // In edit mode the caller's FilterInfo is overwritten field by field, so that
                // object holds the new values even if SaveData then returns false or throws. A new
                // scheme is tagged with the inventory filter type, while an edited one keeps its
                // existing FilterType.
                FilterInfo filter = _filterInfo ?? new FilterInfo() { FilterType = (int)EnumNewFilterType.Inventory };
                filter.FileName = FileName;
                filter.MinUnitCost = MinUnitCost;
                filter.MaxUnitCost = MaxUnitCost;
                filter.MinWeight = MinWeight;
                filter.MaxWeight = MaxWeight;
                filter.MinQuantity = MinQuantity;
                filter.MaxQuantity = MaxQuantity;
                // The view's creation time bounds map to the purchase create time fields,
                // mirroring GetFilterData.
                filter.MinPurchaseCreateTime = MinCreateDateTime;
                filter.MaxPurchaseCreateTime = MaxCreateDateTime;
                filter.OnSale = OnSale;
                filter.CategoryId = CategoryId;
                filter.MinBuyQuantity = MinBuyQuantity;
                filter.MaxBuyQuantity = MaxBuyQuantity;
                filter.MinAvgQuantity7 = MinAvgQuantity7;
                filter.MaxAvgQuantity7 = MaxAvgQuantity7;
                filter.MinAvgQuantity30 = MinAvgQuantity30;
                filter.MaxAvgQuantity30 = MaxAvgQuantity30;
                filter.MinAvgQuantity60 = MinAvgQuantity60;
                filter.MaxAvgQuantity60 = MaxAvgQuantity60;
                // The result is whatever SaveData returns; Save_Click closes the dialog only when
                // it is true.
                return _inventoryBLL.SaveData(filter);
            }
        }
    }
}
