/*
 * Holds one Product table row for default print data, with declaration, inventory, memo and cost
 * columns added to ProductItem. The relation attribute links it to the Package table on
 * PackageCode under the name PackageAndProduct.
 */
using JSON.DataTableConverter;

namespace JSON.GTA.Ali.Print.Models
{
    [DataTable("Product")]
    [DataRelation("PackageAndProduct", "Package", "PackageCode", "PackageCode")]
    class DefaultProductItem : ProductItem
    {
        [DataColumn("TradeName", false)]
        public string TradeName { get; set; }
        [DataColumn("TradeNameCN", false)]
        public string TradeNameCN { get; set; }
        /// <summary>
        /// DeclarePrice, DeclareWeight and UnitCost are nullable, while DeclareNumber is a plain
        /// int that reads as 0 when unset.
        /// </summary>
        [DataColumn("DeclarePrice", false)]
        public double? DeclarePrice { get; set; }
        [DataColumn("DeclareWeight", false)]
        public double? DeclareWeight { get; set; }
        [DataColumn("DeclareNumber", false)]
        public int DeclareNumber { get; set; }
        [DataColumn("InventoryPositions", false)]
        public string InventoryPositions { get; set; }
        [DataColumn("InventoryName", false)]
        public string InventoryName { get; set; }
        [DataColumn("InventoryProperties", false)]
        public string InventoryProperties { get; set; }
        [DataColumn("InventoryRemark", false)]
        public string InventoryRemark { get; set; }
        [DataColumn("SellerOperator", false)]
        public string SellerOperator { get; set; }
        [DataColumn("TradeNameCNAndQuantity", false)]
        public string TradeNameCNAndQuantity { get; set; }
        [DataColumn("TradeNameAndQuantity", false)]
        public string TradeNameAndQuantity { get; set; }
        [DataColumn("Memo", false)]
        public string Memo { get; set; }
        [DataColumn("UnitCost", false)]
        public double? UnitCost { get; set; }
    }
}
