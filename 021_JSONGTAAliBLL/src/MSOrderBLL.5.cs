/*
 * Saves order data for this business layer during sync and editing.
 * UpdateOrderPacketAndProductInfo copies an edited product onto the stored product line and saves
 * it along with every packet that holds that product. EnsureLocalForSync takes an order fetched
 * from the platform and either inserts it or merges it into the stored copy. It then fixes packet
 * contents and tracking numbers, saves through _orderDAL and refreshes the in-memory copy.
 * RestoreMergeOrder adds a merged order's children back as separate orders. The save section of
 * EnsureLocalForSync is serialized by _synsAutoResetEvent, and both sync paths end with
 * UpdateOrderForMemory.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;
using JSON.GTA.Logistics;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using JSON.GTA.Caching;
using JSON.Libraries.ExcelTemplate;
using JSON.GTA.API.Contract;
using System.ComponentModel;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// 更新包裹产品、订单产品信息
        /// </summary>
        /// <param name="order">订单</param>
        /// <param name="orderProduct">订单产品</param>
        /// <param name="oldOrderProduct">旧订单产品</param>
        /// <returns>更新成功与否</returns>
        public bool UpdateOrderPacketAndProductInfo(AliOrder order, AliOrderProduct orderProduct, AliOrderProduct oldOrderProduct)
        {
            // Any exception is swallowed here, so the caller only sees false and gets no error
            // detail.
            try
            {
                // Maps each packet that contains the product to its packet line. It is passed as
                // the edit set, while the add list and add dictionary stay empty, so only existing
                // packet lines are updated.
                Dictionary<OrderPacketInfo, PacketOrderProduct> dicEditOrderPackageProduct =
                    new Dictionary<OrderPacketInfo, PacketOrderProduct>();
                // OldProductId keeps the first product id ever replaced. Example: if product 15 is
                // changed to 20, OldProductId becomes 15. If 20 is later changed to 30, it stays
                // 15 because it is already above zero.
                if (oldOrderProduct.OldProductId <= 0)
                {
                    oldOrderProduct.OldProductId = oldOrderProduct.ProductID;
                }
                // Fields are copied onto oldOrderProduct because that instance is the one passed
                // to the DAL and saved. orderProduct only supplies the values.
                oldOrderProduct.ProductID = orderProduct.ProductID;
                oldOrderProduct.TotalAmount = orderProduct.TotalAmount;
                oldOrderProduct.ProductName = orderProduct.ProductName;
                oldOrderProduct.PeoductProperty = orderProduct.PeoductProperty;
                oldOrderProduct.SKU = orderProduct.SKU;
                oldOrderProduct.CategoryId = orderProduct.CategoryId;
                oldOrderProduct.CHDeclareName = orderProduct.CHDeclareName;
                oldOrderProduct.ENDeclareName = orderProduct.ENDeclareName;
                oldOrderProduct.CustomsCode = orderProduct.CustomsCode;
                oldOrderProduct.DeclaredValue = orderProduct.DeclaredValue;
                oldOrderProduct.DeliveryTime = orderProduct.DeliveryTime;
                oldOrderProduct.ProductImageUrl = orderProduct.ProductImageUrl;
                oldOrderProduct.ProductImageUrlFor200 = orderProduct.ProductImageUrlFor200;
                oldOrderProduct.ProductFrontDetailsUrl = orderProduct.ProductFrontDetailsUrl;
                oldOrderProduct.ProductSnapUrl = orderProduct.ProductSnapUrl;
                oldOrderProduct.StoreCode = orderProduct.StoreCode;
                oldOrderProduct.Remark = orderProduct.Remark;
                ///包裹是否在订单产品列表中已有此产品，如果已有则修改包裹产品数量及包裹成本。
                ///列表项：订单产品id，销售类型，销售名称，订单产品备注，产品数量
                foreach (OrderPacketInfo op in order.OrderPacketInfoList)//把包裹整合为字典类
                {
                    // Packets are matched on the new ProductID taken from orderProduct. Only the
                    // first matching line in each packet is recorded.
                    PacketOrderProduct eopInfo = op.PacketOrderProductList.FirstOrDefault(e =>
                                                                                   e.ProductID ==
                                                                                   orderProduct.ProductID);
                    if (eopInfo != null)
                    {
                        dicEditOrderPackageProduct.Add(op, eopInfo);
                    }
                }
                // Assigned after the packet scan but still before the save, so the declared weight
                // is persisted with the rest.
                oldOrderProduct.DeclaredWeight = orderProduct.DeclaredWeight;
                // The shop comes from order.CurrentShop. Only the edited product and the packet
                // lines collected above are written.
                if (_orderDAL.UpdateOrderProduct(order.CurrentShop, order, oldOrderProduct,new List<OrderPacketInfo>(), new Dictionary<OrderPacketInfo, PacketOrderProduct>(), dicEditOrderPackageProduct))
                {
                    return true;
                }
            }
            catch(Exception)
            {
            }
            // Reached when the DAL reports failure or when an exception was swallowed.
            return false;
        }

        /// <summary>
        /// 确保本地存在订单（从数据库加载或新建保存），并返回订单的引用。
        /// </summary>
        /// <param name="newValue">待确保的订单</param>
        /// <returns>本地存在的订单</returns>
        public AliOrder EnsureLocalForSync(AliOrder newValue, bool isMemory = false)
        {
            // A merged parent order is rejected before anything is changed or the lock is taken.
            if (newValue.MergeFlag)
            {
                throw new Exception("已合并的订单不能调用该方法");
            }
            // Runs on the incoming order before its state is recalculated and before any lookup.
            setDeclarePrice(newValue);
            #region 订单同步时，如果是锁定的订单，不改变其本地状态
            // An incoming LocalState of None is left untouched. Any other value is recomputed from
            // the platform OrderState through GetLocalStatus.
            if (newValue.LocalState != AliOrderLocalState.None)
            {
                newValue.LocalState = GetLocalStatus(newValue.OrderState);
            } 
            #endregion


            // Looks in memory for the order with merged parents excluded (false), and separately
            // checks whether the database has a row. A database row without an in-memory copy is
            // handled first.
            AliOrder order = FindNotMergeOrder(newValue.OrderID, newValue.CurrentShop, false);
            bool exist = _orderDAL.Exist(newValue.CurrentShop, newValue.OrderID);
            // The order is stored in the database but not loaded into memory.
            if (order == null && exist)
            {
                // The full order, with marks and logistics, is loaded when the caller forces it
                // (isMemory), when the state is below WaitSend, when the order is in issue or
                // frozen, or when it began after the shop's last load date. Otherwise only the
                // basic fields are updated.
                if ( isMemory || newValue.LocalState < AliOrderLocalState.WaitSend || newValue.InIssue ||
                    newValue.InFrozen || newValue.OrderBeginDate > _orderDAL.GetLastTimeLoadOrderDate(newValue.CurrentShop))
                {
                    //获取订单
                    order =
                        _orderDAL.GetOrder(newValue.CurrentShop, MarkBLL.Instance.Items.ToArray(),
                                                 LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), newValue.OrderID);
                }
                else
                {
                    // This early return skips the lock, packet rebuilding, exception marks,
                    // tagging and the memory update. The caller gets the incoming object back, not
                    // a stored one.
                    _orderDAL.UpdateBasisOrder(newValue.CurrentShop, newValue);
                    return newValue; //内存中不存在，数据库中存在，但小于训单且不存在如上情况，则直接返回
                }
            }
            // AutoResetEvent lets one thread through at a time. It is signalled again in the
            // finally block, so only the insert/merge section below is serialized. The earlier
            // returns and throws happen before the wait, so they never need to release it.
            _synsAutoResetEvent.WaitOne(); ;
            try
            {
                AliOrder result;
                // No stored order was found, so the incoming order is treated as new and inserted.
                if (order == null)
                {

                    var countryCode = CountryCodeBll.EnsureInstance();
                    // The country name is filled in only when the code is found in the country
                    // list; otherwise Country keeps its incoming value.
                    var country = countryCode[newValue.CountryCode];
                    if (country != null)
                    {
                        newValue.Country = country.EnName;
                    }

                    //新同步的订单
                    #region 新订单处理

                    if (newValue.OrderProducts!= null)
                    {
                        //因为虚拟订单是通过订单明细的marketCode区分的,所以新增的时候直接修改
                        var virtualOrderProducts = newValue.OrderProducts.Where(t => t.SendGoodsOperator == SendGoodsOperator.Default);
                        if (virtualOrderProducts != null)
                        {
                            List<AliOrderProduct> cols = virtualOrderProducts.ToList();
                            if (cols != null && cols.Any())
                            {
                                // A product line with the Default send operator marks a virtual
                                // order. If the order is waiting for shipment or partly shipped,
                                // LocalState is forced to WaitSend, overriding the value from
                                // GetLocalStatus.
                                if (newValue.OrderState == AliOrderState.WAIT_SELLER_SEND_GOODS||newValue.OrderState == AliOrderState.SELLER_PART_SEND_GOODS)
                                {
                                    newValue.LocalState = AliOrderLocalState.WaitSend;
                                }
                            }
                        }
                    }

                    // When the platform already sent packets, CreateMultiPacketList builds the
                    // local packet list. Otherwise CreatePackageList builds it from the order
                    // itself.
                    if (newValue.OrderPacketInfoList != null && newValue.OrderPacketInfoList.Length > 0)
                    {
                        newValue.OrderPacketInfoList = CreateMultiPacketList(newValue);
                    }
                    else
                    {
                        newValue.OrderPacketInfoList = CreatePackageList(newValue);
                    }
                    // Exception marks are set before AddOrder so they are saved with the new row.
                    SetExceptionMark(newValue);
                    _orderDAL.AddOrder(newValue.CurrentShop, newValue);
                    result = newValue;
                    #endregion
                }
                else
                {
                    #region 已存在订单处理

                    // For an existing order, platform-owned fields are copied onto the stored
                    // object. Local data such as ID, packets and marks stay on the stored copy.
                    order.AliLogisticsStatus = newValue.AliLogisticsStatus;
                    order.OrderPayTime = newValue.OrderPayTime;
                    order.AdjustPrice = newValue.AdjustPrice;
                    order.EscrowFee = newValue.EscrowFee;
                    order.ExpiredDate = newValue.ExpiredDate;
                    order.FrozenStatus = newValue.FrozenStatus;
                    order.IssueStatus = newValue.IssueStatus;
                    order.FundStatus = newValue.FundStatus;
                    order.IBAN = newValue.IBAN;


                    // Address and contact fields are overwritten in two cases. If the stored order
                    // has an Oaid, it takes the new Oaid and also takes the address when the new
                    // Oaid is blank. If it has none, everything is replaced only when the stored
                    // name contains "*" and the joined mobile/phone text contains "*". Example:
                    // name "J***" and mobile "138****" are replaced.
                    if (!string.IsNullOrWhiteSpace(order.Oaid))
                    {
                        order.Oaid = newValue.Oaid;
                        if (string.IsNullOrWhiteSpace(newValue.Oaid))
                        {
                            order.DetailAddress = newValue.DetailAddress;
                            order.DetailAddress1 = newValue.DetailAddress1;
                            order.ContactName = newValue.ContactName;
                            order.Mobile = newValue.Mobile;
                            order.PhoneNumber = newValue.PhoneNumber;
                        }
                    }
                    else
                    {
                        if (order.ContactName?.Contains("*") == true
                            && string.Join(" ",
                            order.Mobile,
                            order.PhoneNumber)
                            .Contains("*"))
                        {
                            order.Oaid = newValue.Oaid;
                            order.DetailAddress = newValue.DetailAddress;
                            order.DetailAddress1 = newValue.DetailAddress1;
                            order.ContactName = newValue.ContactName;
                            order.Mobile = newValue.Mobile;
                            order.PhoneNumber = newValue.PhoneNumber;
                        }
                    }
                    order.InitOrderAmount = newValue.InitOrderAmount;
                    order.LoanAmount = newValue.LoanAmount;
                    order.LoanStatus = newValue.LoanStatus;
                    // A frozen order's local state changes only when the shop's
                    // IsVisibilityFreezeForWaitSend setting is off. An IN_ISSUE order changes only
                    // when IsVisibilitySalesReturnForWaitSend is off. Every other order always
                    // goes through CheckIsUpdateLocalStatus.
                    if (newValue.FrozenStatus == FrozenStatus.IN_FROZEN)
                    {
                        if (!((AliShopSetting)newValue.CurrentShop.Setting).IsVisibilityFreezeForWaitSend)
                        {
                            order.LocalState = CheckIsUpdateLocalStatus(order.LocalState, newValue.LocalState,
                                                                        newValue.OrderState);
                        }
                    }
                    else if (newValue.OrderState == AliOrderState.IN_ISSUE)
                    {
                        if (!((AliShopSetting)newValue.CurrentShop.Setting).IsVisibilitySalesReturnForWaitSend)
                        {
                            order.LocalState = CheckIsUpdateLocalStatus(order.LocalState, newValue.LocalState,
                                                                        newValue.OrderState);
                        }
                    }
                    else
                    {
                        order.LocalState = CheckIsUpdateLocalStatus(order.LocalState, newValue.LocalState,
                                                                    newValue.OrderState);
                    }
                    order.LoanTime = newValue.LoanTime;
                    // BuyerInfo must be set on both orders. A NullReferenceException here ends up
                    // wrapped by the catch below.
                    order.BuyerInfo.AccountLevel = newValue.BuyerInfo.AccountLevel;
                    order.OrderAmount = newValue.OrderAmount;
                    order.OrderBeginDate = newValue.OrderBeginDate;
                    order.OrderPayTime = newValue.OrderPayTime;
                    order.OrderState = newValue.OrderState;
                    order.PayAmount = newValue.PayAmount;
                    order.TaxAmount = newValue.TaxAmount;
                    order.NoTaxAmount = newValue.NoTaxAmount;
                    // A stored payment method is kept. The incoming one only fills an empty value.
                    if (string.IsNullOrEmpty(order.PaymentMethod))
                    {
                        order.PaymentMethod = newValue.PaymentMethod;
                    }
                    order.PayToYou = newValue.PayToYou;
                    order.RefundAmount = newValue.RefundAmount;
                    order.RefundDate = newValue.RefundDate;
                    order.RefundRemark = newValue.RefundRemark;
                    order.RefundStatus = newValue.RefundStatus;
                    order.SellerOperatorLoginId = newValue.SellerOperatorLoginId;
                    order.SendGoodsTime = newValue.SendGoodsTime;
                    order.GmtTradeEnd = newValue.GmtTradeEnd;
                    order.GmtModified = newValue.GmtModified;
                    order.OrderGmtReceived = newValue.OrderGmtReceived; //订单收货时间(临时修改用于封装新老状态对比查询，还原用)
                    order.OrderReceivedStatus = newValue.OrderReceivedStatus;
                    order.ShippingCost = newValue.ShippingCost;
                    order.UpdateTime = newValue.UpdateTime;
                    //新增货到付款类型字段
                    order.IsCod = newValue.IsCod;
                    //新增DutyCpf
                    order.DutyCpf = newValue.DutyCpf;
                    //新增信用卡手续费
                    order.AfflicateFeeRatePrice = newValue.AfflicateFeeRatePrice;
                    // 新建但未上传订单
                    order.NewOrderOnlineState = null;
                    // Stored product lines are matched to incoming ones by ChildId, so
                    // newValue.OrderProducts must not be null here. Tax flag and tags are
                    // refreshed on each match.
                    if (order.OrderProducts?.Any() == true)
                    {
                        foreach (AliOrderProduct item in order.OrderProducts)
                        {
                            AliOrderProduct lovely = newValue.OrderProducts.FirstOrDefault(s => s.ChildId == item.ChildId);
                            if (lovely != null)
                            {
                                item.AlreadyTaxed = lovely.AlreadyTaxed;
                                item.Tags = lovely.Tags;
                                var productImageURL = lovely.ProductImageUrl;
                                // With no incoming image, a blank stored image or one without
                                // "http" gets the default image. With an incoming image, the
                                // stored one is replaced only if it is blank or still points at
                                // the default static image path, so a real stored image is never
                                // overwritten.
                                if (string.IsNullOrWhiteSpace(productImageURL))
                                {
                                    if (string.IsNullOrWhiteSpace(item.ProductImageUrl) || !item.ProductImageUrl.Contains("http"))
                                    {
                                        item.ProductImageUrl = "https://erp.example/static/img/timg.jpg";

                                    }
                                }
                                else if (!string.IsNullOrWhiteSpace(productImageURL))
                                {
                                    if (string.IsNullOrWhiteSpace(item.ProductImageUrl) || item.ProductImageUrl.Contains("erp.example/static/img"))
                                    {
                                        item.ProductImageUrl = productImageURL;
                                    }

                                }
                            }
                        }
                    }

                    // For a child of a merged order, the child is saved on its own and the parent
                    // becomes the result. The packet work and UpdateOrder below then apply to the
                    // parent.
                    if (order.OwnOrder != null)/*如果是子订单*/
                    {
                        _orderDAL.UpdateOrder(newValue.CurrentShop, order); /*保存子订单信息*/

                        result = order.OwnOrder; /*取父订单*/

                        // The parent takes the lowest OrderState among its children in enum order.
                        // Its local state is built from the lowest mapped child state, passed
                        // through CheckIsUpdateLocalStatus.
                        result.OrderState = result.ChildOrders.Min(o => o.OrderState);
                        AliOrderLocalState tempLocalState = result.ChildOrders.Min(o => GetLocalStatus(o.OrderState));
                        result.LocalState = CheckIsUpdateLocalStatus(result.LocalState, tempLocalState,
                                                                     result.OrderState);
                    }
                    else /*如果是单个父订单*/
                    {
                        result = order;
                    }
                    //待发货订单的发货错误消息需要去掉，发货或取消后去掉错误消息
                    if (result.LocalState == AliOrderLocalState.WaitSend)
                    {
                        foreach (OrderPacketInfo o in result.OrderPacketInfoList)
                        {
                            o.ErrorMessage = null;
                        }
                    }
                    
                    // Starts with the packets that hold products. Empty packets are appended after
                    // the product check, so packageList[0] is a packet with products whenever one
                    // exists.
                    var packageList =
                        new List<OrderPacketInfo>(result.OrderPacketInfoList.Where(
                            p => p.PacketOrderProductList != null && p.PacketOrderProductList.Length > 0));
                    if (result.OrderProducts.IsEmptyAndGreaterThanZero())
                    {
                        //调整包裹产品，使产品数量和包裹产品数量相等。
                        foreach (AliOrderProduct ap in result.OrderProducts)
                        {
                            var a = ap;
                            // For each product, the quantities of all packet lines pointing at
                            // that product object are summed. Example: order quantity 3 against
                            // packet lines of 2 and 0 is a mismatch.
                            if (packageList.Sum(package =>
                                package.PacketOrderProductList.Where(product => product.Product == a)
                                 .Sum(product => product.Quantity)) != ap.Quantity)
                            {
                                // With no packets, a new packet is created with one line per
                                // product at full quantity. With one packet, its lines are rebuilt
                                // the same way and the user is told shortage data is lost. With
                                // several packets, only a message asking to merge them is shown
                                // and nothing is changed.
                                if (packageList.Count == 0)
                                {
                                    OrderPacketInfo info = new OrderPacketInfo(result);
                                    info.PackageCode = CreateNewPackageCode(result);
                                    info.PacketOrderProductList = new PacketOrderProduct[result.OrderProducts.Length];//每个产品最多一个
                                    for (int ii = 0; ii < info.PacketOrderProductList.Length; ii++)
                                    {
                                        info.PacketOrderProductList[ii] = new PacketOrderProduct(newValue.CurrentShop, info, result.OrderProducts[ii],
                                                                                                 result.OrderProducts[ii].Quantity);
                                    }
                                    packageList.Add(info);
                                }
                                else if (packageList.Count == 1)
                                {
                                    packageList[0].PacketOrderProductList = new PacketOrderProduct[result.OrderProducts.Length];//每个产品最多一个
                                    for (int ii = 0; ii < packageList[0].PacketOrderProductList.Length; ii++)
                                    {
                                        packageList[0].PacketOrderProductList[ii] = new PacketOrderProduct(newValue.CurrentShop, packageList[0],
                                                                                                 result.OrderProducts[ii],
                                                                                                 result.OrderProducts[ii].
                                                                                                     Quantity);
                                    }
                                    UserInterfaceFactory.Message.ShowMessage(String.Format("订单(序号：{0})的包裹产品和订单产品不一致，已自动更新包裹产品信息，缺货信息将会丢失。", result.ID));
                                }
                                else
                                {
                                    UserInterfaceFactory.Message.ShowMessage(
                                        String.Format("订单(序号：{0})的包裹产品和订单产品不一致，<B>请将包裹合并成一个后再进行同步订单。</B>", result.ID));
                                }
                                // The loop stops at the first mismatch, because a rebuild already
                                // covers every product.
                                break;/*这种操作属于异常。*/
                            }
                        }

                    }
                    // Empty packets are kept, so they can receive tracking numbers below.
                    packageList.AddRange(result.OrderPacketInfoList.Where(p => !p.PacketOrderProductList.IsEmptyAndGreaterThanZero()));
                    // Tracking numbers from the platform are assigned here, which assumes
                    // newValue.OrderPacketInfoList is not null.
                    if (newValue.OrderPacketInfoList.Length > 0)
                    {
                        // With exactly one local packet, it takes the incoming entry with the same
                        // tracking number, or else the first incoming entry, and that entry is
                        // removed. Each remaining entry gets a new empty packet. Example: local
                        // "A" and incoming "B","C" make the local packet "B" and add a packet "C".
                        if (packageList.Count == 1)
                        {
                            List<OrderPacketInfo> listPackage = newValue.OrderPacketInfoList.ToList();
                            OrderPacketInfo pack = listPackage.FirstOrDefault(p => p.TrackingNumber == packageList[0].TrackingNumber);
                            if (pack != null)
                            {
                                packageList[0].TrackingNumber = pack.TrackingNumber;
                                SetPackageLogisticsWay(packageList[0], pack.Logistics);
                                int index = listPackage.IndexOf(p => p.TrackingNumber == pack.TrackingNumber);
                                listPackage.RemoveAt(index);
                            }
                            else
                            {
                                packageList[0].TrackingNumber = listPackage[0].TrackingNumber;
                                SetPackageLogisticsWay(packageList[0], listPackage[0].Logistics);
                                listPackage.RemoveAt(0);
                            }

                            for (int i = 0; i < listPackage.Count; i++)
                            {
                                //以下获取运单号反馈时增加了分片单
                                OrderPacketInfo info = new OrderPacketInfo(result);
                                info.PackageCode = CreateNewPackageCode(result);
                                packageList.Add(info);
                                info.TrackingNumber = listPackage[i].TrackingNumber;
                                SetPackageLogisticsWay(info, listPackage[i].Logistics);
                            }
                        }
                        else
                        {
                            // Zero or several local packets end up here. Each incoming tracking
                            // number is matched case-insensitively, or else placed on the first
                            // packet without a tracking number, or else on a new packet. Logistics
                            // is set in every case.
                            foreach (OrderPacketInfo pack in newValue.OrderPacketInfoList)
                            {
                                OrderPacketInfo p = packageList.FirstOrDefault(pa => string.Compare(pa.TrackingNumber, pack.TrackingNumber, true) == 0);
                                if (p == null)
                                {
                                    p = packageList.FirstOrDefault(pa => string.IsNullOrEmpty(pa.TrackingNumber));
                                    if (p == null)
                                    {
                                        p = new OrderPacketInfo(result);
                                        p.PackageCode = CreateNewPackageCode(result);
                                        packageList.Add(p);
                                    }
                                    p.TrackingNumber = pack.TrackingNumber;
                                }
                                SetPackageLogisticsWay(p, pack.Logistics);
                            }
                        }
                    }

                    // The rebuilt list replaces the stored one, and exception marks are refreshed
                    // before saving so the marks match the final packets.
                    result.OrderPacketInfoList = packageList.ToArray();
                    SetExceptionMark(result);
                    _orderDAL.UpdateOrder(newValue.CurrentShop, result);
                    #endregion
                }
                // Runs for both new and existing orders while still holding the lock, so tags and
                // the memory copy reflect the saved result.
                AutoMarkTags(result);

                UpdateOrderForMemory(result);
                return result;
            }
            catch (Exception e)
            {
                // The original exception's text is folded into the message rather than attached as
                // InnerException.
                throw new Exception(String.Format("订单保存失败：{0}", e));
            }
            finally
            {
                // Always releases the lock, including when an exception is thrown.
                _synsAutoResetEvent.Set();
            }
        }

        /// <summary>
        /// 还原被合并的订单
        /// </summary>
        /// <param name="order"></param>
        public bool RestoreMergeOrder(AliOrder order)
        {
            OnlineShop shop = order.CurrentShop;
            // Only a merged order with children is restored. Any other order is left alone and
            // still returns true.
            if (order.MergeFlag && order.ChildOrders.IsEmptyAndGreaterThanZero())
            {
                foreach (AliOrder child in order.ChildOrders)
                {
                    // ID is cleared before AddOrder, and the parent's BuyerInfo is given to each
                    // child.
                    child.ID = 0;
                    child.BuyerInfo = order.BuyerInfo;
                    _orderDAL.AddOrder(shop, child);
                }

                // Children are linked back to the parent and memory is refreshed only when the
                // merge update succeeds. The children added above stay saved even if it fails.
                if (_orderDAL.UpdateOrderForMerger(order.CurrentShop, order, order.ChildOrders))
                {
                    foreach (AliOrder child in order.ChildOrders)
                    {
                        child.OwnOrder = order;
                    }
                    UpdateOrderForMemory(order);
                }
            }

            // Always true, whatever the DAL calls returned.
            return true;
        }
    }
}
