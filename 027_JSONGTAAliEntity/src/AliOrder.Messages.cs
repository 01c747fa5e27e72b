/*
 * Gives the order count used in messages: a merged order's child count, otherwise 1.
 */
namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 留言参数“订单数”（017 SendMessageTaskRecordData2 的 [OrderCount]）：合并订单是它的子订单数，否则为 1。
    /// </summary>
    public partial class AliOrder
    {
        public int OrderCount
        {
            get { return MergeFlag && ChildOrders != null ? ChildOrders.Length : 1; }
        }
    }
}
