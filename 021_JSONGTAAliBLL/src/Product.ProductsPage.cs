/*
 * Backs the product management page: RetrieveProducts runs the online diagnosis again for each
 * selected item through retrieveProduct and adds the results into six counters, and RenewExpire
 * passes the product IDs to the product API.
 */
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 产品管理页面（017 ProductsManage）的检索与延长有效期
    /// </summary>
    public partial class Product
    {
        /// <summary>
        /// 重新诊断选中的线上产品（type 为检索的内容），返回各项诊断结果的计数：
        /// [运费, 未通过, 不提醒, 通过, 操作频繁, 商品识别]；未发布的产品不诊断
        /// </summary>
        public int[] RetrieveProducts(AliDiagnosisType type, AliProductItem[] items)
        {
            int freight = 0, noPassed = 0, noRemind = 0, passed = 0, frequent = 0, identify = 0;
            // A null items array counts as empty, and items without an online ProductId are
            // skipped, so unpublished products add nothing. For example, two published items that
            // are each diagnosed "passed" give [0,0,0,2,0,0].
            foreach (var item in (items ?? new AliProductItem[0]).Where(i => i.ProductId != null))
            {
                retrieveProduct(type, ref freight, ref noPassed, ref noRemind, ref passed, ref frequent, ref identify,
                    new AliProduct { ProductId = item.ProductId });
            }
            return new[] { freight, noPassed, noRemind, passed, frequent, identify };
        }

        /// <summary>
        /// 线上产品延长有效期，返回延长了的产品数
        /// </summary>
        public int RenewExpire(long[] productIds)
        {
            // Null or empty input returns 0 without calling the API.
            if (productIds == null || productIds.Length == 0)
                return 0;
            return _productAPI.RenewExpire(productIds);
        }
    }
}
