/*
 * Describes how a translatable object is walked: string properties are translated directly, while
 * object and array properties hold descriptions of their own or their elements' properties, which
 * makes a tree.
 */
using System.Collections.Generic;
using System.Reflection;

namespace JSON.GTA.Plugins.Translate
{
    /// <summary>
    /// ITranslate 对象上一个可翻译属性的描述（TranslateExtent 按类型缓存）
    /// </summary>
    public class TranslateProperty
    {
        /// <summary>
        /// 属性在类型属性表中的位置；子属性前面加上父属性的标记
        /// </summary>
        public string TranslateTag { get; set; }

        public PropertyInfo Property { get; set; }

        public bool IsHtml { get; set; }

        public TranslatePropertyType PropType { get; set; }

        /// <summary>
        /// ObjectProp、ArrayProp 的元素的可翻译属性
        /// </summary>
        public IList<TranslateProperty> ChildProperties { get; set; }
    }

    public enum TranslatePropertyType
    {
        StringProp,
        ObjectProp,
        ArrayProp,
    }
}
