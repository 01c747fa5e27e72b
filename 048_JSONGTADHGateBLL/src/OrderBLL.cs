/*
 * Keeps one business object per DHgate shop. It holds that shop's invoices in memory and keeps
 * them in step with the order DAL, the DHgate APIs, the inventory service and carrier services.
 * Invoices come from BeginInitialize and are installed by EndInitialize. Only after that do
 * Download and MergerAll act. Most edits write through _dal first, then change the in-memory
 * entity, then marshal any collection change onto the UI synchronization context through the
 * ForMemory helpers, and finally call ReCount to refresh group statistics. IsWaiting and Message
 * report progress to the UI through property change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using JSON.GTA.API;
using JSON.GTA.API.Contract;

using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.DHGate.DAL;
using JSON.GTA.DHGate.IDAL;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using static JSON.GTA.Entity.DeclareSetterInfo;
using JSON.GTA.Exceptions;
using JSON.GTA.Logistics;
using JSON.GTA.Security;
using JSON.GTA.Utilities;

using JSON.Libraries.ExcelTemplate;

namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// CurrentShop and OnPropertyChanged, used throughout, are inherited from BaseBLL. Instances
    /// are obtained only through CreateInstance, because the constructor is private.
    /// </summary>
    public class OrderBLL : BaseBLL
    {
        /// <summary>
        /// Cache of one OrderBLL per ShopId. CreateInstance fills it lazily, and nothing in this
        /// class ever removes an entry.
        /// </summary>
        private static readonly Dictionary<long, OrderBLL> _instances = new Dictionary<long, OrderBLL>();

        /// <summary>
        /// Local workflow stages, listed from Other through Finish. UpdateInvoiceOrder compares
        /// statuses with "&lt;", so it is the enum's numeric order, not the order of this array,
        /// that decides which way a status can move.
        /// </summary>
        public static readonly DHOrderLocalStatus[] LocalStatuses = new DHOrderLocalStatus[]
        {
            DHOrderLocalStatus.Other,
            DHOrderLocalStatus.WaitSend,
            DHOrderLocalStatus.PackDelivery,
            DHOrderLocalStatus.SendOff,
            DHOrderLocalStatus.Finish
        };

        /// <summary>
        /// Matches either exactly 10 digits or 13 to 14 digits, each optionally followed by a "1"
        /// and two more digits. For example, "1234567890" and "1234567890105" match, while an
        /// 11-digit string such as "12345678901" does not.
        /// </summary>
        private static readonly Regex packageCodeRegex = new Regex("^\\d{10}(1\\d{2})?$|^\\d{13,14}(1\\d{2})?$");

        /// <summary>
        /// Every API client and the DAL are bound to the shop given to the constructor. An instance
        /// therefore never talks to another shop's data.
        /// </summary>
        private readonly API.ProductAPI _productAPI;
        private readonly API.OrderAPI _api;
        private readonly API.LogisticsAPI _logisticsAPI;
        private readonly IOrderDAL _dal;
        /// <summary>
        /// Set only by EndInitialize. GetIsInitialized (used by Download) and MergerAll check it
        /// before touching Datas.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Static, and overwritten by each constructor call, so it holds the shop of the most
        /// recently created instance. The static members VerifyForPackageCode, SelectPackage and
        /// UpdateParce read it, and so does createLogisticsOrders through the declare setter.
        /// </summary>
        public static OnlineShop ParcelProperty;

        private ObservableCollection<DHInvoice> _datas;
        private DHOrderGroup _selectedDisplayGroup;
        private string _message;
        private bool _isWaiting;
        private ReportTemplatesBLL _reportTemplatesBLL;
        private ObservableCollection<ExcelTemplateInfo> _exportSheet;
        private ObservableCollection<ExcelTemplateInfo> _wornexportSheet;
        /// <summary>
        /// Product details cached by GetProduct per product id. Entries are added but never expire
        /// or get removed.
        /// </summary>
        private Dictionary<long, DHProduct> _productList = new Dictionary<long, DHProduct>();

        /// <summary>
        /// Private so that callers go through CreateInstance and get the shared per-shop instance.
        /// </summary>
        private OrderBLL(OnlineShop currentShop)
            : base(currentShop)
        {
            _productAPI = new API.ProductAPI(CurrentShop);
            _api = new API.OrderAPI(CurrentShop);
            _logisticsAPI = new API.LogisticsAPI(CurrentShop);
            _dal = DAL.DALFactory.CreateOrderDAL((ONLINE_SHOP)CurrentShop);

            // The groups are created before SelectedDisplayGroup is assigned, because the first
            // group flagged IsException is picked from them. Assigning through the property raises
            // ReFilter, but no handler can be attached yet at this point.
            DisplayGroups = DHOrderGroup.CreateInstances();
            SelectedDisplayGroup = DisplayGroups.FirstOrDefault(g => g.IsException);
            SearchInfo = new DHOrderSearchInfo();

            _isInitialized = false;
            // Runs only when CreateInstance creates a new instance. Fetching a cached instance
            // later does not reset ParcelProperty.
            ParcelProperty = currentShop;
        }
        /// <summary>
        /// 预报采购
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        public OperateResult ForecastDelivery(DHInvoice[] invoice)
        {
          // Passes isPre = true. Every package and package line sent to inventory is then flagged
          // IsPre, and the failure and success marks come from the pre-variant SeqIds 107 and 105
          // instead of 106 and 104.
          var result=  Delivery(invoice, "预报采购", true);
            return result;
        }
        public OperateResult Delivery(DHInvoice[] invoiceList)
        {
            // Normal outbound delivery, with isPre false, so failures get the mark with SeqId 106
            // and fully delivered invoices get SeqId 104.
            return Delivery(invoiceList, "出库");
        }
        /// <summary>
        /// Sends every package of every given invoice to the inventory service as a ShipModel and
        /// counts results per package, not per invoice. A null or empty array throws
        /// ArgumentNullException. Invoices whose ContainPackages is null are skipped without being
        /// counted. A failure on one package does not stop the loop: it is recorded on the package
        /// and the invoice is marked, and processing moves to the next package.
        /// </summary>
        public OperateResult Delivery(DHInvoice[] invoiceList, string message, bool isPre = false)
        {
            if (invoiceList == null || invoiceList.Length == 0)
                throw new ArgumentNullException("invoiceList");
            List<DHInvoice> invoices = new List<DHInvoice>();
            int successCount = 0;
            int failureCount = 0;
            // A single inventory client is fetched once and reused for every package in this call.
            InventoryClient inventoryClient = ApiClient.GetInventoryClient();
            for (int i = 0; i < invoiceList.Length; i++)
            {
                Message = string.Format("正在将选中订单" + message + "（扣库存）……({0}/{1})", i + 1, invoiceList.Length);
                if (invoiceList[i].ContainPackages != null)
                {
                    List<Order> newOrders = new List<Order>();
                    // With more than one contained order, each is converted; otherwise only
                    // ContainOrders[0] is converted. Either way newOrders holds the inventory view
                    // of the invoice's orders.
                    if (invoiceList[i].ContainOrders.Count() > 1)
                    {
                        foreach (var item in invoiceList[i].ContainOrders)
                        {
                            newOrders.Add(GetDeliveryOrder(item));
                        }
                    }
                    else
                        newOrders.Add(GetDeliveryOrder(invoiceList[i].ContainOrders[0]));
                    // Running totals per product OnlineId across all orders of the invoice, used
                    // to share amounts out over packages. For example, two orders each holding
                    // product 555 with quantity 2 and total 10 give one entry with quantity 4 and
                    // total 20. The keys match the lookups below because GetDeliveryOrder sets
                    // OnlineId to ProductId.ToString().
                    Dictionary<string, OrderProduct> orderProductMill = new Dictionary<string, OrderProduct>();
                    foreach (var item in newOrders)
                    {
                        foreach (var p in item.Products)
                        {
                            // Products without an OnlineId never enter the totals, so package
                            // lines for them get no apportioned amounts.
                            if (string.IsNullOrWhiteSpace(p.OnlineId))
                                continue;
                            if (orderProductMill.Keys.Contains(p.OnlineId))
                            {
                                orderProductMill[p.OnlineId].TotalPrice += p.TotalPrice;
                                orderProductMill[p.OnlineId].SellerLogisticsCost += p.SellerLogisticsCost;
                                orderProductMill[p.OnlineId].Quantity += p.Quantity;
                                continue;
                            }
                            orderProductMill.Add(p.OnlineId, new OrderProduct()
                            { TotalPrice = p.TotalPrice, SellerLogisticsCost = p.SellerLogisticsCost, Quantity = p.Quantity });
                        }
                    }
                    // Counts this invoice's packages accepted by inventory in this call; the
                    // invoice-level success mark depends on it.
                    int InvoicePackages = 0;
                    foreach (var item in invoiceList[i].ContainPackages)
                    {
                        ShipModel model = new ShipModel();
                        model.Package = new Package()
                        {
                            LogisticsNo = item.TrackingNumber,
                            LogisticsChannel = item.ShippingType,
                            IsPre = isPre,
                        };
                        // Weight is sent only when a positive gross weight is known; otherwise the
                        // package's default is left as is.
                        if (item.GrossWeight > 0)
                            model.Package.Weight = (decimal)item.GrossWeight;
                        model.Package.PackageNo = item.PackageId.ToString();
                        if (item.ContainProducts != null)
                        {
                            List<PackageDetail> packageProducts = new List<PackageDetail>();
                            foreach (var pro in item.ContainProducts)
                            {
                                PackageDetail product = new PackageDetail();
                                product.Sku = pro.OrderProduct.SkuCode;
                                product.Quantity = pro.Quantity;
                                // Lots of zero or less is treated as a conversion ratio of 1, the
                                // same rule GetDeliveryOrder uses for order lines.
                                product.ConversionRatio = pro.OrderProduct.Lots > 0 ? (int)pro.OrderProduct.Lots : 1;
                                product.OnlineId = pro.OrderProduct.ProductId.ToString();
                                product.OrderNumber = pro.OrderProduct.OwnerOrder.OrderId.ToString();
                                product.IsPre = isPre;
                                // When the line takes all the quantity still left for the product,
                                // it takes every remaining amount. Otherwise it takes a
                                // proportional share, and that share is subtracted from the
                                // totals. Example: totals of quantity 4 and price 20; a first
                                // package line with quantity 1 gets 20/4*1 = 5, leaving quantity 3
                                // and price 15; a later line with quantity 3 then takes the whole
                                // 15, so the last line absorbs any rounding.
                                if (orderProductMill.Keys.Contains(pro.OrderProduct.ProductId.ToString()))
                                {
                                    if (orderProductMill[pro.OrderProduct.ProductId.ToString()].Quantity == pro.Quantity)
                                    {
                                        product.EscrowFee = orderProductMill[pro.OrderProduct.ProductId.ToString()].EscrowFee;
                                        product.TotalPrice = orderProductMill[pro.OrderProduct.ProductId.ToString()].TotalPrice;
                                        product.LogisticsCost = orderProductMill[pro.OrderProduct.ProductId.ToString()].SellerLogisticsCost;
                                    }
                                    else
                                    {
                                        decimal EscrowFee = orderProductMill[pro.OrderProduct.ProductId.ToString()].EscrowFee / orderProductMill[pro.OrderProduct.ProductId.ToString()].Quantity * pro.Quantity;
                                        decimal TotalPrice = orderProductMill[pro.OrderProduct.ProductId.ToString()].TotalPrice / orderProductMill[pro.OrderProduct.ProductId.ToString()].Quantity * pro.Quantity;
                                        decimal SellerLogisticsCost = orderProductMill[pro.OrderProduct.ProductId.ToString()].SellerLogisticsCost / orderProductMill[pro.OrderProduct.ProductId.ToString()].Quantity * pro.Quantity;
                                        orderProductMill[pro.OrderProduct.ProductId.ToString()].Quantity -= pro.Quantity;
                                        orderProductMill[pro.OrderProduct.ProductId.ToString()].EscrowFee -= EscrowFee;
                                        orderProductMill[pro.OrderProduct.ProductId.ToString()].TotalPrice -= TotalPrice;
                                        orderProductMill[pro.OrderProduct.ProductId.ToString()].SellerLogisticsCost -= SellerLogisticsCost;
                                        product.EscrowFee = EscrowFee;
                                        product.TotalPrice = TotalPrice;
                                        product.LogisticsCost = SellerLogisticsCost;
                                    }
                                }
                                product.UnitPrice = (decimal)pro.OrderProduct.TargetPrice;
                                packageProducts.Add(product);
                            }
                            model.Package.PackageDetails = packageProducts.ToArray();
                        }
                        // Every package's model carries the same array of all the invoice's
                        // orders, not just the orders its lines belong to.
                        model.Package.EShopId = CurrentShop.ShopId;
                        model.ShipOrders = newOrders.ToArray();
                        try
                        {
                            // A false result is turned into an exception, so a refusal and a
                            // thrown error go through the same failure path below.
                            if (inventoryClient.Delivery(model, false) == true)
                            {
                                // DeliveryCount is persisted first and then mirrored in memory,
                                // and any earlier error text is cleared on success.
                                int deliveryCount = item.DeliveryCount + 1;
                                _dal.UpdatePackageDeliveryCount(item.PackageId, deliveryCount, string.Empty);
                                item.DeliveryCount = deliveryCount;
                                item.ErrorMessage = string.Empty;
                                successCount++;
                                InvoicePackages++;
                            }
                            else
                                throw new Exception(message + "（扣库存）时出现未知错误。");
                        }
                        catch (Exception ex)
                        {
                            // On failure the invoice gets the mark with SeqId 107 (pre) or 106
                            // (normal), if that mark exists. The error is stored with the
                            // operation name in brackets, and the unchanged DeliveryCount is
                            // written back along with the message. AddMarks also sets IsWaiting to
                            // false, which clears Message, and calls ReCount.
                            failureCount++;

                            if (isPre == true)
                            {
                                MemberMark dhMark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 107);
                                if (dhMark != null)
                                    AddMarks(new DHInvoice[] { invoiceList[i] }, new MarkCollection(dhMark));
                            }
                            else
                            {
                                MemberMark dhMark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 106);
                                if (dhMark != null)
                                    AddMarks(new DHInvoice[] { invoiceList[i] }, new MarkCollection(dhMark));
                            }
                            item.ErrorMessage = "[" + message + "] " + ex.Message;
                            _dal.UpdatePackageDeliveryCount(item.PackageId, item.DeliveryCount, item.ErrorMessage);
                        }
                    }

                    // An invoice counts as delivered only when every one of its packages succeeded
                    // in this call. With three packages of which two succeed, it gets the failure
                    // mark but not the success mark.
                    if (invoiceList[i].ContainPackages.Count() == InvoicePackages)
                        invoices.Add(invoiceList[i]);
                }
            }
            // Invoices delivered in full get the mark with SeqId 105 (pre) or 104 (normal) in one
            // AddMarks call. Nothing is marked if that mark is missing from MarkBLL.
            if (invoices.Count > 0)
            {
                MemberMark mark;
                if (isPre == true)
                {
                    mark = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == 105);
                }
                else
                {
                    mark = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == 104);
                }
                if (mark != null)
                {
                    AddMarks(invoices.ToArray(), new MarkCollection(mark));
                }
            }

            // Both counts are package counts summed over all invoices.
            return new OperateResult(successCount, failureCount);
        }

        /// <summary>
        /// Converts a DHgate order into the inventory service's Order. Money amounts are multiplied
        /// by the current USD rate from RateHelper, and the receiver's country is resolved to a
        /// country code through CountryBLL.
        /// </summary>
        private Order GetDeliveryOrder(DHOrder order)
        {
            decimal rate = RateHelper.Current.GetRate("USD").Value;
            var newOrder = new Order();
            newOrder.OrderNumber = order.OrderId.ToString();
            newOrder.BuyerLogisticsCosts = (decimal)order.Shipcost * rate;
            newOrder.EShopId = int.Parse(CurrentShop.ShopId.ToString());
            newOrder.TotalPrice = (decimal)order.TotalPrice * rate;
            if (order.ContainProducts != null)
            {
                // price starts as the converted order total. Lines without a SKU take TargetPrice
                // * Quantity * rate and subtract it, so price ends as the amount left for the SKU
                // lines.
                decimal price = newOrder.TotalPrice;
                List<OrderProduct> products = new List<OrderProduct>();

                foreach (var i in order.ContainProducts)
                {
                    var p = new OrderProduct();
                    p.OnlineId = i.ProductId.ToString();
                    p.Sku = i.SkuCode;
                    p.Quantity = i.Quantity;
                    p.ConversionRatio = i.Lots > 0 ? (int)i.Lots : 1;
                    p.UnitPrice = (decimal)i.TargetPrice * rate;
                    if (string.IsNullOrWhiteSpace(i.SkuCode))
                    {
                        p.TotalPrice = (decimal)i.TargetPrice * (decimal)i.Quantity * rate;
                        price -= p.TotalPrice;
                    }
                    p.SellerLogisticsCost = 0;
                    products.Add(p);
                }
                // Shares the remaining price out over SKU lines by their unit price times
                // quantity, rounded to 4 places with midpoint away from zero. The last SKU line
                // takes price minus the sum of the others, so the lines add up exactly. Example
                // with no blank-SKU lines and a total of 100: line A (30 x 1) gets 0.3 * 100 = 30,
                // and the last line B gets 100 - 30 = 70.
                var newproducts = products.Where(p => !string.IsNullOrWhiteSpace(p.Sku)).ToList();
                decimal totakey = 0;
                foreach (var p in newproducts)
                {
                    // The last line is found by reference, comparing with the final element of
                    // newproducts.
                    if (p == newproducts[newproducts.Count - 1])
                    {
                        p.TotalPrice = price - totakey;
                        continue;
                    }
                    decimal m = p.UnitPrice * (decimal)p.Quantity / price;
                    p.TotalPrice = Math.Round(m * newOrder.TotalPrice, 4, MidpointRounding.AwayFromZero);
                    totakey += p.TotalPrice;
                }
                // Products holds both kinds of line: blank-SKU lines with their direct price and
                // SKU lines with their share.
                newOrder.Products = products.ToArray();
            }
            Customer customer = new Customer();
            customer.EShopType = ShopType.DhGate.ToString();
            customer.CustomerName = order.Receiver.Name;
            customer.Phone = order.Receiver.Tel;
            customer.Email = order.Receiver.Email;
            // The same country code goes on both the customer and the order.
            var country = CountryBLL.Instance[order.Receiver.Country];
            customer.CountryCode = country.CountryCode;
            newOrder.CountryCode = country.CountryCode;
            newOrder.Customer = customer;
            return newOrder;
        }

        /// <summary>
        /// Replacing the collection raises a change notification and recounts the groups. Changes
        /// to its contents go through the ForMemory helpers instead.
        /// </summary>
        public ObservableCollection<DHInvoice> Datas
        {
            get { return _datas; }
            private set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                    ReCount();
                }
            }
        }

        /// <summary>
        /// Recomputes group statistics from a snapshot array of Datas. Nothing happens until both
        /// Datas and DisplayGroups exist.
        /// </summary>
        private void ReCount()
        {
            if (Datas != null && DisplayGroups != null)
                DHOrderGroup.Statistics(DisplayGroups, Datas.ToArray());
        }

        public DHOrderGroup[] DisplayGroups { get; private set; }

        /// <summary>
        /// Changing the group raises ReFilter so that views re-run Filter over Datas.
        /// </summary>
        public DHOrderGroup SelectedDisplayGroup
        {
            get { return _selectedDisplayGroup; }
            set
            {
                if (_selectedDisplayGroup != value)
                {
                    _selectedDisplayGroup = value;
                    OnPropertyChanged("SelectedDisplayGroup");
                    OnReFilter();
                }
            }
        }

        public event EventHandler ReFilter;

        /// <summary>
        /// Raised only when SelectedDisplayGroup actually changes.
        /// </summary>
        protected void OnReFilter()
        {
            if (ReFilter != null)
                ReFilter(this, EventArgs.Empty);
        }

        public DHOrderSearchInfo SearchInfo { get; private set; }

        /// <summary>
        /// Progress or status text for the UI. The notification fires only when the text actually
        /// changes.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public void SetMessage(string message)
        {
            Message = message;
        }

        /// <summary>
        /// Any change of IsWaiting clears Message. Callers must therefore set IsWaiting to true
        /// before writing the first progress message, and the final IsWaiting = false also wipes
        /// the last message.
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    Message = string.Empty;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// Set by BeginInitialize to the DhGate "Orders" report templates.
        /// </summary>
        public ReportTemplatesBLL ReportTemplatesBLL
        {
            get { return _reportTemplatesBLL; }
            private set
            {
                if (_reportTemplatesBLL != value)
                {
                    _reportTemplatesBLL = value;
                    OnPropertyChanged("ReportTemplatesBLL");
                }
            }
        }

        public static object SelectParcelDAL { get; private set; }

        /// <summary>
        /// Template list bound by the UI. The notification fires only when a different collection
        /// is assigned.
        /// </summary>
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
        /// Second template list, raised under the name "WornExportSheet".
        /// </summary>
        public ObservableCollection<ExcelTemplateInfo> WornExportSheet
        {
            get { return _wornexportSheet; }
            set
            {
                if (_wornexportSheet != value)
                {
                    _wornexportSheet = value;
                    OnPropertyChanged("WornExportSheet");
                }
            }
        }

        /// <summary>
        /// Loads the stored invoices and returns them without touching Datas, so it can run away
        /// from the UI thread. EndInitialize must then install the result. IsWaiting is reset even
        /// when the DAL throws, and the exception still reaches the caller.
        /// </summary>
        public DHInvoice[] BeginInitialize()
        {
            try
            {
                IsWaiting = true;
                Message = Lang.InitializingMessage;
                // Templates are resolved before the invoices are loaded, so the report list is
                // ready once initialization completes.
                ReportTemplatesBLL = ReportTemplatesBLL.EnsureInstance(ShopType.DhGate, "Orders");
                return _dal.GetInvoices();
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// A null result installs an empty collection, so Datas is never null after this call.
        /// Setting _isInitialized last lets Download and MergerAll proceed.
        /// </summary>
        public void EndInitialize(DHInvoice[] datas)
        {
            if (datas != null)
                Datas = new ObservableCollection<DHInvoice>(datas);
            else
                Datas = new ObservableCollection<DHInvoice>();
            _isInitialized = true;
        }

        /// <summary>
        /// Returns true or throws InitializingFailedException; it never returns false.
        /// </summary>
        private bool GetIsInitialized()
        {
            if (_isInitialized)
                return true;
            throw new InitializingFailedException();
        }

        /// <summary>
        /// Searches every invoice's packages on the UI synchronization context, so Datas is read on
        /// the thread that owns it. Returns the first package with the id, or null.
        /// </summary>
        public DHPackage FindPackageForMemory(long packageId)
        {
            return SynchronizationContextExt.Send(AppContext.asyncOperation.SynchronizationContext, new Func<long, DHPackage>(id =>
            {
                foreach (var invoice in Datas)
                {
                    foreach (var package in invoice.ContainPackages)
                    {
                        if (package.PackageId == packageId)
                            return package;
                    }
                }
                return null;
            }), packageId);
        }

        /// <summary>
        /// First invoice that contains an order with the given id, found through the thread-aware
        /// helper. Null means the order is not loaded yet.
        /// </summary>
        private DHInvoice FindForMemory(long orderId)
        {
            return ObservableCollectionExt.FirstOrDefaultForThread(Datas, new Func<DHInvoice, bool>(i => i.ContainOrders.Contains(o => o.OrderId == orderId)));
        }

        private void AddForMemory(DHInvoice invoice)
        {
            ObservableCollectionExt.AddForThread(Datas, invoice);
        }

        /// <summary>
        /// Replaces the entry for the invoice if present, otherwise inserts it, so UI bindings see
        /// the changed entity.
        /// </summary>
        private void UpdateForMemory(DHInvoice invoice)
        {
            ObservableCollectionExt.InsertOrReplaceForThread(Datas, invoice);
        }

        /// <summary>
        /// Removes the old invoices and adds the new ones inside one Send call, so the UI never
        /// sees both sets, or neither, between the two steps.
        /// </summary>
        private void UpdateForMemory(DHInvoice[] newInvoices, DHInvoice[] oldInvoices)
        {
            SynchronizationContextExt.Send(AppContext.asyncOperation.SynchronizationContext, new Action<DHInvoice[], DHInvoice[]>((add, remove) =>
            {
                foreach (var i in remove)
                    ObservableCollectionExt.RemoveForThread(Datas, i);
                foreach (var i in add)
                    ObservableCollectionExt.AddForThread(Datas, i);
            }), newInvoices, oldInvoices);
        }

        /// <summary>
        /// Removal is marshalled to the UI synchronization context like the other in-memory
        /// changes.
        /// </summary>
        private void RemoveForMemory(DHInvoice invoice)
        {
            SynchronizationContextExt.Send(AppContext.asyncOperation.SynchronizationContext, new Action<DHInvoice>(i =>
            {
                ObservableCollectionExt.RemoveForThread(Datas, i);
            }), invoice);
        }

        /// <summary>
        /// An invoice is shown only if it passes the selected group and every search criterion.
        /// Evaluation stops at the first failing test.
        /// </summary>
        public bool Filter(DHInvoice invoice)
        {
            return SelectedDisplayGroup.Filter(invoice) && FilterSearchStatus(invoice) && FilterStartDate(invoice) && FilterOrderIds(invoice) && FilterKeyword(invoice);
        }

        private bool FilterSearchStatus(DHInvoice invoice)
        {
            if (SearchInfo.Status == DHOrderSearchStatus.All)
                return true;
            return false;
        }

        /// <summary>
        /// With no keyword every invoice passes. Otherwise the keyword is matched against receiver
        /// name, receiver country, remark, any package tracking number, and any product name or
        /// SKU.
        /// </summary>
        private bool FilterKeyword(DHInvoice invoice)
        {
            return !SearchInfo.HasKeyword
                || FilterForString(invoice.Receiver.Name, SearchInfo.Keyword)
                || FilterForString(invoice.Receiver.Country, SearchInfo.Keyword)
                || FilterForString(invoice.Remark, SearchInfo.Keyword)
                || FilterPackages(invoice.ContainPackages)
                || FilterProducts(invoice.ContainProducts);
        }

        /// <summary>
        /// A null collection counts as no match.
        /// </summary>
        private bool FilterPackages(ReadOnlyCollection<DHPackage> containPackages)
        {
            if (containPackages != null)
            {
                foreach (var package in containPackages)
                {
                    if (FilterForString(package.TrackingNumber, SearchInfo.Keyword))
                        return true;
                }
            }
            return false;
        }

        private bool FilterProducts(ReadOnlyCollection<DHOrderProduct> containProducts)
        {
            if (containProducts != null)
            {
                foreach (var product in containProducts)
                {
                    if (FilterForString(product.ProductName, SearchInfo.Keyword) || FilterForString(product.SkuCode, SearchInfo.Keyword))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Case-insensitive substring test where a null source never matches. For example, "abc"
        /// matches "xABCy".
        /// </summary>
        private bool FilterForString(string source, string search)
        {
            return source != null && source.IndexOf(search, StringComparison.OrdinalIgnoreCase) != -1;
        }

        /// <summary>
        /// An empty id list accepts every invoice. Otherwise at least one contained order's id must
        /// be listed.
        /// </summary>
        private bool FilterOrderIds(DHInvoice invoice)
        {
            return SearchInfo.OrderIds.Length == 0 || invoice.ContainOrders.Contains(o => SearchInfo.OrderIds.Contains(o.OrderId));
        }

        /// <summary>
        /// The bounds are inclusive and either may be open. It is enough that one contained order's
        /// StartedDate falls inside them.
        /// </summary>
        private bool FilterStartDate(DHInvoice invoice)
        {
            if (SearchInfo.BeginTime.HasValue || SearchInfo.EndTime.HasValue)
            {
                return invoice.ContainOrders.Contains(o =>
                    (!SearchInfo.BeginTime.HasValue || SearchInfo.BeginTime <= o.StartedDate)
                    && (!SearchInfo.EndTime.HasValue || SearchInfo.EndTime >= o.StartedDate));
            }
            return true;
        }

        /// <summary>
        /// Fills declaration data on an order product from the inventory declare record for its
        /// SKU. Blank names fall back to the default trade name, and a missing or non-positive
        /// value or weight falls back to SupplierPrice or GrossWeight. With no record found, the
        /// product is left unchanged.
        /// </summary>
        public void SetInventoryDeclare(DHOrderProduct item)
        {
            Product2 declare = InventoryBLL.EnsureInstance().GetDeclareProduct(item.SkuCode);
            if (declare != null)
            {
                if (!string.IsNullOrWhiteSpace(declare.ENDeclareName))
                    item.DeclaredNameEn = declare.ENDeclareName;
                else
                    item.DeclaredNameEn = item.GetDefaultTradeName();
                if (!string.IsNullOrWhiteSpace(declare.CHDeclareName))
                    item.DeclaredNameCn = declare.CHDeclareName;
                else
                    item.DeclaredNameCn = item.GetDefaultTradeName();
                if (declare.DeclaredValue.HasValue && declare.DeclaredValue.Value > 0)
                    item.DeclareValue = ConvertExt.ToDouble(declare.DeclaredValue, 0d);
                else
                    item.DeclareValue = item.SupplierPrice;
                if (declare.Weight.HasValue && declare.Weight.Value > 0)
                    item.DeclareWeight = ConvertExt.ToDouble(declare.Weight, 0d);
                else
                    item.DeclareWeight = item.GrossWeight;
                item.InventoryName = declare.Name;
                item.InventoryPositions = declare.Positions;
            }
        }

        /// <summary>
        /// Pages through the DHgate order list and stores each order through downloadOrderByOrder.
        /// A failing order is collected rather than aborting the download, and the failed ids are
        /// shown together at the end. The finally block recounts and clears the waiting state.
        /// </summary>
        public void Download(DateTime? startDate, DateTime? endDate, DHOrderStatus[] statusList)
        {
            if (GetIsInitialized())
            {
                IsWaiting = true;
                try
                {
                    // pageCount starts at 1 so the first page is fetched, and is then overwritten
                    // by the API's out value, which sets how many pages the loop visits.
                    int pageCount = 1;
                    double pageProgress;
                    double progress = 0;
                    Message = string.Format(Lang.DownloadAllOrderProgress, progress);
                    List<long> failures = new List<long>();
                    for (int page = 1; page <= pageCount; page++)
                    {
                        DHOrder[] orders = _api.GetOrderList(startDate, endDate, statusList, page, out pageCount);
                        // Each page is worth 100/pageCount percent, split into one step for the
                        // fetch plus one per order. With 2 pages and 4 orders on page 1, each step
                        // is 10, so progress reaches 10 after the fetch and 50 after the four
                        // orders. Failed orders do not advance it.
                        pageProgress = 100d / pageCount;
                        progress += pageProgress / (orders.Length + 1);
                        Message = string.Format(Lang.DownloadAllOrderProgress, progress);
                        for (int i = 0; i < orders.Length; i++)
                        {
                            DHOrder order = orders[i];
                            try
                            {
                                downloadOrderByOrder(false, order);
                                progress += pageProgress / (orders.Length + 1);
                                Message = string.Format(Lang.DownloadAllOrderProgress, progress);
                            }
                            catch
                            {
                                failures.Add(order.OrderId);
                            }
                        }
                    }
                    if (failures.Count > 0)
                        UserInterfaceFactory.Message.ShowMessage(string.Format(Formats.DownloadOrderErrorMessage, failures.Count, string.Join(",", failures)));
                }
                finally
                {
                    ReCount();
                    IsWaiting = false;
                }
            }
        }

        /// <summary>
        /// For each order, fetches its detail and product lines, then files it into an invoice.
        /// When isDownloadSelect is false, the receiver's country is replaced by the CountryId
        /// looked up through CountryBLL. The merge mark with SeqId 334242 is looked up once per
        /// call.
        /// </summary>
        private void downloadOrderByOrder(bool isDownloadSelect = false, params DHOrder[] orders)
        {
            MemberMark mergeMark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 334242);
            foreach (var order in orders)
            {
                _api.GetOrderDetail2(order, isDownloadSelect);
                DHOrderProduct[] products = _api.GetOrderProduct(order);
                order.ContainProducts = new ReadOnlyCollection<DHOrderProduct>(products);
                if (!isDownloadSelect)
                    order.Receiver.Country = CountryBLL.Instance[order.Receiver.Country].CountryId;
                AddOrUpdateInvoiceOrder(order, mergeMark);
            }
        }

        /// <summary>
        /// An order not yet held in memory gets a new invoice of its own, inserted into the DAL
        /// before it is added to Datas. An order already held updates its existing invoice instead.
        /// </summary>
        private void AddOrUpdateInvoiceOrder(DHOrder item, MemberMark mark)
        {
            DHInvoice invoice = FindForMemory(item.OrderId);
            if (invoice == null)
            {
                invoice = new DHInvoice(item);
                setMergeMark(mark, invoice);
                _dal.Insert(invoice);
                AddForMemory(invoice);
                return;
            }
            setMergeMark(mark, invoice);
            UpdateInvoiceOrder(invoice, item);
        }

        /// <summary>
        /// The merge mark is removed first and added back only if some contained order has
        /// HasMerge, so it always reflects the orders' current merge flags.
        /// </summary>
        private void setMergeMark(MemberMark mark, DHInvoice invoice)
        {
            MarkCollection marks = invoice.Marks;
            MarkCollection.TryCancelMark(ref marks, mark);
            if (invoice.ContainOrders.Contains(s => s.HasMerge))
                MarkCollection.TryAddMark(ref marks, mark);
            invoice.Marks = marks;
        }

        /// <summary>
        /// Asks DHgate to undo the merge for each merged order. Only orders whose cancellation
        /// succeeded are listed and have HasMerge cleared. The mark is removed and the DAL updated
        /// only when LinqExtension.IsEmptyAndGreaterThanZero accepts the list. API exceptions
        /// propagate; otherwise the method returns true.
        /// </summary>
        public bool CancelMerge(DHInvoice[] invoices)
        {
            MemberMark mergeMark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 334242);
            foreach (var invoice in invoices)
            {
                List<long> cancelled = new List<long>();
                foreach (var order in invoice.ContainOrders)
                {
                    if (order.HasMerge && _api.CancelMerge(order.OrderId, "取消DPC合单"))
                    {
                        cancelled.Add(order.OrderId);
                        order.HasMerge = false;
                    }
                }
                if (LinqExtension.IsEmptyAndGreaterThanZero(cancelled))
                {
                    MarkCollection marks = invoice.Marks;
                    MarkCollection.TryCancelMark(ref marks, mergeMark);
                    invoice.Marks = marks;
                    invoice.UpdateTime = _dal.CancelMergeMark(invoice.SeqId, cancelled, marks);
                    UpdateForMemory(invoice);
                }
            }
            return true;
        }

        /// <summary>
        /// Copies downloaded data into the existing DHOrder object, so that packages and products
        /// pointing at it stay valid, and persists it. If all orders now map to a single local
        /// status that is later than the invoice's, the invoice moves forward and SetLocalStatus
        /// does the persisting. Otherwise the marks, or just the update time, are saved. Statuses
        /// never move backward here.
        /// </summary>
        private void UpdateInvoiceOrder(DHInvoice invoice, DHOrder order)
        {
            List<DHOrder> orders = new List<DHOrder>();
            foreach (var o in invoice.ContainOrders)
            {
                if (o.OrderId == order.OrderId)
                {
                    DHOrder.Clone(order, o);
                    _dal.UpdateOrder(invoice.SeqId, o);
                }
                orders.Add(o);
            }
            invoice.ContainOrders = new ReadOnlyCollection<DHOrder>(orders);
            var statuses = orders.Select(o => DHInvoice.GetLoaclStatus(o.Status)).Distinct().ToArray();
            // SetLocalStatus already persisted the change and updated memory, so returning early
            // avoids a second write.
            if (statuses.Length == 1 && invoice.LocalStatus < statuses[0] && SetLocalStatus(invoice, statuses[0]))
                return;
            if (invoice.Marks != null)
                invoice.UpdateTime = _dal.SetMarks(invoice.SeqId, invoice.Marks);
            else
                invoice.UpdateTime = _dal.SetInvoiceUpdateTime(invoice.SeqId);
            UpdateForMemory(invoice);
        }

        /// <summary>
        /// Re-downloads the orders of the chosen invoices one invoice at a time. Progress is
        /// (i+1)*100/count, for example 33.33, 66.67 and 100.00 for three invoices. It does not
        /// change IsWaiting. An exception stops the remaining invoices, but ReCount still runs.
        /// </summary>
        public void DownloadSelectOrder(DHInvoice[] invoices)
        {
            try
            {
                double count = invoices.Length;
                for (int i = 0; i < invoices.Length; i++)
                {
                    downloadOrderByOrder(false, invoices[i].ContainOrders.ToArray());
                    Message = string.Format("正在同步选中订单……({0:0.00}%)", (i + 1) * 100 / count);
                }
            }
            finally
            {
                ReCount();
            }
        }

        public void SetLocalStatus(DHInvoice[] invoices, DHOrderLocalStatus localStatus)
        {
            try
            {
                IsWaiting = true;
                for (int i = 0; i < invoices.Length; i++)
                {
                    // The percentage uses i before the move, so the first invoice shows 0 and the
                    // last shows less than 100.
                    Message = string.Format(Lang.MovingTheSelectedOrders, i * 100d / invoices.Length);
                    SetLocalStatus(invoices[i], localStatus);
                }
            }
            finally
            {
                ReCount();
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Writes to the DAL only when the status differs, then updates memory. The return value
        /// tells callers such as UpdateInvoiceOrder whether anything changed.
        /// </summary>
        private bool SetLocalStatus(DHInvoice invoice, DHOrderLocalStatus localStatus)
        {
            if (invoice.LocalStatus != localStatus)
            {
                invoice.UpdateTime = _dal.SetLocalStatus(invoice.SeqId, localStatus);
                invoice.LocalStatus = localStatus;
                UpdateForMemory(invoice);
                return true;
            }
            return false;
        }

        /// <summary>
        /// invoice.Remark must already hold the new text. Only the DAL is written, and UpdateTime
        /// is not refreshed.
        /// </summary>
        public void SetRemark(DHInvoice invoice)
        {
            _dal.SetRemark(invoice.SeqId, invoice.Remark);
        }

        /// <summary>
        /// Applies one mark item to each invoice as a normal or exception mark. Only invoices where
        /// TrySetMark reports a change are written back.
        /// </summary>
        public void SetMarks(DHInvoice[] invoices, MarkItem markItem, bool isException)
        {
            try
            {
                IsWaiting = true;
                for (int i = 0; i < invoices.Length; i++)
                {
                    MarkType markType = MarkType.Normal;
                    if (isException)
                        markType = MarkType.Exception;
                    Message = string.Format(Lang.DoMarkTheSelectedOrders, i * 100d / invoices.Length);
                    MarkCollection marks = invoices[i].Marks;
                    if (MarkCollection.TrySetMark(ref marks, markItem, markType))
                    {
                        invoices[i].UpdateTime = _dal.SetMarks(invoices[i].SeqId, marks);
                        invoices[i].Marks = marks;
                        UpdateForMemory(invoices[i]);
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
        /// Adds every given mark to each invoice. The marks are saved whenever the invoice ends up
        /// with any marks at all, even if none were new. It never sets IsWaiting to true, but its
        /// finally sets it to false, which also clears Message for callers such as Delivery.
        /// </summary>
        public void AddMarks(DHInvoice[] invoices, MarkCollection marks)
        {
            try
            {
                for (int i = 0; i < invoices.Length; i++)
                {
                    Message = string.Format(Lang.DoMarkTheSelectedOrders, i * 100d / invoices.Length);
                    MarkCollection invoiceMarks = invoices[i].Marks;
                    foreach (MemberMark mark in marks)
                    {
                        MarkCollection.TryAddMark(ref invoiceMarks, mark);
                    }
                    if (invoiceMarks.Count() > 0)
                    {
                        invoices[i].UpdateTime = _dal.SetMarks(invoices[i].SeqId, invoiceMarks);
                        invoices[i].Marks = invoiceMarks;
                        UpdateForMemory(invoices[i]);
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
        /// Only a different receiver is written. The new values are copied into the existing
        /// receiver object, so references to it stay valid.
        /// </summary>
        public void SetReceiver(DHInvoice invoice, DHReceiver receiver)
        {
            if (invoice.Receiver.CompareTo(receiver) != 0)
            {
                invoice.UpdateTime = _dal.SetReceiver(invoice.SeqId, receiver);
                DHReceiver.Clone(receiver, invoice.Receiver);
            }
        }

        /// <summary>
        /// Every single-field package setter rewrites the full basic record, passing the package's
        /// current values for all other fields. That is why the in-memory field is changed only
        /// after the DAL call returns.
        /// </summary>
        public void SetPackageLocalRemark(DHInvoice invoice, DHPackage package, string value)
        {
            invoice.UpdateTime = _dal.UpdatePackageBasicInfo(invoice.SeqId, package.PackageId, package.TrackingNumber, package.ShippingType, package.LogisticsCompany, package.ShippingRemark, package.GrossWeight, value, package.PostAccountId, package.PostAccountName, package.PostAccountAddress, package.ReturnPostOffice);
            package.LocalRemark = value;
        }

        /// <summary>
        /// Same full-record write as the other package setters, changing only GrossWeight; null is
        /// passed through as is.
        /// </summary>
        public void SetPackageGrossWeight(DHInvoice invoice, DHPackage package, double? value)
        {
            invoice.UpdateTime = _dal.UpdatePackageBasicInfo(invoice.SeqId, package.PackageId, package.TrackingNumber, package.ShippingType, package.LogisticsCompany, package.ShippingRemark, value, package.LocalRemark, package.PostAccountId, package.PostAccountName, package.PostAccountAddress, package.ReturnPostOffice);
            package.GrossWeight = value;
        }

        /// <summary>
        /// Same full-record write, changing only ShippingRemark.
        /// </summary>
        public void SetPackageShippingRemark(DHInvoice invoice, DHPackage package, string value)
        {
            invoice.UpdateTime = _dal.UpdatePackageBasicInfo(invoice.SeqId, package.PackageId, package.TrackingNumber, package.ShippingType, package.LogisticsCompany, value, package.GrossWeight, package.LocalRemark, package.PostAccountId, package.PostAccountName, package.PostAccountAddress, package.ReturnPostOffice);
            package.ShippingRemark = value;
        }

        /// <summary>
        /// Same full-record write, changing only ShippingType.
        /// </summary>
        public void SetPackageShippingType(DHInvoice invoice, DHPackage package, string value)
        {
            invoice.UpdateTime = _dal.UpdatePackageBasicInfo(invoice.SeqId, package.PackageId, package.TrackingNumber, value, package.LogisticsCompany, package.ShippingRemark, package.GrossWeight, package.LocalRemark, package.PostAccountId, package.PostAccountName, package.PostAccountAddress, package.ReturnPostOffice);
            package.ShippingType = value;
        }

        /// <summary>
        /// Same full-record write, changing only TrackingNumber.
        /// </summary>
        public void SetPackageTrackingNumber(DHInvoice invoice, DHPackage package, string value)
        {
            invoice.UpdateTime = _dal.UpdatePackageBasicInfo(invoice.SeqId, package.PackageId, value, package.ShippingType, package.LogisticsCompany, package.ShippingRemark, package.GrossWeight, package.LocalRemark, package.PostAccountId, package.PostAccountName, package.PostAccountAddress, package.ReturnPostOffice);
            package.TrackingNumber = value;
        }

        /// <summary>
        /// Writes all basic package fields at once and stamps the owning invoice's update time. The
        /// logistics helpers use it to apply carrier results.
        /// </summary>
        public void SetPackage(DHPackage package, string trackingNumber, string shippingType, string logisitcsCompany, string shippingRemark, double? grossWeight, string localRemark, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice)
        {
            package.OwnerInvoice.UpdateTime = _dal.UpdatePackageBasicInfo(package.OwnerInvoice.SeqId, package.PackageId, trackingNumber, shippingType, logisitcsCompany, shippingRemark, grossWeight, localRemark, postAccountId, postAccountName, postAccountAddress, returnPostOffice);
            package.TrackingNumber = trackingNumber;
            package.ShippingType = shippingType;
            package.LogisticsCompany = logisitcsCompany;
            package.ShippingRemark = shippingRemark;
            package.GrossWeight = grossWeight;
            package.LocalRemark = localRemark;
            package.PostAccountId = postAccountId;
            package.PostAccountName = postAccountName;
            package.PostAccountAddress = postAccountAddress;
            package.ReturnPostOffice = returnPostOffice;
        }

        /// <summary>
        /// Deletes invoices one at a time from the DAL and then from memory. If one fails, the
        /// earlier ones stay deleted and ReCount is skipped, but IsWaiting is still reset.
        /// </summary>
        public void Delete(DHInvoice[] invoices)
        {
            try
            {
                IsWaiting = true;
                for (int i = 0; i < invoices.Length; i++)
                {
                    Message = string.Format(Lang.DeletingOrdersFromat, (decimal)i * 100 / invoices.Length);
                    _dal.Delete(invoices[i]);
                    RemoveForMemory(invoices[i]);
                }
                ReCount();
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Reloads the shop's unit list, with the waiting flag shown for the duration.
        /// </summary>
        public void RefreshMeasures()
        {
            IsWaiting = true;
            Message = Lang.UpdatingUnitList;
            try
            {
                MeasureBLL.Instance.Refresh(CurrentShop);
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Reloads the shop's country list, which GetDeliveryOrder and downloadOrderByOrder use for
        /// lookups.
        /// </summary>
        public void RefreshCountrys()
        {
            IsWaiting = true;
            Message = Lang.UpdatingCountryList;
            try
            {
                CountryBLL.Instance.Refresh(CurrentShop);
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Reloads the shop's shipping types, the list the logistics mapping dialogs offer.
        /// </summary>
        public void RefreshShippingTypes()
        {
            IsWaiting = true;
            Message = Lang.UpdatingShippingTypeList;
            try
            {
                ShippingTypeBLL.Instance.Refresh(CurrentShop);
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Merges waiting, non-exception invoices that share a receiver. Unless isIgnoreMerged is
        /// true, only single-order invoices take part. It does nothing if initialization has not
        /// finished.
        /// </summary>
        public void MergerAll(bool isIgnoreMerged)
        {
            if (_isInitialized)
            {
                try
                {
                    IsWaiting = true;
                    Message = Lang.MergingOrders + string.Format(Formats.Progress, 0);
                    List<DHInvoice> invoices = new List<DHInvoice>(Datas.Where(i => i.LocalStatus == DHOrderLocalStatus.WaitSend && !i.IsException && (isIgnoreMerged || i.ContainOrders.Count == 1)));
                    List<int> indexes = new List<int>();
                    // Greedy grouping: each round takes the first remaining invoice and all others
                    // with an equal receiver, merges them when there are at least two, and drops
                    // them from the list. Indexes are removed from highest to lowest so earlier
                    // ones stay valid. Example: [A(r1), B(r2), C(r1)] merges A and C, leaving [B],
                    // which is dropped alone.
                    while (invoices.Count > 0)
                    {
                        indexes.Clear();
                        indexes.Add(0);
                        for (int i = 1; i < invoices.Count; i++)
                        {
                            if (invoices[i].Receiver.CompareTo(invoices[0].Receiver) == 0)
                                indexes.Add(i);
                        }
                        if (indexes.Count >= 2)
                        {
                            DHInvoice[] mergeInvoices = new DHInvoice[indexes.Count];
                            for (int i = 0; i < indexes.Count; i++)
                            {
                                mergeInvoices[i] = invoices[indexes[i]];
                            }
                            Merger(mergeInvoices);
                            for (int i = indexes.Count - 1; i >= 0; i--)
                            {
                                invoices.RemoveAt(indexes[i]);
                            }
                        }
                        else
                            invoices.RemoveAt(indexes[0]);
                    }
                    ReCount();
                }
                finally
                {
                    IsWaiting = false;
                }
            }
        }

        /// <summary>
        /// Merges exactly the chosen invoices. Merger throws NORSALIOException for fewer than two
        /// invoices or a receiver mismatch.
        /// </summary>
        public void MergerSelect(DHInvoice[] invoices)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.MergingOrders + string.Format(Formats.Progress, 0);
                Merger(invoices);
                ReCount();
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Maps the distinct shipping names of the online orders to DHgate shipping types through
        /// the mapping dialog. It then sets each package with the mapped type, the literal "线上发货"
        /// as logistics company, and the sum of the product weights as gross weight.
        /// Delivery(DHPackage[]) checks that same literal before cancelling merges.
        /// </summary>
        public void OnlineUpdateParce(IEnumerable<DHOnlineOrder> enumerable)
        {
            var mapping = mappingLogisitcs(enumerable.Select(o => o.DHPackage.ShippingType).Distinct().ToArray(), ShippingTypeBLL.Instance.Datas);
            foreach (var item in enumerable)
            {
                string shippingType = mapping[item.DHPackage.ShippingType].ShippingTypeId;
                SetPackage(item.DHPackage, item.DHPackage.TrackingNumber, shippingType, "线上发货", item.DHPackage.ShippingRemark, item.Product.Sum(o => o.Weight), item.DHPackage.LocalRemark, item.DHPackage.PostAccountId, item.DHPackage.PostAccountName, item.DHPackage.PostAccountAddress, item.DHPackage.ReturnPostOffice);
            }
        }

        /// <summary>
        /// Builds one invoice that holds all orders of the source invoices, with the first
        /// invoice's receiver and local status. It gets a single new package whose id is the
        /// smallest order id and which holds one line per order product. Tracking and other package
        /// data of the sources are not copied. The DAL swaps old for new in one call before memory
        /// is updated.
        /// </summary>
        private void Merger(DHInvoice[] sourceInvoices)
        {
            if (IsCanMerger(sourceInvoices))
            {
                DHInvoice invoice = new DHInvoice(sourceInvoices[0].Receiver, sourceInvoices[0].LocalStatus);
                List<DHOrder> orders = new List<DHOrder>();
                foreach (var source in sourceInvoices)
                {
                    orders.AddRange(source.ContainOrders);
                }
                DHPackage package = new DHPackage(orders.Min(o => o.OrderId), invoice);
                invoice.ContainOrders = new ReadOnlyCollection<DHOrder>(orders);
                invoice.ContainPackages = new ReadOnlyCollection<DHPackage>(new DHPackage[] { package });
                List<DHPackageProduct> products = new List<DHPackageProduct>();
                foreach (var order in orders)
                {
                    foreach (var product in order.ContainProducts)
                    {
                        products.Add(new DHPackageProduct(package, product));
                    }
                }
                package.ContainProducts = new ReadOnlyCollection<DHPackageProduct>(products);
                DHInvoice[] newInvoices = new DHInvoice[] { invoice };
                _dal.SaveInvoices(newInvoices, sourceInvoices);
                UpdateForMemory(newInvoices, sourceInvoices);
            }
        }

        /// <summary>
        /// Requests printable label URLs for the packages' tracking numbers in batches of 20; 45
        /// numbers make three calls of 20, 20 and 5. A response without "status" throws with its
        /// top-level code and message. A status with a blank code or message throws as an unknown
        /// error. URLs are collected only when the message equals "OK", ignoring case.
        /// </summary>
        public List<string> GetOnlinePrintLabels(string arg1, List<DHPackage> arg2)
        {
            List<string> urls = new List<string>();
            if (arg2 != null && arg2.Any())
            {
                var trackingNumbers = arg2.Select(s => s.TrackingNumber);
                int index = 0;
                int page = 0;
                while (index < trackingNumbers.Count())
                {
                    var batch = trackingNumbers.Skip(20 * page).Take(20).ToList();
                    var request = new { type = "2", trackingNumbers = batch };
                    JObject response = _logisticsAPI.SelectOrderLabel(JsonConvert.SerializeObject(request));
                    string code = string.Empty;
                    string message = string.Empty;
                    JToken status = response["status"];
                    if (status != null)
                    {
                        // The first sub-error, when present, takes precedence over the top-level
                        // status code and message.
                        JArray subErrors = status.Value<JArray>("subErrors");
                        if (subErrors != null && subErrors.Count > 0)
                        {
                            code = subErrors[0].Value<string>("code");
                            message = subErrors[0].Value<string>("message");
                        }
                        else
                        {
                            code = status.Value<string>("code");
                            message = status.Value<string>("message");
                        }
                        if (string.IsNullOrWhiteSpace(code) || string.IsNullOrWhiteSpace(message))
                        {
                            code = "-1";
                            message = Lang.ApiUnknownExceptionMessage;
                            throw new Exception(code + ":" + message);
                        }
                        if (string.Compare("OK", message, true) == 0)
                        {
                            JObject data = response.Value<JObject>("data");
                            if (data != null)
                            {
                                JArray labelUrls = data.Value<JArray>("urls");
                                for (int i = 0; i < labelUrls.Count; i++)
                                {
                                    if (!string.IsNullOrWhiteSpace(labelUrls[i].ToString()))
                                    {
                                        JValue url = labelUrls[i].Value<JValue>();
                                        urls.Add(url != null ? url.ToString() : null);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        code = response.Value<string>("code");
                        message = response.Value<string>("message");
                        throw new Exception(code + ":" + message);
                    }
                    page++;
                    index += 20;
                }
            }
            return urls;
        }

        /// <summary>
        /// Needs at least two invoices, otherwise it throws. Each later invoice is compared with
        /// the first, and the receiver-mismatch error is raised only when the two also share the
        /// same LocalStatus. It never returns false.
        /// </summary>
        private bool IsCanMerger(DHInvoice[] sourceInvoices)
        {
            if (sourceInvoices != null && sourceInvoices.Length >= 2)
            {
                for (int i = 1; i < sourceInvoices.Length; i++)
                {
                    if (sourceInvoices[0].LocalStatus == sourceInvoices[i].LocalStatus && sourceInvoices[0].Receiver.CompareTo(sourceInvoices[i].Receiver) != 0)
                        throw new NORSALIOException(Lang.OrdersCanOnlyMergeTheSameRecipient);
                }
                return true;
            }
            throw new NORSALIOException(Lang.OnlyTwoMoreOrdersToMerge);
        }

        /// <summary>
        /// Checks every invoice before splitting any, so one invoice with a single order aborts the
        /// whole call with nothing changed.
        /// </summary>
        public void Split(DHInvoice[] sourceInvoices)
        {
            if (sourceInvoices != null && sourceInvoices.Length != 0)
            {
                foreach (var invoice in sourceInvoices)
                {
                    if (invoice.ContainOrders.Count < 2)
                        throw new NORSALIOException(Lang.OnlyMergedToSplitOrders);
                }
                foreach (var invoice in sourceInvoices)
                {
                    Split(invoice);
                }
                ReCount();
            }
        }

        /// <summary>
        /// Replaces one invoice with one new invoice per contained order, each keeping the receiver
        /// and local status. The DAL swap happens before the in-memory swap.
        /// </summary>
        private void Split(DHInvoice invoice)
        {
            if (invoice == null)
                throw new ArgumentNullException("invoice");
            if (invoice.ContainOrders.Count < 2)
                throw new NORSALIOException(Lang.OnlyMergedToSplitOrders);
            DHInvoice[] newInvoices = new DHInvoice[invoice.ContainOrders.Count];
            for (int i = 0; i < newInvoices.Length; i++)
            {
                newInvoices[i] = new DHInvoice(invoice.ContainOrders[i], invoice.Receiver, invoice.LocalStatus);
            }
            DHInvoice[] oldInvoices = new DHInvoice[] { invoice };
            _dal.SaveInvoices(newInvoices, oldInvoices);
            UpdateForMemory(newInvoices, oldInvoices);
        }

        /// <summary>
        /// Persists the package change first, then rebuilds the invoice's package list by removing
        /// the old packages (by reference) and appending the new ones.
        /// </summary>
        private void UpdatePackages(DHInvoice invoice, DHPackage[] addPackages, DHPackage[] removePackages)
        {
            invoice.UpdateTime = _dal.SavePackages(invoice.SeqId, addPackages, removePackages);
            List<DHPackage> packages = new List<DHPackage>();
            packages.AddRange(invoice.ContainPackages);
            foreach (var package in removePackages)
            {
                packages.Remove(package);
            }
            packages.AddRange(addPackages);
            invoice.ContainPackages = new ReadOnlyCollection<DHPackage>(packages);
        }

        /// <summary>
        /// Moves the chosen quantities of package lines into a new package. A line whose split
        /// quantity is smaller is divided, so a line of 5 split by 2 leaves 3 behind and moves 2. A
        /// split quantity equal to or above the line's moves the whole line. At least one line must
        /// stay and at least one must move, and an invoice that already has 99 or more packages is
        /// refused.
        /// </summary>
        public void SplitPackage(DHPackage package, SplitItem<DHPackageProduct>[] splitItems)
        {
            if (package == null)
                throw new ArgumentNullException("package");
            if (splitItems == null || splitItems.Length == 0)
                throw new ArgumentNullException("splitItems");
            if (package.OwnerInvoice.ContainPackateNumber >= 99)
                throw new NORSALIOException(Errors.MostSplitInto99Packages);
            try
            {
                IsWaiting = true;
                Message = Lang.SplitPackage;
                // The new id is derived from the smallest order id among the moved lines, through
                // CreatePackageId.
                long newPackageId = CreatePackageId(package.OwnerInvoice, splitItems.Min(item => item.Data.OrderProduct.OwnerOrder.OrderId));
                // The remaining package keeps the original id and copies tracking number, shipping
                // type, shipping remark, weight and local remark. It replaces the original object
                // in the invoice.
                DHPackage oldPackage = new DHPackage(package.PackageId, package.OwnerInvoice)
                {
                    TrackingNumber = package.TrackingNumber,
                    ShippingType = package.ShippingType,
                    ShippingRemark = package.ShippingRemark,
                    GrossWeight = package.GrossWeight,
                    LocalRemark = package.LocalRemark
                };
                DHPackage newPackage = new DHPackage(newPackageId, package.OwnerInvoice);
                List<DHPackageProduct> oldProducts = new List<DHPackageProduct>();
                List<DHPackageProduct> newProducts = new List<DHPackageProduct>();
                foreach (var packageProduct in package.ContainProducts)
                {
                    var splitItem = splitItems.FirstOrDefault(i => i.Data == packageProduct);
                    if (splitItem != null)
                    {
                        if (splitItem.Quantity < packageProduct.Quantity)
                        {
                            newProducts.Add(new DHPackageProduct(newPackage, packageProduct.OrderProduct, splitItem.Quantity));
                            oldProducts.Add(new DHPackageProduct(package, packageProduct.OrderProduct, packageProduct.Quantity - splitItem.Quantity));
                        }
                        else
                            newProducts.Add(new DHPackageProduct(newPackage, packageProduct.OrderProduct, packageProduct.Quantity));
                    }
                    else
                        oldProducts.Add(packageProduct);
                }
                if (oldProducts.Count == 0)
                    throw new NORSALIOException(Errors.CannotSelectAllProducts);
                if (newProducts.Count == 0)
                    throw new NORSALIOException(Errors.NotSelectAnyProducts);
                newPackage.ContainProducts = new ReadOnlyCollection<DHPackageProduct>(newProducts);
                oldPackage.ContainProducts = new ReadOnlyCollection<DHPackageProduct>(oldProducts);
                UpdatePackages(package.OwnerInvoice, new DHPackage[] { oldPackage, newPackage }, new DHPackage[] { package });
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Uses the order id itself if no package has it yet. Otherwise it tries orderId * 1000 +
        /// ShopType * 100 + 1 and counts upward over 99 candidates. With order 123 and ShopType
        /// converted to 2, that is 123201 through 123299. If all of these are taken it throws.
        /// </summary>
        private long CreatePackageId(DHInvoice invoice, long orderId)
        {
            if (!invoice.ContainPackages.Contains(p => p.PackageId == orderId))
                return orderId;
            long packageId = orderId * 1000 + (int)CurrentShop.ShopType * 100 + 1;
            for (int i = 1; i < 100; i++)
            {
                if (!invoice.ContainPackages.Contains(p => p.PackageId == packageId))
                    return packageId;
                packageId++;
            }
            throw new Exception(Errors.MostSplitInto99Packages);
        }

        /// <summary>
        /// Combines packages of one invoice into a single package, summing line quantities per
        /// order product SeqId. A line with SeqId 7 holding 2 in one package and 3 in another
        /// becomes 5. Every package must belong to the first package's invoice. The new package
        /// starts without tracking or other basic data.
        /// </summary>
        public void MergerPackage(DHPackage[] packages)
        {
            if (packages == null)
                throw new ArgumentNullException("packages");
            if (packages.Length < 2)
                throw new ArgumentOutOfRangeException("packages", string.Format(Formats.LeastSelectNItems, 2));
            DHInvoice invoice = packages[0].OwnerInvoice;
            DHPackage firstPackage = null;
            long minOrderId = long.MaxValue;
            Dictionary<int, int> quantities = new Dictionary<int, int>();
            foreach (var package in packages)
            {
                if (!invoice.ContainPackages.Contains(package))
                    throw new Exception(string.Format(Formats.PackageNotExistInvoiceMessage, invoice.SeqId, package.PackageId));
                foreach (var product in package.ContainProducts)
                {
                    int quantity;
                    quantities.TryGetValue(product.OrderProduct.SeqId, out quantity);
                    quantities[product.OrderProduct.SeqId] = quantity + product.Quantity;
                    // The merged package keeps the id of the package holding the product with the
                    // smallest order id; ties go to the smaller package id. Packages with ids 900
                    // and 100 whose products both come from order 100 give id 100.
                    if (minOrderId > product.OrderProduct.OwnerOrder.OrderId)
                    {
                        minOrderId = product.OrderProduct.OwnerOrder.OrderId;
                        firstPackage = package;
                    }
                    else if (minOrderId == product.OrderProduct.OwnerOrder.OrderId && package.PackageId < firstPackage.PackageId)
                    {
                        firstPackage = package;
                    }
                }
            }
            DHPackage newPackage = new DHPackage(firstPackage.PackageId, invoice);
            List<DHPackageProduct> products = new List<DHPackageProduct>(quantities.Count);
            foreach (var item in quantities)
            {
                DHOrderProduct orderProduct = invoice.ContainProducts.FirstOrDefault(p => p.SeqId == item.Key);
                if (orderProduct != null)
                    products.Add(new DHPackageProduct(newPackage, orderProduct, item.Value));
                else
                    throw new Exception(string.Format(Formats.ProductNotExistInvoiceMessage, invoice.SeqId, item.Key));
            }
            newPackage.ContainProducts = new ReadOnlyCollection<DHPackageProduct>(products);
            UpdatePackages(invoice, new DHPackage[] { newPackage }, packages);
        }

        /// <summary>
        /// Exports the invoices through an Excel template, but only when VerifyHelper allows it.
        /// The template's DataType decides the row level: invoices, orders, packages, package lines
        /// or order lines. An unknown type exports invoices.
        /// </summary>
        public void Export(TemplateInfo templateInfo, string destFile, IEnumerable<DHInvoice> invoices)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.ExportingDataMessage;
                if (VerifyHelper.Verify(Modules.DHgate, false, true))
                {
                    switch (templateInfo.Setting.DataType)
                    {
                        case "DHInvoice":
                            ExcelTemplates.Export(destFile, templateInfo, invoices, GetNamespaces());
                            break;
                        case "DHOrder":
                            List<DHOrder> orders = new List<DHOrder>();
                            foreach (var invoice in invoices)
                            {
                                orders.AddRange(invoice.ContainOrders);
                            }
                            ExcelTemplates.Export(destFile, templateInfo, orders, GetNamespaces());
                            break;
                        case "DHPackage":
                            List<DHPackage> packages = new List<DHPackage>();
                            foreach (var invoice in invoices)
                            {
                                packages.AddRange(invoice.ContainPackages);
                            }
                            ExcelTemplates.Export(destFile, templateInfo, packages, GetNamespaces());
                            break;
                        case "DHPackageProduct":
                            List<DHPackageProduct> packageProducts = new List<DHPackageProduct>();
                            foreach (var invoice in invoices)
                            {
                                foreach (var package in invoice.ContainPackages)
                                {
                                    packageProducts.AddRange(package.ContainProducts);
                                }
                            }
                            ExcelTemplates.Export(destFile, templateInfo, packageProducts, GetNamespaces());
                            break;
                        case "DHOrderProduct":
                            List<DHOrderProduct> orderProducts = new List<DHOrderProduct>();
                            foreach (var invoice in invoices)
                            {
                                orderProducts.AddRange(invoice.ContainProducts);
                            }
                            ExcelTemplates.Export(destFile, templateInfo, orderProducts, GetNamespaces());
                            break;
                        default:
                            ExcelTemplates.Export(destFile, templateInfo, invoices, GetNamespaces());
                            break;
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Namespace list passed with every ExcelTemplates.Export call, so template expressions can
        /// refer to types from these namespaces.
        /// </summary>
        private IList<string> GetNamespaces()
        {
            List<string> namespaces = new List<string>();
            namespaces.Add("JSON.GTA.DHGate.Entity");
            namespaces.Add("JSON.GTA.DHGate.BLL");
            namespaces.Add("JSON.GTA.BLL");
            namespaces.Add("JSON.GTA.Entity");
            namespaces.Add("JSON.GTA.Security");
            namespaces.Add("JSON.GTA");
            namespaces.Add("JSON.GTA.Utilities");
            namespaces.Add("JSON.Libraries.ExcelTemplate");
            namespaces.Add("System.Text");
            return namespaces;
        }

        /// <summary>
        /// Reports shipment to DHgate per order within each package that is not yet fully shipped,
        /// and saves the result for each group of lines. It fills package and invoice error texts
        /// and moves fully shipped invoices to SendOff. Successful items are recorded with the
        /// common client after the completion message.
        /// </summary>
        public void Delivery(DHPackage[] packages)
        {
            IsWaiting = true;
            List<SubmitDeliveryItem> items = new List<SubmitDeliveryItem>();
            try
            {

                Message = Lang.DeliveryProgress;

                // A failed verification, or a null or empty array, returns quietly; the finally
                // block still recounts and clears IsWaiting.
                if (VerifyHelper.Verify(Modules.DHgate, false, true) == false)
                {
                    return;
                }

                if (packages == null || packages.Length == 0)
                {
                    return;
                }

                foreach (var item in packages)
                {
                    if (item.ShippingStatus != DHShippingStatus.Shipped)
                    {
                        // Only unshipped lines are sent, grouped by their owning order, so each
                        // order gets one API call per package with all of its lines in that
                        // package.
                        foreach (var eachOrder in item.ContainProducts.Where(p => p.ShippingStatus != DHShippingStatus.Shipped).GroupBy(p => p.OrderProduct.OwnerOrder)) //订单
                        {
                            var eachOrderProduct = eachOrder.ToArray(); //整个订单产品的数量
                            DHShippingStatus changeTypeValue;
                            string message;
                            try
                            {
                                // A merged order is unmerged first, for the whole invoice, unless
                                // the package's LogisticsCompany is the online literal set by
                                // OnlineUpdateParce.
                                if (eachOrder.Key.HasMerge && item.LogisticsCompany != "线上发货")
                                    CancelMerge(new DHInvoice[] { item.OwnerInvoice });
                                _api.Delivery(eachOrder.Key.OrderId, item.TrackingNumber, item.ShippingType, item.ShippingRemark, GetDelvieryMode(item, eachOrder.Key.OrderId));
                                changeTypeValue = DHShippingStatus.Shipped;
                                message = string.Empty;
                                items.Add(new SubmitDeliveryItem()
                                {
                                    Channel = item.ShippingType,
                                    Country = eachOrder.Key.Receiver.Country,
                                    OrderId = eachOrder.Key.OrderId.ToString(),
                                    Postcode = eachOrder.Key.Receiver.PostalCode,
                                    ShopId = CurrentShop.ShopId,
                                    TrackingNumber = item.TrackingNumber
                                });
                            }
                            catch (Exception ex)
                            {
                                changeTypeValue = DHShippingStatus.Error;
                                message = ex.Message;
                            }
                            // The result is saved before the lines are updated in memory. A failed
                            // order gets status Error with the exception text, and the loop
                            // continues with the next order.
                            _dal.UpdatePackageProductShipInfo(eachOrderProduct, changeTypeValue, message);
                            foreach (var m in eachOrderProduct)
                            {
                                m.ShippingStatus = changeTypeValue;
                                m.Message = message;
                            }
                            item.ErrorMessage = string.Join(Environment.NewLine, item.ContainProducts.Where(s => !string.IsNullOrEmpty(s.Message)).Select(s => s.Message).Distinct());

                            // SendOff is set only after a successful call and only when the
                            // invoice as a whole now reports Shipped.
                            if (changeTypeValue == DHShippingStatus.Shipped && item.OwnerInvoice.ShippingStatus == DHShippingStatus.Shipped)
                            {
                                SetLocalStatus(item.OwnerInvoice, DHOrderLocalStatus.SendOff);
                            }
                        }
                    }

                    item.OwnerInvoice.ErrorMessage = string.Join(Environment.NewLine, item.OwnerInvoice.ContainPackages.Where(s => !string.IsNullOrEmpty(s.ErrorMessage)).Select(s => s.ErrorMessage).Distinct());
                }
                UserInterfaceFactory.Message.ShowMessage(Lang.DeliveryCompleted);
                if (items.Count > 0)
                {
                    ApiClient.GetCommonClient().RecordSubmitDeliveryItems(items.ToArray());
                }
            }
            finally
            {
                ReCount();
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 2部分发货  1全部发货
        /// </summary>
        /// <param name="package"></param>
        /// <param name="currentOrderId"></param>
        /// <returns></returns>
        private DelvieryMode GetDelvieryMode(DHPackage package, long currentOrderId)
        {
            foreach (var p in package.OwnerInvoice.ContainPackages)
            {
                if (p == package)
                    continue;
                foreach (var d in p.ContainProducts)
                {
                    if (d.ShippingStatus != DHShippingStatus.Shipped)
                    {
                        if (d.OrderProduct.OwnerOrder.OrderId == currentOrderId)
                            return DelvieryMode.Part;
                    }
                }
            }
            return DelvieryMode.All;
        }

        /// <summary>
        /// Returns the cached instance for the shop id, or creates and stores one. The constructor
        /// sets ParcelProperty only on that first creation.
        /// </summary>
        public static OrderBLL CreateInstance(OnlineShop currentShop)
        {
          
                OrderBLL instance;

                if (!_instances.TryGetValue(currentShop.ShopId, out instance))
                {
                    instance = new OrderBLL(currentShop);
                    _instances[currentShop.ShopId] = instance;
                }
                return instance;

        }

        /// <summary>
        /// Caches each product fetched by id. A thrown error yields null and nothing is cached,
        /// while a result returned by the API is stored as is.
        /// </summary>
        public DHProduct GetProduct(long productId)
        {
            try
            {
                DHProduct result;
                if (!_productList.TryGetValue(productId, out result))
                {
                    result = _productAPI.GetProduct(productId);
                    _productList[productId] = result;
                }
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds carrier line items for a package. Declared names, weight and value come from the
        /// inventory declare record for the SKU when one exists. Otherwise the product's default
        /// trade name, the DHgate product's weight and category names, and TargetPrice are used.
        /// The weight starts at 0.01 when no other value is found.
        /// </summary>
        private IList<LogisticsProduct2> getLogisticsProducts(DHPackage package)
        {
            LogisticsProduct2[] result;
            result = new LogisticsProduct2[package.ContainProducts.Count];
            for (int i = 0; i < package.ContainProducts.Count; i++)
            {
                string nameEn = string.Empty;
                string nameCn = string.Empty;
                double weight = 0.01;
                double deckareValue = 0;
                var declare = InventoryDeclareBLL.EnsureInstance().GetDelareProduct(package.ContainProducts[i].OrderProduct.SkuCode);
                if (declare != null)
                {
                    nameEn = declare.DeclaredNameEn;
                    nameCn = declare.DeclaredNameCn;
                    if (declare.Weight != null)
                        weight = (double)declare.Weight;
                    if (declare.DeclaredValue != null)
                        deckareValue = (double)declare.DeclaredValue;
                }
                else
                {
                    var dHproduct = GetProduct(package.ContainProducts[i].OrderProduct.ProductId);
                    nameEn = package.ContainProducts[i].OrderProduct.GetDefaultTradeName();
                    nameCn = nameEn;
                    weight = 0.01;
                    if (dHproduct != null)
                    {
                        weight = dHproduct.Weight;
                        if (dHproduct.Category != null)
                        {
                            nameEn = dHproduct.Category.Name;
                            nameCn = dHproduct.Category.NameCN;
                        }
                    }
                    deckareValue = package.ContainProducts[i].OrderProduct.TargetPrice;
                }
                result[i] = new LogisticsProduct2(package.ContainProducts[i].OrderProduct.ProductId.ToString(),
                    package.ContainProducts[i].OrderProduct.OwnerOrder != null ? package.ContainProducts[i].OrderProduct.OwnerOrder.OrderId.ToString() : string.Empty,
                    package.ContainProducts[i].OrderProduct.ProductName,
                    package.ContainProducts[i].OrderProduct.ImageFullUrl, nameCn, nameEn,
                    package.ContainProducts[i].OrderProduct.SkuCode,
                    package.ContainProducts[i].OrderProduct.SkuDisplayText,
                    package.ContainProducts[i].Quantity,
                    string.Empty,
                    package.ContainProducts[i].OrderProduct.TargetPrice, deckareValue, weight, null, package.ContainProducts[i].OrderProduct.Uri, null);
            }

            return result;
        }
        /// <summary>
        /// Wraps the package's current tracking number and shipping type as the previous carrier
        /// result handed along with the order.
        /// </summary>
        private LogisticsResult2 getOldLogisticsResult(DHPackage package)
        {
            return new LogisticsResult2(package.TrackingNumber, package.ShippingType);
        }
        /// <summary>
        /// Maps the DHgate receiver to the carrier address; the three fields DHgate does not supply
        /// are passed as empty strings.
        /// </summary>
        private Addresser2 getLogisticsReceiver(DHReceiver receiver)
        {
            return new Addresser2(receiver.Name, receiver.AddressLine1, receiver.AddressLine2, receiver.City, receiver.State, receiver.Country, receiver.PostalCode, receiver.Tel, string.Empty, receiver.Email, string.Empty, string.Empty);
        }
        /// <summary>
        /// Creates one carrier order per package of every invoice, keyed by package id. Each line's
        /// declared value and weight go through the shop's declare setter, read via ParcelProperty,
        /// and the whole list is then adjusted by GetDeclareValue. The package itself is stored as
        /// the order's source, which CreateOrdersForLogistics casts back.
        /// </summary>
        private IList<LogisticsOrder2> createLogisticsOrders(DHInvoice[] invoiceList)
        {
            List<LogisticsOrder2> result = new List<LogisticsOrder2>();
            foreach (var invoice in invoiceList)
            {
                var logisticsReceiver = getLogisticsReceiver(invoice.Receiver);
                foreach (var package in invoice.ContainPackages)
                {
                    double deckareValue = 0;
                    double deckareWeight = 0;
                    var cds = new List<CalculationDeclare<LogisticsProduct2>>();
                    var newProduct = new List<LogisticsProduct2>();
                    var lProducts = getLogisticsProducts(package);
                    var declareSetter = SettingBLL.CreateInstance().GetDeclareSetter(ParcelProperty);
                    foreach (var lProduct in lProducts)
                    {
                        if (lProduct.DeclareValue != null)
                        {
                            if (lProduct.DeclareValue.HasValue)
                            {
                                deckareValue = declareSetter.GetDeclareValue(double.Parse(lProduct.DeclareValue.ToString()));
                            }
                        }
                        if (lProduct.DeclareWeight != null)
                        {
                            if (lProduct.DeclareWeight.HasValue)
                            {
                                deckareWeight = declareSetter.GetDeclareWeight(double.Parse(lProduct.DeclareWeight.ToString()));
                            }
                        }
                        cds.Add(new CalculationDeclare<LogisticsProduct2>()
                        {
                            Parameter = lProduct,
                            CHDeclareName = lProduct.TradeNameCn,
                            ENDeclareName = lProduct.TradeNameEn,
                            DeclaredValue = deckareValue,
                            DeclaredWeight = deckareWeight,
                            Number = lProduct.Quantity,
                            Sku = lProduct.SkuCode
                        });
                    }
                    var newCD = declareSetter.GetDeclareValue(cds, true);
                    foreach (var item in newCD)
                    {
                        newProduct.Add(new LogisticsProduct2(item.Parameter.ProductId.ToString(),
                            item.Parameter.OrderId.ToString(),
                            item.Parameter.Title,
                            item.Parameter.ImageUri,
                            item.CHDeclareName, item.ENDeclareName,
                            item.Parameter.SkuCode,
                            item.Parameter.SkuProperties,
                            item.Number,
                            item.Parameter.Unit, item.Parameter.UnitPrice, item.DeclaredValue, item.DeclaredWeight, item.Parameter.Remark, item.Parameter.ProductUrl, null));
                    }
                    result.Add(new LogisticsOrder2(package.PackageId.ToString(), logisticsReceiver, getOldLogisticsResult(package), newProduct, package.LocalRemark,
                                                   package, CurrentShop));
                }
            }
            return result;
        }

        /// <summary>
        /// Shows the mapping dialog preset with the saved mapping, then saves whatever the user
        /// confirms so the next dialog starts from it.
        /// </summary>
        private Dictionary<string, DHShippingType> mappingLogisitcs(string[] shippingWayList, DHShippingType[] shippingTypeList)
        {
            var maps = UserInterfaceFactory.Common.Mapping<string, DHShippingType>("对应敦煌物流", shippingWayList, shippingTypeList, false, readLocisticsMapping(shippingTypeList));
            saveLogisitcsMapping(maps);
            return maps;
        }
        /// <summary>
        /// Mapping is stored per shop, in LogisticsMapping.json under the shop's settings path.
        /// </summary>
        private string getLogisitcsMappingFileName()
        {
            return Path.Combine(CurrentShop.ShopSettingPath, "LogisticsMapping.json");
        }
        /// <summary>
        /// The file maps a carrier shipping name to a ShippingTypeId. Entries whose id is no longer
        /// among the known types are dropped. Any read or parse error, a missing file or empty
        /// input gives null, meaning no preset.
        /// </summary>
        private Dictionary<string, DHShippingType> readLocisticsMapping(DHShippingType[] values)
        {
            try
            {
                if (values != null && values.Length > 0)
                {
                    var maps = SerializeHelper.Deserialize<Dictionary<string, string>>(getLogisitcsMappingFileName(), SerializeType.Json);
                    if (maps != null && maps.Count > 0)
                    {
                        var result = new Dictionary<string, DHShippingType>();
                        foreach (var item in maps)
                        {
                            var value = values.FirstOrDefault(l => l.ShippingTypeId == item.Value);
                            if (value != null)
                                result.Add(item.Key, value);
                        }
                        return result;
                    }
                }

            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Stores only the ShippingTypeId of each mapped value and skips unmapped names. Errors are
        /// swallowed and reported as false.
        /// </summary>
        private bool saveLogisitcsMapping(Dictionary<string, DHShippingType> maps)
        {
            try
            {
                if (maps != null && maps.Count > 0)
                {
                    var saves = new System.Collections.Generic.Dictionary<string, string>(maps.Count);
                    foreach (var i in maps)
                    {
                        if (i.Value != null)
                            saves.Add(i.Key, i.Value.ShippingTypeId);
                    }

                    SerializeHelper.Serialize(saves, getLogisitcsMappingFileName(), SerializeType.Json);
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// Applies carrier results to packages. The mapping dialog opens only if at least one
        /// result names a known shipping way, and it then lists every way in the results. Unknown
        /// ways keep the package's current type. A blank tracking number becomes a placeholder
        /// containing the company name. Weight and postal fields fall back to the package's values
        /// when the result has none, except PostAccountId, which is taken as is.
        /// </summary>
        private void updateLogisticsInfos(List<KeyValuePair<DHPackage, LogisticsResult2>> list, LogisticsCompany company)
        {
            if (list != null && list.Count > 0)
            {
                var m = list.Where(o => !o.Value.IsUnkownShippingWay).Select(s => s.Value.ShippingWay).Distinct().ToArray();
                string companyName = company.GetDisplayName();
                Dictionary<string, DHShippingType> mapping;
                if (m.Length > 0)
                {
                    mapping = mappingLogisitcs(list.Select(o => o.Value.ShippingWay).Distinct().ToArray(), ShippingTypeBLL.Instance.Datas);
                }
                else
                    mapping = null;
                foreach (var l in list)
                {
                    var package = l.Key;
                    var logisticsResult = l.Value;
                    string shippingType;
                    if (l.Value.IsUnkownShippingWay)
                    {
                        shippingType = package.ShippingType;
                    }
                    else
                    {
                        shippingType = mapping[logisticsResult.ShippingWay].ShippingTypeId;
                    }
                    string trackingNumber = string.IsNullOrWhiteSpace(logisticsResult.TrackingNumber) ? string.Format("请从{0}获取", companyName) : logisticsResult.TrackingNumber;
                    double? grossWeight = (logisticsResult.Weight != null) ? logisticsResult.Weight : package.GrossWeight;
                    string postAccountId = logisticsResult.PostAccountId;
                    string postAccountName = logisticsResult.PostAccountName == null ? package.PostAccountName : logisticsResult.PostAccountName;
                    string postAccountAddress = logisticsResult.PostAccountAddress == null ? package.PostAccountAddress : logisticsResult.PostAccountAddress;
                    string returnPostOffice = logisticsResult.ReturnPostOffice == null ? package.ReturnPostOffice : logisticsResult.ReturnPostOffice;
                    // LogisticsCompany becomes the company display name, which
                    // GetPrintLabelsForLogistics later matches to pick packages for label
                    // printing.
                    SetPackage(package, trackingNumber, shippingType, companyName, package.ShippingRemark, grossWeight, package.LocalRemark, postAccountId, postAccountName, postAccountAddress, returnPostOffice);
                }
            }
        }
        /// <summary>
        /// Submits the invoices' packages to the chosen carrier, with CDEKjoin passed to the
        /// factory. Only orders that come back with NewLogistics update their packages and are
        /// recorded with the common client. The carrier client is disposed on exit, and IsWaiting
        /// is reset even if verification fails.
        /// </summary>
        public void CreateOrdersForLogistics(LogisticsCompany company, DHInvoice[] invoiceList, string CDEKjoin)
        {
            IsWaiting = true;
            try
            {
                if (VerifyHelper.Verify(Modules.DHgate, false, true) == false)
                {
                    return;
                }

                using (var logistics = LogisticsFactory.Factory.CreateLogistics2(company,CDEKjoin))
                {
                    var qq = createLogisticsOrders(invoiceList);
                    ReadOnlyCollection<LogisticsOrder2> oldLogistics = new ReadOnlyCollection<LogisticsOrder2>(qq);
                    logistics.CreateOrders(oldLogistics, ShopType.DhGate);

                    var newLogistics = oldLogistics.Where(d => d.NewLogistics != null).ToArray();
                    if (newLogistics.Length > 0)
                    {
                        updateLogisticsInfos(newLogistics.Select(d => new KeyValuePair<DHPackage, LogisticsResult2>((DHPackage)d.Source, d.NewLogistics)).ToList(), company);

                        ApiClient.GetCommonClient().RecordSubmitLogisticsItems(CurrentShop.ShopId, company.ToString(), newLogistics.Select(d => d.Number).ToArray());

                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }
        /// <summary>
        /// Queries the carrier for every package of the invoices and applies the non-null results
        /// through updateLogisticsInfos.
        /// </summary>
        public void GetLogisticsInfo(LogisticsCompany company, DHInvoice[] invoiceList)
        {
            IsWaiting = true;
            try
            {
                string companyName = company.GetDisplayName();
                using (var logistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
                {
                    List<KeyValuePair<DHPackage, LogisticsResult2>> list = new List<KeyValuePair<DHPackage, LogisticsResult2>>();
                    foreach (var s in invoiceList)
                    {
                        foreach (var package in s.ContainPackages)
                        {
                            var result = logistics.QueryLogisticsInfo(new LogisticsPackage(package.PackageId.ToString(), package.TrackingNumber, package.PostAccountId), ShopType.DhGate);
                            if (result != null)
                            {
                                list.Add(new KeyValuePair<DHPackage, LogisticsResult2>(package, result));
                            }
                        }
                    }
                    updateLogisticsInfos(list, company);
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Collects packages whose LogisticsCompany equals the carrier's display name and asks the
        /// carrier to print their labels. With no such package it returns false without contacting
        /// the carrier.
        /// </summary>
        public bool GetPrintLabelsForLogistics(LogisticsCompany company, ref DHInvoice[] invoiceList)
        {
            List<LogisticsPackage> packages = new List<LogisticsPackage>();
            List<DHInvoice> newInvoiceList = new List<DHInvoice>();
            string companyName = company.GetDisplayName();
            foreach (var invoice in invoiceList)
            {
                foreach (var package in invoice.ContainPackages)
                {
                    if (package.LogisticsCompany == companyName)
                    {
                        packages.Add(new LogisticsPackage(package.PackageId.ToString(), package.TrackingNumber, package.PostAccountId));
                    }
                }
            }
            if (packages.Count > 0)
            {
                using (var logistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
                {
                    if (logistics.GetPrintLabels(packages.ToArray(), ShopType.DhGate) == true)
                    {
                        invoiceList = newInvoiceList.ToArray();
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Picks packages according to fillType and assigns China Post numbers to them. Empty takes
        /// untracked packages whose lines all use the air mail type, NonAssigned takes every
        /// untracked package, All takes air-mail-only packages whatever their number, and Force
        /// takes every package. Each assigned package gets the air mail type, an empty logistics
        /// company and the account's fields.
        /// </summary>
        public void ImportPostLogisticsNumbers(ChinaPostAccount account, ChinaPostNumberType numberType, ChinaPostNumberFillType fillType, DHInvoice[] invoiceList)
        {

            IsWaiting = true;
            Message = string.Format(Lang.AutoFillLogisticsNumber, 0);
            try
            {
                // Shipping type code compared case-insensitively with each line's ShippingType and
                // written to every package that receives a number.
                string airMail = "CHINA_POST_AIR_MAIL";
                List<DHPackage> packages = new List<DHPackage>();
                foreach (var o in invoiceList)
                {
                    if (o.ContainPackages != null)
                    {
                        foreach (var p in o.ContainPackages)
                        {
                            switch (fillType)
                            {
                                case ChinaPostNumberFillType.Empty:
                                    if (string.IsNullOrWhiteSpace(p.TrackingNumber))
                                    {
                                        if (p.ContainProducts.FirstOrDefault(g => string.Compare(g.OrderProduct.ShippingType, airMail, true) != 0) == null)
                                            packages.Add(p);
                                    }
                                    break;
                                case ChinaPostNumberFillType.NonAssigned:
                                    if (string.IsNullOrWhiteSpace(p.TrackingNumber))
                                        packages.Add(p);
                                    break;
                                case ChinaPostNumberFillType.All:
                                    if (p.ContainProducts.FirstOrDefault(g => string.Compare(g.OrderProduct.ShippingType, airMail, true) != 0) == null)
                                        packages.Add(p);
                                    break;
                                case ChinaPostNumberFillType.Force:
                                    packages.Add(p);
                                    break;
                            }
                        }
                    }
                }
                if (packages.Count > 0)
                {
                    Queue<string> trackNumbers = new Queue<string>();
                    for (int i = 0; i < packages.Count; i++)
                    {
                        Message = string.Format(Lang.AutoFillLogisticsNumber, i * 100d / packages.Count);
                        // Numbers are fetched in batches of at most 10 only when the queue is
                        // empty; 25 packages ask for 10, 10 and then 5. If the dialog returns
                        // false, that package is skipped and the next one asks again.
                        if (trackNumbers.Count > 0 || UserInterfaceFactory.Common.UseLogisticsNumber(account, numberType, CurrentShop.Nickname, Math.Min(10, packages.Count - i), ref trackNumbers))
                        {
                            SetPackage(packages[i], trackNumbers.Dequeue(), airMail, string.Empty, packages[i].ShippingRemark, packages[i].GrossWeight, packages[i].LocalRemark, account.AccountKey, account.AccountName, account.AccountAddress, account.ReturnPostOffice);
                        }
                    }
                }
                UserInterfaceFactory.Message.ShowMessage(Lang.ImportPostLogisticsNumbersCompleted);
            }
            finally
            {
                IsWaiting = false;
                Message = string.Empty;
            }
        }

        /// <summary>
        /// 校验快件编码是否存在
        /// </summary>
        /// <param name="PackageCode"></param>
        /// <returns></returns>
        public static bool VerifyForPackageCode(string PackageCode)
        {
            // The code must parse as a long; otherwise long.Parse throws. The lookup uses the shop
            // held in ParcelProperty.
            return DAL.SelectParcelDAL.SelectPackageCode(long.Parse(PackageCode), ParcelProperty);
        }


        /// <summary>
        /// 修改订单包裹
        /// </summary>
        /// <param name="PackageId">订单快递编码</param>
        /// <param name="ShippingType">货运方式</param>
        /// <param name="TrackingNumber">货运单号</param>
        /// <param name="ShippingRemark">仓管备注</param>
        /// <param name="GrossWeight">称重重量（千克）</param>
        /// <param name="PostAccountId">取件单号</param>
        /// <param name="PostAccountName">取件姓名</param>
        /// <param name="PostAccountAddress">取件地址</param>
        /// <param name="ReturnPostOffice">退件邮局</param>
        /// <returns></returns>
        public bool UpdateParce(string PackageId, //订单快递编码
                               string ShippingType, //货运方式
                               string TrackingNumber,//货运单号
                               string ShippingRemark, //仓管备注
                               double? GrossWeight, //称重重量（千克）
                               string PostAccountId,//取件单号
                               string PostAccountName,//取件姓名
                               string PostAccountAddress,//取件地址
                               string ReturnPostOffice//退件邮局
                               )
        {
            // Writes straight through DAL.SelectParcelDAL for the ParcelProperty shop, after
            // parsing PackageId as a long. In-memory packages in Datas are not updated.
            return DAL.SelectParcelDAL.UpdateDHPackage(ParcelProperty
                ,              long.Parse(PackageId), //订单快递编码
                               ShippingType, //货运方式
                               TrackingNumber,//货运单号
                               ShippingRemark, //仓管备注
                               GrossWeight, //称重重量（千克）
                               PostAccountId,//取件单号
                               PostAccountName,//取件姓名
                                PostAccountAddress,//取件地址
                             ReturnPostOffice);//退件邮局

        }
        public void UpdateProduct(DHOrderProduct product)
        {
            // Persists the product under its owning order's id; the owner must be set.
            _dal.UpdateOrderProduct(product, product.OwnerOrder.OrderId);
        }


        /// <summary>
        /// 查询快递包裹
        /// </summary>
        /// <param name="PackageCode">订单为10的是，子母单的，订单为13的统一包裹</param>
        /// <returns></returns>
        public static DHPackage SelectPackage(string PackageCode)
        {
            // Parses the code as a long and looks the package up for the ParcelProperty shop
            // rather than this instance's shop.
            return DAL.SelectParcelDAL.SelectPackage(long.Parse(PackageCode), ParcelProperty);
        }

        /// <summary>
        /// 重新生成快递编码
        /// </summary>
        /// <param name="order">原订单对象</param>
        /// <param name="orderPacketInfo">要重新生成快递编码的包裹信息</param>
        /// <returns></returns>
        public void RecreatePackageCode(DHInvoice order, DHPackage[] orderPacketInfo, bool? isRemoveTrackingNumber = false)
        {
            // Gives each listed package a new id from RecreatePackageId and copies its basic
            // fields into a new package that shares the same product collection. Old is swapped
            // for new in the DAL one package at a time. The maximum id is recomputed after each
            // swap, so the next id lands above it. Any error is rethrown carrying only its
            // message.
            try
            {
                var allPackages = order.ContainPackages.ToList();
                long orderPacketNo = allPackages.Max(p => p.PackageId);
                foreach (var item in orderPacketInfo)
                {
                    DHPackage package = new DHPackage(RecreatePackageId(order, item.PackageId, orderPacketNo), item.OwnerInvoice)
                    {
                        TrackingNumber = item.TrackingNumber,
                        ShippingType = item.ShippingType,
                        ShippingRemark = item.ShippingRemark,
                        GrossWeight = item.GrossWeight,
                        LocalRemark=item.LocalRemark
                    };
                    package.ContainProducts = item.ContainProducts;

                    _dal.SavePackages(order.SeqId, new DHPackage[] { package }, new DHPackage[] { item });

                    allPackages.Remove(item);
                    allPackages.Add(package);
                    orderPacketNo = allPackages.Max(p => p.PackageId);
                }
                order.ContainPackages = new ReadOnlyCollection<DHPackage>(allPackages);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// When the package id equals one of the invoice's order ids, the candidate is packageId *
        /// 1000 + ShopType * 100 + 1, unless the current maximum is larger, in which case maximum +
        /// 1 is used. Any other id also becomes maximum + 1. Example: package 123 with maximum 123
        /// and ShopType converted to 2 gives 123201, and package 123201 with maximum 123201 gives
        /// 123202.
        /// </summary>
        private long RecreatePackageId(DHInvoice invoice, long packageId, long maxPackageId)
        {
            if (invoice.ContainOrders.Contains(p =>
            {
                if (p.OrderId == packageId)
                    return true;
                return false;
            }))
            {
                long result = (packageId * 1000 + (int)CurrentShop.ShopType * 100 + 1);
                if (maxPackageId > result)
                {
                    return maxPackageId += 1;
                }
                else return result;
            }
            else
                return maxPackageId += 1;
        }

        /// <summary>
        /// 获取物流渠道列表
        /// </summary>
        /// <returns></returns>
        public List<DHOrderChannel> GetDHChannel()
        {
            // Passes straight through to the logistics API for the DHgate channel list.
            return _logisticsAPI.GetDHChannel();
        }

        public JObject CreadOrdert(string data)
        {
            // Forwards the raw data string to the logistics API and returns its JSON response
            // unchanged.
            return _logisticsAPI.CreadOrdert(data);
        }
    }
}
