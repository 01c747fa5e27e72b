/*
 * Holds one package for batched label printing. Everything except IsPrint is fixed by the
 * constructor, while IsPrint stays writable so that the caller can mark the first package of a
 * batch after the packets are built.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 打印标签的包裹(批量合并为一个PDF)
    /// </summary>
    public class LogisticsPacket
    {
        public LogisticsPacket(string packageId, string orderId, string trackNumber, string postAccountId, string shopName, PickingList[] pickingList)
        {
            PackageId = packageId;
            OrderId = orderId;
            TrackNumber = trackNumber;
            PostAccountId = postAccountId;
            ShopName = shopName;
            PickingList = pickingList;
        }

        public string PackageId { get; private set; }

        /// <summary>
        /// 订单号，多个时以","分隔
        /// </summary>
        public string OrderId { get; private set; }

        public string TrackNumber { get; private set; }

        public string PostAccountId { get; private set; }

        public string ShopName { get; private set; }

        /// <summary>
        /// The array reference is stored as given, so later changes the caller makes to its
        /// elements show through here.
        /// </summary>
        public PickingList[] PickingList { get; private set; }

        /// <summary>
        /// 批次中的第一个包裹
        /// </summary>
        public bool IsPrint { get; set; }
    }
}
