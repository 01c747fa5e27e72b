/*
 * Pairs an order id with a numeric package code and converts whole arrays to and from a JSON
 * string. Serialize writes through a MemoryStream and decodes the bytes as UTF-8. Deserialize
 * encodes the string as UTF-8 and reads it back, so the two methods round-trip. The one-letter
 * names "m", "o" and "p" are the JSON keys.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;

namespace JSON.GTA.Service.Contract
{
    [DataContract(Name = "m")]
    public class PackageCodeMap
    {
        public PackageCodeMap(string orderId, Int64 packageCode)
        {
            OrderId = orderId;
            PackageCode = packageCode;
        }

        [DataMember(Name = "o")]
        public string OrderId { get; private set; }

        [DataMember(Name = "p")]
        public Int64 PackageCode { get; private set; }

        public static string Serialize(PackageCodeMap[] datas)
        {
            using (var stream = new MemoryStream())
            {
                var jsonSerializer = new DataContractJsonSerializer(typeof(PackageCodeMap[]));
                jsonSerializer.WriteObject(stream, datas);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// A null string makes Encoding.GetBytes throw ArgumentNullException before any JSON is
        /// read.
        /// </summary>
        public static PackageCodeMap[] Deserialize(string datas)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(datas)))
            {
                var jsonSerializer = new DataContractJsonSerializer(typeof(PackageCodeMap[]));
                return (PackageCodeMap[])jsonSerializer.ReadObject(stream);
            }
        }
    }
}
