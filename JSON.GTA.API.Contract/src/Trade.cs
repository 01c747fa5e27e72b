/*
 * Plain data shapes for store buyers, buyer groups, a buyer's orders, the sort and filter choices
 * for the buyer list, and order counts and amounts grouped by time period. No member here holds
 * any logic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 速卖通买家
    /// </summary>
    public class SmtBuyer2
    {
        public string BuyerLoginId { get; set; }

        public string BuyerName { get; set; }

        public string BuyerCountry { get; set; }

        public string BuyerEmail { get; set; }

        public int Score { get; set; }

        public string BuyerLevel { get; set; }

        public int[] GroupIds { get; set; }

        /// <summary>
        /// 分组名称（本地由 GroupIds 填写）
        /// </summary>
        public string GroupNames { get; set; }

        /// <summary>
        /// 最近一笔订单与买家的交易统计（买家导出的列）
        /// </summary>
        public long LastOrderId { get; set; }

        public DateTime? LastGmtCreate { get; set; }

        public double TotalAmount { get; set; }

        public int TotalCount { get; set; }

        public double PayAmount { get; set; }

        public int PayCount { get; set; }

        public double IssueAmount { get; set; }

        public int IssueCount { get; set; }
    }

    public class SmtBuyerGroup
    {
        public int GroupId { get; set; }

        public string GroupName { get; set; }
    }

    /// <summary>
    /// 买家的一笔交易
    /// </summary>
    public class TradeOrder
    {
        public long OrderId { get; set; }

        public DateTime CreateTime { get; set; }

        public decimal PayAmount { get; set; }

        public string Currency { get; set; }
    }

    public enum SortFieldForBuyer
    {
        /// <summary>
        /// NONE is 0, which is the default value of a new field, so a sort that is never set reads
        /// as NONE.
        /// </summary>
        NONE = 0,
        Score = 1,
        OrderCount = 2,
        LastOrderTime = 3,
    }

    /// <summary>
    /// 买家列表的过滤字段（021 TradeBLL.FilterField：改变时重新加载买家列表）
    /// </summary>
    public enum FilterFidldForBuyer
    {
        /// <summary>
        /// Only NONE is defined.
        /// </summary>
        NONE = 0,
    }

    public enum SmtOrderAnalyzeKinds
    {
        [Display(Name = "按日")]
        ByDay = 0,
        [Display(Name = "按月")]
        ByMonth = 1,
        [Display(Name = "按年")]
        ByYear = 2,
        /// <summary>
        /// Day, Month and Year share their numbers with ByDay, ByMonth and ByYear, so either name
        /// parses to the same value; only the By names carry display text.
        /// </summary>
        Day = ByDay,
        Month = ByMonth,
        Year = ByYear,
    }

    /// <summary>
    /// 按时间段统计的订单数与金额
    /// </summary>
    public class SmtOrderAnalyze
    {
        public DateTime[] Dates { get; set; }

        public int[] TotalCounts { get; set; }

        public decimal[] TotalAmounts { get; set; }
    }
}
