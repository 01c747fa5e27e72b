/*
 * Customs declaration data for one inventory product, plus an enum of OSS storage spaces. The
 * parameterless constructor leaves every property at its default so the values can be filled in
 * later. The full constructor sets all properties except Property and Remark. Battery,
 * CustomsCode, IsLiquid, IsPureBattery, Name and Positions have private setters, so after
 * construction only the declared names, value, weight, unit cost and remark can change.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 库存产品的报关资料（按商家编码缓存）
    /// </summary>
    public class InventoryDeclareProduct
    {
        /// <summary>
        /// 还没有报关资料的库存产品（017 ProductCustomInfoInventory 逐项填写）
        /// </summary>
        public InventoryDeclareProduct()
        {
        }

        /// <summary>
        /// The decimal values are nullable, so a missing declared value, weight or cost stays null
        /// rather than becoming zero.
        /// </summary>
        public InventoryDeclareProduct(string declaredNameCn, string declaredNameEn, decimal? declaredValue, decimal? weight, bool battery,
            string customsCode, bool isLiquid, bool isPureBattery, string name, string positions, decimal? unitCost)
        {
            DeclaredNameCn = declaredNameCn;
            DeclaredNameEn = declaredNameEn;
            DeclaredValue = declaredValue;
            Weight = weight;
            Battery = battery;
            CustomsCode = customsCode;
            IsLiquid = isLiquid;
            IsPureBattery = isPureBattery;
            Name = name;
            Positions = positions;
            UnitCost = unitCost;
        }

        public string DeclaredNameCn { get; set; }

        public string DeclaredNameEn { get; set; }

        public decimal? DeclaredValue { get; set; }

        public decimal? Weight { get; set; }

        /// <summary>
        /// 含电池
        /// </summary>
        public bool Battery { get; private set; }

        public string CustomsCode { get; private set; }

        /// <summary>
        /// 化妆品（非液体）
        /// </summary>
        public bool IsLiquid { get; private set; }

        public bool IsPureBattery { get; private set; }

        /// <summary>
        /// 库存名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 仓位
        /// </summary>
        public string Positions { get; private set; }

        public decimal? UnitCost { get; set; }

        /// <summary>
        /// 库存属性
        /// </summary>
        public string Property { get; private set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// 阿里云 OSS 的存储空间；显示名为空间名
    /// </summary>
    public enum OssBucketName
    {
        /// <summary>
        /// Members take 0 to 5 in declaration order. The space name is the Display Name, which
        /// differs from the member name, e.g. Image gives gta-image.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "gta-image")]
        Image,
        [System.ComponentModel.DataAnnotations.Display(Name = "gta-product")]
        Product,
        [System.ComponentModel.DataAnnotations.Display(Name = "gta-inventory")]
        Inventory,
        [System.ComponentModel.DataAnnotations.Display(Name = "gta-taskdesc")]
        TaskDesc,
        [System.ComponentModel.DataAnnotations.Display(Name = "aliexpressbusiness")]
        aliexpressbusiness,
        [System.ComponentModel.DataAnnotations.Display(Name = "public-image")]
        public_image,
    }
}
