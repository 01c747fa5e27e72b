/*
 * Data for the common SKU property library. Each property has a name, a Chinese name, another
 * name, a system flag and its values, and each value can be marked as selected.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 常用 SKU 属性及其取值（CommonProperty 库）。
    /// </summary>
    public class CommonSkuProperty
    {
        /// <summary>
        /// 0 表示尚未保存
        /// </summary>
        public int PropertyId { get; set; }

        public string PropertyName { get; set; }

        public string PropertyCnName { get; set; }

        public string OtherName { get; set; }

        public bool IsSystem { get; set; }

        public CommonSkuPropertyValue[] PropertyValues { get; set; }
    }

    public class CommonSkuPropertyValue
    {
        public string PropertyValue { get; set; }

        public string PropertyCnValue { get; set; }

        public string OtherValue { get; set; }

        public bool IsSelect { get; set; }
    }
}
