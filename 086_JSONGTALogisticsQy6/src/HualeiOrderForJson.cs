/*
 * Data classes for the order parameter of createOrderApi.htm, with property names in lowercase
 * with underscores so they line up with the JSON field names. An order combines consignee identity
 * and contact fields, a shipper block, the two account ids, product and trade type, a nullable
 * weight, several order options and a list of invoice items. Each item carries a declared amount,
 * piece count, weight, purpose, material, currency, HS code and SKU values.
 */
using System.Collections.Generic;

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// 华磊系统 createOrderApi.htm 的订单参数(param)，成员名即JSON字段名
    /// </summary>
    public class HualeiOrderForJson
    {
        public string consignee_address { get; set; }
        public string consignee_city { get; set; }
        public string consignee_mobile { get; set; }
        public string consignee_name { get; set; }
        public string consignee_postcode { get; set; }
        public string consignee_state { get; set; }
        public string consignee_telephone { get; set; }
        public string consignee_passportno { get; set; }
        public string consignee_email { get; set; }
        public string consignee_doorno { get; set; }
        public string consignee_taxno { get; set; }
        public string country { get; set; }
        public string customer_id { get; set; }
        public string customer_userid { get; set; }
        public string order_customerinvoicecode { get; set; }
        /// <summary>
        /// Order options such as the return sign and insurance are strings, so any flag or amount
        /// is sent in whatever text form the caller sets.
        /// </summary>
        public string order_returnsign { get; set; }
        public string order_salerecordnumber { get; set; }
        public string order_insurance { get; set; }
        public string order_transactionurl { get; set; }
        public string order_serveinvoicecode { get; set; }
        public string order_customnote { get; set; }
        public string product_id { get; set; }
        public string product_imagepath { get; set; }
        public string trade_type { get; set; }
        /// <summary>
        /// weight is the only numeric field on the order. Every other order field is a string,
        /// apart from the item list.
        /// </summary>
        public double? weight { get; set; }
        /// <summary>
        /// The shipper fields describe the sender. All of them are strings, and the class itself
        /// requires none of them.
        /// </summary>
        public string shipper_taxnotype { get; set; }
        public string shipper_taxno { get; set; }
        public string shipper_address1 { get; set; }
        public string shipper_city { get; set; }
        public string shipper_companyname { get; set; }
        public string shipper_country { get; set; }
        public string shipper_name { get; set; }
        public string shipper_postcode { get; set; }
        public string shipper_state { get; set; }
        public string shipper_telephone { get; set; }
        public string shipper_suburb { get; set; }
        /// <summary>
        /// Holds the invoice items and stays null when nothing assigns it.
        /// </summary>
        public List<HualeiOrderProductForJson> orderInvoiceParam { get; set; }
    }

    /// <summary>
    /// 订单的申报信息(orderInvoiceParam的一项)
    /// </summary>
    public class HualeiOrderProductForJson
    {
        /// <summary>
        /// item_id is a string, like the other item text fields. Amount and weight are nullable,
        /// while invoice_pcs is a plain int that defaults to 0.
        /// </summary>
        public string item_id { get; set; }
        public double? invoice_amount { get; set; }
        public int invoice_pcs { get; set; }
        public string invoice_title { get; set; }
        public double? invoice_weight { get; set; }
        public string invoice_purpose { get; set; }
        public string invoice_material { get; set; }
        public string invoice_attribute1 { get; set; }
        /// <summary>
        /// Currency is set per item, so the items of one order can carry different currencies.
        /// </summary>
        public string invoice_currency { get; set; }
        public string hs_code { get; set; }
        public string sku { get; set; }
        public string sku_code { get; set; }
    }
}
