/*
 * Plain data holder with settable properties and no logic: a product's reference and sources,
 * paired with an inventory item's reference and sources, each possibly null until the caller fills
 * it.
 */
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 订单产品的自定义资料与货源（ProductCustomSource 窗口的数据）：
    /// 产品的云端资料与货源，以及按 SKU 编码找到的库存商品的资料与货源。
    /// </summary>
    public class ProductCustomViewModel
    {
        public AliOrderProduct OrderProduct { get; set; }

        public AliProductRefrence ProductRefrence { get; set; }

        public AliProductSource[] ProductSource { get; set; }

        public AliProductRefrence InventoryProductRefrence { get; set; }

        public AliProductSource[] InventoryProductSource { get; set; }
    }
}
