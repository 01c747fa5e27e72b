/*
 * Plain data classes mirror the order parameter of createOrderApi.htm, with property names in
 * lowercase with underscores so they line up with the JSON field names. An order holds consignee
 * address and contact fields, the two account identifiers, product and trade type, a nullable
 * weight and a list of per-item declaration entries. Renaming a property changes the field that
 * gets sent.
 */
using System.Collections.Generic;

namespace JSON.GTA.Logistics.Mxe56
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
        public string country { get; set; }
        public string customer_id { get; set; }
        public string customer_userid { get; set; }
        public string order_customerinvoicecode { get; set; }
        public string product_id { get; set; }
        public string trade_type { get; set; }
        /// <summary>
        /// Nullable, so a weight that was never set can be told apart from a weight of 0.
        /// </summary>
        public double? weight { get; set; }
        /// <summary>
        /// The only camel-case field. It holds the declaration items and stays null if nothing
        /// assigns it.
        /// </summary>
        public List<HualeiOrderProductForJson> orderInvoiceParam { get; set; }
    }

    /// <summary>
    /// 订单的申报信息(orderInvoiceParam的一项)
    /// </summary>
    public class HualeiOrderProductForJson
    {
        public double? invoice_amount { get; set; }
        /// <summary>
        /// A plain int, so it is always present and defaults to 0, unlike the nullable amount and
        /// weight next to it.
        /// </summary>
        public int invoice_pcs { get; set; }
        public string invoice_title { get; set; }
        public double? invoice_weight { get; set; }
        public string sku { get; set; }
        public string sku_code { get; set; }
    }
}
