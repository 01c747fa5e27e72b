/*
 * Fetches single orders from memory, the local store or the online order API, and applies
 * automatic marks such as merge candidates, missing house numbers, Russian contact names and
 * received status by adding or removing marks from MarkBLL on the in-memory Items. Mark lookups
 * find the mark by SeqId against an EnumMark value. Saved pickup, sender and refund address
 * choices are read from a per-shop JSON file and matched by AddressId against a
 * WarehouseAddressInfo. Remarks are pulled online in batches of 100 or saved per order, and
 * product images are checked through the image cache or a direct download. A nested holder keeps
 * the shared state of one order download run and starts five worker tasks that share one
 * cancellation source.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.BLL;
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Caching;
using System.Threading;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单BLL
    /// </summary>
    public partial class Order : BaseBll
    {
        #region 一系列的“获取”订单

        /// <summary>
        /// 在线获取订单（获取订单后，会刷新本地对应的）
        /// </summary>
        /// <param name="orderId">需要获取的订单ID</param>
        /// <param name="isMemory"> </param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "JSON.GTA.Ali.API.OrderApi.GetOrders(JSON.GTA.Entity.OnlineShop,System.Nullable`1<System.Int64>,System.Nullable`1<JSON.GTA.Ali.Entity.AliOrderState>,System.Nullable`1<JSON.GTA.Ali.Entity.AliOrderLocalState>,System.Nullable`1<System.DateTime>,System.Nullable`1<System.DateTime>,System.Boolean,System.Boolean)"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public AliOrder GetOrderForOnline(long orderId, bool isMemory = false)
        {
            // The order stays null unless the API returns at least one order, which makes the
            // not-found check below the single exit for an unknown ID.
            AliOrder currentOrder = null;
            // GetOrders requires this out argument, but its value is never read here.
            int dummy;
            var orders = this.OrderApi.GetOrders(
                this.CurrentShop,
                new long[] { orderId },
                null,
                out dummy,
                1,
                null,
                null,
                false,
                false,
                false
                );

            if (orders.Any())
            {
                // Only the first returned order is used, even if the API returns more than one.
                currentOrder = orders.First();
            }

            //如果该订单不存在则提示
            if (currentOrder == null)
            {
                // Callers such as GetOrderForLocalOrOnline do not catch this, so an unknown ID
                // surfaces to their caller as this exception.
                throw new NotGetTheOrderException(orderId);
            }

            // The existing local record for this ID is deleted first, so the copy just fetched is
            // the one handed to EnsureLocalForSync, with isMemory passed through unchanged.
            this._orderDAL.DeleteOrderRecord(this.CurrentShop, orderId);

            return this.EnsureLocalForSync(currentOrder, isMemory);
        }

        /// <summary>
        /// 采用本地获取的订单
        /// </summary>
        /// <param name="orderId">订单Id</param>
        public AliOrder GetOrderForLocal(long orderId)
        { 
            AliOrder order = null;
            // Lookup order is the in-memory Items first, then the local store. The store lookup
            // gets the current marks and all logistics so it can build the order with them. The
            // result is null only if both miss.
            if (this.Items != null)
            {
                order = this.Items.FirstOrDefaultForThread(f => f.OrderID == orderId);
            }
            if (order == null)
            {
                order = this._orderDAL.GetOrder(this.CurrentShop, JSON.GTA.BLL.MarkBLL.Instance.Items.ToArray(), LogisticsBLL.EnsureInstance().AllLogisticses.ToArray(), orderId);
            }
            // When the found order points to an owner order through OwnOrder, the owner is
            // returned instead, but only if that owner is in memory. Otherwise the order itself is
            // returned.
            if (order != null && order.OwnOrder != null)
            {
                AliOrder ownerOrder = this.Items?.FirstOrDefaultForThread(o => o.ID == order.OwnOrder.ID);
                if (ownerOrder != null)
                {
                    order = ownerOrder;
                }
            }
            return order;
        }

        /// <summary>
        /// 合并操作专用，按照订单ID查找本地或者在线，如果在线查询，则直接存储在本地（提高性能）
        /// </summary>
        /// <param name="orderId">订单ID</param>
        public AliOrder GetOrderForLocalOrOnline(long orderId)
        {
            // A local hit is refreshed in memory and returned. A local miss goes online with
            // isMemory set to true, and any NotGetTheOrderException from that path reaches the
            // caller.
            AliOrder order = this.GetOrderForLocal(orderId);
            if (order == null)
            {
                return this.GetOrderForOnline(orderId,true);
            }
            else
            {
                this.UpdateOrderForMemory(order);
                return order;
            }
        }

        #endregion

        #region 获取订单各种信息的中间方法
        /// <summary>
        /// 获取发货、揽货、退货地址配置文件的路径
        /// </summary>
        /// <returns>地址配置文件的路径</returns>
        public string GetAddressFileName()
        {
            // The file is created holding an empty dictionary the first time it is asked for, so
            // later deserialization always finds a file.
            string path = Path.Combine(this.CurrentShop.GetShopDBPath(true), "WarehouseAddress.json");
            if (!File.Exists(path))
            {
                SerializeHelper.Serialize(new Dictionary<string, Address>(), path);
            }
            return path;
        }

        /// <summary>
        /// 获取不同物流，
        /// </summary>
        /// <param name="warehouseAddress">仓库地址</param>
        /// <param name="pickUpAddress">揽货地址</param>
        /// <param name="senderAddress">发货地址</param>
        /// <param name="refundAddress">退货地址</param>
        public void GetNewsAddressInfo(WarehouseAddressInfo warehouseAddress, ref Address pickUpAddress, ref Address senderAddress, ref Address refundAddress)
        {
            // A missing file entry leaves the matching ref argument untouched, and so does an
            // empty dictionary.
            var addressDict = SerializeHelper.Deserialize<Dictionary<String, Address>>(GetAddressFileName());
            if (addressDict != null && addressDict.Count > 0)
            {
                // Each key has its own try block, so a missing key or any other failure skips only
                // that address and the other two are still resolved.
                try
                {
                    Address pickUp = addressDict["PickUpAddress"];
                    if (pickUp != null)
                    {
                        // When the saved entry exists, the ref argument is always overwritten. If
                        // the warehouse list is null, or it has no address with the saved
                        // AddressId, the argument becomes null.
                        pickUpAddress = warehouseAddress.PickUpAddress?.FirstOrDefault(m => m.AddressId == pickUp.AddressId);
                    }
                }
                catch { };
                try
                {
                    Address sender = addressDict["SenderAddress"];
                    if (sender != null)
                    {
                        senderAddress = warehouseAddress.SenderAddreaa?.FirstOrDefault(m => m.AddressId == sender.AddressId);
                    }
                }
                catch { };
                try
                {
                    Address refund = addressDict["RefundAddress"];
                    if (refund != null)
                    {
                        refundAddress = warehouseAddress.RefundAddress?.FirstOrDefault(m => m.AddressId == refund.AddressId);
                    }
                }
                catch { };
            }
        }

        /// <summary>
        /// 获取发货、揽货及退货地址
        /// </summary>
        /// <param name="isPickup">是否是揽货地址</param>
        /// <param name="isRefund">是否是退货地址</param>
        /// <returns>发货、揽货及退货地址</returns>
        public WarehouseAddressInfo GetSellerAddresses(bool isPickup, bool isRefund)
        {
            // This only forwards to GetLogisticsSellerAddresses with the same flags.
            return this.GetLogisticsSellerAddresses(isPickup, isRefund);
        }

        #endregion

        #region 订单标记的一系列方法

        /// <summary>
        /// 合并操作之后再执行
        /// </summary>
        private void AutoMergeOrder()
        {
            var markForMergeMark = JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == (int)EnumMark.AutoMerge);
            // Only unmerged orders waiting to ship or in pack-delivery are grouped. The key covers
            // buyer login, both address lines, city, province, country, contact name and Oaid, so
            // orders match only when every one of these fields is equal.
            var results = from p in Items.WhereForThread<AliOrder>(item => (item.LocalState == AliOrderLocalState.WaitSend || item.LocalState == AliOrderLocalState.PackDelivery) && !item.MergeFlag)
                          group p by new { p.BuyerInfo.LoginId, p.DetailAddress, p.DetailAddress1, p.City, p.Province, p.Country, p.ContactName, p.Oaid }
                              into g
                              select new { g.Key, g };

            foreach (var g in results)
            {
                // A group of two orders, such as one buyer with two orders at the same address,
                // gets the AutoMerge mark on both. A single order is left as it is, and this
                // method never removes the mark.
                if (g.g.Count() > 1)
                {
                    this.AddMark(g.g.ToArray(), markForMergeMark);
                }
            }
        }

        /// <summary>
        /// 按照地址验证规则标记邮编格式不正确，国家为俄罗斯的近增加邮编格式不正确的标记
        /// </summary>
        private void AutoMarkZipOrder()
        {
            // MarkZipError is run on every order that is waiting to ship, has no local state yet,
            // or is in pack-delivery.
            var results = Items.WhereForThread<AliOrder>(item => item.LocalState == AliOrderLocalState.WaitSend || item.LocalState == AliOrderLocalState.None || item.LocalState == AliOrderLocalState.PackDelivery);

            foreach (var item in results)
            {
                this.MarkZipError(item);
            }
        }

        /// <summary>
        /// 俄罗斯买家地址异常添加标记： 收货人姓名中含有空格（姓名跟名字中间有空格一个则带标记，姓名只有1段，则不带标记）
        /// </summary>
        private void AbnormalAddressTag()
        {
            var markForYulouseAbnormalAddress = JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == (int)EnumMark.YulouseAbnormalAddress);
            if (this.Items != null)
            {
                var results = from p in this.Items
                              where p.CountryCode == RussiaCountryCode
                              select p;
                if (results != null)
                {
                    var resultList = results.ToList();
                    // A name counts the non-blank pieces between spaces, so repeated spaces do not
                    // add pieces. For example, "Ivan  Petrov" gives 2 pieces and is marked, while
                    // "Ivan Ivanovich Petrov" gives 3.
                    var results1 = from item in resultList
                                   where item.ContactName.Split(' ').Where(n => { return n.Trim() != string.Empty; }).Count() < 3
                                   select item;
                    // Marks are removed only when no Russian order has fewer than three pieces. If
                    // even one order gets marked, no order has the mark removed in this pass.
                    if (results1 != null && results1.Count() > 0)
                    {
                        this.AddMark(results1.ToArray(), markForYulouseAbnormalAddress);
                    }
                    else
                    {
                        var results2 = from item in resultList
                                       where item.ContactName.Split(' ').Where(n => { return n.Trim() != string.Empty; }).Count() >= 3
                                       select item;
                        if (results2 != null && results2.Count() > 0)
                        {
                            this.RemoveMark(results2.ToArray(), markForYulouseAbnormalAddress);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 全部处理完毕后对已签收的订单处理
        /// </summary>
        private void AutoMarkDelievered()
        {
            var markForDelievered = JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == (int)EnumMark.Received);
            if (this.Items != null)
            {
                // The comparison is exact and case-sensitive, so only the value "received"
                // qualifies. Orders are marked, and this method never removes the mark.
                var results = from p in Items
                              where p.OrderReceivedStatus == "received"
                              select p;
                if (results != null && results != null && results.Count() > 0)
                {
                    this.AddMark(results.ToArray(), markForDelievered);
                }
            }
        }

        /// <summary>
        /// 获取订单备注
        /// </summary>
        /// <param name="isOrderRemark">订单备注</param>
        /// <param name="currentShop">当前店铺</param>
        private void GetOrderRemarks(bool isOrderRemark, OnlineShop currentShop)
        {
            // Remarks are loaded only when the switch is on and there are orders in memory.
            if (isOrderRemark && this.Items != null && this.Items != null && this.Items.Count() > 0)
            {
                var remarks = new System.Collections.Generic.Dictionary<long, string>();
                var temp1 = this.Items.Select(t => t.OrderID);
                var temp2 = temp1?.ToArray();
                var count = temp2.Count();
                var key = 0;
                // i counts IDs already sent and key counts batches. For example, 250 IDs go out as
                // 100, 100 and 50 (Skip 0, 100, 200), and i reaches 250, which ends the loop.
                for (var i = 0; i < count; key++)
                {
                    var temp3 = temp2.Skip(key * 100).Take(100);
                    var temp4 = temp3?.ToArray();
                    var memos = OrderRemarkApi.Current.QueryOrderRemarks(currentShop, temp4);
                    if (memos != null && memos.Any())
                    {
                        foreach (var memo in memos)
                        {
                            // If a remark key comes back more than once, the first remark returned
                            // for that key is kept.
                            if (!remarks.Keys.Contains(memo.Key))
                            {
                                remarks.Add(memo.Key, memo.Value);
                            }
                        }
                    }

                    i += temp4.Count();
                }

                // The dictionary is only read from here on, and each order writes only its own
                // Memo. Orders with no returned remark keep their current Memo.
                System.Threading.Tasks.Parallel.ForEach(this.Items, o =>
                    {
                        if (remarks.Contains(m => { return m.Key == o.OrderID; }))
                        {
                            o.Memo = remarks[o.OrderID];
                        }
                    });
            }
        }

        /// <summary>
        /// 俄罗斯买家地址异常添加标记： 收货人姓名中含有空格（姓名跟名字中间有空格一个则带标记，姓名只有1段，则不带标记）
        /// </summary>
        /// <param name="order">订单集合</param>
        public void AbnormalAddressTag(AliOrder order)
        {
            var markForYulouseAbnormalAddress = JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == (int)EnumMark.YulouseAbnormalAddress);
            // This is the single-order form of the rule above, but it both adds and removes the
            // mark. Non-Russian orders are left untouched.
            if (order.CountryCode == RussiaCountryCode)
            {
                if (order.ContactName.Split(' ').Where(n => { return n.Trim() != string.Empty; }).Count() < 3)
                {
                    this.AddMark(new AliOrder[] { order }, markForYulouseAbnormalAddress);
                }
                else
                {
                    this.RemoveMark(new AliOrder[] { order }, markForYulouseAbnormalAddress);
                }
            }
        }

        /// <summary>
        /// 售后订单自动添加“无地址门牌号”标记，例如：
        /// 				如果门牌号为空，“地址性质”文件提示句适合于0-7位数字的门牌号
        /// 				发送检查是否为数字，如果有数字，符合条件；没有，添加标记“无地址门牌号”
        /// </summary>
        private void AutoAddressMark()
        {
            var markForZipErr = JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == (int)EnumMark.AutoAddressMark);
            // This covers orders waiting to ship, in pack-delivery, or with no local state.
            var nonExchangeOrder = this.Items.WhereForThread<AliOrder>(item => item.LocalState == AliOrderLocalState.WaitSend || item.LocalState == AliOrderLocalState.PackDelivery || item.LocalState == AliOrderLocalState.None);
            List<AliOrder> orders = new List<AliOrder>();
            foreach (AliOrder order in nonExchangeOrder)
            {
                // A street with at least one digit anywhere passes. For example, "Lenina" is
                // marked and "Lenina 5" is not.
                if (!Regex.IsMatch(order.Street, @"\d+"))
                {
                    orders.Add(order);
                }
            }
            // This list form only adds the mark. Clearing it for a corrected street is done by the
            // single-order overload below.
            if (orders != null && orders.Count > 0)
            {
                this.AddMark(orders.ToArray(), markForZipErr);
            }
        }

        /// <summary>
        /// 售后订单自动添加“无地址门牌号”标记，例如：
        /// 				如果门牌号为空，“地址性质”文件提示句适合于0-7位数字的门牌号
        /// 				发送检查是否为数字，如果有数字，符合条件；没有，添加标记“无地址门牌号”
        /// </summary>
        /// <param name="order">订单实体</param>
        public void AutoAddressMark(AliOrder order)
        {
            var markForZipErr = JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == (int)EnumMark.AutoAddressMark);
            // The same digit rule is applied, but here a street that now has a digit also has the
            // mark removed.
            if (!Regex.IsMatch(order.Street, @"\d+"))
            {
                this.AddMark(new AliOrder[] { order }, markForZipErr);
            }
            else
            {
                this.RemoveMark(new AliOrder[] { order }, markForZipErr);
            }
        }

        #endregion

        #region 通过接口更新订单操作


        /// <summary>
        /// 通过接口，更新黑名单买家的成交信息
        /// </summary>
        /// <param name="loginId">买家登录名</param>
        /// <param name="reportTotalCount">有效交易订单总额</param>
        /// <returns>布尔类型，true表示成功，false失败</returns>
        public bool UpdateBuyerBlackListCount(string loginId, int reportTotalCount)
        {
            // This reports success when the store call returns a count above zero.
            return this._orderDAL.UpdateBuyerBlackListCount(this.CurrentShop, loginId, reportTotalCount) > 0;
        }
        #endregion

        #region 订单备注

        /// <summary>
        /// 设置订单的备注
        /// </summary>
        /// <param name="remark">订单备注内容</param>
        /// <param name="orders">操作的订单实例集合</param>
        /// <returns>成功时为true，否则为false</returns>
        public bool SetOrderRemark(string remark, params AliOrder[] orders)
        {
            try
            {
                foreach (AliOrder order in orders)
                {
                    // For an unmerged order, the memo and local record are updated only after the
                    // online save returns true.
                    if (!order.MergeFlag)
                    {
                        if (OrderRemarkApi.Current.SaveOrderRemark(this.CurrentShop, order.OrderID, remark))
                        {
                            order.Memo = remark;
                            this._orderDAL.UpdateOrder(this.CurrentShop, order);
                        }
                    }
                    else
                    {
                        // A merged order saves the remark on each child one by one. A child whose
                        // save returns false keeps its old memo.
                        foreach (AliOrder childOrder in order.ChildOrders)
                        {
                            if (OrderRemarkApi.Current.SaveOrderRemark(this.CurrentShop, childOrder.OrderID, remark))
                            {
                                childOrder.Memo = remark;
                                this._orderDAL.UpdateOrder(this.CurrentShop, childOrder);
                            }
                        }
                        // The parent memo is rebuilt from all child memos joined with CRLF, so it
                        // can mix new and old remarks.
                        order.Memo = string.Join("\r\n", order.ChildOrders.Select(t => t.Memo));
                        this._orderDAL.UpdateOrder(this.CurrentShop, order);
                    }
                }
                // True is returned even if some saves returned false. It only means no exception
                // was thrown.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception shows its message and leads to false. Orders and children updated
                // before the exception keep their new memo.
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
            }
            return false;
        }

        #endregion

        #region 订单图片检测
        /// <summary>
        /// 批量检测订单关联产品图片是否存在或者大小为0,检测到的订单ID加入List，并返回。
        /// </summary>
        /// <param name="orders">批量检测的订单</param>
        /// <returns>当订单中有产品ID不存在或者大小为0时,记录其订单ID加入List,并返回</returns>
        public List<long> BatchDetectionProductImage(AliOrder[] orders)
        {
            List<long> orderIds = new List<long>();
            if (orders != null && orders.Any())
            {
                foreach (AliOrder order in orders)
                {
                    if (order.OrderProducts != null && order.OrderProducts.Any())
                    {
                        // One product with a blank image path flags the whole order at once, and
                        // its files are never checked.
                        if (order.OrderProducts.Count(t => string.IsNullOrWhiteSpace(t.ProductAbsoluteImagePath)) > 0)
                        {
                            orderIds.Add(order.OrderID);
                            continue;
                        }
                        foreach (AliOrderProduct product in order.OrderProducts)
                        {
                            try
                            {
                                // The cache file for the image URL is checked first. An existing
                                // file of zero bytes flags the order.
                                string imageFullName = ImageDownloader.GetCacheFile(product.ProductAbsoluteImagePath);
                                if (File.Exists(imageFullName))
                                {
                                    if (File.ReadAllBytes(imageFullName).Length == 0)
                                    {
                                        orderIds.Add(order.OrderID);
                                        break;
                                    }
                                }
                                else
                                {
                                    // When nothing is cached, the image is downloaded from its URL
                                    // to check its length. The data is not written to the cache
                                    // here, so later checks download it again.
                                    using (WebClient webClient = new WebClient())
                                    {
                                        if (webClient.DownloadData(product.ProductAbsoluteImagePath).Length==0)
                                        {
                                            orderIds.Add(order.OrderID);
                                            break;
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Any failure, such as a download error, also flags the order.
                                // Each flag breaks out of the product loop, so an order ID is
                                // added at most once. Orders with no products are never flagged.
                                orderIds.Add(order.OrderID);
                                break;
                            }
                        }
                    }
                }
            }
            return orderIds;
        }
        #endregion

        /// <summary>
        ///  独立任务专用 查询物流配置信息
        /// </summary>
        public List<AliAutoLogisticsInfo> QueryLogisticsInfo()
        {
            // This forwards to the logistics API for the current shop.
            return this._logisticsApi.QueryLogisticsInfo(CurrentShop);
        }

        /// <summary>
        /// 下载订单列表中的订单任务记录信息的实体
        /// </summary>
        private partial class DownlaodOrderTaskInfo
        {
            /// <summary>
            /// 成功下载订单记录数
            /// </summary>
            private long _succeedCount = 0;

            /// <summary>
            /// 同步消息数成功计数
            /// </summary>
            private long _syncSucceedCount = 0;

            /// <summary>
            /// 下载失败订单数
            /// </summary>
            private long _failCount = 0;

            /// <summary>
            /// 订单业务逻辑
            /// </summary>
            private readonly Order _orderBLL;

            /// <summary>
            /// 是否同步消息数
            /// </summary>
            private readonly bool _isSyncMsgCount;

            /// <summary>
            /// 要从服务端下载的订单ＩＤ
            /// </summary>
            private readonly List<long> _syncOrderIds;

            /// <summary>
            /// 要下载到本地的订单
            /// </summary>
            private readonly List<AliOrder> _syncOrders;

            /// <summary>
            /// 要下载到本地的订单
            /// </summary>
            public readonly List<AliOrder> _orders;

            /// <summary>
            /// 下载成功的订单集合
            /// </summary>
            public List<AliOrder> SuccessOrder;

            /// <summary>
            /// 当前店铺
            /// </summary>
            public readonly OnlineShop _currentShop;

            /// <summary>
            /// 任务结束请求资源
            /// </summary>
            private CancellationTokenSource _cancellationTokenSource;

            /// <summary>
            /// 实际执行任务列表
            /// </summary>
            private System.Threading.Tasks.Task[] _downloadTasks;

            /// <summary>
            /// 构建构造函数
            /// </summary>
            /// <param name="syncOrderIds">要从服务端下载的订单ＩＤ</param>
            /// <param name="orderBLL">订单业务逻辑</param>
            /// <param name="currentShop">当前店铺</param>
            /// <param name="gtaTask">GTA任务</param>
            /// <param name="isSyncMsgCount">是否同步消息数</param>
            public DownlaodOrderTaskInfo(List<long> syncOrderIds, Order orderBLL, OnlineShop currentShop, GTATask gtaTask, bool isSyncMsgCount)
            {
                // The shop, ID list and order logic come from the caller. The three order lists
                // always start empty, so Start below counts only orders added to _orders after
                // construction.
                this._currentShop = currentShop;
                this._syncOrderIds = syncOrderIds;
                this._orderBLL = orderBLL;

                this._orders = new List<AliOrder>();
                this.SuccessOrder = new List<AliOrder>();
                this._syncOrders = new List<AliOrder>();

                // The GTA task is kept so that Start can subscribe to its TaskCompleted event.
                this.GTATask = gtaTask;
                this._isSyncMsgCount = isSyncMsgCount;

                // The list download starts out as not complete.
                this.ListDownloadCompleted = false;
            }

            /// <summary>
            /// 已经下载的评价、备注、物流缓存数量
            /// </summary>
            public int ExCount { get; set; }

            /// <summary>
            /// 获取或设置获取交易订单物流信息开关
            /// </summary>
            public bool IsLogistics { get; set; }

            /// <summary>
            /// 获取或设置获取并区分库存订单信息开关
            /// </summary>
            public bool IsInventory { get; set; }

            /// <summary>
            /// 获取或设置获取订单备注信息开关
            /// </summary>
            public bool IsOrderRemark { get; set; }

            /// <summary>
            /// 列表获取标记,当列表获取时，处理中每接到一个新的页面，需要重新计算批处理总数量
            /// </summary>
            public bool ListDownloadCompleted { get; set; }

            /// <summary>
            /// 获取Ｇｔａ公共任务实例
            /// </summary>
            public GTATask GTATask { get; private set; }

            /// <summary>
            /// 已经处理完成的订单数量
            /// </summary>
            private int _currentIndex = -1;

            /// <summary>
            /// 当前处理中序列
            /// </summary>
            private int _currentSyncOrderIdsIndex = -1;

            /// <summary>
            /// 启动线程池方式下载
            /// </summary>
            internal void Start()
            {
                // A second call does nothing once the tasks exist, so the workers are created only
                // once per instance.
                if (this._downloadTasks == null)
                {
                    // With no queued orders and no IDs to sync, no tasks are created and the
                    // completion handler is not subscribed.
                    if (this._orders.Count > 0 || this._syncOrderIds.Count > 0)
                    {
                        // All five workers share this one token source, so cancelling it reaches
                        // every worker.
                        this._cancellationTokenSource = new CancellationTokenSource();
                        this._downloadTasks = new System.Threading.Tasks.Task[5];
                        for (var i = 0; i < this._downloadTasks.Length; i++)
                        {
                            // Every worker runs the same DownlaodOrderForTask method, so they
                            // split the shared queues between them rather than each owning a part.
                            this._downloadTasks[i] = new System.Threading.Tasks.Task(this.DownlaodOrderForTask, this._cancellationTokenSource.Token);
                            this._downloadTasks[i].Start();
                        }

                        // The handler is attached only after the workers have started, and only
                        // when work exists.
                        this.GTATask.TaskCompleted += this.task_TaskCompleted;
                    }
                }
            }
        }
    }
}
