/*
 * Holds one detail module's record and builds the kse:widget tag that embeds it in detail HTML.
 * Reg finds that same tag again by Id, so the two members must keep the id attribute format in
 * step.
 */
using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 产品详情模块（关联产品模块、自定义模块）：详情中以 kse:widget 标签引用
    /// </summary>
    public class ProductDetailModuleInfo
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public ModuleType Type { get; set; }

        public DetailModuleState Status { get; set; }

        public string ModuleContents { get; set; }

        public string DisplayContent { get; set; }

        public DateTime ModifiedDate { get; set; }

        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// 详情 HTML 中引用本模块的标签
        /// </summary>
        public string ToHtml()
        {
            // Relation modules get data-widget-type relatedProduct and type relation; every other
            // ModuleType value falls to customText and custom. Name is HTML-encoded, and a null
            // Name gives an empty title.
            bool relation = Type == ModuleType.Relation;
            return string.Format("<kse:widget data-widget-type=\"{0}\" id=\"{1}\" title=\"{2}\" type=\"{3}\"></kse:widget>",
                relation ? "relatedProduct" : "customText", Id, System.Net.WebUtility.HtmlEncode(Name ?? string.Empty), relation ? "relation" : "custom");
        }

        /// <summary>
        /// 在详情 HTML 中找本模块标签的正则
        /// </summary>
        public string Reg
        {
            // Id is a long, so it adds only digits and possibly a minus sign, and neither needs
            // regex escaping. The required closing quote keeps Id 12 from matching id="123", and
            // whitespace between the opening and closing tags is allowed.
            get { return string.Format("<kse:widget[^>]*\\sid=\"{0}\"[^>]*>\\s*</kse:widget>", Id); }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
