/*
 * Provides business-layer operations on products: loading locally stored product details and
 * binding category attribute metadata onto their properties, fetching online SKU data, editing
 * member marks, and refreshing supply-source states. The mark methods share one pattern: build a
 * dictionary from local ID to that product's new mark list, persist it with _productDAL.SetMark,
 * and only if that succeeds push the lists into the in-memory items through UpdateMemoryDatas.
 * RemoveMark and RemoveAllMark also return a dictionary keyed by online product ID, in the shape
 * DeleteMarkService takes for the service-side removal. Most other members delegate straight to
 * _productDAL, _productAPI or an API instance bound to the current shop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.API.Contract;
using System.Collections.ObjectModel;
using GTA.Collect.Model.CollectBox;
using System.Threading;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        /// <summary>
        /// 获取本地ID指定的产品明细数据
        /// </summary>
        /// <param name="localIDs">本地ID 集合</param>
        /// <param name="way">设置获取产品明细的方式，属性解析默认是MERGE_CATEGORY</param>
        /// <returns>产品明细集合</returns>
        public AliProduct[] GetLocalProductsDetail(int[] localIDs, ReadProductPropertyWays way, Action<int, int> setProgress = null)
        {
            // A null or empty ID list returns an empty array without calling the DAL.
            if (localIDs == null || localIDs.Length == 0)
                return new AliProduct[0];

            AliProduct[] products = GetDetailProductListForDAL(localIDs.ToArray());

            // With None the products come back exactly as the DAL loaded them: no attribute
            // binding and no CategoryName.
            if (way != ReadProductPropertyWays.None)
            {
                // Attribute lists are cached per category for this call only, so ten products
                // spread over two categories cause two top-level fetches; the sub-attribute
                // fetches made inside BindAttribute are not cached.
                Dictionary<long, AliProductAttribute2[]> dictAttr = new Dictionary<long, AliProductAttribute2[]>();

                for (int i = 0; i < products.Length; i++)
                {
                    // Progress is reported before the skip checks, so every product advances the
                    // 1-based counter, e.g. 1/3, 2/3, 3/3, even when it is skipped.
                    if (setProgress != null) setProgress(i + 1, products.Length);

                    // Products with no positive category, or with neither a property list nor a
                    // SKU property list, are skipped and get no CategoryName.
                    if (products[i].CategoryId <= 0) continue;

                    if (products[i].PropertyList == null && products[i].SkuPropertyList == null)
                        continue;

                    //属性取缓存
                    AliProductAttribute2[] attrs;
                    if (!dictAttr.TryGetValue(products[i].CategoryId, out attrs))
                    {
                        attrs = CategoryBLL.GetProductAttributes(products[i].CategoryId, false, true);
                        dictAttr[products[i].CategoryId] = attrs;
                    }

                    // The category name is only set when the local leaf lookup finds the category,
                    // in the form "EnName(CnName)".
                    var category = CategoryBLL.GetLocalLeafCategoryById(products[i].CategoryId);
                    if (category != null)
                    {
                        products[i].CategoryName = category.EnName + "(" + category.CnName + ")";
                    }

                    // Top-level binding starts with a null parent path; BindAttribute builds the
                    // path as it descends.
                    BindAttribute(products[i], way, attrs, products[i].CategoryId, null);

                }
            }

            return products;
        }

        /// <summary>
        /// Binds attribute metadata onto a product's properties by matching attribute IDs,
        /// recursing into sub-attributes. SKU attributes are matched against SkuPropertyList and
        /// other attributes against PropertyList. A list-box value that has sub-attributes leads,
        /// only when way is All, to fetching the child attributes for the path of (attribute ID,
        /// value ID) pairs chosen so far and binding those in turn.
        /// </summary>
        private void BindAttribute(AliProduct product, ReadProductPropertyWays way, AliProductAttribute2[] attributeList, long categoryId, List<KeyValuePair<long, long>> parentAttrValueList)
        {
            foreach (var attr in attributeList)
            {
                if (attr is AliProductAttribute2ForSku)
                {

                    var skuAttr = attr as AliProductAttribute2ForSku;

                    if (product.SkuPropertyList != null)
                    {
                        foreach (var skuProperty in product.SkuPropertyList)
                        {
                            // Every SKU property with this attribute ID is bound, so repeated
                            // entries for one attribute each get the attribute and their own
                            // value.
                            if (skuProperty.AttrId == skuAttr.Id)
                            {
                                skuProperty.Attr = skuAttr;
                                // AttrValue becomes null when no value of the attribute has the
                                // stored value ID.
                                skuProperty.AttrValue = skuAttr.Values.FirstOrDefault(v => v.Id == skuProperty.AttrValueId);
                            }
                        }
                    }
                }
                else //非sku属性
                {
                    if (product.PropertyList != null)
                    {
                        foreach (var prop in product.PropertyList)
                        {
                            if (prop.AttrId == attr.Id)
                            {
                                prop.Attribute = attr;

                                // Values are only resolved for properties holding a value ID and
                                // for attributes that carry a value list; otherwise only the
                                // attribute itself is attached.
                                if (prop.AttrValueId.HasValue && attr is AliProductAttribute2WithChildren)
                                {
                                    var tmpAttr = (AliProductAttribute2WithChildren)attr;
                                    prop.AttributeValue = tmpAttr.Values.FirstOrDefault(v => v.Id == prop.AttrValueId.Value);

                                    // Recursion only continues from a resolved list-box value
                                    // flagged as having sub-attributes, so an unmatched value
                                    // stops the descent.
                                    if (prop.AttributeValue != null && attr is AliProductAttribute2ForListBox && prop.AttributeValue.HasSubAttr)
                                    {
                                        List<KeyValuePair<long, long>> tmpParentAttrValueList;
                                        if (parentAttrValueList == null)
                                        {
                                            tmpParentAttrValueList = new List<KeyValuePair<long, long>>();
                                        }
                                        else
                                        {
                                            // The parent path is copied rather than extended in
                                            // place, so sibling properties each build their own
                                            // path and do not see each other's pairs.
                                            tmpParentAttrValueList = new List<KeyValuePair<long, long>>(parentAttrValueList);
                                        }
                                        // Example: choosing value 200 of attribute 10 gives the
                                        // path [(10,200)]; choosing value 300 of sub-attribute 11
                                        // beneath it gives [(10,200),(11,300)].
                                        tmpParentAttrValueList.Add(new KeyValuePair<long, long>(prop.AttrId, prop.AttrValueId.Value));

                                        // Any way other than All binds only the attributes passed
                                        // in and never loads sub-attributes.
                                        if (way == ReadProductPropertyWays.All)
                                        {
                                            var subAttrs = CategoryBLL.GetProductAttributes(categoryId,
                                                tmpParentAttrValueList,
                                                false, true);

                                            BindAttribute(product, way, subAttrs, categoryId, tmpParentAttrValueList);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// 获取指定产品的流量信息
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public AliProEverydayBusinessInfo[] GetTrafficByProductId(long productId)
        {
            // The API instance is obtained for the current shop, so results depend on which shop
            // is active.
            var api = ProductTrafficApi.EnsureInstance(CurrentShop);
            return api.GetTrafficByProductId(productId);
        }

        /// <summary>
        /// 保存产品业务信息
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public bool SaveProductBusinessInfo(AliProductItem product)
        {
            // The product and its ProductBusinessInfo are passed separately to the DAL.
            return _productDAL.SaveProductBusinessInfo(product, product.ProductBusinessInfo);
        }

        /// <summary>
        /// 获取本地ID对应产品已使用的自定义属性名称
        /// </summary>
        /// <param name="localIds"></param>
        /// <returns></returns>
        public List<string> GetUsedCustomPropertyNameListByLocalIds(int[] localIds)
        {
            List<string> list = _productDAL.GetCustomPropertyNameListByLocalIds(localIds);
            return list;
        }



        /// <summary>
        /// Passes the local IDs straight to the DAL and returns its result unchanged.
        /// </summary>
        public List<ReadOnlyCollection<DeTailLocale>> SelecDeTailLocaleNew(params int[] localIds)
        {
            return _productDAL.SelecDeTailLocaleNew(localIds);
        }
        /// <summary>
        /// SELEC全国报价
        /// </summary>
        /// <param name="localIds"></param>
        /// <returns></returns>
        public Dictionary<int, NationalQuoteConfiguration> SelectNationalQuotes(int[] localIds)
        {
            // The result dictionary is keyed by int, the same type as the local IDs passed in.
            return _productDAL.SelectNationalQuotes(localIds);
        }

        /// <summary>
        /// 当前产品sku价格
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public static ReadOnlyCollection<AliProductSkuPrice> GetProductSkuPropertyList(OnlineShop currentShop, long productId)
        {
            //从产品缓存中获取产品，如果没有，重新获取。

            AliProduct product;
            // productCache is shared static state keyed by online product ID; a miss fetches the
            // product from the API and keeps it, so later calls reuse the same instance and the
            // binding below changes that cached object.
            if (!productCache.TryGetValue(productId, out product))
            {
                product = ProductQmApi.EnsureInstance(currentShop).GetProductInfo(productId, true);
                productCache.Add(productId, product);
            }

            // Products with no SKU properties return null, not an empty collection.
            if (product.SkuPropertyList != null && product.SkuPropertyList.Count > 0)
            {
                // The category attributes are fetched on every call, even when the product came
                // from the cache.
                var attributeArray =
                    ProductCategoryQmApi.CreaceInstance(currentShop)
                        .GetChildAttributesResultByPostCateIdAndPath(product.CategoryId, null, false, true);
                foreach (var item in attributeArray)
                {
                    if (item is AliProductAttribute2ForSku)
                    {
                        var att2 = (AliProductAttribute2ForSku)item;
                        foreach (var skuProperty in product.SkuPropertyList)
                        {
                            if (att2.Id == skuProperty.AttrId)
                            {
                                skuProperty.Attr = att2;
                                skuProperty.AttrValue =
                                    att2.Values.FirstOrDefault(s => s.Id == skuProperty.AttrValueId);
                            }
                        }
                    }
                }
                // The SKU properties are bound before the price list is returned, so the cached
                // product's SKU properties carry attribute and value objects afterwards.
                return product.SkuPriceList;
            }
            return null;
        }

        /// <summary>
        /// 根据类目ID查询尺码表信息
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public ProductSizeChart[] GetSizeChartList(long categoryId)
        {
            // Size charts come from the product API by category, not from local storage.
            return _productAPI.GetSizeChartInfoByCategoryId(categoryId);
        }

        /// <summary>
        /// 根据列表ID查询产品明细 接口调用 不保存到内存和数据库
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public AliProduct[] GetProductListByLocalId(int[] ids)
        {
            // Same DAL read as GetLocalProductsDetail, but without its null or empty check and
            // without any attribute binding.
            return GetDetailProductListForDAL(ids);
        }

        /// <summary>
        /// 添加标记
        /// </summary>
        /// <param name="products"></param>
        /// <param name="marks"></param>
        /// <returns></returns>
        public bool AddMark(AliProductItem[] products, params MemberMark[] marks)
        {
            // Keys are local IDs (product.ID); values are each product's complete new mark list,
            // not just the additions.
            var dict = new Dictionary<long, IList<MemberMark>>();
            var freshMarks = new MemberMark[marks.Length];
            // Every mark is replaced by the result of Clone(false) stamped with the current time,
            // and those same stamped objects are shared by all products in this call.
            for (int i = 0; i < marks.Length; i++)
            {
                freshMarks[i] = marks[i].Clone(false);
                freshMarks[i].MarkDateTime = DateTime.Now;
            }

            foreach (var product in products)
            {
                if (product.Marks != null)
                {
                    var ms = new List<MemberMark>(product.Marks);
                    foreach (var mark in freshMarks)
                    {
                        // Marks are upserted by SeqId: an existing one is replaced at its position
                        // and a new one is appended, e.g. [1,2] plus marks 2 and 3 gives [1,2',3].
                        var index = ms.IndexOf(tmp => tmp.SeqId == mark.SeqId);
                        if (index == -1)
                        {
                            ms.Add(mark);
                        }
                        else
                        {
                            ms[index] = mark;
                        }
                    }
                    // Every product gets an entry, even if its list ends up equal to the old one.
                    dict[product.ID] = ms;
                }
                else
                {
                    dict[product.ID] = new List<MemberMark>(freshMarks);
                }
            }

            // In-memory items are only updated after the save succeeds; on false they keep their
            // old marks.
            if (_productDAL.SetMark(CurrentShop, dict))
            {
                //数据在内存中更新，但并不通知界面。数据在界面显示时更新
                UpdateMemoryDatas(products, dict);

                return true;
            }

            return false;
        }

        /// <summary>
        /// 移除标记
        /// </summary>
        /// <param name="products"></param>
        /// <param name="mark"></param>
        /// <returns></returns>
        public bool RemoveMark(AliProductItem[] products, MemberMark mark, out Dictionary<long, IList<MemberMark>> marks)
        {
            // dict holds only products that actually lost the mark, while marks collects the
            // removed mark for every product with a non-null Marks list, keyed by online product
            // ID for DeleteMarkService.
            var dict = new Dictionary<Int64, IList<MemberMark>>();
            marks = new Dictionary<Int64, IList<MemberMark>>();
            foreach (var product in products)
            {
                if (product.Marks != null)
                {
                    var ms = new List<MemberMark>(product.Marks);
                    var result = ms.RemoveAll(tmp => tmp.SeqId == mark.SeqId);

                    if (result > 0)
                    {
                        dict[product.ID] = ms;
                    }
                    // Products without an online ID all fall under key 0 and only the first is
                    // kept; DeleteMarkService skips key 0.
                    if (!marks.ContainsKey(product.ProductId.GetValueOrDefault()))
                    {
                        marks.Add(product.ProductId.GetValueOrDefault(), new List<MemberMark>() { mark });
                    }
                }
            }

            // SetMark is called even when no product had the mark and dict is empty.
            if (_productDAL.SetMark(CurrentShop, dict))
            {
                //数据在内存中更新，但并不通知界面。数据在界面显示时更新
                UpdateMemoryDatas(products, dict);

                return true;
            }

            return false;
        }


        /// <summary>
        /// Works as a toggle over the selection: if any product lacks the mark it is added to those
        /// products only; only when every product already has it is it removed from all. Example:
        /// three products, two marked, gives the third the mark; all three marked removes it from
        /// each. The mark is added as passed, without the clone and timestamp that AddMark applies.
        /// </summary>
        public bool ModifyMark(AliProductItem[] products, MemberMark mark)
        {
            var dict = new Dictionary<Int64, IList<MemberMark>>();
            foreach (var product in products)
            {
                if (product.Marks != null)
                {
                    if (!product.Marks.Contains(m => m.SeqId == mark.SeqId))
                    {
                        var ms = new List<MemberMark>(product.Marks);
                        ms.Add(mark);
                        dict[product.ID] = ms;
                    }
                }
                else
                {
                    // A product with null Marks gets a new list holding just this mark.
                    var ms = new List<MemberMark>();
                    ms.Add(mark);
                    dict[product.ID] = ms;
                }
            }

            // An empty dict after the first pass means no product needed the mark added, which is
            // what switches this call to removal.
            if (dict.Keys.Count == 0)
            {
                foreach (var product in products)
                {
                    if (product.Marks != null)
                    {
                        var ms = new List<MemberMark>(product.Marks);
                        var result = ms.RemoveAll(tmp => tmp.SeqId == mark.SeqId);

                        if (result > 0)
                        {
                            dict[product.ID] = ms;
                        }
                    }
                }
            }

            // As in AddMark, in-memory marks change only after a successful save.
            if (_productDAL.SetMark(CurrentShop, dict))
            {
                //数据在内存中更新，但并不通知界面。数据在界面显示时更新
                UpdateMemoryDatas(products, dict);

                return true;
            }

            return false;
        }

        /// <summary>
        /// 移除所有标记
        /// </summary>
        /// <param name="products"></param>
        /// <returns></returns>
        public bool RemoveAllMark(AliProductItem[] products, out Dictionary<long, IList<MemberMark>> marks)
        {
            // Only marks of type System are stripped; other mark types stay in the saved lists.
            var dict = new Dictionary<Int64, IList<MemberMark>>();
            marks = new Dictionary<Int64, IList<MemberMark>>();
            foreach (var product in products)
            {
                if (product.Marks != null)
                {
                    var type = MarkType.System;
                    var ms = new List<MemberMark>(product.Marks);
                    var result = ms.RemoveAll(tmp => tmp.MType == type);

                    if (result > 0)
                    {
                        dict[product.ID] = ms;
                    }
                    // Unlike RemoveMark, the output holds a copy of the product's whole original
                    // mark list, including non-System marks, keyed by online ID, with products
                    // lacking one sharing key 0.
                    if (!marks.ContainsKey(product.ProductId.GetValueOrDefault()))
                    {
                        marks.Add(product.ProductId.GetValueOrDefault(), new List<MemberMark>(product.Marks));
                    }
                }
            }

            // dict holds only products that lost at least one System mark.
            if (_productDAL.SetMark(CurrentShop, dict))
            {
                //数据在内存中更新，但并不通知界面。数据在界面显示时更新
                UpdateMemoryDatas(products, dict);

                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新内存中的数据
        /// </summary>
        /// <param name="products"></param>
        /// <param name="dict"></param>
        private void UpdateMemoryDatas(AliProductItem[] products, Dictionary<long, IList<MemberMark>> dict)
        {
            // Only products present in dict are touched. Send blocks until the delegate has run on
            // the thread owning the application's synchronization context, so the items are
            // updated when this method returns. Each product is given a new MarkCollection built
            // from its list.
            foreach (var product in products)
            {
                IList<MemberMark> value;
                if (dict.TryGetValue(product.ID, out value))
                {
                    AppContext.asyncOperation.SynchronizationContext.Send(args =>
                    {
                        var values = (object[])args;
                        ((AliProductItem)values[0]).Marks = (MarkCollection)values[1];
                    }, new object[] { product, new MarkCollection(value) });
                }
            }
        }


        /// <summary>
        /// 批量添加服务标记
        /// </summary>
        /// <param name="products"></param>
        /// <param name="mark"></param>
        /// <returns>返回服务标记添加失败的产品ID</returns>
        public List<long> AddMarkService(AliProductItem[] products, MemberMark[] mark)
        {
            // A null or empty product array returns null rather than an empty list, so callers
            // must handle both.
            if (products != null && products.Any())
            {
                var failList = new List<long>();
                foreach (var aliProduct in products)
                {
                    // Products without an online ID are neither sent nor reported as failed.
                    if (aliProduct.ProductId.HasValue)
                    {
                        try
                        {
                            var client = ApiClient.GetProductClient();
                            // One call per product sends the SeqIds of every mark passed in; a
                            // false result and any exception both count that product as failed.
                            if (!client.AddOrUpdateProductMark(CurrentShop.ShopId, aliProduct.ProductId.GetValueOrDefault(), mark.Select(s => s.SeqId).ToList()))
                            {
                                failList.Add(aliProduct.ProductId.GetValueOrDefault());
                            }
                        }
                        catch (Exception)
                        {
                            failList.Add(aliProduct.ProductId.GetValueOrDefault());
                        }
                    }
                }
                return failList;
            }
            return null;
        }


        /// <summary>
        /// 批量删除服务标记
        /// </summary>
        /// <param name="marks"></param>
        /// <returns>返回删除失败的产品ID集合</returns>
        public List<long> DeleteMarkService(Dictionary<long, IList<MemberMark>> marks)
        {
            // Null or empty input returns null rather than an empty list.
            if (marks != null && marks.Any())
            {
                var failList = new List<long>();
                foreach (var mark in marks)
                {
                    var ids = (mark.Value.Select(t => t.SeqId).ToList());
                    // Entries under key 0 or with no marks are skipped without being reported as
                    // failed.
                    if (mark.Key != 0 && ids.Any())
                    {
                        try
                        {
                            var client = ApiClient.GetProductClient();
                            // A false result and an exception both add the product ID to the
                            // failure list, so the loop continues with the remaining products.
                            if (!client.DeleteProductMark(CurrentShop.ShopId, mark.Key, mark.Value.Select(t => t.SeqId).ToList()))
                            {
                                failList.Add(mark.Key);
                            }
                        }
                        catch (Exception)
                        {
                            failList.Add(mark.Key);
                        }
                    }
                }
                return failList;
            }
            return null;
        }

        /// <summary>
        /// 保存标记
        /// 
        /// 先保存到本地数据  再刷新产品列表
        /// </summary>
        /// <param name="item"></param>
        public bool SaveProductMarks(AliProductItem item)
        {
            // The dictionary is new, so the check always passes and the entry is always added
            // under the local ID; item.Marks must not be null because the List constructor throws
            // on null.
            var dict = new Dictionary<Int64, IList<MemberMark>>();
            if (!dict.ContainsKey(item.ProductId.GetValueOrDefault()))
            {
                dict.Add(item.ID, new List<MemberMark>(item.Marks));
            }

            if (_productDAL.SetMark(CurrentShop, dict))
            {
                // After a successful save the item is read again by its local ID and inserted into
                // or replaced in SummaryProducts using AliProductItem.Compare.
                this.SummaryProducts.InsertOrReplaceForThread(this.GetProductItemByID(item.ID, false), AliProductItem.Compare);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 刷新产品货源上下架状态
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public void RefreshProductSupplyState(AliProductItem[] items, JSON.GTA.Tasks.GTATask task)
        {
            // Only products that have sources and whose source list is saved count as succeeded;
            // the rest are counted afterwards as having no source.
            int succeed = 0;
            int fail = 0;

            // Per-source query errors are caught inside the loop and recorded as a state, so only
            // an exception escaping elsewhere, such as from the save, reaches this handler; it
            // ends the loop and counts one failure.
            try
            {
                if (items != null && items.Any())
                {
                    foreach (var product in items)
                    {
                        task.Message = string.Format("正在刷新产品:【{0}】货源..", product.ProductId);

                        // Products with a null or empty source list are skipped and end up in the
                        // no-source count.
                        if (product.SourceList != null && product.SourceList.Any())
                        {
                            foreach (var source in product.SourceList)
                            {
                                //是否阿里巴巴URL
                                if (Regex.IsMatch(source.Uri, regex))
                                {
                                    try
                                    {
                                        //采集API只检查上下架状态
                                        var state = CollectAPI.CreateInstance().QueryAliBabaProState(source.Uri);

                                        //查询抓取服务，获取相应货源的状态，并不正确描述信息
                                        if (state == "published")
                                        {
                                            source.StateName = "销售中";
                                        }
                                        else if (state == "modified")
                                        {
                                            source.StateName = "修改";
                                        }
                                        else if (state == "new")
                                        {
                                            source.StateName = "新发";
                                        }
                                        else
                                        {
                                            source.StateName = "下架";
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        //产品已下架的判断
                                        if (ex.Message.Contains("下架"))
                                        {
                                            source.StateName = "下架";
                                        }
                                        else
                                        {
                                            source.StateName = "查询失败";
                                        }
                                    }
                                }
                            }
                            // The whole list is saved under the online product ID (0 when absent)
                            // and the local ID, and the product then counts as succeeded.
                            _productDAL.SaveProductSourceList(product.ProductId.GetValueOrDefault(), product.ID, product.SourceList);
                            succeed++;
                        }
                    }
                }
            }
            catch (Exception )
            {
                fail++;
            }

            // items must be non-null here because its Length is read. The remainder counts every
            // item neither saved nor failed. Example: five items, the first saved, the second
            // without sources, and the third throwing on save gives succeed 1, fail 1 and a
            // remainder of 3, which includes the two items never reached.
            var none = items.Length - succeed - fail;
            if (none == 0)
            {
                task.Message = string.Format("总共{0}个产品,成功：{1},失败：{2}", items.Length, succeed, fail);
            }
            else
            {
                task.Message = string.Format("总共{0}个产品,成功：{1},失败：{2},无货源:{3}", items.Length, succeed, fail, none);
            }
        }

        private void _webClient_Skipped(object sender, RequsetSkippedEventArgs e)
        {
            // Only skipped requests raised by this instance's own _webClient are handled; others
            // are ignored.
            if (this._webClient == sender)
            {
                string cookies = string.Empty;
                try
                {
                    // Login errors are swallowed, so a failed login shows up as an empty cookie
                    // string.
                    cookies = WebLoginHelper.Login(e.SkippedUri.OriginalString);
                }
                catch (Exception ) { }

                // Cookies from the login are set for the request's SourceValue; without cookies
                // the handler throws instead.
                if (!string.IsNullOrEmpty(cookies))
                {
                    this._webClient.SetCookies(e.SourceValue, cookies);

                    //需要让下一次请求跳过，免得死循环
                    e.IsHandle = true;
                }
                else
                {
                    throw new Exception("登录异常！");
                }
            }
        }

        /// <summary>
        /// 判断当前关键字是否被绑定
        /// </summary>
        /// <param name="text">关键字内容</param>
        /// <returns></returns>
        public List<long> SelectDEFINITION_NAME(string text)
        {
            // Looks up the given keyword text through the DAL and returns its list of long IDs.
            return _productDAL.SelectDEFINITION_NAME(text);
        }

        /// <summary>
        /// 根据产品ID获取SKUs颜色图片
        /// </summary>
        /// <param name="proId"></param>
        /// <returns></returns>
        public List<string> SelectSkuImagesById(int proId)
        {
            // The ID is an int, so this expects a local product ID rather than an online product
            // ID.
            return _productDAL.SelectSkuImagesById(proId);
        }
    }
}
