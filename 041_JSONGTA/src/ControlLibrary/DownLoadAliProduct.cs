/*
 * Downloads a shop's products from the Ali platform through the ApiUtls client and turns each SKU
 * into its own local ProductInfo, with category declare names and SKU attribute names filled in;
 * it also pushes SKU stock back and fetches the logistics packages of an order. Every remote call
 * gets its client from CreateApiUtls, which logs the shop in when it is not authorized. Each
 * public entry point catches API errors and asks ShopAgainAuthorize whether the error code means
 * the authorization must be renewed; if so, it logs in again and repeats the whole call from the
 * start. DownloadProduct first loads the shop's product groups into the static ProductInfo.Groups
 * and then pages through the search results for each requested status, converting and naming each
 * row. Category names and category attributes are cached per instance in two dictionaries keyed by
 * category id, so one object fetches each category at most once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using System.Configuration;
using MS.Sdk;


namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 阿里产品下载
    /// </summary>
    public class DownLoadAliProduct : IDownLoadProduct
    {
        /// <summary>
        /// 下载进度消息
        /// </summary>
        public event EventHandler DownProductProgressMessage;

        /// <summary>
        /// Raises DownProductProgressMessage with the message text passed as the sender argument,
        /// not inside the EventArgs, so handlers must read the text from sender; DownloadProduct
        /// passes null for the EventArgs.
        /// </summary>
        protected virtual void OnProgressMessage(string message, EventArgs e)
        {
            // The null check skips raising the event when no handler is subscribed, which would
            // otherwise throw a NullReferenceException.
            if (DownProductProgressMessage != null)
            {
                DownProductProgressMessage(message, e);
            }
        }

        /// <summary>
        /// 创建API工具
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="retryCount"></param>
        /// <returns></returns>
        private static ApiUtls CreateApiUtls(OnlineShop currentShop, int retryCount = 3)
        {
            // 先不重新授权
            if (currentShop.Authrized)
            {
                // An optional Apihost app setting picks the endpoint; when the key is missing or
                // empty, the client is built with its own default host.
                var apihost = ConfigurationManager.AppSettings["Apihost"];
                if (!string.IsNullOrEmpty(apihost))
                    return new ApiUtls(currentShop.ShopIdentity, AppContext.AccountId, true,apihost);
                else
                    return new ApiUtls(currentShop.ShopIdentity, AppContext.AccountId, true);
            }
            // The shop is not authorized: log in and recurse with one retry less. With the default
            // of 3, Login is called at most three times; the call throws once retryCount reaches 0
            // or as soon as a Login fails.
            if (retryCount <= 0 || !AliShopBLL.Current.Login(currentShop))
            {
                throw new UnauthorizedException();
            }
            // The recursion returns only after Login has set Authrized, or it ends in the
            // exception above.
            return CreateApiUtls(currentShop, retryCount - 1);
        }

        /// <summary>
        /// 阿里用户授权过了
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="exErrorCode"></param>
        /// <returns></returns>
        public static bool ShopAgainAuthorize(OnlineShop currentShop, string exErrorCode)
        {
            // Only this one error code counts as an expired authorization; any other code returns
            // false so the caller rethrows the original exception.
            if (exErrorCode == "invalid-ShopIdentity-Over-Authrize")
            {
                // Clearing Authrized before Login makes the next CreateApiUtls call treat the shop
                // as needing authorization if this login does not complete it.
                currentShop.Authrized = false;
                if (!AliShopBLL.Current.Login(currentShop))
                {
                    // A failed re-login ends the retry chain with UnauthorizedException instead of
                    // repeating the API call.
                    throw new UnauthorizedException();
                }
                // Returning true tells the caller to run its whole operation again with a fresh
                // client.
                return true;
            }
            return false;
        }





        /// <summary>
        /// 本地产品下载
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="status"></param>
        /// <param name="work"></param>
        /// <returns></returns>
        public ProductInfo[] DownloadProduct(ShopInfo shop, ProductStatus[] status, BackgroundWorker work)
        {
            // 找到shop所对应的OnlineShop
            var currentShop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == shop.ShopId);
            // The try covers the whole download, so an expired authorization on any page discards
            // everything collected so far and restarts from the first status and first page.
            try
            {
                //下载类目集合，保存到全局变量for下下载产品详情
                GetProductGroups(currentShop);
                // All statuses share this list, so a product matching several requested statuses
                // is added once per status.
                var products = new List<ProductInfo>();
                // One client is created up front and reused for every page and status.
                var util = CreateApiUtls(currentShop);
                foreach (var state in status)
                {
                    // Pages hold 10 rows; pageNumber starts at 1 so the first request always runs
                    // and supplies the real page count.
                    int pageSize = 10;
                    for (int i = 1, pageNumber = 1; i <= pageNumber; i++)
                    {
                        // Cancellation is checked before each page; returning null drops all
                        // products gathered so far, and callers have to tell null apart from an
                        // empty array.
                        if (work.CancellationPending)
                        {
                            return null;
                        }
                        var queryDto = new SimpleProductQuery
                       {
                            PageIndex = i,
                            PageSize = pageSize,
                            ProductStatus = LocalStateConvertSdkState(state)
                        };

                        // Each page is requested separately; a status outside the four mapped ones
                        // searches all products.
                        var pager = util.ProductSearch(queryDto);
                        if (i == 1)
                        {
                            // Page count is computed from the first response only, rounding up:
                            // TotalCount 25 gives (25 + 9) / 10 = 3 pages, and TotalCount 0 gives
                            // 0, ending the loop after page 1.
                            pageNumber = (pager.TotalCount + pageSize - 1) / pageSize;
                        }

                        // A page with no rows adds nothing but is still reported as progress.
                        if (pager.Rows != null)
                        {
                            foreach (var item in pager.Rows)
                            {
                                // Each search row can give zero or more local products, one per
                                // SKU that has a code.
                                var pinfoList = ConverterSdkProduct(item);
                                // Fills declare names and attribute-based names, calling the API
                                // only for categories not yet in the instance caches.
                                var sonInfos = this.SetProductGroutNameAndSkuAttrName(pinfoList, currentShop);
                                products.AddRange(sonInfos);
                            }
                        }

                        // The progress text carries the current page and the page total for the
                        // status being downloaded.
                        string prefix = string.Format("正在下载产品第{0}页,共{1}页", i, pageNumber);
                        OnProgressMessage(prefix, null);
                    }
                }
                return products.ToArray();
            }
            catch (ApiException ex)
            {
                // On an expired authorization, the shop logs in again and the full download reruns
                // with the same arguments.
                if (ShopAgainAuthorize(currentShop, ex.ErrorCode))
                {
                    return DownloadProduct(shop, status, work);
                }
                throw;
            }
        }

        /// <summary>
        /// 本地状态转化为阿里状态
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private static ProductStatusEnum LocalStateConvertSdkState(ProductStatus state)
        {
            // Maps a local status filter to the SDK search status; any status without its own
            // case, including unknown values, searches all products.
            switch (state)
            {
                case ProductStatus.onSelling:
                    return ProductStatusEnum.Selling;
                case ProductStatus.offline:
                    return ProductStatusEnum.Offline;
                case ProductStatus.auditing:
                    return ProductStatusEnum.Audit;
                case ProductStatus.editingRequired:
                    return ProductStatusEnum.Alert;
                default:
                    // 不限状态
                    return ProductStatusEnum.AllPoduct;
            }
        }

        /// <summary>
        /// 将阿里SDK的产品状态,转化为本地的产品状态
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private static ProductStatus? SdkStateConverterLocalState(ProductStatusEnum status)
        {
            // Maps the SDK status back to a local status; Undefined, auditSucceed and AllPoduct
            // have no local status and give null, and any value not listed throws
            // ArgumentOutOfRangeException.
            switch (status)
            {
                case ProductStatusEnum.Undefined:
                    return null;
                case ProductStatusEnum.Selling:
                    return ProductStatus.onSelling;
                case ProductStatusEnum.Offline:
                    return ProductStatus.offline;
                case ProductStatusEnum.Audit:
                    return ProductStatus.auditing;
                case ProductStatusEnum.Alert:
                    return ProductStatus.editingRequired;
                case ProductStatusEnum.auditSucceed:
                    return null;
                case ProductStatusEnum.AllPoduct:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException("status", status, null);
            }
        }

        /// <summary>
        /// 将阿里SDK的产品信息,转化为本地的产品信息(每个SKU都转化为一个本地PRODUCT)
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private ProductInfo[] ConverterSdkProduct(MS.Sdk.ProductInfo info)
        {
            // Product-level values are read once here and copied into every SKU product built
            // below, so all SKUs of one product share id, name, category, lot number, weight and
            // owner.
            List<ProductInfo> pinfoList = new List<ProductInfo>();
            ProductInfo body = new ProductInfo();
            string id = null;
            // Declare names start empty and are replaced later from the category by
            // SetProductGroutNameAndSkuAttrName.
            string cnName = string.Empty;
            string enName = string.Empty;
            ProductStatus? productStatus;
            int? categoryId;
            string productName;
            string productImageUrl;
            int productLotNum;
            int productOwner;
            decimal? productWeight;
            List<long> groupIds;
            bool isOnSale = false;
            id = info.ProductId;
            // Only the onSelling status marks the products as on sale; a null status leaves OnSale
            // false.
            productStatus = SdkStateConverterLocalState(info.ProductStatusType);
            if (productStatus != null)
            {
                if (productStatus == ProductStatus.onSelling)
                {
                    isOnSale = true;
                }
            }
            categoryId = info.CategoryId.ToInt32(0);
            productName = info.Subject;
            // The first image URL becomes the default image with its query string removed, so the
            // product needs at least one image URL.
            productImageUrl = RemoveUrlQueryString(info.ImageUrls.ElementAt(0));
            productLotNum = info.LotNum;
            productOwner = info.OwnerMmemberId.ToInt32(0);
            productWeight = info.GrossWeight;
            groupIds = new List<long>();
            //保存类目ID
            if (info.GroupIDs != null && info.GroupIDs.Any())
            {
                // Group ids are copied into one list that every SKU product wraps in its own
                // SortReadOnlyCollection.
                groupIds.AddRange(info.GroupIDs);
            }
            else
            {
                //将类目为空的产品，默认分配一个0的类目进去
                groupIds.Add(0);
            }

            // When the product has no SKU list, no local product is produced at all.
            if (info.ProductSkus != null)
            {
                bool isMakeInfo = false;
                // A single SKU without properties is handled as a plain product; a single SKU that
                // has properties leaves isMakeInfo false and falls through to the per-SKU loop
                // below.
                if (info.ProductSkus.Count() == 1)
                {
                    var pInfo = new ProductInfo();
                    pInfo.GroupIds = new SortReadOnlyCollection<long>(groupIds);
                    ProductSkus temp = info.ProductSkus.ElementAt(0);
                    if (temp.SkuPropertys == null || !temp.SkuPropertys.Any())
                    {
                        //不为多属性时
                        pInfo.DeclaredValue = temp.SkuPrice.ToDecimal();
                        pInfo.Quantity = temp.IpmSkuStock;
                        // UnitCost and DeclaredValue both come from SkuPrice, converted by two
                        // different ToDecimal calls.
                        pInfo.UnitCost = temp.SkuPrice.ToDecimal(0.01M);
                        pInfo.Sku = temp.SkuCode;
                        // Setting isMakeInfo here, before the SKU code check, keeps the loop from
                        // running even when this SKU is dropped for having a blank code.
                        isMakeInfo = true;
                    }

                    // SKUs with a blank code are dropped, because the SKU code is what identifies
                    // the local product.
                    if (!string.IsNullOrWhiteSpace(pInfo.Sku))
                    {
                        pInfo.ProductStatus = productStatus;
                        pInfo.CategoryId = categoryId;
                        pInfo.Name = productName;
                        pInfo.LotNum = productLotNum;
                        pInfo.ImageUrl = productImageUrl;
                        pInfo.Weight = productWeight;
                        pInfo.MemberId = productOwner;
                        pInfo.ProudctID = id;
                        pInfo.CHDeclareName = cnName;
                        pInfo.ENDeclareName = enName;
                        pInfo.OnSale = isOnSale;
                        // The backup copies are taken here, before the category declare names are
                        // filled in, so at this point they hold the empty declare names.
                        SetBcakup(pInfo);
                        pinfoList.Add(pInfo);
                    }
                }
                // Builds one local product per SKU, each with its own attribute list, price, stock
                // and image.
                if (!isMakeInfo)
                {
                    for (int s = 0; s < info.ProductSkus.Count(); s++)
                    {
                        var pInfo = new ProductInfo();
                        //保存类目ID
                        pInfo.GroupIds = new SortReadOnlyCollection<long>(groupIds);
                        // Every SKU reaching this loop is read for properties; a multi-SKU product
                        // whose SKU has a null property list fails on the Count call.
                        var skuPropertys = info.ProductSkus.ElementAt(s).SkuPropertys;
                        string skuImgUrl = null;
                        var attrlist = new List<Attribute>();
                        // Each SKU property becomes an Attribute holding the attribute id, value
                        // id and the displayed value text; names are resolved later from the
                        // category attributes.
                        for (int m = 0; m < skuPropertys.Count(); m++)
                        {
                            var attributeValueId = skuPropertys.ElementAt(m).PropertyValueId.ToInt64(0);
                            var attributeId = skuPropertys.ElementAt(m).SkuPropertyId.ToInt64(0);
                            var attributeValue = skuPropertys.ElementAt(m).PropertyValueDisplayName;
                            var attr = new Attribute
                            {
                                Id = attributeId,
                                ValueId = attributeValueId,
                                CustuomAttrValue = attributeValue
                            };
                            attrlist.Add(attr);
                            // When several properties carry a SKU image, the last non-empty one
                            // wins.
                            if (!string.IsNullOrEmpty(skuPropertys.ElementAt(m).SkuImage))
                            {
                                skuImgUrl = skuPropertys.ElementAt(m).SkuImage;
                            }
                        }

                        // The code check comes after the attributes are built, so a SKU with a
                        // blank code still costs the attribute pass but is not added.
                        pInfo.Sku = info.ProductSkus.ElementAt(s).SkuCode;
                        if (!string.IsNullOrWhiteSpace(pInfo.Sku))
                        {
                            // The original product name is kept here because Name is later
                            // rewritten to include the attribute text.
                            pInfo.OriginalProductName = productName;
                            pInfo.Attributes = attrlist.ToArray();
                            pInfo.DeclaredValue = info.ProductSkus.ElementAt(s).SkuPrice.ToDecimal();
                            pInfo.Quantity = info.ProductSkus.ElementAt(s).IpmSkuStock;
                            pInfo.ProductStatus = productStatus;
                            pInfo.CategoryId = categoryId;
                            pInfo.Name = productName;
                            pInfo.LotNum = productLotNum;
                            // A SKU with its own image uses it as is; otherwise it falls back to
                            // the product's first image without its query string.
                            if (skuImgUrl == null)
                            {
                                pInfo.ImageUrl = productImageUrl;
                            }
                            else
                            {
                                pInfo.ImageUrl = skuImgUrl;
                            }
                            pInfo.Weight = productWeight;
                            pInfo.MemberId = productOwner;
                            pInfo.ProudctID = id;
                            pInfo.CHDeclareName = cnName;
                            pInfo.ENDeclareName = enName;
                            pInfo.OnSale = isOnSale;
                            pInfo.UnitCost = info.ProductSkus.ElementAt(s).SkuPrice.ToDecimal(0.01M);
                            SetBcakup(pInfo);
                            pinfoList.Add(pInfo);
                        }
                    }
                }
            }

            // The result can be empty when no SKU has a code or the SKU list is null.
            return pinfoList.ToArray();
        }


        /// <summary>
        /// 设置產品組 & 屬性名稱
        /// </summary>
        /// <param name="products"></param>
        /// <param name="shop"></param>
        /// <returns></returns>
        private ProductInfo[] SetProductGroutNameAndSkuAttrName(ProductInfo[] products,OnlineShop shop)
        {
            // Mutates each product in place and returns the same array; products without a
            // category id keep their empty declare names and unchanged names.
            foreach (ProductInfo item in products)
            {
                if (item.CategoryId.HasValue)
                {
                    //获取类目名称
                    string[] names;
                    // The category id is cast to long to match the cache key; a miss calls the API
                    // once and stores the result for later products of the same category.
                    if (!_aliProductCategoryName.TryGetValue((long)item.CategoryId, out names))
                    {
                        names = GetCategoryInfo(item.CategoryId.Value, shop);
                        _aliProductCategoryName[item.CategoryId.Value] = names;
                    }
                    // Index 0 and 1 of the cached array become the Chinese and English declare
                    // names.
                    item.CHDeclareName = names[0];
                    item.ENDeclareName = names[1];

                    //获取属性名称
                    if (item.Attributes?.Length > 0)
                    {
                       
                        // Builds a name of the form Name(Attr1:Value1   Attr2:Value2), with three
                        // spaces between pairs, replacing item.Name.
                        StringBuilder name = new StringBuilder();
                        name.Append(item.Name + "(");
                        AliProductAttribute2[] pAttrs;
                        // Category attributes are cached the same way as category names, keyed by
                        // category id.
                        if (!_aliProductAttributes.TryGetValue((long)item.CategoryId, out pAttrs))
                        {
                            pAttrs = GetCategoryAttribute(item.CategoryId.Value, shop);
                            _aliProductAttributes[item.CategoryId.Value] = pAttrs;
                        }
                        for (int m = 0; m < item.Attributes.Length; m++)
                        {
                            // Only attributes found in the category as SKU attributes are named;
                            // an attribute whose id is missing there is left out of the composed
                            // name.
                            var attributeInfo = pAttrs.FirstOrDefault(a => a.Id == item.Attributes[m].Id) as AliProductAttribute2ForSku;
                            if (attributeInfo != null)
                            {
                                item.Attributes[m].AttributeName = attributeInfo.DisplayName;
                                // The value name is looked up by value id; when no value matches,
                                // AttributeValue becomes null.
                                item.Attributes[m].AttributeValue = attributeInfo.Values.FirstOrDefault(v => v.Id == item.Attributes[m].ValueId)?.Names.NameCn;
                                // The separator is skipped only for index 0, so if the first
                                // attribute was not found, the first written pair still starts
                                // with the three spaces.
                                if (m != 0)
                                {
                                    name.Append("   ");
                                }
                                name.Append(item.Attributes[m].AttributeName);
                                name.Append(":");

                                // A custom display value from the SKU takes precedence over the
                                // category's Chinese value name.
                                if (string.IsNullOrWhiteSpace(item.Attributes[m].CustuomAttrValue))
                                {
                                    name.Append(item.Attributes[m].AttributeValue);
                                }
                                else
                                {
                                    name.Append(item.Attributes[m].CustuomAttrValue);
                                }
                            }
                        }
                        name.Append(")");
                        item.Name = name.ToString();
                    }
                }
            }
            return products;
        }

        /// <summary>
        /// 获取类目列表
        /// </summary>
        /// <param name="shop"></param>
        private void GetProductGroups(OnlineShop shop)
        {
            // The try lets an expired authorization trigger a re-login and one more call of this
            // method.
            try
            {
                // The group list is requested on every call, even when the groups were already
                // stored, because the check below comes after the request.
                var data = CreateApiUtls(shop).ProductGetProductGroupList();
                // 类目数据已经下载过了, 不再重复下载
                if (ProductInfo.Groups != null)
                {
                    return;
                }
                //将类目字典先存储到ProductInfo中
                if (data != null)
                {
                    var groups = new List<AliProductGroup>();
                    foreach (var gp in data)
                    {
                        var id = gp.Id.ToInt64();
                        var name = gp.Name;
                        // Top-level groups need a positive id and a non-empty name, and their
                        // names are trimmed; child groups are kept one level deep without that
                        // filtering or trimming.
                        if (id > 0 && !string.IsNullOrEmpty(name))
                        {
                            if (gp.ChildInfo != null && gp.ChildInfo.Any())
                            {
                                groups.Add(
                                    new AliProductGroup(id, name.Trim(),
                                        gp.ChildInfo.Select(s => new AliProductGroup(s.Id.ToInt64(), s.Name, null)).ToList()));
                            }
                            else
                            {
                                groups.Add(new AliProductGroup(id, name.Trim(), null));
                            }
                        }
                    }
                    // A null response leaves Groups null, so the next call tries again.
                    ProductInfo.Groups = groups;
                }
            }
            catch (ApiException exception)
            {
                if (ShopAgainAuthorize(shop, exception.ErrorCode))
                {
                    // After a successful re-login, the groups are fetched again and this call
                    // returns without rethrowing.
                    GetProductGroups(shop);
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// 记录下载时候的备份 来保存对产品状态的  下线，修改，上线等修改
        /// </summary>
        private void SetBcakup(ProductInfo product)
        {
            // Snapshots the editable fields so later edits can be compared with or reverted to the
            // downloaded values.
            product.ProductNameBackup = product.Name;
            product.ProductDeclareValueBackup = product.DeclaredValue;
            product.ProductUnitCostBackup = product.UnitCost;
            product.ProductWeightBackup = product.Weight;
            product.ProductQuantityBackup = product.Quantity;
            product.ProductDeclareCnBackup = product.CHDeclareName;
            product.ProductDeclareEnBackup = product.ENDeclareName;
        }

        /// <summary>
        /// Per-instance cache of category id to its two declare names, filled by
        /// SetProductGroutNameAndSkuAttrName and never cleared.
        /// </summary>
        private readonly Dictionary<long,string[]> _aliProductCategoryName = new Dictionary<long, string[]>();
        /// <summary>
        /// Per-instance cache of category id to its SKU attributes, filled lazily and kept for the
        /// life of the object.
        /// </summary>
        private readonly Dictionary<long, AliProductAttribute2[]> _aliProductAttributes = new Dictionary<long, AliProductAttribute2[]>();

        /// <summary>
        /// 阿里图片地址如 http://cbu01.alicdn.com/img/ibank/2013/710/118/996811017_1831911868.jpg?2001239243
        /// 需要去除后面的?串，才能访问
        /// </summary>
        /// <param name="imageUrl"></param>
        /// <returns></returns>
        internal string RemoveUrlQueryString(string imageUrl)
        {
            // Null or blank input is returned unchanged.
            if (!string.IsNullOrWhiteSpace(imageUrl))
            {
                // Cuts at the last '?', so a URL ending in file.jpg?123 becomes file.jpg; a URL
                // without '?' is returned as is.
                int p = imageUrl.LastIndexOf('?');
                if (p != -1)
                {
                    return imageUrl.Substring(0, p);
                }
            }
            return imageUrl;
        }

        /// <summary>
        /// 获取产品对象对象
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="shop"></param>
        /// <returns>0：中文名，1：英文名</returns>
        private string[] GetCategoryInfo(int categoryId, OnlineShop shop)
        {
            try
            {
                // Queries the single category by id as a one-element string array.
                List<CategoryInfo> result = CreateApiUtls(shop).ProductQueryCategory(new string[]
                {
                    categoryId.ToString()
                });
                if (result == null || !result.Any())
                {
                    // When nothing comes back, the method returns null instead of a names array.
                    return null;
                }

                // Only the first returned category is used.
                CategoryInfo categoryObj = result.ElementAt(0);

                // Both slots of the returned array are filled from CnName.
                return new List<string>
                {
                    categoryObj.CnName, categoryObj.CnName
                }.ToArray();
            }
            catch (ApiException exception)
            {
                if (ShopAgainAuthorize(shop, exception.ErrorCode))
                {
                    return GetCategoryInfo(categoryId, shop);
                }
                throw;
            }
        }

        /// <summary>
        /// 获取产品属性列表
        /// </summary>
        /// <param name="cateId"></param>
        /// <param name="shop"></param>
        /// <returns></returns>
        private AliProductAttribute2[] GetCategoryAttribute(long cateId, OnlineShop shop)
        {
            try
            {
                // The null argument is passed to ProductGetChildAttrInfos together with the
                // category id.
                CategoryInfo result = CreateApiUtls(shop).ProductGetChildAttrInfos(cateId.ToString(), null);
                // Defaults to an empty array, so a category without attribute info gives an empty
                // result, not null.
                AliProductAttribute2[] cateAttrList = new AliProductAttribute2[0];
                if (result?.AttrInfo != null)
                {
                    // AliProductAttributes keeps only the SKU attributes of the category.
                    cateAttrList = AliProductAttributes(result);
                }
                if (cateAttrList == null)
                {
                    return null;
                }
                return cateAttrList;
            }
            catch (ApiException exception)
            {
                // Retries the attribute lookup once the shop has logged in again; any other API
                // error propagates.
                if (ShopAgainAuthorize(shop, exception.ErrorCode))
                {
                    return GetCategoryAttribute(cateId, shop);
                }
                throw;
            }
        }

        /// <summary>
        /// 转换产品属性
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private AliProductAttribute2[] AliProductAttributes(CategoryInfo result)
        {
            List<AliProductAttribute2> cateAttrList = new List<AliProductAttribute2>();
            // Reads every attribute but adds only those marked IsSkuAttr, as
            // AliProductAttribute2ForSku with their SKU dimension, custom name, custom image and
            // style flags.
            for (int m = 0; m < result.AttrInfo.Count(); m++)
            {
                var cateAttr = result.AttrInfo.ElementAt(m);
                AliProductAttributeShowTypes cateAttributeShowType;
                // An AttrShowType that does not parse leaves the show type at the enum's default
                // value, without an error.
                Enum.TryParse(cateAttr.AttrShowType, out cateAttributeShowType);
                // IsVisible is passed as the search-criterion flag and IsKeyAttr as the must flag
                // of the attribute.
                bool cateAttrIsSearchCrit = cateAttr.IsVisible;
                bool cateAttrIsMust = cateAttr.IsKeyAttr;
                long cateAttrId = cateAttr.AttrId.ToInt64(0);
                // Value list is null when the attribute has no values.
                List<AliProductAttributeValue2> cateAttrValues = GetAttributeValueList(cateAttr.AttrValues);
                AliNames2 cateAttrNames = GetAttributeNames(cateAttr.AttrNameCn, cateAttr.AttrNameEn);
                string inputType = cateAttr.InputType;
                bool isRequired = cateAttr.IsRequired;
                if (cateAttr.IsSkuAttr)
                {
                    var skuDimension = cateAttr.SkuDimension;
                    var skuCustomName = cateAttr.IsCustomName;
                    var skuCustomImage = cateAttr.IsCustomImage;
                    var skuStyle = cateAttr.SkuStyle;
                    cateAttrList.Add(new AliProductAttribute2ForSku(cateAttrId, cateAttrNames, cateAttributeShowType,
                        inputType, cateAttrIsMust, isRequired, cateAttrIsSearchCrit, cateAttrValues,
                        skuDimension, skuCustomName, skuCustomImage, skuStyle));
                }
            }
            return cateAttrList.ToArray();
        }


        private List<AliProductAttributeValue2> GetAttributeValueList(IEnumerable<AttrValueInfo> valueInfos)
        {
            // Reuses the sequence when it is already an array, otherwise copies it once so the
            // loop below does not enumerate it again; null input stays null.
            var array = valueInfos as AttrValueInfo[] ?? valueInfos?.ToArray();
            if (array != null && array.Any())
            {
                var cateAttrValues = new List<AliProductAttributeValue2>();
                for (int t = 0; t < array.Count(); t++)
                {
                    // Each value keeps its numeric id and its Chinese and English names.
                    long attrValueId = array.ElementAt(t).AttrValueId.ToInt64(0);
                    AliNames2 attrValueNames = GetAttributeNames(array.ElementAt(t).AttrNameCn,
                        array.ElementAt(t).AttrNameEn);
                    cateAttrValues.Add(new AliProductAttributeValue2(attrValueId, attrValueNames));
                }
                return cateAttrValues;
            }
            // Null and empty value lists both give null, not an empty list.
            return null;
        }

        /// <summary>
        /// Wraps the two names in an AliNames2 keyed by "zh" and "en"; either name may be null.
        /// </summary>
        private AliNames2 GetAttributeNames(string cnName, string enName)
        {
            return new AliNames2(new Dictionary<string, string>
            {
                {"zh", cnName},
                {"en", enName}
            });
        }

        /// <summary>
        /// 本地产品上传
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="productId"></param>
        /// <param name="skuOptions"></param>
        /// <returns></returns>
        public bool UploadProduct(ShopInfo shop, string productId, ProductInfo[] skuOptions)
        {
            // 找到shop所对应的OnlineShop
            var currentShop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == shop.ShopId);
            // An empty or null SKU list is rejected before any API call.
            if (skuOptions == null || skuOptions.Length == 0)
            {
                throw new ArgumentNullException("skuOptions");
            }

            // Every SKU must belong to productId; a mismatch throws ArgumentNullException with an
            // explanatory message, again before any API call.
            foreach (var sku in skuOptions)
            {
                if (sku.ProudctID != productId)
                {
                    throw new ArgumentNullException("skuOptions", @"skuOptions的产品Id必须与productId参数一致。");
                }
            }
            try
            {
                // Sends only stock, SKU code and the attribute id and value id pairs; prices and
                // names are not part of this update.
                var list = new List<ProductSkus>();
                foreach (var productModel in skuOptions)
                {
                    list.Add(new ProductSkus
                    {
                        IpmSkuStock = productModel.Quantity,
                        SkuCode = productModel.Sku,
                        SkuPropertys = productModel.Attributes?.Select(s => new SkuPropertys
                        {
                            PropertyValueId = s.ValueId.ToString(),
                            SkuPropertyId = s.Id.ToString()
                        })
                    });
                }

                var skuEditdto = new EditProdcutSkuStocks
                {
                    ProductId = productId.ToString(),
                    ProductSkus = list
                };
                var result = CreateApiUtls(currentShop).ProductEditProdcutSkuStocks(skuEditdto);
                // A false result is turned into AliApiException carrying the API error code, so
                // the catch below can check it for an expired authorization.
                if (!result.Data)
                {
                    throw new AliApiException("ProductEditProdcutSkuStocks", result.ErrorCode, result.Remark,
                        result.ErrorMsg);
                }
                // Reaching this line means Data was true, so the method returns true or throws.
                return result.Data;
            }
            catch (AliApiException ex)
            {
                // Only AliApiException is caught here; on an expired authorization the whole
                // upload is sent again.
                if (ShopAgainAuthorize(currentShop, ex.ErrorCode))
                {
                    return UploadProduct(shop, productId, skuOptions);
                }
                throw;
            }
        }

        /// <summary>
        /// 物流包裹下载
        /// </summary>
        public LogisticsInfo[] QueryLogisticsOrderDetail(OnlineShop currentShop, long tradeOrderId)
        {
            try
            {
                // One client serves the query and is handed to the per-package mapping.
                ApiUtls client = CreateApiUtls(currentShop);
                var result = client.LogisticsQueryLogisticsOrderDetail(new QueryLogisticsDetail() { OrderNo = tradeOrderId.ToString() });
                // A null or empty result gives an empty array, not null.
                if (result != null && result.Any())
                {
                    var logList = new List<LogisticsInfo>();
                    foreach (var item in result)
                    {
                        var pack = this.getLogisticsInfoForQueryLogisticsOrderDetail(item, client);
                        // Packages whose status is cancel, or exactly equals the combined flag
                        // value built here, are left out of the result.
                        if (pack.Status != LogisticsInfoStatus.cancel && pack.Status != (LogisticsInfoStatus)(LogisticsInfoStatus.waitForScoreECAlready | LogisticsInfoStatus.waitForScoreECAlready
                            | LogisticsInfoStatus.abnormal))
                        {
                            logList.Add(pack);
                        }
                    }

                    return logList.ToArray();
                }
                return new LogisticsInfo[0];
            }
            catch (ApiException exception)
            {
                if (ShopAgainAuthorize(currentShop, exception.ErrorCode))
                {
                    // Reruns the query after a successful re-login; other API errors are rethrown.
                    return QueryLogisticsOrderDetail(currentShop, tradeOrderId);
                }
                throw;
            }
        }

        private LogisticsInfo getLogisticsInfoForQueryLogisticsOrderDetail(LogisticsDetail detail, ApiUtls apiUtls)
        {
            LogisticsInfoStatus status;
            // An unknown or missing status string maps to LogisticsInfoStatus.None instead of
            // throwing.
            if (!Enum.TryParse(detail.LogisticsStatus, out status))
                status = LogisticsInfoStatus.None;
            string russianType = detail.LogisticsType;//俄本物流类型
            string number = detail.LogisticsNum;//物流号
            // For this status with no tracking number, the status's display name is used as the
            // number so the field is not blank.
            if (status == LogisticsInfoStatus.RussiaLegOnpassageGoods &&
                string.IsNullOrWhiteSpace(number))
            {
                number = status.GetDisplayName();
            }
            long tradenid = detail.TradeOrderId.ToInt64(0);
            long logisticsId = detail.LogisticsOrderId.ToInt64(0);
            string outCode = detail.OutOrderCode;//外部订单号
            string providerCode = detail.ChannelCode;//快递公司编码

            #region 俄罗斯用不下面的参数
            // weight_kg is taken from the logistics fee amount and is null when the fee or its
            // amount is missing.
            double? weight_kg = detail.LogisticsFee?.Aamount == null ? (double?)null : (double)detail.LogisticsFee.Aamount;
            // The remaining values are fixed: weight 0, isGJ false and empty warehouse name and
            // code.
            long? weight = 0;
            bool isGJ = false;
            string warehouseName = string.Empty;
            string warehouseCode = string.Empty;
            #endregion

            // Argument order must match the LogisticsInfo constructor: logistics id, trade id,
            // status, type, number, out code, provider code, then the weight and warehouse values.
            return new LogisticsInfo(logisticsId, tradenid, status, russianType, number, outCode, providerCode, weight_kg, weight, isGJ, warehouseName, warehouseCode);
        }
    }
}
