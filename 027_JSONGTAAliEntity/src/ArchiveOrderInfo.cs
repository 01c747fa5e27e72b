using System;
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Summary row for an archived order, enough to list and find the order without opening the
    /// full archive. Year chooses which ArchiveDBInfo database to look in.
    /// </summary>
    public class ArchiveOrderInfo
    {
        /// <summary>
        /// 所属年份
        /// </summary>
        public int Year { get; set; }
        /// <summary>
        /// 订单Id
        /// </summary>
        public long OrderId { get; set; }
        /// <summary>
        /// 订单所属店铺
        /// </summary>
        public OnlineShop CurrentShop { get; set; }
        /// <summary>
        /// 子订单
        /// </summary>
        public List<long> ChildIds { get; set; }
        /// <summary>
        /// 买家
        /// </summary>
        public string BuyerName { get; set; }
        /// <summary>
        /// 买方国家
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// 交易币种
        /// </summary>
        public string CurrencyCode { get; set; }
        /// <summary>
        /// [订单标志]所属子订单是否满足合并条件（同一个买家，地址相同）
        /// 订单标签.合并订单标签(含子订单G-S-01)
        /// </summary>
        public bool MergeFlag { get; set; }
        /// <summary>
        /// 下单时间
        /// </summary>
        public DateTime OrderBeginDate { get; set; }
        /// <summary>
        /// 实付金额
        /// </summary>
        public double PayAmount { get; set; }
        /// <summary>
        /// 付款时间
        /// </summary>
        public DateTime? OrderPayTime { get; set; }
        /// <summary>
        /// 物流跟踪号
        /// </summary>
        public string TrackingNumber { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 是否档归档到文件中
        /// </summary>
        public bool IsFile { get; set; }
        /// <summary>
        /// 扩展1
        /// </summary>
        public string Extend1 { get; set; }
        /// <summary>
        /// 扩展2
        /// </summary>
        public string Extend2 { get; set; }
        /// <summary>
        /// 扩展3
        /// </summary>
        public string Extend3 { get; set; }
        /// <summary>
        /// 扩展4
        /// </summary>
        public string Extend4 { get; set; }
        /// <summary>
        /// 扩展5
        /// </summary>
        public string Extend5 { get; set; }
    }
}
