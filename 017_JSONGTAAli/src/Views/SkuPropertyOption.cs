using System.Collections.Generic;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Sku 属性选项 对象
    /// </summary>
    public class SkuPropertyOption
    {
        /// <summary>
        /// 属性名称
        /// </summary>
        public string PropertyName { get; set; }
        /// <summary>
        /// 是否是SKU属性
        /// </summary>
        public bool IsSku { get; set; }
        /// <summary>
        /// SKU属性值选项，允许多选
        /// </summary>
        public List<SkuPropertyValueOption> SkuPropertyValues { get; set; }
    }
}
