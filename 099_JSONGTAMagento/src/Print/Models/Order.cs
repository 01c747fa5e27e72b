/*
 * Two attribute-mapped classes describe the rows of an "Order" table and an "OrderProduct" table.
 * Order holds one shipment's recipient address, its shipping and customs declaration values, and
 * the posting account details. OrderProduct holds the product lines. A named relation ties each
 * product line to its order by matching OrderId values.
 */
using JSON.DataTableConverter;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.Print.Models
{
    [DataTable("Order")]
    class Order
    {
        /// <summary>
        /// OrderId is the column that the OrderProductRefOrder relation on OrderProduct points at.
        /// Like ProductId, it carries a second attribute argument of true.
        /// </summary>
        [DataColumn( "OrderId",true)]
        public string OrderId { get; set; }

        [DataColumn("ContactName")]
        public string ContactName { get; set; }
        [DataColumn("Country")]
        public string Country { get; set; }
        [DataColumn("CountryCN")]
        public string CountryCN { get; set; }
        [DataColumn("CountryCode")]
        public string CountryCode { get; set; }
        [DataColumn("Province")]
        public string Province { get; set; }
        [DataColumn("City")]
        public string City { get; set; }
        [DataColumn("Street")]
        public string Street { get; set; }
        [DataColumn("Postcode")]
        public string Postcode { get; set; }
        [DataColumn("Tel")]
        public string Tel { get; set; }


        [DataColumn("TrackingNumber")]
        public string TrackingNumber { get; set; }
        [DataColumn("ShippingWay")]
        public string ShippingWay { get; set; }
        [DataColumn("TradeName")]
        public string TradeName { get; set; }
        /// <summary>
        /// The declared value and weight are doubles, so they map to numeric columns rather than
        /// text.
        /// </summary>
        [DataColumn("DeclareValue")]
        public double DeclareValue { get; set; }
        [DataColumn("DeclareWeight")]
        public double DeclareWeight { get; set; }

        [DataColumn("Remark")]
        public string Remark { get; set; }

        /// <summary>
        /// The four Post* and ReturnPostOffice columns carry the sender-side posting account,
        /// repeated on every order row.
        /// </summary>
        [DataColumn("PostAccountId")]
        public string PostAccountId { get; set; }
        [DataColumn("PostAccountName")]
        public string PostAccountName { get; set; }
        [DataColumn("PostAccountAddress")]
        public string PostAccountAddress { get; set; }
        [DataColumn("ReturnPostOffice")]
        public string ReturnPostOffice { get; set; }
    }

    /// <summary>
    /// The relation links this table's OrderId column to the OrderId column of the "Order" table,
    /// so an OrderProduct row belongs to the order whose OrderId it repeats.
    /// </summary>
    [DataTable("OrderProduct")]
    [DataRelation("OrderProductRefOrder", "Order", "OrderId", "OrderId")]
    class OrderProduct
    {
        [DataColumn("ProductId", true)]
        public string ProductId { get; set; }

        [DataColumn("OrderId")]
        public string OrderId { get; set; }

        [DataColumn("SKU")]
        public string SKU { get; set; }

        [DataColumn("Properties")]
        public string Properties { get; set; }

        [DataColumn("Quantity")]
        public int Quantity { get; set; }

        [DataColumn("Price")]
        public double Price { get; set; }

        /// <summary>
        /// Total is a separate stored column; nothing in this class derives it from Quantity and
        /// Price.
        /// </summary>
        [DataColumn("Total")]
        public double Total { get; set; }
    }
}
