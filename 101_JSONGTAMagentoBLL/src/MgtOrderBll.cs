/*
 * Manages a shop's Magento orders on the client side: it fetches the order list through the order
 * API, caches the list and each order's details as XML files under the shop's data folder, filters
 * orders for display, and sends status changes, invoices, shipments and refunds back to the store.
 * Order details load on a background thread after the list is read from cache or refreshed from
 * the API. Locally kept package records survive every remote refresh. Packages then drive the
 * logistics work (China Post numbers, carrier orders, tracking queries, label printing) and stock
 * deduction through the inventory service, with results written back into the package records and
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.BLL
{
    using UserInterfaceFactory = JSON.GTA.UserInterfaceFactory.Factory;

    /// <summary>
    /// Order business logic for one shop, reached only through CreateInstance, which hands out one
    /// shared instance per shop.
    /// </summary>
    public class MgtOrderBll : Base<MgtOrder[]>
    {
        /// <summary>
        /// Per-shop instance cache filled by CreateInstance; entries are added and never removed,
        /// so each shop keeps its first instance for the life of the process.
        /// </summary>
        private static Dictionary<OnlineShop, MgtOrderBll> _dict = new Dictionary<OnlineShop, MgtOrderBll>();
        /// <summary>
        /// Remote order API for the current shop, created in OnInit and used by every remote call
        /// below.
        /// </summary>
        private IMgtOrderApi _api;

        /// <summary>
        /// Path of list.xml, the cached copy of the whole order list, rewritten by OnRefresh and
        /// ReplaceItems.
        /// </summary>
        private string _listFilePath;
        /// <summary>
        /// Root "Order" folder under the shop's data path; per-order detail files live in bucketed
        /// subfolders built by GetSingleFilePath.
        /// </summary>
        private string _directoryPath;

        private MgtOrderBll(OnlineShop currentShop)
            : base(currentShop)
        {
            // The first search item becomes the default selection. At construction no handler can
            // be attached yet, so the change event reaches no one.
            this.SearchItems = MgtOrderSearchItem.CreateInstances();
            this.SelectedSearchItem = this.SearchItems.FirstOrDefault();
            // The customer logic is bound to AppContext.CurrentShop, not to the currentShop
            // argument passed to this constructor.
            this.CustomerBll = MgtCustomerBll.CreateInstance(AppContext.CurrentShop);
            ReportTemplatesBLL = ReportTemplatesBLL.EnsureInstance(ShopType.Magento, "Orders");
        }

        #region 发货

        /// <summary>
        /// 发货(出库)
        /// </summary>
        public OperateResult Delivery(MgtOrder[] orderList, decimal rate)
        {
            // A null array and an empty array are both rejected with the same
            // ArgumentNullException.
            if (orderList == null || orderList.Length == 0)
            {
                throw new ArgumentNullException("orderList");
            }

            int successCount = 0;
            int missCount = 0;
            InventoryClient client = ApiClient.GetInventoryClient();

            // Only orders whose details already carry a package list are sent. Orders whose
            // details were never loaded, or whose list is null, are passed over.
            for (int i = 0; i < orderList.Length; i++)
            {
                // Progress text is 1-based: the third of ten orders shows (3/10).
                this.RunMessage = string.Format("正在将选中订单出库（扣库存）……({0}/{1})", i + 1, orderList.Length);

                if (orderList[i].Info.PackageList != null)
                {
                    // Every package of this order is shipped against the same one-element order
                    // array built from the whole order.
                    List<Order> shipOrders = new List<Order>();

                    shipOrders.Add(this.GetDeliveryOrder(orderList[i], rate));
                    foreach (MgtOrderPackage mop in orderList[i].Info.PackageList)
                    {
                        ShipModel model = new ShipModel();
                        model.Package = new Package();
                        model.Package.LogisticsNo = mop.TrackingNumber;
                        model.Package.LogisticsChannel = mop.ShippingWay;
                        model.Package.Rate = rate;
                        if (mop.DeclareWeight > 0)
                        {
                            // Weight is set only when positive, so a zero or negative declared
                            // weight leaves the package weight at its default.
                            model.Package.Weight = (decimal)mop.DeclareWeight;
                        }
                        if (orderList[i].Info.Items != null)
                        {
                            List<PackageDetail> items = new List<PackageDetail>();
                            // Each package lists every item of the order with its full ordered
                            // quantity, so two packages of one order both carry all items.
                            foreach (MgtOrderItem f in orderList[i].Info.Items)
                            {
                                items.Add(new PackageDetail()
                                {
                                    Sku = f.Sku,
                                    Quantity = (int)f.QtyToOrdered,
                                    OnlineId = f.ProductId.ToString(),
                                    OrderNumber = orderList[i].OrderId.ToString()
                                });
                            }
                            model.Package.PackageDetails = items.ToArray();
                        }

                        model.Package.EShopId = CurrentShop.ShopId;
                        model.ShipOrders = shipOrders.ToArray();

                        // The false argument is passed through to the inventory client as given. A
                        // failure for one package is swallowed, and the loop goes on with the
                        // remaining packages and orders.
                        try
                        {
                            client.Delivery(model, false);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return new OperateResult(successCount, missCount, null);
        }
        /// <summary>
        /// Maps a Magento order onto the inventory service's Order model. The shipping address must
        /// be present, or reading its fields throws.
        /// </summary>
        private Order GetDeliveryOrder(MgtOrder order, decimal rate)
        {
            Order od = new Order();
            od.OrderNumber = order.OrderId.ToString();
            od.BuyerLogisticsCosts = (decimal)order.Shipping;
            // The shop id is converted to text and parsed back as an int.
            od.EShopId = int.Parse(CurrentShop.ShopId.ToString());
            od.TotalPrice = (decimal)order.GrandTotal;
            od.Rate = rate;
            if (order.Info.Items != null)
            {
                List<OrderProduct> products = new List<OrderProduct>();
                foreach (MgtOrderItem item in order.Info.Items)
                {
                    OrderProduct orderitem = new OrderProduct();
                    orderitem.OnlineId = item.ProductId.ToString();
                    orderitem.Sku = item.Sku;
                    // Quantity comes from the shipped quantity, while ConversionRatio takes the
                    // ordered quantity. Both casts truncate fractions, so 2.9 becomes 2.
                    orderitem.Quantity = (int)item.QtyToShipped;
                    orderitem.ConversionRatio = (int)item.QtyToOrdered;
                    orderitem.UnitPrice = (decimal)item.Price;
                    orderitem.TotalPrice = (decimal)item.Total;
                    products.Add(orderitem);
                }
                od.Products = products.ToArray();
            }

            Customer c = new Customer();
            c.EShopType = ShopType.Magento.ToString();
            c.CustomerName = order.Info.ShippingAddress.Name;
            c.Phone = order.Info.ShippingAddress.Telephone;
            c.CountryCode = order.Info.ShippingAddress.Country;
            od.CountryCode = order.Info.ShippingAddress.Country;
            od.Customer = c;
            return od;
        }

        /// <summary>
        /// Builds the detail-file path for an order in two bucket levels of a million and a
        /// thousand. Example: id 1234567 gives 1234567/1000000 = 1, then (1+1)*1000000 = 2000000,
        /// and 1234567/1000 = 1234, then 1235*1000 = 1235000, so the path is
        /// Order/2000000/1235000/1234567.xml. Missing folders are created on every call, so callers
        /// can write straight away.
        /// </summary>
        private string GetSingleFilePath(int orderId)
        {
            string directory = System.IO.Path.Combine(this._directoryPath, ((orderId / 1000000 + 1) * 1000000).ToString(), ((orderId / 1000 + 1) * 1000).ToString());
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }
            return System.IO.Path.Combine(directory, orderId.ToString() + ".xml");
        }
        #endregion


        public MgtCustomerBll CustomerBll { get; private set; }
        /// <summary>
        /// Returns the cached instance for the shop, creating and storing it on first use, so every
        /// screen for one shop shares the same Items, selection and search state.
        /// </summary>
        public static MgtOrderBll CreateInstance(OnlineShop currentShop)
        {
            MgtOrderBll _value;
            if (!_dict.TryGetValue(currentShop, out _value))
            {
                _value = new MgtOrderBll(currentShop);
                _dict[currentShop] = _value;
            }
            return _value;
        }
        /// <summary>
        /// Sets up the storage folder and list file path and creates the API. LoadInfo, OnLoad and
        /// OnRefresh all rely on these fields being set here first.
        /// </summary>
        protected override void OnInit()
        {
            this._directoryPath = System.IO.Path.Combine(CurrentShop.GetShopDBPath(true), "Order");
            if (!Directory.Exists(this._directoryPath))
            {
                Directory.CreateDirectory(this._directoryPath);
            }
            this._listFilePath = System.IO.Path.Combine(this._directoryPath, "list.xml");

            this._api = APIFactory.APIFactory.CreateOrderApi((ONLINE_SHOP)CurrentShop);
        }

        /// <summary>
        /// The loaded or refreshed array becomes Items, which rebuilds the observable collection
        /// and the search sources.
        /// </summary>
        protected override void OnCallback(MgtOrder[] value)
        {
            this.Items = value;
        }

        /// <summary>
        /// Prefers the cached list file. If it is missing or unreadable, the list is taken from the
        /// API instead. Any other failure is reported, and null is returned.
        /// </summary>
        protected override MgtOrder[] OnLoad()
        {
            try
            {
                MgtOrder[] list;
                try
                {
                    list = this._listFilePath.Deserialize<MgtOrder[]>(SerializeType.XML);
                }
                catch
                {
                    list = null;
                }
                if (list != null)
                {
                    // Cached list: details are checked against their local files without forcing a
                    // remote fetch, and the list is returned before they finish loading.
                    this.AsyncLoadInfos(list, false);
                    return list;
                }
                else
                {
                    return this.OnRefresh();
                }

            }
            catch (Exception err)
            {
                ExceptionHelper.OnProcess(this, err);
            }
            return null;
        }

        /// <summary>
        /// Fetches the full list from the store and overwrites list.xml. It then reloads every
        /// order's details with a forced remote fetch; package records still come from the local
        /// files.
        /// </summary>
        protected override MgtOrder[] OnRefresh()
        {
            var list = this._api.GetList();
            list.Serialize(this._listFilePath, SerializeType.XML);
            AsyncLoadInfos(list, true);
            return list;
        }
        /// <summary>
        /// Loads details for all given orders on one background call, one order after another. A
        /// failure on one order resets it to NoLoad so a later load can try it again, and the loop
        /// moves on to the next order.
        /// </summary>
        private void AsyncLoadInfos(MgtOrder[] orders, bool isRefresh)
        {
            ThreadProxy.Execute((items) =>
            {
                foreach (MgtOrder item in items)
                {
                    try
                    {
                        LoadInfo(item, isRefresh);
                    }
                    catch (Exception err)
                    {
                        item.LoadStatus = MgtLoadStatus.NoLoad;
                        ExceptionHelper.OnProcess(this, err);
                    }
                }
            }, orders, null);
        }
        private ObservableCollection<MgtOrder> _items;
        /// <summary>
        /// Assigning Items copies the sequence into a new ObservableCollection, raises the Items
        /// change notification, and points every search item at the same new source.
        /// </summary>
        public IEnumerable<MgtOrder> Items
        {
            get
            {
                return this._items;
            }
            set
            {
                if (this._items != value)
                {
                    this._items = new ObservableCollection<MgtOrder>(value);

                    this.OnPropertyChanged("Items");
                    foreach (var item in this.SearchItems)
                    {
                        item.ItemsSource = value;
                    }
                }
            }
        }
        public MgtOrderSearchItem[] SearchItems { get; private set; }

        private MgtOrderSearchItem _selectedSearchItem;
        /// <summary>
        /// Changing the selection raises both the property notification and
        /// SelectedSearchItemChanged. Assigning the current value does nothing.
        /// </summary>
        public MgtOrderSearchItem SelectedSearchItem
        {
            get
            {
                return this._selectedSearchItem;
            }
            set
            {
                if (this._selectedSearchItem != value)
                {
                    this._selectedSearchItem = value;
                    this.OnPropertyChanged("SelectedSearchItem");
                    if (this.SelectedSearchItemChanged != null)
                    {
                        this.SelectedSearchItemChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        public event EventHandler SelectedSearchItemChanged;
        /// <summary>
        /// Predicate for a collection view. Anything that is not an MgtOrder, or any call made
        /// while no search item is selected, is filtered out.
        /// </summary>
        public bool Filter(object val)
        {
            MgtOrder value = val as MgtOrder;
            if (value == null || this.SelectedSearchItem == null)
            {
                return false;
            }
            return this.SelectedSearchItem.Filter(value);
        }
        /// <summary>
        /// Puts each order on hold by its increment id and returns how many calls succeeded.
        /// Failures are reported one by one without stopping the loop. The list is re-fetched and
        /// reloaded only when at least one call worked.
        /// </summary>
        public int Hold(MgtOrder[] items)
        {
            int count = 0;
            foreach (var item in items)
            {
                try
                {
                    this._api.Hold(item.IncrementId);
                    count++;

                }
                catch (Exception err)
                {
                    ExceptionHelper.OnProcess(this, err);
                }
            }
            if (count > 0)
            {
                this.Items = this.OnRefresh();
            }
            return count;
        }
        /// <summary>
        /// Same pattern as Hold, releasing the hold. It returns the success count, and zero
        /// successes means no refresh.
        /// </summary>
        public int UnHold(MgtOrder[] items)
        {
            int count = 0;
            foreach (var item in items)
            {
                try
                {
                    this._api.Unhold(item.IncrementId);
                    count++;

                }
                catch (Exception err)
                {
                    ExceptionHelper.OnProcess(this, err);
                }
            }
            if (count > 0)
            {
                this.Items = this.OnRefresh();
            }
            return count;
        }
        /// <summary>
        /// Same pattern as Hold for cancelling. A full refresh follows when any order was
        /// cancelled.
        /// </summary>
        public int Cancel(MgtOrder[] items)
        {
            int count = 0;
            foreach (var item in items)
            {
                try
                {
                    this._api.Cancel(item.IncrementId);
                    count++;

                }
                catch (Exception err)
                {
                    ExceptionHelper.OnProcess(this, err);
                }
            }
            if (count > 0)
            {
                this.Items = this.OnRefresh();
            }
            return count;
        }
        /// <summary>
        /// Single-order variants send the action and then return a fresh copy from the store. The
        /// caller must put that copy into the list itself, for example through ReplaceItems.
        /// </summary>
        public MgtOrder Cancel(MgtOrder value)
        {
            this._api.Cancel(value.IncrementId);
            return this._api.GetSingle(value.IncrementId);
        }
        public MgtOrder Hold(MgtOrder value)
        {
            this._api.Hold(value.IncrementId);
            return this._api.GetSingle(value.IncrementId);
        }
        public MgtOrder Unhold(MgtOrder value)
        {
            this._api.Unhold(value.IncrementId);
            return this._api.GetSingle(value.IncrementId);
        }
        /// <summary>
        /// Sends nothing to the store. It only re-reads the order, unlike the string-returning
        /// Invoice overload further down.
        /// </summary>
        public MgtOrder Invoice(MgtOrder value)
        {
            return this._api.GetSingle(value.IncrementId);
        }
        /// <summary>
        /// Inserts or replaces the order in the observable list through a thread-aware helper, then
        /// rewrites list.xml from the updated Items so the cache matches the screen.
        /// </summary>
        public void ReplaceItems(MgtOrder value)
        {
            this._items.InsertOrReplaceForThread(value);
            this.Items.ToArray().Serialize(this._listFilePath, SerializeType.XML);
        }
        /// <summary>
        /// Loads an order's details only while it is in NoLoad. Switching to Loading first keeps a
        /// second caller from loading the same order in parallel. Details come from the API when a
        /// refresh is forced, when no readable local file exists, or when the local UpdatedAt
        /// differs from the list entry; otherwise the local file is used.
        /// </summary>
        public void LoadInfo(MgtOrder value, bool isRefresh)
        {
            if (value.LoadStatus == MgtLoadStatus.NoLoad)
            {
                value.LoadStatus = MgtLoadStatus.Loading;
                string filePath = this.GetSingleFilePath(value.OrderId);
                MgtOrderInfo localInfo;
                try
                {
                    localInfo = filePath.Deserialize<MgtOrderInfo>(SerializeType.XML);
                }
                catch
                {
                    localInfo = null;
                }
                // Example: list entry UpdatedAt "A" against a local file saved at "B" means a
                // remote fetch, while equal values and no refresh mean the local file is reused.
                if (isRefresh || localInfo == null || localInfo.UpdatedAt != value.UpdatedAt)
                {
                    value.Info = this._api.GetInfo(value.IncrementId);
                    // Remote details carry no usable package records here, so a non-empty local
                    // package list is copied onto the fresh details. Without this, every refresh
                    // would wipe tracking numbers entered locally.
                    if (localInfo != null && localInfo.PackageList != null && localInfo.PackageList.Length > 0)
                    {
                        value.Info.PackageList = localInfo.PackageList;
                    }
                    else
                    {
                        // With no saved packages, the order starts with one package from
                        // CreatePackage, so later logistics steps always find at least one.
                        value.Info.PackageList = new[] { value.CreatePackage() };
                    }
                    value.Info.Serialize(filePath, SerializeType.XML);
                }
                else
                {
                    value.Info = localInfo;
                    // Older or emptied local files are topped up with a default package and saved
                    // again.
                    if (value.Info.PackageList == null || value.Info.PackageList.Length == 0)
                    {
                        value.Info.PackageList = new[] { value.CreatePackage() };
                        value.Info.Serialize(filePath, SerializeType.XML);
                    }
                }
                // If anything above throws, this line is not reached. The status stays Loading
                // until AsyncLoadInfos resets it to NoLoad.
                value.LoadStatus = MgtLoadStatus.Loaded;

            }
        }
        /// <summary>
        /// Adds a comment under the order's current status, with notify passed through, then
        /// returns the re-read order.
        /// </summary>
        public MgtOrder AddComment(MgtOrder Value, string comment, bool notify)
        {
            this._api.AddComment(Value.IncrementId, Value.Status, comment, notify);
            return this._api.GetSingle(Value.IncrementId);
        }
        /// <summary>
        /// Creates an invoice remotely. The two true flags are fixed for every call, and the API's
        /// string result is returned unchanged.
        /// </summary>
        public string Invoice(string incrementId, MgtOrderItemModify[] datas, string comment)
        {
            return this._api.Invoice(incrementId, datas, comment, true, true);
        }
        /// <summary>
        /// Creates a shipment with the given item quantities and tracking entries. The two true
        /// flags are fixed here as well.
        /// </summary>
        public bool Ship(string incrementId, MgtOrderItemModify[] datas, MgtOrderTrackInfo[] tracks, string comment)
        {
            return this._api.Ship(incrementId, datas, tracks, comment, true, true);
        }
        public MgtOrder GetSingle(MgtOrder value)
        {
            return this._api.GetSingle(value.IncrementId);
        }
        /// <summary>
        /// Issues a credit memo with shipping and adjustment amounts. The API's string result is
        /// returned as is.
        /// </summary>
        public string Refunded(string incrementId, MgtOrderItemModify[] datas, string comment, double shippingRefunded, double adjustmentRefund)
        {
            return this._api.Refunded(incrementId, datas, comment, shippingRefunded, adjustmentRefund, true, true);
        }

        public ReportTemplatesBLL ReportTemplatesBLL { get; private set; }
        /// <summary>
        /// Appends one new package to the order's list (starting from empty when the list is null)
        /// and saves the detail file at once.
        /// </summary>
        public void AddPackage(MgtOrder order)
        {
            List<MgtOrderPackage> list = new List<MgtOrderPackage>();
            if (order.Info.PackageList != null)
            {
                list.AddRange(order.Info.PackageList);
            }
            list.Add(order.CreatePackage());
            order.Info.PackageList = list.ToArray();
            this.SaveOrderInfo(order);
        }
        /// <summary>
        /// Removes the package, matched by the list's equality, and saves the result. An emptied
        /// list is stored as null, and LoadInfo gives such an order a default package the next time
        /// it reads the local file. Orders with no list are left untouched.
        /// </summary>
        public void DeletePackage(MgtOrder order, MgtOrderPackage package)
        {
            if (order.Info.PackageList != null)
            {
                List<MgtOrderPackage> list = new List<MgtOrderPackage>(order.Info.PackageList);
                list.Remove(package);
                if (list.Count == 0)
                {
                    order.Info.PackageList = null;
                }
                else
                {
                    order.Info.PackageList = list.ToArray();
                }
                this.SaveOrderInfo(order);
            }
        }
        /// <summary>
        /// Writes the order's current details to its bucketed file. Every package change in this
        /// class ends up here.
        /// </summary>
        public void SaveOrderInfo(MgtOrder order)
        {
            order.Info.Serialize(this.GetSingleFilePath(order.OrderId), SerializeType.XML);
        }


        /// <summary>
        /// Fills China Post tracking numbers into the packages of the given orders. IsRunning and
        /// RunMessage drive the progress display. Any failure, including the empty-input check, is
        /// shown as a message instead of being thrown.
        /// </summary>
        public void ImportPostLogisticsNumbers(ChinaPostAccount account, ChinaPostNumberType numberType, ChinaPostNumberFillType fillType, MgtOrder[] orderList)
        {
            IsRunning = true;
            RunMessage = string.Format(Lang.AutoFillLogisticsNumber, 0);
            try
            {
                if (orderList == null || orderList.Length == 0)
                {
                    throw new ArgumentNullException("orderList");
                }
                List<MgtOrderPackage> packages = new List<MgtOrderPackage>();
                foreach (var item in orderList)
                {
                    if (item.Info.PackageList != null)
                    {
                        foreach (var order in item.Info.PackageList)
                        {
                            switch (fillType)
                            {
                                // Default only fills packages with a blank tracking number.
                                // HasNoneAndBuyerCancel refills every package. Any other fill type
                                // selects nothing.
                                case ChinaPostNumberFillType.Default:
                                    if (String.IsNullOrWhiteSpace(order.TrackingNumber))
                                    {
                                        packages.Add(order);
                                    }
                                    break;
                                case ChinaPostNumberFillType.HasNoneAndBuyerCancel:
                                    packages.Add(order);
                                    break;
                                default:
                                    break;
                            }
                        }

                    }
                }
                if (packages.Count > 0)
                {
                    Queue<string> number_queue = new Queue<string>();
                    for (int i = 0; i < packages.Count; i++)
                    {
                        // Progress is a percentage of packages: the 5th of 20 packages (i = 4)
                        // shows 20.
                        RunMessage = string.Format(Lang.AutoFillLogisticsNumber, (i * 100.0 / packages.Count));
                        // Numbers are requested only when the queue is empty, at most 10 at a time
                        // and never more than the packages still left. With 23 packages the
                        // requests ask for 10, 10 and then 3. If a request fails with nothing
                        // queued, this package keeps its old number, and the next package asks
                        // again.
                        if (number_queue.Count > 0 || UserInterfaceFactory.Common.UseLogisticsNumber(account, numberType, CurrentShop.Nickname, Math.Min(10, packages.Count - i), ref number_queue))
                        {
                            packages[i].TrackingNumber = number_queue.Dequeue();
                            packages[i].ShippingWay = "EMS";
                            packages[i].PostAccountId = account.AccountKey;
                            packages[i].PostAccountName = account.AccountName;
                            packages[i].PostAccountAddress = account.AccountAddress;
                            packages[i].ReturnPostOffice = account.ReturnPostOffice;
                        }
                    }
                }
                // Every order in the list is saved, including orders where no package changed.
                foreach (var item in orderList)
                {
                    this.SaveOrderInfo(item);
                }

                UserInterfaceFactory.Message.ShowMessage(Lang.ImportPostLogisticsNumbersCompleted);
            }
            catch (Exception err)
            {
                UserInterfaceFactory.Message.ShowMessage(err.Message);
            }
            // Reached after both success and a caught error, so the busy state is always cleared
            // here.
            RunMessage = String.Empty;
            IsRunning = false;
        }
        /// <summary>
        /// Writes carrier results onto their packages: tracking number, EMS as the shipping way,
        /// and the company's display name. GetPrintLabelsForLogistics later matches packages on
        /// that display name. Account fields are replaced only when the result supplies them. All
        /// given orders are then saved.
        /// </summary>
        private void batchUpdatePackage(List<KeyValuePair<MgtOrderPackage, LogisticsResult2>> list, MgtOrder[] orderList, LogisticsCompany company)
        {
            foreach (var item in list)
            {
                item.Key.TrackingNumber = item.Value.TrackingNumber;
                item.Key.ShippingWay = "EMS";
                item.Key.LogisticsCompany = DisplayHelper.GetDisplayName(company);
                if (item.Value.PostAccountId != null)
                    item.Key.PostAccountId = item.Value.PostAccountId;
                if (item.Value.PostAccountName != null)
                    item.Key.PostAccountName = item.Value.PostAccountName;
                if (item.Value.PostAccountAddress != null)
                    item.Key.PostAccountAddress = item.Value.PostAccountAddress;
                if (item.Value.ReturnPostOffice != null)
                    item.Key.ReturnPostOffice = item.Value.ReturnPostOffice;
            }
            foreach (var order in orderList)
            {
                this.SaveOrderInfo(order);
            }
        }

        /// <summary>
        /// Builds one carrier order per package. Each holds the shipping address, the current
        /// tracking data and a single product line (quantity 1, with the package's trade name,
        /// declared value and weight). The package itself is kept as the source so results can be
        /// mapped back. An order whose details are not loaded stops the whole batch with an
        /// exception.
        /// </summary>
        private IList<LogisticsOrder2> CreateLogisticsOrders(MgtOrder[] orderList)
        {
            List<LogisticsOrder2> output = new List<LogisticsOrder2>();
            foreach (var order in orderList)
            {
                if (order.Info == null)
                {
                    throw new Exception(string.Format("无效的订单(订单号：{0})，请检查订单是否加载完成。", order.IncrementId));
                }
                for (int i = 0; i < order.Info.PackageList.Length; i++)
                {
                    LogisticsOrder2 item = new LogisticsOrder2(
                        GetLogisticsNumer(order.Info.PackageList[i].PackageId),
                        new Addresser2(
                            order.Info.ShippingAddress.Name,
                            order.Info.ShippingAddress.Street,
                            string.Empty,
                            order.Info.ShippingAddress.City,
                            order.Info.ShippingAddress.Region,
                            order.Info.ShippingAddress.Country,
                            order.Info.ShippingAddress.PostCode,
                            order.Info.ShippingAddress.Telephone, string.Empty, string.Empty, string.Empty, string.Empty
                            ),
                        new LogisticsResult2(order.Info.PackageList[i].TrackingNumber, order.Info.PackageList[i].ShippingWay),
                        new LogisticsProduct2[]{new LogisticsProduct2(
                            order.Info.PackageList[i].PackageId,
                            order.Info.PackageList[i].PackageId,
                            order.Info.PackageList[i].TradeName,
                            string.Empty,
                            order.Info.PackageList[i].TradeName,
                            order.Info.PackageList[i].TradeName,
                            string.Empty, null,
                            1, string.Empty, order.Info.PackageList[i].DeclareValue,
                            order.Info.PackageList[i].DeclareValue, order.Info.PackageList[i].DeclareWeight, null,
                            string.Empty,
                            null
                        )},
                        order.Info.PackageList[i].Remark,
                        order.Info.PackageList[i],
                        CurrentShop);
                    output.Add(item);
                }
            }
            return output;
        }
        /// <summary>
        /// Prefixes the package id with the shop id plus 60000000. Example: shop id 25 and package
        /// id "3" give "60000025" + "3" = "600000253". The same number is used for creating,
        /// querying and printing.
        /// </summary>
        private string GetLogisticsNumer(string number)
        {
            return (CurrentShop.ShopId + 60000000).ToString() + number;
        }
        /// <summary>
        /// Submits carrier orders for all packages of the given orders. Only orders that came back
        /// with NewLogistics are written back to their packages and recorded with the common
        /// service. Errors are shown as a message.
        /// </summary>
        public void CreateOrdersForLogistics(LogisticsCompany company, MgtOrder[] orderList)
        {
            try
            {
                using (ILogistics2 logistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
                {
                    // The read-only wrapper is passed to the carrier, and NewLogistics is read
                    // back from the same order objects afterwards.
                    var orders = new ReadOnlyCollection<LogisticsOrder2>(this.CreateLogisticsOrders(orderList));
                    logistics.CreateOrders(orders, ShopType.Magento);
                    LogisticsOrder2[] list = orders.Where(d => d.NewLogistics != null).ToArray();
                    if (list.Length > 0)
                    {
                        batchUpdatePackage(list.Select(d => new KeyValuePair<MgtOrderPackage, LogisticsResult2>((MgtOrderPackage)d.Source, d.NewLogistics)).ToList(),
                            orderList, company);
                        //为方便统计，应该记录所有生成物流的单号
                        ApiClient.GetCommonClient().RecordSubmitLogisticsItems(CurrentShop.ShopId, company.ToString(), list.Select(d => d.Number).ToArray());
                    }
                }
            }
            catch (Exception err)
            {
                UserInterfaceFactory.Message.ShowMessage(err.Message);
            }
        }
        /// <summary>
        /// Queries the carrier for every package of each loaded order, then applies all non-null
        /// results in one batch and saves. Other errors are collected with duplicate messages
        /// dropped, and each is shown once after the loop.
        /// </summary>
        public void GetLogisticsInfo(LogisticsCompany company, MgtOrder[] orderList)
        {
            IsRunning = true;
            using (ILogistics2 logistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
            {
                List<KeyValuePair<MgtOrderPackage, LogisticsResult2>> list = new List<KeyValuePair<MgtOrderPackage, LogisticsResult2>>();
                List<string> msgList = new List<string>();
                int i = 0;
                foreach (var item in orderList)
                {
                    // Progress counts orders, not packages: the 3rd of 4 orders (i = 2) shows 50.
                    RunMessage = string.Format(Formats.UpdateLogistics, i * 100.0 / orderList.Length);
                    if (item.Info != null)
                    {
                        foreach (var package in item.Info.PackageList)
                        {
                            try
                            {
                                var result = logistics.QueryLogisticsInfo(new LogisticsPackage(GetLogisticsNumer(package.PackageId), package.TrackingNumber, package.PostAccountId), ShopType.Magento);
                                if (result != null)
                                {
                                    list.Add(new KeyValuePair<MgtOrderPackage, LogisticsResult2>(package, result));
                                }
                            }
                            catch (JSON.GTA.Logistics.UnlicensedException)
                            {
                                // A licensing error is not collected. It leaves the method at
                                // once, before any results are applied or saved and before
                                // IsRunning is cleared.
                                throw;
                            }
                            catch (Exception err)
                            {
                                if (!msgList.Contains(err.Message))
                                {
                                    msgList.Add(err.Message);
                                }
                            }
                        }
                    }
                    i++;
                }

                foreach (var item in msgList)
                {
                    UserInterfaceFactory.Message.ShowMessage(item);
                }
                batchUpdatePackage(list, orderList, company);
            }
            IsRunning = false;
            RunMessage = string.Empty;
        }

        /// <summary>
        /// Requests labels only for packages whose company name matches this carrier. It returns
        /// null when none match, and otherwise the carrier's result.
        /// </summary>
        public bool? GetPrintLabelsForLogistics(LogisticsCompany company, ref MgtOrder[] orderList)
        {
            string companyName = DisplayHelper.GetDisplayName(company);
            List<MgtOrder> newOrderList = new List<MgtOrder>();
            List<LogisticsPackage> packages = new List<LogisticsPackage>();

            foreach (var item in orderList)
            {
                if (item.Info != null)
                {
                    bool exists = false;
                    foreach (var package in item.Info.PackageList)
                    {
                        if (package.LogisticsCompany == companyName)
                        {
                            packages.Add(new LogisticsPackage(GetLogisticsNumer(package.PackageId), package.TrackingNumber, package.PostAccountId));
                            exists = true;
                        }
                    }
                    if (exists)
                    {
                        newOrderList.Add(item);
                    }
                }
            }
            // The caller's array is replaced with only the orders that had at least one matching
            // package, so it may come back shorter or empty.
            orderList = newOrderList.ToArray();
            if (packages.Count > 0)
                using (ILogistics2 logistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
                {
                    bool? result = logistics.GetPrintLabels(packages.ToArray(), ShopType.Magento);
                    return result;
                }
            else
                return null;
        }
    }
}
