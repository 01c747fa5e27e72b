/*
 * Sends an order's packets to the inventory service, either as outbound shipment that deducts
 * stock or as a purchase forecast, and records each packet's outcome as order marks and stored
 * packet errors. The public Delivery and ForecastDeliverty methods reach an internal Delivery
 * loop. That loop builds currency-converted ship orders through GetShipOrders and
 * GetDeliveryOrder, and sums their amounts per product with GetProductPriceSum. GetPackageDetail
 * then draws each packet's share from those sums. The sums dictionary is created once per order
 * and changed by every packet of that order, so the packet order decides which packet receives the
 * remainder. A separate overload tracks per-field submit results for the multifunction submit
 * path, and two lookup helpers fetch single orders from the order API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.DAL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.API;
using JSON.GTA.Utilities;
using NPOI.HSSF.UserModel;
using HtmlAgilityPack;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using System.Data;
using JSON.GTA.API.Contract;
using JSON.GTA.Caching;
using ShipOrder = JSON.GTA.API.Contract.Order;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 阿里巴巴订单业务逻辑
    /// </summary>
    public partial class Order : BaseBll
    {
        /// <summary>
        /// Copies the buyer's message counts, account level, or both into every in-memory order
        /// whose BuyerInfo.LoginId matches, as chosen by the two flags; orders with no BuyerInfo
        /// are skipped by the filter.
        /// </summary>
        internal void UpdateBuyerForMemory(BuyerPersonInfo buyer, bool isMsgCount, bool isLevel)
        {
            // WhereForThread is used here in place of a plain Where on Items; the filter needs
            // BuyerInfo to be non-null before it reads LoginId.
            var orders = Items.WhereForThread(o => o.BuyerInfo != null && o.BuyerInfo.LoginId == buyer.LoginId);
            foreach (var order in orders)
            {
                if (isMsgCount)
                {
                    order.BuyerInfo.MsgCount = buyer.MsgCount;
                    order.BuyerInfo.MsgReadCount = buyer.MsgReadCount;
                }
                if (isLevel)
                {
                    order.BuyerInfo.AccountLevel = buyer.AccountLevel;
                }
                // 合并订单
                if (order.MergeFlag && order.ChildOrders != null)
                {
                    // Children of a merged order are updated because their parent matched, without
                    // checking their own LoginId.
                    foreach (var childOrder in order.ChildOrders)
                    {
                        if (isMsgCount)
                        {
                            childOrder.BuyerInfo.MsgCount = buyer.MsgCount;
                            childOrder.BuyerInfo.MsgReadCount = buyer.MsgReadCount;
                        }
                        if (isLevel)
                        {
                            childOrder.BuyerInfo.AccountLevel = buyer.AccountLevel;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 预报采购
        /// </summary>
        /// <param name="orderList"></param>
        /// <param name="setMessage"></param>
        public OperateResult ForecastDeliverty(AliOrder[] orderList, Action<string> setMessage)
        {
            // Forecast mode (isPre true) flags the package and its details as pre, marks failures
            // with SeqId 107 and marks fully successful orders with SeqId 105.
            return Delivery(orderList, "采购预报", setMessage, true);
        }

        /// <summary>
        /// 出库发货（扣库存）
        /// </summary>
        /// <param name="orderList">订单</param>
        /// <param name="setMessage">设置消息</param>
        public OperateResult Delivery(AliOrder[] orderList, Action<string> setMessage)
        {
            // Outbound mode (isPre false) marks failures with SeqId 106 and fully successful
            // orders with SeqId 104.
            return Delivery(orderList, "出库(扣库存)", setMessage, false);
        }

        /// <summary>
        /// 发货出库通用方法
        /// </summary>
        public void Delivery(MultifunctionSubmitOrder[] orderList, Action<string> setMessage, MultifunctionSubmitOrderResult submitResult, bool isCheckDelivery)
        {
            // Always passes the outbound message text; isCheckDelivery goes unchanged to the
            // inventory client.
            Delivery(orderList, "出库(扣库存)", setMessage, submitResult, isCheckDelivery);
        }

        #region 发货
        /// <summary>
        /// Multifunction variant: each packet's outcome is also written into the order's submit
        /// result for the current field type. Unlike the AliOrder variant it sends every packet,
        /// with no SendGoodsOperator filter, and IsPre is always false.
        /// </summary>
        private void Delivery(MultifunctionSubmitOrder[] orderList, string message, Action<string> setMessage, MultifunctionSubmitOrderResult submitResult, bool isCheckDelivery)
        {
            // An empty array also throws ArgumentNullException, not only null.
            if (orderList == null || orderList.Length == 0)
            {
                throw new ArgumentNullException("orderList");
            }

            // Only orders whose packets all succeeded are collected here for the final mark
            // update.
            var successOrderList = new List<AliOrder>();

            var inventoryClient = ApiClient.GetInventoryClient();

            for (var i = 0; i < orderList.Length; i++)
            {
                if (setMessage != null)
                {
                    // The operation text is concatenated into the format string before formatting,
                    // so the second of three orders shows "(2/3)" after it.
                    setMessage(string.Format("正在将选中订单" + message + "……({0}/{1})", i + 1, orderList.Length));
                }
                // An order is skipped if it has no packets, if CrrStatusIsSubmited reports it as
                // already submitted for this field, or if IsNeedSubmit rejects it because an
                // earlier step failed.
                if (orderList[i].AliOrder.OrderPacketInfoList != null && !orderList[i].CrrStatusIsSubmited(submitResult)
                    && IsNeedSubmit(orderList[i].Results.ToArray(), submitResult))
                {
                    // The ship orders and the per-product sums are built once per order. Every
                    // packet of the order shares them, and GetPackageDetail reduces the sums as
                    // each packet takes its share.
                    var shipOrders = GetShipOrders(orderList[i].AliOrder);
                    var y = GetProductPriceSum(shipOrders);
                    // z counts the packets the inventory service accepted; the order counts as
                    // successful only if z reaches the packet count.
                    int z = 0;
                    for (var j = 0; j < orderList[i].AliOrder.OrderPacketInfoList.Length; j++)
                    {
                        var item = orderList[i].AliOrder.OrderPacketInfoList[j];


                        // One ShipModel is sent per packet, and each carries the full list of the
                        // order's ship orders.
                        var package = new ShipModel();
                        package.Package = new Package();
                        package.Package.LogisticsNo = item.TrackingNumber;
                        if (item.Logistics != null)
                        {
                            package.Package.LogisticsChannel = item.Logistics.DisplayName;
                        }
                        // Weight and Freight are nullable; a null or non-positive value fails the
                        // comparison, so the package field keeps its default.
                        if (item.Weight > 0)
                        {
                            package.Package.Weight = (decimal)item.Weight.Value;
                        }
                        if (item.Freight > 0)
                        {
                            package.Package.LogisticsCosts = (decimal)item.Freight.Value;
                        }
                        package.Package.IsPre = false;
                        package.Package.PackageNo = item.PackageCode;

                        // Packets whose ThirdpartyLogistics equals the online-shipping text are
                        // reported with LogisticsCompany.其他, and the packet item itself is changed
                        // as well.
                        if (item.ThirdpartyLogistics == "线上发货")
                        {
                            item.LogisticsCompany = LogisticsCompany.其他;
                        }


                        package.Package.LogisticsCompany = (int)item.LogisticsCompany;
                        if (item.PacketOrderProductList != null)
                        {
                            var details = new List<PackageDetail>();
                            foreach (var pop in item.PacketOrderProductList)
                            {
                                // Details are built in packet and product order, which decides
                                // which detail takes the remainder of each product's amounts.
                                details.Add(GetPackageDetail(pop, y, false));
                            }
                            package.Package.PackageDetails = details.ToArray();
                        }
                        package.Package.EShopId = CurrentShop.ShopId;
                        package.ShipOrders = shipOrders.ToArray();
                        try
                        {
                            // A false return is treated like an exception: the else branch throws
                            // so that the catch below records the failure.
                            if (inventoryClient.Delivery(package, isCheckDelivery))
                            {
                                // On success the packet's DeliveryCount is raised by one in the
                                // database and in memory, and its error text is cleared.
                                var count = item.DeliveryCount + 1;
                                _orderDAL.UpdatePackageDeliveryCount(CurrentShop, item.PackageID, count, string.Empty);
                                item.DeliveryCount = count;
                                item.ErrorMessage = string.Empty;
                                z++;
                                // The status is written per packet to the same field result, so
                                // the value left is that of the last packet processed.
                                SetSubmitResultStatus(orderList[i], submitResult, SubmitStatus.Success);
                            }
                            else
                            {
                                // The Fail status set here is overwritten in the catch below with
                                // the composed error text.
                                SetSubmitResultStatus(orderList[i], submitResult, SubmitStatus.Fail, message);
                                throw new Exception(message + "时出现未知错误。");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed packet tags the whole order with the SeqId 106 mark, the
                            // same mark removed from fully successful orders at the end.
                            var marks = new List<MemberMark>();
                            marks.Add(MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 106));
                            if (marks != null)
                            {
                                AddMark(new[] { orderList[i].AliOrder }, marks.ToArray());
                            }

                            // The stored error is prefixed with the operation text, e.g.
                            // "[出库(扣库存)] " followed by the exception message.
                            item.ErrorMessage = "[" + message + "] " + ex.Message;
                            _orderDAL.UpdateOrderPacketErrorMessage(CurrentShop, item);
                            SetSubmitResultStatus(orderList[i], submitResult, SubmitStatus.Fail, item.ErrorMessage);
                        }
                    }

                    // Any single failed packet keeps the order out of the success list, so it gets
                    // neither the shipped mark nor the removal of the failure mark.
                    if (orderList[i].AliOrder.OrderPacketInfoList.Length == z)
                    {
                        successOrderList.Add(orderList[i].AliOrder);
                    }
                }

            }
            // For fully successful orders the failure mark (106) is removed and the shipped mark
            // (104) is added if that mark exists.
            if (successOrderList.Count > 0)
            {
                RemoveMark(successOrderList.ToArray(), MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 106));
                var mark = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == 104);//已发货
                if (mark != null)
                    AddMark(successOrderList.ToArray(), new MemberMark[] { mark });
            }
        }

        /// <summary>
        /// Returns false when a SubmitSmt or Delivery result of a different field type than the
        /// current one has failed. For example, if the current field is Delivery and SubmitSmt
        /// failed, the order is not sent; if only an earlier Delivery attempt failed, the order is
        /// sent again. It returns true when the results are empty.
        /// </summary>
        private bool IsNeedSubmit(MultifunctionSubmitOrderResult[] result, MultifunctionSubmitOrderResult submitResult)
        {
            bool isNeedSubmit = true;
            foreach (var itemResult in result)
            {
                if (itemResult.Field.MutilFunctionFieldType == MutilFunctionFieldType.SubmitSmt || itemResult.Field.MutilFunctionFieldType == MutilFunctionFieldType.Delivery)
                {
                    if (itemResult.Status == SubmitStatus.Fail)
                    {
                        if (itemResult.Field.MutilFunctionFieldType != submitResult.Field.MutilFunctionFieldType)
                        {
                            isNeedSubmit = false;
                        }
                    }
                }
            }
            return isNeedSubmit;
        }

        /// <summary>
        /// Updates every result whose field type matches; the default empty message clears any
        /// earlier error when the status is Success.
        /// </summary>
        private void SetSubmitResultStatus(MultifunctionSubmitOrder order, MultifunctionSubmitOrderResult result, SubmitStatus status, string message = "")
        {
            foreach (var orderResult in order.Results)
            {
                if (orderResult.Field.MutilFunctionFieldType == result.Field.MutilFunctionFieldType)
                {
                    orderResult.Status = status;
                    orderResult.Message = message;
                }
            }

        }

        /// <summary>
        /// Returns packet counts, not order counts: each accepted packet adds to successCount and
        /// each failed packet adds to failCount. Orders with no packet list are counted in neither.
        /// </summary>
        internal OperateResult Delivery(AliOrder[] orderList, string message, Action<string> setMessage, bool isPre)
        {
            if (orderList == null || orderList.Length == 0)
            {
                throw new ArgumentNullException("orderList");
            }
            int successCount = 0, failCount = 0;
            var successOrderList = new List<AliOrder>();

            var inventoryClient = ApiClient.GetInventoryClient();

            for (var i = 0; i < orderList.Length; i++)
            {
                if (setMessage != null)
                {
                    setMessage(string.Format("正在将选中订单" + message + "……({0}/{1})", i + 1, orderList.Length));
                }
                if (orderList[i].OrderPacketInfoList != null)
                {
                    var shipOrders = GetShipOrders(orderList[i]);
                    var y = GetProductPriceSum(shipOrders);
                    int z = 0;
                    // By default only packets sent by the seller (or with the Default operator)
                    // are shipped.
                    var packageList = orderList[i].OrderPacketInfoList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.Default ).ToList();
                    if (orderList[i].CurrentShop.Setting != null)
                    {
                        // The as cast yields null for setting types other than AliShopSetting,
                        // which keeps the default filter.
                        var hzShopSetting = orderList[i].CurrentShop.Setting as AliShopSetting;
                        if (hzShopSetting != null && hzShopSetting.IsOpenWarehouse)
                        {
                            // With the warehouse option on, every packet except
                            // cainiaoInternationalWarehouse ones is shipped, which includes
                            // packets with other operators.
                            packageList = orderList[i].OrderPacketInfoList.Where(t =>  t.SendGoodsOperator != SendGoodsOperator.cainiaoInternationalWarehouse).ToList();
                        }
                    }
                    foreach (var item in packageList)
                    {
                        var package = new ShipModel();
                        package.Package = new Package();
                        package.Package.LogisticsNo = item.TrackingNumber;
                        if (item.Logistics != null)
                        {
                            package.Package.LogisticsChannel = item.Logistics.DisplayName;
                        }
                        if (item.Weight > 0)
                        {
                            package.Package.Weight = (decimal)item.Weight.Value;
                        }
                        if (item.Freight > 0)
                        {
                            package.Package.LogisticsCosts = (decimal)item.Freight.Value;
                        }
                        package.Package.IsPre = isPre;
                        package.Package.PackageNo = item.PackageCode;

                        if (item.ThirdpartyLogistics == "线上发货")
                        {
                            item.LogisticsCompany = LogisticsCompany.其他;
                        }


                        package.Package.LogisticsCompany = (int)item.LogisticsCompany;
                        if (item.PacketOrderProductList != null)
                        {
                            var details = new List<PackageDetail>();
                            foreach (var pop in item.PacketOrderProductList)
                            {
                                // isPre is passed down so each detail carries the same pre flag as
                                // its package.
                                details.Add(GetPackageDetail(pop, y, isPre));
                            }
                            package.Package.PackageDetails = details.ToArray();
                        }
                        package.Package.EShopId = CurrentShop.ShopId;
                        package.ShipOrders = shipOrders.ToArray();
                        try
                        {
                            // This path never asks the inventory client to check delivery; it
                            // always passes false.
                            if (inventoryClient.Delivery(package, false))
                            {
                                var count = item.DeliveryCount + 1;
                                _orderDAL.UpdatePackageDeliveryCount(CurrentShop, item.PackageID, count, string.Empty);
                                item.DeliveryCount = count;
                                item.ErrorMessage = string.Empty;
                                //保存预报成功或发货成功的货件
                                OperatingRecordBLL.Current.SaveAliOperatingRecord(orderList[i].CurrentShop, new OperatingRecordClass(orderList[i].OrderID, DateTime.Now, OperatingRecordEnum.Inventory, "操作预报采购成功"));
                                successCount++;
                                z++;
                            }
                            else
                            {
                                throw new Exception(message + "时出现未知错误。");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Each failed packet increments failCount and marks the order, with
                            // SeqId 107 when forecasting and SeqId 106 when shipping.
                            failCount++;
                            MemberMark mark;
                            if (isPre)
                            {
                                mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 107);
                            }
                            else
                            {
                                mark = MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 106);
                            }
                            if (mark != null)
                            {
                                AddMark(new[] { orderList[i] }, new[] { mark });
                            }

                            item.ErrorMessage = "[" + message + "] " + ex.Message;
                            // The order keeps only the latest packet error in OutInventoryMessage,
                            // so with several failures the last one wins.
                            orderList[i].OutInventoryMessage = item.ErrorMessage;
                            //修改发货失败信息
                            _orderDAL.UpdateOrderPacketErrorMessage(CurrentShop, item);
                        }
                    }
                    if (orderList[i].OrderPacketInfoList.Length == z)
                    {
                        // IsOutInventorySuccess is set only here; orders with any failed packet
                        // keep their previous value.
                        orderList[i].IsOutInventorySuccess = true;
                        successOrderList.Add(orderList[i]);
                    }
                }
            }
            // Unlike the multifunction path, this path adds the success mark without removing
            // earlier failure marks.
            if (successOrderList.Count > 0)
            {
                MemberMark mark;
                if (isPre)
                {
                    mark = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == 105);//已预报
                }
                else
                {
                    mark = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == 104);//已发货
                }
                if (mark != null)
                    AddMark(successOrderList.ToArray(), new[] { mark });
            }

            // The third argument is always null in this path.
            return new OperateResult(successCount, failCount, null);
        }

        /// <summary>
        /// A merged order gives one ship order per child, in the order of ChildOrders; any other
        /// order gives a single ship order.
        /// </summary>
        internal List<ShipOrder> GetShipOrders(AliOrder aliOrder)
        {
            var shipOrders = new List<ShipOrder>();
            if (aliOrder.MergeFlag)
            {
                foreach (var child in aliOrder.ChildOrders)
                {
                    shipOrders.Add(GetDeliveryOrder(child));
                }
            }
            else
            {
                shipOrders.Add(GetDeliveryOrder(aliOrder));
            }
            return shipOrders;
        }

        /// <summary>
        /// Sums TotalPrice, SellerLogisticsCost, EscrowFee and Quantity per OnlineId across all
        /// ship orders, and skips products with a blank OnlineId. For example, entries for product
        /// "100" with totals 10 (qty 1) and 15 (qty 2) become one entry with total 25 and quantity
        /// 3. Each new entry holds only these four sums.
        /// </summary>
        internal static Dictionary<string, OrderProduct> GetProductPriceSum(List<ShipOrder> shipOrders)
        {
            Dictionary<string, OrderProduct> sumProduct = new Dictionary<string, OrderProduct>();
            foreach (var item in shipOrders)
            {
                foreach (var orderproduc in item.Products)
                {
                    if (!string.IsNullOrWhiteSpace(orderproduc.OnlineId))
                    {

                        if (sumProduct.Keys.Contains(orderproduc.OnlineId))
                        {
                            sumProduct[orderproduc.OnlineId].TotalPrice += orderproduc.TotalPrice;
                            sumProduct[orderproduc.OnlineId].SellerLogisticsCost += orderproduc.SellerLogisticsCost;
                            sumProduct[orderproduc.OnlineId].EscrowFee += orderproduc.EscrowFee;
                            sumProduct[orderproduc.OnlineId].Quantity += orderproduc.Quantity;
                        }
                        else
                        {
                            sumProduct.Add(orderproduc.OnlineId, new OrderProduct() { TotalPrice = orderproduc.TotalPrice, SellerLogisticsCost = orderproduc.SellerLogisticsCost, EscrowFee = orderproduc.EscrowFee, Quantity = orderproduc.Quantity });
                        }
                    }
                }
            }
            return sumProduct;
        }

        /// <summary>
        /// Gives the packet product its share of the summed amounts and removes that share from the
        /// dictionary. If the packet quantity equals the remaining quantity it takes everything
        /// left. Otherwise it takes a per-unit share: with total 30 and qty 3, a packet of 1 gets
        /// 10 and leaves 20 for qty 2, and a later packet of 2 takes the remaining 20 exactly.
        /// </summary>
        internal static PackageDetail GetPackageDetail(PacketOrderProduct product, Dictionary<string, OrderProduct> products, bool isPre)
        {
            var packageDetail = new PackageDetail();
            packageDetail.Sku = product.StoreCode;
            packageDetail.Quantity = product.Quantity;
            // A LotNum of zero or less is treated as a conversion ratio of 1.
            packageDetail.ConversionRatio = product.Product.LotNum > 0 ? product.Product.LotNum : 1;
            packageDetail.OnlineId = product.ProductID.ToString();
            packageDetail.OrderNumber = product.OrderID.ToString();
            packageDetail.IsPre = isPre;

            // If the product id is not among the sums, the fee, price and cost fields keep their
            // defaults.
            if (products.Keys.Contains(product.ProductID.ToString()))
            {
                if (products[product.ProductID.ToString()].Quantity == product.Quantity)
                {
                    packageDetail.EscrowFee = products[product.ProductID.ToString()].EscrowFee;
                    packageDetail.TotalPrice = products[product.ProductID.ToString()].TotalPrice;
                    packageDetail.LogisticsCost = products[product.ProductID.ToString()].SellerLogisticsCost;
                }
                else
                {

                    var sumEscrowFee = ((products[product.ProductID.ToString()].EscrowFee / products[product.ProductID.ToString()].Quantity) * product.Quantity);
                    var sumTotalPrice = ((products[product.ProductID.ToString()].TotalPrice / products[product.ProductID.ToString()].Quantity) * product.Quantity);
                    var sumLogisticsCost = ((products[product.ProductID.ToString()].SellerLogisticsCost / products[product.ProductID.ToString()].Quantity) * product.Quantity);

                    products[product.ProductID.ToString()].Quantity = products[product.ProductID.ToString()].Quantity - product.Quantity;
                    products[product.ProductID.ToString()].EscrowFee = products[product.ProductID.ToString()].EscrowFee - sumEscrowFee;
                    products[product.ProductID.ToString()].TotalPrice = products[product.ProductID.ToString()].TotalPrice - sumTotalPrice;
                    products[product.ProductID.ToString()].SellerLogisticsCost = products[product.ProductID.ToString()].SellerLogisticsCost - sumLogisticsCost;

                    packageDetail.EscrowFee = sumEscrowFee;
                    packageDetail.TotalPrice = sumTotalPrice;
                    packageDetail.LogisticsCost = sumLogisticsCost;


                }
            }
            // UnitPrice is copied from ProductUnitPrice as it is, without the exchange rate that
            // GetDeliveryOrder applies to its own unit prices.
            packageDetail.UnitPrice = (decimal)product.Product.ProductUnitPrice;
            return packageDetail;
        }

        /// <summary>
        /// Converts the order's amounts with the exchange rate for its currency, which is USD when
        /// the code is blank. Each amount is rounded to 4 decimals away from zero, except
        /// SellerLogisticsCosts, which is taken from EstimateFreight without conversion.
        /// </summary>
        private ShipOrder GetDeliveryOrder(AliOrder order)
        {
            var currencyCode = string.IsNullOrWhiteSpace(order.CurrencyCode) ? "USD" : order.CurrencyCode;

            var rate = RateHelper.Current.GetRate(currencyCode);

            decimal modelRate = rate.Value;
            decimal priceTotal = Math.Round((decimal)order.PayAmount * modelRate, 4, MidpointRounding.AwayFromZero);

            var saleOrder = new ShipOrder
            {
                OrderNumber = order.OrderID.ToString(),
                BuyerLogisticsCosts = Math.Round((decimal)order.ShippingCost * modelRate, 4, MidpointRounding.AwayFromZero),//买家运费
                DisCount = Math.Round((decimal)order.AdjustPrice * modelRate, 4, MidpointRounding.AwayFromZero),//折扣
                EscrowFee = Math.Round((decimal)order.EscrowFee * modelRate, 4, MidpointRounding.AwayFromZero),//第三方交易费
                EShopId = int.Parse(AppContext.CurrentShop.ShopId.ToString()),
                TotalPrice = priceTotal,//支付金额
                SellerLogisticsCosts = (decimal)order.EstimateFreight//卖家运费
            };


            // Without OrderProducts, the ship order's Products stays unset, and GetProductPriceSum
            // needs Products to be present.
            if (order.OrderProducts != null)
            {
                // total starts as the converted payment and becomes the base for splitting the
                // payment across product lines.
                decimal total = priceTotal;
                var list = new List<OrderProduct>();


                foreach (var p in order.OrderProducts)
                {
                    var orderProduct = new OrderProduct
                    {
                        OnlineId = p.ProductID.ToString()
                        ,
                        Sku = p.StoreCode
                        ,
                        Quantity = p.Quantity
                        ,
                        ConversionRatio = p.LotNum > 0 ? p.LotNum : 1
                        ,
                        UnitPrice = Math.Round((decimal)p.ProductUnitPrice * modelRate, 4, MidpointRounding.AwayFromZero)
                    };

                    // A line with a blank StoreCode and ProductID 0 gets TotalPrice equal to one
                    // unit price, and unit price times quantity is taken out of the allocation
                    // base. A blank StoreCode with a real ProductID gets a generated code, which
                    // is saved through _orderDAL.
                    if (string.IsNullOrWhiteSpace(p.StoreCode))
                    {
                        if (p.ProductID == 0)
                        {
                            orderProduct.TotalPrice = orderProduct.UnitPrice;
                            total = total - (orderProduct.UnitPrice * orderProduct.Quantity);
                        }
                        else
                        {
                            p.AutoGenerateStoreCode();
                            _orderDAL.UpdateProductStoreCode(order.CurrentShop,p.ID,p.StoreCode);
                        }
                    }
                    list.Add(orderProduct);
                }
                // Only lines with a Sku take part in the split; lines left out keep whatever
                // TotalPrice they already hold.
                var newlist = list.Where(p => !string.IsNullOrWhiteSpace(p.Sku)).ToList();
                decimal totalPrice = 0;
                decimal totalEscrowFee = 0;
                decimal totalLogisticsCost = 0;
                foreach (var item in newlist)
                {
                    // The last line, found by reference, takes the remainder so that the line
                    // amounts add up exactly to the order amounts. For example, with total 100,
                    // EscrowFee 5 and lines of 30 and 70: the first gets 30 and 1.5, the last gets
                    // 70 and 3.5.
                    if (item == newlist[newlist.Count - 1])
                    {
                        item.TotalPrice = total - totalPrice;
                        item.EscrowFee = saleOrder.EscrowFee - totalEscrowFee;
                        item.SellerLogisticsCost = saleOrder.SellerLogisticsCosts - totalLogisticsCost;
                    }
                    else
                    {
                        // The share is the line's gross (unit price × quantity) over total. It is
                        // then applied to priceTotal, and to EscrowFee and SellerLogisticsCosts,
                        // each rounded to 4 decimals.
                        decimal itemTotalPrice = (item.UnitPrice * item.Quantity) / total;
                        item.TotalPrice = Math.Round(itemTotalPrice * priceTotal, 4, MidpointRounding.AwayFromZero);
                        item.EscrowFee = Math.Round(itemTotalPrice * saleOrder.EscrowFee, 4, MidpointRounding.AwayFromZero);
                        item.SellerLogisticsCost = Math.Round(itemTotalPrice * saleOrder.SellerLogisticsCosts, 4, MidpointRounding.AwayFromZero);
                        totalPrice = totalPrice + item.TotalPrice;
                        totalEscrowFee = totalEscrowFee + item.EscrowFee;
                        totalLogisticsCost = totalLogisticsCost + item.SellerLogisticsCost;
                    }
                }
                // All lines are attached, including those left out of the split.
                saleOrder.Products = list.ToArray();
            }
            // BuyerInfo must be non-null here because customer fields are read from it; the
            // customer's CountryCode comes from the order.
            var customer = new Customer
            {
                EShopType = ShopType.Ali.ToString(),
                CustomerOnlineId = order.BuyerInfo.LoginId,
                CustomerName = order.BuyerInfo.Name,
                Phone = order.PhoneNumber,
                Email = order.BuyerInfo.Email,
                CountryCode = order.CountryCode
            };

            // The ship order's CountryCode comes from BuyerInfo, which can differ from the
            // customer's.
            saleOrder.CountryCode = order.BuyerInfo.CountryCode;

            saleOrder.Customer = customer;
            return saleOrder;
        }
        #endregion

        /// <summary>
        /// 获取需合并订单信息
        /// </summary>
        /// <param name="orderId">ID</param>
        /// <returns>返回订单信息</returns>
        public AliOrder GetOnlineOrderForIssue(long orderId)
        {
            // Requests exactly one order id; returns the first result, or null when the API
            // returns none. The out total is not used.
            AliOrder order = null;
            int total = 1;
            var orderList = OrderApi.GetOrders(CurrentShop, new[] { orderId }, null, out total, 1);
            if (orderList.Any())
            {
                order = orderList.First();
            }
            return order;
        }

        /// <summary>
        /// Lists the buyer's trade orders through the trade client, then fetches each order again
        /// by id through OrderApi. Results keep the trade list's order, and an empty array is
        /// returned when the list is null or empty.
        /// </summary>
        private AliOrder[] GetTradeOrders(string buyerLoginId)
        {
            var orders2 = ApiClient.GetTradeClient().GetOrderList2(this.CurrentShop.ShopId, buyerLoginId);
            List<AliOrder> orders = new List<AliOrder>();
            if (orders2 != null && orders2.Any())
            {
                int index = 0;
                foreach (var item in orders2)
                {
                    index++;
                    AliOrder order = null;
                    try
                    {
                        int total = 1;
                        var orderList = this.OrderApi.GetOrders(this.CurrentShop, new long[] { item.OrderId }, null, out total, 1);
                        if (orderList.Any())
                        {
                            order = orderList.First();
                        }
                    }
                    catch (Exception)
                    {

                    }
                    // Orders whose fetch threw or returned nothing are left out without any error
                    // being raised.
                    if (order != null)
                    {
                        orders.Add(order);
                    }
                }
            }
            return orders.ToArray();
        }
    }
}
