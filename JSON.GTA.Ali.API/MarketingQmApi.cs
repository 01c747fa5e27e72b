/*
 * Manages store promotions for one shop through the aliexpress.marketing.promotion methods:
 * listing promotions page by page, reading a promotion's products and SKU stock, creating
 * promotions, and saving or deleting products. Each instance is bound to the shop given to
 * Current, and every method calls CallAli with that shop. GetPromotionProducts builds
 * StorePromProduct and SkuInventoryInfo objects linked to their parents, and SavePromotionProducts
 * serialises the same shape back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.API
{
    /// <summary>
    /// 速卖通店铺营销活动接口
    /// </summary>
    public interface IMarketingAPI
    {
        /// <summary>
        /// 店铺某一类型的全部活动
        /// </summary>
        IList<MarketingPromotion> GetPromotions(PromotionType type);

        /// <summary>
        /// 活动中的商品（商品、各 SKU 的活动库存，以及商品是否已下架）
        /// </summary>
        PromotionProduct GetPromotionProducts(long promotionId);

        /// <summary>
        /// 新建活动，返回活动编号
        /// </summary>
        long CreatePromotion(string name, DateTime startTime, DateTime endTime, PromotionType type);

        /// <summary>
        /// 把商品（折扣、限购、各 SKU 活动库存）加入活动或改写其设置
        /// </summary>
        void SavePromotionProducts(long promotionId, PromotionProduct products);

        /// <summary>
        /// 从活动中删除商品
        /// </summary>
        void DeletePromotionProducts(long promotionId, long[] productIds);
    }

    public class MarketingQmApi : QmApiBase, IMarketingAPI
    {
        /// <summary>
        /// The shop used by every call, set once in the constructor.
        /// </summary>
        private readonly OnlineShop _shop;

        /// <summary>
        /// The constructor is private, so instances come only from Current.
        /// </summary>
        private MarketingQmApi(OnlineShop shop)
        {
            _shop = shop;
        }

        /// <summary>
        /// Returns a new instance on every call, not a shared one as LogisticsQmApi.Current does.
        /// </summary>
        public static IMarketingAPI Current(OnlineShop shop)
        {
            return new MarketingQmApi(shop);
        }

        public IList<MarketingPromotion> GetPromotions(PromotionType type)
        {
            var result = new List<MarketingPromotion>();
            // Requests pages of 50 starting at 1 until a stop condition below returns.
            for (int page = 1; ; page++)
            {
                JObject json = CallAli(_shop, "aliexpress.marketing.promotion.list", Params("promotion_type", (int)type, "current_page", page, "page_size", 50));
                var items = Items(json, "promotions").ToList();
                // Status is cast straight from the integer, and MarketingType is the requested
                // type rather than a response field. Missing start or end times become
                // default(DateTime).
                result.AddRange(items.Select(p => new MarketingPromotion
                {
                    PromotionId = Long(p, "promotion_id"),
                    PromotionName = Str(p, "promotion_name"),
                    MarketingType = type,
                    Status = (PromotionStatus)Int(p, "status"),
                    StartTime = Time(p, "start_time") ?? default(DateTime),
                    EndTime = Time(p, "end_time") ?? default(DateTime),
                    ProductCount = Int(p, "product_count"),
                }));
                // total_count is reread on every page. For example, a total_count of 120 gives
                // pages of 50, 50 and 20 and stops after page 3; an empty page stops the loop even
                // when total_count has not been reached.
                if (items.Count == 0 || result.Count >= Int(json, "total_count"))
                    return result;
            }
        }

        public PromotionProduct GetPromotionProducts(long promotionId)
        {
            JObject json = CallAli(_shop, "aliexpress.marketing.promotion.products", Params("promotion_id", promotionId));
            // The fan discount flag and the club discount rate are read at the promotion level,
            // not per product.
            var promotion = new PromotionProduct
            {
                PromotionId = promotionId,
                ExistStoreFansDiscount = Bool(json, "store_fans_discount"),
                StoreClubDiscountRate = Int(json, "store_club_discount_rate"),
                ProductObjects = new System.Collections.ObjectModel.ObservableCollection<StorePromProduct>(),
            };
            foreach (var p in Items(json, "products"))
            {
                // Each product references its parent promotion through the constructor. IsOffline
                // is true unless product_status_type equals onSelling, ignoring case.
                var product = new StorePromProduct(promotion)
                {
                    ProductId = Long(p, "product_id"),
                    Title = Str(p, "subject"),
                    ImageUrl = Str(p, "image_url"),
                    PcDiscount = Int(p, "discount"),
                    MobileDiscount = Int(p, "mobile_discount"),
                    BuyMaxNum = Int(p, "buy_max_num"),
                    IsOffline = !string.Equals(Str(p, "product_status_type"), "onSelling", StringComparison.OrdinalIgnoreCase),
                };
                // Each SKU is built with its product and sku_id. Quantity is the promotion stock,
                // while HasSell shows whether the general stock is above zero, so a stock of 0
                // gives false.
                product.SkuInventoryList = Items(p, "skus").Select(s => new SkuInventoryInfo(product, Str(s, "sku_id"))
                {
                    SKU = Str(s, "sku_code"),
                    Price = Dbl(s, "sku_price"),
                    Quantity = Int(s, "promotion_stock"),
                    SkuAttr = Str(s, "sku_attr"),
                    HasSell = Int(s, "stock") > 0,
                }).ToList();
                promotion.ProductObjects.Add(product);
            }
            return promotion;
        }

        public long CreatePromotion(string name, DateTime startTime, DateTime endTime, PromotionType type)
        {
            // The new promotion's id is read from promotion_id in the response.
            JObject json = CallAli(_shop, "aliexpress.marketing.promotion.create", Params("promotion_name", name, "promotion_type", (int)type, "start_time", startTime, "end_time", endTime));
            return Long(json, "promotion_id");
        }

        public void SavePromotionProducts(long promotionId, PromotionProduct products)
        {
            // Null ProductObjects sends an empty list, and a product with null SkuInventoryList
            // sends an empty skus array. Each sku_id is taken from the SkuInventoryInfo's
            // ProductId property.
            var list = new JArray((products.ProductObjects ?? Enumerable.Empty<StorePromProduct>()).Select(p => new JObject
            {
                { "product_id", p.ProductId },
                { "discount", p.PcDiscount },
                { "mobile_discount", p.MobileDiscount },
                { "buy_max_num", p.BuyMaxNum },
                { "skus", new JArray((p.SkuInventoryList ?? new List<SkuInventoryInfo>()).Select(s => new JObject { { "sku_id", s.ProductId }, { "sku_attr", s.SkuAttr }, { "promotion_stock", s.Quantity } })) },
            }));
            // The promotion-level fan discount flag and club rate are sent along with the
            // products; the response is not read.
            CallAli(_shop, "aliexpress.marketing.promotion.products.save", Params("promotion_id", promotionId,
                "store_fans_discount", products.ExistStoreFansDiscount, "store_club_discount_rate", products.StoreClubDiscountRate, "products", list));
        }

        public void DeletePromotionProducts(long promotionId, long[] productIds)
        {
            // productIds is passed as given, and nothing is returned.
            CallAli(_shop, "aliexpress.marketing.promotion.products.delete", Params("promotion_id", promotionId, "product_ids", productIds));
        }
    }
}
