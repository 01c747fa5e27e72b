using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// Xml 序列化（设置对象存成 Xml 文本）
    /// </summary>
    public static class GenericSerializer
    {
        /// <summary>
        /// 序列化为 Xml 文本
        /// </summary>
        public static string Serialize<T>(T value)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// 把 value（及其中的 extraTypes 类型的元素）写入 writer
        /// </summary>
        public static void Serialize<T>(T value, XmlWriter writer, Type[] extraTypes)
        {
            new XmlSerializer(typeof(T), extraTypes).Serialize(writer, value);
        }

        /// <summary>
        /// 由 Xml 文本反序列化；文本为空时返回 default(T)
        /// </summary>
        public static T Deserialize<T>(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return default(T);
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        /// <summary>
        /// 从 reader 读取 T（及其中的 extraTypes 类型的元素）
        /// </summary>
        public static T Deserialize<T>(XmlReader reader, Type[] extraTypes)
        {
            return (T)new XmlSerializer(typeof(T), extraTypes).Deserialize(reader);
        }

        /// <summary>
        /// 序列化后保存到文件
        /// </summary>
        public static void SaveAs<T>(T value, string fileName)
        {
            File.WriteAllText(fileName, Serialize(value), Encoding.UTF8);
        }
    }
}
