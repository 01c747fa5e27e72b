/*
 * Turns an SKU array into property name/value pairs and hands them to the collection's own
 * pair-based Compare. A null collection or a null array returns false without making that call.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 产品属性筛选条件与订单产品 SKU 的比较
    /// </summary>
    public static class OrderProductPropertyExtension
    {
        /// <summary>
        /// SKU 属性（属性名 PName、属性值 PValue）含有条件中的全部属性时返回 true。
        /// </summary>
        public static bool Compare(this OrderProductPropertyCollection collection, SkuEntity[] sku)
        {
            if (collection == null || sku == null)
                return false;
            // Null elements are skipped before pairing, so an array holding only nulls reaches
            // Compare as an empty sequence.
            return collection.Compare(sku.Where(s => s != null).Select(s => new KeyValuePair<string, string>(s.PName, s.PValue)));
        }
    }
}
