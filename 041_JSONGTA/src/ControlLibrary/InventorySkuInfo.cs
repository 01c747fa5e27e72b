/*
 * Plain data item for the link window's drop-down: an SKU with its id, image address and owning
 * product id.
 */
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 库存关联窗口的下拉项：一个可关联的主 SKU
    /// </summary>
    public class InventorySkuInfo
    {
        public long Id { get; set; }

        public string Sku { get; set; }

        public string ImageUrl { get; set; }

        public long ProductId { get; set; }
    }
}
