using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 物流国家送达估时
    /// </summary>
    [Serializable]
    public class SmtLogistics
    {
        /// <summary>
        /// 物流ID
        /// </summary>
        public int LogisticsId { get; set; }

        /// <summary>
        /// 物流名称（英文）
        /// </summary>
        public string LogisticsNameEn { get; set; }

        /// <summary>
        /// 物流名称（中文）
        /// </summary>
        public string LogisticsNameCn { get; set; }

        /// <summary>
        /// 服务等级
        /// </summary>
        public ServiceRank? ServiceRank { get; set; }

        /// <summary>
        /// 金额限制
        /// </summary>
        public int? AmountLimit { get; set; }

        /// <summary>
        /// 物流类型
        /// </summary>
        public CargoType? CargoType { get; set; }

         /// <summary>
        /// 是否支持跟踪
        /// </summary>
        public TogisticsTrack? TogisticsTracking { get; set; }

        /// <summary>
        /// 物流送达时间
        /// </summary>
        public string Aging { get; set; }

        /// <summary>
        /// 参考汇款时效
        /// </summary>
        public PayoutRange? PayoutRange { get; set; }

        /// <summary>
        /// 物流结算币种金额
        /// </summary>
        public int PayoutAmountLimint { get; set; }

        /// <summary>
        /// 物流链接
        /// </summary>
        public string LogisticsLink { get; set; }
        
        /// <summary>
        /// 价格限制
        /// </summary>
        public double? PriceLimit { get; set; }

        /// <summary>
        /// 重量限制
        /// </summary>
        public double? WeightLimit { get; set; }

        /// <summary>
        /// 是否被选择
        /// </summary>
        public bool IsSelect { get; set; }
    }
}
