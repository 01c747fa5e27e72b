/*
 * Manages the Wish orders of one shop. It keeps the packages (WishInvoice, each holding one or
 * more WishOrder) in the observable Datas collection and keeps them in step with the local store
 * (IOrderDAL), the remote order API, the inventory and member services and the logistics
 * providers. The intended order of calls is: construct the instance through CreateInstance (one
 * per ShopId), run BeginInitialize to read from the store, then pass its result to EndInitialize
 * to fill Datas. Most later operations change Datas in place, persist the change through _dal, and
 * refresh the group counts with ReCount. Long operations set IsWaiting and Message so a bound view
 * can show progress. Filtering combines the selected display group, the current SearchOption and
 * an optional saved OrderFilterConditions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.CaptureData;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.IDAL;
using JSON.GTA.Wish.Entity;
using JSON.Libraries.ExcelTemplate;
using JSON.Trackers;
using Newtonsoft.Json.Linq;
using JSON.GTA.API;
namespace JSON.GTA.Wish.BLL
{
    public class OrderBLL : BaseBLL
    {
        #region 变量
        /// <summary>
        /// VerifyForPackageCode uses this pattern: an optional leading "W" followed by exactly ten
        /// digits, anchored at both ends. "W0123456789" and "0123456789" match; "W123" and
        /// "0123456789X" do not. Export adds and later strips the same "W" prefix on PackageID.
        /// </summary>
        private readonly static Regex packageCodeRegex = new Regex(@"^W?\d{10}$");

        /// <summary>
        /// The first entry is default(WishOrderLocalStatus). Any list built from this array
        /// therefore starts with the default value before the four named statuses.
        /// </summary>
        public static readonly WishOrderLocalStatus[] LocalStatuses = new WishOrderLocalStatus[] { default(WishOrderLocalStatus), WishOrderLocalStatus.WaitingOrder, WishOrderLocalStatus.ProcessingOrder, WishOrderLocalStatus.WaitingDelivery, WishOrderLocalStatus.ClosedOrder };

        /// <summary>
        /// Only EndInitialize sets this to true. GetIsInitialized throws
        /// InitializingFailedException while it is still false.
        /// </summary>
        private bool _isInitialized;
        private OrderAPI _api;
        /// <summary>
        /// The store for invoices, orders, marks and package data. It is created for the shop
        /// passed to the constructor and used by nearly every method that persists a change.
        /// </summary>
        private IOrderDAL _dal;
        private ShopBLL shopBll;
        private IProductDAL productDAL;
        private UploadLogisticsAPI _logisticsAPI;
        private WishCountryInfo _countryBll;

        #endregion
        #region 在此区域编写构造
        /// <summary>
        /// The order of steps matters. DisplayGroups must exist before SelectedDisplayGroup is
        /// chosen. LoadFilterList must run before SelectFilterItem is set. The month span comes
        /// from the shop settings before MonthItems is derived from it. The setters called here
        /// raise PropertyChanged while the object is still being built. ReCount does nothing yet
        /// because Datas is still null.
        /// </summary>
        public OrderBLL(OnlineShop currentShop)
            : base(currentShop)
        {
            productDAL = DALFactory.CreateProductDAL(currentShop);
            DisplayGroups = WishOrderGroup.CreateInstances();

            _api = new OrderAPI();
            _dal = DALFactory.CreateOrderDAL(currentShop);
            shopBll = ShopBLL.CreateInstance(currentShop);
            // The starting group is the first one flagged IsException, or null if there is none.
            // Filter calls SelectedDisplayGroup.Filter with no null check, so a group list without
            // an exception group leaves Filter unusable until a group is selected.
            SelectedDisplayGroup = DisplayGroups.FirstOrDefault(g => g.IsException);
            _logisticsAPI = new UploadLogisticsAPI();
            _countryBll = WishCountryInfo.EnsureInstance();
            // LoadFilterList sets _directoryPath. SaveData, GetFilterDatas and DeleteFilterFile
            // all build file paths from that field, so this call has to come first.
            LoadFilterList();
            WishLogistics();
            SelectFilterItem = OrderFilterConditions.Empty;
            DateTimeUnit Unit = ((ShopSetting)CurrentShop.Setting).OrderDefaultLoadUnit;
            int Value = ((ShopSetting)CurrentShop.Setting).OrderDefaultLoadValue;
            // Looks up the span whose Value and Unit equal the shop's default load setting, for
            // example Value 3 with Unit Month. If no OrderItems entry matches, SelectedMonthItem
            // stays null, and BeginInitialize later reads its GetDatetime.
            SelectedMonthItem = DateTimeSpan.OrderItems.FirstOrDefault(i => i.Value == Value && i.Unit == Unit);
            // Keeps only the spans whose CompareTo against the selected span returns exactly 1.
            // These remaining entries are what LoadSendOffAndFinishOrder offers next.
            MonthItems = new ObservableCollection<DateTimeSpan>(DateTimeSpan.OrderItems.Where(i => i.CompareTo(SelectedMonthItem) == 1));
            this.SearchOptionList = new SearchOption[] { new FuzzySearchOption("模糊搜索"), new OrderIdSearchOption("订单号"), new ParcelIdSearchOption("包裹号"), new ShippingIdSearchOption("物流单号"), new ProductNameSearchOption("产品名称"), new ProductSKUSearchOption("商家编码"), new RecipientSearchOption("收货人"), new ShippingModeSearchOption("物流方式") };
            this.SearchOption = this.SearchOptionList[0];
            // GetByShop caches the template list per ShopType in a static dictionary. Every
            // OrderBLL of the same platform shares the same list object, and the value is null
            // when the template folder is absent.
            this.ExcelTemplates = GetByShop(currentShop);
        }

        private void WishLogistics()
        {
            WishLogistic();
        }

        /// <summary>
        /// 同步物流商列表到本地配置
        /// </summary>
        private void WishLogistic()
        {
            // Refreshes the local Logistics.xml carrier list from a text resource on the API host.
            // The whole method sits inside a catch-all, so a network, parse or file error leaves
            // the existing file untouched and the constructor carries on.
            try
            {
                string configFile = Path.Combine(AppUtility.ExecPath, "Platforms", "Wish", "Config", "Logistics.xml");
                // The resource address is built from WebUtility.GetApiUri plus a fixed relative
                // path. The body is downloaded as bytes and decoded as UTF-8.
                string url = JSON.GTA.Utilities.WebUtility.GetApiUri() + "/Data//WishLogistics.txt";
                using (WebClient client = new WebClient())
                {
                    string content = Encoding.UTF8.GetString(client.DownloadData(url));
                    List<WishShippingService> localServices = new List<WishShippingService>();
                    // Earlier choices are read back with XmlSerializer for WishShippingService[].
                    // If the file does not exist yet, localServices stays empty and every carrier
                    // is treated as new.
                    if (File.Exists(configFile))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(WishShippingService[]));
                        using (FileStream fileStream = new FileStream(configFile, FileMode.Open))
                        {
                            localServices = ((WishShippingService[])serializer.Deserialize(fileStream)).ToList();
                        }
                    }
                    // Expects a JSON object with data.shipping_carriers holding an array. A
                    // missing key gives a null dereference, which the outer catch swallows, so
                    // nothing is rewritten.
                    JArray carriers = JObject.Parse(content)["data"]["shipping_carriers"].Value<JArray>();
                    List<WishShippingService> services = new List<WishShippingService>();
                    // Merges by exact name. A remote carrier that matches a local entry keeps that
                    // entry and its IsCheck flag. Local entries that no longer appear remotely are
                    // dropped. Example: local {A unchecked, B checked} and remote [A, C] give {A
                    // unchecked, C checked}.
                    foreach (JToken carrier in carriers)
                    {
                        bool found = false;
                        foreach (WishShippingService service in localServices)
                        {
                            if (carrier.ToString() == service.ShippingServiceName)
                            {
                                services.Add(service);
                                found = true;
                                break;
                            }
                        }
                        // A carrier missing from the local file is added checked and not selected.
                        // The output below writes only ShippingServiceName and IsCheck, so the
                        // IsSelect value set here never reaches the file.
                        if (!found)
                        {
                            services.Add(new WishShippingService() { ShippingServiceName = carrier.ToString(), IsCheck = true, IsSelect = false });
                        }
                    }
                    // The XML is written into memory first, with UTF-8 encoding and no byte-order
                    // mark, so that a write failure cannot leave a half-written config file.
                    MemoryStream stream = new MemoryStream();
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = new UTF8Encoding(false);
                    settings.Indent = true;
                    using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    {
                        // The root and item element names match what XmlSerializer uses by default
                        // for WishShippingService[], so the deserialize step above can read this
                        // file back on the next start.
                        writer.WriteStartElement("ArrayOfWishShippingService");
                        foreach (WishShippingService service in services)
                        {
                            writer.WriteStartElement("WishShippingService");
                            writer.WriteElementString("ShippingServiceName", service.ShippingServiceName);
                            writer.WriteElementString("IsCheck", service.IsCheck ? "true" : "false");
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                    // The buffer is decoded, parsed into an XDocument and saved over the config
                    // path. The file is replaced only after the full document parses.
                    XDocument.Parse(Encoding.UTF8.GetString(stream.ToArray())).Save(configFile);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Forecast run: Delivery with isPre set to true. The package and every detail are flagged
        /// as pre-delivery, and the pre-delivery success and failure marks are used.
        /// </summary>
        public OperateResult ForecastDelivery(WishInvoice[] invoice)
        {
            return Delivery(invoice, "预报采购", true);
        }

        /// <summary>
        /// Stock-out run: Delivery with isPre set to false. The non-pre marks are used.
        /// </summary>
        public OperateResult Delivery(WishInvoice[] invoice)
        {
            return Delivery(invoice, "出库(扣库存)", false);
        }

        /// <summary>
        /// Sends each package to the inventory service as a ShipModel and counts successes and
        /// failures. The returned OperateResult carries those two counts. A null or empty array
        /// throws ArgumentNullException. A null element is skipped and adds to neither count. A
        /// failure on one package is recorded on that package and does not stop the loop.
        /// </summary>
        private OperateResult Delivery(WishInvoice[] invoice, string message, bool isPre = false)
        {
            if (invoice == null || invoice.Length == 0)
            {
                throw new ArgumentNullException("invoice");
            }
            List<WishInvoice> successInvoices = new List<WishInvoice>();
            int successCount = 0;
            int failCount = 0;
            InventoryClient client = ApiClient.GetInventoryClient();
            for (int i = 0; i < invoice.Length; i++)
            {
                // Progress is 1-based. With ten packages, the third one shows "(3/10)" after the
                // operation label.
                Message = string.Format("正在将选中订单" + message + "……({0}/{1})", i + 1, invoice.Length);
                if (invoice[i] == null)
                {
                    continue;
                }
                List<JSON.GTA.API.Contract.Order> orders = new List<JSON.GTA.API.Contract.Order>();
                // Each WishOrder in the package becomes one contract Order. Every Order carries
                // the package's Receiver, not the receiver stored on the order itself.
                if (invoice[i].OrderList.Count() > 1)
                {
                    foreach (WishOrder order in invoice[i].OrderList)
                    {
                        orders.Add(GetDeliveryOrder(order, invoice[i].Receiver));
                    }
                }
                else
                {
                    orders.Add(GetDeliveryOrder(invoice[i].OrderList[0], invoice[i].Receiver));
                }
                int deliveredCount = 0;
                // The USD rate is read once per package and multiplied into the per-detail
                // logistics cost. Reading .Value throws when the rate helper returns no value.
                decimal rate = RateHelper.Current.GetRate("USD").Value;
                ShipModel model = new ShipModel();
                model.Package = new JSON.GTA.API.Contract.Package();
                model.Package.LogisticsNo = invoice[i].TrackingNumber;
                model.Package.LogisticsChannel = invoice[i].ShippingProvider;
                model.Package.IsPre = isPre;
                // Weight and LogisticsCosts are set only when positive. A zero or negative value
                // leaves the contract field at its default instead of sending zero.
                if (invoice[i].Weight > 0)
                {
                    model.Package.Weight = (decimal)invoice[i].Weight;
                }
                if (invoice[i].ShippingCost > 0)
                {
                    model.Package.LogisticsCosts = (decimal)invoice[i].ShippingCost.Value;
                }
                model.Package.PackageNo = invoice[i].PackageID;
                if (invoice[i].OrderList != null)
                {
                    List<PackageDetail> details = new List<PackageDetail>();
                    foreach (WishOrder order in invoice[i].OrderList)
                    {
                        PackageDetail detail = new PackageDetail();
                        detail.Sku = order.SKU;
                        detail.Quantity = order.Quantity;
                        detail.ConversionRatio = 1;
                        detail.OnlineId = order.ProductID.ToString();
                        detail.OrderNumber = order.OrderID.ToString();
                        detail.IsPre = isPre;
                        detail.UnitPrice = (decimal)order.Price;
                        detail.TotalPrice = (decimal)order.OrderTotal;
                        // Every detail gets the whole package cost converted by the rate. For
                        // example, a cost of 2.5 at a rate of 7 puts 17.5 on each detail line.
                        detail.LogisticsCost = (model.Package.LogisticsCosts ?? 0) * rate;
                        details.Add(detail);
                    }
                    model.Package.PackageDetails = details.ToArray();
                }
                model.Package.EShopId = CurrentShop.ShopId;
                model.ShipOrders = orders.ToArray();
                try
                {
                    // A false return is turned into an exception on purpose. That way a rejected
                    // call and a thrown error both go through the same failure branch.
                    if (client.Delivery(model, false))
                    {
                        int deliveryCount = invoice[i].DeliveryCount + 1;
                        _dal.UpdateDeliveryCount(invoice[i].InvoiceSeqID, deliveryCount, string.Empty);
                        invoice[i].DeliveryCount = deliveryCount;
                        invoice[i].ShippingError = string.Empty;
                        successCount++;
                        deliveredCount++;
                    }
                    else
                    {
                        // The error text begins with the operation label, so the stored
                        // ShippingError shows which run failed.
                        throw new Exception(message + "时出现未知错误。");
                    }
                }
                catch (Exception ex)
                {
                    // On failure the package gets the mark whose SeqId is 107 for forecast runs,
                    // or 106 for stock-out runs, when that mark exists. The error is persisted
                    // together with the unchanged DeliveryCount.
                    failCount++;
                    MemberMark failMark;
                    if (isPre)
                    {
                        failMark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 107);
                    }
                    else
                    {
                        failMark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 106);
                    }
                    if (failMark != null)
                    {
                        AddMark(new WishInvoice[] { invoice[i] }, failMark);
                    }
                    // The stored message has the form "[label] reason". The same text is written
                    // to the store on the next line.
                    invoice[i].ShippingError = "[" + message + "] " + ex.Message;
                    _dal.UpdateDeliveryCount(invoice[i].InvoiceSeqID, invoice[i].DeliveryCount, invoice[i].ShippingError);
                }
                if (invoice[i].OrderList.Length == deliveredCount)
                {
                    successInvoices.Add(invoice[i]);
                }
            }
            // Packages that succeeded get the mark with SeqId 105 (forecast) or 104 (stock-out) in
            // one AddMark call. If that mark is missing from MarkBLL, no mark is added.
            if (successInvoices.Count > 0)
            {
                MemberMark successMark;
                if (isPre)
                {
                    successMark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 105);
                }
                else
                {
                    successMark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 104);
                }
                if (successMark != null)
                {
                    AddMark(successInvoices.ToArray(), successMark);
                }
            }
            return new OperateResult(successCount, failCount, null);
        }

        /// <summary>
        /// Converts one WishOrder into a contract Order with a single product line. Money fields
        /// are multiplied by the current USD rate: a price of 3 at a rate of 7 becomes 21.
        /// ShippingCost.Value throws when the order has no shipping cost.
        /// </summary>
        private JSON.GTA.API.Contract.Order GetDeliveryOrder(WishOrder order, WishReceiver receiver)
        {
            decimal rate = RateHelper.Current.GetRate("USD").Value;
            // EShopId goes through a string and int.Parse. A ShopId outside the Int32 range throws
            // OverflowException here.
            JSON.GTA.API.Contract.Order deliveryOrder = new JSON.GTA.API.Contract.Order()
            {
                OrderNumber = order.OrderID.ToString(),
                BuyerLogisticsCosts = (decimal)order.ShippingCost.Value * rate,
                EShopId = int.Parse(CurrentShop.ShopId.ToString()),
                TotalPrice = (decimal)order.OrderTotal * rate
            };
            List<OrderProduct> products = new List<OrderProduct>();
            OrderProduct product = new OrderProduct();
            product.OnlineId = order.ProductID.ToString();
            product.Sku = order.SKU;
            product.Quantity = order.Quantity;
            product.ConversionRatio = 1;
            product.UnitPrice = (decimal)order.Price * rate;
            product.TotalPrice = (decimal)order.OrderTotal * rate;
            product.SellerLogisticsCost = decimal.Zero;
            products.Add(product);
            deliveryOrder.Products = products.ToArray();
            JSON.GTA.API.Contract.Customer customer = new JSON.GTA.API.Contract.Customer();
            customer.EShopType = ShopType.Wish.ToString();
            customer.CustomerName = receiver.ReceiverName;
            customer.Phone = receiver.PhoneNumber;
            customer.CountryCode = receiver.Country;
            // The country code is written both on the Order and on its Customer.
            deliveryOrder.CountryCode = receiver.Country;
            deliveryOrder.Customer = customer;
            return deliveryOrder;
        }

        /// <summary>
        /// Checks the string against packageCodeRegex. A null argument makes Regex.IsMatch throw
        /// ArgumentNullException instead of returning false.
        /// </summary>
        public static bool VerifyForPackageCode(string packageCode)
        {
            return packageCodeRegex.IsMatch(packageCode);
        }
        #endregion
        #region 属性

        /// <summary>
        /// 加载的月份
        /// </summary>
        public ObservableCollection<DateTimeSpan> MonthItems
        {
            // The setter below skips PropertyChanged when the same collection instance is assigned
            // again.
            get { return _monthItems; }
            private set
            {
                if (_monthItems == value)
                {
                    return;
                }
                _monthItems = value;
                OnPropertyChanged("MonthItems");
            }
        }

        /// <summary>
        /// GetDatetime of this span is the lower date bound that BeginInitialize,
        /// UpEnableDatasNotWaiting and LoadSendOffAndFinishOrder pass to the store.
        /// </summary>
        public DateTimeSpan SelectedMonthItem
        {
            get { return _selectedMonthItem; }
            private set
            {
                if (_selectedMonthItem == value)
                {
                    return;
                }
                _selectedMonthItem = value;
                OnPropertyChanged("SelectedMonthItem");
            }
        }

        public WishOrderGroup[] DisplayGroups { get; private set; }

        /// <summary>
        /// A real change raises PropertyChanged, then SelectedDisplayGroupChanged with the new and
        /// old group, then OnReFilter. Handlers of the event already see the new value.
        /// </summary>
        public WishOrderGroup SelectedDisplayGroup
        {
            get
            {
                return _selectedDisplayGroup;
            }
            set
            {
                if (_selectedDisplayGroup != value)
                {
                    WishOrderGroup old = _selectedDisplayGroup;
                    _selectedDisplayGroup = value;
                    OnPropertyChanged("SelectedDisplayGroup");
                    // The event arguments carry the new group first and the previous group second,
                    // matching the constructor of ChangedEventArgs.
                    OnSelectedDisplayGroupChanged(new ChangedEventArgs<WishOrderGroup>(value, old));
                    OnReFilter();
                }
            }
        }
        /// <summary>
        /// Raises SelectedDisplayGroupChanged only when it has subscribers. It is virtual so a
        /// subclass can react before or instead of the event.
        /// </summary>
        protected virtual void OnSelectedDisplayGroupChanged(ChangedEventArgs<WishOrderGroup> e)
        {
            if (SelectedDisplayGroupChanged != null)
            {
                SelectedDisplayGroupChanged(this, e);
            }
        }
        public event EventHandler<ChangedEventArgs<WishOrderGroup>> SelectedDisplayGroupChanged;

        private ObservableCollection<DateTimeSpan> _monthItems;

        private DateTimeSpan _selectedMonthItem;

        private WishOrderGroup _selectedDisplayGroup;

        /// <summary>
        /// 加载已发货及已完成的订单
        /// </summary>
        public void LoadSendOffAndFinishOrder(DateTimeSpan monthItem)
        {
            // Loads shipped and finished packages back to monthItem's date for every enabled shop
            // and adds the ones Datas does not hold yet. It then narrows MonthItems so only spans
            // greater than the chosen one remain. A null monthItem throws. ReCount runs in
            // finally, even when loading fails.
            try
            {
                if (monthItem == null)
                {
                    throw new ArgumentNullException("monthItem");
                }
                SelectedMonthItem = monthItem;
                WishInvoice[] invoices = _dal.GetSendOffOrFinish(shopBll.EnableShop.ToArray(), MarkBLL.Instance.Items.ToArray(), SelectedMonthItem.GetDatetime);
                for (int i = 0; i < invoices.Length; i++)
                {
                    WishInvoice item = invoices[i];
                    // A package counts as already loaded when both its PackageID and its
                    // InvoiceSeqID match. Loading the same span twice adds nothing new.
                    if (Datas.FirstOrDefaultForThread(p => p.PackageID == item.PackageID && p.InvoiceSeqID == item.InvoiceSeqID) == null)
                    {
                        Datas.AddForThread(item);
                    }
                }
                // After loading, for example, a three-month span, only the entries that compare
                // greater than that span are still offered.
                MonthItems = new ObservableCollection<DateTimeSpan>(MonthItems.Where(m => m.CompareTo(monthItem) == 1));
                SelectedMonthItem = monthItem;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ReCount();
            }
        }

        /// <summary>
        /// Counts are refreshed only when some handler is subscribed to ReFilter. With no
        /// subscriber, OnReFilter does nothing at all.
        /// </summary>
        protected void OnReFilter()
        {
            if (_reFilter != null)
            {
                _reFilter(this, EventArgs.Empty);
                ReCount();
            }
        }

        #endregion

        #region 全局属性

        private SearchOption _searchOption;
        public SearchOption[] SearchOptionList { get; private set; }

        public SearchOption SearchOption
        {
            get { return _searchOption; }
            // PropertyChanged is raised on every assignment, even when the same option is assigned
            // again.
            set
            {
                if (_searchOption != value)
                {
                    _searchOption = value;
                }
                OnPropertyChanged("SearchOption");
            }
        }

        private ObservableCollection<WishInvoice> _enableDatas;
        public ObservableCollection<WishInvoice> EnableDatas
        {
            get { return _enableDatas; }
            // Replacing the collection triggers ReCount. Assigning the same instance again only
            // raises PropertyChanged.
            set
            {
                if (_enableDatas != value)
                {
                    _enableDatas = value;
                    ReCount();
                }
                OnPropertyChanged("EnableDatas");
            }
        }

        private ObservableCollection<WishInvoice> _datas;
        /// <summary>
        /// This is the in-memory set that filters, counts and edits work on. Elsewhere it is read
        /// and changed through the ForThread helper methods. Assigning a new instance recomputes
        /// the group counts at once.
        /// </summary>
        public ObservableCollection<WishInvoice> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    ReCount();
                }
                OnPropertyChanged("Datas");
            }
        }

        private bool _isWaiting;
        /// <summary>
        /// The flag brackets long operations. Many of them clear it in finally, so it goes back to
        /// false even when the operation throws.
        /// </summary>
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                }
                OnPropertyChanged("IsWaiting");
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                }
                OnPropertyChanged("Message");
            }
        }

        private WishShop _currentWishShop;
        /// <summary>
        /// A real change raises PropertyChanged, then re-filters, then recounts. With a ReFilter
        /// subscriber present, the counts are therefore computed twice.
        /// </summary>
        public WishShop CurrentWishShop
        {
            get { return _currentWishShop; }
            set
            {
                if (_currentWishShop != value)
                {
                    _currentWishShop = value;
                    OnPropertyChanged("CurrentWishShop");
                    OnReFilter();
                    ReCount();
                }
            }
        }

        private ObservableCollection<ExcelTemplateInfo> _exportSheet;
        public ObservableCollection<ExcelTemplateInfo> ExportSheet
        {
            get { return _exportSheet; }
            set
            {
                if (_exportSheet != value)
                {
                    _exportSheet = value;
                    OnPropertyChanged("ExportSheet");
                }
            }
        }
        /// <summary>
        /// 是否有报关插件
        /// </summary>
        public bool IsLicense
        {
            // The module check runs again on every read, not once. This gates
            // ImportPostLogisticsNumbers and SubmitPackages, and CreateOrdersForLogistics for
            // every company except one.
            get
            {
                return JSON.GTA.BLL.VerifyHelper.Verify(Modules.WishExport, false, true);
            }
        }
        /// <summary>
        /// Set by BeginInitialize to the Wish "Orders" report templates. It stays null until
        /// initialization has run.
        /// </summary>
        public ReportTemplatesBLL ReportTemplatesBLL { get { return _reportTemplatesBLL; } private set { if (_reportTemplatesBLL != value) { _reportTemplatesBLL = value; OnPropertyChanged("ReportTemplatesBLL"); } } }

        private ReportTemplatesBLL _reportTemplatesBLL;
        #endregion
        #region 方法

        public void SetMessage(string message)
        {
            Message = message;
        }

        private static readonly Dictionary<long, OrderBLL> _instances = new Dictionary<long, OrderBLL>();
        /// <summary>
        /// Returns one shared instance per ShopId. Creation happens inside the lock, including the
        /// carrier download in the constructor, so a concurrent caller waits for it. All callers
        /// for the same shop share Datas, filters and messages.
        /// </summary>
        public static OrderBLL CreateInstance(OnlineShop currentShop)
        {
            lock (_instances)
            {
                OrderBLL instance;
                if (!_instances.TryGetValue(currentShop.ShopId, out instance))
                {
                    instance = new OrderBLL(currentShop);
                    _instances[currentShop.ShopId] = instance;
                }

                return instance;
            }
        }

        /// <summary>
        /// Static cache keyed by ShopType. It is filled by GetByShop only when the template folder
        /// exists.
        /// </summary>
        private static Dictionary<ShopType, IList<ExcelTemplateInfo>> excelTemplates = new Dictionary<ShopType, IList<ExcelTemplateInfo>>();
        public IList<ExcelTemplateInfo> ExcelTemplates { get; private set; }
        /// <summary>
        /// Returns the cached list for the shop's platform, or scans PlatformPath/ExcelTemplates
        /// once and caches the result. When the folder is missing, null is returned and nothing is
        /// cached, so the next call scans again.
        /// </summary>
        public static IList<ExcelTemplateInfo> GetByShop(OnlineShop shop)
        {
            if (excelTemplates.ContainsKey(shop.ShopType))
            {
                return excelTemplates[shop.ShopType];
            }
            var tempPath = Path.Combine(shop.PlatformPath, "ExcelTemplates");
            // The three-letter pattern "*.xls" also matches ".xlsx" files in Directory.GetFiles,
            // so both kinds become templates.
            if (Directory.Exists(tempPath))
            {
                string[] files = Directory.GetFiles(tempPath, "*.xls");
                IList<ExcelTemplateInfo> templates = new List<ExcelTemplateInfo>();
                foreach (var file in files)
                {
                    templates.Add(new ExcelTemplateInfo(file, (int)shop.ShopType, null));
                }
                excelTemplates.Add(shop.ShopType, templates);
                return templates;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the path of a settings file under the Wish platform folder and creates the
        /// Settings folder first if needed. Example: ("InitializeMonths", "txt") gives
        /// Settings/InitializeMonths.txt.
        /// </summary>
        private string GetDatasFile(string fileName, string format)
        {
            string platformPath = OnlineShop.GetPlatformPath(ShopType.Wish);
            string shopSettingPath = Path.Combine(platformPath, "Settings");
            if (!Directory.Exists(shopSettingPath))
            {
                Directory.CreateDirectory(shopSettingPath);
            }
            return Path.Combine(shopSettingPath, fileName + "." + format);
        }

        /// <summary>
        /// Reads a single XML-serialized int from the settings file. A missing file, unreadable
        /// content or any other error returns 0, so callers cannot tell a stored 0 from a failure.
        /// </summary>
        public int GetLocalConfiguration(string fileName, string format)
        {
            try
            {
                string filePath = GetDatasFile(fileName, format);
                if (File.Exists(filePath))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(int));
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                    {
                        return (int)xs.Deserialize(fileStream);
                    }
                }
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Reads the span saved by SaveInitializeMonths: the Value on the first line and the
        /// DateTimeUnit name on the second. Without a file the result is null. Parse errors fall
        /// back to the one-month span.
        /// </summary>
        public DateTimeSpan GetInitializeMonths()
        {
            if (File.Exists(GetDatasFile("InitializeMonths", "txt")))
            {
                using (StreamReader sr = new StreamReader(GetDatasFile("InitializeMonths", "txt"), Encoding.UTF8))
                {
                    DateTimeSpan dtSpan = DateTimeSpan.OrderItems.Where(m => m.Value == 1 && m.Unit == DateTimeUnit.Month).FirstOrDefault();
                    try
                    {
                        int Value;
                        // A non-numeric first line is not an error here: TryParse leaves Value at
                        // 0, and the later lookup then finds no span with Value 0.
                        int.TryParse(sr.ReadLine(), out Value);
                        string dtUnit = sr.ReadLine();
                        DateTimeUnit Unit = (DateTimeUnit)Enum.Parse(typeof(DateTimeUnit), dtUnit);
                        if (string.IsNullOrWhiteSpace(dtUnit))
                        {
                            return dtSpan;
                        }
                        else
                        {
                            // Returns the OrderItems entry with the same Value and Unit. Lines "3"
                            // and "Month" give the three-month span if such an entry exists,
                            // otherwise null.
                            return DateTimeSpan.OrderItems.Where(m => m.Value == Value && m.Unit == Unit).FirstOrDefault();
                        }
                    }
                    catch (Exception)
                    {
                        return dtSpan;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes Value and Unit on two lines in the format GetInitializeMonths reads. Any error,
        /// including a null span, is swallowed, and the file is then left as it was or partly
        /// written.
        /// </summary>
        public void SaveInitializeMonths(DateTimeSpan datespan)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(GetDatasFile("InitializeMonths", "txt"), false, Encoding.UTF8))
                {
                    sw.WriteLine(datespan.Value);
                    sw.WriteLine(datespan.Unit);
                    sw.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// First half of initialization. It loads every package of the enabled shops newer than
        /// SelectedMonthItem's date and returns them without touching Datas. EndInitialize must
        /// receive the result before filtering and counting can work.
        /// </summary>
        public WishInvoice[] BeginInitialize()
        {
            try
            {
                IsWaiting = true;
                Message = Lang.InitializingMessage;
                ReportTemplatesBLL = ReportTemplatesBLL.EnsureInstance(ShopType.Wish, "Orders");
                // Reading SelectedMonthItem.GetDatetime throws when the shop's default span
                // matched no entry in the constructor.
                return _dal.GetAllInvoice(shopBll.EnableShop.ToArray(), MarkBLL.Instance.Items.ToArray(), SelectedMonthItem.GetDatetime);
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Second half of initialization. A null result becomes an empty collection, so Datas is
        /// never null afterwards. ReCount and _isInitialized follow only after the assignment
        /// succeeds.
        /// </summary>
        public void EndInitialize(WishInvoice[] datas)
        {
            try
            {
                if (datas != null)
                {
                    Datas = new ObservableCollection<WishInvoice>(datas);
                }
                else
                {
                    Datas = new ObservableCollection<WishInvoice>();
                }
                ReCount();
                _isInitialized = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void UpEnableDatas()
        {
            try
            {
                IsWaiting = true;
                Message = WishLang.BeingLoaded;
                UpEnableDatasNotWaiting();
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Rebuilds Datas for the current set of enabled shops. Packages of shops no longer enabled
        /// are dropped. Enabled shops with no package in Datas are loaded from the store. Example:
        /// Datas holds shops 1 and 2, shops 1 and 3 are enabled, shop 3 has nothing loaded: the
        /// result is shop 1's packages plus shop 3's, sorted by InvoiceSeqID.
        /// </summary>
        private void UpEnableDatasNotWaiting()
        {
            if (Datas == null || shopBll.EnableShop == null)
            {
                return;
            }
            IList<WishShop> newShops = new List<WishShop>();
            // The SelectMany join keeps a package once for each enabled shop with the same
            // ShopSeqID. With distinct shop ids, each package is kept at most once.
            List<WishInvoice> newInvoices = new List<WishInvoice>(Datas.SelectMany(d => shopBll.EnableShop, (d, s) => new { d, s }).Where(a => a.d.ShopSeqID == a.s.ShopSeqID).Select(a => a.d));
            // GetNewEnableShop checks the old Datas before the reassignment below. Shops that
            // still have packages loaded are not reloaded.
            foreach (var shop in shopBll.SPDatas)
            {
                if (shop.IsEnable && GetNewEnableShop(shop))
                {
                    newShops.Add(shop);
                }
            }
            if (newShops.Count > 0)
            {
                // Only the newly enabled shops are queried, using the same month bound as the
                // first load. The merged list is sorted only when something was added.
                WishInvoice[] newDatas = _dal.GetAllInvoice(newShops.ToArray(), MarkBLL.Instance.Items.ToArray(), SelectedMonthItem.GetDatetime);
                newInvoices.AddRange(newDatas);
                newInvoices = newInvoices.OrderBy(o => o.InvoiceSeqID).ToList();
            }
            Datas = new ObservableCollection<WishInvoice>(newInvoices);
            newInvoices.Clear();
        }
        /// <summary>
        /// True when no package in Datas belongs to the shop. Packages whose ShopSeqID is zero or
        /// negative never count as a match.
        /// </summary>
        private bool GetNewEnableShop(WishShop shop)
        {
            return Datas.FirstOrDefaultForThread(d => d.ShopSeqID > 0 ? (d.ShopSeqID == shop.ShopSeqID) : false) == null;
        }
        /// <summary>
        /// Guard for code that needs EndInitialize to have run. It throws instead of returning
        /// false.
        /// </summary>
        private bool GetIsInitialized()
        {
            if (_isInitialized)
            {
                return true;
            }
            throw new InitializingFailedException();
        }

        /// <summary>
        /// Exports packages to an Excel template. For the duration of the export, each PackageID
        /// carries a leading "W", the same form packageCodeRegex accepts. The template's DataType
        /// picks the rows: WishOrder exports one row per order, WishProductCount one row per SKU,
        /// and any other value exports the packages themselves.
        /// </summary>
        public void Export(TemplateInfo templateInfo, string destFile, IEnumerable<WishInvoice> invoices)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.ExportingDataMessage;
                foreach (WishInvoice invoice in invoices)
                {
                    // The prefix is added to the live package objects. The loop after the switch
                    // strips it again.
                    invoice.PackageID = "W" + invoice.PackageID;
                }
                string tempPath = templateInfo.Setting.DataType;
                switch (tempPath)
                {
                    // Before export, each order is given its package's TrackingNumber and Weight.
                    // These changes stay on the in-memory orders afterwards.
                    case "WishOrder":
                        List<WishOrder> listOrder = new List<WishOrder>();
                        foreach (WishInvoice invoice in invoices)
                        {
                            foreach (var order in invoice.OrderList)
                            {
                                order.TrackingNumber = invoice.TrackingNumber;
                                order.Weight = invoice.Weight;
                            }
                            listOrder.AddRange(invoice.OrderList);
                        }

                        JSON.Libraries.ExcelTemplate.ExcelTemplates.Export(destFile, templateInfo, listOrder, GetNamespaces());
                        break;
                    // Works on copies, so the summed quantities never touch the real orders.
                    case "WishProductCount":

                        List<WishOrder> iList = new List<WishOrder>();
                        foreach (WishInvoice invoice in invoices)
                        {
                            WishInvoice Copyinvoice = invoice.Copy();
                            iList.AddRange(Copyinvoice.OrderList);
                        }
                        List<WishOrder> list = new List<WishOrder>();
                        // One row per SKU, copied from the first order in the group, with the
                        // quantities added up. Orders A×2, A×3 and B×1 give rows A×5 and B×1.
                        foreach (IGrouping<string, WishOrder> iGH in iList.GroupBy(m => m.SKU))
                        {
                            WishOrder copyOrder = iGH.FirstOrDefault().Copy();
                            copyOrder.Quantity = iGH.Select(m => m.Quantity).Sum();
                            list.Add(copyOrder);
                        }
                        JSON.Libraries.ExcelTemplate.ExcelTemplates.Export(destFile, templateInfo, list, GetNamespaces());
                        break;
                    default:
                        JSON.Libraries.ExcelTemplate.ExcelTemplates.Export(destFile, templateInfo, invoices, GetNamespaces());
                        break;

                }
                // Every "W" character in the PackageID is removed, not only the leading one added
                // above. "W0123456789" becomes "0123456789" again.
                foreach (WishInvoice invoice in invoices)
                {
                    if (invoice.PackageID.Contains("W"))
                    {
                        invoice.PackageID = invoice.PackageID.Replace("W", "");
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// The fixed namespace list passed to every ExcelTemplates.Export call in Export.
        /// </summary>
        private IList<string> GetNamespaces()
        {
            List<string> list = new List<string>();
            list.Add("JSON.GTA.Wish.Entity");
            list.Add("JSON.GTA.Wish.BLL");
            list.Add("JSON.GTA.BLL");
            list.Add("JSON.GTA.Entity");
            list.Add("JSON.GTA.Security");
            list.Add("JSON.GTA");
            list.Add("JSON.Libraries.ExcelTemplate");
            list.Add("System.Text");
            return list;
        }

        /// <summary>
        /// Returns the first in-memory package with exactly this PackageID, or null. It does not
        /// query the store.
        /// </summary>
        public WishInvoice FindForMemoryInvoice(string packageID)
        {
            return Datas.FirstOrDefaultForThread(i => i.PackageID == packageID);
        }
        public WishInvoice FindForMemoryInvoiceByTracking(string tracking)
        {
            return Datas.FirstOrDefaultForThread(i => i.TrackingNumber == tracking);

        }
        /// <summary>
        /// Puts the changed package back into Datas through InsertOrReplaceForThread without a
        /// custom matcher. Callers use it after persisting a change so the view sees the same
        /// state.
        /// </summary>
        private void UpdateForMemory(WishInvoice invoice)
        {
            Datas.InsertOrReplaceForThread(invoice);
        }

        /// <summary>
        /// 高速批量同步订单(20秒请求一次)
        /// </summary>
        /// <param name="shops">需要同步的wish账号</param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="states"></param>
        /// <param name="isIncrement"></param>
        public void HighDownloadOrder(WishShop[] shops, DateTime? startTime, DateTime? endTime, WishOrderOnlineState[] states, bool isIncrement, JSON.GTA.Tasks.GTATask task)
        {
            // Synchronizes orders for several shops in two phases. First it creates one remote
            // download job per shop and collects the job ids. Then GetOrderTaskResult polls those
            // jobs until all are finished. The time window, startTime, endTime and states
            // variables are shared across the loop, so values set for one shop carry over to the
            // next.
            task.Message = "正在同步订单";
            Dictionary<string, WishShop> taskDict = new Dictionary<string, WishShop>();
            foreach (var shop in shops)
            {
                // Incremental mode starts from the shop's stored OrderLastTime minus eight hours,
                // which gives an overlap with the previous run. When no usable stored time exists,
                // it falls back to the last 30 days with a single default state.
                if (isIncrement)
                {
                    if (shop.OrderLastTime.HasValue)
                    {
                        // Only a stored time later than a fixed cutoff is trusted. Older or
                        // missing values use the 30-day window below.
                        if (shop.OrderLastTime.Value > new DateTime(2020, 1, 1))
                        {
                            startTime = shop.OrderLastTime.Value.AddHours(-8);
                        }
                        else
                        {
                            // The state filter becomes a one-element array holding the default
                            // WishOrderOnlineState value.
                            startTime = DateTime.Now.AddDays(-30);
                            states = new WishOrderOnlineState[1];
                        }
                    }
                    else
                    {
                        startTime = DateTime.Now.AddDays(-30);
                        states = new WishOrderOnlineState[1];
                    }
                    endTime = DateTime.Now;
                }
                else
                {
                    // Outside incremental mode, a missing start defaults to three months ago and a
                    // missing end to now. Values given by the caller are kept.
                    if (!startTime.HasValue)
                    {
                        startTime = DateTime.Now.AddMonths(-3);
                    }
                    if (!endTime.HasValue)
                    {
                        endTime = DateTime.Now;
                    }
                }
                try
                {
                    // An empty or blank job id leaves the shop out of the polling phase without
                    // any message. An exception shows a message naming the shop and moves on to
                    // the next one.
                    string taskId = _api.CreateDownloadOrder(shop, startTime.Value, endTime.Value, isIncrement, states);
                    if (!string.IsNullOrWhiteSpace(taskId))
                    {
                        // A duplicate job id makes Dictionary.Add throw. The catch above reports
                        // that as a failure for this shop.
                        taskDict.Add(taskId, shop);
                    }
                }
                catch (Exception ex)
                {
                    UserInterfaceFactory.Message.ShowMessage("店铺(" + shop.ShopName + ")同步失败，" + ex.Message);
                }

            }
            // Polling is skipped when no job was created.
            if (taskDict.IsEmptyAndGreaterThanZero())
            {
                GetOrderTaskResult(taskDict, isIncrement, task);
            }
            // After the sync, packages that could be merged are only marked, and only when the
            // shop setting IsMergeableMark is on.
            if (((ShopSetting)CurrentShop.Setting).IsMergeableMark)
            {
                AutoMergeOrder();
            }
            task.Message = string.Format(WishLang.DownloadComplete, "订单同步");
        }

        private void GetOrderTaskResult(Dictionary<string, WishShop> taskDict, bool isIncrement, JSON.GTA.Tasks.GTATask task)
        {
            // Blocks the calling thread until every job reaches Done or Download. It waits 20
            // seconds before each round, including the first one. Jobs in any other state stay in
            // taskDict and are polled again; this method sets no time limit.
            while (taskDict.IsEmptyAndGreaterThanZero())
            {
                // The fixed 20-second pause sets the polling rate per round, not per job.
                System.Threading.Thread.Sleep(20000);
                var finish = new List<string>();
                foreach (var kvp in taskDict)
                {
                    task.Message = "正在下载(" + kvp.Value.ShopName + ")店铺订单";
                    var taskResult = _api.GetDownloadJob(kvp.Value, kvp.Key);
                    // Done and Download are both treated as complete: the job's orders are read
                    // and the job is removed after the round.
                    if (taskResult.TaskStatus == JobTaskStatus.Done || taskResult.TaskStatus == JobTaskStatus.Download)
                    {
                        finish.Add(kvp.Key);
                        task.Message = "正在保存(" + kvp.Value.ShopName + ")店铺订单";
                        var orders = taskResult.Orders;
                        if (orders.IsEmptyAndGreaterThanZero())
                        {
                            int saveSuccessNum = 0;
                            foreach (var order in orders)
                            {
                                task.Message = string.Format("正在保存(" + kvp.Value.ShopName + ")店铺订单,已保存" + saveSuccessNum + "");
                                saveSuccessNum++;
                                // UpdateOneOrder is called with IsCovered set to true. Orders that
                                // already have a package in Datas are rebuilt in place. Orders
                                // without one are only collected into the shared orderList field,
                                // which is drained below.
                                UpdateOneOrder(kvp.Value, order, true);
                            }
                            // In incremental mode, the shop's OrderLastTime moves to the newest
                            // LastUpdate among the downloaded orders and is persisted. The next
                            // incremental run starts from that time minus eight hours.
                            if (isIncrement && orders.Count() > 0)
                            {
                                kvp.Value.OrderLastTime = orders.Max(s => s.LastUpdate);
                                shopBll.UpdateShop(kvp.Value);
                            }
                            // Orders with no existing package have their package codes fetched
                            // from the member service in one call, and each one is saved as a new
                            // single-order package.
                            if (orderList.Count > 0)
                            {
                                string[] references = orderList.Select(i => i.OrderID.Trim()).ToArray();
                                var packNoResults = ApiClient.GetMemberClient().QueryPackageCode(ShopType.Wish, references);
                                foreach (var order in orderList)
                                {
                                    // The package code string is converted to a long and kept as
                                    // ReferencenNo. An order ID absent from the service response
                                    // leaves FirstOrDefault null at this point.
                                    order.ReferencenNo = Convert.ToInt64(packNoResults.FirstOrDefault(p => p.OrderId == order.OrderID).PackageCode);
                                    var newInvoice = new WishInvoice(order, kvp.Value);
                                    setLogisticsExce(order, newInvoice);
                                    _dal.SaveInvoice(newInvoice);
                                    // A new package joins Datas only if its newest order is later
                                    // than the loaded month bound or it is waiting or processing.
                                    // Older closed packages are saved to the store but stay out of
                                    // memory.
                                    if (newInvoice.OrderList.Max(o => o.OrderTime) > this.SelectedMonthItem.GetDatetime || newInvoice.LocalStatus == WishOrderLocalStatus.WaitingOrder || newInvoice.LocalStatus == WishOrderLocalStatus.ProcessingOrder)
                                    {
                                        Datas.AddForThread(newInvoice);
                                    }
                                }
                                // Cleared per job, so the next shop's new orders are not saved
                                // under this shop.
                                orderList.Clear();
                            }
                        }
                    }
                }
                // Finished jobs are removed after the foreach, because a Dictionary cannot be
                // changed while it is being enumerated.
                if (finish.IsEmptyAndGreaterThanZero())
                {
                    foreach (var task_ID in finish)
                    {
                        taskDict.Remove(task_ID);
                    }
                }
            }
        }

        /// <summary>
        /// 自动合并订单
        /// </summary>
        private void AutoMergeOrder()
        {
            // Marks packages that could be combined but does not merge them. Within each shop,
            // waiting or processing packages with exactly one order are grouped by the full
            // receiver: street lines, city, state, zip, name, phone, address and country. Every
            // group of two or more gets the mark with SeqId 98. Example: three single-order
            // packages to the same receiver in one shop all get the mark.
            MemberMark septMergeMark = JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 98);
            foreach (KeyValuePair<int, WishInvoice[]> eG in Datas.GroupBy(x => x.ShopSeqID).ToDictionary(x => x.Key, x => x.ToArray()))
            {
                // Packages that already hold several orders, and packages in other local statuses,
                // are left out of the grouping.
                WishInvoice[] singleData = eG.Value.Where(m => (m.LocalStatus == WishOrderLocalStatus.WaitingOrder || m.LocalStatus == WishOrderLocalStatus.ProcessingOrder) && m.OrderList.Length == 1).ToArray();
                if (singleData == null || singleData.Length == 0)
                {
                    continue;
                }
                // The grouping key is an anonymous type, so two packages fall into the same group
                // only when all nine receiver fields are equal.
                foreach (var invoices in singleData.GroupBy(p => new { p.Receiver.Street1, p.Receiver.Street2, p.Receiver.City, p.Receiver.State, p.Receiver.ZipCode, p.Receiver.ReceiverName, p.Receiver.PhoneNumber, p.Receiver.Address, p.Receiver.Country }).Select(g => new { Key = g.Key, g = g }).ToList())
                {
                    if (invoices.g.Count() > 1)
                    {
                        AddMark(invoices.g.ToArray(), septMergeMark);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches every order of the given packages again from the API and merges each one back
        /// through UpdateOneOrder. When isConver is true, multi-order packages are first split into
        /// single-order packages and the rebuild-on-update path is used. ReCount runs and IsWaiting
        /// is cleared in finally.
        /// </summary>
        public void DownloadSelected(WishInvoice[] invoices, bool isConver)
        {

            try
            {
                // SplitInvoice returns the new list, so the loops below go through the split
                // packages, not the originals.
                if (isConver)
                {
                    invoices = SplitInvoice(invoices);
                }
                IsWaiting = true;
                int allnum = invoices.Sum(k => k.OrderList.Length);
                int index = 0;
                for (int i = 0; i < invoices.Length; i++)
                {
                    for (int j = 0; j < invoices[i].OrderList.Length; j++)
                    {
                        // Progress is the share of orders already handled. The fourth order of
                        // eight shows 37.5 percent, since index counts the ones done before it.
                        Message = string.Format(WishLang.DownloadAllOrderProgress2, index * 100d / allnum);
                        index++;
                        // The shop comes from the enabled shops only. A package of a disabled shop
                        // passes null as the shop to the API call.
                        WishOrder order = GetOneOrder(invoices[i].OrderList[j].OrderID, GetShopToken(invoices[i]));
                        if (order != null)
                        {
                            WishShop currentShop = shopBll.SPDatas.FirstOrDefault(d => d.ShopSeqID == invoices[i].ShopSeqID);
                            UpdateOneOrder(currentShop, order, isConver);
                            invoices[i].OrderList[j] = order;
                        }
                    }
                }
            }
            finally
            {
                ReCount();
                IsWaiting = false;
            }
        }
        /// <summary>
        /// Buffer of downloaded orders that have no package in Datas yet. UpdateOneOrder fills it
        /// and GetOrderTaskResult drains it, so the two must run on the same instance in that
        /// order.
        /// </summary>
        List<WishOrder> orderList = new List<WishOrder>();
        /// <summary>
        /// Enriches a downloaded order and then routes it by case. If no package in Datas holds it,
        /// the order goes into orderList. If IsCovered is true, the package is rebuilt from the
        /// order. Otherwise the order is merged into the existing package through
        /// UpdateInvoiceOrder.
        /// </summary>
        private void UpdateOneOrder(WishShop currentShop, WishOrder order, bool IsCovered)
        {
            ProductDeclare productDeclare = GetDeclareBySku(this.CurrentShop, order.SKU);
            if (productDeclare != null)
            {
                order.DeclareCost = productDeclare.DeclareCost;
                order.DeclarePrice = productDeclare.DeclarePrice;
                if (!string.IsNullOrWhiteSpace(productDeclare.DeclareTradeName))
                {
                    order.DeclareTradeName = productDeclare.DeclareTradeName;
                }
                else
                {
                    order.DeclareTradeName = order.GetDefaultTradeName();
                }
                if (!string.IsNullOrWhiteSpace(productDeclare.DeclareTradeNameCN))
                {
                    order.DeclareTradeNameCN = productDeclare.DeclareTradeNameCN;
                }
                else
                {
                    order.DeclareTradeNameCN = order.GetDefaultTradeName();
                }
                // A missing or non-positive declared weight falls back to 0.2.
                // getLogisticsProducts uses 0.1 when DeclareWeight is null.
                if (productDeclare.DeclareWeight != null && productDeclare.DeclareWeight > 0)
                {
                    order.DeclareWeight = productDeclare.DeclareWeight;
                }
                else
                {
                    order.DeclareWeight = 0.2;
                }
                // Receiver text arrives with "&#39;" in place of apostrophes. Those are turned
                // back into "'" before saving or comparing.
                order.Receiver.ReceiverName = order.Receiver.ReceiverName.Replace("&#39;", "'");
                order.Receiver.City = order.Receiver.City != null ? order.Receiver.City.Replace("&#39;", "'") : null;
                order.Receiver.State = order.Receiver.State != null ? order.Receiver.State.Replace("&#39;", "'") : null;
                order.Receiver.Street1 = order.Receiver.Street1 != null ? order.Receiver.Street1.Replace("&#39;", "'") : null;
                order.Receiver.Street2 = order.Receiver.Street2 != null ? order.Receiver.Street2.Replace("&#39;", "'") : null;
                order.DeclareRemark = productDeclare.DeclareRemark;
                order.InventoryName = productDeclare.InventoryName;
                order.InventoryPositions = productDeclare.InventoryPositions;
                order.InventoryProperties = productDeclare.InventoryProperties;
                order.InventoryRemark = productDeclare.InventoryRemark;
            }
            // The package is found by any contained order with the same OrderID, not by PackageID.
            var invoice = Datas.FirstOrDefaultForThread(d => d.OrderList.Contains(o => o.OrderID == order.OrderID));
            JSON.GTA.Wish.Entity.Country receiver = null;
            // Country names are looked up only for two-letter codes. Other values leave
            // CountryName and CountryCnName unchanged.
            if (!string.IsNullOrWhiteSpace(order.Receiver.Country) && order.Receiver.Country.Length == 2)
            {
                receiver = _countryBll[order.Receiver.Country];
            }
            if (receiver != null)
            {
                order.Receiver.CountryName = receiver.CountryEnName;
                order.Receiver.CountryCnName = receiver.CountryCnName;
            }
            // No package in Datas yet: the order is only buffered here. Nothing is saved until
            // GetOrderTaskResult processes orderList.
            if (invoice == null)
            {
                orderList.Add(order);
            }
            else
            {
                //此账号有这个订单时,对于已经覆盖下单的订单号保存
                if (IsCovered)
                {
                    // The rebuilt package keeps the stored package code, InvoiceSeqID, marks and
                    // local remark of the old one, so local work survives the refresh.
                    order.ReferencenNo = invoice.OrderList.FirstOrDefault(o => o.OrderID == order.OrderID).ReferencenNo;
                    var newInvoice = new WishInvoice(order, order.Receiver, invoice.LocalStatus, currentShop);
                    newInvoice.InvoiceSeqID = invoice.InvoiceSeqID;
                    newInvoice.Marks = invoice.Marks;
                    newInvoice.LocalRemark = invoice.LocalRemark;
                    // A package held locally as ProcessingOrder stays there while the online state
                    // is still Created. Any other combination takes the status mapped from the
                    // online state. Example: local Processing with online Created stays
                    // Processing; local Waiting with online Created is remapped.
                    if (invoice.LocalStatus != WishOrderLocalStatus.ProcessingOrder || order.OnlineState != WishOrderOnlineState.Created)
                    {
                        newInvoice.LocalStatus = WishInvoice.GetLocalStatus(order.OnlineState);
                    }

                    setLogisticsExce(order, newInvoice);
                    // The store returns the new update time, which is kept on the package before
                    // it replaces the entry with the same InvoiceSeqID in Datas.
                    newInvoice.LocalUpdateTime = _dal.UpdateInvoice(newInvoice, true);
                    Datas.InsertOrReplaceForThread(newInvoice, (x, y) => x.InvoiceSeqID == y.InvoiceSeqID);
                }
                else
                {
                    UpdateInvoiceOrder(invoice, order);
                }
            }
        }


        /// <summary>
        /// Handles one case only: the fulfillment records hold a TransferVectorCode_Deleted event
        /// and the provider is exactly "WishPost". The package then gets the mark with SeqId 330329
        /// and a fixed ShippingError text. Nothing is persisted here; callers save the package
        /// afterwards.
        /// </summary>
        private void setLogisticsExce(WishOrder order, WishInvoice newInvoice)
        {
            if (order.FulfillmentRecords.Contains(s => s.EventType == RecordsType.TransferVectorCode_Deleted) && order.ShippingProvider == "WishPost")
            {

                // TryAddMark works on a local copy of the collection. The package receives it only
                // when the result is non-empty.
                MemberMark Mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 330329);
                MarkCollection marks = newInvoice.Marks;

                MarkCollection.TryAddMark(ref marks, Mark);
                if (marks.Count() > 0)
                {
                    newInvoice.Marks = marks;
                }
                newInvoice.ShippingError = "因wish邮物流异常，该订单发货状态变更为未发货，请 [重新申请运单号] 并提交发货，详情请至wish后台查看";
            }
        }
        /// <summary>
        /// 补充订单信息
        /// </summary>
        private void UpdateInvoiceOrder(WishInvoice invoice, WishOrder order)
        {
            // Merges a freshly downloaded order into an existing package without rebuilding the
            // package. The matching stored order takes the new values but keeps its ReferencenNo.
            // Status, shipping date and days to fulfill are refreshed and saved. Address and
            // shipping consistency are then recomputed against the online data.
            List<WishOrder> list = new List<WishOrder>();
            // The inventory declare cache is cleared first, so declare data read later comes from
            // the store again.
            InventoryDeclareBLL.EnsureInstance().ClearCache();
            foreach (var eD in invoice.OrderList)
            {
                if (eD.OrderID == order.OrderID)
                {
                    order.ReferencenNo = eD.ReferencenNo;
                    // Clone copies the new order's values into the stored order object. Other
                    // holders of that object see the change.
                    WishOrder.Clone(order, eD);
                    _dal.UpdateOrder(invoice.InvoiceSeqID, eD);
                }
                list.Add(eD);
            }
            invoice.OrderList = list.ToArray();
            // Same status rule as in UpdateOneOrder: local ProcessingOrder is kept while the
            // online state is Created.
            if (invoice.LocalStatus != WishOrderLocalStatus.ProcessingOrder || order.OnlineState != WishOrderOnlineState.Created)
            {
                invoice.LocalStatus = WishInvoice.GetLocalStatus(order.OnlineState);
            }
            invoice.ShippingDate = order.ShippingDate;
            invoice.DaysToFulfill = order.DaysToFulfill;
            _dal.UpdateInvoice(invoice, false);
            // The address is consistent when the receivers compare equal. Otherwise it is Empty
            // when the online receiver has no name, and inconsistent when it has one.
            if (invoice.Receiver.CompareTo(order.Receiver) == 0)
            {
                invoice.AddressIsConsistent = AddressIsConsistentEunm.consistency;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(order.Receiver.ReceiverName))
                {
                    invoice.AddressIsConsistent = AddressIsConsistentEunm.Empty;
                }
                else
                {
                    invoice.AddressIsConsistent = AddressIsConsistentEunm.inconsistency;
                }
            }
            setLogisticsStatus(invoice, order);
            UpdateForMemory(invoice);
        }

        /// <summary>
        /// Compares tracking number, ship note and provider with blank and case differences
        /// ignored. "abc" and "ABC" count as equal. A blank online tracking number next to a local
        /// one gives Empty. Any other difference gives inconsistency.
        /// </summary>
        private void setLogisticsStatus(WishInvoice invoice, WishOrder order)
        {
            if (ClearEmpty(invoice.TrackingNumber) == ClearEmpty(order.TrackingNumber) && ClearEmpty(invoice.ShipNote) == ClearEmpty(order.ShipNote) && ClearEmpty(invoice.ShippingProvider) == ClearEmpty(order.ShippingProvider))
            {
                invoice.ShippingIsConsistent = AddressIsConsistentEunm.consistency;
            }
            else if (string.IsNullOrWhiteSpace(order.TrackingNumber) && !string.IsNullOrWhiteSpace(invoice.TrackingNumber))
            {
                invoice.ShippingIsConsistent = AddressIsConsistentEunm.Empty;
            }
            else
            {
                invoice.ShippingIsConsistent = AddressIsConsistentEunm.inconsistency;
            }
        }
        /// <summary>
        /// Normalizes a value for comparison: null, empty or whitespace becomes null, anything else
        /// is upper-cased. "  " becomes null and "ups" becomes "UPS".
        /// </summary>
        private string ClearEmpty(string name)
        {
            return string.IsNullOrWhiteSpace(name) ? null : name.ToUpper();
        }
        public WishInvoice GetOneWishInvoice(string packageID)
        {
            return this.FindForMemoryInvoice(packageID);
        }
        public WishInvoice GetOneWishInvoiceByTracking(string tracking)
        {
            return this.FindForMemoryInvoiceByTracking(tracking);
        }
        /// <summary>
        /// Passes straight through to the order API and applies no local changes.
        /// </summary>
        public WishOrder GetOneOrder(string orderID, WishShop shop)
        {
            return _api.GetOneOrder(orderID, shop);
        }

        /// <summary>
        /// Returns the enabled shop with the package's ShopSeqID, or null when that shop is
        /// disabled or unknown.
        /// </summary>
        private WishShop GetShopToken(WishInvoice invoice)
        {
            return shopBll.EnableShop.FirstOrDefault(s => s.ShopSeqID == invoice.ShopSeqID);
        }



        #region GetDeclareBySku

        /// <summary>
        /// Builds declaration data for a SKU. In inventory read mode, an inventory product found
        /// for the SKU supplies cost, value, names and weight. If both names are blank there, names
        /// come from the product store, and price or weight too where they are missing or zero.
        /// Otherwise the product store's record is used. The returned object is never null.
        /// </summary>
        public static ProductDeclare GetDeclareBySku(OnlineShop currentShop, string sku)
        {
            var result = new ProductDeclare();

            // The declare setting decides the first source. Any mode other than Inventory goes
            // straight to the product store.
            if (SettingBLL.CreateInstance().GetDeclareSetter(currentShop).DecalreReadWay == DeclareSetterInfo.DecalreReadType.Inventory)
            {
                var product = InventoryBLL.EnsureInstance().GetDeclareProduct(sku);
                if (product != null)
                {
                    result.DeclareCost = (double)product.UnitCost;
                    result.DeclarePrice = (double?)product.DeclaredValue;
                    result.DeclareTradeName = product.ENDeclareName;
                    result.DeclareTradeNameCN = product.CHDeclareName;
                    result.DeclareWeight = (double?)product.Weight;
                    result.InventoryName = product.Name;
                    result.InventoryPositions = product.Positions;
                    // The product store is used as a fallback only when both declared names are
                    // blank. One filled name keeps all the inventory values.
                    if (string.IsNullOrWhiteSpace(result.DeclareTradeName) && string.IsNullOrWhiteSpace(result.DeclareTradeNameCN))
                    {

                        var getSku = DALFactory.CreateProductDAL(currentShop).LoadProductDeclare(new List<string> { sku });
                        var declare = getSku.FirstOrDefault(dec => dec.SKU == sku);
                        if (declare != null)
                        {
                            result.DeclareTradeName = declare.DeclareTradeName;
                            result.DeclareTradeNameCN = declare.DeclareTradeNameCN;
                            if (result.DeclarePrice == null || result.DeclarePrice == 0)
                            {
                                result.DeclarePrice = declare.DeclarePrice;
                            }
                            if (result.DeclareWeight == null || result.DeclareWeight == 0)
                            {
                                result.DeclareWeight = declare.DeclareWeight;
                            }
                        }
                    }
                    return result;
                }
            }

            // Reached when inventory mode found no product, or in any other mode. An unknown SKU
            // returns an empty ProductDeclare instead of null.
            var productDeclares = DALFactory.CreateProductDAL(currentShop).LoadProductDeclare(new List<string> { sku });
            var productDeclare = productDeclares.FirstOrDefault(d => d.SKU == sku);
            if (productDeclare != null)
            {
                result = productDeclare;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Persists the new local status for all packages in one store call, then updates each
        /// in-memory copy and re-filters the view. ReCount runs and IsWaiting is cleared in
        /// finally.
        /// </summary>
        public void UpdateLocalStatus(WishInvoice[] invoices, WishOrderLocalStatus localStatus)
        {
            IsWaiting = true;
            Message = string.Format(WishLang.MovingTheSelectedOrders);
            try
            {
                _dal.UpdateLocalState(invoices, localStatus);
                for (int i = 0; i < invoices.Length; i++)
                {
                    invoices[i].LocalStatus = localStatus;
                    UpdateForMemory(invoices[i]);
                }
                // The handlers are invoked directly here, not through OnReFilter.
                _reFilter(this, EventArgs.Empty);
            }
            finally
            {
                ReCount();
                IsWaiting = false;
            }
        }


        /// <summary>
        /// Writes only when the status actually changes. Returns true after persisting, updating
        /// memory and recounting, and false when the package already has that status.
        /// </summary>
        private bool SetLocalStatus(WishInvoice invoice, WishOrderLocalStatus localStatus)
        {
            if (invoice.LocalStatus != localStatus)
            {
                _dal.UpdateLocalState(invoice, localStatus);
                invoice.LocalStatus = localStatus;
                UpdateForMemory(invoice);
                ReCount();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 批量修改地址
        /// </summary>
        /// <param name="invoices"></param>
        public void FastChangeAddress(WishInvoice[] invoices)
        {
            // Copies the online address over local addresses, depending on the user's answer. When
            // no package is in the Empty state, result stays false, and only inconsistent packages
            // are updated. With Empty packages present, the user is asked: Yes updates every
            // package that is not consistent, No updates only the inconsistent ones, and Cancel
            // (null) changes nothing.
            try
            {
                IsWaiting = true;
                var emptyData = invoices.Where(i => i.AddressIsConsistent == AddressIsConsistentEunm.Empty).ToArray();
                // Starting from false makes "no Empty packages" behave like answering No.
                bool? result = false;
                if (emptyData != null && emptyData.Length > 0)
                {
                    result = UserInterfaceFactory.Message.ConfirmYesNoCancel(string.Format(WishLang.OnlineEmpty, "地址信息"));
                }
                // The address of the first order is taken as the online address for the whole
                // package.
                if (result == true)
                {
                    foreach (WishInvoice fItem in invoices.Where(i => i.AddressIsConsistent != AddressIsConsistentEunm.consistency))
                    {
                        WishOrder order = fItem.OrderList.FirstOrDefault();
                        UpdateAddress(fItem, order.Receiver);
                    }
                }

                // A null answer from Cancel matches neither this branch nor the one above, so the
                // method ends without changes.
                if (result == false)
                {
                    foreach (WishInvoice fItem in invoices.Where(i => i.AddressIsConsistent == AddressIsConsistentEunm.inconsistency))
                    {
                        WishOrder order = fItem.OrderList.FirstOrDefault();
                        UpdateAddress(fItem, order.Receiver);
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 修改地址
        /// </summary>
        /// <param name="invoice"></param>
        /// <param name="newReceiver"></param>
        public void UpdateAddress(WishInvoice invoice, WishReceiver newReceiver)
        {
            // The package is looked up in Datas by InvoiceSeqID, so the edit lands on the
            // in-memory instance even when the caller passed a copy.
            invoice = Datas.FirstOrDefaultForThread(i => i.InvoiceSeqID == invoice.InvoiceSeqID);
            invoice.Receiver = newReceiver;
            // The new receiver is compared with the first order's receiver. On a difference the
            // user must confirm with Yes; then the state becomes Empty or inconsistent by the same
            // rule as in UpdateInvoiceOrder. Equal receivers mark the address consistent.
            if (invoice.OrderList[0].Receiver.CompareTo(invoice.Receiver) != 0)
            {
                bool? result = UserInterfaceFactory.Message.ConfirmYesNoCancel(string.Format(WishLang.LogisticsIsNotConsistentConfirm, "发货地址", "发货地址"));
                if (result != true)
                {
                    return;
                }
                if (string.IsNullOrWhiteSpace(invoice.OrderList[0].Receiver.ReceiverName))
                {
                    invoice.AddressIsConsistent = AddressIsConsistentEunm.Empty;
                }
                else
                {
                    invoice.AddressIsConsistent = AddressIsConsistentEunm.inconsistency;
                }
            }
            else
            {
                invoice.AddressIsConsistent = AddressIsConsistentEunm.consistency;
            }

            _dal.UpdateInvoice(invoice, false);
        }

        /// <summary>
        /// 批量修改物流信息
        /// </summary>
        /// <param name="invoices"></param>
        public void FastChangeShipping(WishInvoice[] invoices)
        {
            // Same question and branch logic as FastChangeAddress, but for shipping data. Yes also
            // copies the online address before the shipping fields. The online tracking number,
            // note, cost and provider come from the first order, and a null Shipping counts as 0.
            try
            {
                IsWaiting = true;
                var emptyData = invoices.Where(i => i.ShippingIsConsistent == AddressIsConsistentEunm.Empty).ToArray();
                bool? result = false;
                if (emptyData != null && emptyData.Count() > 0)
                {
                    result = UserInterfaceFactory.Message.ConfirmYesNoCancel(string.Format(WishLang.OnlineEmpty, "物流信息"));
                }
                if (result == true)
                {
                    foreach (WishInvoice fItem in invoices.Where(i => i.ShippingIsConsistent != AddressIsConsistentEunm.consistency))
                    {
                        WishOrder order = fItem.OrderList.FirstOrDefault();
                        UpdateAddress(fItem, order.Receiver);
                        // UpdateInvoice is called with isShowMessage true, so a package whose data
                        // differ can still prompt on its own and be skipped.
                        UpdateInvoice(fItem, fItem.LocalRemark, order.TrackingNumber, order.ShipNote, fItem.Weight, order.Shipping != null ? (double)order.Shipping : 0, order.ShippingProvider, true);
                    }
                }
                if (result == false)
                {
                    foreach (WishInvoice fItem in invoices.Where(i => i.ShippingIsConsistent == AddressIsConsistentEunm.inconsistency))
                    {
                        WishOrder order = fItem.OrderList.FirstOrDefault();
                        UpdateInvoice(fItem, fItem.LocalRemark, order.TrackingNumber, order.ShipNote, fItem.Weight, order.Shipping != null ? (double)order.Shipping : 0, order.ShippingProvider, true);
                    }
                }


            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 批量修改备注信息
        /// </summary>
        /// <param name="invoices"></param>
        /// <param name="str"></param>
        public void UpdateInvoices(WishInvoice[] invoices, string str)
        {
            // Persists each package exactly as passed in; callers set the fields beforehand. The
            // label only decides the progress message, and unknown labels leave Message unchanged.
            try
            {
                IsWaiting = true;
                switch (str)
                {
                    case "备注":
                        Message = string.Format(WishLang.BeingGenerated, str);
                        break;
                    case "发货人国家":
                        Message = string.Format("正在批量修改{0}", str);
                        break;
                    default:
                        break;
                }
                foreach (WishInvoice fItem in invoices)
                {
                    _dal.UpdateInvoice(fItem, false);
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// The same update as UpdateInvoice but without the confirmation prompt, and it always
        /// returns true. It exists for callers that must not show a dialog.
        /// </summary>
        public bool UpdateInvoice2(WishInvoice invoice, string localRemark, string trackingNumber, string shipNote, double weight, double shipping, string shippingType)
        {
            WishOrder order = invoice.OrderList.FirstOrDefault();
            // A difference counts only where the online value is non-blank. The cost always
            // counts. Online tracking "" against a local "123" is not a difference here.
            bool hasDifference = (order.TrackingNumber != trackingNumber && !string.IsNullOrWhiteSpace(order.TrackingNumber)) || (order.ShippingProvider != shippingType && !string.IsNullOrWhiteSpace(order.ShippingProvider)) || order.Shipping != shipping;
            invoice.LocalRemark = localRemark;
            invoice.TrackingNumber = trackingNumber;
            invoice.ShipNote = shipNote;
            invoice.Weight = weight;
            invoice.Shipping = shipping;
            invoice.ShippingProvider = shippingType;
            // Without a difference, the state is consistent only when both tracking numbers are
            // blank or both are set. In the "" versus "123" case above this check fails, so the
            // state becomes Empty.
            if (!hasDifference && (string.IsNullOrWhiteSpace(invoice.TrackingNumber) == string.IsNullOrWhiteSpace(order.TrackingNumber)))
            {
                invoice.ShippingIsConsistent = AddressIsConsistentEunm.consistency;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(order.TrackingNumber))
                {
                    invoice.ShippingIsConsistent = AddressIsConsistentEunm.Empty;
                }
                else
                {
                    invoice.ShippingIsConsistent = AddressIsConsistentEunm.inconsistency;
                }

            }
            _dal.UpdateInvoice(invoice, false);
            return true;
        }

        /// <summary>
        /// Applies the user's shipping edits to a package and sets the consistency against the
        /// first order's online data. With isShowMessage true and a real difference, the user must
        /// answer Yes; any other answer returns false with nothing changed.
        /// </summary>
        public bool UpdateInvoice(WishInvoice invoice, string localRemark, string trackingNumber, string shipNote, double weight, double shipping, string shippingType, bool isShowMessage = true)
        {
            try
            {
                WishOrder order = invoice.OrderList.FirstOrDefault();
                bool hasDifference = (order.TrackingNumber != trackingNumber && !string.IsNullOrWhiteSpace(order.TrackingNumber)) || (order.ShippingProvider != shippingType && !string.IsNullOrWhiteSpace(order.ShippingProvider)) || order.Shipping != shipping;
                // Without a difference, no prompt appears even when isShowMessage is true.
                if (isShowMessage && hasDifference)
                {
                    bool? result = UserInterfaceFactory.Message.ConfirmYesNoCancel(string.Format(WishLang.LogisticsIsNotConsistentConfirm, "物流信息", "物流信息"));
                    if (result != true)
                    {
                        return false;
                    }

                }
                invoice.LocalRemark = localRemark;
                invoice.TrackingNumber = trackingNumber;
                invoice.ShipNote = shipNote;
                invoice.Weight = weight;
                invoice.Shipping = shipping;
                invoice.ShippingProvider = shippingType;
                if (!hasDifference && string.IsNullOrWhiteSpace(invoice.TrackingNumber) == string.IsNullOrWhiteSpace(order.TrackingNumber))
                {
                    invoice.ShippingIsConsistent = AddressIsConsistentEunm.consistency;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(order.TrackingNumber))
                    {
                        invoice.ShippingIsConsistent = AddressIsConsistentEunm.Empty;
                    }
                    else
                    {
                        invoice.ShippingIsConsistent = AddressIsConsistentEunm.inconsistency;
                    }

                }
                _dal.UpdateInvoice(invoice, false);
                return true;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Sets or toggles one mark on each package, as an exception mark when isException is true.
        /// Only packages whose collection actually changed are written to the store and memory.
        /// </summary>
        public void SetMarks(WishInvoice[] invoices, MarkItem markItem, bool isException)
        {
            try
            {
                IsWaiting = true;
                for (int i = 0; i < invoices.Length; i++)
                {
                    MarkType markType = MarkType.None;
                    if (isException)
                    {
                        markType = MarkType.Exception;
                    }
                    Message = string.Format(Lang.DoMarkTheSelectedOrders, i * 100d / invoices.Length);

                    MarkCollection marks = invoices[i].Marks;
                    // TrySetMark reports whether the collection changed. Unchanged packages skip
                    // the store write and keep their LocalUpdateTime.
                    if (MarkCollection.TrySetMark(ref marks, markItem, markType))
                    {
                        invoices[i].LocalUpdateTime = _dal.UpdateMarks(invoices[i].InvoiceSeqID, marks);
                        invoices[i].Marks = marks;
                        UpdateForMemory(invoices[i]);
                    }
                }
            }
            finally
            {
                // UpEnableDatas rebuilds Datas and clears IsWaiting itself before ReCount runs.
                UpEnableDatas();
                ReCount();
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Adds each given mark to each package. It writes to the store whenever the resulting
        /// collection is non-empty, even if every mark was already there. Exceptions are rethrown.
        /// </summary>
        public void AddMark(WishInvoice[] invoice, params MemberMark[] marks)
        {
            try
            {
                for (int i = 0; i < invoice.Length; i++)
                {
                    Message = string.Format(Lang.DoMarkTheSelectedOrders, i * 100d / invoice.Length);
                    MarkCollection col = invoice[i].Marks;
                    foreach (var mark in marks)
                    {
                        MarkCollection.TryAddMark(ref col, mark);
                    }
                    // An empty collection after adding, for example when only null marks were
                    // passed, skips the store write.
                    if (col.Count() > 0)
                    {
                        invoice[i].LocalUpdateTime = _dal.UpdateMarks(invoice[i].InvoiceSeqID, col);
                        invoice[i].Marks = col;
                        UpdateForMemory(invoice[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void ImportPostLogisticsNumbers(ChinaPostAccount account, ChinaPostNumberType numberType, ChinaPostNumberFillType fillType, WishInvoice[] invoiceList)
        {
            // Fills China Post tracking numbers into packages, and only when the module check
            // passes. Packages are chosen by fillType. The numbers come in batches through the UI
            // call and are applied with SetPackage, provider "ChinaAirPost" and the account's
            // details. The completion message is shown even when no package was chosen.
            IsWaiting = true;
            Message = string.Format(Lang.AutoFillLogisticsNumber, 0);
            try
            {
                if (IsLicense)
                {
                    string ShippingProvider = "ChinaAirPost";
                    IList<WishInvoice> invoices = new List<WishInvoice>();
                    foreach (WishInvoice invoice in invoiceList)
                    {
                        if (invoice != null)
                        {
                            // TrackingNumberProvider needs both tracking number and provider
                            // blank, TrackingNumber needs a blank tracking number, Provider needs
                            // a blank provider, and All takes every package. An unknown fill type
                            // skips the package.
                            switch (fillType)
                            {
                                case ChinaPostNumberFillType.TrackingNumberProvider:
                                    if (!string.IsNullOrWhiteSpace(invoice.TrackingNumber) || !string.IsNullOrWhiteSpace(invoice.ShippingProvider))
                                    {
                                        continue;
                                    }
                                    invoices.Add(invoice);
                                    break;
                                case ChinaPostNumberFillType.TrackingNumber:
                                    if (!string.IsNullOrWhiteSpace(invoice.TrackingNumber))
                                    {
                                        continue;
                                    }
                                    invoices.Add(invoice);
                                    break;
                                case ChinaPostNumberFillType.Provider:
                                    if (!string.IsNullOrWhiteSpace(invoice.ShippingProvider))
                                    {
                                        continue;
                                    }
                                    invoices.Add(invoice);
                                    break;
                                case ChinaPostNumberFillType.All:
                                    invoices.Add(invoice);
                                    break;
                                default:
                                    continue;
                            }
                        }
                    }
                    if (invoices.Count > 0)
                    {
                        Queue<string> numbers = new Queue<string>();
                        for (int i = 0; i < invoices.Count; i++)
                        {
                            Message = string.Format(Lang.AutoFillLogisticsNumber, i * 100d / invoices.Count);
                            // A new batch is requested only when the queue is empty, for at most
                            // 10 numbers or the remaining count. For 23 packages, full batches
                            // mean requests for 10, 10 and 3. If a request fails with an empty
                            // queue, that package is skipped and the next one triggers a new
                            // request.
                            if (numbers.Count > 0 || UserInterfaceFactory.Common.UseLogisticsNumber(account, numberType, CurrentShop.Nickname, Math.Min(10, invoices.Count - i), ref numbers))
                            {
                                SetPackage(invoices[i], ShippingProvider, numbers.Dequeue(), invoices[i].ShipNote, invoices[i].Weight, invoices[i].ShippingError, account.AccountKey, account.AccountName, account.AccountAddress, account.ReturnPostOffice, string.Empty);
                            }
                        }
                    }
                    UserInterfaceFactory.Message.ShowMessage(Lang.ImportPostLogisticsNumbersCompleted);
                }
            }
            finally
            {
                IsWaiting = false;
                Message = string.Empty;
            }
        }

        #region 发货

        /// <summary>
        /// Current tracking data of a package for the logistics interface. A blank provider is
        /// replaced by the "unknown logistics" text.
        /// </summary>
        private LogisticsResult2 getOldLogisticsResult(WishInvoice invoice)
        {
            if (string.IsNullOrWhiteSpace(invoice.ShippingProvider))
            {
                return new LogisticsResult2(invoice.TrackingNumber, WishLang.UnknownLogistics);
            }
            return new LogisticsResult2(invoice.TrackingNumber, invoice.ShippingProvider);
        }

        /// <summary>
        /// Makes one logistics order per package that has at least one order. The package itself is
        /// passed as the source, so updateLogisticsInfos can map results back.
        /// </summary>
        private IList<LogisticsOrder2> createLogisticsOrders(WishInvoice[] invoiceList)
        {
            List<LogisticsOrder2> orders = new List<LogisticsOrder2>();

            foreach (var invoice in invoiceList)
            {
                Addresser2 receiver = getLogisticsReceiver(invoice.Receiver);
                if (invoice.OrderList != null && invoice.OrderList.Count() > 0)
                {
                    orders.Add(new LogisticsOrder2(invoice.PackageID, receiver, getOldLogisticsResult(invoice), getLogisticsProducts(invoice), invoice.LocalRemark, invoice, CurrentShop));
                }
            }
            return orders;
        }

        /// <summary>
        /// Builds the product lines for one package. The declared value defaults to the price and
        /// the declared weight to 0.1, then GetDeclareValue runs on the whole list before the lines
        /// are created.
        /// </summary>
        private IList<LogisticsProduct2> getLogisticsProducts(WishInvoice invoice)
        {
            var declarePrice = SettingBLL.CreateInstance().GetDeclareSetter(CurrentShop);
            var products = new List<LogisticsProduct2>();
            var declareList = new List<DeclareSetterInfo.CalculationDeclare<WishOrder>>();
            foreach (var order in invoice.OrderList)
            {
                declareList.Add(new DeclareSetterInfo.CalculationDeclare<WishOrder>()
                    {
                        Parameter = order,
                        CHDeclareName = order.DeclareTradeNameCN,
                        ENDeclareName = order.DeclareTradeName,
                        DeclaredValue = order.DeclarePrice ?? order.Price,
                        DeclaredWeight = order.DeclareWeight ?? 0.1,
                        Number = order.Quantity,
                        Sku = order.SKU
                    });
            }
            // Runs once over all lines, with true as its second argument, before any quantity cap
            // is applied.
            declarePrice.GetDeclareValue(declareList, true);
            foreach (var item in declareList)
            {
                int number = item.Parameter.Quantity;
                // Caps the quantity when MaxProductNumber is set. A limit of "5" and a quantity of
                // 8 send 5. A non-numeric limit makes int.Parse throw.
                if (!string.IsNullOrWhiteSpace(declarePrice.MaxProductNumber) && number > int.Parse(declarePrice.MaxProductNumber))
                {
                    int.TryParse(declarePrice.MaxProductNumber, out number);
                }
                products.Add(new LogisticsProduct2(item.Parameter.ProductID, item.Parameter.OrderID, item.Parameter.ProductName, item.Parameter.ProductImageUrl, item.CHDeclareName, item.ENDeclareName, item.Parameter.SKU, item.Parameter.SkuDisplayText, number, string.Empty, item.Parameter.Price, item.DeclaredValue, item.DeclaredWeight, item.Parameter.ShipNote, item.Parameter.ProductUrl, (string)null));
            }
            return products;
        }

        /// <summary>
        /// The last four address fields are always sent as empty strings.
        /// </summary>
        private Addresser2 getLogisticsReceiver(WishReceiver receiver)
        {
            return new Addresser2(receiver.ReceiverName, receiver.Street1, receiver.Street2, receiver.City, receiver.State, receiver.Country, receiver.ZipCode, receiver.PhoneNumber, string.Empty, string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Stores the chosen mapping as JSON: logistics way name to service name. Entries with a
        /// null service are skipped. Returns true only after a write. Empty input or any error
        /// returns false.
        /// </summary>
        private bool saveLogisitcsMapping(Dictionary<string, WishShippingService> maps)
        {
            try
            {
                if (maps != null && maps.Count > 0)
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>(maps.Count);
                    foreach (var kvp in maps)
                    {
                        if (kvp.Value != null)
                        {
                            dic.Add(kvp.Key, kvp.Value.ShippingServiceName.ToString());
                        }
                    }

                    SerializeHelper.Serialize<Dictionary<string, string>>(dic, getLogisitcsMappingFileName(), SerializeType.Json);
                    return true;
                }
            }
            catch { }
            return false;
        }
        private string getLogisitcsMappingFileName()
        {
            return Path.Combine(CurrentShop.ShopSettingPath, "LogisticsMapping.json");
        }
        /// <summary>
        /// Turns the stored name mapping back into service objects taken from values. Names with no
        /// matching service are dropped. No values, no file, an empty file or any error returns
        /// null.
        /// </summary>
        private Dictionary<string, WishShippingService> readLocisticsMapping(WishShippingService[] values)
        {
            try
            {
                if (values != null && values.Length > 0)
                {
                    var dic = SerializeHelper.Deserialize<Dictionary<string, string>>(getLogisitcsMappingFileName(), SerializeType.Json);
                    if (dic != null && dic.Count > 0)
                    {
                        Dictionary<string, WishShippingService> dic2 = new Dictionary<string, WishShippingService>();
                        foreach (var item in dic)
                        {
                            WishShippingService shipping = values.FirstOrDefault(l => l.ShippingServiceName.ToString() == item.Value.ToString());
                            if (shipping != null)
                            {
                                dic2.Add(item.Key, shipping);
                            }
                        }
                        return dic2;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Shows the mapping dialog with the saved mapping preselected and saves whatever the
        /// dialog returns. The next call starts from this result.
        /// </summary>
        private Dictionary<string, WishShippingService>
            mappingLogisitcs(string[] shippingWayList,
                WishShippingService[] shippingTypeList)
        {
            var mapping = UserInterfaceFactory.Common.Mapping<string, WishShippingService>("RSBll.LogisitcsMappingTitle", shippingWayList, shippingTypeList, false, readLocisticsMapping(shippingTypeList), null, null);
            saveLogisitcsMapping(mapping);
            return mapping;
        }

        /// <summary>
        /// Applies logistics results to packages. The mapping dialog appears only if at least one
        /// result has a known way. Each package then gets a provider from the mapping, or keeps its
        /// own when the way is blank or unknown. A missing tracking number becomes a prompt text
        /// naming the company. Weight and post account fields fall back to the package's own
        /// values.
        /// </summary>
        private void updateLogisticsInfos(List<KeyValuePair<WishInvoice, LogisticsResult2>> list, LogisticsCompany company)
        {
            if (list != null && list.Count > 0)
            {
                var shippingWayList = list.Where(o => !o.Value.IsUnkownShippingWay).Select(o => o.Value.ShippingWay).Distinct().ToArray();
                string companyName = DisplayHelper.GetDisplayName(company);
                // The dialog lists every distinct way, unknown ones included, although only known
                // ways decide whether it is shown.
                Dictionary<string, WishShippingService> shippingMapping = shippingWayList.Length == 0
                                                                               ? null
                                                                               : mappingLogisitcs(
                                                                                   list
                                                                                       .Select(o => o.Value.ShippingWay)
                                                                                       .Distinct()
                                                                                       .ToArray(),
                                                                                   ShippingTypeBLL.Instance.Datas.ToArray());
                foreach (var item in list)
                {
                    WishInvoice package = item.Key;
                    LogisticsResult2 logistics = item.Value;
                    // Known ways are looked up with the indexer, so every known way must have a
                    // mapping entry here.
                    string shippingProvider =
                        string.IsNullOrWhiteSpace(item.Value.ShippingWay) || logistics.IsUnkownShippingWay
                            ? item.Key.ShippingProvider
                            : shippingMapping[logistics.ShippingWay].ShippingServiceName.ToString();
                    // A blank tracking number is stored as text naming the company, not left
                    // empty.
                    string shippingNumber =
                        string.IsNullOrWhiteSpace(logistics.TrackingNumber)
                            ? string.Format("请从{0}获取", companyName)
                            : logistics.TrackingNumber;
                    double weight = logistics.Weight.HasValue ? logistics.Weight.Value : package.Weight;
                    string postAccountId = logistics.PostAccountId;
                    string postAccountName = logistics.PostAccountName == null ? package.PostAccountName : logistics.PostAccountName;
                    string postAccountAddress = logistics.PostAccountAddress == null ? package.PostAccountAddress : logistics.PostAccountAddress;
                    string returnPostOffice = logistics.ReturnPostOffice == null ? package.ReturnPostOffice : logistics.ReturnPostOffice;
                    SetPackage(package, shippingProvider, shippingNumber,
                               package.ShipNote, weight, package.ShippingError,
                               postAccountId, postAccountName, postAccountAddress, returnPostOffice, companyName);
                }
            }
        }

        /// <summary>
        /// 仅更新信息
        /// </summary>
        /// <param name="logistics"></param>
        /// <param name="invoices"></param>
        /// <returns></returns>
        private List<KeyValuePair<WishInvoice, LogisticsResult2>> UpdateLogisticsInfo(ILogistics2 logistics, WishInvoice[] invoices)
        {
            // Queries the provider for each package and collects the non-null results. An
            // unlicensed error stops the whole batch. Other errors are collected once per distinct
            // message and shown after the loop, so fifty packages with the same error give one
            // message.
            List<KeyValuePair<WishInvoice, LogisticsResult2>> list = new List<KeyValuePair<WishInvoice, LogisticsResult2>>();
            List<string> errors = new List<string>();
            int i = 0;
            foreach (var invoice in invoices)
            {
                try
                {
                    var result = logistics.QueryLogisticsInfo(
                        new LogisticsPackage(invoice.PackageID, invoice.TrackingNumber, invoice.PostAccountId),
                        ShopType.Wish);
                    if (result != null)
                    {
                        list.Add(new KeyValuePair<WishInvoice, LogisticsResult2>(invoice, result));
                    }
                }
                catch (UnlicensedException)
                {
                    // Rethrown so that a licensing problem reaches the caller instead of becoming
                    // a message.
                    throw;
                }
                catch (Exception ex)
                {
                    // Deduplicated by exact message text.
                    if (!errors.Contains(ex.Message))
                    {
                        errors.Add(ex.Message);
                    }
                }
                i++;
            }
            foreach (var err in errors)
            {
                UserInterfaceFactory.Message.ShowMessage(err);
            }
            return list;
        }

        /// <summary>
        /// Creates shipments with the chosen provider and stores the returned tracking data. Only
        /// packages whose first order is not FBW are sent. Packages whose NewLogistics is set count
        /// as successful; they are updated and their numbers reported to the common service.
        /// </summary>
        public void CreateOrdersForLogistics(LogisticsCompany company, WishInvoice[] invoices, string CDEKjoin)
        {
            IsWaiting = true;
            try
            {
                // One company value is allowed without the module check; every other company needs
                // IsLicense.
                if (company == LogisticsCompany.CDEK || IsLicense)
                {
                    using (ILogistics2 logistics = LogisticsFactory.Factory.CreateLogistics2(company, CDEKjoin))
                    {
                        // The FBW filter looks only at the first order of each package.
                        ReadOnlyCollection<LogisticsOrder2> orders = new ReadOnlyCollection<LogisticsOrder2>(createLogisticsOrders(invoices.Where(o => !o.OrderList[0].IsFbw).ToArray()));
                        logistics.CreateOrders(orders, ShopType.Wish);
                        var successOrders = orders.Where(d => d.NewLogistics != null).ToArray();
                        if (successOrders.Length > 0)
                        {
                            updateLogisticsInfos(successOrders.Select(d => new KeyValuePair<WishInvoice, LogisticsResult2>((WishInvoice)d.Source, d.NewLogistics)).ToList(), company);
                            ApiClient.GetCommonClient().RecordSubmitLogisticsItems(CurrentShop.ShopId, company.ToString(), successOrders.Select(d => d.Number).ToArray());
                        }
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Reads current tracking data from the provider for the given packages and applies it
        /// through updateLogisticsInfos. The logistics object is created with an empty extra
        /// argument.
        /// </summary>
        public void GetLogisticsInfo(LogisticsCompany company, WishInvoice[] invoices)
        {
            IsWaiting = true;
            try
            {
                string companyName = DisplayHelper.GetDisplayName(company);

                using (
                    var logistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
                {
                    var list = UpdateLogisticsInfo(logistics, invoices);
                    updateLogisticsInfos(list, company);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Asks the provider to print labels for the packages whose LogisticsCompany equals the
        /// company's display name. Returns false when none match, and true whenever at least one
        /// was sent.
        /// </summary>
        public bool GetPrintLabelsForLogistics(LogisticsCompany company, ref WishInvoice[] invoices)
        {
            List<LogisticsPackage> list = new List<LogisticsPackage>();
            List<WishInvoice> invoicesList = new List<WishInvoice>();
            string companyName = DisplayHelper.GetDisplayName(company);
            foreach (WishInvoice invoice in invoices)
            {
                // Matching uses the display name text stored on the package, not the enum value.
                if (invoice.LogisticsCompany == companyName)
                {
                    list.Add(new LogisticsPackage(invoice.PackageID, invoice.TrackingNumber, invoice.PostAccountId));
                }
            }
            if (list.Count > 0)
            {
                using (ILogistics2 logistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
                {
                    if (logistics.GetPrintLabels(list.ToArray(), ShopType.Wish))
                    {
                        invoices = invoicesList.ToArray();
                        return true;
                    }
                    return true;
                }
            }

            return false;

        }
        /// <summary>
        /// Stores new shipping data for a package and updates the in-memory fields only when the
        /// store returns an update time. The consistency state changes only when both provider and
        /// tracking number differ from the first order's. If only one differs, the previous state
        /// is kept.
        /// </summary>
        public void SetPackage(WishInvoice invoice, string ShippingProvider, string TrackingNumber, string ShipNote, double Weight, string ShippingError, string PostAccountId, string PostAccountName, string PostAccountAddress, string ReturnPostOffice, string LogisticsCompany)
        {
            WishOrder order = invoice.OrderList[0];
            // string.Compare treats null as less than any string, so a null online value next to a
            // new value counts as different.
            if (string.Compare(order.ShippingProvider, ShippingProvider) != 0 &&
               string.Compare(order.TrackingNumber, TrackingNumber) != 0)
            {

                if (string.IsNullOrWhiteSpace(order.TrackingNumber))
                {
                    invoice.ShippingIsConsistent = AddressIsConsistentEunm.Empty;
                }
                else
                {
                    invoice.ShippingIsConsistent = AddressIsConsistentEunm.inconsistency;
                }

            }
            // The store call receives every field, including ship note, weight and error. Only the
            // fields assigned below are copied back onto the package.
            DateTime? time = _dal.UpdatePackage(invoice.InvoiceSeqID,invoice.ShippingIsConsistent, ShippingProvider, TrackingNumber, ShipNote, Weight, ShippingError, PostAccountId, PostAccountName, PostAccountAddress, ReturnPostOffice, LogisticsCompany);
            if (time != null)
            {
                invoice.LocalUpdateTime = Convert.ToDateTime(time);
                invoice.PostAccountAddress = PostAccountAddress;
                invoice.PostAccountId = PostAccountId;
                invoice.PostAccountName = PostAccountName;
                invoice.ReturnPostOffice = ReturnPostOffice;
                invoice.ShippingProvider = ShippingProvider;
                invoice.TrackingNumber = TrackingNumber;
                invoice.LogisticsCompany = LogisticsCompany;
            }
        }
        #endregion
        /// <summary>
        /// Submits shipments to Wish for the selected packages, only when the module check passes.
        /// Packages in Order state are uploaded and packages in Deliver state are modified. The
        /// user sees a count of successes and failures based on ShippingError. Order lines of
        /// packages now waiting for delivery are reported to the common service.
        /// </summary>
        public void SubmitPackages(WishInvoice[] invoices)
        {
            try
            {
                IsWaiting = true;

                // 检查是否有报关插件
                if (IsLicense)
                {
                    List<SubmitDeliveryItem> items = new List<SubmitDeliveryItem>();
                    int errorNum = 0;
                    for (int i = 0; i < invoices.Length; i++)
                    {
                        Message = string.Format(WishLang.SubmitPackage, i * 100d / invoices.Length);
                        // Each SubmitPackage call rebuilds Datas and recounts in its own finally,
                        // so this loop refreshes the view once per package.
                        if (invoices[i].ShippingStatus == WishShippingStatus.Order)
                        {
                            SubmitPackage(invoices[i]);

                            // Only packages whose local status is WaitingDelivery after the upload
                            // are reported, with one item per order.
                            if (invoices[i].LocalStatus == WishOrderLocalStatus.WaitingDelivery)
                            {
                                foreach (WishOrder order in invoices[i].OrderList)
                                {
                                    items.Add(new SubmitDeliveryItem() {
                                    Channel= invoices[i].ShippingProvider,
                                    Country= invoices[i].Receiver.CountryName,
                                    OrderId= order.OrderID,
                                    Postcode= invoices[i].Receiver.ZipCode,
                                    ShopId= CurrentShop.ShopId,
                                    TrackingNumber= invoices[i].TrackingNumber
                                    });
                                }
                            }

                        }
                        else if (invoices[i].ShippingStatus == WishShippingStatus.Deliver)
                        {
                            ModifyPackage(invoices[i]);
                        }
                        // Any non-empty ShippingError counts as a failure, including one left over
                        // from an earlier attempt.
                        if (invoices[i].ShippingError.IsEmptyAndGreaterThanZero())
                        {
                            ++errorNum;
                        }
                    }
                    if (errorNum > 0)
                    {
                        UserInterfaceFactory.Message.ShowMessage(string.Format("wish提交发货,成功{0},失败{1},错误提示请到订单列表的上传信息查看。",invoices.Length-errorNum,errorNum));

                    }
                    else
                    {
                        UserInterfaceFactory.Message.ShowMessage(string.Format(WishLang.SubmitSendOutFinishMessage));
                    }
                        
                    if (items.Count > 0)
                    {
                        ApiClient.GetCommonClient().RecordSubmitDeliveryItems(items.ToArray());
                    }

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                UpEnableDatas();
                ReCount();
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Uploads the shipment for one package, marks it Deliver and sets the shipping date to the
        /// earliest order shipping date. It then recomputes shipping consistency, persists the
        /// package and refreshes memory. Consistency is computed per order, so the last order's
        /// comparison decides the final state.
        /// </summary>
        private void SubmitOnePackage(WishInvoice invoice, WishShop shop)
        {
            _logisticsAPI.UploadLogistics(invoice, shop);
            invoice.ShippingStatus = WishShippingStatus.Deliver;
            invoice.ShippingDate = invoice.OrderList.Min(s => s.ShippingDate);
            foreach (var order in invoice.OrderList)
            {
                // Each call overwrites ShippingIsConsistent, so only the comparison with the last
                // order in OrderList remains.
                setLogisticsStatus(invoice,order);
            }
            _dal.UpdateInvoice(invoice, true);
            UpdateForMemory(invoice);
        }

        /// <summary>
        /// 仅用wish发货使用，而不是用于物流
        /// </summary>
        /// <param name="invoice"></param>
        private void SubmitPackage(WishInvoice invoice)
        {
            // Checks the package, then uploads it. A missing provider or tracking number shows a
            // message with the InvoiceSeqID and returns; the finally block still rebuilds Datas.
            // The shop is taken from all shops, not only enabled ones, and an unknown shop does
            // nothing.
            IsWaiting = true;
            try
            {
                //物流信息检测
                if (string.IsNullOrWhiteSpace(invoice.ShippingProvider) || string.IsNullOrWhiteSpace(invoice.TrackingNumber))
                {
                    // The check runs before any network call, so a package without tracking data
                    // is never uploaded.
                    UserInterfaceFactory.Message.ShowMessage(string.Format(WishLang.DetectionFail, invoice.InvoiceSeqID));
                    return;
                }
                // SPDatas is used here, so a package of a disabled shop can still be submitted.
                WishShop currentShop = shopBll.SPDatas.FirstOrDefault(i => i.ShopSeqID == invoice.ShopSeqID);
                if (currentShop != null)
                {
                    SubmitOnePackage(invoice, currentShop);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                UpEnableDatas();
                ReCount();
                IsWaiting = false;
            }
        }


        /// <summary>
        /// 提交单个包裹发货
        /// </summary>
        /// <param name="invoice"></param>
        public void SubmitOnePackage(WishInvoice invoice)
        {
            // Public entry for one package. SubmitPackage already rebuilds Datas, recounts and
            // clears IsWaiting, and this finally does the same once more.
            IsWaiting = true;
            try
            {
                SubmitPackage(invoice);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                UpEnableDatas();
                ReCount();
                IsWaiting = false;
            }
        }


        /// <summary>
        /// 修改物流
        /// </summary>
        /// <param name="invoice"></param>
        public void ModifyPackage(WishInvoice invoice)
        {
            // Sends the changed shipment data, using the enabled shop with the package's
            // ShopSeqID, then stores the earliest order shipping date. A disabled shop passes null
            // to the API.
            _logisticsAPI.ModifyLogistics(invoice, shopBll.EnableShop.ToArray().FirstOrDefault(s => s.ShopSeqID == invoice.ShopSeqID));
            invoice.ShippingDate = invoice.OrderList.Min(s => s.ShippingDate);
            _dal.UpdateInvoice(invoice, true);
        }

        /// <summary>
        /// Private handler list raised by OnReFilter and UpdateLocalStatus. The public ReFilter
        /// event adds handlers to it.
        /// </summary>
        private event EventHandler _reFilter;
        /// <summary>
        /// A new handler is added both here and to the SearchOption current at that moment. An
        /// option selected later does not carry handlers added earlier.
        /// </summary>
        public event EventHandler ReFilter
        {
            add
            {
                _reFilter += value;
                SearchOption.ReFilter += value;
            }
            remove
            {

            }
        }

        /// <summary>
        /// Decides whether a package is shown. It must belong to the selected shop (no shop, or a
        /// ShopSeqID of zero or less, means all shops) and pass the selected display group. It must
        /// then pass the search option and, when a saved filter is active, that filter too.
        /// </summary>
        public bool Filter(WishInvoice invoice, WishShop currWishShop)
        {
            // Any shop selection with ShopSeqID zero or less works as "all shops".
            if (currWishShop == null || currWishShop.ShopSeqID <= 0 || currWishShop.ShopSeqID == invoice.ShopSeqID)
            {
                if (SelectedDisplayGroup.Filter(invoice))
                {
                    if (SelectFilterItem != null && !SelectFilterItem.IsEmpty)
                    {
                        return SearchOption.Filter(invoice) && CustomFilter(invoice);
                    }
                    else
                    {
                        return SearchOption.Filter(invoice);
                    }

                }
            }
            if (SelectFilterItem != null && !SelectFilterItem.IsEmpty)
            {
                CustomFilter(invoice);
            }
            return false;
        }

        /// <summary>
        /// Applies the selected saved filter conditions to one package together with its marks.
        /// </summary>
        public bool CustomFilter(WishInvoice invoice)
        {
            if (OrderFilterConditions.Filter(invoice, SelectFilterItem, invoice.Marks))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recomputes the display group counts from the packages that pass the search option. When
        /// a saved filter is active, the statistics are computed a second time with the packages
        /// that pass that filter. Without Datas or DisplayGroups nothing happens.
        /// </summary>
        public void ReCount()
        {
            if (Datas != null && DisplayGroups != null)
            {
                WishOrderGroup.Statistics(DisplayGroups,
                    Datas.Where(d => SearchOption.Filter(d)).ToArray());
                // The second pass starts from all of Datas, not from the search-filtered set.
                if (SelectFilterItem != null && !SelectFilterItem.IsEmpty)
                {
                    List<WishInvoice> invoices = new List<WishInvoice>();
                    foreach (WishInvoice invoice in Datas)
                    {
                        if (OrderFilterConditions.Filter(invoice, SelectFilterItem, invoice.Marks))
                        {
                            invoices.Add(invoice);
                        }
                    }
                    WishOrderGroup.Statistics(DisplayGroups, invoices.ToArray());
                }
            }
        }

        public void copy(string val)
        {
            ClipboardUtility.SetText(val);
        }

        /// <summary>
        /// Makes the given services the only checked entries in ShippingTypeBLL. All checks are
        /// cleared first, then names found in datas are checked again, and the list is refreshed
        /// for AppContext.CurrentShop.
        /// </summary>
        public void AddShippingDetails(List<WishShippingService> datas)
        {
            var serviceList = datas.Select(d => d.ShippingServiceName).ToArray();
            var m = ShippingTypeBLL.Instance.Datas.Where(e => serviceList.Contains(e.ShippingServiceName)).Select(e => e);
            // Clearing first means a service missing from datas ends up unchecked even if it was
            // checked before.
            foreach (var n in ShippingTypeBLL.Instance.Datas.Where(d => d.IsCheck).Select(d => d))
            {
                n.IsCheck = false;
            }
            foreach (var i in m)
            {
                i.IsCheck = true;
            }
            ShippingTypeBLL.Instance.Refresh(AppContext.CurrentShop);
        }

        /// <summary>
        /// WISH的订单合并操作
        /// </summary>
        /// <param name="invoices">待合并的订单</param>
        /// <param name="isWorked">合并已生成的运单</param>
        public void MergerInvoice(WishInvoice[] invoices, bool isWorked)
        {
            // Merges packages into one when they share the receiver, the shop and the
            // IsWishExpress flag and their first order is not FBW. A null list means all of Datas.
            // Each pass takes the first remaining package, pulls its whole group out of the list
            // and merges the group when it has two or more packages.
            try
            {
                IsWaiting = true;
                Message = string.Format(WishLang.CombinedInvoice);
                // With no selection, every in-memory package is a merge candidate.
                if (invoices == null)
                {
                    invoices = Datas.ToArray();
                }
                int index = 0;
                int allcount = invoices.Length;

                for (int i = 0; i < invoices.Length; i++)
                {
                    // The group is built around invoices[0] and includes that package itself, so
                    // each pass shrinks the list by at least one.
                    var mergeData = invoices.Where(inv => inv.Receiver.CompareTo(invoices[i].Receiver) == 0 && inv.ShopSeqID == invoices[i].ShopSeqID && inv.IsWishExpress == invoices[i].IsWishExpress && !inv.OrderList[0].IsFbw).ToArray();
                    invoices = invoices.Except(mergeData).ToArray();
                    index += mergeData.Length;

                    #region 合并操作
                    // Resetting i to -1 makes the loop's i++ restart at index 0, so every pass
                    // works on the front of the shrunk list.
                    i = -1;
                    if (mergeData.Length > 1)
                    {
                        WishInvoice mergeInvoice = new WishInvoice();
                        // The merged package is a copy of the group member with the highest
                        // InvoiceSeqID. Its InvoiceSeqID is reset to 0 so the store treats it as
                        // new.
                        mergeInvoice = mergeData.FirstOrDefault(inv => inv.InvoiceSeqID == mergeData.Max(d => d.InvoiceSeqID)).Copy();
                        mergeInvoice.InvoiceSeqID = 0;
                        List<WishOrder> mergeOrder = new List<WishOrder>();
                        foreach (var eI in mergeData)
                        {
                            // With isWorked true, members that already hold several orders are
                            // left out and stay in Datas. Otherwise every member's orders are
                            // moved into the merged package and the member is removed from Datas.
                            if (!isWorked || eI.OrderList.Length <= 1)
                            {
                                {
                                    mergeOrder.AddRange(eI.OrderList);
                                    Datas.RemoveForThread(eI);
                                }
                            }
                        }
                        mergeInvoice.OrderList = mergeOrder.ToArray();
                        long refNo = mergeOrder.Max(o => o.ReferencenNo);
                        // The PackageID is the highest ReferencenNo among the merged orders. If
                        // that is 0, the highest OrderID by string order is used. Orders with
                        // codes 5, 9 and 7 give "9".
                        mergeInvoice.PackageID = refNo != 0 ? refNo.ToString() : mergeOrder.Max(o => o.OrderID);
                        WishOrderOnlineState? online = mergeOrder.Select(o => o.OnlineState).FirstOrDefault(sta => sta == WishOrderOnlineState.Created);
                        mergeInvoice.LocalStatus = online != null ? WishInvoice.GetLocalStatus(online.Value) : mergeInvoice.LocalStatus;
                        Datas.AddForThread(mergeInvoice);
                        // The store replaces every package in the group, including members skipped
                        // by isWorked, with the merged package.
                        _dal.SplitAndMergeOrder(mergeData, mergeInvoice);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ReCount();
                IsWaiting = false;
            }
        }
        /// <summary>
        /// Turns each package with several orders into one package per order and returns the
        /// resulting flat list. Single-order packages are returned unchanged. Example: packages
        /// with 3 orders and 1 order give 4 packages. Memory and store are both updated.
        /// </summary>
        public WishInvoice[] SplitInvoice(WishInvoice[] invoices)
        {
            IsWaiting = true;
            Message = string.Format(WishLang.SplitInvoice);
            int index = 0;
            int allcount = invoices.Length;
            try
            {
                List<WishInvoice> newInvoiceList = new List<WishInvoice>();
                foreach (WishInvoice invoice in invoices)
                {
                    index++;
                    // Each new package is a copy with InvoiceSeqID 0, one order, and its PackageID
                    // set from that order's ReferencenNo. An order without a code gets the
                    // PackageID "0".
                    if (invoice.OrderList.Length > 1)
                    {
                        List<WishInvoice> newInvoice = new List<WishInvoice>();
                        foreach (WishOrder eK in invoice.OrderList)
                        {
                            var newinves = invoice.Copy();
                            newinves.InvoiceSeqID = 0;
                            newinves.PackageID = eK.ReferencenNo.ToString();
                            newinves.OrderList = new WishOrder[] { eK };
                            newInvoice.Add(newinves);
                            newInvoiceList.Add(newinves);
                            Datas.AddForThread(newinves);
                        }
                        Datas.RemoveForThread(invoice);
                        _dal.SplitAndMergeOrder(new[] { invoice }, newInvoice.ToArray());
                    }
                    else
                    {
                        newInvoiceList.Add(invoice);
                    }

                }
                // The returned list keeps the input order. Split pieces appear in place of their
                // original package.
                return newInvoiceList.ToArray();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                ReCount();
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Moves the chosen orders into a new package and leaves the rest in the original. The new
        /// package gets InvoiceSeqID 0 and its PackageID from the highest ReferencenNo among the
        /// moved orders. It is saved and added to Datas.
        /// </summary>
        public void SplitOrder(WishInvoice invoices, WishOrder[] splitOrder)
        {
            IsWaiting = true;
            Message = string.Format(WishLang.SplitInvoice, 0);

            try
            {

                List<WishOrder> originalOrders = new List<WishOrder>(invoices.OrderList);
                // Matching goes through Contains, so the chosen orders must be the same objects,
                // or equal ones, as those in OrderList.
                originalOrders.RemoveAll(o => splitOrder.Contains(o));
                var newInvoice = invoices.Copy();
                newInvoice.InvoiceSeqID = 0;
                // Max throws when splitOrder is empty.
                newInvoice.PackageID = splitOrder.Max(o => o.ReferencenNo).ToString();
                newInvoice.OrderList = splitOrder;
                invoices.OrderList = originalOrders.ToArray();
                _dal.SaveInvoice(newInvoice);
                Datas.AddForThread(newInvoice);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                ReCount();
                IsWaiting = false;
            }
        }


        /// <summary>
        /// Deletes the packages in the store first and then removes them from Datas by
        /// InvoiceSeqID. A failed store call leaves memory unchanged.
        /// </summary>
        public void DeleteWishInvoice(WishInvoice[] invoices)
        {
            IsWaiting = true;
            Message = string.Format(WishLang.DeleteInvoiceing);
            try
            {
                _dal.DeleteInvoice(invoices);
                for (int i = 0; i < invoices.Length; i++)
                {
                    Datas.RemoveForThread(v => v.InvoiceSeqID == invoices[i].InvoiceSeqID);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ReCount();
                IsWaiting = false;
            }
        }

        #endregion
        public OrderFilterConditions SelectFilterItem
        {
            // A real change raises PropertyChanged and then SelectedFilterChanged with null event
            // arguments.
            get { return _selectFilterItem; }
            set
            {
                if (_selectFilterItem != value)
                {
                    _selectFilterItem = value;
                    OnPropertyChanged("SelectFilterItem");
                    OnSelectedFilterChanged(null);
                }
            }
        }
        /// <summary>
        /// Saved filter conditions for the view. LoadFilterList replaces the whole collection on
        /// every call.
        /// </summary>
        public ObservableCollection<OrderFilterConditions> Filters
        {
            get { return _filters; }
            set
            {
                if (_filters != value)
                {
                    _filters = value;
                    OnPropertyChanged("Filters");
                }
            }

        }

        /// <summary>
        /// 当前选择的分类记录
        /// </summary>
        private String RecordFilter { get; set; }




        /// <summary>
        /// 组合选择发生改变
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSelectedFilterChanged(EventArgs e)
        {
            // Raises SelectedFilterChanged only when it has subscribers.
            if (SelectedFilterChanged != null)
            {
                SelectedFilterChanged(this, e);
            }
        }

        public event EventHandler SelectedFilterChanged;

        /// <summary>
        /// 加载保存的组合选择
        /// </summary>
        public void LoadFilterList()
        {
            // Saved filters live under the Wish platform folder in Filter/Order, one XML file per
            // filter. The folder is created if missing before reading.
            _directoryPath = System.IO.Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformPath(ShopType.Wish), "Filter", "Order");
            if (!System.IO.Directory.Exists(_directoryPath))
            {
                System.IO.Directory.CreateDirectory(_directoryPath);
            }
            Filters = new ObservableCollection<OrderFilterConditions>(GetFilterDatas());
        }

        /// <summary>
        /// 保存当前选择与属性
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SaveData(OrderFilterConditions data)
        {
            // A filter without an id gets a new GUID. The GUID is also its file name, so saving
            // again overwrites the same file.
            if (data.Id == Guid.Empty)
            {
                data.Id = Guid.NewGuid();
            }
            string path = System.IO.Path.Combine(_directoryPath, data.Id.ToString() + ".xml");
            JSON.GTA.Utilities.SerializeHelper.Serialize<OrderFilterConditions>(data, path, JSON.GTA.Utilities.SerializeType.Xml);
            LoadFilterList();
            // Called after the reload, so the saved entry replaces any copy with the same Id, or
            // is inserted if the reload did not include it.
            Filters.InsertOrReplaceForThread(data, (arg1, arg2) => arg1.Id == arg2.Id);
            OnFilterConditionsChanged(data.Id);
            return true;
        }

        /// <summary>
        /// 获取保存的列表
        /// </summary>
        /// <returns></returns>
        private List<OrderFilterConditions> GetFilterDatas()
        {
            // Collects the saved filters. Only files whose name parses as a GUID are read, and
            // unreadable files are skipped silently.
            List<OrderFilterConditions> items = new List<OrderFilterConditions>();
            items.Add(OrderFilterConditions.Empty);
            if (System.IO.Directory.Exists(_directoryPath))
            {
                foreach (var file in System.IO.Directory.GetFiles(_directoryPath, "*.xml", System.IO.SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        Guid guid;
                        // The id comes from the file name, not from the file content, so a renamed
                        // file takes on its new name as id.
                        if (Guid.TryParse(System.IO.Path.GetFileNameWithoutExtension(file), out guid))
                        {
                            var item = JSON.GTA.Utilities.SerializeHelper.Deserialize<OrderFilterConditions>(file, JSON.GTA.Utilities.SerializeType.Xml);
                            item.Id = guid;
                            items.Add(item);
                        }
                    }
                    catch
                    {
                        ;//不予处理的异常
                    }
                }
            }
            // Sorted by Sort, dropping entries with an empty FileName. OrderFilterConditions.Empty
            // is then put back at the front, so the list always starts with it.
            items = items.OrderBy(o => o.Sort).Where(o => !String.IsNullOrEmpty(o.FileName)).ToList();
            items.Insert(0, OrderFilterConditions.Empty);
            return items;
        }

        /// <summary>
        /// Set by LoadFilterList. SaveData, GetFilterDatas and DeleteFilterFile build their paths
        /// from it.
        /// </summary>
        private string _directoryPath;
        public void DeleteFilterFile(Guid id)
        {
            try
            {
                // File.Delete does not throw when the file is already gone, so the in-memory
                // removal and the event still follow.
                System.IO.File.Delete(System.IO.Path.Combine(_directoryPath, id.ToString() + ".xml"));
                Filters.RemoveForThread(f => f.Id == id);
                OnFilterConditionsChanged(id);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private OrderFilterConditions _selectFilterItem;
        private ObservableCollection<OrderFilterConditions> _filters;

        public event EventHandler<FilterConditionsChangedEventArgs> FilterConditionsChanged;
        /// <summary>
        /// Raises FilterConditionsChanged with the id of the saved or deleted filter.
        /// </summary>
        protected void OnFilterConditionsChanged(Guid id)
        {
            if (FilterConditionsChanged != null)
            {
                FilterConditionsChanged(this, new FilterConditionsChangedEventArgs(id));
            }
        }

        /// <summary>
        /// 通过包裹序列ID, 快速修改包裹重量
        /// </summary>
        /// <param name="InvoiceSeqID"></param>
        /// <param name="packageWeight"></param>
        public void UpdatePackageWeight(long InvoiceSeqID, double packageWeight)
        {
            // Writes only to the store. The package in Datas keeps its old Weight until it is
            // reloaded.
            _dal.UpdatePackageWeight(InvoiceSeqID, packageWeight);
        }

        /// <summary>
        /// 批量刷新单号
        /// </summary>
        public void RefreshPackageCode(WishInvoice[] invoices)
        {
            // Fetches fresh package codes from the member service for each package's orders and
            // stores them as ReferencenNo. PackageID becomes the highest code. The store receives
            // the new PackageID and the OrderID-to-code map. Counts are not recomputed.
            IsWaiting = true;
            Message = string.Format(WishLang.RefreshPackageCode);
            try
            {
                foreach (var item in invoices)
                {
                    var invoice = Datas.FirstOrDefaultForThread(x => x.InvoiceSeqID == item.InvoiceSeqID);
                    var packNoResults = ApiClient.GetMemberClient().RefreshPackageCode(ShopType.Wish, invoice.OrderList.Select(x => x.OrderID).ToArray());

                    foreach (var pItem in packNoResults)
                    {
                        invoice.OrderList.FirstOrDefault(x => x.OrderID == pItem.OrderId).ReferencenNo = Convert.ToInt64(pItem.PackageCode);
                    }
                    // Codes 5, 9 and 7 give PackageID "9". Orders missing from the service
                    // response keep their old code in this comparison.
                    invoice.PackageID = invoice.OrderList.Max(x => x.ReferencenNo).ToString();
                    // ToDictionary throws when two orders in one package share an OrderID.
                    Dictionary<string, long> changPackageCode = invoice.OrderList.ToDictionary(x=>x.OrderID,x=>x.ReferencenNo);
                    _dal.UpdatePackageCode(invoice.InvoiceSeqID, invoice.PackageID, changPackageCode);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Event data holding the new and the previous value of a changed property, used for
        /// SelectedDisplayGroupChanged.
        /// </summary>
        public class ChangedEventArgs<T> : EventArgs
        {
            public T NewValue { get; private set; }

            public T OldValue { get; private set; }

            public ChangedEventArgs(T newValue, T oldValue)
            {
                NewValue = newValue;
                OldValue = oldValue;
            }
        }

    }
}
