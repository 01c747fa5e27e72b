/*
 * Downloads products, product groups, category names and SKU attributes from an AliExpress shop
 * through the Qimen SDK, and pushes SKU stock changes and logistics queries back through it. Every
 * call obtains a client from CreateQmApi, which checks the shop's purchase and authorization state
 * and logs in again if needed. Each request and its response body are logged through LoggerInfo.
 * Product downloads page through product ids and fetch each product's details through a Multitask
 * worker set, then enrich them from per-instance caches of category names and attributes. Group
 * lists are kept in the static ProductInfo.Groups.
 */
using MS.Qm.Sdk.Extension.AliExpress;
using MS.Qm.SDK.Common;
using QimenCloud.Api.scene6h9hgk3463.Request;
using QimenCloud.Api.scene6h9hgk3463.Response;
using QimenCloud.Api.sceneqimen.Request;
using QimenCloud.Api.sceneqimen.Response;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Exceptions;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MS.Qm.Sdk;
using JSON.GTA.API.Contract;
using QimenCloud.Api;

namespace JSON.GTA.ControlLibrary
{
    public class AliQmApi : IDownLoadProduct
    {
        public event EventHandler DownProductProgressMessage;
        /// <summary>
        /// Raises DownProductProgressMessage with the message text passed as the sender argument,
        /// so listeners must read the message from sender rather than from the event args;
        /// DownloadProduct passes null args.
        /// </summary>
        protected virtual void OnProgressMessage(string message, EventArgs e)
        {
            if (DownProductProgressMessage != null)
            {
                DownProductProgressMessage(message, e);
            }
        }

        /// <summary>
        /// Cache of category id to a two-element array of Chinese and English category names,
        /// filled on first use by GetCategoryInfo; it lives only as long as this instance, and
        /// Current creates a new instance on every access.
        /// </summary>
        private readonly Dictionary<long, string[]> _aliProductCategoryName = new Dictionary<long, string[]>();
        /// <summary>
        /// Cache of category id to that category's SKU attributes; every entry comes from
        /// AliProductAttributes, which stores only AliProductAttribute2ForSku objects, so the cast
        /// in SetProductGroutNameAndSkuAttrName holds for cached entries.
        /// </summary>
        private readonly Dictionary<long, AliProductAttribute2[]> _aliProductAttributes = new Dictionary<long, AliProductAttribute2[]>();
        public static ILog Logger = LogProvider.GetCurrentClassLogger();
        private AliQmApi()
        {

        }
        /// <summary>
        /// Returns a fresh instance on each read, so callers that want the caches reused must keep
        /// the returned object.
        /// </summary>
        public static IDownLoadProduct Current
        {
            get { return new AliQmApi(); }
        }
        /// <summary>
        /// Builds a Qimen client for the shop after checking that it is purchased, using the local
        /// check first and the remote shop client second. An authorized shop gets a client straight
        /// away. Otherwise the method logs in and calls itself with one fewer retry. With the
        /// default of 3, that allows at most three login attempts before UnauthorizedException.
        /// </summary>
        private static QimenTools CreateQmApi(OnlineShop currentShop, int retryCount = 3)
        {
            // Sets the static QimenTools flag, so it affects every client created afterwards, not
            // only this one.
            if (AppContext.ApiVersion== ApiVersion.Ali)
            {
                QimenTools.IsQiMen = true;
            }
            if (!AppContext.CheckUpShopIsPurchase(currentShop.ShopIdentity) && !ApiClient.GetShopClient().GetPurchase(currentShop.ShopIdentity))
            {
                throw new Exception("当前店铺(" + currentShop.Nickname + ")未购买，请先购买！");
            }
            if (currentShop.Authrized)
            {
                return new QimenTools(currentShop.ShopIdentity, new UserInfo(AppContext.AccountId, AppContext.AccountName, AppContext.AccountPassword), false);
            }
            else if (retryCount > 0 && AliShopBLL.Current.Login(currentShop))
            {
                return CreateQmApi(currentShop, retryCount - 1);
            }
            else
            {
                throw new UnauthorizedException();
            }
        }

        /// <summary>
        /// Writes the API name, the request parameters and the raw response body as one info line;
        /// reponse must be non-null because Body is read unconditionally.
        /// </summary>
        public static void LoggerInfo(string apiName,IDictionary<string,string> dictParam, QimenCloudResponse reponse)
        {
            Logger.Info($"奇门请求参数：{apiName} => {ParamToString(dictParam)} ---> 奇门返回结果：{reponse.Body}");
        }

        /// <summary>
        /// Joins the pairs as "key:value, " with a trailing separator. For example, {Id:5,
        /// PageSize:10} becomes "Id:5, PageSize:10, ".
        /// </summary>
        private static string ParamToString(IDictionary<string,string> parDict)
        {
            var sb = new StringBuilder();
            foreach (var item in parDict)
            {
                sb.Append(item.Key + ":" + item.Value + ", ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Loads the shop's product groups into the static ProductInfo.Groups as a two-level tree,
        /// with parents holding their children. The API is called and logged every time, but the
        /// result is discarded when Groups already holds a non-empty list, so the first non-empty
        /// load wins.
        /// </summary>
        private void GetProductGroups(OnlineShop shop)
        {
            var request = new AliexpressProductProductgroupsGetRequest() { Id = shop.ShopIdentity };
            var reponse = CreateQmApi(shop).ProductProductgroupsGet(request);
            LoggerInfo(request.GetApiName(),request.GetParameters(),reponse);
            if (ProductInfo.Groups != null && (ProductInfo.Groups as List<AliProductGroup>).Count > 0)
                return;
            if (reponse != null)
            {
                var groups = new List<AliProductGroup>();
                if (reponse.Result?.TargetList != null && reponse.Result.TargetList.Any())
                {
                    foreach (var item in reponse.Result.TargetList)
                    {
                        long groupId = item.GroupId;
                        string groupName = item.GroupName;
                        // Parents with id 0 or less, or with an empty name, are dropped together
                        // with their children; child ids that fail conversion become 0, and child
                        // names are not trimmed.
                        if (groupId > 0 && !String.IsNullOrEmpty(groupName))
                        {
                            if (item.ChildGroupList != null && item.ChildGroupList.Any())
                            {
                                groups.Add(new AliProductGroup(groupId, groupName.Trim(), item.ChildGroupList.Select(s => new AliProductGroup(ConvertExt.ToInt64(s.GroupId, 0), s.GroupName, null)).ToList()));
                            }
                            else
                            {
                                groups.Add(new AliProductGroup(groupId, groupName.Trim(), null));
                            }
                        }
                    }
                }
                ProductInfo.Groups = groups;
            }
        }
        /// <summary>
        /// Pages through product ids for each requested status in turn, with 10 per page, and
        /// collects full product details for every page. It returns null rather than a partial
        /// array when the worker is cancelled, and GroupId narrows the query to one group when set.
        /// </summary>
        public ProductInfo[] DownloadProduct(ShopInfo shop, ProductStatus[] status,long? GroupId ,BackgroundWorker work)
        {
            var currentShop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == shop.ShopId);
            GetProductGroups(currentShop);
            var products = new List<ProductInfo>();
            foreach (ProductStatus item in status)
            {
                int pageSize = 10;
                // pageCount starts at 1 so the first page is always requested; it is replaced by
                // the real count once page 1 answers.
                for (int pageIndex = 1, pageCount = 1; pageIndex <= pageCount; pageIndex++)
                {
                    if (work.CancellationPending)
                    {
                        return null;
                    }
                    int retryCount = 0;
                    // Each attempt rebuilds the request and a fresh client. Failures inside the
                    // try block are retried three times, which makes four attempts in all, before
                    // the wrapped exception is thrown. Failures in CreateQmApi or logging are not
                    // retried.
                    while (true)
                    {
                        AliexpressPostproductFindproductinfolistqueryRequest requert = new AliexpressPostproductFindproductinfolistqueryRequest()
                        {
                            Id = currentShop.ShopIdentity,
                            AeopAEProductListQuery_ = new AliexpressPostproductFindproductinfolistqueryRequest.AeopAeProductListQueryDomain
                            {
                                CurrentPage = pageIndex,
                                PageSize = pageSize,
                                ProductStatusType = item.ToString(),
                                GroupId = GroupId
                            }
                        };

                        var reponse = CreateQmApi(currentShop).PostproductFindproductinfolistquery(requert);

                        LoggerInfo(requert.GetApiName(),requert.GetParameters(),reponse);

                        try
                        {
                            if (pageIndex == 1)
                            {
                                // Ceiling division of the total count by the page size. For
                                // example, ProductCount 25 with pageSize 10 gives (25 + 9) / 10 =
                                // 3 pages, and 20 gives exactly 2.
                                pageCount = ((int)reponse.Result.ProductCount + pageSize - 1) / pageSize;
                            }
                            var ids = reponse.Result.AeopAEProductDisplayDTOList.Select(s => s.ProductId);
                            products.AddRange(syncSetProductDetail(currentShop, ids.ToArray()));
                            string message = String.Format("正在下载产品第{0}页,共{1}页", pageIndex, pageCount);
                            OnProgressMessage(message, null);
                        }
                        catch (Exception ex)
                        {
                            Logger.DebugException("同步产品失败！", ex);
                            if (retryCount < 3)
                            {
                                retryCount++;
                                continue;
                            }
                            throw new Exception("同步产品失败，请稍后重试！", ex);
                        }
                        // Reached only after a successful page, ending the retry loop so the outer
                        // loop moves to the next page.
                        break;
                    }
                }
            }
            return products.ToArray();
        }

        /// <summary>
        /// Fetches details for a caller-supplied list of ids without paging or group loading.
        /// </summary>
        public ProductInfo[] DownloadSpecificProduct(ShopInfo shop, long[] productIds)
        {
            var currentShop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == shop.ShopId);
            return syncSetProductDetail(currentShop, productIds);
        }

        /// <summary>
        /// Fetches each product's details through a Multitask built with 5 and the id list, then
        /// blocks in WaitAll until all ids are processed. Null or empty ids give an empty array.
        /// </summary>
        private ProductInfo[] syncSetProductDetail(OnlineShop currentShop, long[] productIds)
        {
            var aliProducts = new List<ProductInfo>();
            if (productIds != null && productIds.Any())
            {
                using (var multiTask = new Multitask<long, ProductInfo[]>(5, productIds, proId =>
                {
                    var products = GetProduct(currentShop, proId);
                    // The delegate runs once per id and appends to one shared list, so the lock
                    // keeps concurrent appends from corrupting it.
                    lock (aliProducts)
                    {
                        aliProducts.AddRange(products);
                    }
                   return products;
                }))
                {
                    multiTask.WaitAll();
                }
            }
            return aliProducts.ToArray();
        }
        /// <summary>
        /// Requests one product by id, maps the response into ProductInfo objects, and then fills
        /// in declare names and SKU attribute text.
        /// </summary>
        private ProductInfo[] GetProduct(OnlineShop currentShop, long productId)
        {
            AliexpressPostproductFindaeproductbyidRequest request = new AliexpressPostproductFindaeproductbyidRequest()
            {
                Id = currentShop.ShopIdentity,
                ProductId = productId
            };
            var reponse = CreateQmApi(currentShop).PostproductFindaeproductbyid(request);
            LoggerInfo(request.GetApiName(), request.GetParameters(), reponse);
            var aliProducts = AliQmMapping.Mapping(reponse);
            return SetProductGroutNameAndSkuAttrName(aliProducts, currentShop);
        }

        /// <summary>
        /// For each product with a category, sets the declare names from the cached category names.
        /// When the product has attributes, it also resolves each attribute id and value id to
        /// display text and rewrites Name to list them. For example, "Shirt" with Color=Red and
        /// Size=M becomes "Shirt(Color:Red   Size:M)". The products are modified in place and the
        /// same array is returned.
        /// </summary>
        private ProductInfo[] SetProductGroutNameAndSkuAttrName(ProductInfo[] products, OnlineShop shop)
        {
            foreach (var item in products)
            {
                if (item.CategoryId != null)
                {
                    string[] value;
                    // Looks up the cache before calling the API, so each category is fetched once
                    // per instance, and each result is stored.
                    if (!_aliProductCategoryName.TryGetValue(item.CategoryId.Value, out value))
                    {
                        value = GetCategoryInfo(item.CategoryId.Value,shop);
                        _aliProductCategoryName[item.CategoryId.Value] = value;
                    }
                    item.CHDeclareName = value[0];
                    item.ENDeclareName = value[1];
                    if (item.Attributes != null && item.Attributes.Length > 0)
                    {
                        var sb = new StringBuilder();
                        sb.Append(item.Name + "(");
                        AliProductAttribute2[] arr;
                        if (!_aliProductAttributes.TryGetValue(item.CategoryId.Value, out arr))
                        {
                            arr = GetCategoryAttribute(item.CategoryId.Value,shop);
                            _aliProductAttributes[item.CategoryId.Value] = arr;
                        }
                        for (int i = 0; i < item.Attributes.Length; i++)
                        {
                            // Attributes whose id is not in the category's SKU attribute list are
                            // skipped and keep their existing name and value.
                            var attribute = (AliProductAttribute2ForSku)arr.FirstOrDefault(a => a.Id == item.Attributes[i].Id);
                            if (attribute == null) continue;
                            item.Attributes[i].AttributeName = attribute.DisplayName;
                            // Uses the Chinese name of the matching value, or null when the value
                            // id is not listed for the attribute.
                            item.Attributes[i].AttributeValue = attribute.Values.FirstOrDefault(v => v.Id == item.Attributes[i].ValueId)?.Names.NameCn;
                            // The three-space separator goes before every attribute except index
                            // 0, so the first written entry can carry a separator if index 0 was
                            // skipped.
                            if (i != 0) sb.Append("   ");
                            sb.Append(item.Attributes[i].AttributeName);
                            sb.Append(":");
                            // A custom attribute value, when present and not blank, is shown
                            // instead of the resolved value name.
                            if (String.IsNullOrWhiteSpace(item.Attributes[i].CustuomAttrValue))
                                sb.Append(item.Attributes[i].AttributeValue);
                            else
                                sb.Append(item.Attributes[i].CustuomAttrValue);
                        }
                        sb.Append(")");
                        item.Name = sb.ToString();
                    }
                }
            }
            return products;
        }
        /// <summary>
        /// Returns the category's names as [Chinese, English] from the first entry of the response.
        /// It returns null when the response, its result or its category list is missing or empty.
        /// Names is a JSON object whose property names are language keys.
        /// </summary>
        private string[] GetCategoryInfo(int categoryId, OnlineShop shop)
        {
            var proTool = CreateQmApi(shop);
            AliexpressCategoryGetpostcategorybyidRequest request = new AliexpressCategoryGetpostcategorybyidRequest()
            {
                Id = shop.ShopIdentity,
                Param0 = categoryId
            };

            var reponse=proTool.CategoryGetpostcategorybyid(request);
            LoggerInfo(request.GetApiName(), request.GetParameters(), reponse);
            if (reponse == null || reponse.Result == null || reponse.Result.AeopPostCategoryList == null || !reponse.Result.AeopPostCategoryList.Any())
            {
                return null;
            }
            var info = reponse.Result.AeopPostCategoryList[0];
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (var jtoken in JsonConvert.DeserializeObject<JObject>(info.Names).Children().ToList())
            {
                var jProp = jtoken as JProperty;
                if (jProp != null)
                {
                    string name = jProp.Name;
                    string value = jProp.Value.ToString();
                    dict.Add(name, value);
                }
            }
            // Dictionary indexing throws KeyNotFoundException if either the "zh" or "en" property
            // is absent.
            return new[] { dict["zh"], dict["en"] };
        }
        /// <summary>
        /// Loads the category's child attributes and returns only the SKU ones; an empty array,
        /// never null, is returned when the response or its result is missing.
        /// </summary>
        private AliProductAttribute2[] GetCategoryAttribute(long cateId, OnlineShop shop)
        {
            AliexpressCategoryGetchildattributesresultbypostRequest request = new AliexpressCategoryGetchildattributesresultbypostRequest()
            {
                Id = shop.ShopIdentity,
                Param1 = cateId.ToString()
            };
            var reponse = CreateQmApi(shop).CategoryGetchildattributesresultbypost(request);
            LoggerInfo(request.GetApiName(), request.GetParameters(), reponse);
            AliProductAttribute2[] attributes = new AliProductAttribute2[0];
            if (reponse?.Result != null)
            {
                attributes = AliProductAttributes(reponse.Result);
            }
            return attributes;
        }

        /// <summary>
        /// Converts every attribute in the result but adds only those marked Sku. Each is built as
        /// an AliProductAttribute2ForSku with its values and Chinese/English names parsed from the
        /// Names JSON.
        /// </summary>
        private AliProductAttribute2[] AliProductAttributes(AliexpressCategoryGetchildattributesresultbypostResponse.AeopAttributeResponseDomain result)
        {
            var attrInfos = new List<AliProductAttribute2>();
            for (int i = 0; i < result.Attributes.Count(); i++)
            {
                var item = result.Attributes[i];
                AliProductAttributeShowTypes showType;
                // When the show type string does not match the enum, TryParse leaves showType at
                // the enum's default value and the attribute is still kept.
                Enum.TryParse(item.AttributeShowTypeValue, out showType);
                bool visible = item.Visible;
                bool keyAttributes = item.KeyAttribute;
                long id = item.Id;
                var values = GetAttributeValueList(item.Values) as List<AliProductAttributeValue2>;
                JObject deserialize = JsonConvert.DeserializeObject<JObject>(item.Names);
                // Value<string> yields null for a missing language key, so a name may carry null
                // for one language.
                AliNames2 names = GetAttributeNames(deserialize.Value<string>("zh"), deserialize.Value<string>("en")) as AliNames2;
                string inputType = item.InputType;
                bool required = item.Required;
                if (item.Sku)
                {
                    var spec = (int)item.Spec;
                    bool customizedName = item.CustomizedName;
                    bool customizedPic = item.CustomizedPic;
                    string skuStyleValue = item.SkuStyleValue;
                    attrInfos.Add(new AliProductAttribute2ForSku(id, names, showType, inputType, keyAttributes, required, visible, values, spec, customizedName, customizedPic, skuStyleValue));
                }
            }
            return attrInfos.ToArray();
        }

        /// <summary>
        /// Maps attribute values to id plus Chinese/English names; it returns null, not an empty
        /// list, when there are no values.
        /// </summary>
        private List<AliProductAttributeValue2> GetAttributeValueList(List<AliexpressCategoryGetchildattributesresultbypostResponse.AeopAttrValueDtoDomain> valueInfos)
        {
            if (valueInfos != null && valueInfos.Any())
            {
                List<AliProductAttributeValue2> attrValues = new List<AliProductAttributeValue2>();
                for (int i = 0; i < valueInfos.Count(); i++)
                {
                    long id = valueInfos[i].Id;
                    var deserialize = JsonConvert.DeserializeObject<JObject>(valueInfos[i].Names);
                    var name = GetAttributeNames(deserialize.Value<string>("zh"), deserialize.Value<string>("en")) as AliNames2;
                    attrValues.Add(new AliProductAttributeValue2(id, name));
                }
                return attrValues;
            }
            return null;
        }

        private AliNames2 GetAttributeNames(string cnName, string enName)
        {
            var dict = new Dictionary<string, string>()
                {
                    {"zh",cnName},{"en",enName}
                };
            return new AliNames2(dict);
        }
        public bool UploadProduct(ShopInfo shop, string productId, ProductInfo[] skuOptions)
        {
            var currentShop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == shop.ShopId);
            AliexpressPostproductEditmutilpleskustocksRequest request = new AliexpressPostproductEditmutilpleskustocksRequest()
            {
                Id = currentShop.ShopIdentity,
                ProductId = ConvertExt.ToInt64(productId)
            };
            StringBuilder sb = new StringBuilder();
            sb.Append('{');
            bool isFirst = true;
            foreach (var item in skuOptions)
            {
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    sb.Append(",");
                }
                sb.Append("\"");
                if (item.Attributes != null && item.Attributes.Length > 0)
                {
                    bool isFirstAttribute = true;
                    foreach (var attribute in item.Attributes)
                    {
                        if (isFirstAttribute)
                        {
                            isFirstAttribute = false;
                        }
                        else
                        {
                            sb.Append(";");
                        }
                        sb.AppendFormat("{0}:{1}", attribute.Id, attribute.ValueId);
                    }
                }
                else
                {
                    sb.Append("<none>");
                }
                sb.AppendFormat("\":{0}", item.Quantity);
            }
            sb.Append("}");
            request.SkuStocks = sb.ToString();
            var response = CreateQmApi(currentShop).PostproductEditmutilpleskustocks(request);
            LoggerInfo(request.GetApiName(), request.GetParameters(), response);
            return response.Result?.Success ?? false;
        }

        /// <summary>
        /// Collects logistics details for a trade order, 20 per page. It re-reads the total page
        /// count from every response and treats a missing count as 1. For example, TotalPage 3
        /// makes the loop request pages 1, 2 and 3.
        /// </summary>
        public LogisticsInfo[] QueryLogisticsOrderDetail(OnlineShop currentShop, long tradeOrderId)
        {
            List<LogisticsInfo> result = new List<LogisticsInfo>();
            for (int pageCount = 1, pageIndex = 1; pageIndex <= pageCount; pageIndex++)
            {
                AliexpressLogisticsQuerylogisticsorderdetailRequest request = new AliexpressLogisticsQuerylogisticsorderdetailRequest()
                {
                    Id = currentShop.ShopIdentity,
                    TradeOrderId = tradeOrderId,
                    CurrentPage = pageIndex,
                    PageSize = 20
                };
                var response = CreateQmApi(currentShop).LogisticsQuerylogisticsorderdetail(request);
                LoggerInfo(request.GetApiName(), request.GetParameters(), response);
                pageCount = response?.Result?.TotalPage?.ToInt32(1) ?? 1;
                result.AddRange(AliQmMapping.Mapping(response));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Requests print field data for the logistics number held in info.Id and writes the result
        /// into that same info object through the mapper.
        /// </summary>
        private void GetPrintFieldInfo(OnlineShop shop, LogisticsInfo info)
        {
            AliexpressLogisticsGetfieldinfoforprintRequest request = new AliexpressLogisticsGetfieldinfoforprintRequest()
            {
                Id = shop.ShopIdentity,
                LogisticsNo = info.Id
            };
            var response = CreateQmApi(shop).LogisticsGetfieldinfoforprint(request);
            LoggerInfo(request.GetApiName(), request.GetParameters(), response);
            AliQmMapping.Mapping(response, info);
        }

        /// <summary>
        /// With a shop, fetches a fresh flat group list from the API. Without one, it returns the
        /// static ProductInfo.Groups filled by GetProductGroups, which is shaped as a tree instead.
        /// That value is null if Groups was never set or holds a different list type.
        /// </summary>
        public List<AliProductGroup> GetProductGroupIds(ShopInfo shop)
        {
            if (shop != null)
            {
                var currentShop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == shop.ShopId);
                return GetProductChildGroups(currentShop);
            }
            return ProductInfo.Groups as List<AliProductGroup>;
        }

        /// <summary>
        /// Builds a flat group list in which a parent with children contributes only its children,
        /// untrimmed, and a parent without children contributes itself, trimmed. For example,
        /// parent A with children B and C, plus parent D, gives [B, C, D]. A null response gives an
        /// empty list.
        /// </summary>
        private List<AliProductGroup> GetProductChildGroups(OnlineShop shop)
        {
            var request = new AliexpressProductProductgroupsGetRequest() { Id = shop.ShopIdentity };
            var reponse = CreateQmApi(shop).ProductProductgroupsGet(request);
            LoggerInfo(request.GetApiName(), request.GetParameters(), reponse);
            var groups = new List<AliProductGroup>();
            if (reponse == null) return groups;
            if (reponse.Result?.TargetList != null && reponse.Result.TargetList.Any())
            {
                foreach (var item in reponse.Result.TargetList)
                {
                    long groupId = item.GroupId;
                    string groupName = item.GroupName;
                    if (groupId > 0 && !String.IsNullOrEmpty(groupName))
                    {
                        if (item.ChildGroupList != null && item.ChildGroupList.Any())
                        {
                            foreach (var child in item.ChildGroupList)
                            {
                                groups.Add(new AliProductGroup(child.GroupId, child.GroupName, null));
                            }
                        }
                        else
                        {
                            groups.Add(new AliProductGroup(groupId, groupName.Trim(), null));
                        }
                    }
                }
            }
            return groups;
        }
    }
}
