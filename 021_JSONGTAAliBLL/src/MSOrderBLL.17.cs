/*
 * Holds order-level operations and a nested search model. AddProduct appends a product to an
 * order, its merge parent and a package, then persists it, and it rolls all three back if the
 * insert gives no ID. Other methods rebuild package codes, find packages by tracking number in the
 * cached Datas on the UI thread, save package weights and receipt marks, sync remarks with
 * OrderRemarkApi, export invoice sheets and check product images. SearchInfo holds bindable
 * criteria and validates the two dates. Its Search copies the criteria into private fields, and
 * Filter then tests each order against those fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using System.Windows.Documents;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;

using JSON.GTA.Ali.API;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using System.Text.RegularExpressions;
using System.Collections.Concurrent;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.DAL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using System.Net;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.API.Contract;
using System.Windows;
using PdfPrintingNet;
using JSON.GTA.Caching;
namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        private static readonly Dictionary<Int64, MSOrderBLL> _instance = new Dictionary<long, MSOrderBLL>();

        /// <summary>
        /// Throws OrderHadSendException when the order is null, fully sent (SendType.All) or
        /// locally SendOff. A product that OrderProductCompare finds already present is passed to
        /// UpdateOrderProduct. Any other product is appended to the order, to a merged parent and
        /// to a package, then inserted through the DAL.
        /// </summary>
        public bool AddProduct(AliOrderProduct orderProduct)
        {
            OrderProductCompare productCompare = new OrderProductCompare();

            AliOrder order = orderProduct.Order;
            // Starts as the order itself and is replaced by OwnOrder only after the duplicate
            // check, so a duplicate reaches UpdateOrderProduct with the order rather than its
            // owner.
            AliOrder mergerParentOrder = order;

            if (order == null || order.SendType == SendType.All || order.LocalState == AliOrderLocalState.SendOff)
                throw new OrderHadSendException(order);

            /*
             加产品的时候： 
             如果有原订单则加到源订单上，没有则直接加在订单上
             SKU相同则增加数量，如果是单品合并的则添加新的包裹
            */
            if (order.OrderProducts.FirstOrDefault(o => o.Equals(orderProduct, productCompare)) != null)
                return UpdateOrderProduct(mergerParentOrder, orderProduct);

            // When the order belongs to another order, the package and the merged product list are
            // taken from that owner instead.
            if (order.OwnOrder != null)
            {
                mergerParentOrder = order.OwnOrder;
            }



            #region 用于后续数据回退

            // Each list is later replaced by a new array rather than edited in place, so keeping
            // these references is enough to restore the old state if the insert fails.
            AliOrderProduct[] tempOrderProductList = order.OrderProducts;
            AliOrderProduct[] tempMergerOrderProductList = mergerParentOrder.OrderProducts;

            #endregion


            #region 将产品添加到原订单,合并订单，新包裹中

            #region 添加到订单中

            // Copies the current products into an array one slot longer and puts the new product
            // last; e.g. 3 products become 4, with the new one at index 3.
            AliOrderProduct[] orderProducts = new AliOrderProduct[order.OrderProductCount + 1];

            for (int i = 0; i < order.OrderProductCount; i++)
            {
                orderProducts[i] = order.OrderProducts[i];
            }
            orderProducts[orderProducts.Length - 1] = orderProduct;
            order.OrderProducts = orderProducts;

            #endregion

            #region 添加到合并订单

            AliOrderProduct[] tempOrders = mergerParentOrder.OrderProducts;
            /* 
             * ps. 合并的订单不可以给合并
             * 
             * 合并的订单一定是添加成功的
             */
            if (mergerParentOrder.MergeFlag)
            {
                // Only a parent flagged MergeFlag also gets the product in its own list; otherwise
                // the parent's list is left as it was.
                AliOrderProduct[] mergerOrders = new AliOrderProduct[mergerParentOrder.OrderProducts.Length + 1];
                for (int i = 0; i < mergerParentOrder.OrderProducts.Length; i++)
                {
                    mergerOrders[i] = mergerParentOrder.OrderProducts[i];
                }
                mergerOrders[mergerOrders.Length - 1] = orderProduct;
                mergerParentOrder.OrderProducts = mergerOrders;
            }

            #endregion
            #region 添加一个新包裹

            bool isAddPacket = false;

            OrderPacketInfo packet = null;
            // The existing package is reused only when the parent has exactly one. With none or
            // several, a new package with a fresh code is appended, and isAddPacket marks it for
            // removal on rollback.
            if (mergerParentOrder.OrderPacketInfoList.Length == 1)
            {
                packet = mergerParentOrder.OrderPacketInfoList[0];
            }
            if (packet == null)
            {
                packet = new OrderPacketInfo(mergerParentOrder);
                packet.PackageCode = this.CreateNewPackageCode(mergerParentOrder);
                mergerParentOrder.OrderPacketInfoList = ArrayHelper.Add(mergerParentOrder.OrderPacketInfoList, packet);

                isAddPacket = true;
            }

            #region 产品添加到包裹 PacketOrderProduct

            // The package line carries the product's whole Quantity and its OwnShop.
            PacketOrderProduct pop = new PacketOrderProduct(orderProduct.OwnShop, packet, orderProduct, orderProduct.Quantity);

            // A package with no line list gets a one-element array; otherwise its list is grown by
            // one, the same way as the product arrays above.
            if (packet.PacketOrderProductList == null)
            {
                packet.PacketOrderProductList = new PacketOrderProduct[] { pop };
            }
            else
            {
                PacketOrderProduct[] popNew = new PacketOrderProduct[packet.PacketOrderProductList.Length + 1];

                for (int i = 0; i < packet.PacketOrderProductList.Length; i++)
                {
                    popNew[i] = packet.PacketOrderProductList[i];
                }

                popNew[popNew.Length - 1] = pop;

                packet.PacketOrderProductList = popNew;
            }

            #endregion

            #endregion


            #endregion

            #region 添加到数据库

            // Persists against the order's CurrentShop together with the chosen package. A result
            // above zero is taken as the new product's database ID.
            int productId = _orderDAL.AddOrderProduct(order.CurrentShop, order, packet, orderProduct);

            #endregion

            #region 还原产品的ID

            if (productId > 0)
            {
                // The newly added product is the one still holding ID 0, so it receives the
                // returned ID; stored products keep theirs.
                foreach (var product in order.OrderProducts)
                {
                    if (product.ID == 0)
                    {
                        product.ID = productId;
                    }
                }

                return true;
            }

            #endregion
            else
            {
                // Rollback restores the saved product arrays. It then either drops the package
                // created above or removes only the new line from the reused package.
                order.OrderProducts = tempOrderProductList;
                if (mergerParentOrder.MergeFlag)
                    mergerParentOrder.OrderProducts = tempMergerOrderProductList;
                if (isAddPacket)
                    mergerParentOrder.OrderPacketInfoList = ArrayHelper.Remove(mergerParentOrder.OrderPacketInfoList, packet);
                else
                {
                    // Builds an array one shorter and copies every line except the one added
                    // above, matched by reference; e.g. lines [a, b, pop] become [a, b].
                    PacketOrderProduct[] newPops = new PacketOrderProduct[packet.PacketOrderProductList.Length - 1];
                    int index = 0;

                    for (int i = 0; i < packet.PacketOrderProductList.Length; i++)
                    {
                        if (packet.PacketOrderProductList[i] != pop)
                        {
                            newPops[index] = packet.PacketOrderProductList[i];
                            index++;
                        }
                    }

                    packet.PacketOrderProductList = newPops;
                }

                //调整产品的数量
                _orderDAL.SetOrderInfo(mergerParentOrder.CurrentShop, mergerParentOrder, MarkBLL.Instance.Items.ToArray());
            }

            return true;
        }

        /// <summary>
        /// Passes the product's own shop to the DAL and returns the DAL's result; the product
        /// object itself is not changed here.
        /// </summary>
        public bool UpdateProductSoureUrl(AliOrderProduct pop, string sourceUrl)
        {
            return _orderDAL.UpdateProductSoureUrl(pop.OwnShop, pop, sourceUrl);
        }

        /// <summary>
        /// Change notification is raised only when a different collection instance is assigned.
        /// </summary>
        public ObservableCollection<ExcelTemplateInfo> ExportSheet 
        {
            get
            {
                return this._exportSheet;
            }
            set
            {
                if(this._exportSheet != value)
                {
                    this._exportSheet = value;
                    OnPropertyChanged("ExportSheet");
                }
            }
        }

        /// <summary>
        /// 重新生成包裹号
        /// </summary>
        /// <param name="orders">订单</param>
        public void RecreatePackageCode(AliOrder[] orders)
        {
            // Asks first, warning that data already submitted to third-party logistics will no
            // longer be linked; declining does nothing. The progress text counts from 1, and
            // orders without a package list are skipped before the call to the overload with true.
            if (MessageBoxHelper.Confirm(string.Format("确定重建选中 {0} 个订单的包裹号（<font color='Red'>提交第三方物流公司的数据将无法关联</font>）？", orders.Count())))
            {
                this.IsWaiting = true;
                int currentIndex = 0;
                foreach (var order in orders)
                {
                    currentIndex++;
                    this.WaitMessage = string.Format("正在重建第{0}个包裹号并且清空运单号", currentIndex);
                    if (order.OrderPacketInfoList != null)
                    {
                        RecreatePackageCode(order,
                            order.OrderPacketInfoList, true);
                    }
                }
            }
        }

        /// <summary>
        /// 尝试根据单号查找可以送审的包裹和订单
        /// </summary>
        /// <param name="trackingNumber">单号</param>
        /// <param name="packages">可送审的包裹</param>
        public void TryFindWaitSendPackets(string trackingNumber,AliOrderLocalState localStatus, out OrderPacketInfo[] packages)
        {
            // Collects into a list so the out array is never null: it is empty when FindPackets
            // returns null or finds nothing.
            List<OrderPacketInfo> _packages = new List<OrderPacketInfo>();


            //先在包裹表中查找对应的数据
            OrderPacketInfo[] tempPackages = null;
            TryFindPackets(trackingNumber,localStatus, out tempPackages);
            if (tempPackages != null && tempPackages.Length > 0)
                _packages.AddRange(tempPackages);

            packages = _packages.ToArray();
        }

        private void TryFindPackets(string trackingNumber, AliOrderLocalState localStatus, out OrderPacketInfo[] packages)
        {
            // Out-parameter wrapper over FindPackets.
            packages = this.FindPackets(trackingNumber, localStatus);
        }

        private OrderPacketInfo[] FindPackets(string trackingNumber, AliOrderLocalState localStatus)
        {
            // Datas is read only on the UI thread. A call from another thread is re-sent
            // synchronously through Application.Current.Dispatcher, and that call's result is
            // returned.
            if (!ApplicationExt.IsUIThread(Application.Current))
                return (OrderPacketInfo[])Application.Current.Dispatcher.Invoke(new Func<string, AliOrderLocalState, OrderPacketInfo[]>(this.FindPackets), trackingNumber, localStatus);

            //在当前正查找的缓存中查找输入的运单号对应的订单包裹
            if (this.Datas != null)
            {
                List<OrderPacketInfo> packets = new List<OrderPacketInfo>();
                // Scans every cached order in the requested LocalState and collects each package
                // whose TrackingNumber equals the input, ignoring case. One number can match
                // packages of several orders.
                foreach (var item in this.Datas)
                {
                    if (item != null && item.LocalState == localStatus && item.OrderPacketInfoList != null)
                    {
                        foreach (var packetInfo in item.OrderPacketInfoList)
                        {
                            if (packetInfo != null && string.Compare(packetInfo.TrackingNumber, trackingNumber, true) == 0)
                            {
                                packets.Add(packetInfo);
                            }
                        }
                    }
                }

                return packets.ToArray();
            }

            // With no cache loaded the result is null, unlike the empty array returned when the
            // cache holds no match.
            return null;
        }


        /// <summary>
        /// 设置包裹单重量
        /// </summary>
        /// <param name="package">包裹</param>
        /// <param name="weight">重量</param>
        public void UpdatePackageWeight(OrderPacketInfo package, double? weight)
        {
            try
            {
                // A null package is ignored. The in-memory Weight changes only after the DAL
                // reports success, and a null weight is passed on as it is.
                if (package == null)
                    return;

                if (_orderDAL.UpdatePackageWeight(package.ShipOrder.CurrentShop, package.PackageID, package.PackageCode, weight))
                {
                    package.Weight = weight;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 批量导出本地备注
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="path"></param>
        public void BatchExportLocalNote(AliOrder[] orders, string path)
        {
            // Each order's LocalRemark is parsed into an OrderRemarkCustom. Only remarks with a
            // TaskNo produce a file, named INVOICE-{InternalNo}-{Country}.xls in the given folder.
            this.IsWaiting = true;
            OrderRemarkCustomBLL remarkBLL = new OrderRemarkCustomBLL();
            foreach (var order in orders)
            {
                OrderRemarkCustom customRemark = OrderRemarkCustom.Create(order.LocalRemark);

                if (!string.IsNullOrWhiteSpace(customRemark.TaskNo))
                {
                    remarkBLL.DownloadInvoiceExcel(order, customRemark, Path.Combine(path, "INVOICE-" + customRemark.InternalNo + "-" + order.Country + ".xls"));
                }
            }
        }

        /// <summary>
        /// 批量查询后台备注
        /// </summary>
        /// <param name="orders"></param>
        public void BatchQueryOrderRemark(AliOrder[] orders)
        {
            // Runs QueryOrderRemark for each order in turn and shows progress as current/total;
            // e.g. the third of ten orders shows 3/10.
            var orderCount = orders.Length;
            var currentIndex = 0;
            foreach (var order in orders)
            {
                currentIndex++;
                this.WaitMessage = string.Format("正在同步后台订单备注...{0}/{1}", currentIndex, orderCount);
                this.QueryOrderRemark(order);
            }
        }

        /// <summary>
        /// 查询后台备注
        /// </summary>
        /// <param name="order"></param>
        public void QueryOrderRemark(AliOrder order)
        {
            // A plain order fetches its remark from OrderRemarkApi and stores it through the DAL.
            // A merged order does this for each child using the child's own shop. Its own Memo
            // then becomes the child memos joined by CRLF, and that joined text is not saved here.
            if (!order.MergeFlag)
            {
                order.Memo = OrderRemarkApi.Current.QueryOrderRemark(order.CurrentShop, order.OrderID);
                this._orderDAL.SaveOrderRemark(order.CurrentShop, order.OrderID, order.Memo);
            }
            else
            {
                foreach (var o in order.ChildOrders)
                {
                    o.Memo = OrderRemarkApi.Current.QueryOrderRemark(o.CurrentShop, o.OrderID);
                    this._orderDAL.SaveOrderRemark(o.CurrentShop, o.OrderID, o.Memo);
                }

                order.Memo = string.Join("\r\n", order.ChildOrders.Select(o => o.Memo));
            }
        }

        /// <summary>
        /// 批量设置订单备注
        /// </summary>
        /// <param name="remark">备注</param>
        /// <param name="orders">订单</param>
        public bool SetOrderRemark(string remark, params AliOrder[] orders)
        {
            // Any exception stops the loop, shows its message and returns false. Orders handled
            // before the exception keep their changes.
            try
            {
                foreach (var order in orders)
                {
                    // The remark is written remotely first; Memo and the local row change only
                    // when the API accepts it. Children of a merged order are saved under the
                    // parent's CurrentShop. The parent Memo is then rebuilt from all child memos,
                    // so a rejected child keeps its old text in the join.
                    if (!order.MergeFlag)
                    {
                        if (OrderRemarkApi.Current.SaveOrderRemark(order.CurrentShop, order.OrderID, remark))
                        {
                            order.Memo = remark;
                            this._orderDAL.UpdateOrder(order.CurrentShop, order);
                        }
                    }
                    else
                    {
                        foreach (var o in order.ChildOrders)
                        {
                            if (OrderRemarkApi.Current.SaveOrderRemark(order.CurrentShop, o.OrderID, remark))
                            {
                                o.Memo = remark;
                                this._orderDAL.UpdateOrder(order.CurrentShop, o);
                            }
                        }
                        order.Memo = string.Join("\r\n", order.ChildOrders.Select(t => t.Memo));
                        this._orderDAL.UpdateOrder(order.CurrentShop, order);
                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            return false;
        }


        public void SelectedLogistic(AliOrder[] orders)
        {
            foreach (var o in orders)
            {
                // Hands each order to QuickOnlineSubmitBLL.SelectedLogistics with true.
                QuickOnlineSubmitBLL.Current.SelectedLogistics(o, true);
            }
        }

        /// <summary>
        /// Returns the IDs of orders whose product images look unusable. Null or empty input gives
        /// an empty list, and orders without products are never reported.
        /// </summary>
        public List<long> BatchDetectionProductImage(AliOrder[] orders)
        {

            List<long> ids = new List<long>();
            if (orders != null && orders.Any())
            {
                foreach (AliOrder item in orders)
                {
                    if (item.OrderProducts != null && item.OrderProducts.Any())
                    {

                        // A blank image path on any product flags the order at once, without
                        // checking the other products.
                        if (item.OrderProducts.Count(t => string.IsNullOrWhiteSpace(t.ProductAbsoluteImagePath)) > 0)
                        {
                            ids.Add(item.OrderID);
                            continue;
                        }
                        foreach (var product in item.OrderProducts)
                        {
                            try
                            {
                                // The cached copy is checked first. Zero bytes flags the order;
                                // any content counts as good and moves on to the next product
                                // without downloading.
                                var cacheFilePath = ImageDownloader.GetCacheFile(product.ProductAbsoluteImagePath);
                                if (File.Exists(cacheFilePath))
                                {
                                    if (File.ReadAllBytes(cacheFilePath).Length == 0)
                                    {
                                        ids.Add(item.OrderID);
                                        break;
                                    }

                                    continue;
                                }
                                    
                                // With no cached file the image is downloaded. An empty response
                                // or any exception flags the order, and break stops checking it,
                                // so an order appears once however many of its images fail.
                                using (WebClient client = new WebClient())
                                {
                                    if (client.DownloadData(product.ProductAbsoluteImagePath).Length == 0)
                                    {
                                        ids.Add(item.OrderID);
                                        break;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                ids.Add(item.OrderID);
                                break;
                            }
                        }
                    }
                }
            }
            return ids;
        }

        public void ReceiptMark(AliOrder[] orders)
        {
            foreach (var order in orders)
            {
                // The in-memory order is refreshed only when the DAL reports that the receipt mark
                // was updated on its packages.
                if (_orderDAL.UpdatePackageInfosReceiptMark(order.CurrentShop, order.OrderPacketInfoList))
                {
                    this.UpdateOrderForMemory(order);
                }
            }
        }

        /// <summary>
        /// Matches 10 digits, or 13 to 16 digits, each optionally followed by a 1 and two more
        /// digits; e.g. a 10-digit code followed by 123 is 13 digits long and matches.
        /// </summary>
        private static readonly Regex packageCodeRegex = new Regex(@"^\d{10}(1\d{2})?$|^\d{13,16}(1\d{2})?$");

        public partial class SearchInfo : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// Format written back into BeginDate and EndDate after a successful Search.
            /// </summary>
            public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private string _keyword;
            public string Keyword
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

            /// <summary>
            /// Filled once in the constructor; its first entry is the default that Reset selects.
            /// </summary>
            public SearchOption[] SearchOptionList
            {
                get;
                private set;
            }

            private SearchOption _selectedOption;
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

            private AliOrderState _orderStatus;
            public AliOrderState OrderStatus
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

            private AliOrderDateType _dateType;
            public AliOrderDateType DateType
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

            /// <summary>
            /// Held as text. The indexer validates it, and Search parses it.
            /// </summary>
            private string _beginDate;
            public string BeginDate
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

            private string _endDate;
            public string EndDate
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

            private AliOrderProductType _selectProductType;
            public AliOrderProductType SelectProductType
            {
                get { return _selectProductType; }
                set
                {
                    if (_selectProductType != value)
                    {
                        _selectProductType = value;
                        OnPropertyChanged("SelectProductType");
                    }
                }
            }

            /// <summary>
            /// Selected batch submissions that ComparePacket matches against package delivery
            /// times.
            /// </summary>
            private List<OrderBatchSubmitInfo> _selectBatchTime;
            public List<OrderBatchSubmitInfo> SelectBatchTime
            {
                get { return _selectBatchTime; }
                set
                {
                    if (_selectBatchTime != value)
                    {
                        _selectBatchTime = value;
                        OnPropertyChanged("SelectBatchTime");
                    }
                }
            }

            public SearchInfo()
            {
                // FuzzySearchOption comes first, so Reset selects it by default.
                SearchOptionList = new SearchOption[]
                {
                                 new FuzzySearchOption(),
                                 new SerialNumberSearchOption(),
                                 new OrderIdSearchOption(),
                                 new PackageCodeSearchOption(),
                                 new PackageLpNumberSearchOption(),
                                 new TrackingNumberSearchOption(),
                                 new ProductIdsSearchOption(),
                                 new ProductNameSearchOption(),
                                 new StoreCodeSearchOption(),
                                 new BuyerIdSearchOption(),
                                 new BuyerNameSearchOption(),
                                 new ContactNameSearchOption(),
                                 new ZipSearchOption(),
                                 new BuyerLogisticsWaySearchOption(),
                                 new CountrySearchOption(),
                                 new LocalRemarkSearchOption(),
                                 new BackstageRemarkSearchOption(),
                                 new RemarkSearchOption(),
                                 new ShopNameSearchOption()
                                 
                };

                // Reset ends by running Search, so the private copies are filled before Filter is
                // first called.
                Reset();
            }

            /// <summary>
            /// Returns keyword, option, status, date type, dates and batches to their defaults and
            /// applies them at once; SelectProductType is not reset here.
            /// </summary>
            public void Reset()
            {
                SelectedOption = SearchOptionList.FirstOrDefault();
                Keyword = string.Empty;
                OrderStatus = AliOrderState.All;
                DateType = AliOrderDateType.OrderDate;
                BeginDate = null;
                EndDate = null;
                this.SelectBatchTime = new List<OrderBatchSubmitInfo>();
                this.Search();
            }

            /// <summary>
            /// Statuses offered for filtering. All turns the status test off, and IN_ISSUE and
            /// IN_FROZEN also match by flag (see CompareOrderState).
            /// </summary>
            public static readonly AliOrderState[] SearchOrderStatusItems = new AliOrderState[]{
                    AliOrderState.All,
                    AliOrderState.PLACE_ORDER_SUCCESS,
                    AliOrderState.RISK_CONTROL,
                    AliOrderState.IN_CANCEL,
                    AliOrderState.WAIT_SELLER_SEND_GOODS,
                    AliOrderState.SELLER_PART_SEND_GOODS,
                    AliOrderState.WAIT_BUYER_ACCEPT_GOODS,
                    AliOrderState.FINISH,
                    AliOrderState.IN_ISSUE,
                    AliOrderState.IN_FROZEN,
                    AliOrderState.WAIT_SELLER_EXAMINE_MONEY,
                    AliOrderState.FUND_PROCESSING,
            };
            /// <summary>
            /// Every value of each enum, taken from Enum.GetValues.
            /// </summary>
            public static readonly AliOrderDateType[] SearchDateTypeItems = ((IEnumerable<AliOrderDateType>)Enum.GetValues(typeof(AliOrderDateType))).Cast<AliOrderDateType>().ToArray();
            public static readonly AliOrderProductType[] SearchProductType = ((IEnumerable<AliOrderProductType>)Enum.GetValues(typeof(AliOrderProductType))).Cast<AliOrderProductType>().ToArray();

            /// <summary>
            /// Runs only when Error is empty. The option receives the keyword, and status, date
            /// type and parsed dates are copied into the private fields that Filter reads, so later
            /// edits take effect only at the next Search. Blank dates leave that bound off, and
            /// parsed dates are rewritten in DateTimeFormat, which raises change notifications.
            /// </summary>
            public bool Search()
            {
                if (string.IsNullOrWhiteSpace(this.Error))
                {
                    SelectedOption.Search(Keyword);
                    _fOrderStatus = OrderStatus;
                    _fDateType = DateType;
                    _fHasBeginDate = DateTime.TryParse(BeginDate, out _fBeginDate);
                    _fHasEndDate = DateTime.TryParse(EndDate, out _fEndDate);

                    if (_fHasBeginDate)
                        BeginDate = _fBeginDate.ToString(DateTimeFormat);

                    if (_fHasEndDate)
                        EndDate = _fEndDate.ToString(DateTimeFormat);

                    return true;
                }

                return false;
            }


            /// <summary>
            /// Copies taken by Search; the Has flags say whether each date bound applies.
            /// </summary>
            private AliOrderState _fOrderStatus;
            private bool _fHasBeginDate;
            private bool _fHasEndDate;

            private AliOrderDateType _fDateType;
            private DateTime _fBeginDate;
            private DateTime _fEndDate;

            /// <summary>
            /// An order passes only if it is not null and every test passes. The &amp;&amp;
            /// operators stop at the first failing test, in the order listed.
            /// </summary>
            public bool Filter(AliOrder value)
            {
                return value != null
                    && CompareOrderState(value)
                    && CompareDate(value)
                    && CompareProduct(value)
                    && SelectedOption.Filter(value)
                    && ComparePacket(value);
            }

            /// <summary>
            /// With no bound set, every order passes. Otherwise the date field chosen by the copied
            /// date type is compared, and any unlisted type rejects the order.
            /// </summary>
            private bool CompareDate(AliOrder value)
            {
                bool result = true;

                if (_fHasBeginDate
                    || _fHasEndDate)
                {
                    switch (_fDateType)
                    {
                        case AliOrderDateType.OrderDate:
                            result = CompareDate(value.OrderBeginDate);
                            break;
                        case AliOrderDateType.PayDate:
                            result = CompareDate(value.OrderPayTime);
                            break;
                        case AliOrderDateType.SendDate:
                            result = CompareDate(value.SendGoodsTime);
                            break;
                        case AliOrderDateType.ExpiredDate:
                            result = CompareDate(value.ExpiredDate);
                            break;
                        default:
                            result = false;
                            break;
                    }
                }

                return result;
            }

            /// <summary>
            /// Both bounds are inclusive, and a missing date fails whenever any bound is set; e.g.
            /// with only a begin bound, a value equal to it passes and an earlier one fails.
            /// </summary>
            private bool CompareDate(DateTime? value)
            {
                if (value != null)
                {
                    if (_fHasBeginDate && !(_fBeginDate <= value))
                        return false;

                    if (_fHasEndDate)
                    {
                        return _fEndDate >= value;
                    }

                    return true;
                }

                return false;
            }

            //产品类型
            private bool CompareProduct(AliOrder value)
            {
                // Reads the live SelectProductType rather than a copy. SingleProduct means one
                // line with quantity 1, SingleProductMoreQuantity one line with quantity above 1,
                // and MoreProduct two or more lines; e.g. one line of quantity 3 matches only
                // SingleProductMoreQuantity.
                switch (this.SelectProductType)
                {
                    case AliOrderProductType.ALL:
                        return true;
                    case AliOrderProductType.SingleProduct:
                        return value.OrderProducts.Length == 1 && value.OrderProducts[0].Quantity == 1;
                    case AliOrderProductType.SingleProductMoreQuantity:
                        return value.OrderProducts.Length == 1 && value.OrderProducts[0].Quantity > 1;
                    case AliOrderProductType.MoreProduct:
                        return value.OrderProducts.Length > 1;
                    default:
                        return true;
                }
            }

            //批次
            private bool ComparePacket(AliOrder value)
            {
                // When IsEmptyAndGreaterThanZero holds for the selected batches, an order passes
                // only if one of its packages has a LogisticsOnlineDeliveryTime equal to a
                // selected SubmitTime. Otherwise this test passes every order.
                return !this.SelectBatchTime.IsEmptyAndGreaterThanZero() || this.SelectBatchTime.Contains(s => value.OrderPacketInfoList.Contains(p => p.LogisticsOnlineDeliveryTime == s.SubmitTime));
            }

            private bool CompareOrderState(AliOrder value)
            {
                // All passes everything; otherwise the state must match exactly. IN_ISSUE and
                // IN_FROZEN also accept orders whose InIssue or InFrozen flag is set, whatever
                // their state.
                return (_fOrderStatus == AliOrderState.All || value.OrderState == _fOrderStatus || (_fOrderStatus == AliOrderState.IN_ISSUE && value.InIssue) || (_fOrderStatus == AliOrderState.IN_FROZEN && value.InFrozen));
            }

            /// <summary>
            /// Joins the non-blank messages for the two date fields with newlines; Search refuses
            /// to run while this is non-empty.
            /// </summary>
            public string Error
            {
                get
                {
                    var items = new string[] { this["BeginDate"], this["EndDate"] };
                    return string.Join(Environment.NewLine,
                        items.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// Checks one field. Blank text is valid, and unparsable text returns the
            /// invalid-format message filled with the current time. When both dates parse, a begin
            /// later than the end returns the ordering message, while equal dates are valid; any
            /// other column name returns empty.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    string error = string.Empty;
                    switch (columnName)
                    {
                        case "BeginDate":
                            if (!string.IsNullOrWhiteSpace(BeginDate))
                            {
                                DateTime beginDate;
                                if (DateTime.TryParse(BeginDate, out beginDate))
                                {
                                    DateTime endDate;
                                    if (DateTime.TryParse(EndDate, out endDate))
                                    {
                                        if (beginDate > endDate)
                                            return Lang.EndTimeMustBeGreaterThanStartTime;
                                    }
                                }
                                else
                                    return string.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
                            }

                            break;

                        case "EndDate":
                            if (!string.IsNullOrWhiteSpace(EndDate))
                            {
                                DateTime endDate;
                                if (DateTime.TryParse(EndDate, out endDate))
                                {
                                    DateTime beginDate;
                                    if (DateTime.TryParse(BeginDate, out beginDate))
                                    {
                                        if (beginDate > endDate)
                                            return Lang.EndTimeMustBeGreaterThanStartTime;
                                    }
                                }
                                else
                                    return string.Format(Formats.InvalidDateTimeFormat, DateTime.Now);
                            }

                            break;
                    }

                    return error;
                }
            }

            #region Options

            public abstract partial class SearchOption
            {
                /// <summary>
                /// Each option takes in the keyword through Search and tests an order through
                /// Filter.
                /// </summary>
                public abstract void Search(string keyword);
                public abstract bool Filter(AliOrder order);

                /// <summary>
                /// With isMultiple, the tooltip asks for the named value and says several can be
                /// separated by commas or semicolons; otherwise it only asks for the value.
                /// </summary>
                public SearchOption(string name, bool isMultiple) : this(name, isMultiple ? string.Format("请输入{0}，多个{0}请用逗号、分号", name) : string.Concat("请输入", name)) { }
                public SearchOption(string name, string toolTip) { Name = name; ToolTip = toolTip; }

                public string Name { get; private set; }

                public string ToolTip { get; private set; }

                /// <summary>
                /// Takes the pieces from GetStringArray and keeps those that parse as long,
                /// dropping the rest; e.g. pieces 12, ab and 34 give [12, 34]. Returns null, never
                /// an empty array, when nothing was split or no piece is a number.
                /// </summary>
                protected long[] GetNumberArray(string keyword)
                {
                    var array = this.GetStringArray(keyword);

                    if (array != null)
                    {
                        List<long> numberArray = new List<long>();
                        long value;

                        foreach (var item in array)
                        {
                            if (long.TryParse(item, out value))
                                numberArray.Add(value);
                        }

                        if (numberArray.Count > 0)
                            return numberArray.ToArray();
                    }

                    return null;
                }
            }



            #endregion
        }
    }
}
