/*
 * Moves orders out of the live order store into an archive store and rebuilds archived orders for
 * reading. Archiving turns each AliOrder into an AliOrderTemp through GetAliOrderTemp, which
 * recurses into child orders. It saves that record through the archive DAL and deletes the live
 * order only after the save succeeds. Reading has two routes: per-order XML files, reached through
 * GetFileName, GetLocal and the three-argument DeserializeOrder, and archive database records,
 * reached through GetOrderByOrderId and the two-argument DeserializeOrder. Both routes end in
 * setOrderInfo. Migration and OrderMove each drain their source in batches and stop when a query
 * comes back with no orders.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.DAL;
using Newtonsoft.Json;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Logistics;

namespace JSON.GTA.Ali.BLL
{
    public partial class OrderArchiveBLL
    {
        /// <summary>
        /// The single shared instance is built when the type initialises, and the private
        /// constructor stops any other instance from being made, so both DAL fields below are
        /// shared by every caller of Current.
        /// </summary>
        private static readonly OrderArchiveBLL orderArchiveBLL = new OrderArchiveBLL();

        public static OrderArchiveBLL Current
        {
            get
            {
                return orderArchiveBLL;
            }
        }

        /// <summary>
        /// Live order store; archived orders are read from it and then removed from it.
        /// </summary>
        private readonly IMSOrderDAL _orderDAL;
        
        /// <summary>
        /// Archive store; it receives converted AliOrderTemp records and serves the year-based
        /// queries, reads and deletes.
        /// </summary>
        private readonly IArchiveDAL _archiveDAL;

        private OrderArchiveBLL()
        {
            _orderDAL = DALFactory.EnsureInstance.CreateMSOrderDAL();
            _archiveDAL = DALFactory.EnsureInstance.CreateArchiveDAL();
        }


        /// <summary>
        /// Automatic archiving across shops, optionally limited by time; no task is passed on, so
        /// no progress text is written.
        /// </summary>
        public void OrderArchive(OnlineShop[] currentShops, DateTime? time)
        {
            orderArchive(currentShops, time);
        }

        /// <summary>
        /// 根据传过来的订单归档
        /// </summary>
        /// <param name="aliOrders"></param>
        /// <param name="task"></param>
        public void OrderArchive(IList<AliOrder> aliOrders, GTATask task = null)
        {
            // The counters are passed by ref to the per-order helper so that it can update them,
            // and count is only used as the total in the progress message.
            int okIndex = 0, noIndex = 0;
            int count = aliOrders.Count;
            foreach (var item in aliOrders)
            {
                orderArchive(task, ref okIndex, ref noIndex, count, item);
            }
            // The summary overwrites the last progress message once every order in the list has
            // been tried.
            if (task != null)
            {
                task.Message = string.Format("订单归档完成，成功{0}个，失败{1}个", okIndex, noIndex);
            }
        }

        /// <summary>
        /// 根据传递过来的订单编号归档
        /// </summary>
        /// <param name="task"></param>
        /// <param name="okIndex"></param>
        /// <param name="noIndex"></param>
        /// <param name="count"></param>
        /// <param name="item"></param>
        private void orderArchive(GTATask task, ref int okIndex, ref int noIndex, int count, AliOrder item)
        {
            // An order counts as a success only when the archive save and the live delete both
            // return true. A failed delete or any exception counts as a failure, and the exception
            // is swallowed so that the batch goes on. When SaveOrder returns false, neither
            // counter changes.
            try
            {
                // The order is converted before saving, so the archive gets a plain record with
                // its packages, products, buyer info and nested child orders, and the live object
                // is not stored itself.
                if (_archiveDAL.SaveOrder(GetAliOrderTemp(item), item.CurrentShop,false))
                {
                    // The delete runs only after the save succeeds, so an order is never removed
                    // from the live store without an archive copy.
                    if (_orderDAL.ShiftDelete(item.CurrentShop, item))
                    {
                        okIndex++;
                        if (task != null)
                        {
                            // The format puts the total in slot {2}; with count 100, okIndex 3 and
                            // noIndex 1, the text reads 正在归档100订单，成功3，失败1。
                            task.Message = string.Format("正在归档{2}订单，成功{0}，失败{1}。", okIndex, noIndex, count);
                        }
                        // Listeners hear about an order only after it has been both saved and
                        // deleted; the order is the sender and the event args are null.
                        if (OnDeleteOrder != null)
                        {
                            OnDeleteOrder(item,null);
                        }
                    }
                    else
                    {
                        noIndex++;
                    }
                }
            }
            catch
            {
                noIndex++;
            }
        }

        /// <summary>
        /// 自动归压缩订单
        /// </summary>
        /// <param name="currentShop"></param>
        private void orderArchive(OnlineShop[] currentShop,DateTime? time, GTATask task = null)
        {
            // The counters build up across all shops in a single call rather than restarting for
            // each shop.
            int okIndex = 0;
            int noIndex = 0;

            foreach (var shop in currentShop)
            {
                IList<AliOrder> orders;
                // The live store is queried again and again for each shop. Every non-empty batch
                // is archived, and the next query runs on what is left, until
                // IsEmptyAndGreaterThanZero no longer holds for the result.
                do
                {
                    // The query gets every mark, every logistics way and the optional time limit,
                    // so the DAL can choose which orders qualify for archiving.
                    orders = _orderDAL.GetArchiveOrderList(shop, MarkBLL.Instance.Items.ToArray(), LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(),time);
                    if (orders.IsEmptyAndGreaterThanZero())
                    {
                        var count = orders.Count;
                        foreach (var item in orders) 
                        {
                            // Every batch is sized by its own count, so the progress total shows
                            // the current batch and not the whole shop.
                            orderArchive(task, ref okIndex, ref noIndex, count, item);
                        }
                    }
                } while (orders.IsEmptyAndGreaterThanZero());
            }
        }

        /// <summary>
        /// Raised once for each order that was archived and deleted.
        /// </summary>
        public event EventHandler OnDeleteOrder;

        /// <summary>
        /// 订单查找
        /// </summary>
        /// <param name="currentShop">当前店铺 不能为null</param>
        /// <param name="orderNumber">要查询的订单编号</param>
        /// <returns></returns>
        public  AliOrder OrderRead(OnlineShop currentShop, string orderNumber)
        {

            // Reads only the file-based archive; database archives are read through
            // GetOrderByOrderId.
            return GetLocal(currentShop, orderNumber);
        }

       

        /// <summary>
        /// 获取本地订单备份文件的路径
        /// </summary>
        /// <param name="currentShop">当前用户的店铺 不能为null</param>
        /// <param name="orderNumber">要查询的订单编号</param>
        /// <returns></returns>
        private string GetFileName(OnlineShop currentShop, string orderNumber)
        {
            // Builds the file path from the shop database path, then a "_archive" piece, then the
            // order number cut into 3-character directories, with the remainder attached to the
            // last piece as an .xml name.
            List<string> fileName = new List<string>();
            fileName.Add(currentShop.GetShopDBPath(true));
            fileName.Add("_archive");
            const int subLength = 3;
            // count is the number of whole 3-character directories, kept back by one when the
            // length divides evenly so that the final piece is never empty. For "123456789"
            // (length 9), 9 % 3 is 0, so count is 2. For "1234567890", 10 % 3 is 1, so count is 3.
            int count = orderNumber.Length % subLength > 0 ? orderNumber.Length / subLength : orderNumber.Length / subLength - 1;
            int i = 0;
            for (; i < count; i++)
            {
                // Each piece is its own path segment; for "123456789" these are "123" and "456".
                fileName.Add(orderNumber.Substring(i * subLength, subLength));
            }
            // What is left of the number is added to the last segment rather than becoming a new
            // directory. "123456789" gives …/_archive/123/456789.xml and "1234567890" gives
            // …/_archive/123/456/7890.xml. A number of 3 characters or fewer is added to
            // "_archive" itself, so "ab" gives _archiveab.xml.
            if (i * subLength < orderNumber.Length)
            {
                fileName[fileName.Count - 1] += orderNumber.Substring(i * subLength) + ".xml";
            }
            // Path.Combine joins the segments with the platform's directory separator.
            return Path.Combine(fileName.ToArray());
        }

        /// <summary>
        /// 获取本地的订单备份数据
        /// </summary>
        /// <param name="currentShop">当前用户的店铺</param>
        /// <param name="orderNumber">要查询的订单编号</param>
        /// <returns></returns>
        private AliOrder GetLocal(OnlineShop currentShop, string orderNumber, bool isMain = true)
        {
            // Every failure, whether in path building, XML deserialization or child lookups, is
            // caught, and the caller gets null just as it does for a missing file.
            try
            {
                string fileName = GetFileName(currentShop, orderNumber);
                if (File.Exists(fileName))
                {
                    // Archive files hold an XML-serialized AliOrderTemp.
                    var orderTemp = SerializeHelper.Deserialize<AliOrderTemp>(fileName, SerializeType.Xml);
                    return DeserializeOrder(currentShop, orderTemp, isMain);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Rebuilds an order from a file record. isMain is true for the order the caller asked for
        /// and false for children loaded here. For a merged parent, each child is read from its own
        /// file, gets the parent's buyer info, is unmarked as merged and is linked back through
        /// OwnOrder. The parent's product list is the union of the children's products. A
        /// non-merged order that names an owner is redirected to that owner, so looking up a child
        /// number gives back the whole merged order.
        /// </summary>
        private AliOrder DeserializeOrder(OnlineShop currentShop, AliOrderTemp orderTemp, bool isMain)
        {
            //反序列化订单信息
            var order = new AliOrder(currentShop);
            // Every order rebuilt from the archive is flagged as archived.
            order.IsArchive = true;
            if (orderTemp.MergeFlag && isMain)
            {
                // Children are read with isMain false, so they do not follow their OwnID back to
                // this parent, which would recurse without end.
                isMain = false;
                if (orderTemp.ChildOrderIds != null && orderTemp.ChildOrderIds.Length > 0)
                {
                    // The buyer is set once on the parent and shared by reference with every
                    // child, because GetAliOrderTemp stores buyer info only for orders that have
                    // no owner.
                    SetBuyerInfo(order, orderTemp);
                    List<AliOrder> childOrders = new List<AliOrder>();
                    var orderProducts = new List<AliOrderProduct>();
                    foreach (var item in orderTemp.ChildOrderIds)
                    {
                        // A missing or unreadable child file comes back as null. The next line
                        // then throws, and the GetLocal that is loading this parent catches it and
                        // returns null for the whole order.
                        var childorder= GetLocal(currentShop, item.ToString(), isMain);
                        childorder.BuyerInfo = order.BuyerInfo;
                        orderProducts.AddRange(childorder.OrderProducts);
                        childorder.MergeFlag = false;
                        childorder.OwnOrder = order;
                        childOrders.Add(childorder);
                    }
                    order.ChildOrders = childOrders.ToArray();
                    // OrderProducts must be set before setOrderInfo, because the package step
                    // there matches packet products against this list.
                    order.OrderProducts = orderProducts.ToArray();
                }
            }


            if (isMain)
            {
                // Only an order opened at the top level is redirected. Loading the owner with the
                // default isMain true rebuilds the merged parent together with all its children.
                if (!string.IsNullOrWhiteSpace(orderTemp.OwnID))
                {
                    return GetLocal(currentShop, orderTemp.OwnID);
                }
            }
            // Buyer info is set here only for standalone orders. Merged parents got theirs above,
            // and children get it from the parent.
            if (!orderTemp.MergeFlag && string.IsNullOrWhiteSpace(orderTemp.OwnID))
            {
                SetBuyerInfo(order, orderTemp);
            }
            setOrderInfo(currentShop, orderTemp, order);
            
            return order;
        }

        /// <summary>
        /// Copies the stored fields onto the order, rebuilds product lines unless the order has
        /// child ids, and then rebuilds packages. Packet products are linked to entries in
        /// order.OrderProducts, so that list must already be filled. Every field written in
        /// GetAliOrderTemp is read back here under the matching name; SeqId maps to ID and
        /// SellerMark maps to Memo.
        /// </summary>
        private static void setOrderInfo(OnlineShop currentShop, AliOrderTemp orderTemp, AliOrder order)
        {
            // The logistics ways are fetched once and shared by the product and package lookups
            // below.
            var aliLogisticsWays= LogisticsBLL.EnsureInstance().AllLogisticses.ToArray();
            order.ID = (int)orderTemp.SeqId;
            order.OrderID = orderTemp.OrderID;
            order.MergeFlag = orderTemp.MergeFlag;
            order.LocalState = (AliOrderLocalState)(int)orderTemp.LocalState;
            // Marks are stored as a string in ExceptionInfo and parsed against the current mark
            // list.
            order.Marks = new MarkCollection(
                MSOrderDAL.ParseMarks(orderTemp.ExceptionInfo, MarkBLL.Instance.Items.ToArray()));
            order.ProductAmount = orderTemp.ProductAmount;
            order.ShippingCost = orderTemp.ShippingCost;
            order.EstimateFreight = orderTemp.EstimateFreight;
            order.CurrencyCode = orderTemp.CurrencyCode;
            order.EuVat = orderTemp.EuVat;
            order.AdjustPrice = orderTemp.AdjustPrice;
            order.OrderAmount = orderTemp.OrderAmount;
            order.EscrowFee = orderTemp.EscrowFee;
            order.PayToYou = orderTemp.PayToYou;
            order.PayAmount = orderTemp.PayAmount;
            order.LoanAmount = orderTemp.LoanAmount;
            order.PaymentMethod = orderTemp.PaymentMethod;
            order.IBAN = orderTemp.IBAN;
            order.OrderBeginDate = orderTemp.OrderBeginDate;
            order.OrderPayTime = orderTemp.OrderPayTime;
            order.RefundDate = orderTemp.RefundDate;
            order.ExpiredDate = orderTemp.ExpiredDate;
            order.RefundAmount = orderTemp.RefundAmount;
            order.RefundRemark = orderTemp.RefundRemark;
            // The stored int is narrowed to a byte before the enum cast, while FrozenStatus and
            // IssueStatus go through int.
            order.OrderState = (AliOrderState)(byte)orderTemp.OrderState;
            order.IsDelete = false;
            order.DetailAddress = orderTemp.DetailAddress;
            order.DetailAddress1 = orderTemp.DetailAddress1;
            order.City = orderTemp.City;
            order.CountryCode = orderTemp.CountryCode;
            order.Country = orderTemp.Country;
            order.Province = orderTemp.Province;
            order.ZIP = orderTemp.ZIP;
            order.ContactName = orderTemp.ContactName;
            order.Mobile = orderTemp.Mobile;
            order.Oaid = orderTemp.Oaid;
            order.Fax = orderTemp.Fax;
            order.InitOrderAmount = orderTemp.InitOrderAmount;
            order.FrozenStatus =(FrozenStatus)(int) orderTemp.FrozenStatus;
            order.IssueStatus = (IssueStatus)(int)orderTemp.IssueStatus;
            // Fund and loan status are stored as MoneyState numbers but kept on the order as enum
            // names. GetAliOrderTemp turns them back with ToEmun.
            order.FundStatus = ((MoneyState)orderTemp.FundStatus).ToString();
            order.SellerOperatorLoginId = orderTemp.SellerOperatorLoginId;
            order.SellerOperator = orderTemp.SellerOperator;
            order.SendGoodsTime = orderTemp.SendGoodsTime;
            order.GmtTradeEnd = orderTemp.GmtTradeEnd;
            order.OrderGmtReceived = orderTemp.OrderGmtReceived;
            order.OrderReceivedStatus = orderTemp.OrderReceivedStatus;
            order.LoanStatus = ((MoneyState)orderTemp.LoanStatus).ToString();
            order.LocalRemark = orderTemp.LocalRemark;
            order.PhoneCountry = orderTemp.PhoneCountry;
            order.PhoneArea = orderTemp.PhoneArea;
            order.PhoneNumber = orderTemp.PhoneNumber;
            order.MsgCount = orderTemp.MsgCount;
            order.MsgReadCount = orderTemp.MsgReadCount;
            order.Memo = orderTemp.SellerMark;
            order.NoTaxAmount = orderTemp.NoTaxAmount;
            order.TaxAmount = orderTemp.TaxAmount;
            order.DutyCpf = orderTemp.DutyCpf;
            order.IsCod = orderTemp.IsCod;
            //OrderProduct
            if (orderTemp.ChildOrderIds == null || orderTemp.ChildOrderIds.Length == 0)
            {
                // Runs only when there are no child ids. For a merged parent the product list was
                // already put together from its children, and rebuilding it here would replace it.
                var orderProducts = new List<AliOrderProduct>();
                foreach (var item in orderTemp.OrderProduct)
                {
                    var orderpro = new AliOrderProduct(currentShop, order, item.UnitPrice,
                        item.TotalAmount, item.Quantity, item.ProductImageUrl,item.IsCustomOrderPro);

                    orderpro.ID = item.Id;
                    orderpro.ProductID = item.ProductId;
                    orderpro.FreightCommitDay = item.FreightCommitDay;
                    orderpro.ProductRelativeImagePath = item.ProductImagePath;
                    orderpro.ProductName = item.ProductName;
                    orderpro.StoreCode = item.StoreCode;
                    orderpro.Remark = item.Remark;
                    orderpro.LotNum = item.LotNum;
                    orderpro.ProductUnit = item.ProductUnit;
                    orderpro.OrderSortId = item.OrderSort;
                    orderpro.Tags = item.Tag;
                    // Stored as strings; the second argument to ToEmun is the value passed as the
                    // default.
                    orderpro.SendGoodsOperator = item.SendGoodsOperator.ToEmun(SendGoodsOperator.SELLER_SEND_GOODS);
                    orderpro.AlreadyTaxed = item.AlreadyTaxed.ToEmun(AlreadyTaxedType.None);


                    var logisitcsWay = item.LogisticsName;
                    // This one stored name is swapped for the registered service name before
                    // matching, so that records holding it resolve to that way.
                    if (logisitcsWay == "China Post Air Mail")
                    {
                        logisitcsWay = "China Post Registered Air Mail";
                    }
                    if (aliLogisticsWays != null)
                    {
                        // Matches a system way by service name or display name, ignoring case; the
                        // first match wins.
                        orderpro.Logistics = aliLogisticsWays.FirstOrDefault((s) =>
                                s.IsSystem && (string.Compare(s.ServiceName, logisitcsWay, true) == 0
                                     || string.Compare(s.DisplayName, logisitcsWay, true) == 0));
                    }
                    if (orderpro.Logistics == null)
                    {
                        // With no match, a placeholder way carrying only the stored name as
                        // DisplayName keeps the name visible.
                        orderpro.Logistics = new MemberAliLogisticsWay()
                        {
                            DisplayName = logisitcsWay,
                        };
                    }
                    orderpro.ProductSnapUrl = item.ProductSnapUrl;
                    orderpro.DeliveryTime = item.DeliveryTime;
                    orderpro.SKU = item.Sku;
                    orderpro.ChildId = item.ChildId;
                    orderpro.SellerOperator = item.SellerOperator;
                    orderpro.CategoryId = item.CategoryId;
                    orderpro.UnitCost = item.UnitCost;
                    // A stored null weight becomes 0.
                    orderpro.UnitWeight = item.UnitWeight ?? 0.0;
                    orderpro.PackageWidth = item.PackageWidth;
                    orderpro.PackageLength = item.PackageLength;
                    orderpro.PackageHeight = item.PackageHeight;
                    orderpro.DeclaredValue = item.DeclaredValue;
                    orderpro.DeclaredWeight = item.DeclaredWeight;
                    orderpro.CHDeclareName = item.CHDeclareName;
                    orderpro.ENDeclareName = item.ENDeclareName;
                   orderProducts.Add(orderpro);
                }
                order.OrderProducts = orderProducts.ToArray();
            }


            //OrderPackage
            var orderPackages = new List<OrderPacketInfo>();
            foreach (var item in orderTemp.OrderPackage)
            {
                var orderpack = new OrderPacketInfo(order);
                orderpack.PackageID = item.PackageId;
                orderpack.PackageCode = item.PackageCode;
                // The service name field is read under its stored spelling, LoigsitcsServerName,
                // which GetAliOrderTemp writes under the same name.
                string displayName = item.LogisticsDisplayName;
                string serviceName = item.LoigsitcsServerName;
                orderpack.ThirdpartyLogistics = item.ThirdpartyLogistics;
                // Logistics is resolved only when a service name was stored; otherwise the package
                // keeps whatever Logistics value the OrderPacketInfo constructor gives it.
                if (!string.IsNullOrEmpty(serviceName) && aliLogisticsWays != null)
                {
                    // First tries an exact match on display name and service name together,
                    // ignoring case, so that member-defined ways with a custom display name are
                    // found.
                    var aliLogistics = aliLogisticsWays.FirstOrDefault((s) =>string.Compare(s.DisplayName, displayName, true) == 0
                            && string.Compare(s.ServiceName, serviceName, true) == 0);
                    if (aliLogistics == null)
                    {
                        // Next falls back to any system way with the same service name.
                        aliLogistics = aliLogisticsWays.FirstOrDefault((s) =>s.IsSystem && string.Compare(s.ServiceName, serviceName, true) == 0);
                    }
                   
                    if (aliLogistics == null)
                    {
                        // With neither match, a system way is put together from the stored names
                        // so that both still show.
                        orderpack.Logistics = new MemberAliLogisticsWay()
                        {
                            ServiceName = serviceName,
                            DisplayName = displayName,
                            IsSystem = true,
                        };
                    }
                    else
                    {
                        orderpack.Logistics = aliLogistics;
                    }
                 
                }
                orderpack.GoodsSendTime = item.GoodssendTime;
                orderpack.TrackingNumber = item.TrackingNumber;
                orderpack.TrackingWebsite = item.TrackingWebSite;
                orderpack.ReceiveStatus = item.ReceiveStatus;
                orderpack.GmtReceived = item.GmtReceived;
                orderpack.Memo = item.Memo;
                orderpack.Freight = item.Freight;
                orderpack.DeclareValue = item.DeclareValue;
                orderpack.Weight = item.Weight;
                orderpack.PostAccountId = item.PostAccountId;
                orderpack.PostAccountName = item.PostAccountName;
                orderpack.PostAccountAddress = item.PostAccountAddress;
                orderpack.ReturnPostOffice = item.ReturnPostOffice;
                orderpack.ErrorMessage = item.ErrorMessage;
                orderpack.SubmitSuccessOrders = item.SubmitSuccessOrders;
                orderpack.DeliveryCount = item.DeliveryCount;
                orderpack.LogisticsChannel = item.LogisticsChannel;
                // The stored int is cast straight to the enum, so unknown numbers pass through
                // unchecked.
                orderpack.LogisticsCompany =(LogisticsCompany)item.LogisticsCompany;
                orderpack.LogisticsClientAccountId = item.LogisticsClientAccountId;
                orderpack.PreferredChannel = item.PreferredChannel;
                orderpack.EstimateFreight = item.EstimateFreight;
                orderpack.DomesticTrackingNo = item.DomesticTrackingNo;
                orderpack.DomesticLogisticsCompanyId = item.DomesticLogisticsCompanyId;
                orderpack.DomesticLogisticsCompany = item.DomesticLogisticsCompany;
                orderpack.IsRefund = (UndeliverableDecision)(int)item.IsRefund;
                orderpack.IsPickup = item.IsPickup;
                orderpack.IsContainsBattery = item.IsContainsBattery;
                orderpack.IsBreakable = item.IsBreakable;
                orderpack.ContainsSpecialGoods = item.ContainsSpecialGoods;
                orderpack.IsAneroidMarkup = item.IsAneroidMarkup;
                orderpack.IsOnlyBattery = item.IsOnlyBattery;
                orderpack.SenderAddress = item.SenderAddress;
                orderpack.PickUpAddress = item.PickUpAddress;
                orderpack.RefundAddress = item.RefundAddress;

                var packetOrderProducts = new List<PacketOrderProduct>();
                // Each packet line is tied to an order product by order id, product id, store code
                // and parsed SKU. A merged parent holds every child's products, and the order id
                // keeps lines from different children apart.
                foreach (var child in item.PacketOrderProduct)
                {
                    var orderId = child.OrderId;
                    var productId = child.ProductId;
                    var StoreCode = child.StoreCode;
                    var analyzeSku = AliOrderProduct.SkuDeserialize(child.Sku);
                    var opr = order.OrderProducts.FirstOrDefault((s) => 
                        s.OrderID == orderId &&
                        s.ProductID == productId && s.StoreCode == StoreCode
                        && SkuEntity.Compare(s.AnalyzeSku, analyzeSku));

                    // A packet line with no matching product is dropped without a message.
                    if (opr != null)
                    {
                        var pop = new PacketOrderProduct(currentShop, orderpack, opr, child.Quantity);
                        pop.ID = child.Id;
                        pop.OutOfStockNum = child.OutofstockNum;
                        pop.IsSubmitSuccess = child.IsSubmitSuccess;
                       packetOrderProducts.Add(pop);
                    }
                }
                orderpack.PacketOrderProductList = packetOrderProducts.ToArray();
                orderPackages.Add(orderpack);
            }
            // Packages are always set, and may be empty if the record holds none.
            order.OrderPacketInfoList = orderPackages.ToArray();
        }

        /// <summary>
        /// 反序列化 数据
        /// </summary>
        /// <param name="currentShop">当前用户</param>
        /// <param name="orderTemp">需要反序列化的数据</param>
        /// <returns></returns>
        private AliOrder DeserializeOrder(OnlineShop currentShop,AliOrderTemp orderTemp)
        {
            //反序列化订单信息
            var order = new AliOrder(currentShop);
            // The database route: child orders are embedded in the record's ChildOrder list and
            // are not kept in separate files, so the method calls itself on each one. Every level
            // gets its own buyer info from its own record. Children here are not linked back
            // through OwnOrder.
            order.IsArchive = true;
            SetBuyerInfo(order, orderTemp);

            var orderProducts = new List<AliOrderProduct>();
            // Children are read only when the record is merged and its embedded child list holds
            // orders.
            if (orderTemp.MergeFlag && orderTemp.ChildOrder.IsEmptyAndGreaterThanZero())
            {
                var childorders = new List<AliOrder>();
                foreach (var item in orderTemp.ChildOrder)
                {
                    var childorder = DeserializeOrder(currentShop, item);
                    childorders.Add(childorder);
                    orderProducts.AddRange(childorder.OrderProducts);
                }
                order.ChildOrders = childorders.ToArray();
            }


            // A merged record always gets the gathered list, which is empty when no children were
            // embedded. setOrderInfo then builds products from the record's own lines only if
            // ChildOrderIds is empty.
            if (orderTemp.MergeFlag)
            {
                order.OrderProducts = orderProducts.ToArray();
            }
        
            setOrderInfo(currentShop,orderTemp,order);
            return order;
        }

        /// <summary>
        /// 获取并绑定买家信息
        /// </summary>
        /// <param name="order"></param>
        /// <param name="orderTemp"></param>
        private void SetBuyerInfo(AliOrder order, AliOrderTemp orderTemp)
        {
            // A fresh buyer object is always attached. Without stored buyer info its fields stay
            // at their defaults and no group is set.
            order.BuyerInfo = new BuyerPersonInfo(order.CurrentShop);
            if (orderTemp.BuyerInfo != null)
            {
                order.BuyerInfo.LoginId = orderTemp.BuyerInfo.LoginId;
                order.BuyerInfo.FirstName = orderTemp.BuyerInfo.FirstName;
                order.BuyerInfo.LastName = orderTemp.BuyerInfo.LastName;
                // The stored Country value fills CountryCode on the buyer.
                order.BuyerInfo.CountryCode = orderTemp.BuyerInfo.Country;
                order.BuyerInfo.Email = orderTemp.BuyerInfo.Email;
                order.BuyerInfo.AccountLevel = orderTemp.BuyerInfo.AccountLevel;
                order.BuyerInfo.MsgCount = orderTemp.BuyerInfo.MsgCount;
                order.BuyerInfo.MsgReadCount = orderTemp.BuyerInfo.MsgReadCount;
                //分组信息
                long groupId;
                // Going through ToString lets any stored GroupId type be parsed. A null id gives a
                // null string, the parse fails and the group lookup is skipped.
                if (long.TryParse(orderTemp.BuyerInfo.GroupId?.ToString(), out groupId))
                {
                    // The group comes from the shop's buyer-group list; an id that is not there
                    // leaves Group null.
                    order.BuyerInfo.Group = BuyerGroupDAL.CreateInstance(order.CurrentShop).Datas.FirstOrDefault((d => (d.GroupId == groupId)));

                }
                if (order.BuyerInfo.Group == null)
                {
                    // Unparsed or unknown groups fall back to the shared Ungrouped group, so Group
                    // is never null once buyer info was stored.
                    order.BuyerInfo.Group = AliBuyerGroup.Ungrouped;
                }
            }
        }


        /// <summary>
        /// Turns a live order into its archive record; a null order gives null. Packages, product
        /// lines and child orders are copied into plain temp objects. Child orders are turned into
        /// records by this same method and nested under ChildOrder. Enums are stored as numbers,
        /// and marks are stored as one string.
        /// </summary>
        private static AliOrderTemp GetAliOrderTemp(AliOrder order)
        {
            if (order != null)
            {
                AliOrderTemp orderTemp = new AliOrderTemp();
                List<AliOrderPackageTemp> orderPackageTemps=new List<AliOrderPackageTemp>();
                // Orders without packages get an empty package array, not null.
                if (order.OrderPacketInfoList.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in order.OrderPacketInfoList)
                    {
                        List<AliOrderPackageProductTemp> tempPro = new List<AliOrderPackageProductTemp>();
                        if (item.PacketOrderProductList.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var per in item.PacketOrderProductList)
                            {
                                // Each line records its owning packet's id, so the packet it
                                // belonged to can be traced in the stored record.
                                tempPro.Add(new AliOrderPackageProductTemp()
                                {
                                    Id = per.ID,
                                    OrderId=per.OrderID,
                                    OutofstockNum=per.OutOfStockNum,
                                    PacketId=per.OwnPacket.PackageID,
                                    ProductId=per.ProductID,
                                    Quantity=per.Quantity,
                                    Sku=per.SKU,
                                    StoreCode=per.StoreCode,
                                    IsSubmitSuccess=per.IsSubmitSuccess
                                });
                            }
                        }

                        orderPackageTemps.Add(new AliOrderPackageTemp
                        {
                            DeclareValue = item.DeclareValue,
                            DeliveryCount = item.DeliveryCount,
                            DomesticLogisticsCompany = item.DomesticLogisticsCompany,
                            DomesticLogisticsCompanyId = item.DomesticLogisticsCompanyId,
                            DomesticTrackingNo = item.DomesticTrackingNo,
                            DRPError = item.DRPErrorMessage,
                            ErrorMessage = item.ErrorMessage,
                            EstimateFreight = item.EstimateFreight,
                            Freight = item.Freight,
                            GmtReceived = item.GmtReceived,
                            GoodssendTime = item.GoodsSendTime,
                            IsBreakable = item.IsBreakable,
                            ContainsSpecialGoods = item.ContainsSpecialGoods,
                            IsAneroidMarkup = item.IsAneroidMarkup,
                            IsContainsBattery = item.IsContainsBattery,
                            IsOnlyBattery = item.IsOnlyBattery,
                            IsPickup = item.IsPickup,
                            IsRefund =(int)item.IsRefund,
                            Issubmit = item.IsSubmit,
                            LogisticsChannel = item.LogisticsChannel,
                            LogisticsClientAccountId = item.LogisticsClientAccountId,
                            LogisticsCompany =(int)item.LogisticsCompany,
                            LogisticsDisplayName = item.Logistics?.DisplayName,
                            LoigsitcsServerName = item.Logistics?.ServiceName,
                            Memo = item.Memo,
                            PackageCode = item.PackageCode,
                            PackageId = item.PackageID,
                            PacketOrderProduct = tempPro?.ToArray(),
                            PickUpAddress = item.PickUpAddress,
                            PostAccountAddress = item.PostAccountAddress,
                            PostAccountId = item.PostAccountId,
                            PostAccountName = item.PostAccountName,
                            PreferredChannel = item.PreferredChannel,
                            ReceiveStatus = item.ReceiveStatus,
                            RefundAddress = item.RefundAddress,
                            ReturnPostOffice = item.ReturnPostOffice,
                            SenderAddress = item.SenderAddress,
                            SubmitSuccessOrders = item.SubmitSuccessOrders,
                            ThirdpartyLogistics = item.ThirdpartyLogistics,
                            TrackingNumber = item.TrackingNumber,
                            TrackingWebSite = item.TrackingWebsite,
                            Weight = item.Weight
                        });
                    }
                }



                List<AliOrderProductTemp> orderProducts=new List<AliOrderProductTemp>();
                if (order.OrderProducts.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in order.OrderProducts)
                    {
                        // Product logistics is stored only by service name; on reading,
                        // setOrderInfo matches that name against service or display name.
                        orderProducts.Add(new AliOrderProductTemp
                        {
                            CategoryId = item.CategoryId,
                            CHDeclareName = item.CHDeclareName,
                            ChildId = item.ChildId,
                            DeclaredValue = item.DeclaredValue,
                            DeclaredWeight = item.DeclaredWeight,
                            DeliveryTime = item.DeliveryTime,
                            ENDeclareName = item.ENDeclareName,
                            FreightCommitDay = item.FreightCommitDay,
                            Id = item.ID,
                            IsCustomOrderPro = item.IsCustomOrderPro,
                            LogisticsName = item.Logistics.ServiceName,
                            LotNum = item.LotNum,
                            OrderId = item.OrderID,
                            PackageHeight = item.PackageHeight,
                            PackageLength = item.PackageLength,
                            PackageWidth = item.PackageWidth,
                            ProductId = item.ProductID,
                            ProductImagePath = item.ProductRelativeImagePath,
                            ProductImageUrl = item.ProductImageUrl,
                            ProductName = item.ProductName,
                            ProductSnapUrl = item.ProductSnapUrl,
                            ProductUnit = item.ProductUnit,
                            Quantity = item.Quantity,
                            Remark = item.Remark,
                            SellerOperator = item.SellerOperator,
                            Sku = item.SKU,
                            StoreCode = item.StoreCode,
                            TotalAmount = item.TotalAmount,
                            UnitCost = item.UnitCost,
                            UnitPrice = item.ProductUnitPrice,
                            UnitWeight = item.UnitWeight,
                            OrderSort=item.OrderSortId,
                            Tag=item.Tags,
                            AlreadyTaxed=item.AlreadyTaxed.ToString(),
                            SendGoodsOperator=item.SendGoodsOperator.ToString()
                        });
                    }
                }



                // Buyer info is stored only for top-level orders. Children share their parent's
                // buyer, and the file route gives it back to them on reading.
                if (order.OwnOrder == null)
                {
                    AliBuyerPersonInfoTemp buyerInfo = new AliBuyerPersonInfoTemp();
                    BuyerPersonInfo BuyerInfo = order.BuyerInfo;

                    buyerInfo.AccountLevel = BuyerInfo.AccountLevel;
                    buyerInfo.Country = BuyerInfo.Country?.Code;
                    buyerInfo.Email = BuyerInfo.Email;
                    buyerInfo.FirstName = BuyerInfo.FirstName;
                    buyerInfo.GroupId = BuyerInfo.Group?.GroupId;
                    buyerInfo.LastName = BuyerInfo.LastName;
                    buyerInfo.LoginId = BuyerInfo.LoginId;
                    buyerInfo.MsgCount = BuyerInfo.MsgCount;
                    buyerInfo.MsgReadCount = BuyerInfo.MsgReadCount;
                    orderTemp.BuyerInfo = buyerInfo;
                }

                orderTemp.OrderID = order.OrderID;
                // Child ids are what the file route follows to load children, and what
                // setOrderInfo checks to decide whether to rebuild product lines.
                orderTemp.ChildOrderIds = order.ChildOrderIds;
                orderTemp.AdjustPrice = order.AdjustPrice;
                orderTemp.BuyerLoginId = order.BuyerInfo?.LoginId;
                orderTemp.City = order.City;
                orderTemp.ContactName = order.ContactName;
                orderTemp.Country = order.Country;
                orderTemp.CountryCode = order.CountryCode;
                orderTemp.EuVat = order.EuVat;
                orderTemp.CurrencyCode = order.CurrencyCode;
                orderTemp.DetailAddress = order.DetailAddress;
                orderTemp.DetailAddress1 = order.DetailAddress1;
                orderTemp.EscrowFee = order.EscrowFee;
                // Marks are turned into one string; setOrderInfo parses them back with ParseMarks.
                orderTemp.ExceptionInfo = MSOrderDAL.MarksToString(order.Marks);
                orderTemp.EstimateFreight = order.EstimateFreight;
                orderTemp.ExpiredDate = order.ExpiredDate;
                orderTemp.Fax = order.Fax;
                orderTemp.FrozenStatus =(byte)order.FrozenStatus;
                // The status names held on the order are turned back into MoneyState numbers for
                // storage.
                orderTemp.FundStatus =(int)order.FundStatus.ToEmun<MoneyState>();
                orderTemp.GmtTradeEnd = order.GmtTradeEnd;
                orderTemp.IBAN = order.IBAN;
                orderTemp.InitOrderAmount = order.InitOrderAmount;
                orderTemp.IsDelete = order.IsDelete;
                orderTemp.IsException = order.IsMarksContaiException;
                orderTemp.IssueStatus =(byte)order.IssueStatus;
                orderTemp.LoanAmount = order.LoanAmount;
                orderTemp.LoanStatus = (int)order.LoanStatus.ToEmun<MoneyState>();
                // A missing loan time is stored as default(DateTime), because the record field
                // cannot hold null.
                orderTemp.LoanTime = order.LoanTime ?? default(DateTime);
                orderTemp.LocalRemark = order.LocalRemark;
                orderTemp.LocalState = (int)order.LocalState;
                orderTemp.MergeFlag = order.MergeFlag;
                orderTemp.Mobile = order.Mobile;
                orderTemp.MsgCount = order.MsgCount;
                orderTemp.MsgReadCount = order.MsgReadCount;
                orderTemp.OrderAmount = order.OrderAmount;
                orderTemp.OrderBeginDate = order.OrderBeginDate;
                orderTemp.OrderGmtReceived = order.OrderGmtReceived;
                orderTemp.OrderPayTime = order.OrderPayTime;
                orderTemp.OrderPackage = orderPackageTemps?.ToArray();
                orderTemp.OrderProduct = orderProducts?.ToArray();
                orderTemp.OrderReceivedStatus = order.OrderReceivedStatus;
                orderTemp.OrderState =(int)order.OrderState;
                orderTemp.PayAmount = order.PayAmount;
                orderTemp.PaymentMethod = order.PaymentMethod;
                orderTemp.PayToYou = order.PayToYou;
                orderTemp.PhoneArea = order.PhoneArea;
                orderTemp.PhoneCountry = order.PhoneCountry;
                orderTemp.PhoneNumber = order.PhoneNumber;
                orderTemp.ProductAmount = order.ProductAmount;
                orderTemp.Province = order.Province;
                orderTemp.RefundAmount = order.RefundAmount;
                orderTemp.RefundDate = order.RefundDate;
                orderTemp.RefundRemark = order.RefundRemark;
                orderTemp.SellerOperator = order.SellerOperator;
                orderTemp.SellerOperatorLoginId = order.SellerOperatorLoginId;
                orderTemp.SendGoodsTime = order.SendGoodsTime;
                orderTemp.SeqId = order.ID;
                orderTemp.ShippingCost = order.ShippingCost;
                orderTemp.ShopId = order.CurrentShop.ShopId;
                orderTemp.ZIP = order.ZIP;
                orderTemp.SellerMark = order.Memo;
                orderTemp.IsCod=order.IsCod;
                orderTemp.DutyCpf=order.DutyCpf;
                orderTemp.TaxAmount = order.TaxAmount;
                orderTemp.NoTaxAmount = order.NoTaxAmount;
                orderTemp.Oaid = order.Oaid;
                // Every child is turned into a record by this same method and nested inside the
                // parent's record.
                if (order.ChildOrders.IsEmptyAndGreaterThanZero())
                {
                    orderTemp.ChildOrder = new List<AliOrderTemp>();
                    foreach (var item in order.ChildOrders)
                    {
                        orderTemp.ChildOrder.Add(GetAliOrderTemp(item));
                    }
                }
                return orderTemp;
            }
            return null;
        }

        /// <summary>
        /// Lists the archive years that have order tables, newest first, with year 0 moved to the
        /// front when present. For years [2, 0, 1], sorting gives [2, 1, 0], and moving 0 gives [0,
        /// 2, 1]. With no tables the list is just [0].
        /// </summary>
        public List<int> GetAllYear()
        {
            var list = _archiveDAL.GetAllArchiveTable();
            if (list.IsEmptyAndGreaterThanZero())
            {
                var years = list.Where(s => s.Type == ArchiveDbType.ArchiveOrder).Select(s => s.Year).OrderByDescending(s=>s).ToList();
                // Remove returns true only if a 0 was present, so 0 is put back at the front only
                // in that case.
                if (years.Remove(0))
                {
                    years.Insert(0, 0);
                }
                return years;
            }
            return new List<int>() { 0 };
        }

        /// <summary>
        /// Paged pass-through; total receives the full match count from the DAL.
        /// </summary>
        public List<ArchiveOrderInfo> QueryArchiveOrders(AliOrderArchiveSeach searchInfo, int index, int pageSize, out int total)
        {
           return _archiveDAL.QueryArchiveOrders(searchInfo,index,pageSize,out total);
        }

        public AliOrder GetOrderByOrderId(int year, ArchiveOrderInfo archive)
        {
            // Reads the order's record from that year's archive for the archived entry's shop,
            // then rebuilds it through the database route; no record gives null.
            var orderTemp= _archiveDAL.GetOrderById(year, archive.CurrentShop.ShopId, archive.OrderId);
            if (orderTemp != null)
            {
                return DeserializeOrder(archive.CurrentShop, orderTemp);
            }
            return null;
        }
        
        /// <summary>
        /// 旧文件迁移到数据库
        /// </summary>
        public void Migration()
        {
           // Moves file-based archives into the archive database, shop by shop, for every
           // associated Ali shop.
           var shops= AppContext.AssociatedShops.Where(s => s.ShopType == ShopType.Ali).ToList();
            foreach (var shop in shops)
            {
                while (true)
                {
                    // Fetches up to 100 archive entries at a time until a batch is empty. Every
                    // entry fetched is either migrated and deleted or deleted outright, so later
                    // batches move forward.
                    var orders = _orderDAL.GetOrderArchive(shop, 100);
                    if (orders.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var order in orders)
                        {
                            // A merged order's file is found under its first child id, since
                            // GetFileName is keyed by order number; other orders use their own
                            // OrderID.
                            string orderID = order.MergeFlag == true ? order.ChildOrderIds.FirstOrDefault().ToString()
                                : order.OrderID.ToString();
                            var fileName = GetFileName(shop, orderID);
                            if (File.Exists(fileName))
                            {

                                // The entry is deleted only after a successful migration. A failed
                                // migration leaves it to be fetched again.
                                if (_archiveDAL.Migration(order, shop))
                                {
                                    _orderDAL.DeleteOrderArchive(shop, new[] { order });
                                }

                            }
                            else
                            {
                               // An entry with no file behind it has nothing to migrate, so it is
                               // simply removed.
                               _orderDAL.DeleteOrderArchive(shop, new[] { order });
                            }
                            
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 从历史备份表重, 重新保存到备份数据库。
        /// </summary>
        public void OrderMove()
        {
            // Drains the year-0 archive. Each order is saved again, passing its IsFile flag to
            // SaveOrder, and the year-0 copy is deleted after the save succeeds. The outer loop
            // asks again until a query comes back with no orders.
            while (true)
            {
                var orderInfos = _archiveDAL.QueryArchiveOrder();
                if (orderInfos.IsEmptyAndGreaterThanZero())
                {
                    foreach (var archInfo in orderInfos)
                    {
                        // Entries without a shop are skipped, because the read, the save and the
                        // delete all need the shop id.
                        if (archInfo.CurrentShop != null)
                        {
                            var order = _archiveDAL.GetOrderById(0, archInfo.CurrentShop.ShopId, archInfo.OrderId);
                            if (_archiveDAL.SaveOrder(order, archInfo.CurrentShop, archInfo.IsFile))
                            {
                                // Both the year-0 record and its order data are removed once the
                                // new save is in place.
                                DeleteArchiveOrder(0, archInfo.OrderId, archInfo.CurrentShop.ShopId);
                            }
                        }

                    }
                }
                else
                {
                    break;
                }
            }
        }
        /// <summary>
        /// 删除历史备份数据
        /// </summary>
        /// <param name="year"></param>
        /// <param name="orderId"></param>
        /// <param name="shopId"></param>
        public void DeleteArchiveOrder(int year, long orderId, int shopId)
        {
            // Both calls pass the same year, order id and shop id; the index record is deleted
            // first and the stored order second.
            _archiveDAL.DeleteArchiveOrderRecord(year, orderId, shopId);
            _archiveDAL.DeleteArchiveOrder(year, orderId, shopId);
        }
    }
}
