using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// The order page's own state (MSOrderManage's DataContext is the BLL): its tabs, the selected
    /// tab and custom filter, the load range, the download flag, the warning counters and the
    /// events the page listens to. No MSOrderBLL piece declares these.
    /// </summary>
    public partial class MSOrderBLL
    {
        private Category _selectedCategory;
        private JSON.GTA.Ali.Entity.Filter.OrderFilter _selectFilterItem;
        private ObservableCollection<DateTimeSpan> _monthItems;
        private bool? _orderRemindVisibility;
        private bool _isDownloading;
        private ShowStateType _selectShowStateType = ShowStateType.Title;
        private CustomFilterBLL _filterBLL;

        /// <summary>
        /// Raised when an order operation has failures to show (the page opens its failure list).
        /// </summary>
        public event EventHandler FailureDetails;

        /// <summary>
        /// Raised when the orders of the store have been loaded.
        /// </summary>
        public event EventHandler LoadingDataFinish;

        /// <summary>
        /// Raised when a download of orders has finished.
        /// </summary>
        public event Action DownloadFinishEvent;

        /// <summary>
        /// Raised with the orders whose stock is to be taken out.
        /// </summary>
        public event Action<AliOrder[]> OutInventoryEnvent;

        /// <summary>
        /// Raised with the orders whose preferred logistics gave a message to show.
        /// </summary>
        public event Action<List<AliOrder>> ShowQuickLogisticsMessageEvent;

        public event EventHandler<ChangedEventArgs<Category>> SelectedCategoryChanged;

        public event EventHandler SelectedFilterChanged;

        /// <summary>
        /// The page's tabs (all, wait send, packed and its three sub-states, send failed, sent, finished, exception, others, CaiNiao).
        /// </summary>
        public Category[] Categories { get; private set; } = Category.CreateCategories();

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                if (_selectedCategory != value)
                {
                    var old = _selectedCategory;
                    _selectedCategory = value;
                    OnPropertyChanged("SelectedCategory");
                    SelectedCategoryChanged?.Invoke(this, new ChangedEventArgs<Category>(value, old));
                }
            }
        }

        /// <summary>
        /// The saved custom filters of the order page.
        /// </summary>
        public CustomFilterBLL FilterBLL
        {
            get { return _filterBLL ?? (_filterBLL = CustomFilterBLL.CreateInstances()); }
        }

        public JSON.GTA.Ali.Entity.Filter.OrderFilter SelectFilterItem
        {
            get { return _selectFilterItem; }
            set
            {
                if (_selectFilterItem != value)
                {
                    _selectFilterItem = value;
                    OnPropertyChanged("SelectFilterItem");
                    SelectedFilterChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The longer load ranges than the shop's default one (the "load sent and finished orders" choices).
        /// </summary>
        public ObservableCollection<DateTimeSpan> MonthItems
        {
            get
            {
                if (_monthItems == null)
                {
                    var selected = DateTimeSpan.OrderItems.FirstOrDefault(i => i.Value == ShopSetting.OrderDefaultLoadValue && i.Unit == ShopSetting.OrderDefaultLoadUnit)
                        ?? DateTimeSpan.OrderItems.FirstOrDefault();
                    _monthItems = new ObservableCollection<DateTimeSpan>(DateTimeSpan.OrderItems.Where(i => selected == null || i.CompareTo(selected) == 1));
                }
                return _monthItems;
            }
        }

        /// <summary>
        /// Whether the page shows the order reminders (the program setting OrderRemindVisibility, on by default).
        /// </summary>
        public bool OrderRemindVisibility
        {
            get
            {
                if (!_orderRemindVisibility.HasValue)
                    _orderRemindVisibility = SettingBLL.CreateInstance().GetSetting(SettingKeys.OrderRemindVisibility).ToBoolean(true);
                return _orderRemindVisibility.Value;
            }
            set
            {
                if (OrderRemindVisibility != value)
                {
                    _orderRemindVisibility = value;
                    SettingBLL.CreateInstance().SaveSetting(SettingKeys.OrderRemindVisibility, value.ToString());
                    OnPropertyChanged("OrderRemindVisibility");
                }
            }
        }

        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    OnPropertyChanged("IsDownloading");
                }
            }
        }

        /// <summary>
        /// The tabs' state list shown expanded or collapsed.
        /// </summary>
        public ShowStateType SelectShowStateType
        {
            get { return _selectShowStateType; }
            set
            {
                if (_selectShowStateType != value)
                {
                    _selectShowStateType = value;
                    OnPropertyChanged("SelectShowStateType");
                }
            }
        }

        /// <summary>
        /// The orders waiting to be sent whose delivery is not confirmed (the order reminder's list).
        /// </summary>
        public List<AliOrder> AllWaitDeliveryOrders { get; set; } = new List<AliOrder>();

        /// <summary>
        /// The number of orders near their delivery deadline, and the same number shown on the page's clock.
        /// </summary>
        public int OneDelivery { get; set; }

        public int ClockSize { get; set; }
    }
}
