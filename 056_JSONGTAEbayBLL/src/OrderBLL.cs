/*
 * Keeps one shop's eBay invoices in the observable Datas collection and runs every order-screen
 * operation on them. Each invoice groups one or more eBay orders with their packages. Most
 * operations save through the order DAL and then update Datas and the invoice objects in place.
 * Instances come only from CreateInstance, one per shop id, and callers must run BeginInitialize
 * and pass its result to EndInitialize before MergeAll will act. Downloads flow through
 * UpdateOrInsertEbyaOrder; merge, split, mark, status and package operations reshape invoices;
 * outbound paths feed the inventory client, eBay uploads and third-party logistics. After most
 * changes ReCount refreshes the per-category counts that Filter's category test is based on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;

using JSON.GTA.API.Contract;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.DAL;
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Logistics;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using JSON.GTA.BLL;
using JSON.GTA.ComponentModel;
using JSON.GTA.BasicLibrary;

using JSON.Libraries.ExcelTemplate;
using JSON.GTA.LogisticsFactory;
using UnlicensedException = JSON.GTA.Logistics.UnlicensedException;
using System.Security.Policy;

namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// Builds on BaseBLL, which supplies CurrentShop and OnPropertyChanged. The _instances cache
    /// below has no removal path, so an OrderBLL and all its state live for the rest of the process
    /// once created.
    /// </summary>
    public class OrderBLL : BaseBLL
    {
        #region Fields

        /// <summary>
        /// Remote order API that DownloadOrder pages through, one status at a time.
        /// </summary>
        private readonly OrderAPI _api;
        /// <summary>
        /// Shop-specific order DAL. The DAL calls that return a DateTime give the new update time,
        /// which callers copy onto the invoice.
        /// </summary>
        private readonly IEbayOrderDAL _dal;
        /// <summary>
        /// Used by CompleteSale and SubmitPackageEbayShippingType. Its return is compared with
        /// Lang.UploadPackageSuccess: an equal string counts as success, and any other string is
        /// stored as the error message.
        /// </summary>
        private readonly UploadLogisticsAPI _upLoadAPI;
        /// <summary>
        /// Looks up a buyer address from a PayPal transaction id for one seller email at a time; a
        /// null result means that email did not yield an address.
        /// </summary>
        private readonly PaypalAPI _paypalAPI;
        /// <summary>
        /// One OrderBLL per shop id. CreateInstance guards it by locking on the dictionary object
        /// itself.
        /// </summary>
        private static readonly Dictionary<Int64, OrderBLL> _instances = new Dictionary<Int64, OrderBLL>();
        /// <summary>
        /// Set only by EndInitialize. While it is false, MergeAll returns without doing anything.
        /// </summary>
        private Boolean _isInitialized;
        private OrderFilterConditions _selectFilterItem;

        /// <summary>
        /// Public fixed list of seven local status codes, from Other to Finish.
        /// </summary>
        public static readonly EbayOrderLoaclStatusCode[] LocalStatuses = new EbayOrderLoaclStatusCode[]
        {
            EbayOrderLoaclStatusCode.Other,
            EbayOrderLoaclStatusCode.Delete,
            EbayOrderLoaclStatusCode.WaitPayment,
            EbayOrderLoaclStatusCode.WaitSend,
            EbayOrderLoaclStatusCode.PackDelivery,
            EbayOrderLoaclStatusCode.SendOff,
            EbayOrderLoaclStatusCode.Finish
        };

        #endregion


        #region Private constructor

        /// <summary>
        /// Private, so instances come only from CreateInstance. The shop's API, DAL, upload and
        /// PayPal clients are built first, then the UI state. Categories must be assigned before
        /// SelectedCategory because that setter runs ReCount, which walks Categories; Datas is
        /// still null at that point, so every count becomes zero.
        /// </summary>
        private OrderBLL(OnlineShop currentShop)
            : base(currentShop)
        {
            _api = new OrderAPI(currentShop);
            _dal = Ebay.DAL.DALFactory.CreateOrderDAL((ONLINE_SHOP)currentShop);
            _upLoadAPI = new UploadLogisticsAPI(currentShop);
            _paypalAPI = new PaypalAPI(currentShop);

            Categories = Category.CreateCategories();
            // Starts on the Exception tab. First throws InvalidOperationException if
            // CreateCategories ever stops producing an Exception category.
            SelectedCategory = Categories.First(item => item.CategoryName == CategoryName.Exception);
            DisplayGroups = EbayOrderGroup.CreateInstances();
            // FirstOrDefault leaves the display group null when no group is flagged IsException.
            SelectedDisplayGroup = DisplayGroups.FirstOrDefault(g => g.IsException);
            SearchValue = new SearchInfo();
            FilterBLL = CustomFilterBLL.CreateInstances();
            SelectFilterItem = OrderFilterConditions.Empty;
            _isInitialized = false;
        }

        #endregion

        /// <summary>
        /// Custom filter definitions, created once per OrderBLL and kept for its lifetime.
        /// </summary>
        public CustomFilterBLL FilterBLL { get; private set; }

        /// <summary>
        /// Forecast flow: the same work as Delivery, but isPre is set on every package and detail,
        /// and the forecast-specific success and failure marks are chosen.
        /// </summary>
        public OperateResult Forecast(EbayInvoice[] invoiceList)
        {
            return Delivery(invoiceList, "预报采购", true);
        }

        /// <summary>
        /// Stock-out flow: calls the shared Delivery overload with isPre false, so the stock-out
        /// success and failure marks are used.
        /// </summary>
        public OperateResult Delivery(EbayInvoice[] invoiceList)
        {
            return Delivery(invoiceList, "出库(扣库存)");
        }

        /// <summary>
        /// Sends each invoice's packages to the inventory client, one Delivery call per package.
        /// For an invoice, all contained orders are converted with GetDeliveryOrder and their
        /// products pooled by OnlineId. Then a ShipModel is built per package, whose details take a
        /// share of the pooled amounts. Success and failure are counted per package. A failed
        /// package marks its invoice at once, and an invoice gets the success mark only if every
        /// one of its packages succeeded.
        /// </summary>
        private OperateResult Delivery(EbayInvoice[] invoiceList, string message, bool isPre = false)
        {
            // A null array and an empty array both raise ArgumentNullException before anything is
            // sent.
            if (invoiceList == null || invoiceList.Length == 0) throw new ArgumentNullException("invoiceList");
            List<EbayInvoice> updateInvoice = new List<EbayInvoice>();
            Int32 sucessCount = 0;
            Int32 failureCount = 0;
            var inventoryclient = ApiClient.GetInventoryClient();

            for (Int32 i = 0; i < invoiceList.Length; i++)
            {
                // The progress text joins the operation label with a 1-based position; for
                // example, the third of ten invoices shows (3/10).
                Message = string.Format("正在将选中订单" + message + "……({0}/{1})", i + 1, invoiceList.Length);
                // Invoices whose package array is null are skipped. They count as neither success
                // nor failure and receive no mark.
                if (invoiceList[i].ContainPackage == null)
                {
                    continue;
                }

                // Every order of the invoice is converted. Each ShipModel built below carries this
                // full list as ShipOrders, whichever package it describes.
                List<Order> orders = new List<Order>();
                if (invoiceList[i].ContainOrders.Length > 1)
                {
                    foreach (var order in invoiceList[i].ContainOrders)
                    {
                        orders.Add(GetDeliveryOrder(order));
                    }
                }
                else
                {
                    orders.Add(GetDeliveryOrder(invoiceList[i].ContainOrders[0]));
                }

                // Pools TotalPrice, SellerLogisticsCost and Quantity per OnlineId across all
                // orders of the invoice, so a listing bought in two merged orders becomes one
                // entry. Products with a blank OnlineId are left out, and their package details
                // then get no price share.
                Dictionary<string, OrderProduct> dicPros = new Dictionary<string, OrderProduct>();
                foreach (var item in orders)
                {
                    foreach (var pro in item.Products)
                    {
                        if (!string.IsNullOrWhiteSpace(pro.OnlineId))
                        {
                            // The first sighting stores a new OrderProduct rather than the source
                            // product. The additions in this loop therefore never change the Order
                            // objects sent in ShipOrders.
                            if (dicPros.Keys.Contains(pro.OnlineId))    
                            {
                                dicPros[pro.OnlineId].TotalPrice += pro.TotalPrice;
                                dicPros[pro.OnlineId].SellerLogisticsCost += pro.SellerLogisticsCost;
                                dicPros[pro.OnlineId].Quantity += pro.Quantity;
                            }
                            else
                            {
                                dicPros.Add(pro.OnlineId, new OrderProduct() { 
                                    TotalPrice = pro.TotalPrice,
                                    SellerLogisticsCost = pro.SellerLogisticsCost,
                                    Quantity = pro.Quantity
                                });
                            }
                        }
                    }
                }

                // Counts this invoice's successful packages only; it is compared with the package
                // count after the loop.
                int successnum = 0;
                foreach (var package in invoiceList[i].ContainPackage)
                {
                    ShipModel model = new ShipModel();
                    
                    model.Package = new JSON.GTA.API.Contract.Package();

                    model.Package.LogisticsNo = package.TrackingNumber;
                    model.Package.LogisticsChannel = package.ShippingCarrierUsed;
                    // Weight and logistics cost are assigned only when positive. Zero or negative
                    // values leave those Package properties unassigned.
                    if (package.GrossWeight > 0)
                    {
                        model.Package.Weight = (decimal)package.GrossWeight;
                    }
                    if (package.ShippingServiceCost > 0)
                    {
                        model.Package.LogisticsCosts = (decimal)package.ShippingServiceCost;
                    }
                    // The forecast flag is carried on the package here and on each detail below.
                    model.Package.IsPre = isPre;
                    model.Package.PackageNo = package.PackageId;

                    // A package with null PackageProduct is still sent, just without
                    // PackageDetails.
                    if (package.PackageProduct != null)
                    {
                        List<PackageDetail> details = new List<PackageDetail>();
                        foreach (var proeb in package.PackageProduct)
                        {
                            PackageDetail psm = new PackageDetail();
                            psm.Sku = proeb.EbayItem.SKU;
                            psm.Quantity = proeb.Quantity;
                            // A LotSize of zero or less becomes a ratio of 1, so the conversion
                            // ratio is never below 1.
                            psm.ConversionRatio = proeb.EbayItem.LotSize > 0 ? proeb.EbayItem.LotSize :1;
                            psm.OnlineId = proeb.EbayItem.ItemID;
                            psm.OrderNumber = proeb.EbayItem.OrderID;
                            psm.IsPre = isPre;
                            // When the listing is in the pool, the detail takes a share of the
                            // pooled amounts. Packages are visited in order and each partial share
                            // shrinks the pool, so the package that finally holds the remaining
                            // quantity takes exactly what is left, with no rounding loss.
                            if (dicPros.Keys.Contains(proeb.EbayItem.ItemID.ToString()))
                            {
                                // Equal quantity means this package holds everything still pooled
                                // for the listing, so the remaining amounts are taken whole.
                                if(dicPros[proeb.EbayItem.ItemID.ToString()].Quantity == proeb.Quantity)
                                {
                                    psm.EscrowFee = dicPros[proeb.EbayItem.ItemID.ToString()].EscrowFee;
                                    psm.TotalPrice = dicPros[proeb.EbayItem.ItemID.ToString()].TotalPrice;
                                    psm.LogisticsCost = dicPros[proeb.EbayItem.ItemID.ToString()].SellerLogisticsCost;
                                }
                                else
                                {
                                    // Proportional share. With 3 units pooled at TotalPrice 30 and
                                    // logistics 6, a package holding 1 unit gets 30/3*1 = 10 and
                                    // 6/3*1 = 2. The pool then drops to 2 units, 20 and 2*2 = 4,
                                    // so a later package with 2 units hits the equal-quantity
                                    // branch and takes 20 and 4.
                                    decimal _price = dicPros[proeb.EbayItem.ItemID.ToString()].EscrowFee / dicPros[proeb.EbayItem.ItemID.ToString()].Quantity * proeb.Quantity;
                                    decimal _total = dicPros[proeb.EbayItem.ItemID.ToString()].TotalPrice / dicPros[proeb.EbayItem.ItemID.ToString()].Quantity * proeb.Quantity;
                                    decimal _cost = dicPros[proeb.EbayItem.ItemID.ToString()].SellerLogisticsCost / dicPros[proeb.EbayItem.ItemID.ToString()].Quantity * proeb.Quantity;

                                    // The pool is reduced in place. The dictionary belongs to this
                                    // invoice's pass only, so the changes are not seen outside
                                    // this iteration.
                                    dicPros[proeb.EbayItem.ItemID.ToString()].Quantity = dicPros[proeb.EbayItem.ItemID.ToString()].Quantity - proeb.Quantity;
                                    dicPros[proeb.EbayItem.ItemID.ToString()].EscrowFee = dicPros[proeb.EbayItem.ItemID.ToString()].EscrowFee - _price;
                                    dicPros[proeb.EbayItem.ItemID.ToString()].TotalPrice = dicPros[proeb.EbayItem.ItemID.ToString()].TotalPrice - _total;
                                    dicPros[proeb.EbayItem.ItemID.ToString()].SellerLogisticsCost = dicPros[proeb.EbayItem.ItemID.ToString()].SellerLogisticsCost - _cost;

                                    psm.EscrowFee = _price;
                                    psm.TotalPrice = _total;
                                    psm.LogisticsCost = _cost;
                                }
                            }

                            // UnitPrice is the raw StartPrice. The USD rate that GetDeliveryOrder
                            // applies to order-side prices is not applied here.
                            psm.UnitPrice = (decimal)proeb.EbayItem.StartPrice;

                            
                            details.Add(psm);
                        }
                        model.Package.PackageDetails = details.ToArray();
                    }
                    model.Package.EShopId = CurrentShop.ShopId;
                    model.ShipOrders = orders.ToArray();
                    try
                    {
                        // A false return is turned into an exception, so both failure paths end in
                        // the same catch.
                        if (!inventoryclient.Delivery(model, false))
                        {
                            throw new Exception(message + "时出现未知错误。");
                        }

                        // Each successful send raises the package's DeliveryCount by one and
                        // clears its stored upload error, first in the database and then on the
                        // package object.
                        var deliveryCount = package.DeliveryCount + 1;
                        _dal.UpdatePackageDeliveryCount(package.PackageId, deliveryCount, string.Empty);
                        package.DeliveryCount = deliveryCount;
                        package.UploadErrorMessage = string.Empty;
                        sucessCount++;
                        successnum++;
                    }
                    catch (Exception e)
                    {
                        // On failure the invoice is marked straight away, and the error is stored
                        // on the package and in the database with the unchanged delivery count.
                        // The stored error is the exception message prefixed with the bracketed
                        // operation label.
                        failureCount++;
                        MemberMark mark;
                        // The mark is chosen by isPre alone. If the mark is missing from MarkBLL
                        // (FirstOrDefault returns null), marking is skipped rather than failing.
                        if (isPre)
                        {
                            mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 107); //预扣/预报可提交失败未知原因 标记为已处理
                        }
                        else
                        {
                            mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 106); //兑减/出库可提交失败未知原因 标记为已处理
                        }

                        if (mark != null)
                        {
                            AddMark(new[] { invoiceList[i] }, new[] { mark });
                        }

                        package.UploadErrorMessage = "[" + message + "] " + e.Message;
                        _dal.UpdatePackageDeliveryCount(package.PackageId, package.DeliveryCount, package.UploadErrorMessage);
                    }
                }

                // An invoice qualifies for the success mark only when every one of its packages
                // went through.
                if (invoiceList[i].ContainPackage.Length == successnum)
                {
                    updateInvoice.Add(invoiceList[i]);
                }
            }

            // Success marks are added in a single AddMark call after the loop, covering every
            // fully delivered invoice.
            if (updateInvoice.Count > 0)
            {
                MemberMark mark;

                // The forecast and stock-out flows each look up their own success mark by SeqId. A
                // missing mark leaves the invoices unmarked.
                if (isPre)
                {
                    mark = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == 105); //已预扣 标记为已处理
                }
                else
                { 
                    mark = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == 104); //已兑减 标记为已处理
                }

                if (mark != null)
                {
                    this.AddMark(updateInvoice.ToArray(), new[] { mark });
                }
            }

            // Counts are per package, so an invoice with three packages can add up to three to
            // either count.
            return new OperateResult(sucessCount, failureCount);
        }

        /// <summary>
        /// Converts one EbayOrder into the inventory contract's Order, multiplying amounts by the
        /// current USD rate. Items without a SKU keep their own StartPrice times quantity. The
        /// remaining order total is then spread over items with a SKU in proportion to unit price
        /// times quantity, and the last SKU item absorbs any remainder.
        /// </summary>
        private Order GetDeliveryOrder(EbayOrder order)
        {
            // The rate is read once per call and applied to the shipping cost, the order total and
            // each unit price below.
            decimal rate = (decimal)RateHelper.Current.GetRate("USD");
            Order ord = new Order();
            ord.OrderNumber = order.OrderID.ToString();
            ord.BuyerLogisticsCosts = (decimal)order.ShippingServiceCost * rate;
            ord.EShopId = int.Parse(((Int32)CurrentShop.ShopId).ToString());
            ord.TotalPrice = (decimal)order.Total * rate;

            if (order.ItemArray != null)
            {
                // totalPrice starts as the converted order total. Each SKU-less item's total is
                // subtracted from it, leaving the amount to spread over the SKU items.
                var totalPrice = ord.TotalPrice;

                List<OrderProduct> pros = new List<OrderProduct>();
                foreach (var pro in order.ItemArray)
                {
                    OrderProduct p = new OrderProduct();
                    p.OnlineId = pro.ItemID.ToString();
                    p.Sku = pro.SKU;
                    p.Quantity = pro.QuantityPurchased;
                    p.ConversionRatio = pro.LotSize > 0 ? pro.LotSize : 1;
                    p.UnitPrice = (decimal)pro.StartPrice * rate;

                    // Only SKU-less items get a TotalPrice in this loop; SKU items are priced in
                    // the loop below.
                    if (string.IsNullOrWhiteSpace(pro.SKU))
                    {
                        p.TotalPrice = (decimal)pro.StartPrice * (decimal)pro.QuantityPurchased * rate;
                        totalPrice -= p.TotalPrice;
                    }

                    // Seller shipping cost is always zero on these products, so the
                    // SellerLogisticsCost pooled in Delivery sums zeros.
                    p.SellerLogisticsCost = Decimal.Zero;
                    pros.Add(p);
                }

                // Worked example: rate 1, order total 100, no SKU-less items, SKU items A (unit
                // 30, qty 1) and B (unit 50, qty 1). A gets 30/100 of 100 = 30. B is last, so it
                // gets 100 - 30 = 70 rather than its own 50. The surplus of the order total over
                // the listed prices lands on the last item.
                var cps = pros.Where(p => !string.IsNullOrWhiteSpace(p.Sku)).ToList();
                decimal proTotalPrice = 0;
                foreach (var pro in cps)
                {
                    // The last item is recognized by reference comparison with the list's last
                    // element. It receives totalPrice minus what earlier items got, so the SKU
                    // items add up exactly to totalPrice.
                    if (pro == cps[cps.Count - 1])
                    {
                        pro.TotalPrice = totalPrice - proTotalPrice;
                        break;
                    }
                    // Precondition: totalPrice must be nonzero when there are two or more SKU
                    // items, since decimal division by zero throws DivideByZeroException. The
                    // ratio is taken against the remaining totalPrice but multiplied by the full
                    // ord.TotalPrice; the two differ only when SKU-less items exist.
                    var p = pro.UnitPrice * (decimal)pro.Quantity / totalPrice;
                    // Each share is rounded to 4 decimals, with midpoints rounded away from zero.
                    pro.TotalPrice = Math.Round(p * ord.TotalPrice, 4, MidpointRounding.AwayFromZero);
                    proTotalPrice += pro.TotalPrice;
                }
                ord.Products = pros.ToArray();

            }

            // Customer data comes from the order's eBay address. The country code is set both on
            // the customer and on the order.
            Customer customer = new Customer();
            customer.EShopType = ShopType.Ebay.ToString();
            customer.CustomerOnlineId = order.Address.BuyerUserID;
            customer.CustomerName = order.Address.Name;
            customer.Phone = order.Address.Phone;
            customer.Email = order.Address.Email;
            customer.CountryCode = order.Address.Country.ToString();
            ord.CountryCode = order.Address.Country.ToString();
            ord.Customer = customer;

            return ord;
        }

        /// <summary>
        /// Assigning a different value raises PropertyChanged and then SelectedFilterChanged.
        /// Reassigning the current value raises nothing and does not recount.
        /// </summary>
        public OrderFilterConditions SelectFilterItem
        {
            get { return _selectFilterItem; }
            set
            {
                if (_selectFilterItem != value)
                {
                    _selectFilterItem = value;
                    this.OnPropertyChanged("SelectFilterItem");

                    // Handlers receive null as their EventArgs.
                    this.OnSelectedFilterChanged(null);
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
                    this.OnPropertyChanged("ExportSheet");
                }
            }
        }

        private ObservableCollection<ExcelTemplateInfo> _wornexportSheet;

        public ObservableCollection<ExcelTemplateInfo> WornExportSheet
        {
            get { return _wornexportSheet; }
            set
            {
                if (_wornexportSheet != value)
                {
                    _wornexportSheet = value;
                    this.OnPropertyChanged("WornExportSheet");
                }
            }
        }


        protected virtual void OnSelectedFilterChanged(EventArgs e)
        {
            if (SelectedFilterChanged != null)
            {
                SelectedFilterChanged(this, e);
            }
        }

        /// <summary>
        /// Raised only from the SelectFilterItem setter.
        /// </summary>
        public event EventHandler SelectedFilterChanged;

        /// <summary>
        /// Row predicate over a plain object. Anything other than an EbayInvoice is rejected.
        /// Otherwise the invoice must pass, in short-circuit order, the selected category, the
        /// committed search criteria and the custom filter conditions.
        /// </summary>
        public Boolean Filter(Object item)
        {
            EbayInvoice invoice = item as EbayInvoice;
            return
                invoice != null
                && SelectedCategory.Filter(invoice)
                && SearchValue.Filter(invoice)
                && OrderFilterConditions.Filter(invoice,this.SelectFilterItem)
                ;
        }

        /// <summary>
        /// Recomputes every Category.Count from Datas using only the search criteria and custom
        /// filter conditions, not the selected category, so each tab shows how many rows it would
        /// display under the current search. Exception invoices are counted in the Exception slot
        /// and never under their status slot.
        /// </summary>
        public void ReCount()
        {
            // Nine slots, one per CategoryName value 0 to 8. A LocalStatus whose byte value is 9
            // or more would throw IndexOutOfRangeException below.
            Int32[] countList = new Int32[9];
            if (this.Datas != null)
            {
                
                foreach (EbayInvoice invoice in this.Datas)
                {
                    if (this.SearchValue.Filter(invoice) && OrderFilterConditions.Filter(invoice,this.SelectFilterItem))
                    {
                        // Slot 7 is the All tab, so it counts every invoice that passes the
                        // search, exception or not.
                        countList[7]++;
                        if (IsException(invoice))
                        {
                            countList[8]++;
                        }
                        else
                        {
                            // Relies on LocalStatus byte values matching the CategoryName byte
                            // values of the tabs that read them.
                            countList[(Byte)invoice.LocalStatus]++;
                        }
                    }
                }
            }

            // Every category is overwritten, so with Datas null (before EndInitialize) all counts
            // are reset to zero.
            foreach (var category in this.Categories)
            {
                category.Count = countList[(Byte)category.CategoryName];
            }
        }

        #region 分类

        /// <summary>
        /// The category tabs, created once in the constructor; only ReCount changes their counts.
        /// </summary>
        public Category[] Categories { get; private set; }

        public EbayPaymentStatusCodeType[] SearchOrderStatusItems { get { return SearchInfo.SearchStatusList; } }

        public EbayOrderDateType[] SearchDateTypeItems { get { return SearchInfo.SearchDateTypeItems; } }

        private Category _selectedCagegory;

        /// <summary>
        /// A change raises PropertyChanged, then SelectedCategoryChanged with the new and old
        /// values, then recounts. Assigning the current value does nothing.
        /// </summary>
        public Category SelectedCategory
        {
            get
            {
                return
                     _selectedCagegory;
            }
            set
            {
                if (_selectedCagegory != value)
                {
                    Category oldValue = _selectedCagegory;
                    _selectedCagegory = value;
                    OnPropertyChanged("SelectedCategory");

                    OnSelectedCategoryChanged(new ChangedEventArgs<Category>(value, oldValue));
                    // The recount runs after the handlers, so a handler reading counts sees the
                    // previous values.
                    this.ReCount();
                }
            }
        }

        protected virtual void OnSelectedCategoryChanged(ChangedEventArgs<Category> e)
        {
            if (SelectedCategoryChanged != null)
            {
                SelectedCategoryChanged(this, e);
            }
        }

        public event EventHandler<ChangedEventArgs<Category>> SelectedCategoryChanged;

        /// <summary>
        /// An invoice counts as an exception when any of its marks has MType Exception; null Marks
        /// means it is not an exception. The method is static so Category.Filter can call it.
        /// </summary>
        private static Boolean IsException(EbayInvoice invoice)
        {
            if (invoice.Marks != null)
            {
                foreach (MemberMark mark in invoice.Marks)
                {
                    //异常标记
                    if (mark.MType == MarkType.Exception)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Created once in the constructor. Filter and ReCount read its committed criteria, not the
        /// fields being edited.
        /// </summary>
        public SearchInfo SearchValue { get; private set; }

        private ReportTemplatesBLL _reportTemplatesBLL;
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

        private Boolean _isWaiting;
        /// <summary>
        /// Any change of the waiting flag also clears Message. That is why callers set IsWaiting
        /// before writing a progress Message.
        /// </summary>
        public Boolean IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    // Clearing runs both when waiting starts and when it ends, so a progress
                    // message never outlives the operation.
                    Message = String.Empty;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private String _message;

        public String Message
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

        #endregion

        #region 显示状态

        /// <summary>
        /// Display groups, created once in the constructor.
        /// </summary>
        public EbayOrderGroup[] DisplayGroups { get; private set; }

        public void SetMessage(string message)
        {
            Message = message;
        }

        private EbayOrderGroup _selectedDisplayGroup;

        /// <summary>
        /// A change raises PropertyChanged, then SelectedDisplayGroupChanged with the new and old
        /// group.
        /// </summary>
        public EbayOrderGroup SelectedDisplayGroup
        {
            get { return _selectedDisplayGroup; }
            set
            {
                if (_selectedDisplayGroup != value)
                {
                    EbayOrderGroup oldValue = _selectedDisplayGroup;
                    _selectedDisplayGroup = value;
                    OnPropertyChanged("SelectedDisplayGroup");
                    OnSelectedDisplayGroupChanged(new ChangedEventArgs<EbayOrderGroup>(value, oldValue));
                }
            }
        }

        protected virtual void OnSelectedDisplayGroupChanged(ChangedEventArgs<EbayOrderGroup> e)
        {
            if (SelectedDisplayGroupChanged != null)
            {
                SelectedDisplayGroupChanged(this, e);
            }
        }

        public event EventHandler<ChangedEventArgs<EbayOrderGroup>> SelectedDisplayGroupChanged;

        #endregion

        /// <summary>
        /// In-memory invoices for the shop. Only EndInitialize replaces the whole collection; other
        /// members edit it through the ForThread extension helpers.
        /// </summary>
        private ObservableCollection<EbayInvoice> _datas;

        public ObservableCollection<EbayInvoice> Datas
        {
            get { return _datas; }
            private set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }

        #region 数据库操作与内存数据刷新

        #region 数据库操作

        /// <summary>
        /// Routes one downloaded order. An order not in any in-memory invoice becomes a new
        /// invoice, inserted in the database and added to Datas. A known order is either rebuilt
        /// into a fresh invoice (isCover) or refreshed inside its current invoice, which keeps that
        /// invoice and its other orders.
        /// </summary>
        private void UpdateOrInsertEbyaOrder(EbayOrder item, Boolean isCover)
        {
            // The lookup searches each invoice's contained orders, so an order that was merged
            // into a larger invoice is still found.
            var data = FindForMemory(item.OrderID);
            if (data == null)
            {
                data = new EbayInvoice(item);
                _dal.Insert(data);
                AddForMenory(data);
            }
            else
            {
                // isCover comes straight from the DownloadOrder caller and applies to every order
                // in that download.
                if (isCover)
                {
                    UpdateInvoice(data, item);
                }
                else
                {
                    UpdateInvoiceOrder(data, item);
                }
            }
        }

        /// <summary>
        /// Replaces an invoice with a new one built from the order, keeping the old SeqID so the
        /// database row is updated rather than duplicated. For orders with two or more items, it
        /// first removes invoices in the Delete local status whose order id equals one of the
        /// items' OrderLineItemIDs, from memory and from the database.
        /// </summary>
        private void UpdateInvoice(EbayInvoice oldInvoice, EbayOrder order)
        {
            if (order.ItemArray.Length >= 2)
            {
                // Pre-check: the per-item lookups run only if at least one invoice in Datas is in
                // the Delete status.
                if (Datas.Where(i => i.LocalStatus == EbayOrderLoaclStatusCode.Delete).Count() > 0)
                {
                    // Each line item id is looked up as an order id via FindForMemory, so only
                    // invoices whose contained order carries that id are affected.
                    foreach (var TransactionID in order.ItemArray.Select(i => i.OrderLineItemID).ToArray())
                    {
                        EbayInvoice deleteInvoice = FindForMemory(TransactionID);

                        if (deleteInvoice != null && deleteInvoice.LocalStatus == EbayOrderLoaclStatusCode.Delete)
                        {
                            Datas.RemoveForThread(deleteInvoice);
                            _dal.DeleteInvoice(deleteInvoice);
                        }
                    }
                }
            }

            // The new invoice is built from the order alone; apart from SeqID, nothing from the
            // old invoice is copied here.
            EbayInvoice data = new EbayInvoice(order);
            data.SeqID = oldInvoice.SeqID;
            _dal.UpdateInvoice(oldInvoice, data);
            var olds = new[] { oldInvoice };
            var news = new[] { data };
            // The memory swap removes the old object and adds the new one, so any reference still
            // held to the old invoice no longer reflects Datas.
            UpdateForMemory(news, olds);
        }

        /// <summary>
        /// Refreshes one order inside an existing invoice without rebuilding it. The matching
        /// contained order is refreshed and saved, and its PayPal details become the invoice's.
        /// Then the invoice's local status is recomputed from all its orders.
        /// </summary>
        private void UpdateInvoiceOrder(EbayInvoice invoice, EbayOrder order)
        {
            List<EbayOrder> newEbayOrder = new List<EbayOrder>();
            foreach (EbayOrder eborder in invoice.ContainOrders)
            {
                if (eborder.OrderID == order.OrderID)
                {
                    // The matching order is refreshed from the downloaded one via EbayOrder.Clone
                    // before its PayPal details and items are read.
                    EbayOrder.Clone(order, eborder);
                    invoice.PayPalDetails = eborder.PayPalDetails;
                    invoice.RefreshPaymentStatus();
                    foreach (EbayItem pro in eborder.ItemArray)
                    {
                        EbayItem item = invoice.Items.First(i => i.OrderLineItemID == pro.OrderLineItemID);
                        invoice.Items.ToList().Remove(item);
                        invoice.Items.ToList().Add(pro);
                    }
                    _dal.UpdateOrder(invoice.SeqID, eborder);
                }
                // Every contained order is kept in its original position, matched or not.
                newEbayOrder.Add(eborder);
            }
            invoice.ContainOrders = newEbayOrder.ToArray();
            // Each order yields a local status: shipped gives SendOff, completed but unpaid gives
            // WaitPayment, and anything else uses EbayInvoice's mapping of the eBay status. The
            // invoice status changes only when all orders agree; for example, one shipped and one
            // unshipped order leave the status as it was.
            var shs = new List<EbayOrderLoaclStatusCode>();
            foreach (var item in newEbayOrder)
            {
                EbayOrderLoaclStatusCode sh;
                if (item.ShippedTime != null)
                {
                    sh = EbayOrderLoaclStatusCode.SendOff;
                }
                else if ((item.OrderStatus == EbayOrderStatusCodeType.Completed) && (item.PaidTime == null))
                {
                    sh = EbayOrderLoaclStatusCode.WaitPayment;
                }
                else
                {
                    sh = EbayInvoice.GetLoaclStatus(item.OrderStatus);
                }
                shs.Add(sh);
            }
            var list = shs.Distinct().ToArray();
            if (list.Length == 1)
            {
                UpdateOrderLocalStatus(invoice.SeqID, list[0]);
                invoice.LocalStatus = list[0];
            }
            // A new update time is always fetched from the database, even when the status was left
            // unchanged.
            invoice.UpdateTime = this._dal.UpdateInvoiceTime(invoice.SeqID);
            this.UpdateForMenory(invoice);
        }

        private DateTime UpdateOrderLocalStatus(Int64 invoiceSeqID, EbayOrderLoaclStatusCode status)
        {
            return _dal.SetLocalStatus(invoiceSeqID, status);
        }

        #endregion

        #region 内存数据操作

        /// <summary>
        /// Returns the first in-memory invoice containing an order with this id, or null. Invoices
        /// with null ContainOrders are skipped.
        /// </summary>
        private EbayInvoice FindForMemory(String orderId)
        {
            return Datas.FirstOrDefaultForThread(
                        i => (i.ContainOrders != null && (i.ContainOrders.Contains(o => o.OrderID == orderId)))
                        );
        }

        private void AddForMenory(EbayInvoice item)
        {
            Datas.AddForThread(item);
        }

        /// <summary>
        /// Hands an invoice that was edited in place to Datas.InsertOrReplaceForThread so the
        /// collection entry is refreshed.
        /// </summary>
        private void UpdateForMenory(EbayInvoice item)
        {
            Datas.InsertOrReplaceForThread(item);
        }

        /// <summary>
        /// All old invoices are removed before any new one is added. Merge, split and overwrite all
        /// come through here after their database save.
        /// </summary>
        private void UpdateForMemory(EbayInvoice[] newInvoices, EbayInvoice[] oldInvoices)
        {
            foreach (var oldInvoice in oldInvoices)
            {
                Datas.RemoveForThread(oldInvoice);
            }
            foreach (var newInvoice in newInvoices)
            {
                Datas.AddForThread(newInvoice);
            }
        }

        private void RemoveForMemory(EbayInvoice invoice)
        {
            Datas.RemoveForThread(invoice);
        }

        #endregion

        #endregion

        #region 初始化

        /// <summary>
        /// First half of initialization. It loads the shop's invoices from the database and
        /// resolves the report templates, returning the array without storing it; Datas is
        /// unchanged until EndInitialize. IsWaiting is cleared in finally, whether loading succeeds
        /// or throws.
        /// </summary>
        public EbayInvoice[] BeginInitialize()
        {
            try
            {
                IsWaiting = true;
                // Message is set after IsWaiting because the IsWaiting setter clears Message.
                Message = Lang.InitializingMessage;
                ReportTemplatesBLL = JSON.GTA.BLL.ReportTemplatesBLL.EnsureInstanceEbayOrders;
                return _dal.GetEbayInvoce();
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Second half of initialization. It replaces Datas with the loaded invoices, using an
        /// empty collection for null, marks the instance initialized and recounts.
        /// </summary>
        public void EndInitialize(EbayInvoice[] invoice)
        {
            if (invoice != null)
            {
                this.Datas = new ObservableCollection<EbayInvoice>(invoice);
            }
            else
            {
                this.Datas = new ObservableCollection<EbayInvoice>();
            }
            // From here on MergeAll is allowed to run.
            this._isInitialized = true;
            this.ReCount();
        }

        #endregion

        #region 更新订单

        /// <summary>
        /// 下载订单
        /// </summary>
        /// <param name="startTime">订单生成起始时间</param>
        /// <param name="endTime">订单生成终止时间</param>
        /// <param name="orderStatusArray">订单状态</param>
        /// <param name="orderID">订单号</param>
        public void DownloadOrder(DateTime? startTime, DateTime? endTime, EbayOrderStatusCodeType[] orderStatusArray, String[] orderID, Boolean isCover, GTATask task, DateTime? modStartTime, DateTime? modEndTime)
        {
            // Downloads orders for each requested status, page by page, and stores each one
            // through UpdateOrInsertEbyaOrder, reporting the stored count and a percentage to the
            // task. Any exception ends the download without being rethrown; orders already stored
            // stay. The finally block still recounts and clears IsWaiting.
            try
            {
                Int32 totalPageNumber;
                // angle is the progress percentage shown through the task message.
                Double angle = 0;
                Int32 successCount = 0;
                Int32 currentPage = 1;
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = EbayLang.DownLoadOrder;
                    task.Message = String.Format(EbayLang.DownLoadOrderInfo, successCount, angle);
                }
                
                // 开始下载，之前先清除缓存，以免获取到以前的配置
                var declareBLL = InventoryDeclareBLL.EnsureInstance();
                declareBLL.ClearCache();

                foreach (EbayOrderStatusCodeType orderStatus in orderStatusArray)
                {
                    // The loop's upper bound currentPage is raised after the first call to the
                    // page count the API reports, so page 1 tells the loop how many pages exist. A
                    // reported total of zero or less is treated as one page.
                    for (Int32 page = 1; page <= currentPage; page++)
                    {
                        var orders = _api.GetOrderList(startTime, endTime, orderStatus, page, out totalPageNumber, orderID, modStartTime, modEndTime);
                        currentPage = totalPageNumber <= 0 ? 1 : totalPageNumber;
                        // Each page contributes 100/pages, split into one step before its orders
                        // and one step per order. In a 2-page result, a page of 4 orders adds 50/5
                        // five times, which is 50.
                        Double subAngle = 100d / currentPage;
                        angle += subAngle / ((orders.Length) + 1);
                        for (Int32 i = 0; i < orders.Length; i++)
                        {
                            //保存订单时，根据配置，获取配置中的申报信息，赋值给订单产品的各个字段
                            var setter = SettingBLL.CreateInstance().GetDeclareSetter(CurrentShop);
                            // In inventory declare mode, each item's declare fields are filled
                            // from inventory data before the order is saved. The shop's declare
                            // setter is fetched again for every order.
                            if (setter.DecalreReadWay == DeclareSetterInfo.DecalreReadType.Inventory)
                            {
                                foreach (var item in orders[i].ItemArray)
                                {
                                    this.SetInventoryDeclare(item); 
                                }
                            }

                            UpdateOrInsertEbyaOrder(orders[i], isCover);
                            angle += subAngle / ((orders.Length) + 1);
                            successCount++;
                            // A recount after every stored order keeps the tab counts current
                            // during a long download.
                            this.ReCount();
                            if (task != null)
                            {
                                task.CheckIsPause();
                                task.Title = EbayLang.DownLoadOrder;
                                task.Message = String.Format(EbayLang.DownLoadOrderInfo, successCount, angle);
                            }
                        }
                    }
                }



                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = EbayLang.DownLoadOrderOver;
                    task.Message = String.Format(EbayLang.DownLoadOrderInfoOver, successCount, angle);
                }
            }
            catch
            {
            }
            finally
            {
                this.ReCount();
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 获取EbayItem申报信息
        /// </summary>
        /// <param name="item"></param>
        public void SetInventoryDeclare(EbayItem item)
        {
            //初始化librarybll类,从库存资料配置中获取订单产品对应的申报信息
            var libraryBLL = InventoryBLL.EnsureInstance();
            // Declare data is looked up by the item's SKU. When nothing is found, only the
            // declared value and weight are set, falling back to current price and weight; names
            // stay as they are.
            var product = libraryBLL.GetDeclareProduct(item.SKU);

            //根据申报信息对订单产品的各个属性赋值
            if (product != null)
            {
                // The English declare name replaces CategoryName only when present. The Chinese
                // name falls back to CategoryName, which may have just been replaced.
                if (!string.IsNullOrWhiteSpace(product.ENDeclareName))
                {
                    item.CategoryName = product.ENDeclareName;
                }
                if (!string.IsNullOrWhiteSpace(product.CHDeclareName))
                {
                    item.CategoryNameCN = product.CHDeclareName;
                }
                else
                {
                    item.CategoryNameCN = item.CategoryName;
                }
                //若申报价>0，则赋值，否则用售价
                if (product.DeclaredValue != null && product.DeclaredValue > 0M)
                {
                    item.DeclaredValue = (product.DeclaredValue).ToDouble(0);
                }
                else
                {
                    item.DeclaredValue = item.CurrentPrice;
                }
                //若申报重量>0，则赋值，否则用配置中重量
                if (product.Weight != null && product.Weight > 0M)
                {
                    item.DeclaredWeight = (product.Weight).ToDouble(0.01);
                }
                else
                {
                    item.DeclaredWeight = item.Weight;
                }

                // Inventory name and positions are copied whenever a product is found, even if
                // they are empty.
                item.InventoryName = product.Name;
                item.InventoryPositions = product.Positions;
            }
            else
            {
                //若库存资料为空，则申报价用售价，申报重量用配置中重量
                item.DeclaredValue = item.CurrentPrice;
                item.DeclaredWeight = item.Weight;
            }
        }
#endregion

        #region 方法

        /// <summary>
        /// Returns the cached instance for the shop's id, creating it on first use. The lock makes
        /// concurrent first calls for one shop share a single instance. The key is only ShopId, so
        /// a later call with a different OnlineShop object of the same id gets the instance built
        /// for the first one.
        /// </summary>
        public static OrderBLL CreateInstance(OnlineShop currentShop)
        {
            lock (_instances)
            {
                OrderBLL result;
                if (!_instances.TryGetValue(currentShop.ShopId, out result))
                {
                    result = new OrderBLL(currentShop);
                    _instances[currentShop.ShopId] = result;
                }
                return result;
            }
        }

        /// <summary>
        /// 更新发件地址
        /// </summary>
        public void UpdateAddresss(EbayInvoice[] invoices, AddressOwnerCode owner)
        {
            // Copies either the PayPal address or the eBay address of each invoice's first order
            // into the invoice address. An invoice counts as a success when that source address
            // has a non-blank Name, otherwise as a failure. Any other owner value changes nothing
            // but still shows a 0/0 summary.
            Int32 successCount = 0;
            Int32 failureCount = 0;
            try
            {
                IsWaiting = true;
                if (owner == AddressOwnerCode.PayPal)
                {
                    foreach (var item in invoices)
                    {
                        if (!string.IsNullOrWhiteSpace(item.ContainOrders[0].PaypalAddress.Name))
                        {
                            EbayAddress address = item.ContainOrders[0].PaypalAddress;
                            address.AddressOwner = AddressOwnerCode.PayPal;
                            // The PayPal address is given the buyer id from the eBay address
                            // before it is saved.
                            address.BuyerUserID = item.ContainOrders[0].Address.BuyerUserID;
                            UpdateAddress(item, address);
                            successCount++;
                        }
                        else
                        {
                            failureCount++;
                        }
                    }
                }
                else if (owner == AddressOwnerCode.eBay)
                {
                    foreach (var item in invoices)
                    {
                        if (!string.IsNullOrWhiteSpace(item.ContainOrders[0].Address.Name))
                        {
                            EbayAddress address = item.ContainOrders[0].Address;
                            address.AddressOwner = AddressOwnerCode.eBay;
                            UpdateAddress(item, address);
                            successCount++;
                        }
                        else
                        {
                            failureCount++;
                        }
                    }
                }
                UserInterfaceFactory.Message.ShowMessage(String.Format(EbayLang.UpdateAddress, successCount, failureCount));
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Saves only when the address differs, i.e. CompareTo is non-zero. The DAL returns the new
        /// update time, and then the values are copied into the invoice's own address object.
        /// </summary>
        public void UpdateAddress(EbayInvoice invoice, EbayAddress address)
        {
            //地址变化才更新地址信息
            if (invoice.Address.CompareTo(address) != 0)
            {
                invoice.UpdateTime = this._dal.UpdateAddress(invoice, address);
                EbayAddress.Clone(address, invoice.Address);
            }
        }

        #region 下载PayPal地址

        /// <summary>
        /// Fetches a PayPal address for each single-order invoice. It uses the first qualifying
        /// PayPal transaction and tries the seller emails in order until a lookup returns an
        /// address, which is saved and set on the order. Merged invoices and invoices without a
        /// qualifying transaction count as failures. The task shows running success and failure
        /// counts after each invoice.
        /// </summary>
        public void DownloadPaypalAddress(EbayInvoice[] invoices, PaypalEmailInfo[] paypalEmail, GTATask task)
        {

            Int32 successCount = 0;
            Int32 failureCount = 0;
            foreach (EbayInvoice invoice in invoices)
            {
                if (invoice.ContainOrders != null && invoice.ContainOrders.Count() == 1)
                {
                    EbayAddress paypalAddress = new EbayAddress();
                    // A qualifying transaction references an external transaction id that is
                    // non-blank and not the literal "SIS". Only the first qualifying transaction
                    // is looked up.
                    EbayPayPalTransactionDetails[] paypaldetails = invoice.PayPalDetails.Where(p => p.TransactionReferenceCodeType == TransactionReferenceCode.ExternalTransactionID && !string.IsNullOrWhiteSpace(p.ExternalTransactionID) && p.ExternalTransactionID != "SIS").ToArray();
                    if (paypaldetails.Count() > 0)
                    {
                        foreach (var email in paypalEmail)
                        {
                            paypalAddress = this._paypalAPI.GetTransactionDetails(paypaldetails[0].ExternalTransactionID, email.PaypalEmail);
                            if (paypalAddress != null)
                            {
                                _dal.SavePaypalAddress(paypalAddress, invoice.ContainOrders[0].OrderID);
                                invoice.ContainOrders[0].PaypalAddress = paypalAddress;
                                successCount++;
                                // The break stops at the first email that yields an address, so
                                // later emails are not queried.
                                break;
                            }
                        }
                    }
                    else
                    {
                        failureCount++;
                    }
                    // paypalAddress starts as a new non-null object. A failure is added here only
                    // when the last lookup tried returned null.
                    if (paypalAddress == null)
                    {
                        failureCount++;
                    }

                }
                else
                {
                    failureCount++;
                }
                if (task != null)
                {
                    task.CheckIsPause();
                    task.Title = EbayLang.DownloadPayPal;
                    task.Message = string.Format(EbayLang.DownloadingPayPal, successCount, failureCount);
                }
            }
            if (task != null)
            {
                task.CheckIsPause();
                task.Title = EbayLang.DownloadPayPalOver;
                task.Message = string.Format(EbayLang.DownloadingPayPal, successCount, failureCount);
            }
        }

        #endregion


        #region 下载某个订单的PayPal地址

        /// <summary>
        /// Single-invoice form of DownloadPaypalAddress. It uses the same transaction filter and
        /// email order, but reports a failed lookup or a merged invoice with a message instead of
        /// counting.
        /// </summary>
        public void UpdatePaypalAddress(EbayInvoice invoice, PaypalEmailInfo[] PaypalEmail)
        {
            if (invoice.ContainOrders != null && invoice.ContainOrders.Count() == 1)
            {
                EbayAddress paypalAddress = new EbayAddress();
                EbayPayPalTransactionDetails[] paypaldetails = invoice.PayPalDetails.Where(p => p.TransactionReferenceCodeType == TransactionReferenceCode.ExternalTransactionID && !string.IsNullOrWhiteSpace(p.ExternalTransactionID) && p.ExternalTransactionID != "SIS").ToArray();
                if (paypaldetails.Count() > 0)
                {
                    foreach (var emial in PaypalEmail)
                    {
                        paypalAddress = this._paypalAPI.GetTransactionDetails(paypaldetails[0].ExternalTransactionID, emial.PaypalEmail);
                        if (paypalAddress != null)
                        {
                            _dal.SavePaypalAddress(paypalAddress, invoice.ContainOrders[0].OrderID);
                            invoice.ContainOrders[0].PaypalAddress = paypalAddress;
                            break;
                        }

                    }
                }
                if (paypalAddress == null)
                {
                    UserInterfaceFactory.Message.ShowMessage(EbayLang.PayPalAddressFailure);
                }
            }
            else
            {
                UserInterfaceFactory.Message.ShowMessage(EbayLang.MergedOrderDoNotOperate);
            }
        }

        #endregion

        /// <summary>
        /// Merges exactly the selected invoices through Merger. Merger throws for fewer than two
        /// invoices, or for differing addresses among invoices that share the first one's status.
        /// </summary>
        public void MergeSelect(EbayInvoice[] invoice)
        {
            try
            {
                IsWaiting = true;
                Message = Lang.MergingOrders + String.Format(Formats.Progress, 0);
                Merger(invoice);
                this.ReCount();
            }
            finally
            {
                IsWaiting = false;
            }

        }

        /// <summary>
        /// Automatically merges invoices that are waiting to send, have no exception mark and share
        /// a recipient address. A fixed warning is shown first. Before EndInitialize it does
        /// nothing at all.
        /// </summary>
        public void MergeAll(Boolean isMergeAll)
        {
            if (_isInitialized)
            {
                try
                {
                    UserInterfaceFactory.Message.ShowMessage("欧盟已税订单与已税订单,未税订单与未税订单合并时提醒并标记对应的已税或未税以及部分已税:欧盟订单合并,有被海关扣留的风险");
                    IsWaiting = true;
                    Message = Lang.MergingOrders + String.Format(Formats.Progress, 0);

                    #region
                    List<EbayInvoice> datas = new List<EbayInvoice>();
                    // With isMergeAll true, only invoices holding a single order take part. With
                    // false, invoices that are already merged take part as well.
                    datas.AddRange(Datas.Where(i => i.LocalStatus == EbayOrderLoaclStatusCode.WaitSend && !i.IsException && (isMergeAll == false || i.ContainOrders.Count() == 1)));
                    List<Int32> firsts = new List<Int32>();

                    // Greedy grouping: take the first remaining invoice, collect every later one
                    // with an equal address, merge the group if it has two or more, then drop the
                    // group from the list. Example: [A, B, C] where A and C are alike merges A and
                    // C and leaves [B], which is dropped alone on the next pass.
                    while (datas.Count > 0)
                    {
                        firsts.Clear();
                        firsts.Add(0);
                        for (int i = 1; i < datas.Count; i++)
                        {
                            if (datas[i].Address.CompareTo(datas[0].Address) == 0)
                            {
                                firsts.Add(i);
                            }
                        }
                        #region
                        if (firsts.Count >= 2)
                        {
                            EbayInvoice[] invoices = new EbayInvoice[firsts.Count];
                            for (int i = 0; i < firsts.Count; i++)
                            {
                                invoices[i] = datas[firsts[i]];
                            }
                            Merger(invoices);
                            // Indices are removed from highest to lowest, so the earlier indices
                            // in firsts stay valid.
                            for (int i = firsts.Count - 1; i >= 0; i--)
                            {
                                datas.RemoveAt(firsts[i]);
                            }
                        }
                        else
                        {
                            datas.RemoveAt(firsts[0]);
                        }
                        #endregion
                    }
                    #endregion
                    this.ReCount();
                }
                finally
                {
                    IsWaiting = false;
                }
            }
        }

        /// <summary>
        /// Builds one new invoice from several, using the first invoice's address and all their
        /// orders. Invoices with exactly one package pour its products into a single combined
        /// package; invoices with several packages keep them as they are. The database save
        /// replaces the old invoices with the new one, and Datas is then updated the same way.
        /// </summary>
        private void Merger(EbayInvoice[] invoices)
        {
            if (IsCanMerger(invoices))
            {
                UserInterfaceFactory.Message.ShowMessage("欧盟已税订单与已税订单,未税订单与未税订单合并时提醒并标记对应的已税或未税以及部分已税:欧盟订单合并,有被海关扣留的风险");
                // million is the merged invoice. Its status is forced to WaitSend and its update
                // time is taken from the local clock.
                EbayInvoice million = new EbayInvoice();
                EbayAddress.Clone(invoices[0].Address, million.Address);
                List<EbayOrder> containOrders = new List<EbayOrder>();
                List<EbayPackage> containPackages = new List<EbayPackage>();
                List<EbayPackageProduct> packageProducts = new List<EbayPackageProduct>();
                foreach (var invoice in invoices)
                {
                    containOrders.AddRange(invoice.ContainOrders);
                    // Invoices with no packages contribute only their orders.
                    if (invoice.ContainPackage.Count() == 1)
                    {
                        packageProducts.AddRange(invoice.ContainPackage[0].PackageProduct);
                    }
                    else if (invoice.ContainPackage.Count() > 1)
                    {
                        containPackages.AddRange(invoice.ContainPackage);
                    }
                }
                if (packageProducts.Count > 0)
                {
                    // The combined package's id is the smallest owner order id among its products,
                    // by string comparison. Its shipping type comes from the first invoice's first
                    // package, so that invoice must have at least one package when this branch
                    // runs.
                    EbayPackage package = new EbayPackage();
                    package.PackageId = packageProducts.Min(p => p.EbayItem.OwnerOrder.OrderID);
                    package.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(packageProducts);
                    package.ShippingType = invoices[0].ContainPackage[0].ShippingType;
                    package.OwnerInvoice = million;
                    containPackages.Add(package);
                }
                million.ContainOrders = containOrders.ToArray();
                million.ContainPackage = containPackages.ToArray();
                million.LocalStatus = EbayOrderLoaclStatusCode.WaitSend;
                million.UpdateTime = DateTime.Now;
                EbayInvoice[] news = new EbayInvoice[] { million };
                // The database replaces the old invoices before memory does. If SaveInvoices
                // throws, Datas stays unchanged.
                _dal.SaveInvoices(news, invoices);
                UpdateForMemory(news, invoices);
            }
        }

        /// <summary>
        /// Returns true for two or more invoices and throws NORSALIOException otherwise. An invoice
        /// with the same local status as the first but a different address also throws; invoices
        /// with another status are not address-checked.
        /// </summary>
        private Boolean IsCanMerger(EbayInvoice[] invoices)
        {
            if (invoices != null && invoices.Length >= 2)
            {
                for (Int32 i = 1; i < invoices.Length; i++)
                {
                    if (invoices[0].LocalStatus == invoices[i].LocalStatus && invoices[0].Address.CompareTo(invoices[i].Address) != 0)
                    {
                        throw new NORSALIOException(Lang.OrdersCanOnlyMergeTheSameRecipient);
                    }
                }
                return true;
            }
            throw new NORSALIOException(Lang.OnlyTwoMoreOrdersToMerge);
        }

        /// <summary>
        /// 拆分
        /// </summary>
        /// <param name="invoices"></param>
        public void Spit(EbayInvoice[] invoices)
        {
            // All invoices are validated before any is split. One unmerged invoice stops the whole
            // batch with NORSALIOException, and nothing is changed.
            if (invoices != null && invoices.Length != 0)
            {
                foreach (var invoice in invoices)
                {
                    if (invoice.ContainOrders.Length < 2)
                    {
                        throw new NORSALIOException(Lang.OnlyMergedToSplitOrders);
                    }
                }
                foreach (var invoice in invoices)
                {
                    Spit(invoice);
                }
                // One recount after the whole batch, rather than one per invoice.
                this.ReCount();
            }

        }

        /// <summary>
        /// 拆分
        /// </summary>
        /// <param name="invoice"></param>
        public void Spit(EbayInvoice invoice)
        {
            // Splits a merged invoice into one invoice per contained order. Each new invoice gets
            // the merged invoice's address, its status and the source invoice itself. Null
            // invoices and invoices with fewer than two orders are ignored. The database save and
            // memory swap then replace the merged invoice with the new ones.
            if (invoice != null && invoice.ContainOrders.Length >= 2)
            {
                EbayInvoice[] news = new EbayInvoice[invoice.ContainOrders.Length];
                for (Int32 i = 0; i < invoice.ContainOrders.Length; i++)
                {
                    news[i] = new EbayInvoice(invoice.ContainOrders[i], invoice.Address, invoice.LocalStatus, invoice);
                }
                EbayInvoice[] olds = new EbayInvoice[] { invoice };
                _dal.SaveInvoices(news, olds);
                UpdateForMemory(news, olds); 
            }

        }

        /// <summary>
        /// 删除订单
        /// </summary>
        public void DeleteInvoice(EbayInvoice[] invoice)
        {
            try
            {
                IsWaiting = true;
                // Each invoice is deleted from the database, then from memory, with a recount
                // after each. An exception stops the loop and leaves earlier deletions in place.
                // Progress uses the zero-based index, so the last step shows (n-1)/n of 100.
                for (int j = 0; j < invoice.Length; j++)
                {
                    _dal.DeleteInvoice(invoice[j]);
                    Message = String.Format(Lang.DeletingOrdersFromat, (j * 100d / invoice.Length));
                    RemoveForMemory(invoice[j]);
                    ReCount();
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 标记为异常
        /// </summary>
        public void SetMark(EbayInvoice[] invoice, MarkItem markItem, Boolean isException)
        {
            // Sets one mark item on every invoice, as an exception mark or a normal one.
            // TrySetMark takes the marks by ref; only when it reports a change is the list saved,
            // stored back on the invoice and pushed to Datas. Recount and IsWaiting reset run in
            // finally.
            try
            {
                IsWaiting = true;
                for (Int32 i = 0; i < invoice.Length; i++)
                {
                    MarkType markType = MarkType.Normal;
                    if (isException)
                    {
                        markType = MarkType.Exception;
                    }
                    Message = String.Format(Lang.DoMarkTheSelectedOrders, (i * 100d / invoice.Length));
                    var marks = invoice[i].Marks;
                    if (MarkCollection.TrySetMark(ref marks, markItem, markType))
                    {
                        invoice[i].UpdateTime = _dal.UpdateMark(invoice[i].SeqID, marks);
                        invoice[i].Marks = marks;
                        UpdateForMenory(invoice[i]);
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
        /// Adds each given mark to each invoice via TryAddMark. The resulting list is saved
        /// whenever it is non-empty, even if nothing was added. IsWaiting is left alone, so this
        /// can run inside Delivery's own loop.
        /// </summary>
        public void AddMark(EbayInvoice[] invoices, MemberMark[] marks)
        {
            try
            {
                for (Int32 i = 0; i < invoices.Length; i++)
                {
                    Message = String.Format(Lang.DoMarkTheSelectedOrders, (i * 100d / invoices.Length));
                    var oldMarks = invoices[i].Marks;
                    foreach (MemberMark mark in marks)
                    {
                        MarkCollection.TryAddMark(ref oldMarks, mark);
                    }
                    if (oldMarks.Count() > 0)
                    {
                        invoices[i].UpdateTime = _dal.UpdateMark(invoices[i].SeqID, oldMarks);
                        invoices[i].Marks = oldMarks;
                        UpdateForMenory(invoices[i]);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 移动订单
        /// </summary>
        public void SetLoaclStatus(EbayInvoice[] invoice, EbayOrderLoaclStatusCode loaclStatus, Boolean isShow = true)
        {
            // Moves invoices to a local status. One bulk database update comes first, then each
            // invoice whose status differs is updated in memory, and a recount runs in finally.
            // isShow only decides whether IsWaiting and Message are driven: CompleteSale passes
            // false and SubmitPackageEbayShippingType passes true.
            if (isShow)
            {
                try
                {
                    IsWaiting = isShow;
                    Message = String.Format(EbayLang.MovingTheSelectedOrders);
                    // The bulk update covers every invoice passed in, including those already in
                    // the target status.
                    _dal.SetLocalStatus(invoice, loaclStatus);
                    for (Int32 i = 0; i < invoice.Length; i++)
                    {
                        Message = String.Format(EbayLang.MovingTheSelectedOrders);
                        if (invoice[i].LocalStatus != loaclStatus)
                        {
                            invoice[i].LocalStatus = loaclStatus;
                            UpdateForMenory(invoice[i]);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    ReCount();
                    IsWaiting = false;
                }
            }
            else
            {
                try
                {
                    _dal.SetLocalStatus(invoice, loaclStatus);
                    for (Int32 i = 0; i < invoice.Length; i++)
                    {
                        if (invoice[i].LocalStatus != loaclStatus)
                        {
                            invoice[i].LocalStatus = loaclStatus;
                            UpdateForMenory(invoice[i]);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    ReCount();
                }
            }
        }
        #region 包裹操作

        /// <summary>
        /// Merges two or more packages of one invoice into one, summing the quantities of products
        /// that share an OrderLineItemID. The result is a clone of the package with the smallest id
        /// and keeps that id. The old packages are replaced in the database and on the invoice.
        /// </summary>
        public void MeregPackage(EbayInvoice invoice, EbayPackage[] packages)
        {
            if (invoice == null)
            {
                throw new ArgumentNullException("invoice");
            }
            if (packages == null)
            {
                throw new ArgumentNullException("packages");
            }
            // Fewer than two packages raises ArgumentNullException carrying the at-least-2
            // message.
            if (packages.Length < 2)
            {
                throw new ArgumentNullException("packages", String.Format(Formats.LeastSelectNItems, 2));
            }
            List<EbayPackageProduct> packageProducts = new List<EbayPackageProduct>();
            // The first package's product objects form the base list and have their Quantity
            // increased in place, so they change even before anything is saved. Example: 2 units
            // of line X in the first package plus 3 in the second leave one product with 5.
            packageProducts.AddRange(packages[0].PackageProduct);
            for (int i = 1; i < packages.Length; i++)
            {
                foreach (EbayPackageProduct item in packages[i].PackageProduct)
                {
                    EbayPackageProduct product = packageProducts.FirstOrDefault(p => p.EbayItem.OrderLineItemID == item.EbayItem.OrderLineItemID);
                    if (product == null)
                    {
                        packageProducts.Add(item);
                    }
                    else
                    {
                        product.Quantity += item.Quantity;
                    }
                }
            }
            // The merged package inherits shipping fields from the smallest-id package, not
            // necessarily from packages[0].
            EbayPackage package = GetMinPackage(packages, packageProducts);
            EbayPackage newPackage = CreateNewPackage(package, package.PackageId, packageProducts);
            SavePackages(invoice, new EbayPackage[] { newPackage }, packages);
        }

        /// <summary>
        /// Returns the first package whose id equals the string minimum; ties keep the earlier
        /// package.
        /// </summary>
        private EbayPackage GetMinPackage(EbayPackage[] packages, List<EbayPackageProduct> products)
        {
            String minOrderId = packages.Min(P => P.PackageId);
            EbayPackage newPackage = null;
            foreach (var item in packages)
            {
                if (item.PackageId == minOrderId && newPackage == null)
                {
                    newPackage = item;
                }
            }
            return newPackage;
        }

        /// <summary>
        /// Splits one package into two. Unselected products stay in package A, which keeps the
        /// original id; selected products go to package B. B's id starts from the smallest owner
        /// order id of its products and gets an underscore suffix until it is unique in the
        /// invoice. Nothing happens when the invoice already holds 99 or more packages.
        /// </summary>
        public void SpiltPackage(EbayInvoice invoice, EbayPackage package, SplitItem<EbayPackageProduct>[] sourceItem, SplitItem<EbayPackageProduct>[] spiltItem)
        {
            if (spiltItem == null)
            {
                throw new ArgumentNullException("spiltItem");
            }
            if (invoice.ContainPackage.Length < 99)
            {
                IsWaiting = true;
                Message = String.Empty;
                try
                {
                    List<EbayPackageProduct> packageA = new List<EbayPackageProduct>();
                    List<EbayPackageProduct> packageB = new List<EbayPackageProduct>();
                    foreach (var item in sourceItem)
                    {
                        if (spiltItem.Contains(item))
                        {
                            // Partial selection: a product of 5 with 2 selected becomes 2 in B and
                            // 3 in A, both as new EbayPackageProduct objects. A full selection
                            // moves the original object to B.
                            if (item.Quantity < item.Data.Quantity)
                            {
                                packageB.Add(new EbayPackageProduct(package, item.Data.EbayItem, item.Quantity));
                                packageA.Add(new EbayPackageProduct(package, item.Data.EbayItem, item.Data.Quantity - item.Quantity));
                            }
                            else
                            {
                                packageB.Add(item.Data);
                            }
                        }
                        else
                        {
                            packageA.Add(item.Data);
                        }
                    }
                    // Both halves must be non-empty. Selecting everything or nothing throws
                    // NORSALIOException before any save.
                    if (packageA.Count() == 0)
                    {
                        throw new NORSALIOException(Errors.CannotSelectAllProducts);
                    }
                    if (packageB.Count() == 0)
                    {
                        throw new NORSALIOException(Errors.NotSelectAnyProducts);
                    }
                    String composeA = packageA.Min(o => o.EbayItem.OwnerOrder.OrderID);
                    String composeB = packageB.Min(o => o.EbayItem.OwnerOrder.OrderID);
                    String packageIdA = package.PackageId;
                    // Example: if B's products belong to order 123 and the invoice already has
                    // packages 123 and 123_1, B becomes 123_2.
                    String packageIdB = CreatePackageIdForSplitPackage(invoice, composeB);
                    EbayPackage newPackageA = CreateNewPackage(package, packageIdA, packageA);
                    EbayPackage newPackageB = CreateNewPackage(package, packageIdB, packageB);
                    // Both halves are cloned from the original package, so they share its shipping
                    // fields. The original is removed in the same save.
                    SavePackages(invoice, new EbayPackage[] { newPackageA, newPackageB }, new EbayPackage[] { package });
                }
                finally
                {
                    IsWaiting = false;
                }
            }
        }

        /// <summary>
        /// Saves the package change, then applies it to the invoice. Removed packages are taken out
        /// of the package array by reference and the added ones appended at the end, giving the
        /// invoice a new array.
        /// </summary>
        private void SavePackages(EbayInvoice invoice, EbayPackage[] addPackages, EbayPackage[] removePackages)
        {
            invoice.UpdateTime = _dal.SavePackage(invoice.SeqID, addPackages, removePackages);
            List<EbayPackage> containPackage = new List<EbayPackage>();
            containPackage.AddRange(invoice.ContainPackage);
            foreach (var item in removePackages)
            {
                containPackage.Remove(item);
            }
            containPackage.AddRange(addPackages);
            invoice.ContainPackage = containPackage.ToArray();
        }

        /// <summary>
        /// Returns a clone of the source package with the given id. The product list is wrapped in
        /// a ReadOnlyCollection rather than copied.
        /// </summary>
        private EbayPackage CreateNewPackage(EbayPackage sourcePackage, String oldPackageId, List<EbayPackageProduct> PackageProduct)
        {
            EbayPackage package = sourcePackage.Clone();
            package.PackageId = oldPackageId;
            package.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(PackageProduct);
            return package;
        }

        /// <summary>
        /// Returns newPackageId if no package in the invoice uses it. Otherwise it takes the part
        /// before the first underscore and appends _1, _2 and so on until the id is unused.
        /// Example: with 456_3 taken and 456_1 free, the result is 456_1.
        /// </summary>
        private String CreatePackageIdForSplitPackage(EbayInvoice invoice, String newPackageId)
        {
            Boolean isFirst = true;
            String packageId = newPackageId;
            Int64 number = 0;
            while (invoice.ContainPackage.Contains(p => p.PackageId == packageId))
            {
                String[] Items = newPackageId.Split(new Char[] { '_' });
                packageId = Items[0];
                if (isFirst)
                {
                    isFirst = false;
                    number++;
                    packageId = packageId + "_" + number;
                }
                else
                {
                    number++;
                    packageId = packageId + "_" + number;
                }
            }
            return packageId;
        }

        #endregion

        #region 赋值

        public void UpdateLocalRemark(EbayInvoice invoice, String value)
        {
            _dal.UpdateLocalRemark(invoice, value);
        }

        /// <summary>
        /// Saves every shipping field of the package together with the new local remark, then sets
        /// the remark on the package. The invoice takes the update time the DAL returns.
        /// </summary>
        public void SetPackageShippingLoaclRemark(EbayInvoice invoice, EbayPackage package, String value)
        {
            invoice.UpdateTime = _dal.UpdateShippingBasicInfo(
                invoice.SeqID,
                package.PackageId,
                package.ShippingType,
                package.ShippingCarrierUsed,
                value,
                package.ShippingRemark,
                package.GrossWeight,
                package.TrackingNumber,
                package.ShippingServiceCost,
                package.TradePrice);
            package.LocalShippingRemark = value;
        }

        /// <summary>
        /// 根据包裹号查询对应包裹（通过现有List）
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        public EbayPackage PackageIdQuery(string packageId)
        {
            // Searches the in-memory invoices in order and returns the first package with the id,
            // after setting its OwnerInvoice to the invoice it was found in. Returns null when
            // nothing matches.
            foreach (var item in Datas)
            {
                var q = item.ContainPackage.Where(p => p.PackageId == packageId).Select(d => d);
                if (q.ToArray().Length!=0)
                {
                    EbayPackage Epac = new EbayPackage();
                    Epac = q.ToArray()[0];
                    Epac.OwnerInvoice = item;
                    return Epac;
                }
            }
            return null;

        }

        /// <summary>
        /// 包裹异常的物流信息更改
        /// </summary>
        /// <param name="invoice"></param>
        /// <param name="package"></param>
        public void UpdatePackage(EbayInvoice invoice, EbayPackage package,string accountID,string accountName,string accountAddress,string returnPostOffice)
        {
            
            // Called by updateLogisticsInfos after a logistics query. It saves the package's
            // shipping and logistics fields together with the account details. Only when the DAL
            // returns a time are that time and the account values applied to the invoice and
            // package in memory.
            if (invoice != null && package != null)
            {
                //包裹物流信息修改为修订后有的
                DateTime? a = _dal.UpdatePackageInfo(
                    invoice,
                    package.PackageId,
                    package.ShippingType,
                    package.ShippingCarrierUsed,
                    package.LocalShippingRemark,
                    package.ShippingRemark, //对应物流查看追踪备注
                    package.GrossWeight,
                    package.TrackingNumber, //对应物流查看追踪备注 - 渠道号
                    package.ShippingServiceCost, //追踪备注 - 运输费
                    package.LogisticsCompany,
                    accountID,
                    accountName,
                    accountAddress,
                    returnPostOffice
                    );
                if (a != null)
                {
                    invoice.UpdateTime = Convert.ToDateTime(a);
                    package.AccountID = accountID;
                    package.AccountName = accountName;
                    package.AccountAddress = accountAddress;
                    package.ReturnPostOffice = returnPostOffice;
                    EbayPackage[] packages = invoice.ContainPackage
                                                  .Where(p => p.PackageId == package.PackageId)
                                                  .Select(p => p).ToArray();
                    if (packages.Length != 0)
                    {
                        packages[0] = package;
                    }
                }
            } 
        }

        /// <summary>
        /// Saves the package's basic shipping fields under the waiting indicator and records the
        /// returned update time on the invoice.
        /// </summary>
        public void UpdatePackage(EbayInvoice invoice, EbayPackage package)
        {
            try
            {
                IsWaiting = true;
                Message = EbayLang.PleaseWait;
                if (invoice != null && package != null)
                {
                    invoice.UpdateTime = _dal.UpdateShippingBasicInfo(
                    invoice.SeqID,
                    package.PackageId,
                    package.ShippingType,
                    package.ShippingCarrierUsed,
                    package.LocalShippingRemark,
                    package.ShippingRemark,
                    package.GrossWeight,
                    package.TrackingNumber,
                    package.ShippingServiceCost,
                    package.TradePrice);
                    var packages = invoice.ContainPackage.Where(p => p.PackageId == package.PackageId).Select(p => p).ToArray();
                    if (packages.Length != 0)
                    {
                        packages[0] = package;
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        //修改线下跟踪单号
        public Boolean UpdatePackageInfo(EbayPackage package , String trackingNumber,String BuyerSelectLogistics, String Memo, Double? weight, Double? freight,string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice)
        {
            // A package without an owner gets a new empty EbayInvoice as owner, and the DAL is
            // called with that invoice's SeqID.
            EbayInvoice invoice = package.OwnerInvoice = package.OwnerInvoice ?? new EbayInvoice();
            // The previous update time is captured before saving. Success is judged by whether the
            // DAL returns a different time.
            var oldUpdateTime = invoice.UpdateTime;
            package.ShippingCarrierUsed = BuyerSelectLogistics;
            package.LocalShippingRemark = Memo;
            package.GrossWeight = weight;
            package.ShippingServiceCost = freight == null ? 0.0 : (Double)freight;
            package.TrackingNumber = trackingNumber;
            // The package fields above are changed before saving, so they stay changed in memory
            // whatever the result. A null freight is stored as 0.
            DateTime updateTime = _dal.UpdateShippingBasicInfo(
                            invoice.SeqID,
                            package.PackageId,
                            package.ShippingType,
                            package.ShippingCarrierUsed,
                            package.LocalShippingRemark,
                            package.ShippingRemark,
                            package.GrossWeight,
                            package.TrackingNumber,
                            package.ShippingServiceCost,
                            package.TradePrice);
            if (oldUpdateTime != updateTime)
            {
                invoice.UpdateTime = updateTime;
                return true;
            }
            return false;
        }

        #endregion

        #region 物流单
        /// <summary>
        /// Refreshes the shared shipping-type list for this shop while the waiting indicator is on.
        /// </summary>
        public void RefreshShipping()
        {
            IsWaiting = true;
            Message = Lang.UpdatingShippingTypeList;
            try
            {
                ShippingBLL.Instance.Refresh(CurrentShop, 0);//ebay
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Makes the checked set of the shared shipping list equal the names in datas. Every
        /// checked entry is cleared, entries whose service name appears in datas are then checked,
        /// and ShippingBLL.Add is called. Dic is a lazy query evaluated only after the clearing
        /// loop.
        /// </summary>
        public void AddEbayShippingDetails(List<EbayShippingDetails> datas)
        {
            var asd = datas.Select(d => d.ShippingServiceName).ToArray();
            var Dic = ShippingBLL.Instance.Datas.Where(e => asd.Contains(e.ShippingServiceName)).Select(e => e);

            foreach (EbayShippingDetails Items in ShippingBLL.Instance.Datas.Where(d => d.IsChecked).Select(d => d))
            {
                Items.IsChecked = false;
            }
            foreach (EbayShippingDetails Items in Dic)
            {
                Items.IsChecked = true;
            }
            ShippingBLL.Instance.Add();
        }

        /// <summary>
        /// Adds a user-defined shipping type when no entry has its service name; otherwise it
        /// copies only the alias onto the first entry with that name. The whole list is handed to
        /// AddNew either way.
        /// </summary>
        public void AddEbayShippingType(EbayShippingDetails data)
        {
            if (data != null)
            {
                var newd = ShippingBLL.Instance.Datas.ToList();
                var olds = newd.Where(d => d.ShippingServiceName == data.ShippingServiceName).Select(d => d).ToArray();
                if (olds.Length == 0)
                {
                    data.IsUserDefined = true;
                    newd.Add(data);
                }
                else
                {
                    olds[0].ShippingAlias = data.ShippingAlias;
                }
                ShippingBLL.Instance.AddNew(newd);
            }
        }

        public void RemoveEbayShippingType(EbayShippingDetails data)
        {
            if (data != null)
            {
                ShippingBLL.Instance.Remove(data);
            }
        }

        /// <summary>
        /// 提交交易给eBay，填写发货通知
        /// </summary>
        /// <param name="invoices"></param>
        public void SubmitEbayMarkesSend(EbayInvoice[] invoices)
        {
            // Marks the invoices as shipped on eBay using only order ids. Tracking data is not
            // required in this mode.
            CompleteSale(invoices, true);
        }
        /// <summary>
        /// 提交交易给eBay，填写发货通知
        /// </summary>
        /// <param name="invoices"></param>
        public void SubmitEbayShippingType(EbayInvoice[] invoices)
        {
            // Uploads tracking data for each order of the invoices. Every package must have a
            // tracking number and a shipping type.
            CompleteSale(invoices);
        }

        /// <summary>
        /// For each invoice, packages are grouped per eBay order and each group is submitted. The
        /// cloned packages and their products are stamped with success or failure, and each
        /// affected real package is then saved once. An invoice moves to SendOff only when all its
        /// groups succeeded. A package without tracking data throws from RestorePackages and ends
        /// the whole run.
        /// </summary>
        private void CompleteSale(EbayInvoice[] invoices, Boolean IsMarkes = false)
        {
            IsWaiting = true;
            Message = String.Format(Lang.Submitted, "0.00");
            List<SubmitDeliveryItem> submitList = new List<SubmitDeliveryItem>();
            try
            {
                // s is the 1-based index of the invoice being finished, used for the progress
                // percentage.
                Double s = 1;
                foreach (EbayInvoice invoice in invoices)
                {
                    Boolean isSuccess = true;

                    Dictionary<string, List<EbayPackage>> packages = new Dictionary<String, List<EbayPackage>>();
                    List<EbayPackage> dictionaryPackage = new List<EbayPackage>();
                    #region 组装发货包裹组
                    // packages maps each order id to clones restricted to that order's products;
                    // one key can collect clones from several real packages.
                    RestorePackages(invoice, packages, IsMarkes);
                    #endregion
                    foreach (var p in packages)
                    {
                        var uploadErrorMessage = string.Empty;
                        if (IsMarkes)
                        {
                            uploadErrorMessage = _upLoadAPI.MarkesLogistics(p.Key);
                        }
                        else
                        {
                            uploadErrorMessage = _upLoadAPI.UploadLogistics(p.Key, null, p.Value.ToArray());
                        }

                        // Only the exact Lang.UploadPackageSuccess text counts as success; any
                        // other text is treated as the error message.
                        if (uploadErrorMessage == Lang.UploadPackageSuccess)
                        {
                            #region 提交包裹发货成功，修散状态
                            StatusChange(p, uploadErrorMessage, dictionaryPackage, true);
                            // Successful uploads are queued for RecordSubmitDeliveryItems. The
                            // channel is the carrier when one is set, otherwise the shipping type.
                            foreach (var pp in p.Value)
                                submitList.Add(new SubmitDeliveryItem
                                {
                                    Channel = !string.IsNullOrWhiteSpace(pp.ShippingCarrierUsed) ? pp.ShippingCarrierUsed : pp.ShippingType,
                                    Country = pp.OwnerInvoice.Address.CountryName,
                                    OrderId = pp.PackageId,
                                    Postcode = pp.OwnerInvoice.Address.PostalCode,
                                    ShopId = CurrentShop.ShopId,
                                    TrackingNumber = pp.TrackingNumber
                                });
                            #endregion
                        }
                        else
                        {
                            #region 提交包裹失败，修改对应状态
                            StatusChange(p, uploadErrorMessage, dictionaryPackage, false);
                            #endregion
                        }
                    }
                    #region 将失败订单包裹数与原有当前订单包裹数匹配，如失败包裹等同订单下包裹数，修改订单状态为完结。
                    // Processes each distinct PackageId among the stamped clones once.
                    // InvoicesIsUpload saves the real package and returns the list without that
                    // id, and i is reset to -1 so the loop restarts at index 0 of the shorter
                    // list. Example: [P1 for order X, P1 for order Y, P2] handles P1 and leaves
                    // [P2], then handles P2.
                    for (Int32 i = 0; i < dictionaryPackage.Count(); i++)
                    {
                        EbayPackage[] pacakges = dictionaryPackage.Where(d => d.PackageId == dictionaryPackage[i].PackageId).Select(d => d).ToArray();

                        EbayPackage[] onePackage = new EbayPackage[0];
                        // A real package counts as uploaded only when every order-group clone of
                        // it succeeded. Otherwise the invoice is marked unsuccessful and the
                        // package id is reported.
                        if (pacakges.Count() == pacakges.Where(ll => ll.IsAlreadyUpload== true).Count())
                        {
                            dictionaryPackage = InvoicesIsUpload(invoice, dictionaryPackage, true, i, ref onePackage);
                            i = -1;
                        }
                        else
                        {
                            dictionaryPackage = InvoicesIsUpload(invoice, dictionaryPackage, false, i, ref onePackage);
                            i = -1;
                            isSuccess = false;
                            UserInterfaceFactory.Message.ShowMessage(string.Format(
                                            Errors.UploadFailed,
                                            onePackage[0].PackageId));
                        }
                    }
                    #endregion
                    // Progress after each invoice; for example, the second of four shows 50.
                    Message = String.Format(Lang.Submitted, s / invoices.Length * 100);
                    s++;
                    #region 订单是否有回写
                    if (isSuccess)
                    {
                        SetLoaclStatus(new EbayInvoice[] { invoice }, EbayOrderLoaclStatusCode.SendOff, false);
                    } 
                    #endregion
                }
                // Successful uploads from all invoices are reported in one call at the end, and
                // only if there was at least one.
                if (submitList.Count > 0)
                {
                    ApiClient.GetCommonClient().RecordSubmitDeliveryItems(submitList.ToArray());
                }
            }
            finally
            {
                UserInterfaceFactory.Message.ShowMessage(String.Format("提交到eBay填写发货通知成功"));
                IsWaiting = false;
                this.ReCount();
            }
        }

        /// <summary>
        /// Stamps every clone in a group with the upload result and message, and sets each
        /// product's ShippingStatus to Shipped or Error. The clones are then collected for the
        /// per-package pass.
        /// </summary>
        private void StatusChange(KeyValuePair<string, List<EbayPackage>> p, string uploadErrorMessage, List<EbayPackage> dictionaryPackage, bool isAlreadyUpload)
        {
            foreach (EbayPackage packageItem in p.Value)
            {
                packageItem.IsAlreadyUpload = isAlreadyUpload;
                packageItem.UploadErrorMessage = uploadErrorMessage;
                foreach (EbayPackageProduct packageProductItem in packageItem.PackageProduct)
                {
                    packageProductItem.Message = uploadErrorMessage;
                    if (isAlreadyUpload) //如果发货成功，将包裹的上传状态修改为已上传
                    {
                        packageProductItem.ShippingStatus = EbayPackageUploadStatus.Shipped;
                    }
                    else //反之，修改为异常，以此方便后面订单显示是否修改正常的订单状态。
                    {
                        packageProductItem.ShippingStatus = EbayPackageUploadStatus.Error;
                    }
                }
                dictionaryPackage.Add(packageItem);
            }
        }

        /// <summary>
        /// 组装发货包裹组 key：订单号  value：该订单的包裹
        /// </summary>
        private static void RestorePackages(EbayInvoice i, Dictionary<string, List<EbayPackage>> packages, Boolean isMarkes)
        {
            // Splits each package per owner order of its products into clones that hold only that
            // order's products. Example: products from orders X, X and Y yield one clone with both
            // X products under key X and one with the Y product under key Y. Unless marking, a
            // package with a null or empty tracking number or shipping type shows a message and
            // throws NORSALIOException before anything for that invoice is uploaded.
            foreach (EbayPackage p in i.ContainPackage)
            {
                if (isMarkes || (p.TrackingNumber != null && p.TrackingNumber != "" && p.ShippingType != null && p.ShippingType != ""))
                {
                    // The grouping here only serves to list the distinct owner order ids.
                    var orderIdGroup = p.PackageProduct.GroupBy(it => it.EbayItem.OwnerOrder.OrderID,
                        (it) => p).Select(LS => new { key = LS.Key }).ToList();

                    foreach (var id in orderIdGroup)
                    {
                        var packageProducts = p.PackageProduct.Where(pp => pp.EbayItem.OwnerOrder.OrderID == id.key.ToString()).Select(pp => pp).ToList();
                        EbayPackage newPackage = new EbayPackage();
                        newPackage = p.Clone();
                        newPackage.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(packageProducts);
                        // A key already present gets the new clone appended, so packages sharing
                        // an order end up in one upload.
                        if (!packages.Keys.Contains(id.key))
                        {
                            packages.Add(id.key, new List<EbayPackage>() { newPackage });
                        }
                        else
                        {
                            packages[id.key].Add(newPackage);
                        }
                    }
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(string.Format(Errors.TrackIDErrors, p.PackageId));
                    throw new NORSALIOException(string.Format(Errors.TrackIDErrors, p.PackageId));
                }
            }
        }

        /// <summary>
        /// Finds the invoice's real package by the id at index ii, saves its products and refreshes
        /// its shipping status. It then returns a new list with every entry of that id removed; the
        /// real package is handed back through onePackage so the caller can name it.
        /// </summary>
        private List<EbayPackage> InvoicesIsUpload(EbayInvoice i, List<EbayPackage> dictionaryPackage, Boolean isSuccess, int ii, ref EbayPackage[] onePackage)
        {
            onePackage = i.ContainPackage.Where(p => p.PackageId == dictionaryPackage[ii].PackageId).Select(p => p).ToArray();
            _dal.UpdatePackageProduct(onePackage[0].PackageProduct, onePackage[0]);
            onePackage[0].RefreshShippingStatus();
            dictionaryPackage = dictionaryPackage.Where(d => d.PackageId != dictionaryPackage[ii].PackageId).Select(d => d).ToList();
            return dictionaryPackage;
        }

        /// <summary>
        /// 单包裹提交物流信息
        /// </summary>
        /// <param name="packages"></param>
        public void SubmitPackageEbayShippingType(EbayPackage[] packages)
        {
            // Submits packages one at a time, per eBay line item. For each distinct
            // OrderLineItemID in a package, the upload contains that line's share of this package
            // plus the same line's share of every other already-uploaded package of the invoice.
            // Packages missing a tracking number or shipping type are reported and skipped.
            // Successful uploads are recorded with the common client at the end.
            var submitList = new List<SubmitDeliveryItem>();
            IsWaiting = true;
            Int32 s = 0;
            foreach (var item in packages)
            {
                s++;
                if (item.TrackingNumber != null && item.TrackingNumber != "" && item.ShippingType != null && item.ShippingType != "")
                {
                    #region 获取item组
                    // Grouping here only serves to list the distinct line item ids in the package.
                    var transactionSiteID = item.PackageProduct.GroupBy(it => it.EbayItem.OrderLineItemID,
                        (it) => item).Select(ls => new { id = ls.Key }).ToArray();
                    #endregion
                    for (int i = 0; i < transactionSiteID.Count(); i++)
                    {
                        List<EbayPackage> ppList = new List<EbayPackage>();
                        EbayPackage package = new EbayPackage();
                        #region 
                        // Another package contributes only if it is already uploaded and holds the
                        // line; it then contributes a clone narrowed to that line's products.
                        foreach (EbayPackage p in item.OwnerInvoice.ContainPackage)
                        {
                            if (p.IsAlreadyUpload && item.PackageId != p.PackageId)
                            {
                                if (p.PackageProduct.Where(pp => pp.EbayItem.OrderLineItemID == transactionSiteID[i].id).Select(pp => pp).Count() > 0)
                                {
                                    package = p.Clone();
                                    package.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(
                                        p.PackageProduct
                                        .Where(pp => pp.EbayItem.OrderLineItemID == transactionSiteID[i].id)
                                        .Select(pp => pp).ToArray());
                                    ppList.Add(package);
                                }
                            }
                        }
                        var packageProducts = item.PackageProduct
                          .Where(pp => pp.EbayItem.OrderLineItemID == transactionSiteID[i].id)
                          .Select(pp => pp);
                        package = item.Clone();
                        package.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(packageProducts.ToList());
                        ppList.Add(package);
                        #endregion
                        #region 提交c-m
                        // The upload is keyed by line item id, with no order id.
                        String uploadErrorMessage = this._upLoadAPI.UploadLogistics(null, transactionSiteID[i].id.ToString(), ppList.ToArray());
                        if (uploadErrorMessage == Lang.UploadPackageSuccess)
                        {
                            #region 修改successpackageProdcut状态
                            foreach (var product in packageProducts)
                            {
                                product.Message = uploadErrorMessage;
                                product.ShippingStatus = EbayPackageUploadStatus.Shipped;
                            }
                            // On either outcome, the flag and message are set on the package and
                            // on its copy in Datas, and the products are saved. The two branches
                            // differ only in the flag value and the product status.
                            PackageIsAlreadyUpload(item, true, uploadErrorMessage);
                            foreach (var temp in ppList)
                                submitList.Add(new SubmitDeliveryItem
                                {
                                    Channel = !string.IsNullOrWhiteSpace(temp.ShippingCarrierUsed) ? temp.ShippingCarrierUsed : temp.ShippingType,
                                    Country = temp.OwnerInvoice.Address.CountryName,
                                    OrderId = temp.PackageId,
                                    Postcode = temp.OwnerInvoice.Address.PostalCode,
                                    ShopId = CurrentShop.ShopId,
                                    TrackingNumber = temp.TrackingNumber
                                });
                            #endregion
                        }
                        else
                        {
                            #region 修改failpackageProdcut状态
                            foreach (var product in packageProducts)
                            {
                                product.Message = uploadErrorMessage;
                                product.ShippingStatus = EbayPackageUploadStatus.Error;
                            }
                            EbayPackage thePackage = PackageIsAlreadyUpload(item, false, uploadErrorMessage);
                            UserInterfaceFactory.Message.ShowMessage(string.Format(
                                                                Errors.UploadFailed,
                                                                thePackage.PackageId));
                            #endregion
                        }
                        #endregion
                    }
                }
                else
                {
                    // A package without tracking data clears IsWaiting and shows its id, then the
                    // loop moves on to the next package.
                    IsWaiting = false;
                    UserInterfaceFactory.Message.ShowMessage(string.Format(
                                                        Errors.TrackIDErrors,
                                                        item.PackageId));
                }
                // The invoice check runs once, after the last package. If every package of that
                // last package's invoice is uploaded, the invoice moves to SendOff.
                if (s == packages.Length)
                {
                    if (item.OwnerInvoice.ContainPackage.Length == item.OwnerInvoice.ContainPackage.Where(p => p.IsAlreadyUpload == true).Select(p => p).ToArray().Length)
                    {
                        SetLoaclStatus(new EbayInvoice[] { item.OwnerInvoice }, EbayOrderLoaclStatusCode.SendOff, true);
                        this.ReCount();
                    }
                }
            }
            if (submitList.Count > 0)
                ApiClient.GetCommonClient().RecordSubmitDeliveryItems(submitList.ToArray());
            IsWaiting = false;
        }

        /// <summary>
        /// Records an upload outcome on the package and on the package with the same id inside the
        /// Datas invoice with the same SeqID. It then saves the products and refreshes the
        /// package's shipping status. Both lookups index [0], so that invoice and package must
        /// exist in Datas; the Datas copy is returned.
        /// </summary>
        private EbayPackage PackageIsAlreadyUpload(EbayPackage p, Boolean isSuccess, String uploadErrorMessage)
        {
            EbayInvoice invoice = p.OwnerInvoice;
            p.IsAlreadyUpload = isSuccess;
            p.UploadErrorMessage = uploadErrorMessage;
            EbayPackage[] packages = Datas
                .Where(d => d.SeqID == invoice.SeqID)
                .Select(d => d)
                .ToArray()[0].ContainPackage
                .Where(cp => cp.PackageId == p.PackageId)
                .Select(cp => cp)
                .ToArray();
            packages[0].IsAlreadyUpload = isSuccess;
            packages[0].UploadErrorMessage = p.UploadErrorMessage;
            _dal.UpdatePackageProduct(p.PackageProduct, p);
            p.RefreshShippingStatus();
            return packages[0];
        }
        #endregion

        #region 产品

        /// <summary>
        /// Applies an edited item quantity to the invoice's packages and saves the item. With no
        /// packages and a positive quantity, it creates a single package holding the item, with the
        /// item's order id as package id, saves and returns. Otherwise, each package holding the
        /// item's line is adjusted. Each package lacking the line gets the item appended when the
        /// quantity is positive.
        /// </summary>
        public void UpdatePrduct(EbayItem item, EbayInvoice invoice)
        {
            if (invoice.ContainPackage == null || invoice.ContainPackage.Length == 0)
            {
                if (item.QuantityPurchased > 0)
                {
                    EbayPackage package = new EbayPackage();
                    package.PackageId = item.OrderID;
                    package.ItemNumber = item.QuantityPurchased;
                    package.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(
                        new EbayPackageProduct[] { new EbayPackageProduct(package, item) });
                    invoice.ContainPackage = new EbayPackage[] { package };
                    _dal.UpdateItem(item, invoice);
                    return;
                }
            }
            foreach (var package in invoice.ContainPackage)
            {
                EbayPackageProduct[] packageProducts = package.PackageProduct
                    .Where(p => p.EbayItem.OrderLineItemID == item.OrderLineItemID)
                    .ToArray();
                if (packageProducts != null && packageProducts.Count() > 0)
                {
                    for (int i = 0; i < packageProducts.Length; i++)
                    {
                        // A positive quantity replaces the product quantity and adjusts ItemNumber
                        // by the difference. Example: ItemNumber 5 with this line at 2 and new
                        // quantity 3 gives 5 - 2 + 3 = 6.
                        if (item.QuantityPurchased > 0)
                        {
                            package.ItemNumber = package.ItemNumber - packageProducts[i].Quantity + item.QuantityPurchased;
                            packageProducts[i].Quantity = item.QuantityPurchased;
                        }
                        else
                        {
                            package.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(
                                package.PackageProduct.Where(p => p.EbayItem.OrderLineItemID != item.OrderLineItemID).ToList());
                            #region 如果包裹中一个商品都没有删除包裹
                            // An emptied package is dropped by assigning a new array to the
                            // invoice. The enclosing foreach keeps iterating the array it started
                            // with.
                            if (package.PackageProduct.Count() <= 0)
                            {
                                List<EbayPackage> packages = new List<EbayPackage>();
                                packages.AddRange(invoice.ContainPackage);
                                packages.Remove(package);
                                invoice.ContainPackage = packages.ToArray();
                            }
                            #endregion
                        }
                    }
                }
                else if (item.QuantityPurchased > 0)
                {
                    List<EbayPackageProduct> pps = new List<EbayPackageProduct>();
                    pps.AddRange(package.PackageProduct);
                    pps.Add(new EbayPackageProduct(package, item));
                    package.PackageProduct = new ReadOnlyCollection<EbayPackageProduct>(pps.ToArray());
                }
            }
            // A single save at the end covers every package change made above.
            _dal.UpdateItem(item, invoice);
        }



        #endregion

        #region 导出报表

        //导出数据报表
        public void Export(TemplateInfo templateInfo, String destFile, IEnumerable<EbayInvoice> invoices)
        {
            // Exports the invoices through an Excel template once the report-export module check
            // passes. The template's DataType picks the row type: orders, packages, package
            // products or items flattened from all invoices, with the invoices themselves as the
            // default. Before an items export, each item is stamped with its invoice's local
            // remark in LoadRemark, changing those item objects.
            try
            {
                IsWaiting = true;
                Message = Lang.ExportingDataMessage;
                // When verification fails, nothing is exported and this method shows no message.
                if (VerifyHelper.Verify(Modules.告警_导出报表, false, true))
                {
                    switch (templateInfo.Setting.DataType)
                    {
                        case "EbayOrder":
                            List<EbayOrder> orders = new List<EbayOrder>();
                            foreach (var invoice in invoices)
                            {
                                orders.AddRange(invoice.ContainOrders); 
                            }
                            ExcelTemplates.Export<EbayOrder>(destFile, templateInfo, orders, GetNamespaces());
                            break;
                        case "EbayPackage":
                            List<EbayPackage> packages = new List<EbayPackage>();
                            foreach (var invoice in invoices)
                            {
                                packages.AddRange(invoice.ContainPackage);
                            }
                            ExcelTemplates.Export<EbayPackage>(destFile, templateInfo, packages, GetNamespaces());
                            break;
                        case "EbayPackageProduct":
                            List<EbayPackageProduct> pros = new List<EbayPackageProduct>();
                            foreach (var invoice in invoices)
                            {
                                foreach (var p in invoice.ContainPackage)
                                {
                                    pros.AddRange(p.PackageProduct);
                                }
                            }
                            ExcelTemplates.Export<EbayPackageProduct>(destFile, templateInfo, pros, GetNamespaces());
                            break;
                        case "EbayItem":
                            List<EbayItem> item = new List<EbayItem>();
                            foreach (var invoice in invoices)
                            {
                                //向每个EbayItem对象中添加一个当前订单的备注属性
                                foreach (var ebayItem in invoice.Items)
                                {
                                    ebayItem.LoadRemark = invoice.LocalRemark;
                                }
                                item.AddRange(invoice.Items);
                            }
                            ExcelTemplates.Export<EbayItem>(destFile, templateInfo, item, GetNamespaces());
                            break;
                        default:
                            ExcelTemplates.Export<EbayInvoice>(destFile, templateInfo, invoices, GetNamespaces());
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
        /// Namespace list passed to ExcelTemplates.Export on every call.
        /// </summary>
        private System.Collections.Generic.IList<String> GetNamespaces()
        {
            System.Collections.Generic.List<String> list = new System.Collections.Generic.List<String>();
            list.Add("JSON.GTA.Ebay.Entity");
            list.Add("JSON.GTA.Ebay.BLL");
            list.Add("JSON.GTA.BLL");
            list.Add("JSON.GTA.Entity");
            list.Add("JSON.GTA.Security");
            list.Add("JSON.GTA");
            list.Add("JSON.Libraries.ExcelTemplate");
            list.Add("System.Text");
            return list;
        } 
  

        #endregion

        #region 物流
        /// <summary>
        /// 获取物流返回对象
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        private LogisticsResult2 getOldLogisticsResult(EbayPackage package)
        {
            // The package's current shipping data packed as a LogisticsResult2; it becomes the old
            // result on each logistics order.
            return new LogisticsResult2(package.TrackingNumber, package.ShippingType, package.TradePrice,package.GrossWeight
                ,package.AccountID,package.AccountName,package.AccountAddress,package.ReturnPostOffice);
        }

        /// <summary>
        /// 从订单创建物流订单
        /// </summary>
        /// <param name="invoiceList"></param>
        /// <returns></returns>
        private IList<LogisticsOrder2> createLogisticsOrders(EbayInvoice[] invoiceList)
        {
            // Builds one LogisticsOrder2 per package that has products. All packages of an invoice
            // share the receiver built from its address, and the package itself is passed as the
            // source so results can be mapped back.
            List<LogisticsOrder2> list = new List<LogisticsOrder2>();
            foreach (var invoice in invoiceList)
            {
                Addresser2 receiver = getLogisticsReceiver(invoice.Address);
                foreach (var package in invoice.ContainPackage)
                {
                    if (package.PackageProduct != null && package.PackageProduct.Count() > 0)
                    {
                        // IossNum is taken from the invoice's first order only, and only when its
                        // tax reference name equals IOSS ignoring case; a null name yields null.
                        list.Add(
                            new LogisticsOrder2(
                                package.PackageId,
                                receiver,
                                getOldLogisticsResult(package),
                                getLogisticsProducts(package),
                                package.LocalShippingRemark,
                                package,CurrentShop)
                            {
                                IossNum = invoice.ContainOrders[0].EBayTaxReferenceValueName?.ToUpper() == "IOSS" ? invoice.ContainOrders[0].EBayTaxReferenceValue : null
                            });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 创建物流包裹
        /// </summary>
        private IList<LogisticsProduct2> getLogisticsProducts(EbayPackage package)
        {
            List<LogisticsProduct2> list = new List<LogisticsProduct2>();

            // One declare entry per product. The Chinese name falls back to a translation of the
            // English category name. Declared value falls back to the current price when zero.
            // Weight falls back to the item weight, then to 0.1 when both are zero.
            List<DeclareSetterInfo.CalculationDeclare<EbayPackageProduct>> calList = new List<DeclareSetterInfo.CalculationDeclare<EbayPackageProduct>>();
            foreach (var product in package.PackageProduct)
            {
                calList.Add(new DeclareSetterInfo.CalculationDeclare<EbayPackageProduct>()
                { 
                    Parameter = product,
                    CHDeclareName = string.IsNullOrWhiteSpace(product.EbayItem.CategoryNameCN) ? new TranslatorBLL().Translate(product.EbayItem.CategoryName, LanguagesEnum.English, LanguagesEnum.Chinese).ToString() : product.EbayItem.CategoryNameCN,
                    ENDeclareName = product.EbayItem.CategoryName,
                    DeclaredValue = product.EbayItem.DeclaredValue == 0 ? product.EbayItem.CurrentPrice : product.EbayItem.DeclaredValue,
                    DeclaredWeight = product.EbayItem.DeclaredWeight == 0 ? product.EbayItem.Weight == 0 ? 0.1 : product.EbayItem.Weight : product.EbayItem.DeclaredWeight,
                    Number = product.Quantity,
                    Sku = product.EbayItem.SKU
                });
            }
            // The shop's declare setter processes calList before any value is read back, so the
            // LogisticsProduct2 values come from the entries as they stand after this call.
            SettingBLL.CreateInstance().GetDeclareSetter(CurrentShop).GetDeclareValue<EbayPackageProduct>(calList, true);

            foreach (var p in calList)
            {
                list.Add(new LogisticsProduct2(
                                    p.Parameter.EbayItem.TransactionID,
                                    p.Parameter.EbayItem.ItemID,
                                    p.Parameter.EbayItem.Title,
                                    p.Parameter.EbayItem.PictureURL,
                                    p.CHDeclareName,
                                    p.ENDeclareName,
                                    p.Parameter.EbayItem.SKU,
                                    p.Parameter.EbayItem.SkuDisplayText,
                                    p.Number,
                                    string.Empty,
                                    p.Parameter.EbayItem.CurrentPrice,
                                    p.DeclaredValue,
                                    p.DeclaredWeight,
                                    null,
                                    p.Parameter.EbayItem.ViewItemURL,
                                    null
                    ));
            }
            return list;
        }


        /// <summary>
        /// Receiver built from the eBay address. The country is passed as the enum's string form,
        /// and two of the fields are passed as empty strings.
        /// </summary>
        private Addresser2 getLogisticsReceiver(EbayAddress receiver)
        {
            return new Addresser2(receiver.Name, receiver.Street1, receiver.Street2,
                receiver.CityName, receiver.StateOrProvince, receiver.Country.ToString(), receiver.PostalCode, receiver.Phone,
                 string.Empty,
                receiver.Email, receiver.BuyerUserID,string.Empty);
        }

        /// <summary>
        ///  保存物流映射
        /// </summary>
        /// <param name="maps"></param>
        /// <returns></returns>
        private Boolean saveLogisitcsMapping(Dictionary<string, EbayShippingDetails> maps)
        {
            try
            {
                // Saves each logistics way with its chosen eBay service name as JSON in the shop's
                // settings folder; entries without a chosen service are left out. Returns true
                // only after a non-empty map was written. A null or empty map, or any error, gives
                // false.
                if (maps != null && maps.Count > 0)
                {
                    var temp = new Dictionary<string, string>(maps.Count);

                    foreach (var item in maps)
                    {
                        if (item.Value != null)
                        {
                            temp.Add(item.Key, item.Value.ShippingServiceName.ToString());
                        }
                    }
                    SerializeHelper.Serialize<Dictionary<string, string>>(temp, getLogisitcsMappingFileName(), SerializeType.Json);
                    return true;
                }
            }
            catch
            { 
                //异常忽略
            }
            return false;
        }


        /// <summary>
        /// The file sits under the shop's settings path, so each shop keeps its own mapping.
        /// </summary>
        private string getLogisitcsMappingFileName()
        {
            return Path.Combine(CurrentShop.ShopSettingPath, "LogisticsMapping.json");
        }


        /// <summary>
        /// 读取物流映射
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private Dictionary<string, EbayShippingDetails> readLocisticsMapping(EbayShippingDetails[] values)
        {
            try
            {
                // Reads the saved mapping and resolves each stored service name against the given
                // list; names no longer in the list are dropped. Returns null for a null or empty
                // list, a missing or empty mapping, or any error.
                if (values != null && values.Length > 0)
                {
                    var maps = SerializeHelper.Deserialize<Dictionary<string, string>>(getLogisitcsMappingFileName(), SerializeType.Json);
                    if (maps != null && maps.Count > 0)
                    {
                        Dictionary<string, EbayShippingDetails> temp = new Dictionary<string, EbayShippingDetails>();
                        foreach (var item in maps)
                        {
                            EbayShippingDetails selectedShippingV = values.FirstOrDefault((l) =>
                            {
                                return l.ShippingServiceName.ToString() == item.Value.ToString();
                            });
                            if (selectedShippingV != null)
                            {
                                temp.Add(item.Key, selectedShippingV);
                            }
                        }
                        return temp; 
                    }
                }
            }
            catch 
            {
                //异常忽略
            }
            return null;

        }


        /// <summary>
        /// 物流方式映射
        /// </summary>
        /// <param name="shippingWayList"></param>
        /// <param name="shippingTypeList"></param>
        /// <returns></returns>
        private Dictionary<string, EbayShippingDetails> mappingLogisitcs(string[] shippingWayList, EbayShippingDetails[] shippingTypeList)
        {
            // Shows the mapping dialog with the saved mapping as its starting point, then saves
            // whatever the dialog returns.
            var maps = UserInterfaceFactory.Common.Mapping<string, EbayShippingDetails>(EbayLang.LogisitcsMappingTitle, shippingWayList, shippingTypeList, false, readLocisticsMapping(shippingTypeList));
            saveLogisitcsMapping(maps);
            return maps;
        }

        /// <summary>
        /// 将信息更改到数据库,内存和界面
        /// </summary>
        /// <param name="list"></param>
        /// <param name="company"></param>
        private void updateLogisticsInfos(System.Collections.Generic.List<KeyValuePair<EbayPackage, LogisticsResult2>> list, LogisticsCompany company)
        {
            if (list != null && list.Count > 0)
            {
                // Only known shipping ways trigger the mapping dialog, but the dialog then lists
                // every distinct way, unknown ones included.
                var sendWays = list.Where(o => !o.Value.IsUnkownShippingWay).Select(o => o.Value.ShippingWay).Distinct().ToArray();
                var companyName = DisplayHelper.GetDisplayName(company);

                Dictionary<string, EbayShippingDetails> maps;
                if (sendWays != null && sendWays.Length > 0)
                {
                    maps = mappingLogisitcs(list.Select(o => o.Value.ShippingWay).Distinct().ToArray(), ShippingBLL.Instance.Datas);
                }else{
                    maps = null;
                }

                foreach (KeyValuePair<EbayPackage, LogisticsResult2> k in list)
                {
                    EbayPackage p = k.Key;
                    LogisticsResult2 newShipping = k.Value;
                    // A blank tracking number is replaced by Formats.EmptyTrackingNumber filled in
                    // with the company's display name.
                    p.TrackingNumber = string.IsNullOrWhiteSpace(newShipping.TrackingNumber) ? string.Format(Formats.EmptyTrackingNumber, companyName) : newShipping.TrackingNumber;
                    p.LogisticsCompany = companyName;
                    p.GrossWeight = Convert.ToDouble(newShipping.Weight);
                    if (k.Value.IsUnkownShippingWay)
                    { 
                        p.ShippingCarrierUsed = k.Key.ShippingCarrierUsed;
                    }
                    else
                    {
                        // A known way takes the mapped eBay service name. Every known way must be
                        // present in maps, or the indexer throws KeyNotFoundException.
                        p.ShippingCarrierUsed = maps[newShipping.ShippingWay].ShippingServiceName.ToString();
                    }

                    var accountId = newShipping.PostAccountId;
                    // Account name, address and return office fall back to the package's current
                    // values when the result has null. The account id is taken exactly as
                    // returned.
                    var accountName = newShipping.PostAccountName == null ? p.AccountName : newShipping.PostAccountName;
                    var accountAddr = newShipping.PostAccountAddress == null ? p.AccountAddress : newShipping.PostAccountAddress;
                    var postOffice = newShipping.ReturnPostOffice == null ? p.ReturnPostOffice : newShipping.ReturnPostOffice;
                    UpdatePackage(p.OwnerInvoice, p, accountId, accountName,accountAddr,postOffice);
                }
            }
        }

        /// <summary>
        /// 用第三方物流创建订单
        /// </summary>
        /// <param name="company"></param>
        /// <param name="invoiceList"></param>
        public void CreateOrdersForLogistics(LogisticsCompany company, EbayInvoice[] invoiceList,string CDEKjoin)
        {
            // Creates orders with a third-party logistics company for every package of the
            // invoices, after the logistics-cost module check. CDEKjoin is passed straight to the
            // factory. Orders that come back with logistics data update their packages and are
            // recorded with the common client.
            IsWaiting = true;
            try
            {
                if (VerifyHelper.Verify(Modules.预计价格_预算物流费用, false, true))
                {
                    using (ILogistics2 log = LogisticsFactory.Factory.CreateLogistics2(company, CDEKjoin))
                    {

                        var orderList = new System.Collections.ObjectModel.ReadOnlyCollection<LogisticsOrder2>(createLogisticsOrders(invoiceList));
                        log.CreateOrders(orderList, ShopType.Ebay);

                        //返回的物流中，提取出来查询到的有效的信息
                        var ls = orderList.Where(d => d.NewLogistics != null).ToArray();
                        // Results are read back from each order's NewLogistics after CreateOrders.
                        // Orders where it is null are left out of both the update and the record.
                        if (ls.Length > 0)
                        {
                            updateLogisticsInfos(ls.Select(d => new KeyValuePair<EbayPackage, LogisticsResult2>((EbayPackage)d.Source, d.NewLogistics)).ToList(), company);
                            ApiClient.GetCommonClient().RecordSubmitLogisticsItems(CurrentShop.ShopId, company.ToString(), ls.Select(d => d.Number).ToArray());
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
        /// 获取物流订单信息
        /// </summary>
        /// <param name="company"></param>
        /// <param name="invoiceList"></param>
        public void GetLogisticsInfo(LogisticsCompany company, EbayInvoice[] invoiceList)
        {
            // Queries the carrier for every package of the invoices and applies the results
            // through updateLogisticsInfos, which may show the mapping dialog.
            IsWaiting = true;
            try
            {
                var companyName = DisplayHelper.GetDisplayName(company);
                using (ILogistics2 logistics = LogisticsFactory.Factory.CreateLogistics2(company, ""))
                {
                    var list = UpdateLogisticsInfo(logistics, invoiceList);
                    updateLogisticsInfos(list, company);
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 更新物流信息
        /// </summary>
        /// <param name="logistics"></param>
        /// <param name="invoices"></param>
        /// <returns></returns>
        private System.Collections.Generic.List<KeyValuePair<EbayPackage, LogisticsResult2>> UpdateLogisticsInfo(ILogistics2 logistics, EbayInvoice[] invoices)
        {
            List<KeyValuePair<EbayPackage, LogisticsResult2>> resultLS = new List<KeyValuePair<EbayPackage, LogisticsResult2>>();
            // Per-package errors are collected by distinct message and shown once each, after all
            // packages have been tried.
            List<String> UnknownSiteLogisticsInfo = new List<string>();//记录未知物流,每个未知物流只报错一次
            Int32 successCount = 0;
            foreach (EbayInvoice i in invoices)
            {
                foreach (EbayPackage p in i.ContainPackage)
                {
                    try
                    {
                        // Query by package id, tracking number and account id. A null result is
                        // simply skipped.
                        var log = logistics.QueryLogisticsInfo(new LogisticsPackage(p.PackageId, p.TrackingNumber, p.AccountID),  ShopType.Ebay);
                        if (log != null)
                        {
                            resultLS.Add(new KeyValuePair<EbayPackage, LogisticsResult2>(p, log));
                        }
                    }
                    catch (UnlicensedException)
                    {
                        // UnlicensedException is rethrown at once and stops all remaining queries.
                        throw;
                    }
                    catch (Exception e)
                    {
                        if (!UnknownSiteLogisticsInfo.Contains(e.Message))
                        {
                            UnknownSiteLogisticsInfo.Add(e.Message);
                        }
                    }
                }
                successCount++;
            }
            foreach (var info in UnknownSiteLogisticsInfo)
            {
                UserInterfaceFactory.Message.ShowMessage(info);
            }
            return resultLS;
        }

        /// <summary>
        /// 标记已打印
        /// </summary>
        /// <param name="company"></param>
        /// <param name="invoiceList"></param>
        /// <returns>成功返回true，不成功返回false，没有可打印的包裹返回null</returns>
        public Boolean? GetPrintLabelsForLogistics(LogisticsCompany company, ref EbayInvoice[] invoiceList)
        {
            // Asks the carrier for labels of packages whose LogisticsCompany equals the company's
            // display name. Returns null when none match, otherwise the carrier's result; on true,
            // invoiceList is reassigned.
            var lps = new List<LogisticsPackage>();
            var selectedInvoiceList = new List<EbayInvoice>();
            var companyName = DisplayHelper.GetDisplayName(company);
            foreach (EbayInvoice i in invoiceList)
            {
                foreach (var p in i.ContainPackage)
                {
                    if (p.LogisticsCompany == companyName)
                    {
                        lps.Add(new LogisticsPackage(p.PackageId, p.TrackingNumber, p.AccountID));
                    }
                }
            }
            if (lps.Count > 0)
            {
                using (ILogistics2 logistics = LogisticsFactory.Factory.CreateLogistics2(company,""))
                {
                    if (logistics.GetPrintLabels(lps.ToArray(), ShopType.Ebay))
                    {
                        invoiceList = selectedInvoiceList.ToArray();
                        return true;
                    }
                    else
                        return false;
                }
            }
            return null;
        }
        #endregion

        #endregion

        #region 分类与搜索

        /// <summary>
        /// The byte values double as indexes into ReCount's nine-slot array: 7 is the All total and
        /// 8 the Exception count. Adding a value above 8 would need a larger array there.
        /// </summary>
        public enum CategoryName : byte
        {
            Other = 0,
            WaitSend = 1,
            PackDelivery = 2,
            SendOff = 3,
            Finish = 4,
            Active = 5,
            WaitPayment = 6,
            All = 7,
            Exception = 8,
        }

        /// <summary>
        /// One tab of the order list: a title, a count kept current by ReCount, and the local
        /// status it filters on. All and Exception have no local status.
        /// </summary>
        public class Category : INotifyPropertyChanged
        {
            private String _title;
            private Int32 _count;

            public Category(OrderBLL.CategoryName name)
            {
                this.CategoryName = name;
                switch (name)
                {
                    case OrderBLL.CategoryName.All:
                        Title = Lang.OrderCategoryForAllTitle;
                        break;
                    case OrderBLL.CategoryName.Exception:
                        Title = Lang.OrderCategoryForExceptionTitle;
                        break;
                    case OrderBLL.CategoryName.Other:
                        Title = Lang.OrderCategoryForNoneTitle;
                        LocalState = EbayOrderLoaclStatusCode.Other;
                        break;
                    // The Active category filters on the Delete local status.
                    case OrderBLL.CategoryName.Active:
                        Title = Lang.OrderCategoryForNotConfirmTitle;
                        LocalState = EbayOrderLoaclStatusCode.Delete;
                        break;
                    case OrderBLL.CategoryName.WaitPayment:
                        Title = Lang.OrderCategoryForNotPaymentTitle;
                        LocalState = EbayOrderLoaclStatusCode.WaitPayment;
                        break;
                    case OrderBLL.CategoryName.WaitSend:
                        Title = Lang.OrderCategoryForWaitSendTitle;
                        LocalState = EbayOrderLoaclStatusCode.WaitSend;
                        break;
                    case OrderBLL.CategoryName.PackDelivery:
                        Title = Lang.OrderCategoryForPackDeliveryTitle;
                        LocalState = EbayOrderLoaclStatusCode.PackDelivery;
                        break;
                    case OrderBLL.CategoryName.SendOff:
                        Title = Lang.OrderCategoryForSendOffTitle;
                        LocalState = EbayOrderLoaclStatusCode.SendOff;
                        break;
                    case OrderBLL.CategoryName.Finish:
                        Title = Lang.OrderCategoryForFinishTitle;
                        LocalState = EbayOrderLoaclStatusCode.Finish;
                        break;
                }
            }

            public OrderBLL.CategoryName CategoryName { get; private set; }

            public String Title
            {
                get { return _title; }
                set
                {
                    if (_title != value)
                    {
                        _title = value;
                        OnPropertyChanged("Title");
                    }
                }
            }

            public EbayOrderLoaclStatusCode? LocalState { get; private set; }

            public Int32 Count
            {
                get { return _count; }
                set
                {
                    if (_count != value)
                    {
                        _count = value;
                        OnPropertyChanged("Count");
                    }
                }
            }

            /// <summary>
            /// Status categories match invoices with their status and no exception mark. Exception
            /// matches only invoices with an exception mark. All matches every non-null invoice.
            /// </summary>
            public Boolean Filter(EbayInvoice invoice)
            {
                if (invoice != null)
                {
                    if (LocalState.HasValue)
                    {
                        return invoice.LocalStatus == LocalState.Value && !OrderBLL.IsException(invoice);
                    }
                    return this.CategoryName != OrderBLL.CategoryName.Exception || OrderBLL.IsException(invoice);
                }
                return false;
            }

            /// <summary>
            /// The array order is the tab order. The OrderBLL constructor selects the Exception
            /// entry by name, not by position.
            /// </summary>
            public static Category[] CreateCategories()
            {
                return new Category[]
                {
                    new Category(OrderBLL.CategoryName.All),
                    new Category(OrderBLL.CategoryName.Exception),
                    new Category(OrderBLL.CategoryName.Other),
                    new Category(OrderBLL.CategoryName.Active),
                    new Category(OrderBLL.CategoryName.WaitPayment),
                    new Category(OrderBLL.CategoryName.WaitSend),
                    new Category(OrderBLL.CategoryName.PackDelivery),
                    new Category(OrderBLL.CategoryName.SendOff),
                    new Category(OrderBLL.CategoryName.Finish)
                };
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(String propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// Search criteria kept in two layers: the bound properties being edited, and the _f fields
        /// that Filter reads, which change only when Search succeeds. IDataErrorInfo reports bad or
        /// reversed dates, and Search refuses to commit while any are reported.
        /// </summary>
        public class SearchInfo : INotifyPropertyChanged, IDataErrorInfo
        {
            public const String DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

            public static readonly EbayPaymentStatusCodeType[] SearchStatusList = new EbayPaymentStatusCodeType[]
            {
                EbayPaymentStatusCodeType.All,
                EbayPaymentStatusCodeType.BuyerECheckBounced,
                EbayPaymentStatusCodeType.NoPaymentFailure,
                EbayPaymentStatusCodeType.BuyerCreditCardFailed,
                EbayPaymentStatusCodeType.PaymentInProcess,
                EbayPaymentStatusCodeType.PayPalPaymentInProcess,
                EbayPaymentStatusCodeType.BuyerFailedPaymentReportedBySeller
            };

            /// <summary>
            /// Every EbayOrderDateType value, in enum order.
            /// </summary>
            public static readonly EbayOrderDateType[] SearchDateTypeItems = Enum.GetValues(typeof(EbayOrderDateType)).Cast<EbayOrderDateType>().ToArray();

            private String _keyword;
            private SearchOption _selectedOption;
            private EbayPaymentStatusCodeType _orderStatus;
            private EbayOrderDateType _dateType;
            private String _beginDate;
            private String _endDate;
            /// <summary>
            /// Committed copies that Filter reads; only Search assigns them.
            /// </summary>
            private EbayPaymentStatusCodeType _fOrderStatus;
            private Boolean _fHasBeginDate;
            private Boolean _fHasEndDate;
            private EbayOrderDateType _fDateType;
            private DateTime _fBeginDate;
            private DateTime _fEndDate;

            /// <summary>
            /// The option order sets the list order, and Reset selects the first option, the fuzzy
            /// search.
            /// </summary>
            public SearchInfo()
            {
                SearchOptionList = new SearchOption[]
                {
                    new FuzzySearchOption(),
                    new SellingNumberSearchOption(),
                    new OrderIdSearchOption(),
                    new PackageCodeSearchOption(),
                    new TrackingNumberSearchOption(),
                    new ProductNameSearchOption(),
                    new StoreCodeSearchOption(),
                    new BuyerNameSearchOption(),
                    new ContactNameSearchOption(),
                    new CountrySearchOption(),
                    new LocalRemarkSearchOption()
                };
                Reset();
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(String propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public String Keyword
            {
                get { return _keyword; }
                set
                {
                    if (_keyword != value)
                    {
                        _keyword = value;
                        OnPropertyChanged("Keyword");
                    }
                }
            }

            public SearchOption[] SearchOptionList { get; private set; }

            public SearchOption SelectedOption
            {
                get { return _selectedOption; }
                set
                {
                    if (_selectedOption != value)
                    {
                        _selectedOption = value;
                        OnPropertyChanged("SelectedOption");
                    }
                }
            }

            public EbayPaymentStatusCodeType OrderStatus
            {
                get { return _orderStatus; }
                set
                {
                    if (_orderStatus != value)
                    {
                        _orderStatus = value;
                        OnPropertyChanged("OrderStatus");
                    }
                }
            }

            public EbayOrderDateType DateType
            {
                get { return _dateType; }
                set
                {
                    if (_dateType != value)
                    {
                        _dateType = value;
                        OnPropertyChanged("DateType");
                    }
                }
            }

            public String BeginDate
            {
                get { return _beginDate; }
                set
                {
                    if (_beginDate != value)
                    {
                        _beginDate = value;
                        OnPropertyChanged("BeginDate");
                    }
                }
            }

            public String EndDate
            {
                get { return _endDate; }
                set
                {
                    if (_endDate != value)
                    {
                        _endDate = value;
                        OnPropertyChanged("EndDate");
                    }
                }
            }

            /// <summary>
            /// Restores the defaults and commits them, after which Filter lets every non-null
            /// invoice through.
            /// </summary>
            public void Reset()
            {
                SelectedOption = SearchOptionList.FirstOrDefault();
                Keyword = String.Empty;
                OrderStatus = EbayPaymentStatusCodeType.All;
                DateType = EbayOrderDateType.OrderDate;
                BeginDate = null;
                EndDate = null;
                Search();
            }

            /// <summary>
            /// Commits the current inputs and returns true when Error is empty. Otherwise it keeps
            /// the previous committed criteria and returns false. Parsed dates are written back in
            /// DateTimeFormat, which raises PropertyChanged for them.
            /// </summary>
            public Boolean Search()
            {
                if (String.IsNullOrWhiteSpace(Error))
                {
                    SelectedOption.Search(Keyword);
                    _fOrderStatus = OrderStatus;
                    _fDateType = DateType;
                    // An empty or unparsable begin date simply disables the lower bound; the end
                    // date works the same way below.
                    _fHasBeginDate = DateTime.TryParse(BeginDate, out _fBeginDate);
                    if (_fHasBeginDate)
                    {
                        BeginDate = _fBeginDate.ToString(DateTimeFormat);
                    }
                    _fHasEndDate = DateTime.TryParse(EndDate, out _fEndDate);
                    if (_fHasEndDate)
                    {
                        EndDate = _fEndDate.ToString(DateTimeFormat);
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Applies the committed payment status, then the date range, then the selected
            /// option's keyword, stopping at the first miss.
            /// </summary>
            public Boolean Filter(EbayInvoice value)
            {
                return value != null && CompareOrderState(value) && CompareDate(value) && SelectedOption.Filter(value);
            }

            /// <summary>
            /// With neither bound set, every invoice passes. Otherwise the date picked by the
            /// committed date type is compared, and unknown date types reject everything.
            /// </summary>
            private Boolean CompareDate(EbayInvoice value)
            {
                Boolean result = true;
                if (_fHasBeginDate || _fHasEndDate)
                {
                    switch (_fDateType)
                    {
                        case EbayOrderDateType.OrderDate:
                            result = CompareDate(value.CreateTime);
                            break;
                        case EbayOrderDateType.PayDate:
                            result = CompareDate(value.PaidTime);
                            break;
                        case EbayOrderDateType.SendDate:
                            result = CompareDate(value.ShippingTime);
                            break;
                        case EbayOrderDateType.OnlineUpdateDate:
                            result = CompareDate(value.LastTimeModified);
                            break;
                        default:
                            result = false;
                            break;
                    }
                }
                return result;
            }

            /// <summary>
            /// Both bounds are inclusive. A null date never passes while any bound is set.
            /// </summary>
            private Boolean CompareDate(DateTime? value)
            {
                if (value.HasValue)
                {
                    if (_fHasBeginDate && _fBeginDate > value.Value)
                    {
                        return false;
                    }
                    if (_fHasEndDate)
                    {
                        return _fEndDate >= value.Value;
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// All accepts every payment status; any other value needs an exact match.
            /// </summary>
            private Boolean CompareOrderState(EbayInvoice value)
            {
                return _fOrderStatus == EbayPaymentStatusCodeType.All || value.PaymentStatus == _fOrderStatus;
            }

            public String Error
            {
                get
                {
                    String[] errors = new String[] { this["BeginDate"], this["EndDate"] };
                    return String.Join(Environment.NewLine, errors.Where(e => !String.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// Validates each bound. An unparsable non-blank date gives the invalid-format message
            /// filled in with the current time. A begin later than the end gives the ordering
            /// message on both fields. Blank values are valid.
            /// </summary>
            public String this[String columnName]
            {
                get
                {
                    String result = String.Empty;
                    switch (columnName)
                    {
                        case "BeginDate":
                            if (!String.IsNullOrWhiteSpace(BeginDate))
                            {
                                DateTime begin;
                                if (!DateTime.TryParse(BeginDate, out begin))
                                {
                                    return String.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
                                }
                                DateTime end;
                                if (DateTime.TryParse(EndDate, out end) && begin > end)
                                {
                                    return Lang.EndTimeMustBeGreaterThanStartTime;
                                }
                            }
                            break;
                        case "EndDate":
                            if (!String.IsNullOrWhiteSpace(EndDate))
                            {
                                DateTime end;
                                if (!DateTime.TryParse(EndDate, out end))
                                {
                                    return String.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
                                }
                                DateTime begin;
                                if (DateTime.TryParse(BeginDate, out begin) && begin > end)
                                {
                                    return Lang.EndTimeMustBeGreaterThanStartTime;
                                }
                            }
                            break;
                    }
                    return result;
                }
            }

            /// <summary>
            /// A search mode: Search stores the parsed keyword, and Filter tests an invoice against
            /// what was stored.
            /// </summary>
            public abstract class SearchOption
            {
                public abstract void Search(String keyword);

                public abstract Boolean Filter(EbayInvoice order);

                /// <summary>
                /// Multi-value options get a tooltip naming the separators; single-value ones get a
                /// plain prompt.
                /// </summary>
                public SearchOption(String name, Boolean isMultiple)
                    : this(name, isMultiple ? String.Format("请输入{0}，多个{0}请用逗号、分号、空格隔开", name) : "请输入" + name)
                {
                }

                public SearchOption(String name, String toolTip)
                {
                    Name = name;
                    ToolTip = toolTip;
                }

                public String Name { get; private set; }

                public String ToolTip { get; private set; }

                /// <summary>
                /// Splits on ASCII and full-width commas and semicolons, spaces, tabs and line
                /// breaks, and keeps the tokens that parse as Int32. Returns null when none parse.
                /// Example: "12, x;34" gives [12, 34].
                /// </summary>
                protected Int32[] GetSellingNumber(String keyword)
                {
                    if (!String.IsNullOrWhiteSpace(keyword))
                    {
                        List<Int32> list = new List<Int32>();
                        foreach (String text in keyword.Split(new Char[] { ',', ';', ' ', '\r', '\n', '\t', '，', '；' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            Int32 number;
                            if (Int32.TryParse(text, out number))
                            {
                                list.Add(number);
                            }
                        }
                        if (list.Count() > 0)
                        {
                            return list.ToArray();
                        }
                    }
                    return null;
                }

                /// <summary>
                /// Uses the same separators as GetSellingNumber but keeps the tokens as text;
                /// returns null for a blank keyword.
                /// </summary>
                protected String[] GetStringArray(String keyword)
                {
                    if (!String.IsNullOrWhiteSpace(keyword))
                    {
                        return keyword.Split(new Char[] { ',', ';', ' ', '\r', '\n', '\t', '，', '；' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    return null;
                }

                public override String ToString()
                {
                    return Name;
                }
            }

            /// <summary>
            /// Matches the trimmed keyword as a case-insensitive substring against product titles,
            /// buyer id, recipient name, tracking and package numbers, country, local remark and
            /// SKU. A blank keyword matches everything.
            /// </summary>
            private class FuzzySearchOption : SearchOption
            {
                private String _keyword;

                public FuzzySearchOption()
                    : base("模糊搜索", "请输入关键字(可搜索产品名称、买家名称、收件人姓名、运单号、包裹号、国家、商家编码、本地备注)")
                {
                }

                /// <summary>
                /// A null keyword keeps the previous one.
                /// </summary>
                public override void Search(String keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }

                public override Boolean Filter(EbayInvoice invoice)
                {
                    if (String.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return ProductNameSearchOption.Filter(invoice, _keyword)
                        || BuyerNameSearchOption.Filter(invoice, _keyword)
                        || ContactNameSearchOption.Filter(invoice, _keyword)
                        || TrackingNumberSearchOption.Filter(invoice, _keyword)
                        || PackageCodeSearchOption.Filter(invoice, _keyword)
                        || CountrySearchOption.Filter(invoice, _keyword)
                        || LocalRemarkSearchOption.Filter(invoice, _keyword)
                        || StoreCodeSearchOption.Filter(invoice, _keyword);
                }
            }

            private class SellingNumberSearchOption : SearchOption
            {
                public SellingNumberSearchOption()
                    : base("销售编号", "请输入销售编号，多个销售编号请用逗号、分号、空格隔开")
                {
                }

                public Int32[] SellingNumbers { get; private set; }

                public override void Search(String keyword)
                {
                    SellingNumbers = GetSellingNumber(keyword);
                }

                public override Boolean Filter(EbayInvoice val)
                {
                    // With no parsed numbers there is no restriction; otherwise the invoice's
                    // sales record number must be one of them.
                    return SellingNumbers == null || SellingNumbers.Length == 0 || SellingNumbers.Contains(val.SellingManagerSalesRecordNumber);
                }
            }

            private class OrderIdSearchOption : SearchOption
            {
                public OrderIdSearchOption()
                    : base("订单号", "请输入订单号，多个订单号请用逗号、分号、空格隔开")
                {
                }

                public String[] OrderIds { get; private set; }

                public override void Search(String keyword)
                {
                    OrderIds = GetStringArray(keyword);
                }

                public override Boolean Filter(EbayInvoice val)
                {
                    if (OrderIds != null && OrderIds.Length != 0)
                    {
                        if (val.ContainOrders != null)
                        {
                            foreach (EbayOrder order in val.ContainOrders)
                            {
                                if (Filter(OrderIds, order.OrderID))
                                {
                                    return true;
                                }
                            }
                        }
                        return false;
                    }
                    return true;
                }

                private Boolean Filter(String[] orderIds, String orderId)
                {
                    // Order ids match exactly and case-sensitively, unlike the substring options.
                    return !String.IsNullOrWhiteSpace(orderId) && orderIds.Contains(orderId);
                }
            }

            /// <summary>
            /// The invoice is accepted when any keyword is a case-insensitive substring of any
            /// package id.
            /// </summary>
            private class PackageCodeSearchOption : SearchOption
            {
                private String[] _stringArray;

                public PackageCodeSearchOption()
                    : base("包裹号", true)
                {
                }

                public override void Search(String keyword)
                {
                    _stringArray = GetStringArray(keyword);
                }

                public override Boolean Filter(EbayInvoice invoice)
                {
                    if (_stringArray != null && _stringArray.Length != 0)
                    {
                        foreach (String keyword in _stringArray)
                        {
                            if (Filter(invoice, keyword))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }

                public static Boolean Filter(EbayInvoice invoice, String keyword)
                {
                    if (invoice.ContainPackage != null)
                    {
                        foreach (EbayPackage package in invoice.ContainPackage)
                        {
                            if (package.PackageId != null && package.PackageId.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// The invoice is accepted when any keyword is a case-insensitive substring of any
            /// package tracking number.
            /// </summary>
            private class TrackingNumberSearchOption : SearchOption
            {
                private String[] _stringArray;

                public TrackingNumberSearchOption()
                    : base("物流单号", true)
                {
                }

                public override void Search(String keyword)
                {
                    _stringArray = GetStringArray(keyword);
                }

                public override Boolean Filter(EbayInvoice invoice)
                {
                    if (_stringArray != null && _stringArray.Length != 0)
                    {
                        foreach (String keyword in _stringArray)
                        {
                            if (Filter(invoice, keyword))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    return true;
                }

                public static Boolean Filter(EbayInvoice invoice, String keyword)
                {
                    if (invoice.ContainPackage != null)
                    {
                        foreach (EbayPackage package in invoice.ContainPackage)
                        {
                            if (package.TrackingNumber != null && package.TrackingNumber.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// A single trimmed keyword matched against every item title of every order.
            /// </summary>
            private class ProductNameSearchOption : SearchOption
            {
                private String _keyword;

                public ProductNameSearchOption()
                    : base("产品名称", false)
                {
                }

                public override void Search(String keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }

                public override Boolean Filter(EbayInvoice invoice)
                {
                    if (String.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(invoice, _keyword);
                }

                public static Boolean Filter(EbayInvoice invoice, String keyword)
                {
                    if (invoice.ContainOrders != null)
                    {
                        foreach (EbayOrder order in invoice.ContainOrders)
                        {
                            if (order.ItemArray != null)
                            {
                                foreach (EbayItem item in order.ItemArray)
                                {
                                    if (item.Title != null && item.Title.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// A single trimmed keyword matched against every item SKU of every order.
            /// </summary>
            private class StoreCodeSearchOption : SearchOption
            {
                private String _keyword;

                public StoreCodeSearchOption()
                    : base("商家编码", false)
                {
                }

                public override void Search(String keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }

                public override Boolean Filter(EbayInvoice invoice)
                {
                    if (String.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(invoice, _keyword);
                }

                public static Boolean Filter(EbayInvoice invoice, String keyword)
                {
                    if (invoice.ContainOrders != null)
                    {
                        foreach (EbayOrder order in invoice.ContainOrders)
                        {
                            if (order.ItemArray != null)
                            {
                                foreach (EbayItem item in order.ItemArray)
                                {
                                    if (item.SKU != null && item.SKU.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// A single trimmed keyword matched against the buyer id on the invoice address.
            /// </summary>
            private class BuyerNameSearchOption : SearchOption
            {
                private String _keyword;

                public BuyerNameSearchOption()
                    : base("买家ID", false)
                {
                }

                public override void Search(String keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }

                public override Boolean Filter(EbayInvoice invoice)
                {
                    if (String.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(invoice, _keyword);
                }

                public static Boolean Filter(EbayInvoice invoice, String keyword)
                {
                    return invoice.Address != null
                        && invoice.Address.BuyerUserID != null
                        && invoice.Address.BuyerUserID.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            private class ContactNameSearchOption : SearchOption
            {
                private String _keyword;

                public ContactNameSearchOption()
                    : base("收货人", false)
                {
                }

                public override void Search(String keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }

                public override Boolean Filter(EbayInvoice invoice)
                {
                    if (String.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(invoice, _keyword);
                }

                /// <summary>
                /// When the address exists, its recipient name must be non-null, because IndexOf is
                /// called on it directly.
                /// </summary>
                public static Boolean Filter(EbayInvoice invoice, String keyword)
                {
                    return invoice.Address != null
                        && invoice.Address.Name.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            /// <summary>
            /// A single trimmed keyword matched against the invoice's local remark.
            /// </summary>
            private class LocalRemarkSearchOption : SearchOption
            {
                private String _keyword;

                public LocalRemarkSearchOption()
                    : base("本地备注", false)
                {
                }

                public override void Search(String keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }

                public override Boolean Filter(EbayInvoice invoice)
                {
                    if (String.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(invoice, _keyword);
                }

                public static Boolean Filter(EbayInvoice invoice, String keyword)
                {
                    return invoice.LocalRemark != null
                        && invoice.LocalRemark.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                }
            }

            private class CountrySearchOption : SearchOption
            {
                private String _keyword;

                public CountrySearchOption()
                    : base("收件人国家", false)
                {
                }

                public override void Search(String keyword)
                {
                    if (keyword != null)
                    {
                        _keyword = keyword.Trim();
                    }
                }

                public override Boolean Filter(EbayInvoice invoice)
                {
                    if (String.IsNullOrWhiteSpace(_keyword))
                    {
                        return true;
                    }
                    return Filter(invoice, _keyword);
                }

                public static Boolean Filter(EbayInvoice invoice, String keyword)
                {
                    // Tries the country name first, then the Country enum's string form.
                    if (invoice.Address == null || invoice.Address.CountryName.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) == -1)
                    {
                        return invoice.Address.Country.ToString().IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) != -1;
                    }
                    return true;
                }
            }
        }

        #endregion
    }
}
