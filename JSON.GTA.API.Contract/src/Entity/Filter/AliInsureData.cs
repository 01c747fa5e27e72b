namespace JSON.GTA.API.Contract.Entity.Filter
{
    /// <summary>
    /// 线上发货的一种保险（程序服务器的投保配置 Logistics/GetInsureConfigurations 的一项）
    /// </summary>
    public class AliInsureData
    {
        /// <summary>
        /// 保险名称
        /// </summary>
        public string InsureName { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string NoteText { get; set; }

        /// <summary>
        /// 最低投保金额（美元）
        /// </summary>
        public double MinAmount { get; set; }

        /// <summary>
        /// 最高投保金额（美元）；0 为不限
        /// </summary>
        public double MaxAmount { get; set; }

        /// <summary>
        /// 可投保的国家
        /// </summary>
        public AliInsureCountry[] Country { get; set; }
    }

    /// <summary>
    /// 一种保险在一个国家可用的物流渠道
    /// </summary>
    public class AliInsureCountry
    {
        /// <summary>
        /// 国家代码
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// 发往这个国家可以保价（货值保障）的物流渠道名
        /// </summary>
        public string[] ValueGuarantee { get; set; }

        /// <summary>
        /// 发往这个国家含逆向（退件）保障的物流渠道名
        /// </summary>
        public string[] IsTheReverse { get; set; }
    }
}
