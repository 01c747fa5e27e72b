/*
 * Reads, publishes and lists shop products through a remote HTTP API that answers in JSON, and
 * turns each response into AliProduct objects. The listing methods page through results one online
 * state at a time, each as a lazy iterator. GenProductSummary builds light objects from list
 * entries, and GetProductDetail with GenProductInfo fills in full details when a summary is not
 * enough. Publish posts a product's form data and then reads the product back, so that
 * server-assigned image and SKU image URLs are copied onto the caller's object. Every operation
 * reads the shared CurrentShop property, and web errors that carry a description are mostly
 * rewrapped as ApiException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using JSON.GTA.Entity;
using JSON.GTA.Utilities;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using JSON.GTA.Security.AutoLogin;
using JSON.GTA.Ali.IAli;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Ali.Exceptions;

namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// Serves one shop at a time, the one held in CurrentShop. Apart from that property, the only
    /// state it keeps is the fixed batch size below.
    /// </summary>
    [Authorize]
    public class Product : ContextBoundObject, IProductAPI, IBaseAliAPI
    {
        /// <summary>
        /// The largest number of product ids placed in one online or offline request. Longer id
        /// arrays are split into batches of this size.
        /// </summary>
        readonly int onlineofflinePerCount = 50;

        /// <summary>
        /// 发布或修改商品
        /// </summary>
        /// <param name="product">商品信息</param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        public bool Publish(AliProduct product)
        {
            // A product that already has an id is edited in place on the server, and one without
            // an id is published as new. This choice picks one of the two URLs below.
            var isEdit = product.ProductId != null;
            // The form body is built for the current shop before the try block, so the catch can
            // attach it to the ApiException.
            var postData = product.GetPostData(CurrentShop);
            
            try
            {
                // The url-encoded form text is sent as UTF-8 bytes through an in-memory stream,
                // which is disposed once the response has been read.
                var requestData = Encoding.UTF8.GetBytes(postData);
                using (var requestStream = new MemoryStream(requestData))
                {
                    string content = null;
                    if (isEdit)
                        content = RequestHelper.CreatePostHttpResponse(CommonData.GetProductEditUrl(), requestStream, null, "application/x-www-form-urlencoded");
                    else
                        content = RequestHelper.CreatePostHttpResponse(CommonData.GetProductPublishUrl(), requestStream, null, "application/x-www-form-urlencoded");

                    // The reply must be a JSON object with a success flag. If the flag is missing
                    // or is not a boolean literal, the code throws, and that exception is not
                    // caught by the handler below.
                    var jContent = JsonConvert.DeserializeObject(content) as JObject;
                    if (bool.Parse(jContent["success"].ToString()))
                    {
                        // On success the server's product id replaces any local one, so a newly
                        // published product now carries its id. The local edit state and the error
                        // text are cleared.
                        product.ProductId = long.Parse(jContent["productId"].ToString());
                        product.LocalState = LocalState.NONE;
                        product.ErrorMessage = string.Empty;
                        // The product is read back in full so that its online state and any image
                        // URLs the server rewrote can be copied onto the caller's object. This
                        // costs one extra request per publish.
                        var productTemp = GetProductDetail(null, product.ProductId.Value, false);
                        product.OnlineState = productTemp.OnlineState;
                        // Images are matched by position. Only images marked DYNAMIC are swapped
                        // for the fetched image at the same index, and then every local image is
                        // marked normalized. The fetched detail is expected to list at least as
                        // many images, in the same order.
                        for (int i = 0; i < product.Images.Length; i++)
                        {
                            if (product.Images[i].ImageType == ImageType.DYNAMIC)
                                product.Images[i] = productTemp.Images[i];
                            product.Images[i].ImageState = ImageState.NOMALIZED;
                        }
                        // The fetched product's dynamic-image flag replaces the local one.
                        product.OldImageDynamic = productTemp.OldImageDynamic;
                        if (product.SkuProperties != null)
                        {
                            // SKU properties are also matched by index. A local SKU image that the
                            // server did not keep is dropped; otherwise its URL is replaced with
                            // the server's and marked normalized. Properties with no local image
                            // are left alone.
                            for (int i = 0; i < product.SkuProperties.Count; i++)
                            {
                                if (product.SkuProperties[i].SkuImage != null)
                                {
                                    if (productTemp.SkuProperties[i].SkuImage == null)
                                    {
                                        product.SkuProperties[i].SkuImage = null;
                                        continue;
                                    }
                                    product.SkuProperties[i].SkuImage.Url = productTemp.SkuProperties[i].SkuImage.Url;
                                    product.SkuProperties[i].SkuImage.ImageState = ImageState.NOMALIZED;
                                }
                            }
                        }
                        
                        return true;
                    }
                    
                    // A reply with success false raises no exception. The product is only marked
                    // failed and false is returned, and ErrorMessage keeps its previous text.
                    product.LocalState = LocalState.FAILED;
                    
                    return false;
                }
            }
            catch (RequestWebException re)
            {
                // The product is marked failed before the exception leaves, so the caller's object
                // records the failure even though the call throws.
                product.LocalState = LocalState.FAILED;
                ApiException exEx;
                // Without a description, the web exception's message is stored on the product and
                // the original exception is rethrown. With a description, it is wrapped in an
                // ApiException that carries the publish URL and the posted form data, and the
                // wrapper's message is stored instead.
                if (string.IsNullOrEmpty(re.Description))
                {
                    product.ErrorMessage = re.Message;
                    throw;
                }
                else
                    exEx = new ApiException(re.Description, re, APIErrorHander.ParseException, CommonData.GetProductPublishUrl(), postData);

                product.ErrorMessage = exEx.Message;
                throw exEx;
            }
        }

        /// <summary>
        /// 当前商铺
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; set; }

        /// <summary>
        /// 根据状态获取商品信息
        /// </summary>
        /// <param name="state"></param>
        /// <param name="isSummary"></param>
        /// <returns></returns>
        public IEnumerable<AliProduct> GetProductsByState(ProductOnlineState state, bool isSummary = true)
        {
            // Passes the enum member's name to the string overload. Because this is an iterator,
            // no request is made until the caller starts enumerating, and request errors surface
            // during enumeration.
            var products = GetProductsByState(state.ToString(), isSummary);
            foreach (var product in products)
            {
                yield return product;
            }
        }

        /// <summary>
        /// 根据商品ID返回AliProduct
        /// </summary>
        /// <param name="name"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        private AliProduct FindProductById(string name, long productId, bool shouldVerify)
        {
            // Looks up one product by id within the list for a single state. It returns null when
            // the reply is unsuccessful, has no list, or has an empty list; only the first entry
            // is used.
            var content = string.Empty;
            try
            {
                using (var response = RequestHelper.CreateGetHttpResponse(CommonData.GetProductSummaryById(name, productId, CurrentShop)))
                {
                    content = RequestHelper.GetResponseString(response);
                    var json = JsonConvert.DeserializeObject<JObject>(content);
                    if (json["success"] != null && string.Compare(json["success"].ToString(), "true", true) == 0 && json["aeopAEProductDisplayDTOList"] != null)
                    {
                        var productArray = json["aeopAEProductDisplayDTOList"] as JArray;
                        if (productArray.Count > 0)
                        {
                            // The state name searched under is what sets the summary's online
                            // state.
                            return GenProductSummary(productArray[0] as JObject, name, shouldVerify);
                        }
                    }
                    
                    return null;
                }
            }
            catch (RequestWebException re)
            {
                // Errors with a description are wrapped together with the summary URL for this
                // state and id; all other errors pass through unchanged.
                if (string.IsNullOrEmpty(re.Description))
                    throw;
                else
                    throw new ApiException(re.Description, re, APIErrorHander.ParseException, CommonData.GetProductSummaryById(name, productId, CurrentShop));
            }
        }

        /// <summary>
        /// 根据商品状态获取商品信息 参见ProductOnlineState
        /// </summary>
        /// <param name="state"></param>
        /// <param name="isSummary"></param>
        /// <returns></returns>
        private IEnumerable<AliProduct> GetProductsByState(string state, bool isSummary = true)
        {
            // Page 1 is requested first because its reply supplies the total page count that
            // bounds the loop below. Each later page also rewrites pageCount through the ref, so
            // the bound follows the latest reply. Page size is fixed at 100.
            uint pageCount = 0;
            uint productCount = 0;
            var products = GetProductAndReturnPageCount(1, ref pageCount, state, ref productCount, isSummary, 100);
            if (products != null)
            {
                AliProduct prod = null;
                foreach (var pro in products)
                {
                    var perProduct = pro as JObject;
                    prod = GenProductSummary(perProduct, state, false);
                    // In detail mode the summary object is handed over to be filled in by a detail
                    // request, which adds one request per product. A null result, from an
                    // unsuccessful reply or the error code that GetProductDetail turns into null,
                    // skips that product instead of yielding null.
                    if (isSummary == false)
                    {
                        prod = GetProductDetail(prod, prod.ProductId.Value, false);
                    }
                    if (prod == null) continue;
                    yield return prod;
                }
                // Fetches pages 2 through pageCount. Example: 250 products at 100 per page give
                // totalPage 3, so pages 2 and 3 are fetched here.
                for (uint i = 2; i <= pageCount; i++)
                {
                    products = GetProductAndReturnPageCount(i, ref pageCount, state, ref productCount, isSummary, 100);
                    foreach (var pro in products)
                    {
                        var perProduct = pro  as JObject;
                        prod = GenProductSummary(perProduct, state, false);
                        if (isSummary == false)
                        {
                            prod = GetProductDetail(prod, prod.ProductId.Value, false);
                        }
                        if (prod == null) continue;
                        yield return prod;
                    }
                }
            }
        }

        /// <summary>
        /// 获取商品列表并返回商铺中商品总分页数
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [AutoLogin(Shop="CurrentShop")]
        [RetryIfError()]
        private JArray GetProductAndReturnPageCount(uint pageIndex, ref uint pageCount, string state, ref uint productCount, bool isSummary, uint pageSize = 100)
        {
            // Fetches one page of products in one state and reports the total page count and
            // product count through the ref parameters. Both are written only when the reply
            // reports success; otherwise null is returned and the caller's values stay as they
            // were.
            var content = string.Empty;
            try
            {
                using (var response = RequestHelper.CreateGetHttpResponse(CommonData.GetProductByState(state, pageIndex, CurrentShop, pageSize)))
                {
                    content = RequestHelper.GetResponseString(response);
                    var json = JsonConvert.DeserializeObject<JObject>(content);
                    // The success flag is compared as text, ignoring case. A JSON true becomes the
                    // text True, which matches, and so does a string "true".
                    if (json["success"] != null && string.Compare(json["success"].ToString(), "true", true) == 0)
                    {
                        // On success, totalPage and productCount must be present and numeric, or
                        // uint.Parse throws.
                        pageCount = uint.Parse(json["totalPage"].ToString());
                        productCount = uint.Parse(json["productCount"].ToString());
                        var jproducts = json["aeopAEProductDisplayDTOList"] as JArray;
                        return jproducts;
                    }
                    
                    return null;
                }
            }
            catch (RequestWebException re)
            {
                if (string.IsNullOrEmpty(re.Description))
                    throw;
                else
                    throw new ApiException(re.Description, re, APIErrorHander.ParseException, CommonData.GetProductByState(state, pageIndex, CurrentShop, 100));
            }
        }

        /// <summary>
        /// 包装ProductSummary
        /// </summary>
        /// <param name="perObj"></param>
        /// <returns></returns>
        private AliProduct GenProductSummary(JObject perObj, string state, bool shouldVerify)
        {
            // Builds a light product from one list entry, and shouldVerify goes to the AliProduct
            // constructor. The state string is parsed into the online state; when it names no enum
            // member, TryParse leaves the enum's default value.
            var prod = new AliProduct(shouldVerify);
            ProductOnlineState _state;
            Enum.TryParse<ProductOnlineState>(state, out _state);
            prod.OnlineState = _state;
            // Timestamps must match the exact pattern yyyyMMddHHmmssfffzzz, which includes
            // milliseconds and a UTC offset. Any other layout, or a missing field, throws and
            // aborts the summary.
            prod.UpdateTime = DateTime.ParseExact(perObj["gmtModified"].ToString(), "yyyyMMddHHmmssfffzzz", null);
            prod.GmtCreate = DateTime.ParseExact(perObj["gmtCreate"].ToString(), "yyyyMMddHHmmssfffzzz", null);
            prod.Subject = perObj["subject"].ToString();
            // imageURLs is one semicolon-separated string. Empty pieces are dropped and any query
            // string is cut off, so "a.jpg?w=1;;b.jpg" becomes the two images "a.jpg" and "b.jpg",
            // both marked remote and normalized.
            var imageStrs = perObj["imageURLs"].ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            prod.Images = new AliImage[imageStrs.Length];
            for (int i = 0; i < imageStrs.Length; i++)
            {
                var lastIndex = imageStrs[i].IndexOf('?');
                if (lastIndex != -1)
                {
                    imageStrs[i] = imageStrs[i].Substring(0, lastIndex);
                }
                prod.Images[i] = new AliImage(CurrentShop, imageStrs[i]) { ImageState = ImageState.NOMALIZED, ImageType = ImageType.REMOTE, };
            }
            // This is recorded after the image array is built, so it reflects the images just
            // parsed.
            prod.OldImageDynamic = prod.IsImageDynamic;
            prod.WsOfflineDate = DateTime.ParseExact(perObj["wsOfflineDate"].ToString(), "yyyyMMddHHmmssfffzzz", null);
            prod.ProductId = long.Parse(perObj["productId"].ToString());
            // groupId is optional in list entries. When it is absent, GroupId keeps whatever value
            // a new AliProduct starts with.
            if (perObj["groupId"] != null)
            {
                prod.GroupId = long.Parse(perObj["groupId"].ToString());
            }
            // wsDisplay is required here and is matched, ignoring case, against five known offline
            // reasons. Any other value leaves OfflineReason unchanged.
            var preOffReason = perObj["wsDisplay"].ToString();
            if (string.Compare(preOffReason, "expire_offline", true) == 0)
            {
                prod.OfflineReason = RSApi.expire_offline;
            }
            else if (string.Compare(preOffReason, "user_offline", true) == 0)
            {
                prod.OfflineReason = RSApi.user_offline;
            }
            else if (string.Compare(preOffReason, "violate_offline", true) == 0)
            {
                prod.OfflineReason = RSApi.violate_offline;
            }
            else if (string.Compare(preOffReason, "punish_offline", true) == 0)
            {
                prod.OfflineReason = RSApi.punish_offline;
            }
            else if (string.Compare(preOffReason, "degrade_offline", true) == 0)
            {
                prod.OfflineReason = RSApi.degrade_offline;
            }
            // IsTaobao is set only when src is present, and it is true exactly when src equals
            // tdx, ignoring case.
            if (perObj["src"] != null)
                prod.IsTaobao = string.Compare(perObj["src"].ToString(), "tdx", true) == 0;
            // The price fields are best effort, and any parse failure is swallowed. MinPrice is
            // set before MaxPrice, so a bad max still leaves MinPrice and ProductPrice filled,
            // while a bad min leaves all three unset.
            try
            {
                prod.MinPrice = Double.Parse(perObj["productMinPrice"].ToString());
                prod.ProductPrice = prod.MinPrice;
                prod.MaxPrice = Double.Parse(perObj["productMaxPrice"].ToString());
            }
            catch
            { 
            }
            return prod;
        }

        /// <summary>
        /// 获取商品详细信息
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        [RetryIfError()]
        [AutoLogin(Shop = "CurrentShop")]
        private AliProduct GetProductDetail(AliProduct product, long productId, bool shouldVerify)
        {
            // If no product is supplied, a new one is created, so callers can either fill an
            // existing summary in place or get a fresh object.
            if (product == null)
                product = new AliProduct(shouldVerify);
            try
            {
                using (var response = RequestHelper.CreateGetHttpResponse(CommonData.GetProductDetail(productId,  CurrentShop)))
                {
                    var content = RequestHelper.GetResponseString(response);
                    var json = JsonConvert.DeserializeObject<JObject>(content);
                    if (json["success"] != null && string.Compare(json["success"].ToString(), "true", true) == 0)
                    {
                        // GenProductInfo fills the same object it is given, so the result is the
                        // passed-in product whenever one was supplied.
                        var jProductObj = GenProductInfo(product, json, shouldVerify);
                        // For a product whose src is tdx and which has no Source yet, a second
                        // lookup fetches the linked listing, and that listing's detail URL becomes
                        // Source. If the lookup finds nothing, Source stays empty.
                        if (jProductObj.IsTaobao)
                        {
                            if (jProductObj.Source == null || String.IsNullOrEmpty(jProductObj.Source.ToString()))
                            {
                                var tdxInfo = GetTDXProductInfo((long)jProductObj.ProductId);
                                if (tdxInfo != null)
                                {
                                    jProductObj.Source = tdxInfo.DetailUrl;
                                }
                            }
                        }
                        return jProductObj;
                    }
                    
                    // An unsuccessful reply yields null, which the listing iterators skip.
                    return null;
                }
            }
            catch (RequestWebException re)
            {
                // The description is stored on the product before the branch below, so even the
                // null return keeps the error text on the object.
                product.ErrorMessage = re.Description;
                if (string.IsNullOrEmpty(re.Description))
                {
                    throw;
                }
                else
                {
                    var exEx = new ApiException(re.Description, re, APIErrorHander.ParseException, CommonData.GetProductDetail(productId, CurrentShop));
                    // This one error code is turned into a null result instead of an exception,
                    // the same as an unsuccessful reply. Every other described error is thrown as
                    // an ApiException.
                    if (exEx.ErrorCode == "10024000")
                    {
                        return null;
                    }
                    else
                    {
                        throw exEx;
                    }
                }
            }
        }

        /// <summary>
        /// 包装ProductInfo
        /// </summary>
        /// <param name="jProductObj"></param>
        /// <returns></returns>
        private AliProduct GenProductInfo(AliProduct product, JObject jProductObj, bool shouldVerify)
        {
            // Copies a detail reply onto the product field by field. Any field parsed without a
            // presence check is required: if it is missing, the indexer returns null and ToString
            // throws, leaving the product partly filled.
            if (product == null)
                product = new AliProduct(shouldVerify);
            // src is read first because IsTaobao decides the image type and state of both the SKU
            // images and the product images further down.
            if (jProductObj["src"] != null)
                product.IsTaobao = string.Compare(jProductObj["src"].ToString(), "tdx", true) == 0;
            if (jProductObj["summary"] != null)
            {
                product.Summary = jProductObj["summary"].ToString();
            }
            if (jProductObj["aeopAeProductSKUs"] != null)
            {
                var hasNoSku = false;
                var productSkus = jProductObj["aeopAeProductSKUs"] as JArray;
                // A single SKU with an empty property list means the product has no variants. Its
                // price and code go onto the product itself, and ProductSKUs is left untouched.
                if (productSkus.Count == 1)
                {
                    var pSku = productSkus[0] as JObject;
                    var skuProperties = pSku["aeopSKUProperty"] as JArray;
                    if (skuProperties.Count <= 0)
                    {
                        product.ProductPrice = Double.Parse(pSku["skuPrice"].ToString());
                        if (pSku["skuCode"] != null)
                            product.SkuCode = pSku["skuCode"].ToString();
                        hasNoSku = true;
                    }
                }
                if (!hasNoSku)
                {
                    // Otherwise the SKU list is rebuilt from scratch. SkuProperties is not
                    // cleared, so property entries already on the product are reused when their
                    // ids match.
                    product.ProductSKUs.Clear();
                    foreach (JObject prodSku in productSkus)
                    {
                        var skuProperties = prodSku["aeopSKUProperty"] as JArray;
                        var sku = new AliProduct.ProductSku(product, shouldVerify);
                        product.ProductSKUs.Add(sku);
                        foreach (JObject skuProp in skuProperties)
                        {
                            long pValId = long.Parse(skuProp["propertyValueId"].ToString());
                            long sAttrId = long.Parse(skuProp["skuPropertyId"].ToString());
                            // Properties are shared between SKUs, keyed by the pair of property id
                            // and value id. Example: SKUs red/S and red/M create the red entry
                            // once and both SKUs point at it, so product.SkuProperties holds red,
                            // S and M. SingleOrDefault depends on each pair being stored at most
                            // once, and this lookup-before-add keeps that true.
                            var prodSp = product.SkuProperties.SingleOrDefault(p => p.SkuAttributeId == sAttrId && p.PropertyValueId == pValId);
                            if (prodSp == null)
                            {
                                var prop = new AliProduct.ProductSku.SkuProperty(product, sAttrId, pValId, shouldVerify);
                                prodSp = prop;
                                product.SkuProperties.Add(prop);
                                sku.SkuProperties.Add(prop);
                            }
                            else
                            {
                                sku.SkuProperties.Add(prodSp);
                            }
                            // When a property is shared, the definition name or image from a later
                            // SKU overwrites the one set by an earlier SKU.
                            if (skuProp["propertyValueDefinitionName"] != null)
                                prodSp.PropertyValueDefinitionName = skuProp["propertyValueDefinitionName"].ToString();
                            if (skuProp["skuImage"] != null)
                            {
                                prodSp.SkuImage = new AliImage(CurrentShop, skuProp["skuImage"].ToString()) { ImageType = product.IsTaobao ? ImageType.TDX : ImageType.REMOTE, ImageState = product.IsTaobao ? ImageState.TDX : ImageState.NOMALIZED };
                            }
                        }
                        // skuPrice and skuStock are required for every SKU, and skuStock is parsed
                        // as a boolean, not as a count.
                        sku.SkuPrice = Double.Parse(prodSku["skuPrice"].ToString());
                        sku.SkuStock = Boolean.Parse(prodSku["skuStock"].ToString());
                        if (prodSku["skuCode"] != null)
                            sku.SkuCode = prodSku["skuCode"].ToString();
                    }
                }
            }
            if (jProductObj["detail"] != null)
            {
                product.Detail = jProductObj["detail"].ToString();
            }
            // The packaging, lot, freight, subject, unit and package dimension fields below have
            // no null checks, so they must be present.
            product.PackageType = Boolean.Parse(jProductObj["packageType"].ToString());
            product.LotNum = UInt32.Parse(jProductObj["lotNum"].ToString());
            product.FreightTemplateId = long.Parse(jProductObj["freightTemplateId"].ToString());
            product.Subject = jProductObj["subject"].ToString();
            {
                var productUnitID = Int32.Parse(jProductObj["productUnit"].ToString());
                product.ProductUnitID = productUnitID;
            }
            product.PackageLength = Int32.Parse(jProductObj["packageLength"].ToString());
            // Unlike the summary path, wsDisplay is optional here. The same five values map to
            // offline reasons, and any other value leaves OfflineReason unchanged.
            if (jProductObj["wsDisplay"] != null)
            {
                var preOffReason = jProductObj["wsDisplay"].ToString();
                if (string.Compare(preOffReason, "expire_offline", true) == 0)
                {
                    product.OfflineReason = RSApi.expire_offline;
                }
                else if (string.Compare(preOffReason, "user_offline", true) == 0)
                {
                    product.OfflineReason = RSApi.user_offline;
                }
                else if (string.Compare(preOffReason, "violate_offline", true) == 0)
                {
                    product.OfflineReason = RSApi.violate_offline;
                }
                else if (string.Compare(preOffReason, "punish_offline", true) == 0)
                {
                    product.OfflineReason = RSApi.punish_offline;
                }
                else if (string.Compare(preOffReason, "degrade_offline", true) == 0)
                {
                    product.OfflineReason = RSApi.degrade_offline;
                }
            }
            // wsOfflineDate is optional here, but when present it must match the same exact
            // timestamp pattern used for summaries.
            if (jProductObj["wsOfflineDate"] != null)
                product.WsOfflineDate = DateTime.ParseExact(jProductObj["wsOfflineDate"].ToString(), "yyyyMMddHHmmssfffzzz", null);
            product.PackageHeight = Int32.Parse(jProductObj["packageHeight"].ToString());
            product.PackageWidth = Int32.Parse(jProductObj["packageWidth"].ToString());
            product.IsPackSell = Boolean.Parse(jProductObj["isPackSell"].ToString());
            if (jProductObj["baseUnit"] != null)
                product.BaseUnit = Int32.Parse(jProductObj["baseUnit"].ToString());
            if (jProductObj["addUnit"] != null)
                product.AddUnit = Int32.Parse(jProductObj["addUnit"].ToString());
            if (jProductObj["addWeight"] != null)
                product.AddWeight = Double.Parse(jProductObj["addWeight"].ToString());
            {
                // A category taken from the detail is always marked as a leaf, and only its id is
                // filled in.
                if (jProductObj["categoryId"] != null)
                {
                    var cateId = long.Parse(jProductObj["categoryId"].ToString());
                    product.Category = new AliProductCategory() {ID = cateId, Isleaf = true};
                }
                // keyword is required, while the two extra keyword fields are optional.
                product.Keyword = jProductObj["keyword"].ToString();
                if (jProductObj["productMoreKeywords1"] != null)
                    product.ProductMoreKeywords1 = jProductObj["productMoreKeywords1"].ToString();
                if (jProductObj["productMoreKeywords2"] != null)
                    product.ProductMoreKeywords2 = jProductObj["productMoreKeywords2"].ToString();
                // Images are parsed the same way as in the summary, except that products whose src
                // is tdx get the TDX type and state instead of remote and normalized.
                var imageStrs = jProductObj["imageURLs"].ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                product.Images = new AliImage[imageStrs.Length];
                for (int i = 0; i < imageStrs.Length; i++)
                {
                    var lastIndex = imageStrs[i].IndexOf('?');
                    if (lastIndex != -1)
                    {
                        imageStrs[i] = imageStrs[i].Substring(0, lastIndex);
                    }
                    product.Images[i] = new AliImage(CurrentShop, imageStrs[i]) { ImageState = product.IsTaobao ? ImageState.TDX : ImageState.NOMALIZED, ImageType = product.IsTaobao ? ImageType.TDX : ImageType.REMOTE, };
                }
                product.OldImageDynamic = product.IsImageDynamic;
                // Properties are rebuilt only when the reply includes the list; otherwise the
                // existing ones stay. Entries with an attrNameId go to ProductProperties, and the
                // rest go to CustomProperties with only their name and value text.
                if (jProductObj["aeopAeProductPropertys"] != null)
                {
                    product.ProductProperties.Clear();
                    product.CustomProperties.Clear();
                    var productProperties = jProductObj["aeopAeProductPropertys"] as JArray;
                    foreach (JObject prodprop in productProperties)
                    {
                        if (prodprop["attrNameId"] != null)
                        {
                            // False is passed here as the second constructor argument, while
                            // custom entries below pass true.
                            var prop = new AliProduct.ProductProperty(product,false ,shouldVerify);
                            prop.AttrNameId = long.Parse(prodprop["attrNameId"].ToString());
                            if (prodprop["attrValueId"] != null)
                                prop.AttrValueId = long.Parse(prodprop["attrValueId"].ToString());
                            if (prodprop["attrName"] != null)
                                prop.AttrName = prodprop["attrName"].ToString();
                            if (prodprop["attrValue"] != null)
                                prop.AttrValueStart = prodprop["attrValue"].ToString();
                            product.ProductProperties.Add(prop);
                        }
                        else
                        {
                            var prop = new AliProduct.ProductProperty(product, true, shouldVerify);
                            if (prodprop["attrName"] != null)
                                prop.AttrName = prodprop["attrName"].ToString();
                            if (prodprop["attrValue"] != null)
                                prop.AttrValueStart = prodprop["attrValue"].ToString();
                            product.CustomProperties.Add(prop);
                        }
                    }
                }
                // productId and grossWeight are required.
                product.ProductId = long.Parse(jProductObj["productId"].ToString());
                product.GrossWeight = Double.Parse(jProductObj["grossWeight"].ToString());
                // A missing groupId falls back to the empty group's id, unlike the summary path,
                // which leaves GroupId untouched.
                if (jProductObj["groupId"] != null)
                    product.GroupId = long.Parse(jProductObj["groupId"].ToString());
                else
                    product.GroupId = AliProductGroup.Empty.ID;
                product.WsValidNum = Int32.Parse(jProductObj["wsValidNum"].ToString());
                product.DeliveryTime = UInt32.Parse(jProductObj["deliveryTime"].ToString());
                ProductOnlineState onlineState;
                // productStatusType sets OnlineState. An unknown value leaves the enum default,
                // because the TryParse result is ignored.
                Enum.TryParse<ProductOnlineState>(jProductObj["productStatusType"].ToString(), out onlineState);
                product.OnlineState = onlineState;
                if (jProductObj["bulkOrder"] != null)
                    product.BulkOrder = Int32.Parse(jProductObj["bulkOrder"].ToString()); ;
                if (jProductObj["bulkDiscount"] != null)
                    product.BulkDiscount = Int32.Parse(jProductObj["bulkDiscount"].ToString());
                if (jProductObj["promiseTemplateId"] != null)
                    product.PromiseTemplateID = Int32.Parse(jProductObj["promiseTemplateId"].ToString()); ;
                // Reaching this point means every required field parsed, so any earlier error
                // message on the product is cleared.
                product.ErrorMessage = String.Empty;
                return product;
            }
        }

        /// <summary>
        /// 获取指定商品信息。没找到相关信息则返回null
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="shouldVerify"></param>
        /// <param name="isSummary"></param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        public AliProduct GetProductInfo(long productId, bool shouldVerify, bool isSummary=false)
        {
            // A summary lookup does not know the product's state, so each ProductOnlineState name
            // is tried in declaration order, one request each, until one returns a product; if
            // none does, the result is null. A detail lookup is a single request and needs no
            // state.
            if (isSummary)
            {
                string[] names = Enum.GetNames(typeof(ProductOnlineState));
                foreach (var name in names)
                {
                    var prod =  FindProductById(name, productId, shouldVerify);
                    if (prod != null)
                        return prod;
                }
                return null;
            }
            else
            {
                return GetProductDetail(null, productId, shouldVerify);
            }
        }

        /// <summary>
        /// 获取所有商品
        /// </summary>
        /// <param name="isSummary"></param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        public IEnumerable<AliProduct> GetAllProducts(bool isSummary = true)
        {
            // Joins the per-state listings in enum order. If the caller stops early, the using
            // block disposes the current state's iterator, so no further pages are requested for
            // it.
            var states = Enum.GetNames(typeof(ProductOnlineState));
            foreach (var state in states)
            {
                using (var sProdEnumerator = GetProductsByState(state, isSummary).GetEnumerator()) 
                {
                    while (sProdEnumerator.MoveNext())
                    {
                        var product = sProdEnumerator.Current;
                        yield return product;
                    }
                }
            }
        }

        /// <summary>
        /// 获取商品信息并返回
        /// </summary>
        /// <param name="product"></param>
        /// <param name="shouldVerify"></param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        public AliProduct GetProductInfo(AliProduct product, bool shouldVerify)
        {
            // Refreshes the given product in place. ProductId must have a value, or the cast to
            // long throws.
            return GetProductDetail(product, (long) product.ProductId, shouldVerify);
        }

        /// <summary>
        /// 根据商品分组获取Ali商品
        /// </summary>
        /// <param name="group"></param>
        /// <param name="isSummary"></param>
        /// <returns></returns>
        public IEnumerable<AliProduct> GetProductByGroup(AliProductGroup group, bool isSummary = true)
        {
            // A null group yields an empty sequence rather than an error.
            if (group != null)
            {
                var states = Enum.GetNames(typeof(ProductOnlineState));
                foreach (var state in states)
                {
                    using (var aliProductsEnum = GetProductsByStateAndGroup(state, group, isSummary).GetEnumerator())
                    { 
                        while (aliProductsEnum.MoveNext())
                        {
                            var product = aliProductsEnum.Current;
                            yield return product;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据商户状态获取某个分组下的商品信息
        /// </summary>
        /// <param name="state"></param>
        /// <param name="group"></param>
        /// <param name="isSummary"></param>
        /// <returns></returns>
        private IEnumerable<AliProduct> GetProductsByStateAndGroup(string state, AliProductGroup group, bool isSummary)
        {
            // Pages like GetProductsByState but filters by group id. Later pages that come back
            // null are skipped.
            uint pageCount = 0;
            uint productCount = 0;
            var products = GetProductAndReturnPageCountByGroup(1, out pageCount, state, group.ID, ref productCount, isSummary, 100);
            if (products != null)
            {
                AliProduct prod = null;
                foreach (var pro in products)
                {
                    var perProduct = pro as JObject;
                    prod = GenProductSummary(perProduct, state, false);
                    if (isSummary == false)
                    {
                        prod = GetProductDetail(prod, prod.ProductId.Value, false);
                    }
                    if (prod == null) continue;
                    yield return prod;
                }
                for (uint i = 2; i <= pageCount; i++)
                {
                    // Because pageCount is an out parameter, an unsuccessful page resets it to 0,
                    // and the loop ends after that page.
                    products = GetProductAndReturnPageCountByGroup(i, out pageCount, state, group.ID, ref productCount, isSummary, 100);
                    if (products != null)
                    {
                        foreach (var pro in products)
                        {
                            var perProduct = pro as JObject;
                            prod = GenProductSummary(perProduct, state, false);
                            if (isSummary == false)
                            {
                                prod = GetProductDetail(prod, prod.ProductId.Value, false);
                            }
                            if (prod == null) continue;
                            yield return prod;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取某个分组下指定页的商品
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="state"></param>
        /// <param name="group"></param>
        /// <param name="isSummary"></param>
        /// <returns></returns>
        private IEnumerable<AliProduct> GetProductsByGroup(uint pageIndex, string state, AliProductGroup group, bool isSummary)
        {
            // Reads a single page of a group's products in one state, with the same summary or
            // detail handling as the paging iterators.
            uint pageCount = 0;
            uint productCount = 0;
            var products = GetProductAndReturnPageCountByGroup(pageIndex, out pageCount, state, group.ID, ref productCount, isSummary, 100);
            if (products != null)
            {
                AliProduct prod = null;
                foreach (var pro in products)
                {
                    var perProduct = pro as JObject;
                    prod = GenProductSummary(perProduct, state, false);
                    if (isSummary == false)
                    {
                        prod = GetProductDetail(prod, prod.ProductId.Value, false);
                    }
                    if (prod == null) continue;
                    yield return prod;
                }
            }
        }

        /// <summary>
        /// 获取分页商品并返回总页数
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageCount"></param>
        /// <param name="state"></param>
        /// <param name="groupId"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        [RetryIfError()]
        private JArray GetProductAndReturnPageCountByGroup(uint pageIndex, out uint pageCount, string state, long groupId, ref uint productCount, bool isSummary, uint pageSize = 100)
        {
            // The group counterpart of GetProductAndReturnPageCount. pageCount is an out parameter
            // and so is always assigned: the server's total on success and 0 otherwise, while
            // productCount changes only on success.
            var content = string.Empty;
            try
            {
                // The page size is sent with the request, so the count methods can ask for a
                // single item per page.
                using (var response = RequestHelper.CreateGetHttpResponse(CommonData.GetProductByGroup(state, pageIndex, groupId, CurrentShop, pageSize)))
                {
                    content = RequestHelper.GetResponseString(response);
                    var json = JsonConvert.DeserializeObject<JObject>(content);
                    if (json["success"] != null && string.Compare(json["success"].ToString(), "true", true) == 0)
                    {
                        pageCount = uint.Parse(json["totalPage"].ToString());
                        productCount = uint.Parse(json["productCount"].ToString());
                        var jproducts = json["aeopAEProductDisplayDTOList"] as JArray;
                        return jproducts;
                    }
                    pageCount = 0;
                    return null;
                }
            }
            catch (RequestWebException re)
            {
                if (string.IsNullOrEmpty(re.Description))
                    throw;
                else
                    throw new ApiException(re.Description, re, APIErrorHander.ParseException, CommonData.GetProductByState(state, pageIndex, CurrentShop, 100));
            }
        }

        /// <summary>
        /// 获取商品数量
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        public uint GetProductCount(string state = null)
        {
            // A null or empty state counts products across every ProductOnlineState name;
            // otherwise only the given state name is counted.
            string[] states = null;
            if (string.IsNullOrEmpty(state))
            {
                states = Enum.GetNames(typeof(ProductOnlineState));
            }
            else
            {
                states = new string[] { state };
            }
            uint count = 0;
            uint pageCount = 0;
            uint totalCount = 0;
            foreach (var perState in states)
            {
                //获取商品数量我们只要1页行啦
                GetProductAndReturnPageCount(1, ref pageCount, perState, ref count, true, 1);
                // Each state costs one request for a one-item page, since only productCount is
                // read from the reply, and the counts are summed. Example: 12 products in one
                // state and 3 in another give 15.
                totalCount += count;
            }
            return totalCount;
        }


        /// <summary>
        /// 获取某个公用分组下商品的数量
        /// </summary>
        /// <param name="groupId">如果为0,则返回的是所有商品的数量</param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        public uint GetProductCountByGroup(long groupId = 0)
        {
            // A group id of 0 stands for all products and is passed on to GetProductCount.
            if (groupId == 0)
                return GetProductCount();
            var states = Enum.GetNames(typeof(ProductOnlineState));
            uint count = 0;
            uint pageCount = 0;
            uint totalCount = 0;
            // Sums the counts per state like GetProductCount, with one single-item page request
            // per state, filtered by the group.
            foreach (var perState in states)
            {
                //获取商品数量我们只要1页行啦
                GetProductAndReturnPageCountByGroup(1, out pageCount, perState, groupId, ref count, true, 1);
                totalCount += count;
            }
            return totalCount;
        }

        /// <summary>
        /// 批量上架商品
        /// </summary>
        /// <param name="productIds"></param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        [RetryIfError()]
        public uint OnlineAeProduct(long[] productIds)
        {
            // The number of batches is the id count divided by 50, rounded up. Example: 120 ids
            // give 120/50 = 2, plus 1 for the remainder, so 3 batches of 50, 50 and 20. An empty
            // array gives 0 batches and returns 0 without any request.
            var actionCount = productIds.Length / onlineofflinePerCount;
            if (productIds.Length % onlineofflinePerCount != 0)
                actionCount += 1;
            var originIds = new string[productIds.Length];
            for (int i = 0; i < productIds.Length; i++)
            {
                originIds[i] = productIds[i].ToString();
            }
            uint successCount = 0;
            try
            {
                for (int i = 0; i < actionCount; i++)
                {
                    var startIndex = i * onlineofflinePerCount;
                    var perLength = onlineofflinePerCount;
                    // Only the last, partial batch is shortened to the remainder. With exactly 100
                    // ids, the second batch ends at 100, which is not past the length, so it keeps
                    // 50 and the modulo result of 0 is never used.
                    if ((i + 1) * onlineofflinePerCount > originIds.Length)
                    {
                        perLength = productIds.Length % onlineofflinePerCount;
                    }

                    // The ids are joined with semicolons, and the same text goes both into the URL
                    // builder and into the posted body.
                    var requestXML = string.Join(";", originIds, startIndex, perLength);

                    var url = CommonData.GetOnlineAeProductUrl(CurrentShop, requestXML);
                    var requestData = Encoding.UTF8.GetBytes(requestXML);
                    using (var requestStream = new MemoryStream(requestData))
                    {
                        var content = RequestHelper.CreatePostHttpResponse(url, requestStream, null, "application/x-www-form-urlencoded");
                        var json = JsonConvert.DeserializeObject<JObject>(content);
                        // Only successful batches add their modifyCount to the total. An
                        // unsuccessful batch adds nothing and the loop moves on, so the result can
                        // be smaller than the number of ids.
                        if (string.Compare((json["success"].ToString()), "true", true) == 0)
                        {
                            uint isSuccessCount = uint.Parse(json["modifyCount"].ToString());
                            successCount += isSuccessCount;
                        }
                    }
                }
            }
            catch (RequestWebException re)
            {
                // Described errors are wrapped without a URL. Since the count is returned only at
                // the end, a thrown exception carries no count for the batches already sent.
                if (string.IsNullOrEmpty(re.Description))
                    throw;
                else
                    throw new ApiException(re.Description, re, APIErrorHander.ParseException);
            }
            return successCount;
        }

        /// <summary>
        /// 批量下架商品
        /// </summary>
        /// <param name="productIds"></param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        [RetryIfError()]
        public uint OfflineAeProduct(long[] productIds)
        {
            // Batches ids the same way as OnlineAeProduct, but sends each batch to the offline
            // URL.
            var actionCount = productIds.Length / onlineofflinePerCount;
            if (productIds.Length % onlineofflinePerCount != 0)
                actionCount += 1;
            var originIds = new string[productIds.Length];
            for (int i = 0; i < productIds.Length; i++)
            {
                originIds[i] = productIds[i].ToString();
            }
            uint successCount = 0;
            try
            {
                for (int i = 0; i < actionCount; i++)
                {
                    var startIndex = i * onlineofflinePerCount;
                    var perLength = onlineofflinePerCount;
                    if ((i + 1) * onlineofflinePerCount > originIds.Length)
                    {
                        perLength = productIds.Length % onlineofflinePerCount;
                    }
                    var requestXML = string.Join(";", originIds, startIndex, perLength);
                    var url = CommonData.GetOfflineAeProductUrl(CurrentShop, requestXML);
                    var requestData = Encoding.UTF8.GetBytes(requestXML);
                    using (var requestStream = new MemoryStream(requestData))
                    {
                        var content = RequestHelper.CreatePostHttpResponse(url, requestStream, null, "application/x-www-form-urlencoded");
                        var json = JsonConvert.DeserializeObject<JObject>(content);
                        if (string.Compare((json["success"].ToString()), "true", true) == 0)
                        {
                            uint isSuccessCount = uint.Parse(json["modifyCount"].ToString());
                            successCount += isSuccessCount;
                        }
                    }
                }
            }
            catch (RequestWebException re)
            {
                if (string.IsNullOrEmpty(re.Description))
                    throw;
                else
                    throw new ApiException(re.Description, re, APIErrorHander.ParseException);
            }
            return successCount;
        }

        /// <summary>
        /// 获取淘宝对接商品信息
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        [AutoLogin(Shop = "CurrentShop")]
        [RetryIfError()]
        public TDXInfo GetTDXProductInfo(long productId)
        {
            // Looks up the linked listing for one product id. The reply is a JSON array: an empty
            // array gives null, and only the first element is used.
            var content = string.Empty;
            try
            {
                var url = CommonData.ListTbProductByIds(CurrentShop, new long[] { productId });
                using (var response = RequestHelper.CreateGetHttpResponse(url))
                {
                    content = RequestHelper.GetResponseString(response);
                    var json = JsonConvert.DeserializeObject(content) as JArray;
                    if (json.Count == 0)
                    {
                        return null;
                    }
                    // Every field read here must be present in the first element, and tbNumIid
                    // must parse as a long.
                    var tdxInfo = new TDXInfo()
                    {
                        DetailUrl = json[0]["detailUrl"].ToString(),
                        PicUrl = json[0]["picUrl"].ToString(),
                        Supplier = new JSON.GTA.Entity.SupplierInfo()
                        {
                            ContactName = json[0]["nick"].ToString(),
                            Name = json[0]["shopTitle"].ToString()
                        },
                        TbNum = Convert.ToInt64(json[0]["tbNumIid"].ToString()),
                        Title = json[0]["title"].ToString(),
                    };
                    return tdxInfo;
                }
            }
            catch (RequestWebException re)
            {
                if (string.IsNullOrEmpty(re.Description))
                    throw;
                else
                    throw new ApiException(re.Description, re, APIErrorHander.ParseException, CommonData.ListTbProductByIds(CurrentShop, new long[] { productId }));
            }
        }
    }
}
