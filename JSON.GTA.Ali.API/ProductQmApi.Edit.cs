/*
 * Adds to ProductQmApi the calls that read or change one aspect of an existing product: status,
 * size chart, groups, category attributes, SKU stock and price, per-language subject and detail,
 * single fields, videos and diagnosis, plus a prohibited-word check. Each method sends one request
 * through CallAli with CurrentShop and reads a success flag, a message or a list from the reply.
 * The stock and price edits share SkuOption to build their JSON. ProductTrafficApi stands apart:
 * it keeps its own shop and builds a new instance on every EnsureInstance call.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 产品的单项修改、审核状态、尺码表、分组、违禁词与视频（021 Product 的发布与按字段提交）
    /// </summary>
    public partial interface IProductAPI
    {
        OnlineShop CurrentShop { get; }

        /// <summary>
        /// 线上产品（isRefresh 时不取缓存：此接口总是取线上）
        /// </summary>
        AliProduct GetProductCKG(long productId, bool isRefresh);

        /// <summary>
        /// 产品的审核状态（如 auditing）
        /// </summary>
        string Findaeproductstatusbyid(long productId);

        ProductSizeChart[] GetSizeChartInfoByCategoryId(long categoryId);

        bool EditSizeChartId(long productId, long sizeChartId);

        /// <summary>
        /// 设置产品的分组，返回设置后的分组
        /// </summary>
        long[] SetProductGroupIds(long productId, IEnumerable<long> groupIds);

        ProhibitedInfo[] FindAeProductProhibitedWords(long categoryId, string subject, string[] productProperties, string detail);

        /// <summary>
        /// 修改产品的类目属性
        /// </summary>
        bool EditProductAttr(AliProduct product, Field field);

        bool EditSKUStocks(long productId, AliProductSkuOption[] options);

        bool EditSKUPrices(long productId, AliProductSkuOption option);

        /// <summary>
        /// 修改产品某语种的标题（subject）或详描（detail）
        /// </summary>
        void EditMultilingual(DeTailLocale detail, CommonModel subject, Locale locale, long? productId);

        /// <summary>
        /// 修改产品的单个字段（fieldName 为接口的字段名）
        /// </summary>
        bool EditSimpleProductFiled(long productId, string fieldName, string value);

        /// <summary>
        /// 以视频地址为产品上传视频；返回接口的提示（成功时为空）
        /// </summary>
        string UgcProductVideoUpload(string videoUrl, long? productId);

        /// <summary>
        /// 上传视频文件内容（key 为文件名）
        /// </summary>
        bool UgcProductVideoUpload(byte[] datas, string key);

        /// <summary>
        /// 产品诊断：产品未通过的各项（freight、noPassed、noRemind、passed、frequentOperation、productIdentify）
        /// </summary>
        string[] GetProductDiagnosis(long productId, AliDiagnosisType type);
    }

    public partial class ProductQmApi
    {
        public AliProduct GetProductCKG(long productId, bool isRefresh)
        {
            // Reads through GetProductInfo with the detail text included.
            return GetProductInfo(productId, true);
        }

        public string Findaeproductstatusbyid(long productId)
        {
            // Returns the reply's status text as is.
            return Str(CallAli(CurrentShop, "api.findAeProductStatusById", Params("productId", productId)), "status");
        }

        public ProductSizeChart[] GetSizeChartInfoByCategoryId(long categoryId)
        {
            JObject json = CallAli(CurrentShop, "api.getSizeChartInfoByCategoryId", Params("categoryId", categoryId));
            // Each size chart keeps its id, default flag, model name and name, in reply order.
            return Items(json, "sizeCharts").Select(s => new ProductSizeChart
            {
                SizeChartId = Long(s, "sizeChartId"),
                Default = Bool(s, "default"),
                ModelName = Str(s, "modelName"),
                Name = Str(s, "name"),
            }).ToArray();
        }

        public bool EditSizeChartId(long productId, long sizeChartId)
        {
            return Bool(CallAli(CurrentShop, "api.editProductSizeChart", Params("productId", productId, "sizeChartId", sizeChartId)), "success");
        }

        public long[] SetProductGroupIds(long productId, IEnumerable<long> groupIds)
        {
            // A null groupIds sends an empty array; the reply's groupIds are returned, not the
            // ones sent, each cast to long.
            JObject json = CallAli(CurrentShop, "api.setGroups", Params("productId", productId, "groupIds", (groupIds ?? Enumerable.Empty<long>()).ToArray()));
            return Items(json, "groupIds").Select(g => (long)g).ToArray();
        }

        public ProhibitedInfo[] FindAeProductProhibitedWords(long categoryId, string subject, string[] productProperties, string detail)
        {
            // Property texts go as a JSON array; a null array becomes a null parameter.
            JObject json = CallAli(CurrentShop, "api.findAeProductProhibitedWords", Params("categoryId", categoryId, "title", subject,
                "productProperties", productProperties == null ? null : new JArray(productProperties), "detail", detail));
            var result = new List<ProhibitedInfo>();
            // The four kinds are read in this fixed order, so title words come first and detail
            // words last in the result; each kind reads its own list from the reply.
            foreach (var kind in new[] { ProhibitedKind.Title, ProhibitedKind.Keywords, ProhibitedKind.ProductProperties, ProhibitedKind.Detail })
            {
                string name = kind == ProhibitedKind.Title ? "titleProhibitedWords" : kind == ProhibitedKind.Keywords ? "keywordsProhibitedWords"
                    : kind == ProhibitedKind.ProductProperties ? "productPropertiesProhibitedWords" : "detailProhibitedWords";
                result.AddRange(Items(json, name).Select(w => new ProhibitedInfo(kind, Str(w, "primaryWord"),
                    Items(w, "types").Select(ProhibitedTypeOf).ToArray())));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Parses a type name case-insensitively; Enum.TryParse also accepts numeric text. A name
        /// matching no ProhibitedType value becomes FORBIDEN_TYPE.
        /// </summary>
        private static ProhibitedType ProhibitedTypeOf(JToken type)
        {
            ProhibitedType value;
            return System.Enum.TryParse(type.ToString(), true, out value) ? value : ProhibitedType.FORBIDEN_TYPE;
        }

        public bool EditProductAttr(AliProduct product, Field field)
        {
            // Every property is serialized whole with JObject.FromObject; a null PropertyList
            // sends an empty array.
            var attributes = new JArray((product.PropertyList ?? Enumerable.Empty<AliProductProperty>()).Select(p => JObject.FromObject(p)));
            return Bool(CallAli(CurrentShop, "api.editProductCategoryAttributes", Params("productId", product.ProductId, "categoryId", product.CategoryId,
                "productCategoryAttributes", attributes)), "success");
        }

        /// <summary>
        /// Builds one SKU's JSON for both stock and price edits. The stock sent is
        /// TargetIpmSkuStock, and a null property list becomes an empty array, so aeopSKUProperty
        /// is always present.
        /// </summary>
        private static JObject SkuOption(AliProductSkuOption option)
        {
            return new JObject
            {
                { "skuCode", option.SkuCode },
                { "skuPrice", option.Price },
                { "skuDiscountPrice", option.SalePrice },
                { "ipmSkuStock", option.TargetIpmSkuStock },
                { "aeopSKUProperty", option.SkuPropertyList == null ? new JArray() : JArray.FromObject(option.SkuPropertyList) },
            };
        }

        public bool EditSKUStocks(long productId, AliProductSkuOption[] options)
        {
            // All SKUs go in one request; null options send an empty array.
            return Bool(CallAli(CurrentShop, "api.editMutilpleSkuStocks", Params("productId", productId,
                "skuStocks", new JArray((options ?? new AliProductSkuOption[0]).Select(SkuOption)))), "success");
        }

        public bool EditSKUPrices(long productId, AliProductSkuOption option)
        {
            return Bool(CallAli(CurrentShop, "api.editSingleSkuPrice", Params("productId", productId, "sku", SkuOption(option))), "success");
        }

        public void EditMultilingual(DeTailLocale detail, CommonModel subject, Locale locale, long? productId)
        {
            // The locale goes as its enum name and the detail as serialized JSON; a null subject
            // or detail becomes a null parameter. The reply is not read, so nothing comes back to
            // the caller.
            CallAli(CurrentShop, "api.editMultilanguageProduct", Params("productId", productId, "locale", locale.ToString(),
                "subject", subject == null ? null : subject.Value,
                "detail", detail == null ? null : JsonConvert.SerializeObject(detail)));
        }

        public bool EditSimpleProductFiled(long productId, string fieldName, string value)
        {
            return Bool(CallAli(CurrentShop, "api.editSimpleProductFiled", Params("productId", productId, "fiedName", fieldName, "fiedvalue", value)), "success");
        }

        public string UgcProductVideoUpload(string videoUrl, long? productId)
        {
            // Returns the reply's message text.
            return Str(CallAli(CurrentShop, "api.uploadProductVideo", Params("productId", productId, "videoUrl", videoUrl)), "message");
        }

        public string[] GetProductDiagnosis(long productId, AliDiagnosisType type)
        {
            // The diagnosis type goes as its enum name, and each result item comes back as its
            // JSON text.
            JObject json = CallAli(CurrentShop, "api.queryProductDiagnosis", Params("productId", productId, "diagnosisType", type.ToString()));
            return Items(json, "results").Select(r => r.ToString()).ToArray();
        }

        public bool UgcProductVideoUpload(byte[] datas, string key)
        {
            // The file bytes are sent Base64-encoded under the file name; null data sends an empty
            // string.
            return Bool(CallAli(CurrentShop, "api.uploadVideoFile", Params("fileName", key, "fileData", System.Convert.ToBase64String(datas ?? new byte[0]))), "success");
        }
    }

    /// <summary>
    /// 产品的每日流量与业务数据
    /// </summary>
    public class ProductTrafficApi : QmApiBase
    {
        private readonly OnlineShop _shop;

        private ProductTrafficApi(OnlineShop shop)
        {
            _shop = shop;
        }

        /// <summary>
        /// Returns a fresh instance on each call; unlike the other APIs here, there is no per-shop
        /// cache.
        /// </summary>
        public static ProductTrafficApi EnsureInstance(OnlineShop shop)
        {
            return new ProductTrafficApi(shop);
        }

        public AliProEverydayBusinessInfo[] GetTrafficByProductId(long productId)
        {
            JObject json = CallAli(_shop, "api.queryProductBusinessInfoById", Params("productId", productId));
            // Each list entry is deserialized into AliProEverydayBusinessInfo with ToObject.
            return Items(json, "list").Select(d => d.ToObject<AliProEverydayBusinessInfo>()).ToArray();
        }
    }
}
