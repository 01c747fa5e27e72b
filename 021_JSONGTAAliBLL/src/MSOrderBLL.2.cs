/*
 * Moves order data between the local store and the remote order service, and applies batch edits
 * to local orders. Uploads group orders by shop, convert them with CreateToServerData and send
 * them in chunks of ten. Downloads fetch custom records by order id or page by page and pass each
 * one to ProcessFormServerData. Extending the buyer accept time calls the order API for each
 * order, or for each child of a merged order, and logs every outcome as an operating record.
 * BatchUpdate fills product fields from cached online product info and category data, saving each
 * line through UpdateOrderProduct, while WaitMessage and setMessage report progress.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单业务接口
    /// </summary>
    public partial class MSOrderBLL: INotifyPropertyChanged
    {
        #region 方法

        /// <summary>
        /// 将本地订单备注信息上传到服务器
        /// </summary>
        public void UploadToServer(AliOrder[] orders, Boolean isCompleteCoverage)
        {
            // Null and empty arrays are both rejected with ArgumentNullException, so callers must
            // check for an empty selection before calling.
            if (orders == null || orders.Length == 0)
                throw new ArgumentNullException("orders");

            // Progress starts at zero from the localized format string, before any network call is
            // made.
            WaitMessage = string.Format(Lang.AliOrderUploadForServer, 0);

            // This client handles the delete for each shop; the upload loop below asks ApiClient
            // for a client on every chunk.
            var client = ApiClient.GetOrderClient();

            // Orders are grouped by their CurrentShop object, so each shop's records go to the
            // server under that shop's own ShopId.
            foreach(var item in orders.GroupBy(o=>o.CurrentShop).ToDictionary(x=>x.Key,x=>x.ToArray()))
            {
                if (isCompleteCoverage)
                {
                    // With complete coverage the shop's existing server records are cleared once,
                    // before any of its chunks are sent, so the upload replaces them instead of
                    // merging with them.
                    client.DeleteAllCustoms(item.Key.ShopId);
                }

                // Chunking below is based on the number of converted records, not on the number of
                // orders in the group.
                var datas = CreateToServerData(item.Value);

                var step = 10;

                // Ceiling division: 23 records with a step of 10 give (23 + 9) / 10 = 3 chunks of
                // 10, 10 and 3 records; 0 records give 0 chunks, so nothing is sent for that shop.
                var total = (datas.Length + step - 1) / step;

                for (int i = 0; i < total; ++i)
                {
                    // The percentage divides i * 100 by the order count across all shops, and the
                    // message names the shop's nickname.
                    WaitMessage = string.Format("正在将{1}本地订单信息上传到云服务器({0:0.00}%)……",(i * 100.0) / orders.Length, item.Key.Nickname);

                    // Skip and Take select chunk i; for example, i = 2 sends records 20 to 29, or
                    // fewer on the last chunk.
                    ApiClient.GetOrderClient().UploadCustoms(item.Key.ShopId,
                        datas.Skip(i * step).Take(step).ToArray());
                }
            }
        }

        /// <summary>
        /// 从对近端服务器同步选择订单的备注信息到本地
        /// </summary>
        public void DownloadSelectFromServer(AliOrder[] orders)
        {
            // Same rule as the upload: a null or empty selection throws before any server call.
            if (orders == null || orders.Length == 0)
                throw new ArgumentNullException("orders");

            // The array is replaced by what GetNotMergeOrders returns, and the ids are taken from
            // that result.
            orders = GetNotMergeOrders(orders);

            var count = 10;

            foreach (var item in orders.GroupBy(o=>o.CurrentShop).ToDictionary(x=>x.Key,x=>x.ToArray()))
            {
                // The list holds the ids still to fetch; removing entries from it is what ends the
                // while loop.
                var list = new List<long>(item.Value.Select(o => o.OrderID));
                var total = list.Count;

                // Each pass removes every requested id at the end, so the list shrinks by up to
                // ten per pass and the loop ends even when the server returns nothing.
                while (list.Count > 0)
                {
                    // The displayed index comes from how many ids remain out of the shop's total.
                    WaitMessage = string.Format("正在获取{2}第{0}/{1}个订单…", total - list.Count - 1, total,item.Key.DisplayName);

                    //每次获取10个订单
                    var ids = list.Take(count).ToArray();

                    // A single custom record can cover several orders through its OrderIds.
                    foreach (var custom in ApiClient.GetOrderClient().GetCustomListByOrderIds(item.Key.ShopId, ids))
                    {
                        WaitMessage = string.Format("正在获取{2}第{0}/{1}个订单…", total - list.Count - 1, orders.Length,item.Key.DisplayName);

                        // The server record is applied locally before its ids are struck from the
                        // pending list.
                        ProcessFormServerData(custom);

                        // Dropping every id the record covers keeps a later batch from requesting
                        // those orders again; removing an id that is not in the list has no
                        // effect.
                        foreach (var orderId in custom.OrderIds)
                            list.Remove(orderId);
                    }

                    // The requested ids are removed even when the server returned no record for
                    // them, which guarantees that the loop makes progress.
                    foreach (var id in ids)
                        list.Remove(id);
                }
            }
        }

        /// <summary>
        /// 从对近端服务器所有订单的备注信息到本地
        /// </summary>
        public void DownloadAllFromServer(OnlineShop [] shops)
        {
            // One client serves every shop and every page in this method.
            var client = ApiClient.GetOrderClient();

            // Records from all shops are gathered first (step one) and processed afterwards (step
            // two), which matches the two-step progress text.
            var customs = new List<OrderCustom>();
            foreach (var shop in shops)
            {
                // totalPage starts at 1 so the first page is always requested; after that it is
                // replaced by the PageCount of each response.
                int pageIndex = 1, totalPage = 1, pageSize = 50;
                for (; pageIndex <= totalPage; ++pageIndex)
                {
                    WaitMessage = string.Format("第1/2步，正在获取 {2} 店铺,第{0}/{1}页数据…", pageIndex, totalPage,shop.Nickname);

                    var result = client.GetCustomList(shop.ShopId, pageIndex, pageSize);

                    // For example, a PageCount of 3 fetches pages 1, 2 and 3; a PageCount of 0
                    // stops the loop after the first page.
                    totalPage = result.PageCount;

                    // A page with null Items adds nothing but still counts as fetched.
                    if (result.Items != null)
                        customs.AddRange(result.Items);
                }
            }

            // Records are processed in the order they were fetched, shop by shop and page by page.
            for (int i = 0; i < customs.Count; ++i)
            {
                WaitMessage = string.Format("第2/2步，正在处理第{0}/{1}个订单…", i + 1, customs.Count);

                ProcessFormServerData(customs[i]);
            }
        }

        /// <summary>
        /// Saves each order's LocalRemark to the local store, one DAL call per order, with 1-based
        /// progress; a failure stops the loop at that order, and the orders before it stay saved.
        /// </summary>
        public void GenerateRemark(AliOrder[] orders)
        {
            try
            {
                this.WaitMessage = "正在保存备注...";
                var index = 0;
                var count = orders.Length;
                foreach (var order in orders)
                {
                    index++;
                    this.WaitMessage = string.Format("正在保存备注...{0}/{1}", index, count);
                    _orderDAL.UpdateLocalRemark(order.CurrentShop, order, order.LocalRemark);
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// 延长买家收货时间
        /// 表状态:待收货 的订单中,可对 买家收货时间不满十五天的订单修改买家确认收货时间.
        /// </summary>
        public AliOrder[] ExtendsBuyerAcceptGoodsTime(AliOrder[] orders, Int32 day)
        {
            // Without a license, the input array comes back unchanged and no API call is made.
            if (this.IsLicense == false)
                return orders;

            // The finally block clears IsWaiting on every exit path, including exceptions.
            this.IsWaiting = true;
            try
            {
                // The start time is used later to enforce a minimum wait before online orders are
                // re-read.
                var oldTime = DateTime.Now;

                // For merged orders the child ids, not the parent id, are listed in the failure
                // message.
                var failIds = new List<Int64>();

                // operations[i] records the outcome for orders[i], so positions line up with the
                // input.
                var operations = new Boolean[orders.Length];

                for (var i = 0; i < orders.Length; ++i)
                {
                    this.WaitMessage = string.Format("正在延长第{0}/{1}个订单的买家收货时间……", i + 1, orders.Length);
                    // For a merged order, the per-order overload returns true if at least one
                    // child succeeded, so false here means every child failed.
                    operations[i] = ExtendsBuyerAcceptGoodsTime(orders[i], day);
                    if (!operations[i])
                    {
                        if (orders[i].MergeFlag)
                            failIds.AddRange(orders[i].ChildOrderIds);
                        else
                            failIds.Add(orders[i].OrderID);
                    }
                }

                //判断是否存在延长买家收货时间的成功订单
                if (operations.Contains(o => o))
                {
                    //至少睡眠2秒,等待从线上刷新订单
                    var value = DateTime.Now - oldTime;
                    // Elapsed time is truncated to whole seconds: 0.7 s gives 0 and two 1-second
                    // sleeps, 1.5 s gives 1 and one sleep, and 2 s or more gives none.
                    var seconds = (int)value.TotalSeconds;
                    while (seconds < 2)
                    {
                        ++seconds;
                        Thread.Sleep(1000);
                    }

                    // The result keeps the input's order, so callers can match each result to its
                    // input by index.
                    var result = new AliOrder[operations.Length];
                    for (var i = 0; i < result.Length; ++i)
                    {
                        this.WaitMessage = string.Format("延长买家收货时间完成，正在同步第{0}/{1}个订单的……", i + 1, result.Length);
                        if (operations[i])
                        {
                            // Only successful orders are reloaded from the online service; failed
                            // ones keep their existing object.
                            result[i] = GetOnlineOrder(orders[i]);
                        }
                        else
                        {
                            result[i] = orders[i];
                        }
                    }

                    // A partial failure still shows the failed ids, even though refreshed results
                    // are returned.
                    if (failIds != null && failIds.Any())
                    {
                        MessageBoxHelper.ShowMessage($"延长买家收货时间失败<font color='red'>(具体错误可通过订单操作记录查看)</font>,不支持订单如下:{ string.Join(",", failIds) }");
                    }

                    return result;
                }
                else
                {
                    // When nothing succeeded, no refresh happens; the failed ids are shown and the
                    // original array is returned.
                    if (failIds != null && failIds.Any())
                    {
                        MessageBoxHelper.ShowMessage($"延长买家收货时间失败<font color='red'>(具体错误可通过订单操作记录查看)</font>,不支持订单如下:{ string.Join(",", failIds) }");
                    }
                }
                return orders;
            }
            finally
            {
                this.IsWaiting = false;
            }
        }

        /// <summary>
        /// 单个订单 延长买家收货时间
        /// 表状态:待收货 的订单中,可对 买家收货时间不满十五天的订单修改买家确认收货时间.
        /// </summary>
        /// <param name="order"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public Boolean ExtendsBuyerAcceptGoodsTime(AliOrder order, Int32 day)
        {
            // For a merged order every child is attempted, even after one fails; the method
            // reports success if any child succeeded. Successes are recorded here, and failures
            // caused by exceptions are recorded by the private overload.
            var isSuccess = false;
            //合单，循环子订单操作
            if (order.MergeFlag)
            {
                foreach (var childOrder in order.ChildOrders)
                {
                    // The private overload turns API exceptions into false, so one failing child
                    // does not stop the rest.
                    var result = ExtendsBuyerAcceptGoodsTime(childOrder.CurrentShop, childOrder.OrderID, day);
                    if (result)
                    {
                        isSuccess = true;
                        // The success record is written against the child's own shop and order id,
                        // with the number of days extended.
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(childOrder.CurrentShop,
                            new OperatingRecordClass(childOrder.OrderID,
                                DateTime.Now,
                                OperatingRecordEnum.ExtensionOrderTime,
                                $"延长买家收货时间成功-{day}天"));
                    }
                }
            }
            else
            {
                var result = ExtendsBuyerAcceptGoodsTime(order.CurrentShop, order.OrderID, day);
                if (result)
                {
                    isSuccess = true;
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop,
                        new OperatingRecordClass(order.OrderID,
                            DateTime.Now,
                            OperatingRecordEnum.ExtensionOrderTime,
                            $"延长买家收货时间成功-{day}天"));
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 单个订单 延长买家收货时间
        /// 表状态:待收货 的订单中,可对 买家收货时间不满十五天的订单修改买家确认收货时间.
        /// </summary>
        /// <param name="order"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static Boolean ExtendsBuyerGoodsTime(AliOrder order, Int32 day)
        {
            // Same logic as the instance overload, but it calls OrderQmApi directly with no try
            // block, so an exception from any child stops the loop, propagates to the caller and
            // writes no failure record.
            var isSuccess = false;
            //合单，循环子订单操作
            if (order.MergeFlag)
            {
                foreach (var childOrder in order.ChildOrders)
                {
                    var result = OrderQmApi.Current.ExtendsBuyerAcceptGoodsTime(childOrder.CurrentShop, childOrder.OrderID, day);
                    if (result)
                    {
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(childOrder.CurrentShop,
                            new OperatingRecordClass(childOrder.OrderID,
                                DateTime.Now,
                                OperatingRecordEnum.ExtensionOrderTime,
                                $"延长买家收货时间成功-{day}天"));
                        isSuccess = true;
                    }
                }
            }
            else
            {
                var result = OrderQmApi.Current.ExtendsBuyerAcceptGoodsTime(order.CurrentShop, order.OrderID, day);
                if (result)
                {
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop,
                        new OperatingRecordClass(order.OrderID,
                            DateTime.Now,
                            OperatingRecordEnum.ExtensionOrderTime,
                            $"延长买家收货时间成功-{day}天"));
                    isSuccess = true;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// 延长买家收货时间
        /// 表状态:待收货 的订单中,可对 买家收货时间不满十五天的订单修改买家确认收货时间.
        /// </summary>
        /// <param name="shopInfo"></param>
        /// <param name="orderId"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        private Boolean ExtendsBuyerAcceptGoodsTime(OnlineShop shopInfo, Int64 orderId, Int32 day)
        {
            // An exception becomes false plus a failure record holding its message; when the API
            // simply returns false, nothing is recorded here.
            try
            {
                return _orderApi.ExtendsBuyerAcceptGoodsTime(shopInfo, orderId, day);
            }
            catch (Exception ex)
            {
                OperatingRecordBLL.Current.SaveAliOperatingRecord(shopInfo,
                    new OperatingRecordClass(orderId,
                        DateTime.Now,
                        OperatingRecordEnum.ExtensionOrderTime,
                        $"延长买家收货时间失败-{ex.Message}"));
                return false;
            }
        }

        /// <summary>
        /// 批量更新订单
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="config"></param>
        public void BatchUpdate(AliOrder[] datas, BatchConfig config)
        {
            // Without a license, no translation or update happens at all.
            if (!IsLicense)
                return;

            //清空缓存
            var cachedVersion = new Dictionary<Int64, AliProduct>();
            if (!string.IsNullOrWhiteSpace(config.isTranslate))
                WaitMessage = "批量翻译中.....";

            // Only "CN" and "EN" trigger translation; any other value, including null, skips it.
            switch (config.isTranslate)
            {
                case "CN":
                    BatchProductPropertyCH(datas, cachedVersion);
                    break;
                case "EN":
                    BatchProductPropertyEN(datas, cachedVersion);
                    break;
            }

            var propertyName = "";

            if (config.isWeight || config.isCKG || config.isSku)
            {
                // Each selected option contributes a label that starts with a full-width comma;
                // Remove(0, 1) then strips the leading separator, so weight plus SKU yields two
                // labels with one separator between them.
                var propertys = string.Format("{0}{1}{2}", config.isWeight ? "，重量" : "",
                    config.isCKG ? "，长宽高" : "",
                    config.isSku ? "，商家编码" : "");
                propertys = propertys.Length > 0 ? propertys.Remove(0, 1) : propertys;

                propertyName = propertys;
                WaitMessage = string.Format("批量获取{0}.....", propertys);
            }

            if (config.isWeight || config.isCKG || config.isSku)
            {


                // The counter is 1-based and is used only for the progress text.
                var i = 1;

                foreach (var order in datas)
                {
                    setMessage(string.Format("批量获取{0} {1}/{2}.....", propertyName, i, datas.Length));
                    i++;

                    foreach (var itemProduct in order.OrderProducts)
                    {
                        // Lines with no product id cannot be looked up online and are skipped.
                        if (itemProduct.ProductID == 0)
                            continue;

                        AliProduct product = null;
                        //从本地缓存拿目录ID
                        if (!cachedVersion.TryGetValue(itemProduct.ProductID, out product))
                        {
                            try
                            {
                                product = ProductQmApi.EnsureInstance(order.CurrentShop).GetProductInfo(itemProduct.ProductID, false);
                            }
                            catch
                            {

                            }
                            cachedVersion.Add(itemProduct.ProductID, product);
                        }

                        if (product == null) continue;

                        // The category id is copied first, because the declaration lookup below
                        // depends on it.
                        itemProduct.CategoryId = product.CategoryId;

                        if (config.isSku)
                        {
                            if (product.SkuPriceList != null)
                            {
                                foreach (var sku in product.SkuPriceList)
                                {
                                    // A SKU is rejected when Contains finds one of its properties
                                    // for which the line's AnalyzeSku passes
                                    // IsEmptyAndGreaterThanZero but has no entry with the same Pid
                                    // and PValueId; the first SKU that is not rejected supplies
                                    // StoreCode.
                                    if (!sku.SkuPropertyList.Contains(sp => itemProduct.AnalyzeSku.IsEmptyAndGreaterThanZero() && !itemProduct.AnalyzeSku.Contains(s => s.Pid == sp.AttrId && s.PValueId == sp.AttrValueId)))
                                    {
                                        itemProduct.StoreCode = sku.SkuCode;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // A product without a SKU price list uses its product-level
                                // SkuCode.
                                itemProduct.StoreCode = product.SkuCode;
                            }
                        }

                        if (config.isWeight)
                        {
                            itemProduct.DeclaredWeight = product.GrossWeight;
                        }
                        if (config.isCKG)
                        {
                            itemProduct.PackageLength = product.PackageLength;
                            itemProduct.PackageWidth = product.PackageWidth;
                            itemProduct.PackageHeight = product.PackageHeight;
                        }
                        //如果目前没有报关;则从报关记录中提取报关信息匹配
                        if (itemProduct.CategoryId > 0 && string.IsNullOrWhiteSpace(itemProduct.CHDeclareName) && string.IsNullOrWhiteSpace(itemProduct.ENDeclareName))
                        {
                            // The category cache list is fetched for each product line and
                            // searched by category id.
                            var categoryInfo = DALFactory.EnsureInstance.CreateProductCategoryDAL(order.CurrentShop).GetCategoryCacheList().FirstOrDefault(c => c.ID == itemProduct.CategoryId);
                            if (categoryInfo == null)
                            {
                                continue;
                            }
                            itemProduct.CHDeclareName = categoryInfo.CnName;
                            itemProduct.ENDeclareName = categoryInfo.EnName;
                        }
                        // Each processed line is saved individually.
                        UpdateOrderProduct(order, itemProduct);
                    }
                }
            }
            // This block is independent of the property block and runs after it when both are
            // selected.
            if (config.isDeclareInfo || config.isDeclareInfoCost)
            {
                WaitMessage = string.Format("批量获取产品报关信息.....");
                var i = 1;
                foreach (var order in datas)
                {
                    setMessage(string.Format("批量获取产品报关信息{0}/{1}.....", i, datas.Length));
                    i++;
                    // GetDeclare works on the whole order, with the cost flag passed through;
                    // every line is then saved, whether or not it changed.
                    Product.GetDeclare(order, config.isDeclareInfoCost);
                    foreach (var itemProduct in order.OrderProducts)
                    {
                        UpdateOrderProduct(order, itemProduct);
                    }
                }
            }
        }
        /// <summary>
        /// 批量更新产品报关信息
        /// </summary>
        /// <param name="productID"></param>
        public void BatchUpdateProductDeclareInfo(long productID)
        {
            // Selects orders in Datas that contain the product and are waiting to send, being
            // packed for delivery, or sent off; the query is lazy and is evaluated again at each
            // use.
            var orders = Datas.Where(o => o.OrderProducts.FirstOrDefault(i => i.ProductID == productID) != null && (o.LocalState == AliOrderLocalState.WaitSend || o.LocalState == AliOrderLocalState.PackDelivery || o.LocalState == AliOrderLocalState.SendOff));
            if (orders.IsEmptyAndGreaterThanZero())
                foreach (var order in orders)
                {
                    // The cost option is always off on this path.
                    Product.GetDeclare(order, false);
                    foreach (var itemProduct in order.OrderProducts)
                    {
                        UpdateOrderProduct(order, itemProduct);
                    }
                }
        }

        /// <summary>
        /// 获取订单所有订单同一个用户的黑名单数量
        /// </summary>
        /// <param name="orders"></param>
        /// <param name="task"></param>
        public void BatchGetBuyerBlackListCount(AliOrder[] orders, Tasks.GTATask task = null)
        {
            // The count is of orders, not of distinct buyers: a buyer with two orders is queried
            // and counted twice.
            int count = 0;
            foreach (var order in orders)
            {
                // Orders without a buyer login id are skipped, and their BlackListCount is left as
                // it was.
                if (!string.IsNullOrEmpty(order.BuyerInfo.LoginId))
                {
                    var blackListCount = JSON.GTA.BLL.BlackListBLL.EnsureInstance(order.CurrentShop).GetBuyerBlackList(order.BuyerInfo.LoginId);
                    if (blackListCount > 0)
                        count++;
                    order.BuyerInfo.BlackListCount = blackListCount;
                    // The count is stored by login id, which updates every local order of that
                    // buyer, not just this one.
                    _orderDAL.UpdateBuyerBlackListCount(order.CurrentShop, order.BuyerInfo.LoginId, blackListCount);
                }
            }
            // The task is optional; without it, the counts are only written to the orders and the
            // store.
            if (task != null)
                task.Message = $"批量获取订单用户黑名单信息完成,获取订单数量 {orders.Count()} ,存在黑名单记录的的订单数量 {count}";
        }

        /// <summary>
        /// 批量批量产品属性中文
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="onlineProducts"></param>
        public void BatchProductPropertyCH(AliOrder[] datas, Dictionary<long, AliProduct> onlineProducts)
        {
            // Null or empty input returns at once, without building any API clients.
            if (datas == null || datas.Length <= 0) return;
            //分类转换，
            var categoryApiClient = datas.GroupBy(d => d.CurrentShop)
                .ToDictionary(x => x.Key, x => new Tuple<IProductAPI, IProductCategory2API>(ProductQmApi.EnsureInstance(x.Key), ProductCategoryQmApi.CreaceInstance(x.Key)));

            //分类结果集
            var cachedVersion = new Dictionary<Int64, AliProductAttribute2ForSku[]>();

            for (int i = 0; i < datas.Length; i++)
            {
                setMessage(string.Format("批量翻译中 {0}/{1}.....", i + 1, datas.Length));

                foreach (var product in datas[i].OrderProducts)
                {
                    //没有产品或目录ID ,SKU项为null.下一个

                    if (product.ProductID <= 0 || product.AnalyzeSku == null || product.AnalyzeSku.Length <= 0)
                        continue;

                    AliProduct onlineProduct = null;

                    //从本地缓存拿目录ID
                    if (!onlineProducts.TryGetValue(product.ProductID, out onlineProduct))
                    {
                        try
                        {
                            onlineProduct = ProductQmApi.EnsureInstance(datas[i].CurrentShop).GetProductInfo(product.ProductID, false);
                        }
                        catch (Exception ex)
                        {
                            // A failed fetch shows a message and caches null, so the message
                            // appears once per product, not once per line.
                            MessageBoxHelper.ShowMessage(ex.Message + "获取产品出错");
                        }
                        onlineProducts[product.ProductID] = onlineProduct;
                    }

                    if (onlineProduct == null) continue;

                    Int64 cateId = onlineProduct.CategoryId;
                    if (cateId <= 0) continue;

                    AliProductAttribute2ForSku[] datasource = null;

                    //从本地缓存拿结果集
                    if (!cachedVersion.TryGetValue(cateId, out datasource))
                    {
                        var result = categoryApiClient[datas[i].CurrentShop].Item2.GetChildAttributesResultByPostCateIdAndPath(cateId, null, false, true);
                        if (result != null)
                        {
                            // Only attributes of the SKU attribute type are kept for matching.
                            datasource = result.OfType<AliProductAttribute2ForSku>().ToArray();
                            cachedVersion[cateId] = datasource;
                        }
                    }

                    if (datasource == null) continue;


                    var hasChanged = false;
                    var newSkus = new SkuEntity[product.AnalyzeSku.Length];
                    //循环当前产品sku属性
                    for (int k = 0; k < product.AnalyzeSku.Length; k++)
                    {
                        //查找的属性
                        var property = datasource.FirstOrDefault(s => s.Id == product.AnalyzeSku[k].Pid);

                        //属性不为null
                        if (property != null)
                        {
                            // Working on clones leaves AnalyzeSku untouched until the save
                            // succeeds.
                            newSkus[k] = product.AnalyzeSku[k].Clone();
                            // Finding the attribute always marks the line as changed, even when
                            // the Chinese name is the same as the current one.
                            newSkus[k].PName = property.Names.NameCn;
                            hasChanged = true;

                            var skuValue = property.Values.FirstOrDefault(v => v.Id == product.AnalyzeSku[k].PValueId);
                            //验证值是否正确，不能界面瞎填导致采购价翻译BUG
                            if (skuValue != null && string.Compare(skuValue.Names.NameEn, product.AnalyzeSku[k].PValue, true) == 0)
                            {
                                newSkus[k].PValue = skuValue.Names.NameCn;
                            }
                        }
                        else
                        {
                            // Unmatched entries are copied as they are, so the array is complete
                            // when serialized.
                            newSkus[k] = product.AnalyzeSku[k].Clone();
                        }
                    }


                    //发生改变，保存
                    if (hasChanged)
                    {
                        var sku = AliOrderProduct.SkuSerialize(newSkus);
                        // The in-memory SKU is replaced only when the DAL reports success, which
                        // keeps memory and the store in agreement.
                        if (_orderDAL.UpdateOrderProductForSku(datas[i].CurrentShop, product.ID, sku))
                        {
                            product.SKU = sku;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
