/*
 * Models for assigning logistics automatically: channel rules that pick carriers for matching
 * orders, freight templates with per-country weight bands, and the per-channel freight setup of a
 * rule. The rule model calls OnPropertyChanged for its bound fields, raises ActionEvent on each
 * Priority assignment, and validates itself through IDataErrorInfo. The freight classes are plain
 * data. A rule reaches its channels through LogisticsIds or the single LogisticsId, and their
 * pricing through FreightDatas, where each entry points at a LogisticsFreightModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity.Filter;

namespace JSON.GTA.Entity.LogisticsRule
{
    /// <summary>
    /// 物流渠道规则：满足筛选条件（及商品特性）的订单分配到 LogisticsIds 中的渠道，Priority 小的先匹配
    /// </summary>
    public class LogistucsChannelRuleModel : NotifyEntity, IDataErrorInfo
    {
        public int SeqId { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// New rules start at 9999, so they rank after rules given smaller, explicit priorities.
        /// </summary>
        private int _priority = 9999;
        /// <summary>
        /// Priority 改变时（017 OrderRuleManager 据此重排各规则的优先级）
        /// </summary>
        public event EventHandler ActionEvent;

        public int Priority
        {
            get { return _priority; }
            // ActionEvent fires after OnPropertyChanged on every assignment, even when the value
            // is unchanged, so listeners that reorder rules must cope with repeats.
            set { _priority = value; OnPropertyChanged("Priority"); ActionEvent?.Invoke(this, EventArgs.Empty); }
        }

        private bool _isEnable = true;
        public bool IsEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; OnPropertyChanged("IsEnable"); }
        }

        private OrderFilterModel _orderFilter;
        public OrderFilterModel OrderFilter
        {
            get { return _orderFilter; }
            set { _orderFilter = value; OnPropertyChanged("OrderFilter"); }
        }

        /// <summary>
        /// Validation accepts either a positive LogisticsId or a non-empty LogisticsIds;
        /// LogisticsIds may be null.
        /// </summary>
        public int LogisticsId { get; set; }

        public List<int> LogisticsIds { get; set; }

        public bool IsContainsBattery { get; set; }

        /// <summary>
        /// 含液体（化妆品）
        /// </summary>
        public bool IsAneroidMarkup { get; set; }

        public bool IsOnlyBattery { get; set; }

        public bool IsBreakable { get; set; }

        public bool ContainsSpecialGoods { get; set; }

        public DateTime? CreateDateTime { get; set; }

        public DateTime? UpdateDateTime { get; set; }

        /// <summary>
        /// 规则所限店铺的名称，逗号分隔
        /// </summary>
        public string UseShopsName { get; set; }

        /// <summary>
        /// 规则各渠道的运费设置
        /// </summary>
        public List<LogisticsFreightModeNew> FreightDatas { get; set; }

        public string Error
        {
            // The three checks are joined in the order Name, OrderFilter, LogisticsId, and passing
            // checks add empty strings. Trim removes only the outer newlines. If only LogisticsId
            // fails, the result is just its message. If Name and LogisticsId both fail, an empty
            // line stays between them. An empty result means the rule is valid.
            get { return string.Join(Environment.NewLine, new[] { this["Name"], this["OrderFilter"], this["LogisticsId"] }).Trim(); }
        }

        public string this[string columnName]
        {
            get
            {
                // Any column other than these three validates as empty.
                switch (columnName)
                {
                    case "Name":
                        if (string.IsNullOrWhiteSpace(Name)) return "请输入名称！";
                        // A length of 100 passes and 101 fails; a whitespace-only name already
                        // failed the check above.
                        if (Name.Length > 100) return "名称长度不可超过100";
                        break;
                    case "OrderFilter":
                        // A filter object with a null or empty item array counts as missing.
                        if (OrderFilter == null || OrderFilter.OrderFilterItems == null || OrderFilter.OrderFilterItems.Length == 0)
                            return "请至少选择一个筛选条件";
                        break;
                    case "LogisticsId":
                        // For example, LogisticsId 0 with LogisticsIds {5} passes, while
                        // LogisticsId 0 with null or empty LogisticsIds fails.
                        if (LogisticsId <= 0 && (LogisticsIds == null || LogisticsIds.Count == 0))
                            return "请选择要执行分配的渠道";
                        break;
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// 运费模板
    /// </summary>
    public class LogisticsFreightModel
    {
        public int SeqId { get; set; }

        public int MemberId { get; set; }

        public string Name { get; set; }

        public LogisticsFreightItemModel[] LogisticsFreightItems { get; set; }

        public override string ToString()
        {
            // This is the text shown for the template wherever it is turned into a string, such as
            // a list with no item template.
            return Name;
        }
    }

    /// <summary>
    /// 运费模板中一个国家、一段重量（克）的运费：首重、续重与挂号费
    /// </summary>
    public class LogisticsFreightItemModel
    {
        public string CountryCode { get; set; }

        /// <summary>
        /// These are the band bounds. Nothing here checks that StartWeight does not exceed
        /// EndWeight or that bands for one country do not overlap.
        /// </summary>
        public decimal StartWeight { get; set; }

        public decimal EndWeight { get; set; }

        public double? OneWeight { get; set; }

        public double? OneWeightFreight { get; set; }

        public decimal? ContinueWeight { get; set; }

        public double? ContinueWeightFreight { get; set; }

        public double? RegisteredFreight { get; set; }
    }

    /// <summary>
    /// 规则中一个渠道与它的运费模板、自定义重量和折扣
    /// </summary>
    public class LogisticsFreightModeNew
    {
        /// <summary>
        /// Every value is fixed here, since the setters are private.
        /// </summary>
        public LogisticsFreightModeNew(LogisticsFreightModel freight, string name, decimal? customWeight, int seqId,
            decimal? freightDiscount, decimal? registrationDiscount, string logisticsChannelId, int logisticsCompany)
        {
            Freight = freight;
            Name = name;
            CustomWeight = customWeight;
            SeqId = seqId;
            FreightDiscount = freightDiscount;
            RegistrationDiscount = registrationDiscount;
            LogisticsChannelId = logisticsChannelId;
            LogisticsCompany = logisticsCompany;
        }

        public LogisticsFreightModel Freight { get; private set; }

        public string Name { get; private set; }

        public decimal? CustomWeight { get; private set; }

        public int SeqId { get; private set; }

        public decimal? FreightDiscount { get; private set; }

        public decimal? RegistrationDiscount { get; private set; }

        public string LogisticsChannelId { get; private set; }

        public int LogisticsCompany { get; private set; }
    }
}
