/*
 * Wraps the remote product API for one shop. It publishes and edits products, reads full products
 * and their SKU options, lists and counts products by status or group, takes products online or
 * offline in batches, manages groups and size charts, edits SKU stock and checks text for
 * prohibited words. Each request starts from SmtApiHelper.GenSystemParameters with the shop's
 * access token and adds the operation's own parameters. It is then either sent as a GET URI built
 * by GenApiUri through WebHelper.DownloadString, or posted with WebHelper.UploadData, and the JSON
 * reply is read with Newtonsoft. A static category cache, guarded by an AutoResetEvent, is shared
 * by every instance whatever its shop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Ali.IAli;
using JSON.GTA.IUserInterface;
using JSON.GTA.Security.AutoLogin;
using JSON.GTA.UserInterfaceFactory;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// Derives from ContextBoundObject, which lets context attributes such as the Authorize,
    /// AutoLogin and RetryIfError markers on this class and its members attach to calls. Most
    /// public methods share one error rule: a RequestWebException with an empty Description is
    /// rethrown unchanged, and any other is wrapped in an ApiException that carries
    /// APIErrorHander.ParseException and, where available, the request URI.
    /// </summary>
    [Authorize]
    public class ProductAPI : ContextBoundObject, IProductAPI
    {
        /// <summary>
        /// Starts signaled, so it acts as a non-reentrant lock around the category cache. WaitOne
        /// admits one thread and resets the event, and Set in getCategory's finally admits the
        /// next. A thread that called getCategory again while holding it would block forever.
        /// </summary>
        static private AutoResetEvent _categoryAutoResetEvent = new AutoResetEvent(true);

        /// <summary>
        /// 每次在线或下线的批量数量
        /// </summary>
        private readonly int onlineofflinePerCount = 5;

        /// <summary>
        /// Every request reads CurrentShop.SHOP_AccessToken, so the shop given here has to carry a
        /// valid token before any API method is called.
        /// </summary>
        public ProductAPI(JSON.GTA.Entity.ONLINE_SHOP currentShop)
        {
            // Set only here; the private setter keeps the shop fixed for the life of the instance.
            this.CurrentShop = currentShop;
        }
        /// <summary>
        /// Created lazily by the first getCategory call, using that caller's shop, and then reused
        /// for every later lookup from any instance or shop.
        /// </summary>
        static private ProductCategory2API _categroyApi;
        /// <summary>
        /// Holds every category fetched so far. It only grows, and lookups scan it linearly by ID.
        /// </summary>
        static private List<AliProductCategory> _categroyList;
        /// <summary>
        /// Returns the category for an ID, first from the shared cache and otherwise from
        /// GetPostCategoryById, caching it when found. GetProduct calls it to fill the trade names.
        /// </summary>
        static private AliProductCategory getCategory(long categroyId, ONLINE_SHOP currentShop)
        {
            // Blocks until no other thread is inside. The try/finally releases the lock even when
            // the remote lookup throws.
            _categoryAutoResetEvent.WaitOne();
            try
            {
                // The API and the list are created together, so a non-null _categroyApi implies a
                // non-null list.
                if (_categroyApi == null)
                {
                    _categroyApi = new ProductCategory2API(currentShop);
                    _categroyList = new List<AliProductCategory>();
                }
                // FirstOrDefault returns null on a miss, which triggers the remote fetch below.
                AliProductCategory result = _categroyList.FirstOrDefault(c => c.ID == categroyId);
                if (result == null)
                {
                    result = _categroyApi.GetPostCategoryById(categroyId);
                    // A null result is not cached, so an unknown ID is fetched again on every
                    // call.
                    if (result != null)
                        _categroyList.Add(result);
                }
                return result;
            }
            finally
            {
                // Releases the lock on every exit path, including the early return and exceptions.
                _categoryAutoResetEvent.Set();
            }
        }
        #region IProductAPI 成员
        /// <summary>
        /// Sends the whole product, either as a new publish or as an edit, and on success writes
        /// the returned ID and the normal, in-shelf state back into the product. On two families of
        /// server error codes it repairs the product and calls itself again. Any other error leaves
        /// LocalState at ServerRefuse and rethrows.
        /// </summary>
        [AutoLogin()]
        public bool Publish(AliProduct product)
        {
            // The choice of endpoint rests only on whether ProductId has a value.
            // GenPublishPostData adds productId under the same condition, so an edit always
            // carries the ID.
            bool hasProductId = product.ProductId.HasValue;
            Dictionary<string, string> data = GenPublishPostData(product);
            string url = null;
            if (hasProductId)
                url = "api.editAeProduct"; // 更新
            else
                url = "api.postAeProduct";//发布
            string content;
            try
            {
                // Posts the form built above. Only ApiException is caught below, so other
                // exceptions from the transport propagate as they are.
                content = WebHelper.UploadData(url, data);
                JObject json = JsonConvert.DeserializeObject(content) as JObject;
                // On success the remote productId is authoritative. For a first publish it assigns
                // the new ID, and for an edit it normally repeats the existing one.
                if (CommonData.IsSuccess(json))
                {
                    #region 发布成功
                    // long.Parse throws if productId is missing or not numeric, even though the
                    // call itself succeeded.
                    product.ProductId = long.Parse(json["productId"].ToString());
                    product.LocalState = LocalState.Normal;
                    product.ErrorMessage = string.Empty;
                    product.OnlineState = ProductOnlineState.InShelf;
                    #endregion
                    return true;
                }
                // A reply that parses but is not accepted becomes a plain Exception carrying the
                // raw content. It is not an ApiException, so the repair logic below never sees it.
                throw new Exception("未知异常，速卖通返回结果：" + content);
            }
            catch (ApiException ex)
            {
                // Set before any repair attempt. A successful recursive Publish resets it to
                // Normal, while a final failure leaves it set.
                product.LocalState = LocalState.ServerRefuse;
                // Only the ErrorCode string decides the branch; codes not listed fall to default
                // and are rethrown.
                switch (ex.ErrorCode)
                {
                    case "07004013":
                    case "13004013":
                        //子账户发布商品产品属性错误13004013 (老的17004013)
                        string errorMessage = ex.Message;
                        // The server message names the bad attribute. When the message is missing
                        // or does not match the pattern, nothing is changed and the error is
                        // rethrown.
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            // Matches a message of the form prefix, ":Invalid Property=", a
                            // number, ";", the same prefix again, ":", then "null" or a number,
                            // then ";" and any tail. For example "X:Invalid
                            // Property=123;X:null;..." gives group 2 = 123 and group 3 = "null",
                            // while "X:Invalid Property=123;X:45;..." gives group 3 = 45. The \1
                            // back-reference requires the prefix to repeat exactly.
                            Regex regex = new Regex(@"^([^:]+):Invalid Property=(\d+);\1:(null|\d+);(.+)*$");
                            Match match = regex.Match(errorMessage);
                            if (match.Success)
                            {
                                // Holds the property ID that the server rejected.
                                long attrId = long.Parse(match.Groups[2].Value);
                                var errorProps = product.PropertyList;
                                // With a null value, this removes every entry for that attribute
                                // except those whose value ID is positive and not 4. For attribute
                                // 123 with entries (123, null), (123, 4) and (123, 45), only (123,
                                // 45) is kept. A null AttrValueId compares as not greater than
                                // zero, so such entries are removed.
                                if (match.Groups[3].Value == "null")
                                    product.PropertyList = new ReadOnlyCollection<AliProductProperty>(product.PropertyList.Where(prop => prop.AttrId != attrId || (prop.AttrValueId > 0 && prop.AttrValueId != 4)).ToArray());
                                else
                                {
                                    // With a specific value, only the exact pair (attrId,
                                    // attrValueId) is removed and other values of the same
                                    // attribute stay.
                                    long attrValueId = long.Parse(match.Groups[3].Value);
                                    product.PropertyList = new ReadOnlyCollection<AliProductProperty>(product.PropertyList.Where(prop => prop.AttrId != attrId || prop.AttrValueId != attrValueId).ToArray());
                                }
                                // Retries only when the filter removed at least one entry. Each
                                // retry therefore works on a strictly shorter list, so this repair
                                // cannot recurse more times than there are properties.
                                if (errorProps.Count > product.PropertyList.Count)
                                    return Publish(product);
                            }
                        }
                        // Reached when nothing could be removed; control falls to the rethrow at
                        // the end of the catch.
                        break;
                    // Per the comments below, these codes reject custom SKU values or custom SKU
                    // images that the category does not allow.
                    case "07002009":
                    case "13002009":
                        #region 当填充的SKU属性值不支持自定义属性值或者自定义属值图片时触发该错误
                        {
                            // Without SKU properties there is nothing to clear, and the error is
                            // rethrown.
                            if (product.SkuPropertyList != null && product.SkuPropertyList.Count > 0)
                            {
                                // Loads the category's attribute definitions and keeps only the
                                // SKU-typed ones, whose CustomizedName and CustomizedPic flags
                                // decide what is cleared.
                                var skuProps = new ProductCategory2API(CurrentShop).GetChildAttributesResultByPostCateIdAndPath(product.CategoryId).OfType<AliProductAttribute2ForSku>().ToArray();
                                foreach (var skuProperty in product.SkuPropertyList)
                                {
                                    // SKU properties whose attribute is not found among the
                                    // category's SKU attributes are left untouched.
                                    var prop = skuProps.FirstOrDefault(s => s.Id == skuProperty.AttrId);
                                    if (prop != null)
                                    {
                                        //当客户端调用接口设置了SKU属性值的自定义属性值时，如果getAttributesResultForPostAliexpressProduct返回的Sku基本属性（即sku.customizedName）为false，则报错。
                                        if (!prop.CustomizedName)
                                            skuProperty.CustomAttrValue = null;

                                        //当客户端调用接口设置了SKU属性值的自定义属性值图片时，如果getAttributesResultForPostAliexpressProduct返回的Sku基本属性（即sku.customizedPic）为false或者关联的图片未通过系统检测，则报错。
                                        if (!prop.CustomizedPic)
                                            skuProperty.CustomImage = null;
                                    }
                                }
                                // Retries with the cleared values. For products loaded by
                                // GetProduct, SkuPropertyList and each SKU price share the same
                                // property instances, so the clearing also changes what
                                // GenPublishPostData writes into aeopAeProductSKUs.
                                return Publish(product);
                            }
                        }
                        // Reached only when the product has no SKU properties.
                        break;
                    #endregion
                    default:
                        break;
                }
                // Rethrows the original ApiException with its stack intact, after LocalState has
                // already been set to ServerRefuse.
                throw;
            }

        }
        /// <summary>
        /// 生成发布时POST的数据
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GenPublishPostData(AliProduct product)
        {
            // Builds the form for publish and edit. Scalar fields are added directly, while
            // properties and SKUs are hand-built JSON array strings. Dictionary.Add throws on a
            // duplicate key, so each key below must appear only once.
            var dic = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            // Present only for edits; Publish picks the edit endpoint on the same condition.
            if (product.ProductId != null)
                dic.Add("productId", product.ProductId.Value.ToString());
            dic.Add("detail", product.Detail);
            dic.Add("deliveryTime", product.DeliveryTime.ToString());
            dic.Add("categoryId", product.CategoryId.ToString());
            dic.Add("subject", product.Subject);
            // Media IDs are optional. Blank entries are dropped, and if all are blank the videos
            // array is sent empty.
            if (product.MediaId != null && product.MediaId.Length > 0)
            {
                // Each ID is trimmed and inserted without quotes, so it must be numeric text to
                // keep the JSON valid. For MediaId {" 12 ", ""} the result is "{ \"mediaId\":12}".
                string mediaString = string.Join(",", product.MediaId.Where(m => !string.IsNullOrWhiteSpace(m)).Select(m => "{ \"mediaId\":" + m.Trim() + "}"));
                // Wraps the list as { "aeopAEVideos": [ ... ] }, the same shape GetProduct reads
                // back.
                dic.Add("aeopAEMultimedia", "{ \"aeopAEVideos\": [ " + mediaString + " ] }");
            }
            dic.Add("keyword", product.Keyword);
            if (!string.IsNullOrEmpty(product.ProductMoreKeywords1))
                dic.Add("productMoreKeywords1", product.ProductMoreKeywords1);
            if (!string.IsNullOrEmpty(product.ProductMoreKeywords2))
                dic.Add("productMoreKeywords2", product.ProductMoreKeywords2);
            // A top-level price is sent only for single-SKU products. The same price then also
            // feeds the fallback single SKU built at the end.
            if (product.SkuPriceList == null || product.SkuPriceList.Count < 1)
                dic.Add("productPrice", product.ProductPrice.ToString());
            dic.Add("freightTemplateId", product.FreightTemplateId.ToString());
            dic.Add("promiseTemplateId", product.PromiseTemplateID.ToString());
            var sImages = new StringBuilder();
            // Images must be non-null. Entries are joined with ';' and no separator follows the
            // last one.
            for (int i = 0; i < product.Images.Length; i++)
            {
                if (i != 0)
                    sImages.Append(';');
                // Removes every ":80" in the text before parsing, so an explicit default port
                // disappears. The Uri constructor throws UriFormatException for a relative or
                // malformed address.
                var url = new Uri(product.Images[i].ImageUri.Replace(":80", string.Empty));
                // Uri.Query includes the leading '?', so replacing it strips the whole query
                // string; an address ending in "?w=1" is sent without that suffix.
                if (string.IsNullOrEmpty(url.Query))
                    sImages.Append(url.OriginalString);
                else
                    sImages.Append(url.OriginalString.Replace(url.Query, string.Empty));
            }
            dic.Add("imageURLs", sImages.ToString());

            dic.Add("productUnit", product.UnitID.ToString());//计量单位
            dic.Add("packageType", product.PackageType.ToString());//打包类型
            dic.Add("lotNum", product.LotNum.ToString());//打包数量
            dic.Add("packageLength", product.PackageLength.ToString());//包装长
            dic.Add("packageWidth", product.PackageWidth.ToString());//包装宽
            dic.Add("packageHeight", product.PackageHeight.ToString());//包装高
            dic.Add("grossWeight", product.GrossWeight.ToString());//重量

            // bool.ToString yields "True" or "False", and GetProduct reads the flag back with
            // bool.Parse.
            dic.Add("isPackSell", product.IsPackSell.ToString());//是否自定义计重
            // The three custom-weight fields are sent only when pack selling is on.
            if (product.IsPackSell)
            {
                dic.Add("baseUnit", product.BaseUnit.ToString());
                dic.Add("addUnit", product.AddUnit.ToString());
                dic.Add("addWeight", product.AddWeight.ToString());
            }


            dic.Add("wsValidNum", product.WsValidNum.ToString());//上网商品天数
            // The bulk order count and discount travel only when IsBulk is set; GetProduct sets
            // IsBulk from whether bulkOrder is present.
            if (product.IsBulk)
            {
                dic.Add("bulkOrder", product.BulkOrder.ToString());
                dic.Add("bulkDiscount", product.BulkDiscount.ToString());
            }
            // Sent as the enum name; GetProduct parses the same name back with Enum.TryParse.
            dic.Add("reduceStrategy", product.ReduceStrategy.ToString());//库存扣减方式 


            #region 类目特征 aeopAeProductPropertys（非SKU属性）
            // The property list is always sent; with no properties and no custom properties it is
            // "[]". Standard properties are written first and custom name/value pairs after them,
            // with one shared counter placing the commas.
            if ((product.PropertyList != null && product.PropertyList.Count > 0) ||
               (product.CustomPropertyList != null && product.CustomPropertyList.Count > 0))
            {
                var sProperties = new StringBuilder();
                sProperties.Append("[");
                // Counts objects already written so that a comma precedes every object after the
                // first.
                int flag = 0;
                if (product.PropertyList != null)
                {
                    foreach (var item in product.PropertyList)
                    {
                        // Entries with value ID 4 are not written as objects of their own; the
                        // branch below folds them into another entry of the same attribute.
                        if (item.AttrValueId == 4)
                            continue;

                        if (flag > 0)
                            sProperties.Append(",");
                        sProperties.Append("{");
                        flag++;
                        bool has_flag = false;
                        // Each field is optional, and has_flag tracks whether a comma is needed
                        // before the next one. An entry with no positive AttrId, no positive value
                        // ID and no text is written as "{}".
                        if (item.AttrId > 0)
                        {
                            sProperties.Append("\"attrNameId\":\"").Append(item.AttrId).Append("\"");
                            has_flag = true;
                        }

                        // A positive value ID is written as is. Otherwise, if the list also holds
                        // a value-4 entry for the same attribute, attrValueId 4 is written into
                        // this object. For entries (10, 4) and (10, text "Foo"), the output is one
                        // object {"attrNameId":"10","attrValueId":"4","attrValue":"Foo"}.
                        if (item.AttrValueId != null && item.AttrValueId.Value > 0)
                        {
                            if (has_flag)
                                sProperties.Append(",");
                            sProperties.Append("\"attrValueId\":\"").Append(item.AttrValueId.Value).Append("\"");
                            has_flag = true;
                        }
                        else if (product.PropertyList.Contains(p => p.AttrValueId == 4 && p.AttrId == item.AttrId))
                        {
                            // Part of the value-4 merge: the comma goes in only when attrNameId
                            // has already been written.
                            if (has_flag)
                                sProperties.Append(",");
                            sProperties.Append("\"attrValueId\":\"").Append(4).Append("\"");
                            has_flag = true;
                        }

                        // Free text is JSON-escaped, so quotes or backslashes in a value cannot
                        // break the surrounding string.
                        if (!string.IsNullOrEmpty(item.AttrValue))
                        {
                            if (has_flag)
                                sProperties.Append(",");
                            sProperties.Append("\"attrValue\":\"").Append(item.AttrValue.JavaScriptStringEncode()).Append("\"");
                            has_flag = true;
                        }
                        // Closes the object even when no field was written.
                        sProperties.Append("}");
                    }
                }
                // Custom properties always write both attrName and attrValue, and both are
                // escaped.
                if (product.CustomPropertyList != null)
                {
                    foreach (var item in product.CustomPropertyList)
                    {
                        if (flag > 0)
                            sProperties.Append(",");
                        sProperties.Append("{");
                        flag++;
                        sProperties.Append("\"attrName\":\"").Append(item.Name.JavaScriptStringEncode()).Append("\"");
                        sProperties.Append(",");
                        sProperties.Append("\"attrValue\":\"").Append(item.Value.JavaScriptStringEncode()).Append("\"");
                        sProperties.Append("}");
                    }
                }
                // Closes the array that began with the first Append, whether or not any object was
                // written.
                sProperties.Append("]");
                dic.Add("aeopAeProductPropertys", sProperties.ToString());
            }
            else
                dic.Add("aeopAeProductPropertys", "[]");
            #endregion


            #region 计算SKU相关
            // With SKU prices present, one SKU object is written per price, each with its list of
            // property pairs. Without them, the else branch writes a single SKU from the product's
            // own price, stock and code.
            if (product.SkuPriceList != null && product.SkuPriceList.Count > 0)
            {
                var seopAeProductSKUs = new StringBuilder();
                seopAeProductSKUs.Append("[");
                // Plays the same comma-placing role as in the property block, counted per written
                // SKU.
                int flag = 0;
                foreach (var skuPrice in product.SkuPriceList)
                {
                    //less one props was null （已去除ds）
                    var ss = skuPrice.SkuPropertyList.Count(s => s == null);
                    // A SKU price whose property list contains any null entry is skipped entirely.
                    // If every price is skipped, the array is "[]". The Count call above requires
                    // SkuPropertyList to be non-null.
                    if (ss <= 0)
                    {
                        if (flag > 0)
                            seopAeProductSKUs.Append(",");
                        seopAeProductSKUs.Append("{");
                        flag++;
                        // Every SKU value, numbers included, is written as a quoted string.
                        seopAeProductSKUs.Append("\"skuPrice\":\"").Append(skuPrice.SkuPrice).Append("\"");
                        if (!string.IsNullOrEmpty(skuPrice.SkuCode))
                        {
                            seopAeProductSKUs.Append(",");
                            seopAeProductSKUs.Append("\"skuCode\":\"").Append(skuPrice.SkuCode.JavaScriptStringEncode()).Append("\"");
                        }
                        // ipmSkuStock follows the optional skuCode, so the leading comma here is
                        // always needed after skuPrice.
                        seopAeProductSKUs.Append(",");
                        seopAeProductSKUs.Append("\"ipmSkuStock\":\"").Append(skuPrice.IpmSkuStock).Append("\"");
                        // The property array is emitted only when the SKU has at least one
                        // property.
                        if (skuPrice.SkuPropertyList != null && skuPrice.SkuPropertyList.Count > 0)
                        {
                            // Each property becomes {"skuPropertyId":..,"propertyValueId":..},
                            // plus an optional custom name and image. Publish's error handling
                            // clears those two optional fields when the category disallows them.
                            seopAeProductSKUs.Append(",\"aeopSKUProperty\":[");
                            int flag2 = 0;
                            foreach (var skuProperty in skuPrice.SkuPropertyList)
                            {
                                if (flag2 > 0)
                                    seopAeProductSKUs.Append(",");
                                seopAeProductSKUs.Append("{");
                                flag2++;
                                seopAeProductSKUs.Append("\"skuPropertyId\":\"").Append(skuProperty.AttrId).Append("\"");
                                seopAeProductSKUs.Append(",");
                                seopAeProductSKUs.Append("\"propertyValueId\":\"").Append(skuProperty.AttrValueId).Append("\"");
                                // Whitespace-only custom names are treated as absent and are not
                                // sent.
                                if (!string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue))
                                {
                                    seopAeProductSKUs.Append(",");
                                    seopAeProductSKUs.Append("\"propertyValueDefinitionName\":\"").Append(skuProperty.CustomAttrValue.JavaScriptStringEncode()).Append("\"");
                                }
                                // Any non-null image is sent. Its ImageUri goes out without
                                // escaping or query stripping, unlike the main images above.
                                if (skuProperty.CustomImage != null)
                                {
                                    seopAeProductSKUs.Append(",");
                                    seopAeProductSKUs.Append("\"skuImage\":\"").Append(skuProperty.CustomImage.ImageUri).Append("\"");
                                }
                                seopAeProductSKUs.Append("}");
                            }
                            seopAeProductSKUs.Append("]");
                        }
                        seopAeProductSKUs.Append("}");
                    }
                }

                // Closes the SKU array after all prices have been processed.
                seopAeProductSKUs.Append("]");
                dic.Add("aeopAeProductSKUs", seopAeProductSKUs.ToString());
            }
            else
            {
                // A single default SKU built from ProductPrice and IpmSkuStock, which GetProduct
                // fills when the product has exactly one SKU without properties.
                var seopAeProductSKUs = new StringBuilder();
                seopAeProductSKUs.Append("[");
                seopAeProductSKUs.Append("{");
                seopAeProductSKUs.Append("\"skuPrice\":\"").Append(product.ProductPrice).Append("\"");
                seopAeProductSKUs.Append(",");
                seopAeProductSKUs.Append("\"ipmSkuStock\":\"").Append(product.IpmSkuStock).Append("\"");
                seopAeProductSKUs.Append(",");
                // Unlike the multi-SKU branch, skuCode is always present here and is an empty
                // string when the product has none.
                seopAeProductSKUs.Append("\"skuCode\":\"").Append(string.IsNullOrEmpty(product.SkuCode) ? string.Empty : product.SkuCode.JavaScriptStringEncode()).Append("\"");
                seopAeProductSKUs.Append("}");
                seopAeProductSKUs.Append("]");
                dic.Add("aeopAeProductSKUs", seopAeProductSKUs.ToString());
            }
            #endregion
            // The caller posts this dictionary as the form body.
            return dic;
        }
        /// <summary>
        /// The shop whose access token authorizes every request this instance makes.
        /// </summary>
        public JSON.GTA.Entity.ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// Looks up one product by ID within one status through the list query. It returns a
        /// summary built by GenProductSummary, or null when the reply is not accepted or the list
        /// is empty.
        /// </summary>
        [AutoLogin()]
        private AliProduct FindProductById(string name, long productId, bool shouldVerify)
        {
            string content = string.Empty;
            var sysPmt = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);

            // The status name is passed through as given and is also what GenProductSummary parses
            // into OnlineState.
            sysPmt.Add("productStatusType", name);
            sysPmt.Add("productId", productId.ToString());
            var uri = SmtApiHelper.GenApiUri("api.findProductInfoListQuery", sysPmt);
            try
            {
                content = WebHelper.DownloadString(uri);

                var json = JsonConvert.DeserializeObject<JObject>(content);
                // CommonData.IsSuccess is called here with an extra true argument. A reply without
                // aeopAEProductDisplayDTOList also yields null.
                if (CommonData.IsSuccess(json, true) && json["aeopAEProductDisplayDTOList"] != null)
                {
                    var list = json["aeopAEProductDisplayDTOList"] as JArray;
                    // Only the first entry is used.
                    if (list.Count > 0)
                    {
                        var product = GenProductSummary(list[0] as JObject, name, shouldVerify);
                        return product;
                    }
                }
                // Covers both a rejected reply and an empty or missing list.
                return null;
            }
            catch (RequestWebException ex)
            {
                // An empty Description leaves nothing to map, so the original exception passes
                // through.
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                // Keeps the request URI with the wrapped error for diagnostics.
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// 获取商品信息（不完整信息）
        /// </summary>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        private JArray GetProductAndReturnPageCount(uint pageIndex, ref uint pageCount, string state, ref uint productCount, bool isSummary, uint pageSize = 100)
        {
            // Fetches one page of the list query for a status and reports the page and product
            // totals through the ref parameters. The isSummary flag is not read.
            string content = string.Empty;
            var sysPmt = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);

            // Status, page number and page size are all sent as text; page numbering starts at
            // whatever the caller passes, 1 in this file.
            sysPmt.Add("productStatusType", state);
            sysPmt.Add("currentPage", pageIndex.ToString());
            sysPmt.Add("pageSize", pageSize.ToString());
            var uri = SmtApiHelper.GenApiUri("api.findProductInfoListQuery", sysPmt);

            try
            {
                content = WebHelper.DownloadString(uri);

                var json = JsonConvert.DeserializeObject<JObject>(content);
                // The ref outputs are written only when the reply is accepted. Otherwise they keep
                // the caller's values and null is returned.
                if (CommonData.IsSuccess(json))
                {
                    // uint.Parse throws if totalPage or productCount is missing or negative, even
                    // on an accepted reply.
                    pageCount = uint.Parse(json["totalPage"].ToString());
                    productCount = uint.Parse(json["productCount"].ToString());
                    var result = json["aeopAEProductDisplayDTOList"] as JArray;
                    return result;

                }
                // Signals a rejected reply, leaving pageCount and productCount as they were.
                return null;
            }
            catch (RequestWebException ex)
            {
                // Same wrapping rule as the other methods, with the page URI attached.
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// Builds a partial AliProduct from one list entry: dates, subject, images, ID, offline
        /// reason, source flag and price range. Only the fields present in list replies are filled.
        /// </summary>
        private AliProduct GenProductSummary(JObject perObj, string state, bool shouldVerify)
        {
            var prod = new AliProduct();
            ProductOnlineState onlinestate = ProductOnlineState.InShelf;
            // If state does not parse, Enum.TryParse sets onlinestate to the enum's zero value, so
            // the InShelf initializer does not survive a failed parse.
            Enum.TryParse(state, out onlinestate);
            prod.OnlineState = onlinestate;
            // ParseExact with a null provider uses the current culture. A value that does not fit
            // the pattern throws FormatException out of this method, and gmtModified and gmtCreate
            // must both be present.
            prod.UpdateTime = DateTime.ParseExact(perObj["gmtModified"].ToString(), "yyyyMMddHHmmssfffzzz", null);
            prod.GmtCreate = DateTime.ParseExact(perObj["gmtCreate"].ToString(), "yyyyMMddHHmmssfffzzz", null);
            prod.Subject = perObj["subject"].ToString();
            prod.Images = AliProductImage.Create(perObj["imageURLs"].ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            // wsOfflineDate is optional; a missing or empty value leaves WsOfflineDate unset.
            if (perObj["wsOfflineDate"] != null && perObj["wsOfflineDate"].ToString() != "")
                prod.WsOfflineDate = DateTime.ParseExact(perObj["wsOfflineDate"].ToString(), "yyyyMMddHHmmssfffzzz", null);

            prod.ProductId = long.Parse(perObj["productId"].ToString());


            // wsDisplay must be present, or ToString throws NullReferenceException. Matching is
            // case-insensitive, and an unrecognized value leaves OfflineReason at its default.
            string offline_reason = perObj["wsDisplay"].ToString();

            if (string.Compare(offline_reason, "expire_offline", true) == 0)
                prod.OfflineReason = RSApi.expire_offline;
            else if (string.Compare(offline_reason, "user_offline", true) == 0)
                prod.OfflineReason = RSApi.user_offline;
            else if (string.Compare(offline_reason, "violate_offline", true) == 0)
                prod.OfflineReason = RSApi.violate_offline;
            else if (string.Compare(offline_reason, "punish_offline", true) == 0)
                prod.OfflineReason = RSApi.punish_offline;
            else if (string.Compare(offline_reason, "degrade_offline", true) == 0)
                prod.OfflineReason = RSApi.degrade_offline;


            // Case-insensitive match; when src is absent, IsTaobao keeps the AliProduct default.
            if (perObj["src"] != null)
                prod.IsTaobao = string.Compare(perObj["src"].ToString(), "tdx", true) == 0;

            // Price parsing failures are swallowed. If only the max price fails, MinPrice and
            // ProductPrice are still set; if the min fails, none of the three is.
            try
            {
                prod.MinPrice = double.Parse(perObj["productMinPrice"].ToString());
                prod.ProductPrice = prod.MinPrice;
                prod.MaxPrice = double.Parse(perObj["productMaxPrice"].ToString());
            }
            catch { }

            return prod;
        }
        /// <summary>
        /// 获取商品信息（不完整信息）
        /// </summary>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        private JArray GetProductAndReturnPageCountByGroup(uint pageIndex, out uint pageCount, string state, long groupId, ref uint productCount, bool isSummary, uint pageSize = 100)
        {
            // Works like GetProductAndReturnPageCount with an added groupId filter. pageCount is
            // an out parameter, so it is set to 0 on a rejected reply, while productCount keeps
            // the caller's value.
            string content = string.Empty;
            try
            {
                var sysPmt = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);

                sysPmt.Add("productStatusType", state);
                sysPmt.Add("groupId", groupId.ToString());
                sysPmt.Add("currentPage", pageIndex.ToString());
                sysPmt.Add("pageSize", pageSize.ToString());
                var uri = SmtApiHelper.GenApiUri("api.findProductInfoListQuery", sysPmt);

                content = WebHelper.DownloadString(uri);

                var json = JsonConvert.DeserializeObject<JObject>(content);
                // On acceptance both totals come from the reply and uint.Parse throws if either is
                // missing.
                if (CommonData.IsSuccess(json))
                {
                    pageCount = uint.Parse(json["totalPage"].ToString());
                    productCount = uint.Parse(json["productCount"].ToString());
                    var result = json["aeopAEProductDisplayDTOList"] as JArray;
                    return result;

                }
                else
                {
                    // The out parameter must be assigned on every path; 0 tells the caller there
                    // are no pages.
                    pageCount = 0;
                    return null;
                }
            }
            catch (RequestWebException ex)
            {
                // An empty Description rethrows the transport error unchanged.
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                // The request URI is rebuilt here because uri above lives inside the try block.
                // This rebuilt URI carries no groupId.
                var sysPmt = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);

                sysPmt.Add("productStatusType", state);
                sysPmt.Add("currentPage", pageIndex.ToString());
                sysPmt.Add("pageSize", pageSize.ToString());
                var uri = SmtApiHelper.GenApiUri("api.findProductInfoListQuery", sysPmt);
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// 获取某种状态下产品的总数
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        public uint GetProductCount(string state = null)
        {
            // Sums product counts over one status or, when state is null or empty, over every name
            // defined in ProductOnlineState. Each status costs one request.
            string[] states = null;
            // With no state given, every enum member name is queried, in declaration order.
            if (string.IsNullOrEmpty(state))
                states = Enum.GetNames(typeof(ProductOnlineState));
            else
                states = new[] { state };
            uint pageCount = 0;
            uint count = 0;
            uint totalCount = 0;
            foreach (var stateString in states)
            {
                // A page size of 1 keeps each reply small, since only productCount is needed.
                // pageCount is discarded.
                GetProductAndReturnPageCount(1, ref pageCount, stateString, ref count, true, 1);
                // Sums per status. For example, counts 10, 0 and 5 across three statuses return
                // 15.
                totalCount += count;
            }
            return totalCount;
        }
        /// <summary>
        /// 根据组ID获取某种状态下产品的总数
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        public uint GetProductCountByGroup(long groupId = 0)
        {
            // Works like GetProductCount but filtered by group, and always across all statuses.
            string[] states = Enum.GetNames(typeof(ProductOnlineState));
            // A group ID of 0 means no group filter, so it falls back to the all-status total
            // without a groupId parameter.
            if (groupId == 0)
                return GetProductCount();
            uint pageCount = 0;
            uint count = 0;
            uint totalCount = 0;
            foreach (var stateString in states)
            {
                // One request per status with page size 1; only the productCount output is used.
                GetProductAndReturnPageCountByGroup(1, out pageCount, stateString, groupId, ref count, true, 1);
                totalCount += count;
            }
            return totalCount;
        }
        /// <summary>
        /// 批量上架/上线商品  
        /// </summary>
        /// <remarks>
        /// 只有在下架状态的才可执行上线
        /// 上架成功后，该商品的状态将变成synchronizing（待同步）而不是on_selling（正常在线）
        /// 请求上架商品时，需要判定该商品状态，如果商品正处于synchronizing，则会返回“商品上架暂不支持”
        /// </remarks>
        [AutoLogin()]
        [RetryIfError()]
        public uint OnlineAeProduct(long[] productIds)
        {
            // The batch count is the ceiling of the ID count divided by the batch size of 5. For
            // 12 IDs, 12 / 5 = 2 plus 1 for the remainder gives 3 batches. An empty array gives 0
            // batches and the method returns 0 without a request.
            int perCount = productIds.Length / onlineofflinePerCount;

            // Adds one partial batch when the count is not a multiple of 5.
            if (productIds.Length % onlineofflinePerCount != 0)
                perCount++;
            // IDs are converted to strings once so that string.Join can slice them by start and
            // length.
            string[] ids = new string[productIds.Length];
            for (int i = 0; i < productIds.Length; i++)
            {
                ids[i] = productIds[i].ToString();
            }


            string content;
            uint modifyCount = 0;
            try
            {
                // Sends one request per batch. Batches already sent stay applied even if a later
                // batch throws.
                for (int i = 0; i < perCount; i++)
                {
                    // Batch i starts at i * 5; for 12 IDs the starts are 0, 5 and 10.
                    int startIndex = (i) * onlineofflinePerCount;
                    int lengh = onlineofflinePerCount;
                    // Only the last, partial batch is shortened, to the remainder: 12 % 5 = 2 IDs
                    // from index 10. When the count is a multiple of 5 this condition is never
                    // true.
                    if ((i + 1) * onlineofflinePerCount > ids.Length)
                        lengh = productIds.Length % onlineofflinePerCount;

                    string url = "api.onlineAeProduct";
                    // A fresh parameter set is built per batch so that productIds from the
                    // previous batch are replaced.
                    var data = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
                    data["productIds"] = string.Join(";", ids, startIndex, lengh);
                    // productIds travel as a ';'-separated list, e.g. "1;2;3;4;5".
                    content = WebHelper.UploadData(url, data);

                    var json = JsonConvert.DeserializeObject<JObject>(content);
                    // A rejected batch adds nothing and the loop continues with the next batch;
                    // the total is the sum of modifyCount over accepted batches.
                    if (CommonData.IsSuccess(json))
                    {
                        uint count = uint.Parse(json["modifyCount"].ToString());
                        modifyCount += count;
                    }

                }

            }
            catch (RequestWebException ex)
            {
                // A transport error aborts the remaining batches and the partial modifyCount is
                // not returned.
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException);
            }
            return modifyCount;
        }
        /// <summary>
        /// 批量下架/下线商品 
        /// </summary>
        /// <remarks>
        /// 只有在正常出售的才可以下架
        /// </remarks>
        [AutoLogin()]
        [RetryIfError()]
        public uint OfflineAeProduct(long[] productIds)
        {
            // Mirrors OnlineAeProduct with the offline endpoint: ceiling of Length / 5 batches,
            // ';'-joined IDs, and modifyCount summed over accepted batches.
            int perCount = productIds.Length / onlineofflinePerCount;

            if (productIds.Length % onlineofflinePerCount != 0)
                perCount++;
            string[] ids = new string[productIds.Length];
            for (int i = 0; i < productIds.Length; i++)
            {
                ids[i] = productIds[i].ToString();
            }

            string content;
            uint modifyCount = 0;
            try
            {
                for (int i = 0; i < perCount; i++)
                {
                    int startIndex = (i) * onlineofflinePerCount;
                    int lengh = onlineofflinePerCount;
                    // The last batch takes the remainder; for 7 IDs the batches are indices 0–4
                    // and then 5–6.
                    if ((i + 1) * onlineofflinePerCount > ids.Length)
                        lengh = productIds.Length % onlineofflinePerCount;

                    string url = "api.offlineAeProduct";
                    var data = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);

                    data["productIds"] = string.Join(";", ids, startIndex, lengh);
                    content = WebHelper.UploadData(url, data);

                    var json = JsonConvert.DeserializeObject<JObject>(content);
                    // Rejected batches contribute zero and do not stop the loop.
                    if (CommonData.IsSuccess(json))
                    {
                        uint count = uint.Parse(json["modifyCount"].ToString());
                        modifyCount += count;
                    }
                }

            }
            catch (RequestWebException ex)
            {
                // Same wrapping rule; earlier batches remain applied and the partial count is
                // lost.
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException);
            }
            return modifyCount;
        }
        /// <summary>
        /// 编辑商品简单对象
        /// </summary>
        /// <remarks>
        /// 操作对象可以是yp所有的商品，包括下架商品。
        /// </remarks>
        [AutoLogin()]
        [RetryIfError()]
        public bool EditSimpleProductFiled(long productId, string fieldName, string fieldvalue)
        {
            // Updates one named field on one product and returns whether the reply was accepted,
            // rather than throwing on rejection.
            string content;
            var data = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            data.Add("productId", productId.ToString());
            // The parameter keys are sent exactly as spelled here, "fiedName" and "fiedvalue".
            data.Add("fiedName", fieldName);
            data.Add("fiedvalue", fieldvalue);
            string url = "api.editSimpleProductFiled";
            try
            {
                content = WebHelper.UploadData(url, data);
                var json = JsonConvert.DeserializeObject(content) as JObject;
                // A rejected reply yields false; only transport errors throw.
                return CommonData.IsSuccess(json);
            }
            catch (RequestWebException ex)
            {
                // An empty Description rethrows the transport error as is.
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException);
            }
        }
        /// <summary>
        /// 添加分组
        /// </summary>
        /// <param name="name"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        public bool AddProductChildGroup(string name, long groupId)
        {
            // Creates a group named name under the parent groupId through a GET request and
            // returns the reply's success flag.
            var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            sysPmt["name"] = name;
            sysPmt["parentId"] = groupId.ToString();
            // Name and parent ID travel in the query string built by GenApiUri.
            var uri = SmtApiHelper.GenApiUri("api.createProductGroup", sysPmt);
            try
            {
                string content = WebHelper.DownloadString(uri);
                var result = JObject.Parse(content);
                // Reads the success flag directly, without CommonData.IsSuccess.
                return result.Value<bool>("success");
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// 根据商品ID获得 分组ID列表
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        public long[] GetProductGroupIds(long productId)
        {
            // A non-positive product ID is rejected before any request is made.
            if (productId <= 0)
                throw new ArgumentOutOfRangeException("productId");
            var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            sysPmt["productId"] = productId.ToString();
            var uri = SmtApiHelper.GenApiUri("api.queryProductGroupIdByProductId", sysPmt);
            try
            {
                string content = WebHelper.DownloadString(uri);
                var result = JsonConvert.DeserializeObject<JObject>(content);
                // A rejected reply becomes an ApiException carrying the server's errorMessage.
                if (CommonData.IsSuccess(result))
                {
                    // A missing or empty target array yields an empty result rather than null.
                    var jarr = result["target"] as JArray;
                    if (jarr != null && jarr.Count > 0)
                    {
                        List<long> list = new List<long>();
                        foreach (var item in jarr)
                        {
                            // Each element is an object with groupId; IDs of 0 or less are
                            // skipped.
                            var id = item.Value<long>("groupId");
                            if (id > 0)
                                list.Add(id);
                        }
                        return list.ToArray();
                    }
                    // An accepted reply without groups returns an empty array.
                    return new long[0];
                }
                else
                    throw new ApiException(result.Value<string>("errorMessage"));
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// 使商品添加到指定的分组
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="groupIds">如果为 null 或者 以第一个分组ID为 0 则去掉所有分组</param>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        public long[] SetProductGroupIds(long productId, ReadOnlyCollection<long> groupIds)
        {
            // A non-positive product ID is rejected before any request is made.
            if (productId <= 0)
                throw new ArgumentOutOfRangeException("productId");
            var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            sysPmt["productId"] = productId.ToString();
            // Group IDs are comma-joined, e.g. [3, 7] becomes "3,7". Null or empty sends "0",
            // which per the parameter documentation removes the product from all groups.
            if (groupIds != null && groupIds.Count > 0)
                sysPmt["groupIds"] = string.Join(",", groupIds);
            else
                sysPmt["groupIds"] = "0";
            var uri = SmtApiHelper.GenApiUri("api.setGroups", sysPmt);
            try
            {
                string content = WebHelper.DownloadString(uri);
                var result = JsonConvert.DeserializeObject<JObject>(content);
                // A rejected reply throws ApiException with the server's errorMessage.
                if (CommonData.IsSuccess(result))
                {
                    var jarr = result["target"] as JArray;
                    if (jarr != null && jarr.Count > 0)
                    {
                        List<long> list = new List<long>();
                        foreach (var item in jarr)
                        {
                            long id;
                            // Here target holds plain values rather than objects; anything that
                            // does not parse as long is skipped.
                            if (long.TryParse(item.ToString(), out id))
                                list.Add(id);
                        }
                        return list.ToArray();
                    }
                    return new long[0];
                }
                else
                    throw new ApiException(result.Value<string>("errorMessage"));
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// 获取我的所有分组包括子分组
        /// </summary>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        public AliProductGroup[] GetProductGroupList()
        {
            // Returns the shop's groups with one level of children. The reply is not checked with
            // CommonData.IsSuccess, so a reply without target simply gives an empty array.
            var uri = SmtApiHelper.GenApiUri("api.getProductGroupList", SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken));
            try
            {
                string content = WebHelper.DownloadString(uri);
                // A missing target makes jarr null, parseProductGroups then returns null, and the
                // method returns an empty array.
                var json = JsonConvert.DeserializeObject<JObject>(content);
                var jarr = json["target"] as JArray;
                // false marks these as top-level groups, whose childGroup arrays are parsed one
                // level down.
                var result = parseProductGroups(jarr, false);
                if (result != null)
                    return result.ToArray();

                return new AliProductGroup[0];
            }
            catch (UnauthorizedException)
            {
                // This catch comes before the RequestWebException one, so an UnauthorizedException
                // is rethrown as is and never reaches the wrapping branch below.
                throw;
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// Turns a groups array into AliProductGroup objects. It recurses exactly once: top-level
        /// entries get their childGroup parsed with isChild true, and children get null children,
        /// so any deeper levels are dropped.
        /// </summary>
        private static List<AliProductGroup> parseProductGroups(JArray jArray, bool isChild)
        {
            // A null array yields null, not an empty list; GetProductGroupList turns that into an
            // empty array.
            if (jArray != null)
            {
                List<AliProductGroup> list = new List<AliProductGroup>();
                foreach (var item in jArray)
                {
                    long id = item.Value<long>("groupId");
                    string name = item.Value<string>("groupName");
                    // Entries with a non-positive ID or an empty name are skipped; names are
                    // trimmed.
                    if (id > 0 && !string.IsNullOrEmpty(name))
                    {
                        // Children are created with a null child list, which ends the recursion.
                        if (isChild)
                            list.Add(new AliProductGroup(id, name.Trim(), null));
                        else
                        {
                            // A top-level group without childGroup gets a null child list, because
                            // the recursive call returns null for a null array.
                            list.Add(new AliProductGroup(id, name.Trim(), parseProductGroups(item.Value<JArray>("childGroup"), true)));
                        }
                    }
                }
                return list;
            }
            // Only reached for a null array.
            return null;
        }
        /// <summary>
        /// 按照条件获取产品ID列表
        /// </summary>
        /// <param name="pageSize"></param>
        /// <param name="currentPage"></param>
        /// <param name="total"></param>
        /// <param name="status"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        public long[] GetProductList(int pageSize, int currentPage, out int total, ProductOnlineState status, long? groupId = null)
        {
            // Returns one page of product IDs for a status, optionally within a group, and the
            // total product count through total.
            var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            sysPmt["productStatusType"] = status.ToString();
            // Without groupId the query covers the whole shop.
            if (groupId != null)
                sysPmt["groupId"] = groupId.ToString();
            sysPmt["pageSize"] = pageSize.ToString();
            sysPmt["currentPage"] = currentPage.ToString();
            var uri = SmtApiHelper.GenApiUri("api.findProductInfoListQuery", sysPmt);

            try
            {
                // The reply is read without CommonData.IsSuccess, so a rejected reply generally
                // ends up as an empty page.
                string content = WebHelper.DownloadString(uri);
                var product = JsonConvert.DeserializeObject<JObject>(content);
                // total is the count across all pages, not the length of the returned array.
                total = product.Value<int>("productCount");
                var jarr = product.Value<JArray>("aeopAEProductDisplayDTOList");
                // Each list entry contributes only its productId, in reply order.
                if (jarr != null)
                {
                    long[] ids = new long[jarr.Count];
                    for (int i = 0; i < ids.Length; i++)
                    {
                        ids[i] = jarr[i].Value<long>("productId");
                    }
                    return ids;
                }
                // A reply without the list resets total to 0, so the caller sees an empty result.
                total = 0;
                return new long[0];
            }
            catch (UnauthorizedException)
            {
                throw;
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// 获取产品信息
        /// </summary>
        /// <param name="productId">产品Id</param>
        [AutoLogin()]
        [RetryIfError()]
        public AliProduct GetProduct(long productId)
        {
            // Loads one full product and maps the reply into an AliProduct: state, source, media,
            // SKUs, packaging, category and trade names, keywords, images, properties, weights,
            // bulk settings, templates and reduce strategy. The result is the shape Publish and
            // GenPublishPostData send back.
            var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            sysPmt["productId"] = productId.ToString();
            var uri = SmtApiHelper.GenApiUri("api.findAeProductById", sysPmt);
            try
            {
                var content = WebHelper.DownloadString(uri);
                JObject product = JsonConvert.DeserializeObject<JObject>(content);
                // ProductId comes from the argument, not the reply.
                AliProduct result = new AliProduct();
                result.ProductId = productId;
                ProductOnlineState state;
                // An unknown or missing status leaves OnlineState null instead of taking an enum
                // default.
                if (Enum.TryParse(product.Value<string>("productStatusType"), out state))
                    result.OnlineState = state;
                else
                    result.OnlineState = null;
                if (product["src"] != null)
                    result.IsTaobao = string.Compare(product["src"].ToString(), "tdx", true) == 0;
                // The media field is parsed from its text form, which works whether it arrives as
                // a nested object or as JSON text. Its aeopAEVideos array feeds MediaId.
                if (product["aeopAEMultimedia"] != null)
                {
                    // Parses the same shape GenPublishPostData writes: { "aeopAEVideos": [ {
                    // "mediaId": ... } ] }.
                    var json = JObject.Parse(product["aeopAEMultimedia"].ToString());
                    var jarr = json["aeopAEVideos"] as JArray;
                    result.MediaId = new string[jarr.Count()];
                    for (int i = 0; i < result.MediaId.Count(); i++)
                    {
                        result.MediaId[i] = jarr[i].Value<string>("mediaId");
                    }
                }

                #region 按照SKU相关属性生成SKU对象集
                // Two shapes are possible. A single SKU without properties is a simple product and
                // fills ProductPrice, IpmSkuStock and SkuCode. Anything else fills SkuPropertyList
                // and SkuPriceList.
                if (product["aeopAeProductSKUs"] != null)
                {
                    bool is_sp = false;
                    var jarr = product["aeopAeProductSKUs"] as JArray;
                    // Only one SKU whose aeopSKUProperty array is empty counts as a simple
                    // product.
                    if (jarr.Count == 1)
                    {
                        var jobj = jarr[0] as JObject;
                        var jskus = jobj["aeopSKUProperty"] as JArray;
                        // An empty property array marks the single-SKU form that
                        // GenPublishPostData writes in its fallback branch.
                        if (jskus.Count <= 0)
                        {
                            result.ProductPrice = double.Parse(jobj["skuPrice"].ToString());
                            result.IpmSkuStock = jobj.Value<long>("ipmSkuStock");
                            if (jobj["skuCode"] != null)
                                result.SkuCode = jobj["skuCode"].ToString();
                            is_sp = true;
                        }
                    }
                    // Multi-SKU path: the distinct property options go to spOptions, and each
                    // SKU's own combination goes to a price entry.
                    if (!is_sp)
                    {
                        // spOptions collects each distinct (AttrId, AttrValueId) pair once, in
                        // first-seen order.
                        List<AliProductSkuProperty> spOptions = new List<AliProductSkuProperty>();
                        List<AliProductSkuPrice> spPrices = new List<AliProductSkuPrice>();
                        foreach (JObject item in jarr)
                        {
                            var skuPropertys = item["aeopSKUProperty"] as JArray;
                            List<AliProductSkuProperty> list = new List<AliProductSkuProperty>();
                            foreach (JObject skuProperty in skuPropertys)
                            {
                                var propertyValueId = skuProperty.Value<long>("propertyValueId");
                                var skuPropertyId = skuProperty.Value<long>("skuPropertyId");
                                // Reuses the existing instance for a repeated pair. For SKUs (red,
                                // S) and (red, M), spOptions becomes {red, S, M} and both price
                                // entries share the same red object.
                                var sp = spOptions.FirstOrDefault(p => p.AttrId == skuPropertyId && p.AttrValueId == propertyValueId);
                                if (sp == null)
                                {
                                    sp = new AliProductSkuProperty(skuPropertyId, propertyValueId);
                                    list.Add(sp);
                                    spOptions.Add(sp);
                                }
                                else
                                {
                                    list.Add(sp);
                                }
                                // The custom name and image are overwritten on each occurrence, so
                                // for a shared option the last SKU in the reply wins.
                                sp.CustomAttrValue = skuProperty.Value<string>("propertyValueDefinitionName");
                                // The image query string is removed before wrapping, matching how
                                // publish strips queries from images.
                                sp.CustomImage = AliProductImage.Create(RemoveUrlQueryString(skuProperty.Value<string>("skuImage")));
                            }
                            // The price entry refers to the shared option instances, so changes to
                            // an option show up in every SKU that uses it.
                            AliProductSkuPrice price = new AliProductSkuPrice(list);
                            spPrices.Add(price);
                            price.SkuPrice = item.Value<double>("skuPrice");
                            price.IpmSkuStock = item.Value<long>("ipmSkuStock");
                            price.SkuCode = item.Value<string>("skuCode");
                        }
                        // Both lists are exposed read-only; Publish and GetProductAttr replace or
                        // mutate their elements rather than the collections.
                        result.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(spOptions);
                        result.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(spPrices);
                    }
                }
                #endregion

                #region 类目、标题、关键词、自定义属性
                // From here, fields parsed without a null check are required. A missing one throws
                // NullReferenceException, which is not caught or wrapped.
                if (product["detail"] != null)
                    result.Detail = product["detail"].ToString();
                // bool.Parse expects "True" or "False" in either case, the same form
                // GenPublishPostData sends.
                result.PackageType = bool.Parse(product["packageType"].ToString());
                result.LotNum = uint.Parse(product["lotNum"].ToString());
                result.FreightTemplateId = long.Parse(product["freightTemplateId"].ToString());
                result.Subject = product["subject"].ToString();
                int unit = int.Parse(product["productUnit"].ToString());
                result.UnitID = unit;
                result.PackageLength = int.Parse(product["packageLength"].ToString());
                if (product["wsDisplay"] != null)
                {
                    string offline_reason = product["wsDisplay"].ToString();
                    if (string.Compare(offline_reason, "expire_offline", true) == 0)
                        result.OfflineReason = RSApi.expire_offline;
                    else if (string.Compare(offline_reason, "user_offline", true) == 0)
                        result.OfflineReason = RSApi.user_offline;
                    else if (string.Compare(offline_reason, "violate_offline", true) == 0)
                        result.OfflineReason = RSApi.violate_offline;
                    else if (string.Compare(offline_reason, "punish_offline", true) == 0)
                        result.OfflineReason = RSApi.punish_offline;
                    else if (string.Compare(offline_reason, "degrade_offline", true) == 0)
                        result.OfflineReason = RSApi.degrade_offline;
                }
                // Unlike GenProductSummary, an empty wsOfflineDate string is not tolerated here;
                // ParseExact would throw.
                if (product["wsOfflineDate"] != null)
                    result.WsOfflineDate = DateTime.ParseExact(product["wsOfflineDate"].ToString(), "yyyyMMddHHmmssfffzzz", null);
                result.PackageHeight = int.Parse(product["packageHeight"].ToString());
                result.PackageWidth = int.Parse(product["packageWidth"].ToString());
                result.IsPackSell = bool.Parse(product["isPackSell"].ToString());
                if (product["baseUnit"] != null)
                    result.BaseUnit = int.Parse(product["baseUnit"].ToString());
                if (product["addUnit"] != null)
                    result.AddUnit = int.Parse(product["addUnit"].ToString());
                if (product["addWeight"] != null)
                    result.AddWeight = double.Parse(product["addWeight"].ToString());
                // The category fills CategoryId and, through the shared cache, the English and
                // Chinese trade names. A null category leaves the names unchanged.
                if (product["categoryId"] != null)
                {
                    result.CategoryId = long.Parse(product["categoryId"].ToString());
                    // Goes through the static cache, so the first lookup of a category can block
                    // behind another thread's remote fetch.
                    var category = getCategory(result.CategoryId, this.CurrentShop);
                    if (category != null)
                    {
                        result.ProductRefrence.TradeName = category.EnName;
                        result.ProductRefrence.TradeNameCN = category.CnName;
                    }
                }

                result.Keyword = product["keyword"].ToString();
                if (product["productMoreKeywords1"] != null)
                    result.ProductMoreKeywords1 = product["productMoreKeywords1"].ToString();

                if (product["productMoreKeywords2"] != null)
                    result.ProductMoreKeywords2 = product["productMoreKeywords2"].ToString();
                // Images are split on ';' with empty parts dropped, and each has its query string
                // removed in place.
                result.Images = AliProductImage.Create(RemoveUrlsQueryString(product["imageURLs"].ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)));
                if (product["aeopAeProductPropertys"] != null)
                {
                    var props = product["aeopAeProductPropertys"] as JArray;
                    List<AliProductProperty> list = new List<AliProductProperty>();
                    List<AliProductCustomProperty> list2 = new List<AliProductCustomProperty>();
                    // Entries with attrNameId become standard properties, taking the value ID when
                    // present and otherwise the text. Entries without it become custom name/value
                    // pairs.
                    foreach (JObject item in props)
                    {
                        // An ID-based attribute can carry either a value ID or free text, and the
                        // two constructors keep them apart.
                        if (item["attrNameId"] != null)
                        {
                            var attrId = long.Parse(item["attrNameId"].ToString());
                            if (item["attrValueId"] != null)
                                list.Add(new AliProductProperty(attrId, item.Value<long>("attrValueId")));
                            else
                                list.Add(new AliProductProperty(attrId, item.Value<string>("attrValue")));
                        }
                        else
                        {
                            // Name and Value stay at their defaults when the reply omits them.
                            var custom = new AliProductCustomProperty();
                            if (item["attrName"] != null)
                                custom.Name = item["attrName"].ToString();
                            if (item["attrValue"] != null)
                                custom.Value = item["attrValue"].ToString();
                            list2.Add(custom);
                        }
                    }
                    result.PropertyList = new ReadOnlyCollection<AliProductProperty>(list);
                    result.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(list2);
                }
                // grossWeight is required; double.Parse uses the current culture.
                result.GrossWeight = double.Parse(product["grossWeight"].ToString());
                // The declared weight defaults to the gross weight only when it is unset or not
                // positive.
                if (result.ProductRefrence.DeclareWeight == null || result.ProductRefrence.DeclareWeight <= 0)
                    result.ProductRefrence.DeclareWeight = result.GrossWeight;
                result.WsValidNum = int.Parse(product["wsValidNum"].ToString());
                result.DeliveryTime = byte.Parse(product["deliveryTime"].ToString());

                // Presence of bulkOrder alone turns IsBulk on; bulkDiscount is optional.
                if (product["bulkOrder"] != null)
                {
                    result.IsBulk = true;
                    result.BulkOrder = int.Parse(product["bulkOrder"].ToString());
                    if (product["bulkDiscount"] != null)
                        result.BulkDiscount = int.Parse(product["bulkDiscount"].ToString());
                }
                else
                    result.IsBulk = false;
                if (product["promiseTemplateId"] != null)
                    result.PromiseTemplateID = int.Parse(product["promiseTemplateId"].ToString());
                result.SizeChartId = product.Value<long>("sizechartId");
                AliReduceStrategy reduceStrategy;
                // An unknown or missing strategy leaves ReduceStrategy at its AliProduct default.
                if (Enum.TryParse<AliReduceStrategy>(product.Value<string>("reduceStrategy"), out reduceStrategy))
                    result.ReduceStrategy = reduceStrategy;
                result.ErrorMessage = string.Empty;
                return result;
                #endregion
            }
            catch (UnauthorizedException)
            {
                // This catch comes before the RequestWebException one, so an UnauthorizedException
                // is rethrown as is and never reaches the wrapping branch below.
                throw;
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }

        /// <summary>
        /// Removes query strings from each entry in place and returns the same array, not a copy.
        /// </summary>
        private string[] RemoveUrlsQueryString(string[] imageUrls)
        {
            for (int i = 0; i < imageUrls.Length; i++)
            {
                imageUrls[i] = RemoveUrlQueryString(imageUrls[i]);
            }
            return imageUrls;
        }
        /// <summary>
        /// Cuts at the last '?'; "a.jpg?x=1&amp;y=2" becomes "a.jpg". Null, empty or whitespace
        /// input is returned unchanged.
        /// </summary>
        private string RemoveUrlQueryString(string imageUrl)
        {
            if (!string.IsNullOrWhiteSpace(imageUrl))
            {
                // Searches for the last '?' rather than the first, so a '?' earlier in the path
                // would be kept.
                int length = imageUrl.LastIndexOf('?');
                if (length != -1)
                    return imageUrl.Substring(0, imageUrl.LastIndexOf('?'));
            }
            return imageUrl;
        }
        /// <summary>
        /// 获取单个产品的SKU价格项配置列表
        /// </summary>
        /// <param name="productId">产品Id</param>
        [AutoLogin()]
        [RetryIfError()]
        public AliProductSkuOption[] GetProductSkuOptions(long productId)
        {
            // Reads the same product reply as GetProduct but flattens it into one
            // AliProductSkuOption per SKU, each carrying the subject, category, an image, its
            // properties, price, code and stock.
            var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            sysPmt["productId"] = productId.ToString();
            // Uses the same single-product endpoint as GetProduct and GetCagegoryByProductId.
            var uri = SmtApiHelper.GenApiUri("api.findAeProductById", sysPmt);
            try
            {
                var content = WebHelper.DownloadString(uri);
                JObject json = JsonConvert.DeserializeObject<JObject>(content);
                string subject = json["subject"].ToString();
                string imgUri;
                long categoryId = json.Value<long>("categoryId");
                string[] images = json["imageURLs"].ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // The fallback image is the first product image cut at its first '?'; with no
                // images it is an empty string.
                if (images.Length > 0)
                {
                    imgUri = images[0];
                    // Cuts at the first '?', whereas RemoveUrlQueryString cuts at the last.
                    int index = imgUri.IndexOf('?');
                    if (index != -1)
                        imgUri = imgUri.Substring(0, index);
                }
                else
                    imgUri = string.Empty;
                if (json["aeopAeProductSKUs"] != null)
                {
                    var skuArray = json["aeopAeProductSKUs"] as JArray;
                    AliProductSkuOption[] options = new AliProductSkuOption[skuArray.Count];
                    for (int i = 0; i < skuArray.Count; i++)
                    {
                        // A SKU without aeopSKUProperty gets an empty property array instead of
                        // failing.
                        var skusPropertyArray = skuArray[i]["aeopSKUProperty"] as JArray;
                        string img = null;
                        // Sized from the reply so that every property maps one to one.
                        AliProductSkuProperty[] properties = new AliProductSkuProperty[skusPropertyArray == null ? 0 : skusPropertyArray.Count];
                        for (int j = 0; j < properties.Length; j++)
                        {
                            long value = skusPropertyArray[j].Value<long>("propertyValueId");
                            long key = skusPropertyArray[j].Value<long>("skuPropertyId");
                            var pro = new AliProductSkuProperty(key, value);
                            var cromValue = skusPropertyArray[j].Value<string>("propertyValueDefinitionName");
                            if (!string.IsNullOrWhiteSpace(cromValue))
                                pro.CustomAttrValue = cromValue;
                            cromValue = skusPropertyArray[j].Value<string>("skuImage");
                            // The SKU image is the last non-blank skuImage among its properties,
                            // used as is without query stripping.
                            if (!string.IsNullOrWhiteSpace(cromValue))
                                img = cromValue;
                            properties[j] = pro;
                        }
                        double skuPrice = skuArray[i].Value<double>("skuPrice");
                        int stock = skuArray[i].Value<int>("ipmSkuStock");
                        var skuCode = skuArray[i].Value<string>("skuCode");
                        // Falls back to the product's first image when no property supplied one.
                        options[i] = new AliProductSkuOption(productId, subject, string.IsNullOrEmpty(img) ? imgUri : img
                            , categoryId, properties, skuPrice, skuCode, stock);
                    }
                    return options;
                }
                // A reply without a SKU array yields no options.
                return new AliProductSkuOption[0];
            }
            catch (UnauthorizedException)
            {
                throw;
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// 获取淘宝代销商品信息
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        public TDXInfo GetTDXProductInfo(long productId)
        {
            // Looks up consignment source data for one product through an endpoint that takes a
            // comma-separated ID list, and maps the first entry.
            string content = string.Empty;

            // The single ID is wrapped in an array so that the comma-join matches the list format
            // the endpoint takes.
            long[] productIds = new long[] { productId };
            var ids = string.Join(",", productIds.Select(s => s));
            var sysPmt = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);
            sysPmt.Add("productIds", ids);
            var uri = SmtApiHelper.GenApiUri("api.listTbProductByIds", sysPmt);
            try
            {
                content = WebHelper.DownloadString(uri);

                // This endpoint replies with a top-level array, not an object, so it is read as a
                // JArray.
                var json = JsonConvert.DeserializeObject(content) as JArray;
                // No match yields null.
                if (json.Count == 0)
                    return null;
                // Only the first entry is used, and every field read here must be present or
                // ToString throws.
                TDXInfo p = new TDXInfo()
                {
                    DetailUrl = json[0]["detailUrl"].ToString(),
                    PicUrl = json[0]["picUrl"].ToString(),
                    Supplier = new SupplierInfo()
                    {
                        ContactName = json[0]["nick"].ToString(),
                        Name = json[0]["shopTitle"].ToString()
                    },
                    TbNum = System.Convert.ToInt64(json[0]["tbNumIid"].ToString()),
                    Title = json[0]["title"].ToString()
                };
                return p;
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// 获取类目尺寸表信息(发布产品)
        /// </summary>
        /// <remarks>
        /// "尺码表模版暂不支持edit产品时传sizechartId"
        /// "如果类目支持尺码表,那么categoryId必传,
        /// 否则edit产品时会调用现有尺码表逻辑,如果用户没传该字段,
        /// 则edit时原有尺码表会被去掉"
        /// </remarks>
        [AutoLogin()]
        [RetryIfError()]
        public ProductSizeChart[] GetSizeChartInfoByCategoryId(long categoryId)
        {
            // Lists the size charts available for a category. It returns null, not an empty array,
            // when the accepted reply has none.
            var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);

            sysPmt["categoryId"] = categoryId.ToString();
            var uri = SmtApiHelper.GenApiUri("api.getSizeChartInfoByCategoryId", sysPmt);
            try
            {
                var content = WebHelper.DownloadString(uri);
                JObject json = JsonConvert.DeserializeObject<JObject>(content);
                // Rejected replies become an ApiException built from errorCode and its parsed
                // message.
                if (CommonData.IsSuccess(json))
                {
                    var jarr = json.Value<JArray>("sizechartDTOList");
                    // Each chart maps ID, default flag, model name and name.
                    if (jarr != null && jarr.Count > 0)
                    {
                        var sizcharts = new ProductSizeChart[jarr.Count];
                        for (int i = 0; i < jarr.Count; i++)
                        {
                            sizcharts[i] = new ProductSizeChart();
                            sizcharts[i].SizeChartId = jarr[i].Value<long>("sizechartId");
                            sizcharts[i].Default = jarr[i].Value<bool>("default");
                            sizcharts[i].ModelName = jarr[i].Value<string>("modelName");
                            sizcharts[i].Name = jarr[i].Value<string>("name");
                        }
                        return sizcharts;
                    }
                    // Callers must handle null here.
                    return null;
                }
                // 返回失败
                else
                {
                    // errorCode must be present in a rejected reply, or ToString throws.
                    var err = json["errorCode"].ToString();
                    string message = APIErrorHander.ParseException(err);
                    var ex = new ApiException(err, uri, message);
                    throw ex;
                }

            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }

        }
        /// <summary>
        /// 设置单个产品与尺码表的绑定关系(发布产品)
        /// </summary>
        [AutoLogin()]
        [RetryIfError()]
        public void SetSizeChart(long productId, long sizechartId)
        {
            // Binds a size chart to a product. It returns nothing on success and throws
            // ApiException with the parsed errorCode on rejection.
            var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);

            sysPmt["productId"] = productId.ToString();
            sysPmt["sizechartId"] = sizechartId.ToString();
            var uri = SmtApiHelper.GenApiUri("api.setSizeChart", sysPmt);
            try
            {
                var content = WebHelper.DownloadString(uri);
                JObject json = JsonConvert.DeserializeObject<JObject>(content);
                // An accepted reply simply returns.
                if (CommonData.IsSuccess(json))
                    return;
                else
                {
                    // Builds the same kind of ApiException as GetSizeChartInfoByCategoryId's
                    // rejection branch.
                    var err = json["errorCode"].ToString();
                    string message = APIErrorHander.ParseException(err);
                    var ex = new ApiException(err, uri, message);
                    throw ex;
                }
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        ///  获取单个商品的分类
        /// </summary>
        [AutoLogin()]
        [RetryIfError()]
        public long GetCagegoryByProductId(long productId)
        {
            // Fetches the full product only to read its categoryId.
            var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            sysPmt["productId"] = productId.ToString();
            var uri = SmtApiHelper.GenApiUri("api.findAeProductById", sysPmt);
            try
            {
                var content = WebHelper.DownloadString(uri);
                JObject json = JsonConvert.DeserializeObject<JObject>(content);
                // A missing categoryId converts to 0 rather than throwing.
                return json.Value<long>("categoryId");
            }
            catch (UnauthorizedException)
            {
                throw;
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException, uri);
            }
        }
        /// <summary>
        /// 编辑多个SKU商品的库存
        /// </summary>
        /// <param name="skuOptions">库存项数组</param>
        [AutoLogin()]
        public bool EditSKUStocks(long productId, AliProductSkuOption[] skuOptions)
        {
            // Sets target stock for several SKUs of one product in one request, and maps known
            // server error codes to fixed explanatory messages.
            if (skuOptions == null || skuOptions.Length == 0)
                throw new ArgumentNullException("skuOptions");
            // A null or empty array is rejected before any request.
            foreach (var skuOption in skuOptions)
            {
                // All options must belong to productId, since only that ID is sent.
                if (skuOption.ProductId != productId)
                    throw new ArgumentNullException("skuOptions", "skuOptions的产品Id必须与productId参数一致。");
            }

            var sysPrmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            sysPrmt["productId"] = productId.ToString();
            // Builds [{"skuProperties":[...],"ipmSkuStock":N}, ...] with numbers unquoted, unlike
            // the quoted values in the publish form.
            StringBuilder json = new StringBuilder();
            json.Append('[');
            bool isFirst = true;
            foreach (AliProductSkuOption skuOption in skuOptions)
            {
                if (isFirst)
                    isFirst = false;
                else
                    json.Append(",");
                json.Append("{\"skuProperties\":[");
                // An option without properties still gets an empty skuProperties array.
                if (skuOption.SkuPropertyList != null && skuOption.SkuPropertyList.Length > 0)
                {
                    bool isFirst2 = true;
                    foreach (var prop in skuOption.SkuPropertyList)
                    {
                        if (isFirst2)
                            isFirst2 = false;
                        else
                            json.Append(",");
                        // Format slot {0} receives AttrId and {1} AttrValueId. A property (200,
                        // 29) is written as {"propertyValueId": 29, "skuPropertyId": 200}.
                        json.AppendFormat("{{\"propertyValueId\": {1}, \"skuPropertyId\": {0}}}"
                            , prop.AttrId, prop.AttrValueId);
                    }
                }
                // The doubled braces emit a literal '}'. For TargetIpmSkuStock 8 this appends
                // "],\"ipmSkuStock\":8}".
                json.AppendFormat("],\"ipmSkuStock\":{0}}}", skuOption.TargetIpmSkuStock);
            }
            json.Append("]");
            sysPrmt["skuStocks"] = json.ToString();

            string url = "api.editSKUStocks";
            try
            {
                var content = WebHelper.UploadData(url, sysPrmt);
                JObject o = JsonConvert.DeserializeObject<JObject>(content);
                // A rejected reply becomes a plain Exception with the raw content, which the
                // ApiException handler below does not catch.
                if (CommonData.IsSuccess(o))
                {
                    return true;
                }
                else
                    throw new Exception("速卖通API异常，异常原因：" + content);
            }
            catch (UnauthorizedException)
            {
                throw;
            }
            catch (ApiException ex)
            {
                #region 异常代码判断
                // Each listed code is rethrown as a new ApiException with a fixed message and a
                // null inner exception, so the original exception is not attached.
                switch (ex.ErrorCode)
                {
                    case "13010996"://有错误代码
                        throw new ApiException(ex.ErrorCode, null, "参数错误。包含了以下几种情况：1）用户没有提供"
                            + "productId" + "参数。2）用户没有提供" + "skuStocks" + "参数（包含了"
                            + "skuStocks" + ":[]这种情况）。 3）获取不到账户信息，请检查当前用户的账户是否有效的。");
                    case "13024000"://有错误代码
                        throw new ApiException(ex.ErrorCode, null, "待修改的产品不存在，请检查这个要修改的商品是否属于当前用户，并且这个产品必须是上架或下架商品。");
                    case "13004000":
                        throw new ApiException(ex.ErrorCode, null, "待修改的产品不存在，请检查这个要修改的商品是否属于当前用户，并且这个产品必须是上架或下架商品。");
                    case "13004002"://有错误代码
                        throw new ApiException(ex.ErrorCode, null, "这个已经在审核中，不能修改。等审核过后再做修改。");
                    case "13001041":
                        throw new ApiException(ex.ErrorCode, null, "这个商品正在参加活动或审核不通过，不能修改，如果用户想修改这个商品，必须先上诉，等成功后才能修改。");
                    case "13002002"://有错误代码
                        throw new ApiException(ex.ErrorCode, null, "待修改的SKU不属于当前这个产品，请检查" + "skuStocks" + "参数中的SKU是否属于这个产品。");
                    case "13002001":
                        throw new ApiException(ex.ErrorCode, null, "请检查单个SKU的可售库存(" + "ipmSkuStock" + "参数)必须在0～999999之间。");
                    case "13004001":
                        throw new ApiException(ex.ErrorCode, null, "请确保这个商品的总库存必须在1～999999之间。");
                    // Unlisted codes keep their server message but are still rethrown as a new
                    // ApiException.
                    default:
                        throw new ApiException(ex.ErrorCode, null, ex.Message);
                }
                #endregion
            }
        }
        /// <summary>
        /// 编辑产品属性
        /// </summary>
        /// <param name="product">要编辑的内容</param>
        /// <param name="field">要编辑类型，有类目(属性及自定义)、关联关系以及SKU(关联关系、属性、自定义)</param>
        /// <returns></returns>
        [AutoLogin()]
        [RetryIfError()]
        public bool EditProductAttr(AliProduct product, Field field)
        {
            // Builds the edit form for the requested field and posts it; the two helpers below
            // must agree on field.SmtName.
            return editProductCidAttIdSku(GetProductAttr(product, field), field);
        }
        /// <summary>
        /// 修改类目及相关属性
        /// </summary>
        /// <param name="postData"></param>
        /// <returns></returns>
        /// <remarks>
        /// <para>属性名称有取消也可作为参数传入，以data[propId]=undefined方式传入，</para>
        /// <para>如果其他属性以undefined传入提交，则会提示属性名称不能为空错误。</para>
        /// <para>图片显示，可以di,但是不提交。这个显示做什么容错用。</para>
        /// <para>如果后续要修改搜索类目，记得把productImages移除</para>
        /// </remarks>
        private bool editProductCidAttIdSku(Dictionary<string, string> postData, Field field)
        {
            // Posts an edit form and returns true on acceptance. Otherwise it throws a plain
            // Exception with the raw reply, or an ApiException for described transport errors.
            string url;
            // A field named "categoryId" goes to the endpoint that also accepts category,
            // properties and SKUs; every other field goes to the attributes-only endpoint.
            if (field.SmtName == "categoryId")
                url = "api.editProductCidAttIdSku";
            else
                url = "api.editProductCategoryAttributes";
            try
            {
                string content = WebHelper.UploadData(url, postData);
                JObject json = JsonConvert.DeserializeObject(content) as JObject;
                if (CommonData.IsSuccess(json))
                    return true;
                // A parsed but rejected reply becomes a plain Exception that carries the raw
                // content.
                throw new Exception("未知异常，速卖通返回结果：" + content);
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException);
            }

        }

        /// <summary>
        /// Builds the form for EditProductAttr. SKUs are included only for a categoryId edit, and
        /// the property array key depends on the field.
        /// </summary>
        private Dictionary<string, string> GetProductAttr(AliProduct product, Field field)
        {
            var dic = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);
            // ProductId is nullable, so a product without an ID is sent with an empty productId
            // value.
            dic.Add("productId", product.ProductId.ToString());
            // SKU prices and categoryId are added only when both hold: there are SKU prices and
            // the edit targets categoryId.
            if (product.SkuPriceList != null && product.SkuPriceList.Count > 0 && field.SmtName == "categoryId")
            {
                dic.Add("categoryId", product.CategoryId.ToString());
                var skuPricesString = new StringBuilder();
                skuPricesString.Append("[");
                int flag = 0;
                foreach (var skuPrice in product.SkuPriceList)
                {
                    //less one props was null ，已去除ds
                    var ss = skuPrice.SkuPropertyList.Count(s => s == null);
                    // The same SKU JSON as GenPublishPostData: prices containing a null property
                    // are skipped and every value is quoted.
                    if (ss <= 0)
                    {
                        if (flag > 0)
                            skuPricesString.Append(",");
                        skuPricesString.Append("{");
                        flag++;
                        skuPricesString.Append("\"skuPrice\":\"").Append(skuPrice.SkuPrice).Append("\"");
                        if (!string.IsNullOrEmpty(skuPrice.SkuCode))
                        {
                            skuPricesString.Append(",");
                            skuPricesString.Append("\"skuCode\":\"").Append(skuPrice.SkuCode.JavaScriptStringEncode()).Append("\"");
                        }
                        skuPricesString.Append(",");
                        skuPricesString.Append("\"ipmSkuStock\":\"").Append(skuPrice.IpmSkuStock).Append("\"");
                        if (skuPrice.SkuPropertyList != null && skuPrice.SkuPropertyList.Count > 0)
                        {
                            skuPricesString.Append(",\"aeopSKUProperty\":[");
                            int flag2 = 0;
                            foreach (var skuProperty in skuPrice.SkuPropertyList)
                            {
                                if (flag2 > 0)
                                    skuPricesString.Append(",");
                                skuPricesString.Append("{");
                                flag2++;
                                skuPricesString.Append("\"skuPropertyId\":\"").Append(skuProperty.AttrId).Append("\"");
                                skuPricesString.Append(",");
                                skuPricesString.Append("\"propertyValueId\":\"").Append(skuProperty.AttrValueId).Append("\"");
                                if (!string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue))
                                {
                                    skuPricesString.Append(",");
                                    skuPricesString.Append("\"propertyValueDefinitionName\":\"").Append(skuProperty.CustomAttrValue.JavaScriptStringEncode()).Append("\"");
                                }
                                if (skuProperty.CustomImage != null)
                                {
                                    skuPricesString.Append(",");
                                    skuPricesString.Append("\"skuImage\":\"").Append(skuProperty.CustomImage.ImageUri).Append("\"");
                                }
                                skuPricesString.Append("}");
                            }
                            skuPricesString.Append("]");
                        }
                        skuPricesString.Append("}");
                    }
                }
                skuPricesString.Append("]");
                dic.Add("productSkus", skuPricesString.ToString());
            }

            // Unlike GenPublishPostData, value-4 entries are not skipped or merged here; every
            // property is written as it stands. With no properties at all, the key is omitted
            // rather than sent as "[]".
            if ((product.PropertyList != null && product.PropertyList.Count > 0) ||
               (product.CustomPropertyList != null && product.CustomPropertyList.Count > 0))
            {
                var sProperties = new StringBuilder();
                sProperties.Append("[");
                int flag = 0;
                if (product.PropertyList != null)
                {
                    // Each field is optional, and has_flag places the commas between the fields
                    // that are present.
                    foreach (var item in product.PropertyList)
                    {
                        if (flag > 0)
                            sProperties.Append(",");
                        sProperties.Append("{");
                        flag++;
                        bool has_flag = false;
                        if (item.AttrId > 0)
                        {
                            sProperties.Append("\"attrNameId\":\"").Append(item.AttrId).Append("\"");
                            has_flag = true;
                        }
                        if (item.AttrValueId != null && item.AttrValueId.Value > 0)
                        {
                            if (has_flag)
                                sProperties.Append(",");
                            sProperties.Append("\"attrValueId\":\"").Append(item.AttrValueId.Value).Append("\"");
                            has_flag = true;
                        }
                        if (!string.IsNullOrEmpty(item.AttrValue))
                        {
                            if (has_flag)
                                sProperties.Append(",");
                            sProperties.Append("\"attrValue\":\"").Append(item.AttrValue.JavaScriptStringEncode()).Append("\"");
                            has_flag = true;
                        }
                        sProperties.Append("}");
                    }
                }
                if (product.CustomPropertyList != null)
                {
                    foreach (var item in product.CustomPropertyList)
                    {
                        if (flag > 0)
                            sProperties.Append(",");
                        sProperties.Append("{");
                        flag++;
                        sProperties.Append("\"attrName\":\"").Append(item.Name.JavaScriptStringEncode()).Append("\"");
                        sProperties.Append(",");
                        sProperties.Append("\"attrValue\":\"").Append(item.Value.JavaScriptStringEncode()).Append("\"");
                        sProperties.Append("}");
                    }
                }
                sProperties.Append("]");
                // The key must match the endpoint chosen by editProductCidAttIdSku for the same
                // field.
                if (field.SmtName == "categoryId")
                    dic.Add("productProperties", sProperties.ToString());
                else
                    dic.Add("productCategoryAttributes", sProperties.ToString());
            }
            return dic;
        }

        [AutoLogin()]
        [RetryIfError()]
        public bool EditSizeChartId(long productID, long sizeCharID)
        {
            // Binds a size chart like SetSizeChart, but returns true and throws a plain Exception
            // with the raw reply on rejection.
            try
            {
                string content = string.Empty;

                var sysPmt = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);

                sysPmt.Add("productId", productID.ToString());
                sysPmt.Add("sizechartId", sizeCharID.ToString());

                // Uses the same endpoint as SetSizeChart.
                var uri = SmtApiHelper.GenApiUri("api.setSizeChart", sysPmt);
                content = WebHelper.DownloadString(uri);

                var json = JsonConvert.DeserializeObject<JObject>(content);
                // Rejection throws instead of returning false, so the method never returns false.
                if (CommonData.IsSuccess(json))
                    return true;
                else
                    throw new Exception("速卖通API异常，异常原因：" + content);
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException);
            }
        }

        /// <summary>
        /// 查询可能存在的违禁词信息
        /// </summary>
        /// <param name="categoryId">产品类目</param>
        /// <param name="title">产品标题</param>
        /// <param name="keywords">关键词数组</param>
        /// <param name="productProperties">产品属性数组</param>
        /// <param name="detail">产品详情</param>
        [AutoLogin()]
        public ProhibitedInfo[] FindAeProductProhibitedWords(long categoryId, string title, string[] keywords, string[] productProperties, string detail)
        {
            // Asks the server which words in a title, keywords, properties and detail are
            // prohibited. It returns the findings for all four kinds in one array, in the order
            // title, keyword, property, detail.
            string url = "api.findAeProductProhibitedWords";
            var data = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            data["categoryId"] = categoryId.ToString();
            data["title"] = title;
            // The arrays are sent as JSON text through SerializeHelper; null arrays are sent as
            // empty strings.
            data["keywords"] = keywords == null ? string.Empty : SerializeHelper.Serialize(keywords, SerializeType.Json);
            data["productProperties"] = productProperties == null ? string.Empty : SerializeHelper.Serialize(productProperties, SerializeType.Json);
            data["detail"] = detail;
            try
            {
                // Posted rather than sent as a GET, so long detail text stays in the form body.
                string content = WebHelper.UploadData(url, data);
                var json = JsonConvert.DeserializeObject(content) as JObject;
                List<ProhibitedInfo> list = new List<ProhibitedInfo>();
                // GetProhibitedInfos runs lazily inside AddRange, so an invalid type in the reply
                // throws from here, inside the try, as an ApiException rather than a
                // RequestWebException.
                list.AddRange(GetProhibitedInfos(ProhibitedKind.Title, json.Value<JArray>("titleProhibitedWords")));
                list.AddRange(GetProhibitedInfos(ProhibitedKind.Keyword, json.Value<JArray>("keywordsProhibitedWords")));
                list.AddRange(GetProhibitedInfos(ProhibitedKind.ProductProperty, json.Value<JArray>("productPropertiesProhibitedWords")));
                list.AddRange(GetProhibitedInfos(ProhibitedKind.ProductDetail, json.Value<JArray>("detailProhibitedWords")));
                return list.ToArray();
            }
            catch (RequestWebException ex)
            {
                if (string.IsNullOrEmpty(ex.Description))
                    throw;
                throw new ApiException(ex.Description, ex, APIErrorHander.ParseException);
            }
        }

        /// <summary>
        /// Yields one ProhibitedInfo per entry that has a non-blank primaryWord and at least one
        /// recognized type. Null or empty arrays yield nothing.
        /// </summary>
        private IEnumerable<ProhibitedInfo> GetProhibitedInfos(ProhibitedKind prohibitedKind, JArray jArray)
        {
            // A kind with no findings contributes no entries.
            if (jArray != null && jArray.Count > 0)
            {
                foreach (var json in jArray)
                {
                    string primaryWord = json.Value<string>("primaryWord");
                    ProhibitedType[] prohibitedTypes = GetProhibitedTypes(json.Value<JArray>("types"));
                    // An entry with a blank word, or whose types are all blank, is dropped
                    // silently.
                    if (!string.IsNullOrWhiteSpace(primaryWord)
                        && prohibitedTypes.Length > 0)
                    {
                        yield return new ProhibitedInfo(prohibitedKind, primaryWord, prohibitedTypes);
                    }
                }
            }
        }

        /// <summary>
        /// Parses type names case-insensitively after trimming and keeps each type once, in
        /// first-seen order. Blank names are ignored, and an unrecognized name throws ApiException,
        /// which aborts the whole prohibited-word lookup.
        /// </summary>
        private ProhibitedType[] GetProhibitedTypes(JArray jArray)
        {
            List<ProhibitedType> list = new List<ProhibitedType>();
            if (jArray != null && jArray.Count > 0)
            {
                foreach (var item in jArray)
                {
                    // Reads each element as a string value.
                    string s = item.Value<string>();
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        ProhibitedType result;
                        // With ignoreCase true, " title " and "TITLE" parse to the same member if
                        // one of that name exists.
                        if (Enum.TryParse(s.Trim(), true, out result))
                        {
                            // Duplicates are dropped, so ["A", "a"] yields one type.
                            if (!list.Contains(result))
                                list.Add(result);
                        }
                        else
                            throw new ApiException(string.Format("无效的违禁词的类型({0})", s));
                    }
                }
            }
            // Returns an empty array when there are no usable types; GetProhibitedInfos then skips
            // the entry.
            return list.ToArray();
        }

        #endregion
    }
}
