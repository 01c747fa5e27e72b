/*
 * Order-processing logic for Ali shop orders. It sets and clears system marks from an order's
 * online state, builds package lists and package codes, and maps online states to local states. It
 * loads online remarks, exports orders, packages, products or track data through Excel templates,
 * and downloads or syncs orders one at a time. Most steps read shop options from
 * CurrentShop.Setting cast to AliShopSetting, so that cast must hold for the current shop. The
 * exports only run when IsLicense is true, and they first block until all product images have
 * downloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.DAL;
using System.Threading;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Entity;
using JSON.GTA.Ali.API;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Caching;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Security;
using JSON.Libraries.ExcelTemplate;
using JSON.Trackers;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单(父单或普通单)的处理类
    /// </summary>
    public partial class Order : BaseBll
    {
        /// <summary>
        /// 添加或取消异常订单 + 待一单多件
        /// </summary>
        /// <param name="value"></param>
        void SetExceptionMark(AliOrder value)
        {
            // Each of the three blocks looks up one system mark by SeqId and does nothing if that
            // mark is not configured. It copies Marks, tries to add or cancel the mark, and writes
            // Marks back only when the try call returns true. A later block reads the Marks the
            // earlier one wrote, so all three results build up on the order.
            var abnormal = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == (int)AliOrder.SystemMark.异常预警);
            if (abnormal != null)
            {
                var marks = value.Marks;
                // Only FUND_PROCESSING adds the 异常预警 mark; every other online state cancels it.
                if (value.OrderState == AliOrderState.FUND_PROCESSING)
                {
                    if (MarkCollection.TryAddMark(ref marks, abnormal))
                    {
                        value.Marks = marks;
                    }
                }
                else
                {
                    if (MarkCollection.TryCancelMark(ref marks, abnormal))
                    {
                        value.Marks = marks;
                    }
                }
            }


            // The variable toBeManyPiece holds the 争议中 mark, and InIssue alone decides whether it
            // is added or cancelled.
            var toBeManyPiece = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == (int)AliOrder.SystemMark.争议中);
            if (toBeManyPiece != null)
            {
                var marks = value.Marks;
                if (value.InIssue)
                {
                    if (MarkCollection.TryAddMark(ref marks, toBeManyPiece))
                    {
                        value.Marks = marks;
                    }
                }
                else
                {
                    if (MarkCollection.TryCancelMark(ref marks, toBeManyPiece))
                    {
                        value.Marks = marks;
                    }
                }
            }

            var frozenStatus = MarkBLL.Instance.Items.FirstOrDefault(i => i.SeqId == (int)AliOrder.SystemMark.冻结中);
            if (frozenStatus != null)
            {
                var marks = value.Marks;
                // Only NO_FROZEN cancels the 冻结中 mark; any other FrozenStatus value adds it.
                if (value.FrozenStatus == FrozenStatus.NO_FROZEN)
                {
                    if (MarkCollection.TryCancelMark(ref marks, frozenStatus))
                    {
                        value.Marks = marks;
                    }
                }
                else
                {
                    if (MarkCollection.TryAddMark(ref marks, frozenStatus))
                    {
                        value.Marks = marks;
                    }
                }
            }
        }

        /// <summary>
        /// The base code is the largest child OrderID for a merged order, otherwise the order's own
        /// OrderID. An unmerged order with OrderID of zero or less throws. The result is the base
        /// code plus a three-digit serial one above the highest serial already used. For example,
        /// base 123 with packages "123" and "123105" gives 106 and "123106"; with no packages it
        /// gives "123101".
        /// </summary>
        string CreateNewPackageCode(AliOrder value)
        {
            string baseCode;
            if (value.ChildOrders != null && value.ChildOrders.Length > 0)
            {
                baseCode = value.ChildOrders.Max(o => o.OrderID).ToString();
            }
            else if (value.OrderID > 0)
            {
                baseCode = value.OrderID.ToString();
            }
            else
            {
                throw new ArgumentNullException("未合并的订单号必须大于零");
            }

            // Serials start counting from 100, so the first new code gets 101.
            int maxSerialNumber = 100; //前台的最大号数字
            if (value.OrderPacketInfoList != null)
            {
                int tempSerialNumber;
                foreach (var item in value.OrderPacketInfoList)
                {
                    // A package whose code equals the base code exactly counts as serial 101, but
                    // only while nothing higher has been found yet. A bare-code package met after
                    // a higher serial is ignored.
                    if (maxSerialNumber == 100 && item.PackageCode == baseCode)
                    {//这种情况出现在手动拆单时没有改变包裹号的时候
                        maxSerialNumber = 101;
                    }
                    else if (item.PackageCode.Length > baseCode.Length &&
                        item.PackageCode.Substring(0, baseCode.Length) == baseCode &&
                        int.TryParse(item.PackageCode.Substring(baseCode.Length), out tempSerialNumber) &&
                        tempSerialNumber > maxSerialNumber)
                    {
                        maxSerialNumber = tempSerialNumber;
                    }
                }

            }
            maxSerialNumber++;
            if (maxSerialNumber > 1)
            {
                // The "000" format pads to at least three digits. A serial of 1000 or more still
                // appears in full, e.g. "1231000".
                return baseCode + maxSerialNumber.ToString("000");
            }
            return baseCode;

        }

        void SetPackageLogisticsWay(OrderPacketInfo package, MemberAliLogisticsWay Logistics)
        {
            if (Logistics == null) return;
            // && binds tighter than ||, so the way is replaced when there is no current logistics,
            // or when both names differ. The service name is compared ignoring case, the display
            // name case-sensitively.
            if (package.Logistics == null ||
                string.Compare(package.Logistics.ServiceName, Logistics.ServiceName, true) != 0
                && string.Compare(package.Logistics.DisplayName, Logistics.DisplayName) != 0)
            {//当履约物流为空，或者指定的物流与当前的物流的服务名称和显示名称都不同
                // An exact match on both names is preferred, with service name alone as the
                // fallback. If neither matches, package.Logistics becomes null.
                MemberAliLogisticsWay wayTemp = LogisticsBLL.EnsureInstance().AllLogisticses.FirstOrDefault(l => l.ServiceName == Logistics.ServiceName && l.DisplayName == Logistics.DisplayName);
                if (wayTemp == null)
                {
                    wayTemp = LogisticsBLL.EnsureInstance().AllLogisticses.FirstOrDefault(l => l.ServiceName == Logistics.ServiceName);
                }
                package.Logistics = wayTemp;
            }
        }

        PacketOrderProduct[] CreatePackageProductList(OrderPacketInfo package, AliOrderProduct[] orderProductList)
        {
            List<PacketOrderProduct> result = new List<PacketOrderProduct>();

            // When IsFilterWarehouse is on, only seller-sent items go into the package. When it is
            // off, every item does. Each included item carries its full Quantity.
            foreach (AliOrderProduct item in orderProductList)
            {
                bool isFilterWarehouse = ((AliShopSetting)CurrentShop.Setting).IsFilterWarehouse;
                if (item.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || !isFilterWarehouse)
                {
                    PacketOrderProduct packetOrderProduct = new PacketOrderProduct(CurrentShop, package, item, item.Quantity);
                    result.Add(packetOrderProduct);
                }
            }

            return result.ToArray();

        }

        /// <summary>
        /// Items whose sender is neither warehouse nor seller each get a package of their own. All
        /// warehouse-sent and seller-sent items share one final package marked SELLER_SEND_GOODS.
        /// </summary>
        OrderPacketInfo[] CreatePackageList(AliOrder newValue)
        {
            //拆分包裹
            int i = 0;
            List<OrderPacketInfo> packageList = new List<OrderPacketInfo>();
            List<PacketOrderProduct> alsoPackage = new List<PacketOrderProduct>();
            foreach (var item in newValue.OrderProducts)
            {
                if (item.SendGoodsOperator != SendGoodsOperator.WAREHOUSE_SEND_GOODS && item.SendGoodsOperator != SendGoodsOperator.SELLER_SEND_GOODS)
                {
                    OrderPacketInfo package = new OrderPacketInfo(newValue);
                    package.PackageCode = i == 0 ? newValue.OrderID.ToString() : newValue.OrderID + ((byte)CurrentShop.ShopType).ToString() + (i + 1).ToString("00");
                    // 这里我们不考虑多子单合并的情况，所以 newValue.OrderID 就是唯一的原始淘宝订单号
                    package.PreferredChannel = newValue.LogisticsServerName;
                    package.PacketOrderProductList = new PacketOrderProduct[] { new PacketOrderProduct(CurrentShop, package, item, item.Quantity) };
                    package.EstimateFreight = newValue.EstimateFreight;
                    package.SendGoodsOperator = item.SendGoodsOperator;
                    packageList.Add(package);
                    i++;
                    continue;
                }
                else
                {
                    OrderPacketInfo package = new OrderPacketInfo(newValue);
                    alsoPackage.Add(new PacketOrderProduct(CurrentShop, package, item, item.Quantity));
                }
            }

            if (alsoPackage.Any())
            {
                OrderPacketInfo package = new OrderPacketInfo(newValue);
                package.PackageCode = (i != 0) ? newValue.OrderID + ((byte)CurrentShop.ShopType).ToString() + (i + 1).ToString("00") : newValue.OrderID.ToString(); // 这里我们不考虑多子单合并的情况，所以 newValue.OrderID 就是唯一的原始淘宝订单号;
                package.PacketOrderProductList = (alsoPackage != null) ? alsoPackage.ToArray() : null;
                package.PreferredChannel = newValue.LogisticsServerName;
                package.EstimateFreight = newValue.EstimateFreight;
                package.SendGoodsOperator = SendGoodsOperator.SELLER_SEND_GOODS;
                packageList.Add(package);
            }

            return (packageList != null) ? packageList.ToArray() : null;
        }

        AliOrderLocalState GetLocalStatus(AliOrderState onlineStatus)
        {
            // With IncludeRiskControlForWaitSend on, WAIT_SELLER_SEND_GOODS maps to None here
            // instead of WaitSend as in the switch below.
            if (onlineStatus == AliOrderState.WAIT_SELLER_SEND_GOODS && ((AliShopSetting)CurrentShop.Setting).IncludeRiskControlForWaitSend)
            {
                return AliOrderLocalState.None;
            }
            // Unknown or unlisted states fall to default and map to None, the same as shipped or
            // risk-controlled orders.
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
                case AliOrderState.IN_CANCEL://淘宝将非支付的订单关闭，同时交易关闭
                    return AliOrderLocalState.Finish;
                default:
                    return AliOrderLocalState.None;
            }
        }

        /// <summary>
        /// 是否订单加载完毕
        /// </summary>
        public bool IsLoadingData
        {
            get
            {
                return isLoadingData;
            }
            set
            {
                // PropertyChanged fires only on a real change, so setting the same value twice
                // raises it once.
                if (isLoadingData != value)
                {
                    isLoadingData = value;
                    this.OnPropertyChanged("IsLoadingData");
                }
            }
        }

        /// <summary>
        /// 订单提醒显示
        /// </summary>
        public bool OrderRemindVisibility
        {
            get
            {
                return _orderRemindVisibility;
            }
            set
            {
                // Same change check as IsLoadingData: repeated equal values do not notify.
                if (_orderRemindVisibility != value)
                {
                    _orderRemindVisibility = value;
                    this.OnPropertyChanged("OrderRemindVisibility");
                }
            }
        }

        /// <summary>
        /// 在线订单加载完后触发的事件
        /// </summary>
        public event EventHandler LoadedOrders;
        private void OnLoadedOrders()
        {
            // With no subscribers the event is null and nothing is raised.
            if (LoadedOrders!= null)
            {
                LoadedOrders(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 是否拥有插件权限
        /// </summary>
        public bool IsLicense => VerifyHelper.VerifyAli(Modules.AliOrder, false, true);

        /// <summary>
        /// 从接口加载最新的线上留言, 该方法只是获取留言并赋值到原单, 由外部自行决定是否调用 UpdateLocalRemark 以存储到本地
        /// </summary>
        /// <param name="order"></param>
        public void QueryOrderRemark(AliOrder order)
        {
            // An unmerged order fetches and stores its own remark. A merged parent leaves its own
            // Memo untouched and fetches and stores one for each child. The remark is saved
            // through SaveOrderRemark right away, apart from UpdateLocalRemark.
            if (order.MergeFlag == false)
            {
                order.Memo = OrderRemarkApi.Current.QueryOrderRemark(order.CurrentShop, order.OrderID);
                _orderDAL.SaveOrderRemark(order.CurrentShop, order.OrderID, order.Memo);
            }
            else
            {
                foreach (var childOrder in order.ChildOrders)
                {
                    childOrder.Memo = OrderRemarkApi.Current.QueryOrderRemark(childOrder.CurrentShop, childOrder.OrderID);
                    _orderDAL.SaveOrderRemark(childOrder.CurrentShop, childOrder.OrderID, childOrder.Memo);
                }
            }
        }
        /// <summary>
        /// 导出Excel
        /// </summary>
        /// <param name="templateInfo">Excel 模板</param>
        /// <param name="destFile">目标文件的绝对路径</param>
        public void Export(TemplateInfo templateInfo, string destFile, IEnumerable<AliOrder> orders)
        {
            // When IsLicense is false the method returns without writing any file. DataType is
            // matched ignoring case, and any value not listed falls to the final branch.
            if (IsLicense)
            {
                // DownloadImages blocks until every product image of every order reports
                // completion before any export begins.
                DownloadImages(orders);
                if (String.Compare(templateInfo.Setting.DataType, "Packet", true) == 0)
                {
                    List<OrderPacketInfo> packages = new List<OrderPacketInfo>();
                    foreach (AliOrder order in orders)
                        packages.AddRange(order.OrderPacketInfoList);

                    ExcelTemplates.Export<OrderPacketInfo>(destFile, templateInfo, packages, GetNamespaces());
                }
                else if (String.Compare(templateInfo.Setting.DataType, "PacketWithLP", true) == 0)
                {
                    List<OrderPacketInfo> packages = new List<OrderPacketInfo>();
                    OnlineDeliveryBLL bLL = new OnlineDeliveryBLL();
                    foreach (AliOrder order in orders)
                        packages.AddRange(order.OrderPacketInfoList);
                    foreach (OrderPacketInfo item in packages)
                    {
                        // Each package is looked up by PackageID, and when a delivery record
                        // exists its ChannelCode and LPNumber are written onto that package
                        // object. Packages without a record keep their existing values.
                        AliOnlineDelivery d = bLL.Read(this.CurrentShop, item.PackageID);
                        if (d != null)
                        {
                            item.ChannelCode = d.ChannelCode;
                            item.LPNumber = d.LPNumber;
                        }
                    }
                    ExcelTemplates.Export<OrderPacketInfo>(destFile, templateInfo, packages, GetNamespaces());
                }
                else if (String.Compare(templateInfo.Setting.DataType, "Product", true) == 0)
                {
                    List<AliOrderProduct> products = new List<AliOrderProduct>();
                    foreach (AliOrder order in orders)
                    {
                        if (order.OrderProducts != null && order.OrderProducts.Any())
                        {
                            foreach (AliOrderProduct product in order.OrderProducts)
                            {
                                // A new AliOrderProduct is built for each row with the order as
                                // its parent, copying the product's fields. The export rows are
                                // therefore separate objects from the order's own products.
                                products.Add(new AliOrderProduct(CurrentShop, order, product.ProductUnitPrice, product.TotalAmount, product.Quantity, product.ProductImageUrl, false) { ProductName = product.ProductName, CategoryId = product.CategoryId, ChildId = product.ChildId, CountOfOrders = product.CountOfOrders, CHDeclareName = product.CHDeclareName, CustomsCode = product.CustomsCode, DeliveryTime = product.DeliveryTime, ENDeclareName = product.ENDeclareName, EscrowFeeRate = product.EscrowFeeRate, FreightCommitDay = product.FreightCommitDay, ID = product.ID, InventoryName = product.InventoryName, InventoryPositions = product.InventoryPositions, InventoryProperties = product.InventoryProperties, InventoryRemark = product.InventoryRemark, IsBattery = product.IsBattery, IsLiquid = product.IsLiquid, IsPureBattery = product.IsPureBattery, IssueStatus = product.IssueStatus, Logistics = product.Logistics, LotNum = product.LotNum, PackageHeight = product.PackageHeight, PackageLength = product.PackageLength, PackageWidth = product.PackageWidth, PeoductProperty = product.PeoductProperty, ProductFrontDetailsUrl = product.ProductFrontDetailsUrl, ProductID = product.ProductID, ProductImageUrl = product.ProductImageUrl, ProductRelativeImagePath = product.ProductRelativeImagePath, DeclaredValue = product.DeclaredValue, DeclaredWeight = product.DeclaredWeight, ProductSnapUrl = product.ProductSnapUrl, ProductUnit = product.ProductUnit, ProductUnitPrice = product.ProductUnitPrice, Quantity = product.Quantity, Remark = product.Remark, SellerOperator = product.SellerOperator, SendGoodsOperator = product.SendGoodsOperator, SKU = product.SKU, StoreCode = product.StoreCode, UnitCost = product.UnitCost, UnitWeight = product.UnitWeight });
                            }
                        }
                    }

                    ExcelTemplates.Export<AliOrderProduct>(destFile, templateInfo, products, GetNamespaces());
                }

                else if (String.Compare(templateInfo.Setting.DataType, "ProductCount", true) == 0)
                {
                    List<AliOrderProduct> products = new List<AliOrderProduct>();
                    foreach (AliOrder order in orders)
                    {
                        foreach (var item in order.OrderProducts)
                        {
                            // Products are grouped by StoreCode, and one with an empty StoreCode
                            // never matches, so it always gets its own row. For example, two items
                            // with StoreCode "A" and quantities 2 and 3 give one row with
                            // CountOfOrders 5.
                            var sameCode = products.FirstOrDefault(p => p.StoreCode == item.StoreCode && !String.IsNullOrEmpty(item.StoreCode));
                            if (sameCode == null)
                            {
                                // The order's own product object is added and its CountOfOrders is
                                // overwritten, so this branch changes the products held by the
                                // orders.
                                item.CountOfOrders = item.Quantity;
                                products.Add(item);
                            }
                            else
                            {
                                sameCode.CountOfOrders = sameCode.CountOfOrders + item.Quantity;
                            }
                        }
                    }

                    ExcelTemplates.Export<AliOrderProduct>(destFile, templateInfo, products, GetNamespaces());
                }
                else if (String.Compare(templateInfo.Setting.DataType, "OrderList", true) == 0)
                {
                    var list = new List<AliOrder>();
                    //加入 优先选择的物流名
                    foreach (var item in orders)
                    {
                        // PreferredChannel is split on '、' and each non-blank ID is looked up in
                        // OnlineLogistics. Each hit overwrites PreferredChannelName, so the last
                        // non-blank ID decides the name.
                        var nameAry = item.PreferredChannel.ToString().Split('、');
                        foreach (var name in nameAry)
                        {
                            if (!string.IsNullOrWhiteSpace(name))
                            {
                                item.PreferredChannelName = BasicDataBLL.OnlineLogistics.FirstOrDefault(l => l.LogisticsServiceId == name).ToString();
                            }
                        }
                        list.Add(item);
                    }
                    ExcelTemplates.Export<AliOrder>(destFile, templateInfo, list, GetNamespaces());
                }
                else
                {
                    // Unmerged orders export as they are, while a merged order is replaced by its
                    // child orders, so a parent never appears as a row.
                    List<AliOrder> parent = new List<AliOrder>();
                    foreach (AliOrder order in orders)
                    {
                        if (order.MergeFlag == false)
                        {
                            parent.Add(order);
                        }
                        else
                        {
                            parent.AddRange(order.ChildOrders);
                        }
                    }

                    ExcelTemplates.Export<AliOrder>(destFile, templateInfo, parent, GetNamespaces());
                }
            }
        }
        public void ExportTrackData(TemplateInfo templateInfo, string destFile, IEnumerable<TrackData> trackData)
        {
            // Nothing is written unless the licence check passes and the template's DataType is
            // "TrackData", ignoring case.
            if (IsLicense && string.Compare(templateInfo.Setting.DataType, "TrackData", true) == 0)
            {
                ExcelTemplates.Export<TrackData>(destFile, templateInfo, trackData, GetNamespaces());
            }
        }
        public void ExportMsTrackData(TemplateInfo templateInfo, string destFile, IEnumerable<MsTrackData> trackData)
        {
            // Same gate as ExportTrackData, but for templates whose DataType is "MsTrackData".
            if (IsLicense && string.Compare(templateInfo.Setting.DataType, "MsTrackData", true) == 0)
            {
                ExcelTemplates.Export<MsTrackData>(destFile, templateInfo, trackData, GetNamespaces());
            }
        }

        /// <summary>
        /// A download is started for every product of every order, then the thread polls every 300
        /// ms while any item is not completed. There is no timeout, so the caller waits for as long
        /// as any download stays incomplete.
        /// </summary>
        void DownloadImages(IEnumerable<AliOrder> orders)
        {
            List<ImageDownloadItem> items = new List<ImageDownloadItem>();
            //创建下载线程
            foreach (AliOrder order in orders)
            {
                foreach (AliOrderProduct p in order.OrderProducts)
                {
                    ImageDownloadItem item = new ImageDownloadItem(p.ProductAbsoluteImagePath, null);
                    items.Add(item);
                    item.Start(null);
                }
            }
            //等待所有下载完成
            while (items.Contains(item => !item.IsDownloadCompleted))
            {
                Thread.Sleep(300);
            }
        }

        #region Import From Excel
        /// <summary>
        /// 获取数据所需的字段的信息
        /// </summary>
        /// <returns></returns>
        public IList<FieldMappingInfo<OrderPacketInfo>> GetFields()
        {
            // Only the package-code field is offered for import mapping.
            var fields = new List<FieldMappingInfo<OrderPacketInfo>>();

            fields.Add(new Entity.OrderFields.PackageCodeFieldMapping());

            return fields;
        }

        /// <summary>
        /// 导入数据
        /// </summary>
        /// <param name="fieldMapping"></param>
        /// <returns></returns>
        public bool Import(IList<OrderPacketInfo> fieldMapping)
        {
            return true;
        }

        IList<string> GetNamespaces()
        {
            // A new list is built on each call and passed to every ExcelTemplates.Export call in
            // this class.
            var namespaces = new List<string>();
            namespaces.Add("JSON.GTA.Ali.Entity");
            namespaces.Add("JSON.GTA.Ali.BLL");
            namespaces.Add("JSON.GTA.BLL");
            namespaces.Add("JSON.GTA.Entity");
            namespaces.Add("JSON.GTA.Security");
            namespaces.Add("JSON.GTA");
            namespaces.Add("JSON.Libraries.ExcelTemplate");
            namespaces.Add("System.Text");
            return namespaces;
        }
        #endregion

        /// <summary>
        /// 更新本地留言(淘宝留言)
        /// </summary>
        /// <param name="order"></param>
        /// <param name="value"></param>
        public void UpdateLocalRemark(AliOrder order, string value)
        {
            // Writes the remark for the current shop through the data layer; the order object's
            // Memo is not changed here.
            _orderDAL.UpdateLocalRemark(CurrentShop, order, value);
        }

        /// <summary>
        /// 修改指定了重量的订单的商品重量
        /// </summary>
        /// <param name="orderProduct"></param>
        public void UpdateProductWeight(AliOrderProduct orderProduct,double weight)
        {
            // The weight is passed straight to the data layer for the current shop; the product
            // object's weight fields are not changed here.
            _orderDAL.UpdateOrderProductWeight(CurrentShop,orderProduct,weight);
        }

        /// <summary>
        /// 更新批量编辑时的错误提示
        /// </summary>
        /// <param name="orderPacketInfo"></param>
        /// <returns></returns>
        bool UpdateOrderPacketErrorMessage(OrderPacketInfo orderPacketInfo)
        {
            // Returns the data layer's result for saving the package's error message under the
            // current shop.
            return _orderDAL.UpdateOrderPacketErrorMessage(CurrentShop, orderPacketInfo);
        }

        /// <summary>
        /// 下载选中的订单(含订单更新与包裹拆分)
        /// </summary>
        /// <param name="datas"></param>
        public AliOrder[] DownloadSelect(AliOrder[] datas)
        {
            // Each array slot is replaced in place by the result of GetOnlineOrder, and the same
            // array is returned. Progress is reported with a 1-based index, e.g. "1/3", "2/3",
            // "3/3" for three orders.
            for (int i = 0; i < datas.Length; i++)
            {
                OnProgressMessage(string.Format(Lang.DownloadOrderProgress, i + 1, datas.Length));
                datas[i] = GetOnlineOrder(datas[i]);
            }

            return datas;
        }

        /// <summary>
        ///  同步订单
        /// </summary>
        /// <param name="order"></param>
        /// <param name="orders">需要同步的订单</param>
        /// <returns></returns>
        AliOrder UpdateSingleOrder(AliOrder order, List<AliOrder> orders)
        {
            IEnumerable<long> ids;
            AliOrder onlineOrder;
            AliOrder newOrder;
            // For a merged order, each distinct child OrderID must be present in orders, or
            // NotGetTheOrderException is thrown. Each match is synced, the sync results are
            // discarded, and the parent object itself is returned.
            if (order.MergeFlag)
            {
                ids = order.ChildOrders.Select(o => o.OrderID).Distinct().ToArray();

                foreach (var orderId in ids)
                {
                    // Child IDs of zero or less are skipped without a lookup.
                    if (orderId > 0)
                    {
                        onlineOrder = orders.FirstOrDefault(s => s.OrderID == orderId);
                        if (onlineOrder == default(AliOrder))
                        {
                            throw new NotGetTheOrderException(orderId);
                        }
                        else
                        {
                            EnsureLocalForSync(onlineOrder, false);
                        }
                    }
                }
                // The zip, name and address marks run on the merged parent, in that order, each
                // only when its shop option is on.
                if (((AliShopSetting)order.CurrentShop.Setting).IsZipAbnormalMark)
                {
                    MarkZipError(order);
                }
                if (((AliShopSetting)order.CurrentShop.Setting).IsAbnormalNameMark)
                {
                    //收货人名字比较
                    AbnormalAddressTag(order);
                }
                if (((AliShopSetting)order.CurrentShop.Setting).IsAddressMark)
                {
                    //收货地址比较
                    AutoAddressMark(order);
                }
                return order; //返回的是父订单
            }


            // An unmerged order must have a match by OrderID in orders, or NotGetTheOrderException
            // is thrown before anything is synced.
            onlineOrder = orders.FirstOrDefault(s => s.OrderID == order.OrderID);
            if (onlineOrder == default(AliOrder))
            {
                throw new NotGetTheOrderException(order.OrderID);
            }
            // The synced result is what gets returned, but the mark steps below run on the order
            // that was passed in, not on newOrder.
            newOrder = EnsureLocalForSync(onlineOrder, false);

            if (((AliShopSetting)order.CurrentShop.Setting).IsZipAbnormalMark)
            {
                MarkZipError(order);//为每个订单设置邮编错误的标签提醒
            }
            if (((AliShopSetting)order.CurrentShop.Setting).IsAbnormalNameMark)
            {
                AbnormalAddressTag(order);//为每个订单设置证件姓名错误标签提醒
            }
            if (((AliShopSetting)order.CurrentShop.Setting).IsAddressMark)
            {
                AutoAddressMark(order);//为每个订单设置地址库补登提醒
            }
            return newOrder;
        }
    }
}
