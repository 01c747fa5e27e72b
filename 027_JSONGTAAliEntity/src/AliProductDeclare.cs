/*
 * Extends AliProductRefrence with five unvalidated string properties for inventory and customs
 * details, each null until set.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    public class AliProductDeclare : AliProductRefrence
    {
        public String InventoryRemark { get; set; }

        public String InventoryProperties { get; set; }

        public String InventoryName { get; set; }

        public String InventoryPositions { get; set; }

        public String CustomsCode { get; set; }
    }
}
