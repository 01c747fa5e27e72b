namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 卖家的 PayPal 账户（店铺库 PaypalUserInfo 表）
    /// </summary>
    public class PaypalEmailInfo
    {
        public int SeqID { get; set; }

        public string PaypalEmail { get; set; }

        /// <summary>
        /// 账户已通过验证
        /// </summary>
        public bool IsValidation { get; set; }

        /// <summary>
        /// 默认账户
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// 一份副本（修改窗口改它，取消时原来的不变）
        /// </summary>
        public static PaypalEmailInfo Copy(PaypalEmailInfo source)
        {
            return source == null ? null : (PaypalEmailInfo)source.MemberwiseClone();
        }
    }
}
