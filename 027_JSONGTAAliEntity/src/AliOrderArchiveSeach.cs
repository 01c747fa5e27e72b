using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单归档查询
    /// </summary>
    public class AliOrderArchiveSeach
    {
        /// <summary>
        /// 订单id
        /// </summary>
        public long[] OrderIds { get; set; }
        /// <summary>
        /// 国家
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// 收件人
        /// </summary>
        public string BuyerName { get; set; }
        /// <summary>
        /// 运单号
        /// </summary>
        public string TrackingNumber { get; set; }
        /// <summary>
        /// 搜索时间类型
        /// </summary>
        public int SelectedTypeTime { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 选中店铺
        /// </summary>
        public List<int> ShopIds { get; set; }

        /// <summary>
        /// 年份
        /// </summary>
        public int Year { get; set; }
    }
}
