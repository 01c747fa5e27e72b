using System;
using System.Collections.ObjectModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 类目属性模板
    /// </summary>
    public class CategoryProAttrTemplate
    {
        /// <summary>
        /// 模板是空的
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// 类目ID
        /// </summary>
        public long CategoryId { get; set; }

        /// <summary>
        /// 类目名称
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// 类目属性
        /// </summary>
        public ReadOnlyCollection<AliProductProperty> CategoryAttribute { get; set; }

        /// <summary>
        /// 自定义属性
        /// </summary>
        public ReadOnlyCollection<AliProductCustomProperty> CustomProperties { get; set; }

        /// <summary>
        /// 模板类型
        /// </summary>
        public int TemplateType { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime? UpdateTime { get; set; }
    }
}
