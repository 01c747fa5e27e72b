/*
 * Turns objects into text, files or streams and back, in a format picked by SerializeType. The
 * string and file overloads wrap a MemoryStream or FileStream and pass it to the stream overloads.
 * Those switch to XmlSerializer, BinaryFormatter, DataContractJsonSerializer or Json.NET;
 * JsonString and ForSetting share the Json.NET path. Text is converted to and from bytes as UTF-8
 * in both directions. Overloads without a SerializeType use Xml, and an unlisted SerializeType
 * writes nothing and reads back default(T).
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 序列化帮忙类型
    /// </summary>
    public static class SerializeHelper
    {
        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="T">要序列化的类型</typeparam>
        /// <param name="value">要序列化的实例</param>
        /// <param name="type">序列方式</param>
        /// <returns>返回序列化后的字符串</returns>
        public static string Serialize<T>(this T value, SerializeType type)
        {
            // The memory stream collects every byte the chosen serializer writes, so the whole
            // output can be decoded in one step afterward.
            using (var stream = new MemoryStream())
            {
                Serialize(value, stream, type);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="T">要序列化的类型</typeparam>
        /// <param name="value">要序列化的实例</param>
        /// <param name="fileName">序列化文件</param>
        /// <param name="type">序列方式</param>
        public static void Serialize<T>(this T value, string fileName, SerializeType type)
        {
            // FileMode.Create makes a new file or truncates an existing one before serializing
            // starts. Disposal then closes it whether the write succeeds or throws.
            using (var stream = new FileStream(fileName, FileMode.Create))
                Serialize(value, stream, type);
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <typeparam name="T">要序列化的类型</typeparam>
        /// <param name="value">要序列化的实例</param>
        /// <param name="stream">要序列化的流</param>
        /// <param name="type">序列方式</param>
        public static void Serialize<T>(this T value, Stream stream, SerializeType type)
        {
            // Only this overload checks for null. The file overload has already created or
            // truncated its file by the time this throws.
            if (value == null)
                throw new ArgumentNullException("value");

            switch (type)
            {
                // XML output is driven by the static type T, not by the runtime type of value.
                case SerializeType.Xml:
                    SerializeForXml(value, stream);
                    break;
                case SerializeType.Binary:
                    SerializeForBinary(value, stream);
                    break;
                case SerializeType.Json:
                    SerializeForJson(value, stream);
                    break;
                // JsonString and ForSetting fall through to the same Json.NET code, so their
                // output is identical.
                case SerializeType.JsonString:
                case SerializeType.ForSetting:
                    // Json.NET builds the whole JSON text first, then its UTF-8 bytes are written
                    // at the stream's current position.
                    var bytes = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(value));
                    stream.Write(bytes, 0, bytes.Length);
                    break;
                // An unlisted SerializeType leaves the stream untouched and raises no error.
                default:
                    break;
            }
        }

        /// <summary>
        /// 二进制序列化
        /// </summary>
        /// <typeparam name="T">要序列化的类型</typeparam>
        /// <param name="value">要序列化的实例</param>
        /// <param name="stream">要序列化的流</param>
        private static void SerializeForBinary<T>(T value, Stream stream)
        {
            // BinaryFormatter writes the full object graph, which needs every type in it to be
            // marked serializable.
            var formatter = new BinaryFormatter();
            formatter.Serialize(stream, value);
        }

        /// <summary>
        /// Xml序列化
        /// </summary>
        /// <typeparam name="T">要序列化的类型</typeparam>
        /// <param name="value">要序列化的实例</param>
        /// <param name="stream">要序列化的流</param>
        private static void SerializeForXml<T>(T value, Stream stream)
        {
            var serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(stream, value);
        }

        /// <summary>
        /// Json序列化
        /// </summary>
        /// <typeparam name="T">要序列化的类型</typeparam>
        /// <param name="value">要序列化的实例</param>
        /// <param name="stream">要序列化的流</param>
        private static void SerializeForJson<T>(T value, Stream stream)
        {
            // DataContractJsonSerializer is built for T, so it follows data contract rules rather
            // than Json.NET's.
            var serializer = new DataContractJsonSerializer(typeof(T));
            serializer.WriteObject(stream, value);
        }

        /// <summary>
        /// Xml 序列化到文件
        /// </summary>
        public static void Serialize<T>(this T value, string fileName)
        {
            // This shorthand fixes the format to Xml; it is the counterpart of the single-argument
            // Deserialize below.
            Serialize(value, fileName, SerializeType.Xml);
        }

        /// <summary>
        /// 从 Xml 文件反序列化
        /// </summary>
        public static T Deserialize<T>(this string fileName)
        {
            // The string here is a file path, unlike DeserializeString, whose string is the
            // serialized content itself.
            return Deserialize<T>(fileName, SerializeType.Xml);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T">要反序列化为的类型</typeparam>
        /// <param name="value">反序列化的字符串</param>
        /// <param name="type">反序列化的类型</param>
        /// <returns>如果反序列化成功，返回反序列化后的实例，否则返回空</returns>
        public static T DeserializeString<T>(this string value, SerializeType type)
        {
            // The content is encoded as UTF-8 into a memory stream, matching how the string
            // Serialize overload decoded it.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(value)))
                return Deserialize<T>(stream, type);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T">要反序列化为的类型</typeparam>
        /// <param name="fileName">要序列化的文件</param>
        /// <param name="type">反序列化的类型</param>
        /// <returns>如果反序列化成功，返回反序列化后的实例，否则返回空</returns>
        public static T Deserialize<T>(this string fileName, SerializeType type)
        {
            // FileMode.Open requires the file to exist; a missing file throws instead of returning
            // default.
            using (var stream = new FileStream(fileName, FileMode.Open))
                return Deserialize<T>(stream, type);
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T">要反序列化为的类型</typeparam>
        /// <param name="stream">要序列化的流</param>
        /// <param name="type">序列化的方式</param>
        /// <returns>如果反序列化成功，返回反序列化后的实例，否则返回空</returns>
        public static T Deserialize<T>(this Stream stream, SerializeType type)
        {
            // Reading starts at the stream's current position, and each branch must match the
            // format the data was written in.
            switch (type)
            {
                case SerializeType.Xml:
                    return DeserializeForXml<T>(stream);
                case SerializeType.Binary:
                    return DeserializeForBinary<T>(stream);
                case SerializeType.Json:
                    return DeserializeForJson<T>(stream);
                case SerializeType.JsonString:
                case SerializeType.ForSetting:
                    // The StreamReader closes the given stream when disposed, so callers lose
                    // their stream on these two formats only.
                    using (var reader = new StreamReader(stream, Encoding.UTF8))
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                default:
                    // An unlisted SerializeType yields default(T), which is null for reference
                    // types, without an exception.
                    return default(T);
            }
        }

        /// <summary>
        /// 二进制反序列化
        /// </summary>
        /// <typeparam name="T">要反序列化为的类型</typeparam>
        /// <param name="stream">要反序列化的流</param>
        /// <returns>如果反序列化成功，返回反序列化后的实例，否则返回空</returns>
        private static T DeserializeForBinary<T>(Stream stream)
        {
            var formatter = new BinaryFormatter();
            // The cast throws when the stored graph's root is not a T.
            return (T)formatter.Deserialize(stream);
        }

        /// <summary>
        /// Xml反序列化
        /// </summary>
        /// <typeparam name="T">要反序列化为的类型</typeparam>
        /// <param name="stream">要反序列化的流</param>
        /// <returns>如果反序列化成功，返回反序列化后的实例，否则返回空</returns>
        private static T DeserializeForXml<T>(Stream stream)
        {
            var serializer = new XmlSerializer(typeof(T));
            // The serializer is built for T, so the XML root must match what XmlSerializer expects
            // for T.
            return (T)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Json反序列化
        /// </summary>
        /// <typeparam name="T">要反序列化为的类型</typeparam>
        /// <param name="stream">要反序列化的流</param>
        /// <returns>如果反序列化成功，返回反序列化后的实例，否则返回空</returns>
        private static T DeserializeForJson<T>(Stream stream)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            // The cast applies to what ReadObject returns for T's data contract.
            return (T)serializer.ReadObject(stream);
        }
    }
}
