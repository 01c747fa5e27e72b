/*
 * Represents a product row built from an AliOrderProduct that can absorb other rows' order IDs,
 * exposing its distinct positive IDs as one space-separated OrderIDs value.
 */
namespace JSON.GTA.Ali.Print.Models
{
    using JSON.DataTableConverter;
    using JSON.GTA.Ali.Entity;
    using System.Collections.Generic;

    [DataTable("Product")]
    internal class CollectProductItemWithOrderIds : CollectProductItem
    {
        private List<long> _orderIds;
        [DataColumn("OrderIDs", false)]
        public string OrderIDs { get { return string.Join(" ", _orderIds); } }


        public CollectProductItemWithOrderIds(AliOrderProduct source)
            : base(source)
        {
            _orderIds = new List<long>();
            AddOrderId(source.OrderID);
        }

        private void AddOrderId(long orderId)
        {
            // Zero, negative and repeated IDs are skipped, so merging rows from orders 5, 5 and 7
            // gives "5 7".
            if (orderId > 0 && !_orderIds.Contains(orderId))
            {
                _orderIds.Add(orderId);
            }
        }

        public void AddOrderIds(CollectProductItemWithOrderIds info)
        {
            foreach (var orderId in info._orderIds)
            {
                AddOrderId(orderId);
            }
        }
    }
}
