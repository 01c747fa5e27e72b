using System.Xml;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 为 XmlTextWriter 创建扩展方法。
    /// </summary>
    public static class XmlTextWriterEx
    {
        /// <summary>
        /// 使用指定的名称和值，写入一个开始标记。
        /// </summary>
        /// <param name="writer">该 <see cref="XmlTextWriter" /> 被监视。</param>
        /// <param name="name">要写的元素名称。</param>
        /// <param name="value">元素的值。</param>
        public static void WriteElement(this XmlTextWriter writer, string name, string value)
        {
            // Null, empty or whitespace values skip the element entirely, rather than writing an
            // empty tag.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }
    }
}
