using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 速卖通产品接口（一个店铺一个实例）
    /// </summary>
    public partial interface IProductAPI
    {
        /// <summary>
        /// 发布产品：没有产品编号时新发布（成功后产品得到编号），有编号时编辑线上产品。
        /// 网关拒绝时抛 AliApiException。
        /// </summary>
        bool PublishNew(AliProduct product, bool isMultilin);

        /// <summary>
        /// 线上产品的信息
        /// </summary>
        AliProduct GetProductInfo(long productId, bool isDetail);

        /// <summary>
        /// 线上产品（带详情）
        /// </summary>
        AliProduct GetProduct(long productId);

        /// <summary>
        /// 一页 DSR 纠纷率高的产品（pageIndex 从 1 起）；没有更多时为空表
        /// </summary>
        List<DRSProduct> Querydsrddisputeproductlist(int pageIndex, int pageSize);

        bool OnlineAeProducts(long[] productIds);

        /// <summary>
        /// 商品下架
        /// </summary>
        bool OfflineAeProducts(long[] productIds);

        IList<AliProductGroup> GetProductGroupList();

        bool AddProductChildGroup(string name, long parentId);

        /// <summary>
        /// 一页线上商品摘要（state 状态的商品，groupId 不为空时只取该分组的；pageIndex 从 1 起），totalPage 为总页数
        /// </summary>
        IList<AliProduct> FindProductList(ProductOnlineState state, long? groupId, int pageIndex, int pageSize, out int totalPage);
    }

    public partial class ProductQmApi : QmApiBase, IProductAPI
    {
        private static readonly Dictionary<long, ProductQmApi> _instances = new Dictionary<long, ProductQmApi>();

        private ProductQmApi(OnlineShop shop)
        {
            CurrentShop = shop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public static IProductAPI EnsureInstance(OnlineShop shop)
        {
            lock (_instances)
            {
                ProductQmApi instance;
                if (!_instances.TryGetValue(shop.ShopId, out instance) || instance.CurrentShop != shop)
                    _instances[shop.ShopId] = instance = new ProductQmApi(shop);
                return instance;
            }
        }

        public bool PublishNew(AliProduct product, bool isMultilin)
        {
            bool isEdit = product.ProductId.HasValue && product.ProductId.Value > 0;
            var skus = new JArray(product.SKUInfo.Select(s => new JObject
            {
                { "skuPrice", s.SkuPrice },
                { "skuDiscountPrice", s.SkuDiscountPrice },
                { "ipmSkuStock", s.IpmSkuStock },
                { "skuCode", s.SkuCode },
            }));
            // 没有 SKU 的产品以一口价与库存发一个 SKU
            if (skus.Count == 0 && product.ProductPrice > 0)
                skus.Add(new JObject { { "skuPrice", product.ProductPrice }, { "ipmSkuStock", product.IpmSkuStock }, { "skuCode", product.SkuCode } });
            Dictionary<string, string> parameters = Params(
                "productId", isEdit ? (object)product.ProductId.Value : null,
                "subject", product.Subject,
                "categoryId", product.CategoryId > 0 ? (object)product.CategoryId : null,
                "detail", product.Detail,
                "keyword", product.Keyword,
                "imageURLs", product.Images == null ? null : string.Join(";", product.Images.Where(i => i != null && !string.IsNullOrWhiteSpace(i.ImageUri)).Select(i => i.ImageUri)),
                "productUnit", product.UnitID > 0 ? (object)product.UnitID : null,
                "packageType", product.PackageType,
                "lotNum", product.LotNum,
                "deliveryTime", product.DeliveryTime > 0 ? (object)product.DeliveryTime : null,
                "wsValidNum", product.WsValidNum,
                "promiseTemplateId", product.PromiseTemplateID > 0 ? (object)product.PromiseTemplateID : null,
                "freightTemplateId", product.FreightTemplateId > 0 ? (object)product.FreightTemplateId : null,
                "grossWeight", product.GrossWeight > 0 ? (object)product.GrossWeight : null,
                "packageLength", product.PackageLength > 0 ? (object)product.PackageLength : null,
                "packageWidth", product.PackageWidth > 0 ? (object)product.PackageWidth : null,
                "packageHeight", product.PackageHeight > 0 ? (object)product.PackageHeight : null,
                "groupIds", product.GroupIds == null || product.GroupIds.Count == 0 ? null : product.GroupIds,
                "currencyCode", product.Currency,
                "aeopAeProductSKUs", skus);
            JObject json = CallAli(CurrentShop, isEdit ? "api.editAeProduct" : "api.postAeProduct", parameters);
            bool success = Bool(json, "success");
            if (success && !isEdit)
                product.ProductId = Long(json, "productId");
            return success;
        }

        public AliProduct GetProductInfo(long productId, bool isDetail)
        {
            JObject json = CallAli(CurrentShop, "api.findAeProductById", Params("productId", productId));
            var product = new AliProduct
            {
                ProductId = Long(json, "productId"),
                ShopId = CurrentShop.ShopId,
                Subject = Str(json, "subject"),
                CategoryId = Long(json, "categoryId"),
                Keyword = Str(json, "keyword"),
                UnitID = Int(json, "productUnit"),
                DeliveryTime = Int(json, "deliveryTime"),
                WsValidNum = Int(json, "wsValidNum"),
                PromiseTemplateID = Long(json, "promiseTemplateId"),
                FreightTemplateId = Long(json, "freightTemplateId"),
                GrossWeight = Dbl(json, "grossWeight"),
                PackageLength = Int(json, "packageLength"),
                PackageWidth = Int(json, "packageWidth"),
                PackageHeight = Int(json, "packageHeight"),
                Currency = Str(json, "currencyCode"),
                GmtCreate = Time(json, "gmtCreate"),
                GmtModified = Time(json, "gmtModified"),
            };
            if (isDetail)
                product.Detail = Str(json, "detail");
            string images = Str(json, "imageURLs");
            if (!string.IsNullOrWhiteSpace(images))
                product.Images = AliProductImage.Create(images.Split(';'));
            product.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(Items(json, "aeopAeProductSKUs").Select(s => new AliProductSkuPrice(new List<AliProductSkuProperty>())
            {
                SkuPrice = Dbl(s, "skuPrice"),
                SkuDiscountPrice = Dbl(s, "skuDiscountPrice"),
                IpmSkuStock = Long(s, "ipmSkuStock"),
                SkuCode = Str(s, "skuCode"),
            }).ToList());
            return product;
        }
    
        public AliProduct GetProduct(long productId)
        {
            return GetProductInfo(productId, true);
        }

        public List<DRSProduct> Querydsrddisputeproductlist(int pageIndex, int pageSize)
        {
            JObject json = CallAli(CurrentShop, "api.querydsrddisputeproductlist", Params("current_page", pageIndex, "page_size", pageSize));
            return Items(json, "product_list").Select(p => p.ToObject<DRSProduct>()).ToList();
        }
    
        /// <summary>
        /// 商品重新上架（编号以分号分隔）
        /// </summary>
        public bool OnlineAeProducts(long[] productIds)
        {
            JObject json = CallAli(CurrentShop, "api.onlineAeProduct", Params("productIds", string.Join(";", productIds)));
            return Bool(json, "success");
        }

        /// <summary>
        /// 商品下架（编号以分号分隔）
        /// </summary>
        public bool OfflineAeProducts(long[] productIds)
        {
            JObject json = CallAli(CurrentShop, "api.offlineAeProduct", Params("productIds", string.Join(";", productIds)));
            return Bool(json, "success");
        }

        /// <summary>
        /// 店铺的商品分组（一级分组带其子分组）
        /// </summary>
        public IList<AliProductGroup> GetProductGroupList()
        {
            JObject json = CallAli(CurrentShop, "api.getProductGroupList", Params());
            return Items(json, "target").Select(g => new AliProductGroup(Long(g, "groupId"), Str(g, "groupName"),
                Items(g, "childGroup").Select(c => new AliProductGroup(Long(c, "groupId"), Str(c, "groupName"), null)).ToList())).ToList();
        }

        /// <summary>
        /// 在分组 parentId 下建子分组（parentId 为 0 时建一级分组）
        /// </summary>
        public bool AddProductChildGroup(string name, long parentId)
        {
            JObject json = CallAli(CurrentShop, "api.createProductGroup", Params("name", name, "parentId", parentId));
            return Bool(json, "success");
        }


        public IList<AliProduct> FindProductList(ProductOnlineState state, long? groupId, int pageIndex, int pageSize, out int totalPage)
        {
            JObject json = CallAli(CurrentShop, "api.findProductInfoListQuery", Params("productStatusType", state.ToString(), "groupId", groupId,
                "currentPage", pageIndex, "pageSize", pageSize));
            totalPage = Int(json, "totalPage");
            var products = new List<AliProduct>();
            foreach (JToken item in (json["aeopAEProductDisplayDTOList"] as JArray) ?? new JArray())
            {
                var product = new AliProduct
                {
                    ProductId = Long(item, "productId"),
                    ShopId = CurrentShop.ShopId,
                    Subject = Str(item, "subject"),
                    MinPrice = Dbl(item, "productMinPrice"),
                    MaxPrice = Dbl(item, "productMaxPrice"),
                    GmtCreate = Time(item, "gmtCreate"),
                    GmtModified = Time(item, "gmtModified"),
                    OnlineState = state,
                };
                long itemGroupId = Long(item, "groupId");
                if (itemGroupId > 0)
                    product.GroupIds = new List<long> { itemGroupId };
                string images = Str(item, "imageURLs");
                if (!string.IsNullOrWhiteSpace(images))
                    product.Images = AliProductImage.Create(images.Split(';'));
                products.Add(product);
            }
            return products;
        }
    }
}
