/*
 * Merges several orders from the same buyer and address into one combined order, and splits
 * combined orders back into their children. Each change is saved through the order data layer
 * first; only when that save succeeds are the shared in-memory item list and the operation records
 * updated. Both merge and split give each resulting order one default package built from its
 * products. The remaining methods fetch shipping-label PDFs from the logistics API (retrying, then
 * falling back to a second call) and combine them with an optional SKU overlay or invoice into a
 * new PDF file. They also translate SKU property names and values between Chinese and English from
 * category attribute data, extend the buyer's receipt time for plain or combined orders, and
 * regenerate package codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Drawing.Printing;
using iTextSharp.text;
using iTextSharp.text.pdf;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.CaiNiao;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单业务逻辑
    /// </summary>
    public partial class Order : BaseBll
    {
        /// <summary>
        /// 订单合并 修改 合并
        /// </summary>
        /// <param name="orderList"></param>
        public void Merger(AliOrder[] orderList)
        {
            // A merge needs at least two orders; an empty or single-element array goes to the else
            // branch and throws NoOrderBeMergeException.
            if (orderList.Length > 1)
            {
                // Sorting by PayAmount, highest first, makes orderList[0] the highest-paying
                // order. Its address and contact fields are copied onto the combined order, and
                // every other order is compared against it.
                orderList = orderList.OrderByDescending(o => o.PayAmount).ToArray();
                //检查地址信息
                for (int index = 1; index < orderList.Length; index++)
                {
                    // Every order must match the first on each address, contact and buyer login
                    // field. One difference throws before anything is built or saved, so nothing
                    // changes.
                    if (orderList[0].DetailAddress != orderList[index].DetailAddress ||
                        orderList[0].DetailAddress1 != orderList[index].DetailAddress1 ||
                        orderList[0].City != orderList[index].City ||
                        orderList[0].Province != orderList[index].Province ||
                        orderList[0].Country != orderList[index].Country ||
                        orderList[0].ContactName != orderList[index].ContactName ||
                        orderList[0].Tel != orderList[index].Tel ||
                        orderList[0].Mobile != orderList[index].Mobile ||
                        orderList[0].BuyerInfo.LoginId != orderList[index].BuyerInfo.LoginId)
                    {
                        throw new ContainOtherAddrException();
                    }
                }
                // The combined order belongs to the current shop. MergeFlag marks it as a
                // container, which Split and ExtendsBuyerAcceptGoodsTime check to work on its
                // children instead.
                AliOrder _mergeOrder = new AliOrder(CurrentShop);
                _mergeOrder.MergeFlag = true;
                //设置合并后的订单属性
                _mergeOrder.BuyerInfo = orderList[0].BuyerInfo;
                _mergeOrder.ContactName = orderList[0].ContactName;
                _mergeOrder.Country = orderList[0].Country;
                _mergeOrder.CountryCode = orderList[0].CountryCode;
                _mergeOrder.City = orderList[0].City;
                _mergeOrder.Province = orderList[0].Province;
                _mergeOrder.DetailAddress = orderList[0].DetailAddress;
                _mergeOrder.DetailAddress1 = orderList[0].DetailAddress1;
                _mergeOrder.Fax = orderList[0].Fax;
                _mergeOrder.PhoneCountry = orderList[0].PhoneCountry;
                _mergeOrder.PhoneArea = orderList[0].PhoneArea;
                _mergeOrder.PhoneNumber = orderList[0].PhoneNumber;
                _mergeOrder.Mobile = orderList[0].Mobile;
                // The lowest OrderState among the inputs is used, so the combined order shows the
                // least advanced state. The money fields below are summed across all inputs, e.g.
                // PayAmount 30 and 20 give 50.
                _mergeOrder.OrderState = orderList.Min(o => o.OrderState);
                _mergeOrder.LocalState = orderList[0].LocalState;
                _mergeOrder.ZIP = orderList[0].ZIP;
                _mergeOrder.ProductAmount = orderList.Sum(s => s.ProductAmount);
                _mergeOrder.PayAmount = orderList.Sum(s => s.PayAmount);
                _mergeOrder.OrderAmount = orderList.Sum(s => s.OrderAmount);
                _mergeOrder.AdjustPrice = orderList.Sum(s => s.AdjustPrice);
                _mergeOrder.EstimateFreight = orderList.Sum(s => s.EstimateFreight);
                _mergeOrder.EscrowFee = orderList.Sum(s => s.EscrowFee);
                _mergeOrder.PayToYou = orderList.Sum(s => s.PayToYou);

                // Non-blank local remarks and memos are joined in sorted order, each followed by a
                // CRLF. Blank ones are skipped, so no empty lines are added.
                for (int i = 0; i < orderList.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(orderList[i].LocalRemark))
                    {
                        _mergeOrder.LocalRemark = _mergeOrder.LocalRemark + orderList[i].LocalRemark + "\r\n";
                    }
                    if (!string.IsNullOrWhiteSpace(orderList[i].Memo))
                    {
                        _mergeOrder.Memo = _mergeOrder.Memo + orderList[i].Memo + "\r\n";
                    }

                }
                //设置合并订单
                List<AliOrder> childOrderList = new List<AliOrder>();
                List<AliOrderProduct> productList = new List<AliOrderProduct>();
                // An input that is already a combined order is flattened: its children are added,
                // not the combined order itself. This keeps ChildOrders one level deep when a
                // combined order is merged again.
                foreach (AliOrder item in orderList)
                {
                    //如果是已经合并的订单
                    if (item.MergeFlag)
                    {
                        childOrderList.AddRange(item.ChildOrders);
                    }
                    else
                    {
                        childOrderList.Add(item);
                    }
                    productList.AddRange(item.OrderProducts);
                    // Products whose logistics SeqId is 10 or 29 are moved to the front of the
                    // list in their current relative order. E.g. [A, B(10), C, D(29)] becomes [B,
                    // D, A, C]: B is removed and inserted at 0, then D at 1. This runs after each
                    // order's products are appended, so the final list has all such products
                    // first.
                    var list = productList.Where(s => s.Logistics?.SeqId == 10 || s.Logistics?.SeqId == 29);
                    if (list != null && list.Count() > 0)
                    {
                        var temp = list.ToArray();
                        for (int i = 0; i < temp.Length; i++)
                        {
                            productList.Remove(temp[i]);
                            productList.Insert(i, temp[i]);
                        }
                    }
                };
                _mergeOrder.ChildOrders = childOrderList.ToArray();
                _mergeOrder.OrderProducts = productList.ToArray();
                //设置默认拆单，以订单编号为单号
                OrderPacketInfo packageInfo = new OrderPacketInfo(_mergeOrder);
                // The default package code is the highest child OrderID. E.g. children 101 and 205
                // give "205".
                packageInfo.PackageCode = _mergeOrder.ChildOrders.Max(o => o.OrderID).ToString();
                // One package holding every product of the combined order is its only packet, so a
                // new merge starts with a single shipment.
                packageInfo.PacketOrderProductList = CreatePackageProductList(packageInfo, _mergeOrder.OrderProducts);
                _mergeOrder.OrderPacketInfoList = new OrderPacketInfo[] { packageInfo };

                // The database update gets both the new combined order and the original inputs.
                // All in-memory changes below happen only if it reports success; on failure the
                // inputs stay in Items unchanged.
                if (_orderDAL.UpdateOrderForMerger(CurrentShop, _mergeOrder, orderList))
                {
                    foreach (AliOrder mergeChildOrder in _mergeOrder.ChildOrders)
                    {
                        // Each child keeps a link back to the combined order that now owns it.
                        mergeChildOrder.OwnOrder = _mergeOrder;
                    }
                    // The same timestamp is used for every input's merge record, so all records of
                    // one merge show one time. The message lists every merged OrderID, separated
                    // by commas.
                    var currentTime = DateTime.Now;
                    foreach (var item in orderList)
                    {
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(_mergeOrder.CurrentShop,
                        new OperatingRecordClass(item.OrderID, currentTime, OperatingRecordEnum.MergeTheOrdert, string.Format("订单:{0},合并", string.Join<long>(",", orderList.Select(o => o.OrderID)), item.OrderID)));
                        // The inputs leave the shared item list and only the combined order is
                        // added, so each input no longer appears as a separate item.
                        Items.RemoveForThread(item);
                    }
                    Items.AddForThread(_mergeOrder);

                }
            }
            else { throw new NoOrderBeMergeException(); }
        }

        /// <summary>
        /// 拆分订单
        /// </summary>
        /// <param name="orderList"></param>
        public void SplitSelect(AliOrder[] orderList)
        {
            // Orders are split one at a time; orders that are not combined are skipped by Split
            // without error.
            foreach (var item in orderList)
            {
                Split(item);
            }
        }

        /// <summary>
        /// 拆分订单
        /// </summary>
        /// <param name="parentOrder"></param>
        public void Split(AliOrder parentOrder)
        {
            // Only a combined order (MergeFlag set) has children to split out; any other order is
            // left untouched.
            if (!parentOrder.MergeFlag)
            {
                return;
            }

            //设置默认拆单，以订单编号为单号
            foreach (AliOrder childOrder in parentOrder.ChildOrders)
            {
                // Each child gets a new single default package whose code is its own OrderID,
                // replacing any package layout it had before.
                OrderPacketInfo packageInfo = new OrderPacketInfo(childOrder);
                packageInfo.PackageCode = childOrder.OrderID.ToString();
                packageInfo.PacketOrderProductList = CreatePackageProductList(packageInfo, childOrder.OrderProducts);
                childOrder.OrderPacketInfoList = new OrderPacketInfo[] { packageInfo };
            }

            // The child package changes above are made in memory before the save. Items and the
            // records change only if the save succeeds.
            if (_orderDAL.UpdateOrderForSplit(CurrentShop, parentOrder, null))
            {
                // The combined order leaves the item list and each child is added back, with one
                // split record per child.
                Items.RemoveForThread(parentOrder);
                foreach (AliOrder childOrder in parentOrder.ChildOrders)
                {
                    Items.AddForThread(childOrder);
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(parentOrder.CurrentShop, new OperatingRecordClass(childOrder.OrderID, DateTime.Now, OperatingRecordEnum.SplitTheOrdert, "拆分订单"));
                }
            }
        }

        /// <summary>
        /// 从阿里巴巴物流接口取得运面单并与发货清单合并成一个pdf
        /// </summary>
        /// <param name="trackingNumberList"></param>
        /// <returns></returns>
        public byte[] GetPrintLabelsForOnline(params string[] trackingNumberList)
        {
            // Returns the label bytes the logistics API produces for all given tracking numbers in
            // one call.
            return _logisticsApi.GetPrintInfos(CurrentShop, trackingNumberList);
        }

        /// <summary>
        /// Returns the print-data entries for the tracking numbers, each of which may carry a Url,
        /// an OssUrl or an ErrorMsg. The private method below reads them.
        /// </summary>
        public AliOrderPrintData[] GetPrintLabelsForOnlineOss(params string[] trackingNumberList)
        {
            return _logisticsApi.LogisticsGetprintinfosByteOss(CurrentShop, trackingNumberList);
        }

        /// <summary>
        /// Gets the label bytes for one tracking number from the print-data entries and returns the
        /// first download that succeeds. Returns null when the API gives no entries.
        /// </summary>
        private byte[] GetOnlinePrintLables(OnlineShop CurrentShop, string trackingNumber)
        {
            var getPrint =  _logisticsApi.LogisticsGetprintinfosByteOss(CurrentShop,trackingNumber);
            if (getPrint != null && getPrint.Any())
            {
                foreach (var rs in getPrint)
                {
                    var downLoad = 0;
                    // A retry loop for one entry. The first failure retries the same download
                    // once; the second failure calls GetPrintInfos for that entry's tracking
                    // number instead.
                    while (true)
                    {
                        try
                        {
                            // An error message from the API is turned into an exception so it goes
                            // through the same retry and fallback path as a failed download.
                            if (!string.IsNullOrWhiteSpace(rs.ErrorMsg)) throw new Exception(rs.ErrorMsg);

                            // Url takes priority over OssUrl. Each download uses a new WebClient
                            // with the Referer header set.
                            if (!string.IsNullOrWhiteSpace(rs.Url))
                            {
                                using (var _wc = new WebClient())
                                {
                                    _wc.Headers.Add(HttpRequestHeader.Referer, "api.cnfth.com"); //不加这句下面的句子会发生HTTP 403错误，不允许访问 
                                    return _wc.DownloadData(rs.Url);
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(rs.OssUrl))
                            {
                                using (var _wc = new WebClient())
                                {
                                    _wc.Headers.Add(HttpRequestHeader.Referer, "api.cnfth.com"); //不加这句下面的句子会发生HTTP 403错误，不允许访问 
                                    return _wc.DownloadData(rs.OssUrl);
                                }
                            }
                            else
                            {
                                // With neither URL present, an exception is thrown so the entry
                                // still goes to the retry and fallback.
                                throw new Exception();
                            }
                        }
                        catch (Exception)
                        {
                            // First failure: the counter goes to 1 and the loop repeats the same
                            // attempt.
                            if (downLoad == 0)
                            {
                                downLoad++;
                                continue;
                            }
                            if (downLoad == 1)
                            {
                                downLoad++;
                                // Second failure: the labels are requested directly for this
                                // entry's tracking number. A non-null result is returned;
                                // otherwise the original exception is rethrown to the caller.
                                byte[] pdf = _logisticsApi.GetPrintInfos(CurrentShop, new string[] { rs.TrackingNo });
                                if (pdf != null)
                                {
                                    return pdf;
                                }
                                throw;
                            }
                             
                            break;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a new PDF file in directoryName and returns its path. The file holds the label
        /// pages and, depending on the generation type, an SKU overlay on the label or an invoice
        /// appended after it.
        /// </summary>
        public string GetOnlinePrintLables(OnlineShop CurrentShop, PdfGenerationType pdf, OrderPacketInfo info, string trackingNumber,string directoryName)
        {
            // A GUID file name keeps repeated calls for the same package from overwriting each
            // other.
            string fileName = Path.Combine(directoryName, Guid.NewGuid().ToString() + ".pdf");

            // CreateDirectory does nothing when the directory already exists, so it is safe to
            // call every time.
            Directory.CreateDirectory(directoryName);

            // Gets the label bytes through the retry and fallback logic above.
            var items = GetOnlinePrintLables(CurrentShop, trackingNumber);

            var helper = new PdfHelper();

            // PdfCopy writes the output file as source documents are added; disposing the copy,
            // stream and document in nested order completes and closes the file.
            using (Document document = new Document())
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    using (PdfCopy copy = new PdfCopy(document, fs))
                    {
                        document.Open();
                        var itemsbytes = items;

                        #region 生成面单+Sku
                        // For LabelWithSku the label bytes are replaced by a version with the
                        // packet's SKU details added. Any other type keeps the original label.
                        if (pdf == PdfGenerationType.LabelWithSku)
                        {
                            itemsbytes = helper.AddPrintLableWithSku(items, info);
                        }
                        #endregion
                        // The label, plain or with SKU, always comes first in the output.
                        using (PdfReader reader = new PdfReader(itemsbytes))
                        {
                            copy.AddDocument(reader);
                        }

                        #region 生成发票 无光谱
                        // The invoice without spectrum is appended only when the packet has at
                        // least one product. A null product list also skips it because of the
                        // null-conditional check.
                        if (pdf == PdfGenerationType.PhahaSpectrum)
                        {
                            if (info.PacketOrderProductList?.Length > 0)
                            {
                                using (PdfReader reader = new PdfReader(helper.CreateInvoiceForOnline(info, 1, 1)))
                                {
                                    copy.AddDocument(reader);
                                }
                            }
                        }
                        #endregion

                        #region 生成发票 带光谱
                        // Same as above, but with the invoice layout that includes the spectrum.
                        if (pdf == PdfGenerationType.PhahaSpectrum2)
                        {
                            if (info.PacketOrderProductList?.Length > 0)
                            {
                                using (PdfReader reader = new PdfReader(helper.CreateInvoiceForOnline2(info, 1, 1)))
                                {
                                    copy.AddDocument(reader);
                                }
                            }
                        }
                        #endregion

                    }
                }
            }
            // The caller gets the full path of the written file.
            return fileName;
        }

        /// <summary>
        /// 批量翻译产品属性
        /// </summary>
        /// <param name="datas"></param>
        public void BatchProductPropertyCH(AliOrder[] datas, Action<string> setMessage, Dictionary<long, AliProduct> onlineProducts)
        {
            // A null or empty batch returns at once, with no API instances created.
            if (datas == null || datas.Length == 0) return;

            // The category attribute cache lasts only for this call. onlineProducts is passed in
            // by the caller and can be shared across calls.
            var categoryQmApi = ProductCategoryQmApi.CreaceInstance(CurrentShop);
            var categoryCache = new Dictionary<long, AliProductAttribute2ForSku[]>();

            for (int index = 0; index < datas.Length; index++)
            {
                if (setMessage != null)
                {
                    setMessage(string.Format("批量翻译产品属性 {0}/{1}.....", index + 1, datas.Length));
                }
                var order = datas[index];
                foreach (var product in order.OrderProducts)
                {
                    // Products with no product ID or no parsed SKU entries have nothing to
                    // translate.
                    if (product.ProductID <= 0 || product.AnalyzeSku == null || product.AnalyzeSku.Length == 0) continue;

                    AliProduct onlineProduct = null;
                    // A failed product lookup is swallowed and stored as null, so later orders
                    // with the same product skip it without asking the API again.
                    if (!onlineProducts.TryGetValue(product.ProductID, out onlineProduct))
                    {
                        try { onlineProduct = ProductQmApi.EnsureInstance(datas[index].CurrentShop).GetProductInfo(product.ProductID, false); }
                        catch { }
                        onlineProducts[product.ProductID] = onlineProduct;
                    }

                    if (onlineProduct == null) continue;
                    var cid = onlineProduct.CategoryId;
                    if (cid <= 0) continue;
                    AliProductAttribute2ForSku[] properties = null;
                    // Only non-null attribute results are cached, so a category that returned null
                    // is fetched again when another product has it.
                    if (!categoryCache.TryGetValue(cid, out properties))
                    {
                        var tmp = categoryQmApi.GetChildAttributesResultByPostCateIdAndPath(cid);
                        if (tmp != null)
                        {
                            properties = tmp.OfType<AliProductAttribute2ForSku>().ToArray();
                            categoryCache[cid] = properties;
                        }
                    }
                    if (properties == null) continue;
                    bool isUpdated = false;
                    var productSkus = new SkuEntity[product.AnalyzeSku.Length];
                    for (int i = 0; i < product.AnalyzeSku.Length; i++)
                    {
                        // Each SKU entry is matched to a category attribute by its Pid. Matched
                        // entries get the attribute's Chinese name; unmatched ones are copied
                        // unchanged.
                        var pproperty = properties.FirstOrDefault(s => s.Id == product.AnalyzeSku[i].Pid);
                        if (pproperty != null)
                        {
                            // The SKU is cloned before editing, so product.AnalyzeSku stays
                            // unchanged unless the save below succeeds and SKU is rewritten.
                            productSkus[i] = product.AnalyzeSku[i].Clone();
                            productSkus[i].PName = pproperty.Names.NameCn;
                            isUpdated = true;

                            #region 属性值匹配
                            var pvalues = pproperty.Values.FirstOrDefault(v => v.Id == product.AnalyzeSku[i].PValueId);
                            // The value is translated only when the attribute value with the same
                            // ID has an English name equal to the current value, ignoring case.
                            // E.g. "Red" becomes its Chinese name, while an already-Chinese value
                            // stays as it is.
                            if (pvalues != null && string.Compare(pvalues.Names.NameEn, product.AnalyzeSku[i].PValue, true) == 0)
                            {
                                productSkus[i].PValue = pvalues.Names.NameCn;
                            }
                            #endregion
                        }
                        else
                        {
                            productSkus[i] = product.AnalyzeSku[i].Clone();
                        }
                    }
                    // The SKU is saved only if at least one property name matched; a product with
                    // no matches is not written back.
                    if (isUpdated)
                    {
                        var skuRecord = AliOrderProduct.SkuSerialize(productSkus);
                        // The in-memory SKU string changes only after the database update reports
                        // success, so memory and storage stay in step.
                        if (_orderDAL.UpdateOrderProductForSku(CurrentShop, product.ID, skuRecord))
                        {
                            product.SKU = skuRecord;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors BatchProductPropertyCH in the other direction: matched property names become
        /// English, and a value is replaced only when it equals the value's Chinese name, ignoring
        /// case.
        /// </summary>
        public void BatchProductPropertyEN(AliOrder[] datas, Action<string> setMessage, Dictionary<long, AliProduct> onlineProducts)
        {
            if (datas == null || datas.Length == 0) return;

            var categoryQmApi = ProductCategoryQmApi.CreaceInstance(CurrentShop);
            var categoryCache = new Dictionary<long, AliProductAttribute2ForSku[]>();

            for (int index = 0; index < datas.Length; index++)
            {
                if (setMessage != null)
                {
                    setMessage(string.Format("批量翻译产品属性 {0}/{1}.....", index + 1, datas.Length));
                }
                var order = datas[index];
                foreach (var product in order.OrderProducts)
                {
                    if (product.ProductID <= 0 || product.AnalyzeSku == null || product.AnalyzeSku.Length == 0) continue;

                    AliProduct onlineProduct = null;
                    if (!onlineProducts.TryGetValue(product.ProductID, out onlineProduct))
                    {
                        try { onlineProduct = ProductQmApi.EnsureInstance(datas[index].CurrentShop).GetProductInfo(product.ProductID, false); }
                        catch { }
                        onlineProducts[product.ProductID] = onlineProduct;
                    }

                    if (onlineProduct == null) continue;
                    var cid = onlineProduct.CategoryId;
                    if (cid <= 0) continue;
                    AliProductAttribute2ForSku[] properties = null;
                    if (!categoryCache.TryGetValue(cid, out properties))
                    {
                        var tmp = categoryQmApi.GetChildAttributesResultByPostCateIdAndPath(cid);
                        if (tmp != null)
                        {
                            properties = tmp.OfType<AliProductAttribute2ForSku>().ToArray();
                            categoryCache[cid] = properties;
                        }
                    }
                    if (properties == null) continue;
                    bool isUpdated = false;
                    var productSkus = new SkuEntity[product.AnalyzeSku.Length];
                    for (int i = 0; i < product.AnalyzeSku.Length; i++)
                    {
                        var pproperty = properties.FirstOrDefault(s => s.Id == product.AnalyzeSku[i].Pid);
                        if (pproperty != null)
                        {
                            productSkus[i] = product.AnalyzeSku[i].Clone();
                            productSkus[i].PName = pproperty.Names.NameEn; //翻译商品属性
                            isUpdated = true;

                            #region 属性值匹配
                            var pvalues = pproperty.Values.FirstOrDefault(v => v.Id == product.AnalyzeSku[i].PValueId);
                            // The compared value is the Chinese name here, so values already in
                            // English or not found are left as they are.
                            if (pvalues != null && string.Compare(pvalues.Names.NameCn, product.AnalyzeSku[i].PValue, true) == 0)
                            {
                                productSkus[i].PValue = pvalues.Names.NameEn; //翻译属性值
                            }
                            #endregion
                        }
                        else
                        {
                            productSkus[i] = product.AnalyzeSku[i].Clone();
                        }
                    }
                    if (isUpdated)
                    {
                        var skuRecord = AliOrderProduct.SkuSerialize(productSkus);
                        if (_orderDAL.UpdateOrderProductForSku(CurrentShop, product.ID, skuRecord))
                        {
                            product.SKU = skuRecord;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 延长买家收货时间
        /// </summary>
        /// <param name="order">合并订单</param>
        /// <param name="day">天数：[10,15,30]</param>
        /// <returns></returns>
        public bool ExtendsBuyerAcceptGoodsTime(AliOrder order, int day)
        {
            // For a combined order the extension is asked for each child. The result is true if at
            // least one child succeeded, and a success record is written only for those children.
            bool flag = false;
            if (order.MergeFlag)
            {
                foreach (var childOrder in order.ChildOrders)
                {
                    if (ExtendsBuyerAcceptGoodsTime(childOrder.OrderID, day))
                    {
                        OperatingRecordBLL.Current.SaveAliOperatingRecord(childOrder.CurrentShop,
                        new OperatingRecordClass(childOrder.OrderID, DateTime.Now, OperatingRecordEnum.ExtensionOrderTime, string.Format("延长买家收货时间成功-{0}天", day)));
                        flag = true;
                    }

                }
            }
            else
            {
                // A plain order is extended by its own ID and gets a success record only if the
                // API returns true.
                if (ExtendsBuyerAcceptGoodsTime(order.OrderID, day))
                {
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop,
                        new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.ExtensionOrderTime, string.Format("延长买家收货时间成功-{0}天", day)));
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Wraps the API call so an exception becomes a failure record with the exception message
        /// and a false result, letting the loop over children go on.
        /// </summary>
        private bool ExtendsBuyerAcceptGoodsTime(long orderId, int day)
        {
            try
            {
                return OrderApi.ExtendsBuyerAcceptGoodsTime(CurrentShop, orderId, day);
            }
            catch (Exception ex)
            {
                OperatingRecordBLL.Current.SaveAliOperatingRecord(CurrentShop,
                    new OperatingRecordClass(orderId, DateTime.Now, OperatingRecordEnum.ExtensionOrderTime, string.Format("延长买家收货时间失败-{0}", ex.Message)));
                return false;
            }
        }

        /// <summary>
        /// Gives new package codes to the given packets and can clear their tracking numbers. The
        /// whole order is saved once after every packet is handled.
        /// </summary>
        public void RecreatePackageCode(AliOrder order, OrderPacketInfo[] orderPacketInfo, bool? isRemoveTrackingNumber = false)
        {
            foreach (var item in orderPacketInfo)
            {
                var oldPackageCode = item.PackageCode;
                // Only packets found in the order's own packet list get a new code. Others keep
                // theirs, so their record shows the same code as old and new.
                if (order.OrderPacketInfoList.Contains(item))
                {
                    item.PackageCode = CreateNewPackageCode(order);
                }
                var newPackageCode = item.PackageCode;
                // The nullable flag clears a tracking number only when it is exactly true; null
                // and false keep it.
                if (isRemoveTrackingNumber == true && !string.IsNullOrWhiteSpace(item.TrackingNumber))
                {
                    item.TrackingNumber = string.Empty;
                }
                // One record per packet logs the old and new code, with a note when the tracking
                // number was cleared.
                OperatingRecordBLL.Current.SaveAliOperatingRecord(order.CurrentShop,
                new OperatingRecordClass(order.OrderID, DateTime.Now, OperatingRecordEnum.CreateNewPackageCode, string.Format("由{0}重建为{1}{2}",
                                        oldPackageCode, newPackageCode, isRemoveTrackingNumber == true ? ",并且清空运单号" : ".")));
            }
            // A single update writes every packet change together at the end; its result is not
            // checked here.
            _orderDAL.UpdateOrder(CurrentShop, order);
        }
    }
}
