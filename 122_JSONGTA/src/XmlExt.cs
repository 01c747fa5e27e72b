/*
 * Extension helpers that read an attribute or an element's text from an XmlNode. When the node,
 * attribute or element is missing, they return null or an empty string instead of throwing.
 */
using System;
using System.Xml;

namespace JSON.GTA
{
    public static class XmlExt
    {
        /// <summary>
        /// 取节点的属性值；没有该属性时返回 null
        /// </summary>
        public static String GetAttributeValue(this XmlNode node, String name)
        {
            if (node == null || node.Attributes == null)
                return null;
            XmlAttribute attribute = node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// 节点（或文档）中第一个名为 name 的元素的文本；没有时返回空字符串
        /// </summary>
        public static String GetElementInnerText(this XmlNode node, String name)
        {
            // The search covers all descendants, not just children, in document order. A null node
            // or any other node type, such as an attribute, gives an empty string.
            XmlNodeList nodes = node is XmlDocument ? ((XmlDocument)node).GetElementsByTagName(name) : node is XmlElement ? ((XmlElement)node).GetElementsByTagName(name) : null;
            return nodes != null && nodes.Count > 0 ? nodes[0].InnerText : String.Empty;
        }
    }
}
