// Part of the stand-in for the AliExpress open API gateway, which can't be had (see AliServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// The shop's promotions (shops.json "promotions": {promotion_id, promotion_name, promotion_type,
    /// start_time, end_time, paused, store_fans_discount, store_club_discount_rate, products: [{product_id,
    /// discount, mobile_discount, buy_max_num, skus: [{sku_id, sku_attr, promotion_stock}]}]}).
    /// A promotion's status follows its times (not started, ongoing, finished; paused when "paused");
    /// its products take subject, image and selling state from the shop's products, and each SKU's
    /// own stock from the product SKU whose properties match sku_attr.
    /// </summary>
    public sealed partial class AliServer
    {
        public partial class Shop
        {
            public readonly List<JObject> Promotions = new List<JObject>();
        }

        private void AddMarketingRoutes()
        {
            _routes["aliexpress.marketing.promotion.list"] = ListPromotions;
            _routes["aliexpress.marketing.promotion.products"] = PromotionProducts;
            _routes["aliexpress.marketing.promotion.create"] = CreatePromotion;
            _routes["aliexpress.marketing.promotion.products.save"] = SavePromotionProducts;
            _routes["aliexpress.marketing.promotion.products.delete"] = DeletePromotionProducts;
        }

        private static void LoadMarketingData(Shop shop, JToken data)
        {
            shop.Promotions.AddRange((data["promotions"] as JArray ?? new JArray()).OfType<JObject>());
        }

        private JObject ListPromotions(Shop shop, Dictionary<string, string> parameters)
        {
            long type = Long(parameters, "promotion_type");
            int page = Math.Max(1, (int)Long(parameters, "current_page"));
            int size = Math.Max(1, (int)(Long(parameters, "page_size") == 0 ? 20 : Long(parameters, "page_size")));
            var matched = shop.Promotions.Where(p => type == 0 || (long?)p["promotion_type"] == type).ToList();
            var list = matched.Skip((page - 1) * size).Take(size).Select(p => new JObject
            {
                { "promotion_id", p["promotion_id"] },
                { "promotion_name", p["promotion_name"] },
                { "promotion_type", p["promotion_type"] },
                { "start_time", p["start_time"] },
                { "end_time", p["end_time"] },
                { "status", PromotionStatus(p) },
                { "product_count", (p["products"] as JArray ?? new JArray()).Count },
            });
            return new JObject { { "promotions", new JArray(list) }, { "total_count", matched.Count } };
        }

        private static int PromotionStatus(JObject promotion)
        {
            if ((bool?)promotion["paused"] == true)
                return 3;
            DateTime now = DateTime.Now;
            if (now < ApiTime(promotion["start_time"]))
                return 1;
            return now > ApiTime(promotion["end_time"]) ? 4 : 2;
        }

        private JObject FindPromotion(Shop shop, Dictionary<string, string> parameters)
        {
            long id = Long(parameters, "promotion_id");
            JObject promotion = Find(shop.Promotions, "promotion_id", id);
            if (promotion == null)
                throw new ApiError("isv.promotion-not-found", "promotion " + id + " not found");
            return promotion;
        }

        private JObject PromotionProducts(Shop shop, Dictionary<string, string> parameters)
        {
            JObject promotion = FindPromotion(shop, parameters);
            var list = (promotion["products"] as JArray ?? new JArray()).OfType<JObject>().Select(item =>
            {
                JObject product = Find(shop.Products, "productId", (long?)item["product_id"] ?? 0);
                var skus = (item["skus"] as JArray ?? new JArray()).OfType<JObject>().Select(s => new JObject
                {
                    { "sku_id", s["sku_id"] },
                    { "sku_attr", s["sku_attr"] },
                    { "promotion_stock", s["promotion_stock"] },
                    { "stock", OwnStock(product, (string)s["sku_attr"]) },
                });
                return new JObject
                {
                    { "product_id", item["product_id"] },
                    { "subject", product == null ? null : product["subject"] },
                    { "image_url", product == null ? null : product["imageURLs"] },
                    { "product_status_type", product == null ? "offline" : (string)product["productStatusType"] ?? "onSelling" },
                    { "discount", item["discount"] },
                    { "mobile_discount", item["mobile_discount"] },
                    { "buy_max_num", item["buy_max_num"] },
                    { "skus", new JArray(skus) },
                };
            });
            return new JObject
            {
                { "store_fans_discount", promotion["store_fans_discount"] ?? false },
                { "store_club_discount_rate", promotion["store_club_discount_rate"] ?? 0 },
                { "products", new JArray(list) },
            };
        }

        private static long OwnStock(JObject product, string skuAttr)
        {
            if (product == null)
                return 0;
            foreach (var sku in (product["aeopAeProductSKUs"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string key = string.Join(";", (sku["aeopSKUProperty"] as JArray ?? new JArray()).Select(a => a["skuPropertyId"] + ":" + a["propertyValueId"]));
                if (key == (skuAttr ?? string.Empty))
                    return (long?)sku["ipmSkuStock"] ?? 0;
            }
            return 0;
        }

        private JObject CreatePromotion(Shop shop, Dictionary<string, string> parameters)
        {
            string name = Get(parameters, "promotion_name");
            DateTime? start = Date(parameters, "start_time"), end = Date(parameters, "end_time");
            if (string.IsNullOrEmpty(name))
                throw new ApiError("isv.missing-parameter:promotion_name", "promotion_name is required");
            if (start == null || end == null || end <= start)
                throw new ApiError("isv.invalid-parameter:end_time", "end_time must be after start_time");
            long id = ++_nextId;
            shop.Promotions.Add(new JObject
            {
                { "promotion_id", id },
                { "promotion_name", name },
                { "promotion_type", Long(parameters, "promotion_type") },
                { "start_time", ApiTime(start.Value) },
                { "end_time", ApiTime(end.Value) },
                { "products", new JArray() },
            });
            return new JObject { { "promotion_id", id } };
        }

        /// <summary>
        /// Adds the products given (or replaces the settings of those already in the promotion).
        /// </summary>
        private JObject SavePromotionProducts(Shop shop, Dictionary<string, string> parameters)
        {
            JObject promotion = FindPromotion(shop, parameters);
            var products = promotion["products"] as JArray ?? (JArray)(promotion["products"] = new JArray());
            foreach (JObject item in JArray.Parse(Get(parameters, "products") ?? "[]").OfType<JObject>())
            {
                long productId = (long?)item["product_id"] ?? 0;
                if (Find(shop.Products, "productId", productId) == null)
                    throw new ApiError("isv.product-not-found", "product " + productId + " not found");
                var old = products.OfType<JObject>().FirstOrDefault(p => (long?)p["product_id"] == productId);
                if (old != null)
                    old.Remove();
                products.Add(item);
            }
            if (parameters.ContainsKey("store_fans_discount"))
                promotion["store_fans_discount"] = Get(parameters, "store_fans_discount") == "true";
            if (parameters.ContainsKey("store_club_discount_rate"))
                promotion["store_club_discount_rate"] = Long(parameters, "store_club_discount_rate");
            return new JObject { { "success", true } };
        }

        private JObject DeletePromotionProducts(Shop shop, Dictionary<string, string> parameters)
        {
            JObject promotion = FindPromotion(shop, parameters);
            var ids = new HashSet<long>((Get(parameters, "product_ids") ?? string.Empty).Split(',').Where(t => t.Length > 0).Select(long.Parse));
            foreach (var item in (promotion["products"] as JArray ?? new JArray()).OfType<JObject>().Where(p => ids.Contains((long?)p["product_id"] ?? 0)).ToList())
                item.Remove();
            return new JObject { { "success", true } };
        }
    }
}
