/*
 * Splits an order's products into shipping packages and keeps related per-order data in step:
 * declared values, logistics choice, warning marks, local state and package lookup.
 * CreateMultiPacketList and CreatePackageList group products by SendGoodsOperator into
 * OrderPacketInfo objects. Their codes are built from the order ID, the shop type byte and a
 * two-digit sequence, while CreateNewPackageCode derives a three-digit suffix from the codes
 * already present. setDeclarePrice reads the declare settings and the country to decide whether
 * setProductDeclareValue spreads the paid amount over the products. FindPacketByPackageCode reads
 * Datas on the UI thread, re-dispatching itself when called from any other thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单管理
    /// </summary>
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
        #region 多货源


        /// <summary>
        /// 生成多分包裹的列表
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private static OrderPacketInfo[] CreateMultiPacketList(AliOrder newValue)
        {
            // Built from scratch and returned; the order's existing OrderPacketInfoList is only
            // read, for the padding count and the tracking data copied at the end.
            List<OrderPacketInfo> OrderPacketInfoList = new List<OrderPacketInfo>();
            // Taken from the empty list just created, so the count starts at zero and the first
            // package built gets sequence 01.
            int packages = OrderPacketInfoList.Count;
            // Groups are built in a fixed order (warehouse-send, then
            // cainiaoInternationalWarehouse, then seller-send), which fixes their sequence numbers
            // and their index positions for the tracking copy below. Products with any other
            // operator go into no package.
            List<AliOrderProduct> cangkuProductList = newValue.OrderProducts.Where(t => t.SendGoodsOperator == SendGoodsOperator.WAREHOUSE_SEND_GOODS).ToList();
            if (cangkuProductList != null && cangkuProductList.Any())
            {
                OrderPacketInfo cangkuPackageInfo = new OrderPacketInfo(newValue);
                // Example: OrderID 12345 and a shop type whose byte value is 3 give "12345" + "3"
                // + "01" = "12345301"; the next group would end in "02".
                cangkuPackageInfo.PackageCode = newValue.OrderID + ((byte)newValue.CurrentShop.ShopType).ToString() + (packages + 1).ToString("00");
                cangkuPackageInfo.PreferredChannel = newValue.LogisticsServerName;
                List<PacketOrderProduct> _pop = new List<PacketOrderProduct>();
                foreach (AliOrderProduct prd in cangkuProductList)
                {
                    _pop.Add(new PacketOrderProduct(newValue.CurrentShop, cangkuPackageInfo, prd, prd.Quantity));
                }
                cangkuPackageInfo.PacketOrderProductList = _pop.ToArray();
                cangkuPackageInfo.EstimateFreight = newValue.EstimateFreight;
                cangkuPackageInfo.SendGoodsOperator = SendGoodsOperator.WAREHOUSE_SEND_GOODS;
                //只有订单产品列表不为空的时候才发订单，这样主要为了避免发订单多生成一次毫无产品的订单
                if (cangkuPackageInfo.PacketOrderProductList.Any())
                {
                    OrderPacketInfoList.Add(cangkuPackageInfo);
                }
                // Advances only when this group exists, so an absent group leaves no gap in the
                // sequence numbers.
                packages++;
            }
            // Same construction as the warehouse group, numbered after it if that group was
            // created.
            List<AliOrderProduct> huidongProductList = newValue.OrderProducts.Where(t => t.SendGoodsOperator == SendGoodsOperator.cainiaoInternationalWarehouse).ToList();
            if (huidongProductList != null && huidongProductList.Any())
            {
                OrderPacketInfo huidongPackage = new OrderPacketInfo(newValue);
                huidongPackage.PackageCode = newValue.OrderID + ((byte)newValue.CurrentShop.ShopType).ToString() + (packages + 1).ToString("00");
                huidongPackage.PreferredChannel = newValue.LogisticsServerName;
                List<PacketOrderProduct> _hebao = new List<PacketOrderProduct>();
                foreach (AliOrderProduct prd in huidongProductList)
                {
                    _hebao.Add(new PacketOrderProduct(newValue.CurrentShop, huidongPackage, prd, prd.Quantity));
                }
                huidongPackage.PacketOrderProductList = _hebao.ToArray();
                huidongPackage.EstimateFreight = newValue.EstimateFreight;
                huidongPackage.SendGoodsOperator = SendGoodsOperator.cainiaoInternationalWarehouse;
                //只有订单产品列表不为空的时候才发订单，这样主要为了避免发订单多生成一次毫无产品的订单
                if (huidongPackage.PacketOrderProductList.Any())
                {
                    OrderPacketInfoList.Add(huidongPackage);
                }
                packages++;
            }
            // Products sent by the seller share one package, numbered after whichever earlier
            // groups were created.
            List<AliOrderProduct> originalPurchaseList = newValue.OrderProducts.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS).ToList();
            if (originalPurchaseList != null && originalPurchaseList.Any())
            {
                OrderPacketInfo originalPurchaseInfo = new OrderPacketInfo(newValue);
                originalPurchaseInfo.PackageCode = newValue.OrderID + ((byte)newValue.CurrentShop.ShopType).ToString() + (packages + 1).ToString("00");
                originalPurchaseInfo.PreferredChannel = newValue.LogisticsServerName;
                List<PacketOrderProduct> _huan = new List<PacketOrderProduct>();
                foreach (AliOrderProduct prd in originalPurchaseList)
                {
                    _huan.Add(new PacketOrderProduct(newValue.CurrentShop, originalPurchaseInfo, prd, prd.Quantity));
                }
                originalPurchaseInfo.PacketOrderProductList = _huan?.ToArray();
                originalPurchaseInfo.EstimateFreight = newValue.EstimateFreight;
                originalPurchaseInfo.SendGoodsOperator = SendGoodsOperator.SELLER_SEND_GOODS;
                //只有订单产品列表不为空的时候才发订单，这样主要为了避免发订单多生成一次毫无产品的订单
                if (originalPurchaseInfo.PacketOrderProductList.Any())
                {
                    OrderPacketInfoList.Add(originalPurchaseInfo);
                }
                packages++;
            }
            // Pads with empty seller-send packages until there are as many new packages as the
            // order already had, so each old package has a new one at the same index.
            // newValue.OrderPacketInfoList must not be null here, because its Length is read
            // directly.
            if (OrderPacketInfoList.Count < newValue.OrderPacketInfoList.Length)
            {
                // Example: the order had 3 packages and only the warehouse group was built, so
                // count is 2 and two seller packages with sequences 02 and 03 are added.
                int count = newValue.OrderPacketInfoList.Length - OrderPacketInfoList.Count;
                for (int i = 0; i < count; i++)
                {
                    OrderPacketInfo originalPurchaseInfo = new OrderPacketInfo(newValue);
                    originalPurchaseInfo.PackageCode = newValue.OrderID + ((byte)newValue.CurrentShop.ShopType).ToString() + (packages + 1).ToString("00");
                    originalPurchaseInfo.PreferredChannel = newValue.LogisticsServerName;
                    originalPurchaseInfo.EstimateFreight = newValue.EstimateFreight;
                    originalPurchaseInfo.SendGoodsOperator = SendGoodsOperator.SELLER_SEND_GOODS;
                    OrderPacketInfoList.Add(originalPurchaseInfo);
                    packages++;
                }
            }
            // The per-type counts decide whether carried-over tracking data can be matched by
            // position.
            if (OrderPacketInfoList.Any())
            {
                int outsourceCount = OrderPacketInfoList.Count(n => n.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS);
                int warehouseCount = OrderPacketInfoList.Count(n => n.SendGoodsOperator == SendGoodsOperator.cainiaoInternationalWarehouse);
                int otherCount = OrderPacketInfoList.Count(n => n.SendGoodsOperator == SendGoodsOperator.WAREHOUSE_SEND_GOODS);
                // Tracking data is copied only when every package has the same operator. The
                // padding above ensures the new list is at least as long as the old one, so
                // indexing by the old length stays in range.
                if (OrderPacketInfoList.Count == outsourceCount || OrderPacketInfoList.Count == warehouseCount || OrderPacketInfoList.Count == otherCount)
                {
                    for (int i = 0; i < newValue.OrderPacketInfoList.Length; i++)
                    {
                        // Copies by index, so the old package at position i hands its tracking
                        // number, logistics and receive status to the new package at position i.
                        OrderPacketInfoList[i].TrackingNumber = newValue.OrderPacketInfoList[i].TrackingNumber;
                        OrderPacketInfoList[i].Logistics = newValue.OrderPacketInfoList[i].Logistics;
                        OrderPacketInfoList[i].ReceiveStatus = newValue.OrderPacketInfoList[i].ReceiveStatus;  // 赋值收货状态
                    }
                }
            }
            return OrderPacketInfoList.ToArray();
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 申报价格
        /// </summary>
        /// <param name="newValue"></param>
        private void setDeclarePrice(AliOrder newValue)
        {
            bool hasCustoms = false;
            // The global DeclareSetter wins; its EU way is null when no global setter exists.
            DeclareSetterInfo.DecalreTexedType? texedType = SettingBLL.CreateInstance().DeclareSetter?.DecalreEUWay;
            if (SettingBLL.CreateInstance().DeclareSetter == null)
            {
                // Falls back to the first per-shop setter whose ShopInfos include the order's
                // shop. If none matches, texedType stays null and only the PayAmountSubmitConvrt
                // check below can trigger splitting.
                if (SettingBLL.CreateInstance().DeclareSetters.FirstOrDefault(o => o.ShopInfos.Contains(p => p.Id == newValue.CurrentShop.ShopId)) != null)
                {
                    texedType = SettingBLL.CreateInstance().DeclareSetters.FirstOrDefault(o => o.ShopInfos.Contains(p => p.Id == newValue.CurrentShop.ShopId))?.DecalreEUWay;
                }
            }
            // 根据配置获得设置类型
            if (texedType == DeclareSetterInfo.DecalreTexedType.TaxUntied)  // 免征
            {
                // TaxUntied triggers splitting for any destination country, before the EU country
                // test is reached.
                hasCustoms = true;      // 功能选无关税需要拆分申报价值
            }
            else if (AppContext.EUCountryCode.Contains(s => s == newValue.CountryCode))  // 国家为20国时
            {
                if (texedType == DeclareSetterInfo.DecalreTexedType.SBSEU)  // 平台设置
                {
                    hasCustoms = true;  // 跟随平台申报商品
                }
                else if (texedType == DeclareSetterInfo.DecalreTexedType.FBA)  // 商品设置
                {
                    // Under FBA, one product whose AlreadyTaxed is None is enough to split the
                    // declared value of every product.
                    if (newValue.OrderProducts.Contains(s => s.AlreadyTaxed == AlreadyTaxedType.None || s.AlreadyTaxed == AlreadyTaxedType.None))
                    {
                        // 逐一产品判定                                                                                // 只要1种产品售后无关税 则拆分该类型产品的申报价
                        hasCustoms = true;  // 拆分申报价值
                    }
                }
            }
            // 按20国配置拆价POST
            if (ShopSetting.PayAmountSubmitConvrt(newValue.CountryCode))
            {
                hasCustoms = true;
            }
            if (hasCustoms) // 拆分
            {
                // When no split is chosen, the products' existing DeclaredValue is left untouched.
                setProductDeclareValue(newValue);
            }
        }

        /// <summary>
        /// 设置订单产品信息详细国际物流单申报价格
        /// </summary>
        private static void setProductDeclareValue(AliOrder newValue)
        {
            // 订单实际支付金额
            double PayAmount = newValue.PayAmount;
            // Sum of the listed line totals, used as the weight base when sharing out the amount
            // actually paid.
            double ExtraPrice = newValue.OrderProducts.Sum(o => o.Quantity * o.ProductUnitPrice);
            // 每个订单产品中产品申报价格
            foreach (AliOrderProduct orderProduct in newValue.OrderProducts)
            {
                // Each line's share of PayAmount, divided back to a per-unit value and rounded to
                // 2 places. Example: A is 2×10 and B is 1×30, so ExtraPrice is 50; with PayAmount
                // 40, A gets 20/50×40/2 = 8.00 and B gets 30/50×40/1 = 24.00.
                double declaredValue = Math.Round(orderProduct.ProductUnitPrice * orderProduct.Quantity / ExtraPrice * PayAmount / orderProduct.Quantity, 2);
                // Non-positive shares are set to 0.01 without conversion. Positive ones are
                // converted with the order's CurrencyCode through RateHelper.
                orderProduct.DeclaredValue = declaredValue <= 0 ? 0.01 : RateHelper.Current.GetRateConverPrice(declaredValue, newValue.CurrencyCode);
                // A second floor, because the converted value can itself come back as zero or
                // less.
                if (orderProduct.DeclaredValue <= 0)
                {
                    orderProduct.DeclaredValue = 0.01;
                }
            }
        }

        /// <summary>
        /// 设置子订单的发货方式
        /// </summary>
        /// <param name="package"></param>
        /// <param name="Logistics"></param>
        private void SetPackageLogisticsWay(OrderPacketInfo package, MemberAliLogisticsWay Logistics)
        {
            // A null logistics way leaves the package's current logistics as it is.
            if (Logistics == null)
            {
                return;
            }
            // A replacement happens only if the package has no logistics yet, or both names
            // differ. The service name is compared ignoring case and the display name with case,
            // so a match on either name keeps the current value.
            if (package.Logistics == null || (string.Compare(package.Logistics.ServiceName, Logistics.ServiceName, true) != 0
                 && string.Compare(package.Logistics.DisplayName, Logistics.DisplayName) != 0))
            {
                // Prefers the catalog entry matching both names, then one matching the service
                // name only, and falls back to the passed object itself.
                var lg = LogisticsBLL.EnsureInstance().AllLogisticses.FirstOrDefault(l => l.ServiceName == Logistics.ServiceName && l.DisplayName == Logistics.DisplayName);
                if (lg == null)// 20141014 处理 服务名相同时
                {
                    lg = LogisticsBLL.EnsureInstance().AllLogisticses.FirstOrDefault(l => l.ServiceName == Logistics.ServiceName);
                }

                if (lg == null)
                {
                    package.Logistics = Logistics;
                }
                else
                {
                    package.Logistics = lg;
                }
            }
        }

        /// <summary>
        /// 获得包裹唯一码
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string CreateNewPackageCode(AliOrder value)
        {
            string _main;

            // For a merged order, the base is the largest child order ID; otherwise it is the
            // order's own ID, which must be positive or an exception is thrown.
            if (value.ChildOrders != null && value.ChildOrders.Length > 0)
            {
                _main = value.ChildOrders.Max(o => o.OrderID).ToString();
            }
            else
            {
                if (value.OrderID > 0)
                {
                    _main = value.OrderID.ToString();
                }
                else
                {
                    throw new ArgumentNullException("未合并的订单号必须大于零");
                }
            }

            // The suffix counter starts at 100, so the first generated code ends in 101.
            int packageCode = 100;
            if (value.OrderPacketInfoList != null)
            {
                foreach (OrderPacketInfo pak in value.OrderPacketInfoList)
                {
                    if (packageCode == 100)
                    {
                        // A package whose code is exactly the base lifts the counter to 101; this
                        // check runs only while the counter is still 100.
                        if (pak.PackageCode == _main)
                        {
                            packageCode = 101;
                            continue;
                        }
                    }

                    // Only codes longer than the base that start with it and end in a parseable
                    // integer count; the largest suffix above the current counter wins. Example:
                    // base "500" with codes "500" and "500102" gives 101, then 102, and after the
                    // increment the result is "500103".
                    if (pak.PackageCode.Length > _main.Length)
                    {
                        if (pak.PackageCode.Substring(0, _main.Length) == _main)
                        {
                            if (int.TryParse(pak.PackageCode.Substring(_main.Length), out   int temp))
                            {
                                if (temp > packageCode)
                                {
                                    packageCode = temp;
                                }
                            }
                        }
                    }
                }
            }
            // After the increment the counter is at least 101, so the suffix branch is taken. A
            // suffix above 999 formats with more than three digits.
            packageCode++;
            if (packageCode > 1)
            {
                return _main + packageCode.ToString("000");
            }
            else
                return _main;
        }

        /// <summary>
        /// 设置预警标签
        /// </summary>
        /// <param name="value"></param>
        private void SetExceptionMark(AliOrder value)
        {
            // Each of the three system marks is handled the same way: it is added when its
            // condition holds and removed otherwise. A mark missing from MarkBLL's items skips its
            // block.
            var mark = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == (int)AliOrder.SystemMark.异常预警);
            if (mark != null)
            {
                // Marks is passed by ref and written back only when TryAddMark or TryCancelMark
                // returns true, so an unchanged collection is never reassigned.
                var marks = value.Marks;
                // The 异常预警 mark follows the FUND_PROCESSING order state.
                if (value.OrderState == AliOrderState.FUND_PROCESSING)//资金处理中
                {
                    if (MarkCollection.TryAddMark(ref marks, mark))
                    {
                        value.Marks = marks;
                    }
                }
                else
                {
                    if (MarkCollection.TryCancelMark(ref marks, mark))
                    {
                        value.Marks = marks;
                    }
                }
            }
            var mark1 = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == (int)AliOrder.SystemMark.争议中);
            if (mark1 != null)
            {
                // Read again so that this block starts from any change written by the block above.
                var marks = value.Marks;
                // The 争议中 mark follows InIssue.
                if (value.InIssue)
                {
                    if (MarkCollection.TryAddMark(ref marks, mark1))
                    {
                        value.Marks = marks;
                    }
                }
                else
                {
                    if (MarkCollection.TryCancelMark(ref marks, mark1))
                    {
                        value.Marks = marks;
                    }
                }
            }
            var mark2 = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == (int)AliOrder.SystemMark.冻结中);
            if (mark2 != null)
            {
                var marks = value.Marks;
                // The 冻结中 mark follows FrozenStatus being IN_FROZEN.
                if (value.FrozenStatus == FrozenStatus.IN_FROZEN)
                {
                    if (MarkCollection.TryAddMark(ref marks, mark2))
                    {
                        value.Marks = marks;
                    }
                }
                else
                {
                    if (MarkCollection.TryCancelMark(ref marks, mark2))
                    {
                        value.Marks = marks;
                    }
                }
            }
        }
        #endregion

        #region 创建 子订单
        /// <summary>
        /// 创建 包裹订单商品列表
        /// </summary>
        /// <param name="orderProductList"></param>
        /// <returns></returns>
        private PacketOrderProduct[] CreatePackageProductList(OnlineShop CurrentShop, OrderPacketInfo package, AliOrderProduct[] orderProductList)
        {
            List<PacketOrderProduct> items = new List<PacketOrderProduct>();
            foreach (AliOrderProduct prd in orderProductList)
            {
                // IsFilterWarehouse defaults to false when the shop has no Setting. When Setting
                // exists, it must be an AliShopSetting or the cast throws.
                bool _IsFilterWarehouse = false;
                if (CurrentShop.Setting != null)
                {
                    _IsFilterWarehouse = ((AliShopSetting)CurrentShop.Setting).IsFilterWarehouse;
                }
                //是否要跳过仓库直发的商品
                if (prd.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || prd.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || !_IsFilterWarehouse)
                {
                    PacketOrderProduct _orderProduct = new PacketOrderProduct(CurrentShop, package, prd, prd.Quantity);
                    items.Add(_orderProduct);
                }
            }
            return items.ToArray();
        }

        /// <summary>
        /// 生成订单的物流包裹
        /// </summary>
        /// <param name="newValue"></param>
        /// <returns></returns>
        private OrderPacketInfo[] CreatePackageList(AliOrder newValue)
        {
            // 创建订单的默认物流包裹
            int packages = 0;
            List<OrderPacketInfo> OrderPacketInfoList = new List<OrderPacketInfo>();
            List<PacketOrderProduct> cangkuPacketOrderProductList = new List<PacketOrderProduct>();
            // Every product not sent by the seller gets its own package with only that product.
            // All seller-send products are collected for one shared package appended last.
            foreach (AliOrderProduct p in newValue.OrderProducts)
            {
                if (p.SendGoodsOperator != SendGoodsOperator.SELLER_SEND_GOODS && p.SendGoodsOperator != SendGoodsOperator.SELLER_SEND_GOODS)
                {
                    OrderPacketInfo pakage = new OrderPacketInfo(newValue);
                    // The first package uses the bare order ID; later ones append the shop type
                    // byte and the sequence. Example: order 777, shop type byte 2, products W and
                    // C (not seller) plus two seller products give "777", "777202", then "777203".
                    pakage.PackageCode = (packages == 0 ? newValue.OrderID.ToString() : newValue.OrderID + ((byte)newValue.CurrentShop.ShopType).ToString() + (packages + 1).ToString("00"));
                    pakage.PreferredChannel = newValue.LogisticsServerName;
                    pakage.PacketOrderProductList = new PacketOrderProduct[] { new PacketOrderProduct(newValue.CurrentShop, pakage, p, p.Quantity) };
                    pakage.EstimateFreight = newValue.EstimateFreight;
                    pakage.SendGoodsOperator = p.SendGoodsOperator;
                    OrderPacketInfoList.Add(pakage);
                    packages++;
                }
                else
                {
                    OrderPacketInfo packgeProduct = new OrderPacketInfo(newValue);
                    cangkuPacketOrderProductList.Add(new PacketOrderProduct(newValue.CurrentShop, packgeProduct, p, p.Quantity));
                }
            }
            if (cangkuPacketOrderProductList.Any())
            {
                OrderPacketInfo pakage = new OrderPacketInfo(newValue);
                // Gets the bare order ID only when no other package was created, that is, when
                // every product is sent by the seller.
                pakage.PackageCode = packages == 0 ? newValue.OrderID.ToString() : newValue.OrderID + ((byte)newValue.CurrentShop.ShopType).ToString() + (packages + 1).ToString("00");
                pakage.PacketOrderProductList = cangkuPacketOrderProductList?.ToArray();
                pakage.PreferredChannel = newValue.LogisticsServerName;
                pakage.EstimateFreight = newValue.EstimateFreight;
                pakage.SendGoodsOperator = SendGoodsOperator.SELLER_SEND_GOODS;
                OrderPacketInfoList.Add(pakage);
            }
            return OrderPacketInfoList?.ToArray();
        }
        #endregion

        #region 方法实现
        /// <summary>
        /// 获取订单本地状态
        /// </summary>
        private AliOrderLocalState GetLocalStatus(AliOrderState onlineStatus)
        {
            // Checked before the switch. When the current app shop's setting has
            // IncludeRiskControlForWaitSend, WAIT_SELLER_SEND_GOODS maps to None instead of
            // WaitSend. The setting is read from AppContext.CurrentShop, not from the order's own
            // shop.
            if (onlineStatus == AliOrderState.WAIT_SELLER_SEND_GOODS && ((AliShopSetting)AppContext.CurrentShop.Setting).IncludeRiskControlForWaitSend)
            {
                return AliOrderLocalState.None;
            }
            // PLACE_ORDER_SUCCESS, WAIT_SELLER_SEND_GOODS and FUND_PROCESSING count as waiting to
            // send. FINISH and IN_CANCEL count as finished. All other states map to None.
            switch (onlineStatus)
            {
                case AliOrderState.PLACE_ORDER_SUCCESS:
                case AliOrderState.WAIT_SELLER_SEND_GOODS:
                case AliOrderState.FUND_PROCESSING:
                    return AliOrderLocalState.WaitSend;
                case AliOrderState.WAIT_BUYER_ACCEPT_GOODS:
                case AliOrderState.RISK_CONTROL:
                    return AliOrderLocalState.None;
                case AliOrderState.FINISH:
                case AliOrderState.IN_CANCEL:
                    return AliOrderLocalState.Finish;
                default:
                    return AliOrderLocalState.None;
            }
        }
        /// <summary>
        /// 根据包裹单号查找订单
        /// </summary>
        /// <param name="packageCode"></param>
        /// <returns></returns>
        public OrderPacketInfo FindPacketByPackageCode(string trackingNumber, AliOrderLocalState? localStatus)
        {
            // Calls from other threads block while the same method runs again through the
            // Dispatcher, so Datas is only walked on the UI thread.
            if (!Application.Current.IsUIThread())
            {
                return (OrderPacketInfo)Application.Current.Dispatcher.Invoke(new Func<string, AliOrderLocalState?, OrderPacketInfo>(FindPacketByPackageCode), new object[] { trackingNumber, localStatus });
            }
            if (Datas != null)
            {
                foreach (AliOrder order in Datas)
                {
                    if (order != null)
                    {
                        // A null localStatus searches all orders. Otherwise an order whose state
                        // differs is skipped, unless the filter is SendOff and the order carries a
                        // mark with SeqId 7.
                        if (localStatus != null)
                        {
                            if (localStatus != order.LocalState)
                            {
                                if (localStatus != AliOrderLocalState.SendOff || order.Marks == null || !order.Marks.Contains(m => m.SeqId == 7))
                                {
                                    continue;
                                }
                            }
                        }
                        if (order.OrderPacketInfoList != null)
                        {
                            foreach (OrderPacketInfo pak in order.OrderPacketInfoList)
                            {
                                // The trackingNumber argument is matched against PackageCode,
                                // ignoring case. The first match across orders is returned, and
                                // null is returned when nothing matches.
                                if (pak != null && string.Compare(pak.PackageCode, trackingNumber, true) == 0)
                                {
                                    return pak;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
