/*
 * Drives the batch SKU stock editor. GetSkuStockOptions reads detailed local products that have an
 * online ID, filters them by explicit IDs or by a stock template, and flattens them into one
 * option per SKU. ApplySkuStocks fills target stocks from an imported code-to-stock map.
 * SubmitSkuStocks sends the changed options to the product API one product at a time, then writes
 * the new stocks back into the local product store through SaveSkuStocks, which uses IsSameSku to
 * find each SKU.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 批量修改 SKU 库存（017 BatchSkuStock，产品页和订单页都打开它）：本店线上产品的 SKU 库存项、
    /// 按 SKU 编码导入的库存、提交修改
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// 本店已发布产品的 SKU 库存项（每个 SKU 一项，无 SKU 的产品一项）。productIds 不为空时只取这些产品；
        /// 否则按库存模板筛选（状态 unknown 为不限状态；分组、标题、产品 ID 为空时不限），模板也为空时取全部
        /// </summary>
        public AliProductSkuOption[] GetSkuStockOptions(long[] productIds, Templat templat)
        {
            // false is the isSummary flag, so full products with their SKU price lists are read;
            // products without an online ID can't be edited online and are dropped.
            IEnumerable<AliProduct> products = _productDAL.GetProductList(false).Where(p => p.ProductId.HasValue);
            // Explicit IDs take precedence: when they are given, the template is ignored entirely.
            if (productIds != null && productIds.Length > 0)
            {
                products = products.Where(p => productIds.Contains(p.ProductId.Value));
            }
            else if (templat != null)
            {
                products = products.Where(p => IsTemplatProduct(p, templat));
            }
            return products.SelectMany(ToSkuOptions).ToArray();
        }

        /// <summary>
        /// Every set condition must hold, and unset conditions pass. For example, a template with
        /// state unknown, no groups, title "dress" and no IDs keeps any product whose subject
        /// contains "Dress" in any case.
        /// </summary>
        private static bool IsTemplatProduct(AliProduct product, Templat templat)
        {
            if (templat.State != ProductOnlineState.unknown && product.OnlineState != templat.State)
                return false;
            if (templat.GroupIds != null && templat.GroupIds.Count > 0 && (product.GroupIds == null || !product.GroupIds.Any(g => templat.GroupIds.Contains(g))))
                return false;
            if (!string.IsNullOrWhiteSpace(templat.Title) && (product.Subject == null || product.Subject.IndexOf(templat.Title.Trim(), StringComparison.OrdinalIgnoreCase) < 0))
                return false;
            if (!string.IsNullOrWhiteSpace(templat.ProductIds))
            {
                // The ID list may use ASCII or full-width commas, semicolons, spaces or line
                // breaks. "123，456 789" gives ["123","456","789"], and each entry must equal the
                // product ID text exactly.
                var ids = templat.ProductIds.Split(new[] { ',', '，', ';', ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (!ids.Contains(product.ProductId.Value.ToString()))
                    return false;
            }
            return true;
        }

        private static IEnumerable<AliProductSkuOption> ToSkuOptions(AliProduct product)
        {
            if (product.SkuPriceList != null && product.SkuPriceList.Any())
            {
                foreach (var skuPrice in product.SkuPriceList)
                {
                    // The first SKU property with a non-blank custom image supplies the option's
                    // image; without one, the product's main image is used.
                    var image = skuPrice.SkuPropertyList?.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s.CustomImage?.ImageUri))?.CustomImage?.ImageUri;
                    yield return new AliProductSkuOption(product.ProductId.Value, product.Subject, string.IsNullOrWhiteSpace(image) ? product.Image : image, product.CategoryId,
                        skuPrice.SkuPropertyList?.ToArray(), skuPrice.SkuPrice, skuPrice.SkuDiscountPrice, skuPrice.SkuCode, (int)skuPrice.IpmSkuStock);
                }
            }
            else
            {
                // A product with no SKU list yields a single option with no properties, using the
                // product-level price, discount price, code and stock.
                yield return new AliProductSkuOption(product.ProductId.Value, product.Subject, product.Image, product.CategoryId,
                    null, product.ProductPrice, product.DiscountPrice, product.SkuCode, (int)product.IpmSkuStock);
            }
        }

        /// <summary>
        /// 按 SKU 编码（不分大小写）给库存项填入导入的库存：isAdd 时加到原库存上，否则覆盖。返回填入的项数
        /// </summary>
        public static int ApplySkuStocks(IEnumerable<AliProductSkuOption> options, IDictionary<string, int> stocks, bool isAdd)
        {
            // Codes are trimmed and compared ignoring case. Blank codes are ignored, and when two
            // keys become equal after trimming, the later one wins.
            var byCode = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in stocks)
            {
                if (!string.IsNullOrWhiteSpace(pair.Key))
                    byCode[pair.Key.Trim()] = pair.Value;
            }
            int count = 0;
            foreach (var option in options)
            {
                int stock;
                // Options without a SKU code are never matched, so they keep their current target
                // stock.
                if (!string.IsNullOrWhiteSpace(option.SkuCode) && byCode.TryGetValue(option.SkuCode.Trim(), out stock))
                {
                    // With a source stock of 10 and an imported 5, isAdd gives 15; otherwise the
                    // result is 5.
                    option.TargetIpmSkuStock = isAdd ? option.SourceIpmSkuStock + stock : stock;
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// 提交改过的库存：每个产品一次提交；成功的项记为成功并写回本地商品库，失败的项记下原因。返回成功的产品数
        /// </summary>
        public int SubmitSkuStocks(IEnumerable<AliProductSkuOption> options)
        {
            int succeeded = 0;
            // Only changed options are sent, grouped so that each product gets one API call. The
            // groups are materialized first, and the count returned is of products, not of SKUs.
            foreach (var group in options.Where(o => o.IsChanged).GroupBy(o => o.ProductId).ToArray())
            {
                var items = group.ToArray();
                try
                {
                    // On success the options are marked succeeded and the local copy is updated. A
                    // false result or an exception only sets the message on each of that product's
                    // options, and the loop moves on to the next product.
                    if (_productAPI.EditSKUStocks(group.Key, items))
                    {
                        foreach (var item in items)
                            item.SetSucceed();
                        SaveSkuStocks(group.Key, items);
                        succeeded++;
                    }
                    else
                    {
                        foreach (var item in items)
                            item.Message = "修改失败";
                    }
                }
                catch (Exception ex)
                {
                    foreach (var item in items)
                        item.Message = ex.Message;
                }
            }
            return succeeded;
        }

        private void SaveSkuStocks(long productId, AliProductSkuOption[] items)
        {
            // If the local store has no product with this online ID, nothing is written back.
            var product = GetProductByOnlineIDForDAL(productId, false);
            if (product == null)
                return;
            foreach (var item in items)
            {
                // A SKU that matches is given its new stock. A product with no SKU list takes the
                // stock at product level. An option that matches no SKU in a product that does
                // have SKUs is skipped. The product is saved once, after all the items.
                var skuPrice = product.SkuPriceList?.FirstOrDefault(s => IsSameSku(s, item));
                if (skuPrice != null)
                    skuPrice.IpmSkuStock = item.TargetIpmSkuStock;
                else if (product.SkuPriceList == null || product.SkuPriceList.Count == 0)
                    product.IpmSkuStock = item.TargetIpmSkuStock;
            }
            _productDAL.Save(product);
        }

        /// <summary>
        /// 同一个 SKU：有 SKU 编码时按编码，否则按属性（属性 ID 与属性值 ID 都相同）
        /// </summary>
        private static bool IsSameSku(AliProductSkuPrice skuPrice, AliProductSkuOption option)
        {
            // The code comparison here is ordinal and case-sensitive, unlike the case-insensitive
            // lookup in ApplySkuStocks.
            if (!string.IsNullOrWhiteSpace(option.SkuCode))
                return skuPrice.SkuCode == option.SkuCode;
            var properties = option.SkuPropertyList ?? new AliProductSkuProperty[0];
            var own = skuPrice.SkuPropertyList ?? (IList<AliProductSkuProperty>)new AliProductSkuProperty[0];
            // Order doesn't matter, but the counts must match. For example, [(1,10),(2,20)] and
            // [(2,20),(1,10)] are the same SKU, while [(1,10)] and [(1,10),(2,20)] are not.
            return own.Count == properties.Length && own.All(p => properties.Any(o => o.AttrId == p.AttrId && o.AttrValueId == p.AttrValueId));
        }
    }
}
