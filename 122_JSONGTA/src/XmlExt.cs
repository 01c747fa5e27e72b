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
    }
}
