/*
 * Declares empty submit and print parameter classes for GTA logistics, which add nothing to their
 * bases, and the plain order and product classes sent to it.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// GTA物流提交参数
    /// </summary>
    [DataContract]
    public class GtaSubmitParameter : SubmitParameterBase
    {
    }

    /// <summary>
    /// GTA物流打印参数
    /// </summary>
    [DataContract]
    public class GtaPrintParameter : PrintParameterBase
    {
    }

    /// <summary>
    /// 提交到GTA物流的订单
    /// </summary>
    public class SoldaLioOrder
    {
        /// <summary>
        /// A plain settable carrier for one order, with no constructor or checks: strings start
        /// null, the decimals start at 0 and LogisticsOrderProducts starts null until assigned.
        /// </summary>
        public string OrderNo { get; set; }
        public string TrackingNumber { get; set; }
        public string ContactName { get; set; }
        public string Country { get; set; }
        public string CountryCnName { get; set; }
        public string CountryEnName { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string Postcode { get; set; }
        public string Tel { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Remark { get; set; }
        public decimal DeclareWeight { get; set; }
        public decimal DeclareValue { get; set; }
        public SoldaLioOrderProduct[] LogisticsOrderProducts { get; set; }
    }

    /// <summary>
    /// GTA物流订单中的商品
    /// </summary>
    public class SoldaLioOrderProduct
    {
        /// <summary>
        /// Each product carries a Chinese and an English declaration name and a customs code
        /// alongside its SKU and quantity; Quantity starts at 0.
        /// </summary>
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductImageUri { get; set; }
        public string Sku { get; set; }
        public string Properties { get; set; }
        public int Quantity { get; set; }
        public string DeclareNameCn { get; set; }
        public string DeclareNameEn { get; set; }
        public string CustomsCode { get; set; }
        public string Remark { get; set; }
    }
}
