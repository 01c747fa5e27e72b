using System;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// Plain serializable settings holder with no change notification; every member may be null,
    /// and DispatchTimeMax is nullable so "not set" stays distinct from zero.
    /// </summary>
    [Serializable]
    public class EbayBasicConfig
    {
        /// <summary>
        /// 地址信息确定发布商品物品的原产地。
        /// </summary>
        public String Country { get; set; }

        /// <summary>
        /// 邮寄位置，拣货地点
        /// </summary>
        public String Location { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public String PostCode { get; set; }

        /// <summary>
        /// 可用的付款方式
        /// </summary>
        public String [] PaymentMethods { get; set; }

        /// <summary>
        /// 处理时间
        /// </summary>
        public int? DispatchTimeMax { get; set; }

        /// <summary>
        /// Paypal账号
        /// </summary>
        public String PaypalEmail { get; set; }
    }
}
