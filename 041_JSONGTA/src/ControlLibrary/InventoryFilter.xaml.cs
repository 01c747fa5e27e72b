/*
 * Shows a dialog for creating or editing a saved inventory filter. The filter is a named set of
 * optional bounds on unit cost, weight, quantity, update time and create time, plus a category and
 * five yes/no/any flags. The window builds a nested ViewModel from the optional FilterInfo and
 * makes it the DataContext. Each flag is shown as a pair of checkboxes that the constructor ticks
 * from the model and Save_Click reads back through setIsChecked. Validation goes through
 * IDataErrorInfo: the indexer checks one field, Error gathers them all, and saving is refused
 * while Error is non-blank. Save writes into the given or a new FilterInfo for
 * InventoryBLL.SaveData, and Delete removes an existing one by Id.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 库存的筛选
    /// </summary>
    public partial class InventoryFilter : BaseWindow
    {
        /// <summary>
        /// Created in the constructor and also used as the DataContext; the click handlers read and
        /// write it directly rather than going through the view.
        /// </summary>
        private ViewModel _viewModel;

        /// <summary>
        /// Passing null opens an empty form for a new filter. Passing an existing filter fills the
        /// view model from it, shows the delete button and ticks the checkbox pairs to match its
        /// flags.
        /// </summary>
        public InventoryFilter(FilterInfo filter = null)
        {
            InitializeComponent();
            // The ViewModel is fully loaded from filter before it becomes the DataContext, so the
            // view picks up the loaded values when the context is assigned.
            this.DataContext = _viewModel = new ViewModel(filter);
            if (filter!=null)
            {
                butDelete.Visibility = Visibility.Visible;
                // Each flag maps to two checkboxes: true ticks the first of the pair, false ticks
                // the second, and null leaves both unticked. setIsChecked reverses this mapping on
                // save, so an untouched pair round-trips to the same value, including null.
                if (_viewModel.OnSale == true)
                {
                    onSale.IsChecked = true;
                }
                else if (_viewModel.OnSale == false)
                {
                    noSale.IsChecked = true;
                }
                //是否带电池
                if (_viewModel.IsBattery == true)
                {
                    isBatter.IsChecked = true;
                }
                else if (_viewModel.IsBattery == false)
                {
                    noBatter.IsChecked = true;
                }
                //是否为液体
                if (_viewModel.IsLiquid == true)
                {
                    onLiquid.IsChecked = true;
                }
                else if (_viewModel.IsLiquid == false)
                {
                    noLiquid.IsChecked = true;
                }
                //是否是纯电池
                if (_viewModel.IsPureBattery == true)
                {
                    onPureBatter.IsChecked = true;
                }
                else if (_viewModel.IsPureBattery == false)
                {
                    nopureBatter.IsChecked = true;
                }
                //是否是配件
                if (_viewModel.Isitem == true)
                {
                    // For Isitem the pair is NoItem then OnItem, the same order Save_Click passes
                    // them to setIsChecked, so true ticks NoItem and reads back as true.
                    NoItem.IsChecked = true;
                }
                else if (_viewModel.Isitem == false)
                {
                    OnItem.IsChecked = true;
                }
            }
        }

        #region 事件

        #region 保存
        /// <summary>
        /// The delete button is only made visible when the window was opened with a filter, which
        /// ViewModel.Delete relies on because it reads that filter's Id. After confirmation,
        /// DialogResult takes whatever the BLL delete returns and the window closes.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(string.Format("确定删除 <b>{0}</b> ", _viewModel.FileName)))
            {
                DialogResult = _viewModel.Delete();
                Close();
            }
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saving proceeds only when every check gathered by Error is blank; otherwise the
                // newline-joined messages are shown and the window stays open for correction.
                if (String.IsNullOrWhiteSpace(_viewModel.Error))
                {
                    // The flags are copied from the checkbox pairs into the view model only here,
                    // just before Save builds the FilterInfo from them, so the view model's flag
                    // values are stale until this point.
                    _viewModel.OnSale = setIsChecked(onSale,noSale);
                    _viewModel.IsBattery = setIsChecked(isBatter, noBatter);
                    _viewModel.IsLiquid = setIsChecked(onLiquid, noLiquid);
                    _viewModel.IsPureBattery = setIsChecked(onPureBatter, nopureBatter);
                    _viewModel.Isitem = setIsChecked(NoItem, OnItem);
                    // DialogResult is set only on a true result; when the BLL returns false the
                    // window stays open and no message is shown.
                    if (_viewModel.Save())
                    {
                        this.DialogResult = true;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(String.Join(Environment.NewLine, _viewModel.Error));
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading the controls or from the BLL save is shown by its
                // message instead of being propagated, and the window stays open.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
        /// <summary>
        /// 根据单选框的值返回是、否对应的bool值、如同都选或者都没选则为null
        /// </summary>
        /// <param name="noCheck"></param>
        /// <param name="onCheck"></param>
        /// <returns></returns>
        private bool? setIsChecked(CheckBox noCheck,CheckBox onCheck)
        {
            // Both ticked is treated like neither ticked, leaving that flag unfiltered. Example:
            // first ticked and second not gives true; first not and second ticked gives false;
            // both ticked gives null.
            if (noCheck.IsChecked == true && onCheck.IsChecked==true)
            {
                return null;
            }
            else if (noCheck.IsChecked == true)
            {
                return true;
            }
            else if (onCheck.IsChecked == true)
            {
                return false;
            }
            else
            {
                return null;
            }
        }

        #endregion

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }



        #endregion

        #region ViewModel
        /// <summary>
        /// 通用筛选界面逻辑 ViewModel
        /// </summary>
        class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// Fetched once through EnsureInstance in the constructor; Delete and Save both go
            /// through this instance.
            /// </summary>
            private readonly InventoryBLL _inventoryBLL;
            /// <summary>
            /// Null when the dialog creates a new filter. When set, Save writes into this same
            /// object, so the caller's FilterInfo is updated in place as well as saved.
            /// </summary>
            private readonly FilterInfo _filterInfo;
            /// <summary>
            /// Exposes InventoryCategoryBLL.Current as an instance property of the view model, read
            /// fresh on every access.
            /// </summary>
            public InventoryCategoryBLL InventoryCategoryBLL
            {
                get
                {
                    return InventoryCategoryBLL.Current;
                }
            }
            public ViewModel(FilterInfo filter)
            {
                _inventoryBLL = InventoryBLL.EnsureInstance();
                _filterInfo = filter;
                // Without a source filter every property keeps its default null, which the
                // validation treats as an absent bound, though an empty FileName still fails.
                if (_filterInfo != null)
                {
                    GetFilterData();
                }
            }

            #region 给界面赋值
            /// <summary>
            /// 给界面赋值
            /// </summary>
            private void GetFilterData()
            {
                // Runs from the constructor before the view model is attached to the window, so
                // the setters' PropertyChanged calls find no handler yet and only store the
                // values.
                FileName = _filterInfo.FileName;
                CategoryId = _filterInfo.CategoryId;
                MinUnitCost = _filterInfo.MinUnitCost;
                MaxUnitCost = _filterInfo.MaxUnitCost;
                MinWeight = _filterInfo.MinWeight;
                MaxWeight = _filterInfo.MaxWeight;
                MinQuantity = _filterInfo.MinQuantity;
                MaxQuantity = _filterInfo.MaxQuantity;
                MinUpdateTime = _filterInfo.MinUpdateTime;
                MaxUpdateTime = _filterInfo.MaxUpdateTime;
                MinCreateDateTime = _filterInfo.MinCreateDateTime;
                MaxCreateDateTime = _filterInfo.MaxCreateDateTime;
                OnSale = _filterInfo.OnSale;
                IsBattery = _filterInfo.IsBattery;
                IsLiquid = _filterInfo.IsLiquid;
                IsPureBattery = _filterInfo.IsPureBattery;
                CategoryId = _filterInfo.CategoryId;
                Isitem = _filterInfo.IsItem;
            }
            #endregion
            #region IDataErrorInfo

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Called by every setter below, each of which skips the call when the new value equals
            /// the stored one, so assigning an equal value raises no notification.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            private string _fileName;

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
            /// Every bound below is nullable; null means the bound is absent, and the validation
            /// indexer skips any comparison involving it.
            /// </summary>
            private decimal? _minUnitCost;

            public decimal? MinUnitCost
            {
                get { return _minUnitCost; }
                set
                {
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
                    if (_minWeight != value)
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
            private bool? _isBattery;

            public bool? IsBattery
            {
                get { return _isBattery; }
                set
                {
                    if (_isBattery != value)
                    {
                        _isBattery = value;
                        OnPropertyChanged("IsBattery");
                    }
                }
            }
            private bool? _isLiquid;

            public bool? IsLiquid
            {
                get { return _isLiquid; }
                set
                {
                    if (_isLiquid != value)
                    {
                        _isLiquid = value;
                        OnPropertyChanged("IsLiquid");
                    }
                }
            }
            private bool? _isPureBattery;

            public bool? IsPureBattery
            {
                get { return _isPureBattery; }
                set
                {
                    if (_isPureBattery != value)
                    {
                        _isPureBattery = value;
                        OnPropertyChanged("IsPureBattery");
                    }
                }
            }


            private bool? _isitem;

            public bool? Isitem
            {
                get { return _isitem; }
                set
                {
                    if (_isitem != value)
                    {
                        _isitem = value;
                        OnPropertyChanged("Isitem");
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
            
            private DateTime? _minUpdateTime;

            public DateTime? MinUpdateTime
            {
                get { return _minUpdateTime; }
                set
                {
                    if (_minUpdateTime != value)
                    {
                        _minUpdateTime = value;
                        OnPropertyChanged("MinUpdateTime");
                    }
                }
            }

            private DateTime? _maxUpdateTime;

            public DateTime? MaxUpdateTime
            {
                get { return _maxUpdateTime; }
                set
                {
                    if (_maxUpdateTime != value)
                    {
                        _maxUpdateTime = value;
                        OnPropertyChanged("MaxUpdateTime");
                    }
                }
            }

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

            /// <summary>
            /// Runs the indexer for the name and the ten range bounds; CategoryId and the five
            /// flags are never checked. Example: MinUnitCost 5 with MaxUnitCost 3 yields two lines,
            /// one from each side of the pair. A valid form yields an empty string.
            /// </summary>
            public string Error
            {
                get
                {
                    var errors = new string[]
                    {
                     this["FileName"],
                     this["MinUnitCost"],
                     this["MaxUnitCost"],
                     this["MinWeight"],
                     this["MaxWeight"],
                     this["MinQuantity"],
                     this["MaxQuantity"],
                     this["MinUpdateTime"],
                     this["MaxUpdateTime"],
                     this["MinCreateDateTime"],
                     this["MaxCreateDateTime"] 
                    };
                    // Blank results are dropped before joining, so the result is empty exactly
                    // when all eleven checks pass, which is the condition Save_Click tests.
                    return String.Join(Environment.NewLine, errors.Where(e => !String.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// Returns a message for the named property or an empty string. Names not in the
            /// switch, including CategoryId and the flags, always yield an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "FileName":
                            // A name that is null, empty or whitespace only fails, so a new filter
                            // cannot be saved until it is named.
                            if (String.IsNullOrWhiteSpace(FileName))
                            {
                                return "搜索名称不能为空";
                            }
                            break;
                        case "MinUnitCost":
                            if (this.MinUnitCost != null)
                            {
                                // A negative minimum returns at once and skips the order check,
                                // while zero is allowed. The order is compared only when both
                                // bounds are set.
                                if (this.MinUnitCost< 0)
                                {
                                    return "最小价格必须大于或等于零";
                                }
                                else if (this.MaxUnitCost!=null)
                                {
                                    if (this.MaxUnitCost < this.MinUnitCost)
                                    {
                                        return "最小价格不能大于最大价格";
                                    }
                                }
                            }
                            
                            break;
                        case "MaxUnitCost":
                            if (this.MaxUnitCost != null)
                            {
                                // Unlike the minimum, the maximum must be strictly positive:
                                // MaxUnitCost 0 is rejected here, while MinUnitCost 0 passes.
                                if (this.MaxUnitCost <=0)
                                {
                                    return "最大价格必须大于零";
                                }
                                else if (this.MinUnitCost != null)
                                {
                                    // The test is strict less-than, so equal bounds such as 10 and
                                    // 10 are accepted on both sides of the pair.
                                    if (this.MaxUnitCost < this.MinUnitCost)
                                    {
                                        return "最大价格不能小于最小价格";
                                    }
                                }
                            }
                            break;
                        case "MinWeight":
                            if (this.MinWeight != null)
                            {
                                // Same rules as unit cost: a minimum weight of 0 is allowed, a
                                // negative one fails without the order check.
                                if (this.MinWeight < 0)
                                {
                                    return "最小重量必须大于或等于零";
                                }
                                else if (this.MaxWeight !=null)
                                {
                                    if (this.MaxWeight < this.MinWeight)
                                    {
                                        return "最小重量不能大于最大重量";
                                    }
                                }
                                
                            }
                            
                            break;
                        case "MaxWeight":
                            if (this.MaxWeight != null)
                            {
                                // A maximum weight of 0 or less fails, mirroring the maximum unit
                                // cost rule.
                                if (this.MaxWeight <= 0)
                                {
                                    return "最大重量必须大于零";
                                }
                                else if (this.MinWeight != null)
                                {
                                    if (this.MaxWeight < this.MinWeight)
                                    {
                                        return "最大重量不能小于最小重量";
                                    }
                                }
                                
                            }
                            break;
                        case "MinQuantity":
                            // Quantities have no sign check, only ordering, so negative bounds
                            // pass; equal bounds pass because the comparison is strict.
                            if (this.MinQuantity != null)
                            {
                                if (this.MaxQuantity != null)
                                {
                                    if (this.MaxQuantity < this.MinQuantity)
                                    {
                                        return "最小库存不能大于最大库存";
                                    }
                                }
                            }
                            
                            break;
                        case "MaxQuantity":
                            if (this.MaxQuantity != null)
                            {
                                if (this.MinQuantity != null)
                                {
                                    if (this.MaxQuantity < this.MinQuantity)
                                    {
                                        return "最大库存不能小于最小库存";
                                    }
                                }
                            }
                            
                            break;
                        case "MinUpdateTime":
                            // Update times are checked only for order, and only when both ends are
                            // set; either side may be left open.
                            if (this.MinUpdateTime != null)
                            {
                                if (this.MaxUpdateTime != null)
                                {
                                    if (this.MaxUpdateTime<this.MinUpdateTime)
                                    {
                                        return "更新时间不能比后一个更大";
                                    }
                                }
                            }
                           break;
                        case "MaxUpdateTime":
                            if (this.MaxUpdateTime != null)
                            {
                                if (this.MinUpdateTime !=null)
                                {
                                    if (this.MaxUpdateTime < this.MinUpdateTime)
                                    {
                                        return "时间不可比前一个时间更小";
                                    }
                                }
                            }
                            
                            break;
                        case "MinCreateDateTime":
                           // Creation times follow the same rule as update times: only their order
                           // matters, and only with both ends present.
                           if ( this.MinCreateDateTime != null)
                           {
                               if (this.MaxCreateDateTime != null)
                               {
                                   if (this.MaxCreateDateTime < this.MinCreateDateTime)
                                   {
                                       return "创建时间不可比后一个大";
                                   }
                               }
                           }
                           break;
                        case "MaxCreateDateTime":
                            if (this.MaxCreateDateTime != null)
                            {
                                if (this.MinCreateDateTime!=null)
                                {
                                    if (this.MaxCreateDateTime < this.MinCreateDateTime)
                                    {
                                        return "创建时间不可比前一个小";
                                    }
                                }
                            }
                            break;
                    }
                    // Reached by every case that found no problem and by any name not handled
                    // above.
                    return String.Empty;
                }
            }
            #endregion

            #region 删除
            public bool Delete()
            {
                
                // Requires _filterInfo to be set; the window only makes delete reachable when it
                // was opened with an existing filter.
                return _inventoryBLL.DeleteFilterFile(_filterInfo.Id);
            }
            #endregion
            #region 保存这些设置
            public bool Save()
            {
                    // Editing reuses the original object, so its Id and any fields not copied here
                    // keep their values; a new filter starts from a default FilterInfo.
                    var filterInfo = _filterInfo ?? new FilterInfo();
                    filterInfo.FileName = FileName;
                    filterInfo.MinUnitCost = MinUnitCost;
                    filterInfo.MaxUnitCost = MaxUnitCost;
                    filterInfo.MinWeight = MinWeight;
                    filterInfo.MaxWeight = MaxWeight;
                    filterInfo.MinQuantity = MinQuantity;
                    filterInfo.MaxQuantity = MaxQuantity;
                    filterInfo.MinUpdateTime = MinUpdateTime;
                    filterInfo.MaxUpdateTime = MaxUpdateTime;
                    filterInfo.MinCreateDateTime = MinCreateDateTime;
                    filterInfo.MaxCreateDateTime = MaxCreateDateTime;
                    filterInfo.OnSale = OnSale;
                    filterInfo.IsBattery = IsBattery;
                    filterInfo.IsLiquid = IsLiquid;
                    filterInfo.IsPureBattery = IsPureBattery;
                    filterInfo.CategoryId = CategoryId;
                    filterInfo.IsItem = Isitem;
                    // The BLL result is returned unchanged and decides whether Save_Click sets
                    // DialogResult.
                    return _inventoryBLL.SaveData(filterInfo);
            }
            #endregion
        }
        #endregion
    }
}
