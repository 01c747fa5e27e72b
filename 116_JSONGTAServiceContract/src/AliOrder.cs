/*
 * Carries pages of order records and converts order arrays to and from JSON on a caller's stream.
 * AliOrderCollection wraps one page with its 1-based index, its size and the total. AliOrder holds
 * one or more order ids with a local status, a remark and marks, and AliOrderMark records a named
 * mark with an optional time. The one-letter DataMember names are the JSON keys, so renaming them
 * changes the wire format.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public class AliOrderCollection
    {
        [DataMember]
        public int Total { get; private set; }
        [DataMember]
        public int PageSize { get; private set; }
        [DataMember]
        public int PageIndex { get; private set; }
        [DataMember]
        public AliOrder[] Orders { get; private set; }

        /// <summary>
        /// The page index starts at 1: a zero or negative index or size throws. Total and orders
        /// are stored without checks, so orders may be null.
        /// </summary>
        public AliOrderCollection(AliOrder[] orders, int pageIndex, int pageSize, int total)
        {
            if (pageIndex <= 0)
            {
                throw new System.ArgumentOutOfRangeException("pageIndex");
            }
            if (pageSize <= 0)
            {
                throw new System.ArgumentOutOfRangeException("pageSize");
            }
            PageIndex = pageIndex;
            PageSize = pageSize;
            Total = total;
            Orders = orders;
        }
    }


    [DataContract(Name = "o")]
    public class AliOrder
    {
        [DataMember(Name = "i")]
        public long[] OrderIds { get; private set; }
        [DataMember(Name = "s")]
        public AliOrderLocalStatus LocalStatus { get; set; }
        [DataMember(Name = "r")]
        public string LocalRemark { get; set; }
        [DataMember(Name = "m")]
        public AliOrderMark[] Marks { get; set; }

        /// <summary>
        /// Seeks to the end before writing, so the array goes after whatever the stream already
        /// holds. The stream must be seekable, because Position is set.
        /// </summary>
        public static void Serialize(AliOrder[] datas, Stream stream)
        {
            stream.Position = stream.Length;
            var jsonSerializer = new DataContractJsonSerializer(typeof(AliOrder[]));
            jsonSerializer.WriteObject(stream, datas);

        }

        /// <summary>
        /// Rewinds to position 0 and reads a single AliOrder[] from the start of the stream.
        /// </summary>
        public static AliOrder[] Deserialize(Stream stream)
        {
            stream.Position = 0;
            var jsonSerializer = new DataContractJsonSerializer(typeof(AliOrder[]));
            return (AliOrder[])jsonSerializer.ReadObject(stream);
        }

        /// <summary>
        /// An empty array is rejected in the same way as null. Deserialization does not run this
        /// constructor, so data read back through Deserialize skips this check.
        /// </summary>
        public AliOrder(long[] orderIds)
        {
            if (orderIds == null || orderIds.Length == 0)
            {
                throw new System.ArgumentNullException("orderIds");
            }
            OrderIds = orderIds;
        }
    }

    [DataContract(Name = "m")]
    public class AliOrderMark
    {
        [DataMember(Name = "n")]
        public string ShortName { get; private set; }
        [DataMember(Name = "t")]
        public System.Nullable<System.DateTime> MarkTime { get; private set; }
        public AliOrderMark(string shortName, System.Nullable<System.DateTime> markTime)
        {
            ShortName = shortName;
            MarkTime = markTime;
        }

        public AliOrderMark(string shortName)
            : this(shortName, null)
        {
        }
    }

    /// <summary>
    /// Each EnumMember value is the member's own number written as text.
    /// </summary>
    [DataContract]
    public enum AliOrderLocalStatus : byte
    {
        [EnumMember(Value = "0")]
        None = 0,
        [EnumMember(Value = "1")]
        WaitSend = 1,
        [EnumMember(Value = "2")]
        PackDelivery = 2,
        [EnumMember(Value = "3")]
        SendOff = 3,
        [EnumMember(Value = "4")]
        Finish = 4
    }
}
