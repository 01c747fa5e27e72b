using System;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Purchase-cycle product record; plain auto-properties with no change notification, so bound
    /// views will not refresh when a value is reassigned. ProductMinPrice and ProductMaxPrice are
    /// doubles, and CurrencyCode is a separate string.
    /// </summary>
    public class AliProductPeriod
    {
        /// <summary>
        /// 周期采购商品ID
        /// </summary>
        public int SeqId { get; set; }

        /// <summary>
        /// 商品图片
        /// </summary>
        public string ImageURLs { get; set; }

        /// <summary>
        /// 商品标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 商品所在周期采购组ID
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 商品id
        /// </summary>
        public long ProductId { get; set; }

        /// <summary>
        /// 商品最小价格
        /// </summary>
        public double ProductMinPrice { get; set; }

        /// <summary>
        ///商品最大价格
        /// </summary>
        public double ProductMaxPrice { get; set; }

        /// <summary>
        /// 周期采购商品创建时间
        /// </summary>
        public DateTime GmtCreate { get; set; }

        /// <summary>
        /// 周期采购商品修改时间
        /// </summary>
        public DateTime GmtModified { get; set; }
        /// <summary>
        /// 货币单位
        /// </summary>
        public string CurrencyCode { get; set; }
    }
}
