/*
 * Keeps one order business object per online shop and loads that shop's orders into bindable
 * collections. The orders start from a configured or chosen date, with mark and logistics lookups
 * and package declare values merged in. The background load result lands in LoadDatasCallback,
 * which fills Items and then signals _loadingDataEvent so waiting code can proceed. Static helpers
 * find waiting packets by tracking number or package code across the current shop and associated
 * AliInternational shops. They go through EnsureInstance, so each shop searched gets its cached
 * instance created on first use.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    public partial class Order : BaseBll
    {
        private AutoResetEvent _synsAutoResetEvent = new AutoResetEvent(true);
        private AutoResetEvent autoResetEvent = new AutoResetEvent(true);
        /// <summary>
        /// Filled by the static constructor with the digits 0–9 followed by the letters A–Z, 36
        /// entries in that order.
        /// </summary>
        private static readonly char[] characters;
        /// <summary>
        /// Cache of instances keyed by shop; reads and writes happen only under a lock on this
        /// dictionary in EnsureInstance.
        /// </summary>
        private static readonly Dictionary<OnlineShop, Order> _instances;
        private const string RussiaCountryCode = "RU";
        /// <summary>
        /// Starts unsignaled and is set in LoadDatasCallback once a load finishes, whether it
        /// succeeded or failed.
        /// </summary>
        private readonly ManualResetEvent _loadingDataEvent;
        internal readonly AnalyzeDataAPI AnalyzeDataAPI;
        private readonly ILogisticsApi _logisticsApi;
        private readonly IMSOrderDAL _orderDAL;
        private readonly IProductAPI _productApi;
        internal readonly IOrderApi OrderApi;
        private readonly OrderModifiedRecordBLL _orderTimeBLL;
        private bool isLoadingData = true;
        private readonly Dictionary<long, AliProductDeclare> _onlineProduct = new Dictionary<long, AliProductDeclare>();
        private static readonly Regex packageCodeRegex;

        private ObservableCollection<DateTimeSpan> _monthItems;
        private DateTimeSpan _selectedMonthItem;
        private ObservableCollection<AliOrder> _items;
        private bool _orderRemindVisibility;

        public event EventHandler<EventArgs> ProgressMessage;

        private void OnProgressMessage(string message)
        {
            // The message string is passed as the sender, so handlers must read the text from the
            // sender argument rather than from the empty EventArgs.
            if (ProgressMessage != null) ProgressMessage(message, new EventArgs());
        }

        public event EventHandler<EventArgs> IsShowProgressBar;

        private void OnIsShowProgressBar(bool isShow)
        {
            // The flag is boxed and passed as the sender; handlers cast it back to bool.
            if (IsShowProgressBar != null) IsShowProgressBar(isShow, new EventArgs());
        }

        /// <summary>
        ///     时间范围列表
        /// </summary>
        public ObservableCollection<DateTimeSpan> MonthItems
        {
            get { return _monthItems; }
            private set
            {
                // Compares by reference, so assigning the same collection instance raises no
                // notification.
                if (_monthItems != value)
                {
                    _monthItems = value;
                    OnPropertyChanged("MonthItems");
                }
            }
        }

        /// <summary>
        ///     选中的时间范围
        /// </summary>
        public DateTimeSpan SelectedMonthItem
        {
            get { return _selectedMonthItem; }
            private set
            {
                if (_selectedMonthItem != value)
                {
                    _selectedMonthItem = value;
                    OnPropertyChanged("SelectedMonthItem");
                }
            }
        }

        /// <summary>
        /// Snapshots the current marks and logistics ways as arrays and queries this shop's orders
        /// from selectDateTime. The list returned by SetPackageDeclareValue is what the caller
        /// receives.
        /// </summary>
        public IList<AliOrder> LoadOrder(DateTime selectDateTime)
        {
            var aliOrders = new List<AliOrder>();

            var marks = MarkBLL.Instance.Items.ToArray();
            var aliLogisticsWays = LogisticsBLL.EnsureInstance().AllLogisticses.ToArray();
            aliOrders.AddRange(_orderDAL.GetOrderList(CurrentShop, marks, aliLogisticsWays, selectDateTime));
            aliOrders = DALFactory.EnsureInstance.CreateOnlineDeliveryDAL().SetPackageDeclareValue(CurrentShop, aliOrders);
            return aliOrders;
        }

        /// <summary>
        /// Used as the background load: the default range comes from the shop setting, so
        /// CurrentShop.Setting must be an AliShopSetting or the cast throws.
        /// </summary>
        private IList<AliOrder> LoadDatas()
        {
            IsLoadingData = true;
            var aliOrders = new List<AliOrder>();

            var marks = MarkBLL.Instance.Items.ToArray();
            var aliLogisticsWays = LogisticsBLL.EnsureInstance().AllLogisticses.ToArray();
            var dateTimeUnit = ((AliShopSetting)CurrentShop.Setting).OrderDefaultLoadUnit;
            var value = ((AliShopSetting)CurrentShop.Setting).OrderDefaultLoadValue;
            // Picks the first predefined span matching both the configured value and unit; the
            // query on the next-but-one line uses this selection's start date.
            SelectedMonthItem = DateTimeSpan.OrderItems.FirstOrDefault(i => i.Value == value && i.Unit == dateTimeUnit);
            // Offers only spans for which CompareTo against the selected default returns 1, so the
            // default itself and spans comparing lower or equal are left out.
            MonthItems = new ObservableCollection<DateTimeSpan>(DateTimeSpan.OrderItems.Where(i => i.CompareTo(SelectedMonthItem) == 1));
            aliOrders.AddRange(_orderDAL.GetOrderList(CurrentShop, marks, aliLogisticsWays, SelectedMonthItem.GetDatetime));
            aliOrders = DALFactory.EnsureInstance.CreateOnlineDeliveryDAL().SetPackageDeclareValue(CurrentShop, aliOrders);
            return aliOrders;
        }

        /// <summary>
        /// Runs when the background load completes; an error carried in the result is rethrown
        /// here.
        /// </summary>
        private void LoadDatasCallback(ThreadProxyCallbackResult result)
        {
            try
            {
                if (result.HasError)
                    throw result.Error;

                var data = result.Result as IList<AliOrder>;
                // Any result that is not an IList of AliOrder, including null, yields an empty
                // collection rather than a null Items.
                if (data != null) Items = new ObservableCollection<AliOrder>(data);
                else Items = new ObservableCollection<AliOrder>();

                // Raised after Items is replaced, so handlers see the new orders.
                OnLoadedOrders();

                // Forces a full collection with finalizers after the previous order list has been
                // dropped.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            finally
            {
                // In finally so waiters on _loadingDataEvent are released and the loading flag
                // cleared even when the load threw.
                _loadingDataEvent.Set();
                IsLoadingData = false;
            }
        }

        public ObservableCollection<AliOrder> Items
        {
            get { return _items; }
            private set
            {
                // Unlike the other setters there is no equality check; every assignment raises a
                // change notification.
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        /// <summary>
        /// Private, so instances come only from EnsureInstance.
        /// </summary>
        private Order(OnlineShop currentShop)
        {
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");
            CurrentShop = currentShop;
            _loadingDataEvent = new ManualResetEvent(false);
            OrderApi = OrderQmApi.Current;
            _logisticsApi = LogisticsQmApi.Current;
            AnalyzeDataAPI = new AnalyzeDataAPI(currentShop);
            _orderDAL = DALFactory.EnsureInstance.CreateMSOrderDAL();
            _productApi = ProductQmApi.EnsureInstance(currentShop);
            _orderTimeBLL = OrderModifiedRecordBLL.CreateInstance(currentShop);
            // The stored reminder setting is converted with true as the fallback value.
            OrderRemindVisibility = SettingBLL.CreateInstance().GetSetting(SettingKeys.OrderRemindVisibility).ToBoolean(true);
        }

        static Order()
        {
            characters = new[]
            {
                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J',
                'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'
            };

            // Accepts exactly 10 or 13 digits through the first branch, and 13 to 19 digits
            // through the second. In each case the optional tail is a 1 plus two digits. For
            // example, 1234567890 and 1234567890123 match, while an 11-digit string matches
            // neither branch.
            packageCodeRegex = new Regex(@"^\d{10}(1\d{2})?$|^\d{13,16}(1\d{2})?$");

            _instances = new Dictionary<OnlineShop, Order>();
        }

        public static Order EnsureInstance(OnlineShop shop)
        {
            return EnsureInstance(shop, false);
        }

        private static Order EnsureInstance(OnlineShop shop, bool isSync)
        {
            Order bll;
            // Lookup and creation happen inside one lock, so concurrent callers for the same shop
            // key get the same instance.
            lock (_instances)
            {
                if (!_instances.TryGetValue(shop, out bll))
                {
                    bll = new Order(shop);
                    _instances[shop] = bll;
                }
            }
            return bll;
        }

        public static bool IsCanOnlineShipping(AliOrder data)
        {
            // Case-insensitive match against RU, so "ru" also counts; a null CountryCode compares
            // unequal and gives false.
            return String.Compare(data.CountryCode, RussiaCountryCode, true) == 0;
        }

        public static string ConvertOrderStateToString(AliOrderState orderStatus)
        {
            return DisplayHelper.GetDisplayName(orderStatus);
        }

        public static bool TryFindWaitSendPacket(string trackingNumber, AliOrderLocalState localStatus,
            out Order orderBLL, out OrderPacketInfo package, bool useLocalState = true)
        {
            // The current shop is searched before the others.
            var currentShop = AppContext.CurrentShop; //先在当前取
            if (TryFindPacket(trackingNumber, localStatus, currentShop, out orderBLL, out package, useLocalState))
                return true;
            var otherShops = AppContext.AssociatedShops;
            var aliOtherShops = otherShops.Where(s => s.ShopType == ShopType.AliInternational).ToList();
            foreach (var otherShop in aliOtherShops)
            {
                // Skips the current shop because it was already searched above.
                if (otherShop != currentShop)
                {
                    if (TryFindPacket(trackingNumber, localStatus, otherShop, out orderBLL, out package, useLocalState))
                        return true;
                }
            }
            // Reset on a miss because the last TryFindPacket call left orderBLL pointing at that
            // shop's instance.
            orderBLL = null;
            package = null;
            return false;
        }

        private static bool TryFindPacket(string trackingNumber, AliOrderLocalState localStatus, OnlineShop shop,
            out Order orderBLL,
            out OrderPacketInfo package, bool UseLocalState)
        {
            // Creates and caches this shop's instance if it did not exist yet, then searches its
            // packets.
            orderBLL = EnsureInstance(shop, true);
            package = orderBLL.FindPacket(trackingNumber, localStatus, UseLocalState);
            return package != null;
        }

        public static bool TryFindWaitSendPacketByPackageCode(string packageCode, AliOrderLocalState localStatus,
            bool useLocalState, out Order orderBLL, out OrderPacketInfo package)
        {
            var currentShop = AppContext.CurrentShop; //先在当前取
            // Same search order as TryFindWaitSendPacket: the current shop first, then the other
            // associated AliInternational shops, and the first match wins.
            if (TryFindPacketByPackageCode(packageCode, localStatus, useLocalState, currentShop, out orderBLL,
                out package)) return true;
            var otherShops = AppContext.AssociatedShops;
            var aliOtherShops = otherShops.Where(s => s.ShopType == ShopType.AliInternational).ToList();
            foreach (var otherShop in aliOtherShops)
            {
                if (otherShop != currentShop)
                {
                    if (TryFindPacketByPackageCode(packageCode, localStatus, useLocalState, otherShop, out orderBLL,
                        out package)) return true;
                }
            }
            // Cleared so a miss reports nulls instead of the last searched shop's instance.
            orderBLL = null;
            package = null;
            return false;
        }

        private static bool TryFindPacketByPackageCode(string packageCode, AliOrderLocalState localStatus,
            bool useLocalState, OnlineShop shop,
            out Order orderBLL, out OrderPacketInfo package)
        {
            orderBLL = EnsureInstance(shop, true);
            package = orderBLL.FindPacketByPackageCode(packageCode, localStatus, useLocalState);
            return package != null;
        }

        /// <summary>
        /// Collects matches from every associated AliInternational shop rather than stopping at the
        /// first. The current shop is searched only if it is among the associated shops.
        /// </summary>
        public static void TryFindWaitSendPackets(string trackingNumber, AliOrderLocalState localStatus,
            out OrderPacketInfo[] packages)
        {
            var resultPackages = new List<OrderPacketInfo>();
            var otherShops = AppContext.AssociatedShops;
            var aliOtherShops = otherShops.Where(s => s.ShopType == ShopType.AliInternational).ToList();
            foreach (var otherShop in aliOtherShops)
            {
                OrderPacketInfo[] subPackages;
                TryFindPackets(trackingNumber, localStatus, otherShop, out subPackages);
                // Null or empty results from a shop are skipped, so packages is an empty array,
                // never null, when nothing matches.
                if (subPackages != null && subPackages.Length > 0)
                    resultPackages.AddRange(subPackages);
            }
            packages = resultPackages.ToArray();
        }

        private static void TryFindPackets(string trackingNumber, AliOrderLocalState localStatus, OnlineShop shop,
            out OrderPacketInfo[] packages)
        {
            var orderBLL = EnsureInstance(shop, true);
            packages = orderBLL.FindPackets(trackingNumber, localStatus);
        }
    }
}
