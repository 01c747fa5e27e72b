/*
 * Merges one order fetched from the Ali platform into the shop's local order store and returns the
 * order that now stands for it locally. An order not yet stored is enriched with its country name,
 * triggers a logistics refresh, has packages built by who ships each product, and is added. An
 * order already stored gets its remote fields copied onto the local copy and its packages
 * reconciled with the incoming tracking numbers, and is then saved back. When the local copy
 * belongs to a merged order, the parent is recalculated and returned instead. The add/update
 * section runs while holding a shared AutoResetEvent, and CheckIsUpdateLocalStatus decides whether
 * a newer local state may replace the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.BLL
{
    public partial class Order : BaseBll
    {
        /// <summary>
        /// Callers must pass an order that is not merged. Setting isMemory forces the full local
        /// order to load and the in-memory copy to refresh, even for finished orders. Returns
        /// newValue itself for a new order or for the basic-update shortcut; otherwise it returns
        /// the stored local order or its merged parent.
        /// </summary>
        private AliOrder EnsureLocalForSync(AliOrder newValue, bool isMemory = false)
        {
            // A merged order is built from local children, so it cannot be matched against a
            // single remote order, and passing one throws.
            if (newValue.MergeFlag)
            {
                throw new Exception("已合并的订单不能调用该方法");
            }

            // The local state is derived first because the shortcut test below,
            // CheckIsUpdateLocalStatus and the final memory test all read it.
            newValue.LocalState = GetLocalStatus(newValue.OrderState);

            //查询本地的订单
            var oldValue = this.FindNotMergeOrder(newValue.OrderID);

            // FindNotMergeOrder can return null for an order the database still holds, as with
            // some child orders. Exist separates that case from a genuinely new order, which falls
            // through with oldValue still null.
            if (oldValue == null && this._orderDAL.Exist(this.CurrentShop, newValue.OrderID))//有些子订单在本地查询不到订单的,这种情况下，需要同步获得本地订单然后更新
            {
                //如果订单是交易失败或者交易完成并且已经有回款说明是已经终结的订单
                //如果已终结的订单没有本地订单，那么不需要更新物流信息，但需要判断是否是争议和冻结的订单，
                //如果争议和冻结的订单只要判断最近一次的同步时间大于本地数据库的最后一次同步时间那么就表示是一个在同步时间内登陆过的订单或者是一个新订单
                if (isMemory || newValue.LocalState < AliOrderLocalState.WaitSend || newValue.InIssue || newValue.InFrozen || newValue.OrderBeginDate > this._orderDAL.GetLastTimeLoadOrderDate(CurrentShop))
                {
                    // The full local order is loaded in any of these cases: the caller asked for
                    // memory, the order is before WaitSend, it is in dispute or frozen, or it
                    // began after the last order-load time.
                    oldValue = GetOrderForLocal(newValue.OrderID);
                }
                else
                {
                    // Otherwise the order counts as finished. Only its basic fields are written,
                    // and newValue is returned at once, without taking the sync event and without
                    // refreshing memory.
                    this._orderDAL.UpdateBasisOrder(this.CurrentShop, newValue);
                    return newValue;
                }
            }
             
            //使用AutoResetEvent防止并行操作
            _synsAutoResetEvent.WaitOne();

            // Everything from here runs after WaitOne. The finally block calls Set on every exit,
            // including when a DAL call throws.
            try
            {
                AliOrder localOrder;

                // A null oldValue means there is no local order to update, so newValue itself is
                // enriched and added.
                if (oldValue == null)
                {
                    // 新增
                    JSON.GTA.Entity.CountryCode code = JSON.GTA.BLL.CountryCodeBll.EnsureInstance()[newValue.CountryCode];
                    // An unknown country code leaves Country as it came from the platform.
                    if (code != null)
                    {
                        newValue.Country = code.EnName;
                    }
                  
                    //获取Ali物流方式中文名称
                    if (newValue.OrderProducts != null)
                    {
                        LogisticsBLL logiwBll = LogisticsBLL.EnsureInstance();

                        foreach (AliOrderProduct orderProduct in newValue.OrderProducts)
                        {
                            // A product whose logistics service name matches no system logistics
                            // way (compared case-insensitively) makes the shop's online logistics
                            // list be fetched again. This can happen once per unmatched product,
                            // and the return value is not used here.
                            MemberAliLogisticsWay logisWay = logiwBll.AllLogisticses.FirstOrDefault(l => l.IsSystem && string.Compare(l.ServiceName, orderProduct.Logistics.ServiceName, true) == 0);
                            if (logisWay == null)
                            {
                                logiwBll.GetOnlineLogistics(base.CurrentShop);
                            }
                        }
                    }

                    // Incoming packets are rebuilt locally. Products are grouped by shipper into
                    // at most three packages, in a fixed order: warehouse, Cainiao international
                    // warehouse, then seller or default.
                    if (newValue.OrderPacketInfoList != null && newValue.OrderPacketInfoList.Any())
                    {
                        List<OrderPacketInfo> orderPacketInfos = new List<OrderPacketInfo>();

                        // This is the sequence counter for package codes. The list is still empty,
                        // so it starts at 0, and each package created below advances it.
                        int id = orderPacketInfos.Count;

                        List<AliOrderProduct> preferenceCargoProducts = newValue.OrderProducts.Where(t=> t.SendGoodsOperator == SendGoodsOperator.WAREHOUSE_SEND_GOODS).ToList();
                        if (preferenceCargoProducts != null && preferenceCargoProducts.Any())
                        {
                            OrderPacketInfo orderPacketInfo = new OrderPacketInfo(newValue);
                            // The code is the order ID, then the shop type's byte value in
                            // decimal, then a two-digit sequence. For example, order 5001 with a
                            // shop type byte of 3 gives 5001301 for the first package and 5001302
                            // for the next.
                            orderPacketInfo.PackageCode = newValue.OrderID + ((byte)CurrentShop.ShopType).ToString() + (id + 1).ToString("00");
                            orderPacketInfo.PreferredChannel = newValue.LogisticsServerName;

                            List<PacketOrderProduct> productList = new List<PacketOrderProduct>();
                            foreach (AliOrderProduct aliOrderProduct in preferenceCargoProducts)
                            {
                                // Each package line carries the full ordered quantity of its
                                // product, and the groups do not overlap, so no product is split
                                // across packages on this path.
                                productList.Add(new PacketOrderProduct(base.CurrentShop, orderPacketInfo, aliOrderProduct, aliOrderProduct.Quantity));
                            }

                            orderPacketInfo.PacketOrderProductList = productList.ToArray();
                            orderPacketInfo.EstimateFreight = newValue.EstimateFreight;
                            orderPacketInfo.SendGoodsOperator = SendGoodsOperator.WAREHOUSE_SEND_GOODS;
                            if (orderPacketInfo.PacketOrderProductList.Any())
                            {
                                orderPacketInfos.Add(orderPacketInfo);
                            }

                            id++;
                        }

                        List<AliOrderProduct> aliCargoProducts = newValue.OrderProducts.Where(t => t.SendGoodsOperator == SendGoodsOperator.cainiaoInternationalWarehouse).ToList();
                        if (aliCargoProducts != null && aliCargoProducts.Any())
                        {
                            OrderPacketInfo orderPacketInfo = new OrderPacketInfo(newValue);
                            orderPacketInfo.PackageCode = newValue.OrderID + ((byte)CurrentShop.ShopType).ToString() + (id + 1).ToString("00");
                            orderPacketInfo.PreferredChannel = newValue.LogisticsServerName;

                            List<PacketOrderProduct> productList = new List<PacketOrderProduct>();
                            foreach (AliOrderProduct aliOrderProduct in aliCargoProducts)
                            {
                                productList.Add(new PacketOrderProduct(base.CurrentShop, orderPacketInfo, aliOrderProduct, aliOrderProduct.Quantity));
                            }

                            orderPacketInfo.PacketOrderProductList = productList.ToArray();
                            orderPacketInfo.EstimateFreight = newValue.EstimateFreight;
                            orderPacketInfo.SendGoodsOperator = SendGoodsOperator.cainiaoInternationalWarehouse;
                            if (orderPacketInfo.PacketOrderProductList.Any())
                            {
                                orderPacketInfos.Add(orderPacketInfo);
                            }

                            id++;
                        }

                        // Products with the Default operator are packed together with
                        // seller-shipped ones, and the package is marked SELLER_SEND_GOODS.
                        List<AliOrderProduct> unknowCargoProducts = newValue.OrderProducts.Where(t => t.SendGoodsOperator == SendGoodsOperator.Default || t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS).ToList();
                        if (unknowCargoProducts != null && unknowCargoProducts.Any())
                        {
                            OrderPacketInfo orderPacketInfo = new OrderPacketInfo(newValue);
                            orderPacketInfo.PackageCode = newValue.OrderID + ((byte)CurrentShop.ShopType).ToString() + (id + 1).ToString("00");
                            orderPacketInfo.PreferredChannel = newValue.LogisticsServerName;

                            List<PacketOrderProduct> productList = new List<PacketOrderProduct>();
                            foreach (AliOrderProduct aliOrderProduct in unknowCargoProducts)
                            {
                                productList.Add(new PacketOrderProduct(base.CurrentShop, orderPacketInfo, aliOrderProduct, aliOrderProduct.Quantity));
                            }

                            orderPacketInfo.PacketOrderProductList = productList?.ToArray();
                            orderPacketInfo.EstimateFreight = newValue.EstimateFreight;
                            orderPacketInfo.SendGoodsOperator = SendGoodsOperator.SELLER_SEND_GOODS;
                            if (orderPacketInfo.PacketOrderProductList.Any())
                            {
                                orderPacketInfos.Add(orderPacketInfo);
                            }

                            id++;
                        }

                        // When the platform reports more packets than groups were built, the
                        // difference is filled with seller-shipped packages that carry no
                        // products. For example, one product group and three remote packets add
                        // two empty packages with sequences 02 and 03.
                        if (orderPacketInfos.Count < newValue.OrderPacketInfoList.Length)
                        {
                            var other = newValue.OrderPacketInfoList.Length - orderPacketInfos.Count;
                            for (int i = 0; i < other; i++)
                            {
                                OrderPacketInfo orderPacketInfo = new OrderPacketInfo(newValue);
                                orderPacketInfo.PackageCode = newValue.OrderID + ((byte)newValue.CurrentShop.ShopType).ToString() + (id + 1).ToString("00");
                                orderPacketInfo.PreferredChannel = newValue.LogisticsServerName;
                                orderPacketInfo.EstimateFreight = newValue.EstimateFreight;
                                orderPacketInfo.SendGoodsOperator = SendGoodsOperator.SELLER_SEND_GOODS;
                                orderPacketInfos.Add(orderPacketInfo);
                                id++;
                            }
                        }

                        if (orderPacketInfos.Any())
                        {
                            var shipOrderCount = orderPacketInfos.Count(n => n.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS);
                            var aliSendOrderCount = orderPacketInfos.Count(n => n.SendGoodsOperator == SendGoodsOperator.cainiaoInternationalWarehouse);
                            var storeSendOrderCount = orderPacketInfos.Count(n => n.SendGoodsOperator == SendGoodsOperator.WAREHOUSE_SEND_GOODS);

                            // Tracking numbers are copied by position only when all packages share
                            // one shipper. The padding above makes the local list at least as long
                            // as the remote one, so index i always exists. With mixed shippers,
                            // the new packages are stored without tracking numbers.
                            if (orderPacketInfos.Count == shipOrderCount || orderPacketInfos.Count == aliSendOrderCount || orderPacketInfos.Count == storeSendOrderCount)
                            {
                                for (int i = 0; i < newValue.OrderPacketInfoList.Length; i++)
                                {
                                    orderPacketInfos[i].TrackingNumber = newValue.OrderPacketInfoList[i].TrackingNumber;
                                }
                            }
                        }

                        // The remote packet list on newValue is replaced by the locally built list
                        // before the order is added.
                        newValue.OrderPacketInfoList = orderPacketInfos?.ToArray();
                    }
                    else
                    {
                        //兼容以前没有海外仓产品时的库存默认分配。
                        newValue.OrderPacketInfoList = CreatePackageList(newValue);
                    }

                    // Exception marks are set on the finished order, after its package list is
                    // final and before it is written.
                    SetExceptionMark(newValue);

                    _orderDAL.AddOrder(this.CurrentShop, newValue);

                    localOrder = newValue;
                }
                else
                {
                    #region 已存在订单 更新

                    // Remote fields are copied onto the stored order one by one. Fields not listed
                    // here, such as the package list, products and country, keep their local
                    // values.
                    oldValue.AliLogisticsStatus = newValue.AliLogisticsStatus;
                    oldValue.OrderPayTime = newValue.OrderPayTime;
                    oldValue.AdjustPrice = newValue.AdjustPrice;
                    oldValue.EscrowFee = newValue.EscrowFee;
                    oldValue.ExpiredDate = newValue.ExpiredDate;
                    oldValue.FrozenStatus = newValue.FrozenStatus;
                    oldValue.IssueStatus = newValue.IssueStatus;
                    oldValue.FundStatus = newValue.FundStatus;
                    oldValue.IBAN = newValue.IBAN;
                    oldValue.InitOrderAmount = newValue.InitOrderAmount;
                    oldValue.LoanAmount = newValue.LoanAmount;
                    oldValue.LoanStatus = newValue.LoanStatus;
                    oldValue.LoanTime = newValue.LoanTime;
                    // The new local state is not taken directly, because CheckIsUpdateLocalStatus
                    // may keep the stored one.
                    oldValue.LocalState = CheckIsUpdateLocalStatus(oldValue.LocalState,newValue.LocalState,newValue.OrderState);
                    // Message counters are overwritten only when the incoming count is positive,
                    // so a sync that reports zero messages does not clear the local counts.
                    if (newValue.MsgCount > 0)
                    {
                        oldValue.MsgCount = newValue.MsgCount;
                        oldValue.MsgReadCount = newValue.MsgReadCount;
                    }
                    // The same positive-count rule applies to the buyer's message counters.
                    if (newValue.BuyerInfo.MsgCount > 0)
                    {
                        oldValue.BuyerInfo.MsgCount = newValue.BuyerInfo.MsgCount;
                        oldValue.BuyerInfo.MsgReadCount = newValue.BuyerInfo.MsgReadCount;
                    }

                    oldValue.BuyerInfo.AccountLevel = newValue.BuyerInfo.AccountLevel;
                    oldValue.OrderAmount = newValue.OrderAmount;
                    oldValue.OrderBeginDate = newValue.OrderBeginDate;
                    oldValue.OrderState = newValue.OrderState;
                    oldValue.PayAmount = newValue.PayAmount;

                    // A payment method already stored locally is never overwritten by a later
                    // sync.
                    if (string.IsNullOrEmpty(oldValue.PaymentMethod))//如果本地没有付款方式,则更新付款方式
                    {
                        oldValue.PaymentMethod = newValue.PaymentMethod;
                    }

                    oldValue.PayToYou = newValue.PayToYou;
                    oldValue.RefundAmount = newValue.RefundAmount;
                    oldValue.RefundDate = newValue.RefundDate;
                    oldValue.RefundRemark = newValue.RefundRemark;
                    oldValue.RefundStatus = newValue.RefundStatus;
                    oldValue.SellerOperatorLoginId = newValue.SellerOperatorLoginId;
                    oldValue.SendGoodsTime = newValue.SendGoodsTime;
                    oldValue.GmtTradeEnd = newValue.GmtTradeEnd;
                    oldValue.GmtModified = newValue.GmtModified;
                    oldValue.OrderGmtReceived = newValue.OrderGmtReceived;
                    oldValue.OrderReceivedStatus = newValue.OrderReceivedStatus;
                    oldValue.ShippingCost = newValue.ShippingCost;
                    oldValue.UpdateTime = newValue.UpdateTime;
                    oldValue.EstimateFreight = newValue.EstimateFreight;
                    oldValue.IsCod = newValue.IsCod;
                    oldValue.DutyCpf = newValue.DutyCpf;

                    // A non-null OwnOrder marks oldValue as a child of a merged order. The child
                    // is saved first, and the parent then becomes the order whose packages and
                    // state are reconciled.
                    if (oldValue.OwnOrder != null)
                    {
                        //更新主订单和刷新主订单缓存
                        this._orderDAL.UpdateOrder(this.CurrentShop, oldValue);

                        //合并订单获取本地数据的实际主订单。
                        localOrder = oldValue.OwnOrder;

                        //合并订单使用本地子订单来合成新的订单状态
                        //如果属于合并订单，那么把主订单的状态设置为子订单内在购物流程上处于中间的状态
                        localOrder.OrderState = localOrder.ChildOrders.Min(o => o.OrderState);
                        // The parent takes the smallest OrderState and the smallest derived local
                        // state among its children. For example, children with state values 2 and
                        // 5 give the parent 2, and that local state still passes through
                        // CheckIsUpdateLocalStatus.
                        AliOrderLocalState localState = localOrder.ChildOrders.Min(o => this.GetLocalStatus(o.OrderState));
                        localOrder.LocalState = CheckIsUpdateLocalStatus(localOrder.LocalState, localState, localOrder.OrderState);  
                    }
                    else
                    {
                        localOrder = oldValue;
                    }

                    // Only packages that hold products are carried forward. Product-less packages,
                    // such as the padding ones from the add path, leave the saved list unless a
                    // remote tracking number recreates a package below.
                    List<OrderPacketInfo> packageList = new List<OrderPacketInfo>(localOrder.OrderPacketInfoList.Where(p=> p.PacketOrderProductList != null && p.PacketOrderProductList.Length > 0));

                    //检查本地产品是否跟同步过来的产品一致，如果不一致则更新包裹详情
                    if (localOrder.OrderProducts != null)
                    {
                        foreach (var prodcut in localOrder.OrderProducts)
                        {
                            // This sums, across all kept packages, the quantities of lines whose
                            // Product equals this order product under ==. For example, 2 in one
                            // package and 1 in another give 3, which must equal the product's
                            // Quantity.
                            int countQuantity = packageList.Sum(package => package.PacketOrderProductList.Where(product => product.Product == prodcut).Sum(product => product.Quantity));

                            // Only the first mismatching product is acted on, because every branch
                            // below breaks out of the loop.
                            if (countQuantity != prodcut.Quantity)
                            {
                                // With no product-bearing package left, a new package gets every
                                // order product at its full quantity.
                                if (packageList.Count == 0)
                                {
                                    //缺失了至少一个包裹详情，那么新增一个包裹，把包裹产品一致为订单产品
                                    OrderPacketInfo packageNew = new OrderPacketInfo(localOrder);
                                    packageNew.PackageCode = CreateNewPackageCode(localOrder);
                                    PacketOrderProduct[] packageProducts = new PacketOrderProduct[localOrder.OrderProducts.Length];
                                    
                                    for (var j = 0; j < packageProducts.Length; j++)
                                    {
                                        packageProducts[j] = new PacketOrderProduct(CurrentShop, packageNew, localOrder.OrderProducts[j], localOrder.OrderProducts[j].Quantity);
                                    }
                             
                                    packageNew.PacketOrderProductList = packageProducts;
                                    packageList.Add(packageNew);

                                    break;
                                }
                                // With exactly one package, its lines are replaced by all order
                                // products at full quantity. The message warns that stock-shortage
                                // details on the old lines are lost.
                                if (packageList.Count == 1)
                                {
                                    //存在包裹详情，那么把包裹产品一致为订单产品
                                    PacketOrderProduct[] packageProducts = new PacketOrderProduct[localOrder.OrderProducts.Length];
                                    for (var j = 0; j < packageProducts.Length; j++)
                                    {
                                        packageProducts[j] = new PacketOrderProduct(CurrentShop, packageList[0],localOrder.OrderProducts[j], localOrder.OrderProducts[j].Quantity);
                                    }
                                    packageList[0].PacketOrderProductList = packageProducts;

                                    UserInterfaceFactory.Message.ShowMessage($"订单(序号：{localOrder.ID})的包裹产品和订单产品不一致，已自动更新包裹产品信息，缺货信息将会丢失。");

                                    break;
                                }
                                else
                                {
                                    // With several packages, nothing is changed automatically. The
                                    // user is told to merge them into one package and sync again.
                                    UserInterfaceFactory.Message.ShowMessage($"订单(序号：{localOrder.ID})的包裹产品和订单产品不一致，<B>请将包裹合并成一个后再进行同步订单。</B>");

                                    break;
                                }
                            }
                        }
                    }

                    // Remote packets are matched to local packages in one of two ways, depending
                    // on how many product-bearing packages remain.
                    if (newValue.OrderPacketInfoList.Length > 0)
                    {
                        // With one local package, it receives the remote packet with the identical
                        // tracking number (case-sensitive), or else the first remote packet. Each
                        // remaining remote packet becomes a new package with only a tracking
                        // number and logistics. For example, local A with remote A, B and C keeps
                        // A on the existing package and adds two packages for B and C.
                        if (packageList.Count == 1)
                        {
                            List<OrderPacketInfo> newPackageInfos = newValue.OrderPacketInfoList.ToList<OrderPacketInfo>();
                            OrderPacketInfo firstPackage = newPackageInfos.FirstOrDefault(p => p.TrackingNumber == packageList[0].TrackingNumber);
                            if (firstPackage != null)
                            {
                                packageList[0].TrackingNumber = firstPackage.TrackingNumber;
                                this.SetPackageLogisticsWay(packageList[0], firstPackage.Logistics);
                                int removeIndex = newPackageInfos.IndexOf(p => p.TrackingNumber == firstPackage.TrackingNumber);
                                // The matched packet is removed, so the loop below creates
                                // packages only for the others.
                                newPackageInfos.RemoveAt(removeIndex);
                            }
                            else
                            {
                                packageList[0].TrackingNumber = newPackageInfos[0].TrackingNumber;
                                this.SetPackageLogisticsWay(packageList[0], newPackageInfos[0].Logistics);
                                newPackageInfos.RemoveAt(0);
                            }
                            for (int i = 0; i < newPackageInfos.Count; i++)
                            {
                                OrderPacketInfo newPackage = new OrderPacketInfo(localOrder);
                                newPackage.PackageCode = this.CreateNewPackageCode(localOrder);
                                packageList.Add(newPackage);
                                newPackage.TrackingNumber = newPackageInfos[i].TrackingNumber;
                                this.SetPackageLogisticsWay(newPackage, newPackageInfos[i].Logistics);
                            }
                        }
                        else
                        {
                            // With zero or several local packages, each remote packet first looks
                            // for a package with the same tracking number (case-insensitive).
                            // Failing that, it fills the first package without a tracking number,
                            // and failing that, a new package is added. Logistics is then set on
                            // whichever package was chosen.
                            foreach (var item in newValue.OrderPacketInfoList)
                            {
                                OrderPacketInfo currentPackge = packageList.FirstOrDefault(p => string.Compare(p.TrackingNumber, item.TrackingNumber, true) == 0);
                                if (currentPackge == null)
                                {
                                    currentPackge = packageList.FirstOrDefault(p => string.IsNullOrEmpty(p.TrackingNumber));
                                    if (currentPackge == null)
                                    {
                                        currentPackge = new OrderPacketInfo(localOrder);
                                        currentPackge.PackageCode = this.CreateNewPackageCode(localOrder);
                                        packageList.Add(currentPackge);
                                    }
                                    currentPackge.TrackingNumber = item.TrackingNumber;
                                }
                                this.SetPackageLogisticsWay(currentPackge, item.Logistics);
                            }
                        }
                    }
                    // The reconciled list replaces the stored one, so any package not in
                    // packageList is gone from the saved order.
                    localOrder.OrderPacketInfoList = packageList.ToArray();

                    // Marks are recomputed on the order that is saved, which is the parent for a
                    // merged child.
                    SetExceptionMark(localOrder);
              
                    this._orderDAL.UpdateOrder(this.CurrentShop, localOrder);

                    foreach (var item in localOrder.OrderProducts)
                    {
                        //更新图片信息
                        if (item.ProductID > 0)
                        {
                            // The image URL comes from the incoming product with the same
                            // ProductID and ChildId. When that product has no URL, the local one
                            // is kept unless it is blank or lacks "http", in which case a fixed
                            // placeholder image is used. Products with a ProductID of 0 or less
                            // are left as they are.
                            string productImageUrl = newValue.OrderProducts.FirstOrDefault<AliOrderProduct>(m => m.ProductID == item.ProductID && m.ChildId == item.ChildId)?.ProductImageUrl;

                            if (string.IsNullOrWhiteSpace(productImageUrl))
                            {
                                if (string.IsNullOrWhiteSpace(item.ProductImageUrl) || !item.ProductImageUrl.Contains("http"))
                                {
                                    item.ProductImageUrl = "https://erp.example/static/img/timg.jpg";
                                }
                            }
                            else
                            {
                                item.ProductImageUrl = productImageUrl;
                            }

                          }
                        // This runs for every product, including those without a ProductID, and it
                        // runs after UpdateOrder above.
                        this._orderDAL.UpdateProductUnitCost(this.CurrentShop, item);
                    } 
                    #endregion
                }

                // Because oldValue != null is one of the conditions, every updated order refreshes
                // memory. A newly added order refreshes only when isMemory is set, it is before
                // WaitSend, it carries an exception mark, it is in dispute or frozen, or it began
                // after the last load time.
                if (isMemory || localOrder.LocalState < AliOrderLocalState.WaitSend || localOrder.IsMarksContaiException || oldValue != null || newValue.InIssue || newValue.InFrozen || localOrder.OrderBeginDate > this._orderDAL.GetLastTimeLoadOrderDate(CurrentShop))//如果是已终结的订单，只需要更新订单的基本信息到内存就可以。
                {
                    this.UpdateOrderForMemory(localOrder);
                }
                return localOrder;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                // This releases the event so the next waiting sync can continue; a missed Set
                // would leave later callers blocked in WaitOne.
                _synsAutoResetEvent.Set();
            }
        }

        /// <summary>
        /// Decides which local state to store after a sync. An unchanged state is returned as it
        /// is. A changed state keeps the old value when the new state is WaitSend and the old one
        /// is PackDelivery, or when the order state is IN_CANCEL and the old state is WaitSend or
        /// PackDelivery; otherwise the new state wins. For example, old PackDelivery with new
        /// WaitSend gives PackDelivery, and old WaitSend with any other state under IN_CANCEL gives
        /// WaitSend.
        /// </summary>
        private static AliOrderLocalState CheckIsUpdateLocalStatus(AliOrderLocalState oldLocalStatus, AliOrderLocalState newLocalStatus, AliOrderState newOrderStatus)
        {
            if (newLocalStatus != oldLocalStatus)
            {
                //如果资金状态是冻结就不判断订单状态（虽然有些冻结是被取消或者关闭了的，但仍然要算作正常订单）
                //如果资金状态是待发货就不判断订单状态（虽然有些是多次反复修改地址的订单，但仍然要算作正常订单）
                //如果资金状态不是上面两种的话，那么如果订单状态是交易取消那么本地的状态就只能是取消中和退货退款中
                if ((
                    newLocalStatus == AliOrderLocalState.WaitSend 
                    && (oldLocalStatus == AliOrderLocalState.WaitSend
                        || oldLocalStatus == AliOrderLocalState.PackDelivery
                        || oldLocalStatus == AliOrderLocalState.WaitSend))
                    ||
                    (newOrderStatus == AliOrderState.IN_CANCEL 
                    && (oldLocalStatus == AliOrderLocalState.WaitSend 
                        || oldLocalStatus == AliOrderLocalState.PackDelivery)))
                {
                    // The stored state is kept, so a packed order does not fall back to WaitSend,
                    // and a cancel request does not move WaitSend or PackDelivery orders.
                    return oldLocalStatus;
                }
                else
                {
                    // Every other change takes the state derived from the remote order.
                    return newLocalStatus;
                }
            }
            else
            {
                return oldLocalStatus;
            }
        }
    }
}
