/*
 * Holds one row of the Package table in the default print data, with order, buyer, logistics,
 * customs declaration, post account and warehouse values as columns named after their properties.
 * Every member is a mapped property, plus what PackageItem supplies.
 */
using System;
using JSON.DataTableConverter;

namespace JSON.GTA.Ali.Print.Models
{
    /// <summary>
    /// Package is the table name that DefaultProductItem's relation refers to.
    /// </summary>
    [DataTable("Package")]
    class DefaultPackageItem : PackageItem
    {
        /// <summary>
        /// OrderNo is a long column while OrderIDs is a string column, so templates format them
        /// differently.
        /// </summary>
        [DataColumn("OrderNo", false)]
        public long OrderNo { get; set; }
        [DataColumn("OrderIDs", false)]
        public string OrderIDs { get; set; }
        [DataColumn("TotalPrice", false)]
        public double TotalPrice { get; set; }
        [DataColumn("AdjustPrice", false)]
        public double AdjustPrice { get; set; }
        /// <summary>
        /// These dates are nullable so an unset date stays empty instead of showing
        /// DateTime.MinValue.
        /// </summary>
        [DataColumn("BeginDate", false)]
        public DateTime? BeginDate { get; set; }
        [DataColumn("PayDate", false)]
        public DateTime? PayDate { get; set; }
        [DataColumn("ExpiredDate", false)]
        public DateTime? ExpiredDate { get; set; }
        [DataColumn("Buyer", false)]
        public string Buyer { get; set; }
        [DataColumn("Email", false)]
        public string Email { get; set; }
        [DataColumn("CountryCode", false)]
        public string CountryCode { get; set; }
        [DataColumn("PostNormalPartition", false)]
        public string PostNormalPartition { get; set; }
        [DataColumn("PostRegisteredPartition", false)]
        public string PostRegisteredPartition { get; set; }
        [DataColumn("Logistics", false)]
        public string Logistics { get; set; }
        [DataColumn("TrackingNumber", false)]
        public string TrackingNumber { get; set; }
        [DataColumn("LogisticsOnlineDeliveryTime", false)]
        public DateTime? LogisticsOnlineDeliveryTime { get; set; }
        [DataColumn("SendOutLogistics", false)]
        public string SendOutLogistics { get; set; }
        /// <summary>
        /// Freight, Weight, ShippingCost and LogisticsFee are nullable, unlike DeclareValue and
        /// DeclareWeight, which read as 0 when never assigned.
        /// </summary>
        [DataColumn("Freight", false)]
        public double? Freight { get; set; }
        [DataColumn("Weight", false)]
        public double? Weight { get; set; }
        [DataColumn("LocalRemark", false)]
        public string LocalRemark { get; set; }
        [DataColumn("ShippingCost", false)]
        public double? ShippingCost { get; set; }
        [DataColumn("TradeName", false)]
        public string TradeName { get; set; }
        [DataColumn("TradeNameCN", false)]
        public string TradeNameCN { get; set; }
        /// <summary>
        /// A plain int, so it is 0 unless the builder sets it.
        /// </summary>
        [DataColumn("Quantity", false)]
        public int Quantity { get; set; }
        [DataColumn("DeclareValue", false)]
        public double DeclareValue { get; set; }
        [DataColumn("DeclareWeight", false)]
        public double DeclareWeight { get; set; }
        /// <summary>
        /// Post account fields are plain strings; none is required by this type, and an unset one
        /// stays null.
        /// </summary>
        [DataColumn("PostAccountId", false)]
        public string PostAccountId { get; set; }
        [DataColumn("PostAccountName", false)]
        public string PostAccountName { get; set; }
        [DataColumn("PostAccountAddress", false)]
        public string PostAccountAddress { get; set; }
        [DataColumn("ReturnPostOffice", false)]
        public string ReturnPostOffice { get; set; }
        [DataColumn("Seller", false)]
        public string Seller { get; set; }
        [DataColumn("WarehouseOrderId", false)]
        public string WarehouseOrderId { get; set; }
        [DataColumn("SellerPhone", false)]
        public string SellerPhone { get; set; }
        [DataColumn("IntlShippingWayName", false)]
        public string IntlShippingWayName { get; set; }
        [DataColumn("IntlWarehouse", false)]
        public string IntlWarehouse { get; set; }
        [DataColumn("InlandTrackingNumber", false)]
        public string InlandTrackingNumber { get; set; }
        /// <summary>
        /// HasBattery, PrintPresorting and HasAneroidMarkup are plain bools and read as false when
        /// left unset.
        /// </summary>
        [DataColumn("HasBattery", false)]
        public bool HasBattery { get; set; }
        [DataColumn("ChannelCode", false)]
        public string ChannelCode { get; set; }
        [DataColumn("LPNumber", false)]
        public string LPNumber { get; set; }
        [DataColumn("SkuToString", false)]
        public string SkuToString { get; set; }
        [DataColumn("LogisticsFee", false)]
        public double? LogisticsFee { get; set; }
        /// <summary>
        /// Nullable long, kept apart from the non-nullable OrderNo, so a row without a trade order
        /// id leaves it empty.
        /// </summary>
        [DataColumn("TradeOrderId", false)]
        public long? TradeOrderId { get; set; }
        [DataColumn("PrintPresorting", false)]
        public bool PrintPresorting { get; set; }
        [DataColumn("PresortingCode", false)]
        public string PresortingCode { get; set; }
        [DataColumn("ZoningCode", false)]
        public string ZoningCode { get; set; }
        [DataColumn("HasAneroidMarkup", false)]
        public bool HasAneroidMarkup { get; set; }
        [DataColumn("SellerOperator", false)]
        public string SellerOperator { get; set; }
        [DataColumn("OnlineWarehouse", false)]
        public string OnlineWarehouse { get; set; }
    }
}
