/*
 * Plain data contracts for logistics: a member's customer accounts at carriers, sender addresses,
 * platform shipping channels, rules that pick a carrier and account for matching orders, and
 * freight templates made of per-country weight bands. Most members are auto-properties with no
 * logic. LogisticsFreightItem checks its own values through IDataErrorInfo, with Error reporting
 * the first failing field. LogisticsRule exposes a change event that only its protected helper
 * raises. Members marked JsonIgnore are left out when Json.NET serializes these objects, so they
 * stay on the client.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 会员在物流商的客户账号
    /// </summary>
    public class LogisticsClientAccount
    {
        public int SeqId { get; set; }

        /// <summary>
        /// 物流公司
        /// </summary>
        public int LogisticsCompany { get; set; }

        /// <summary>
        /// 物流商分配的客户编号
        /// </summary>
        public long? AccountId { get; set; }

        public string AccountName { get; set; }

        public string AccountPassword { get; set; }

        public string AccountSecretKey { get; set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// 发件人地址
    /// </summary>
    public class LogisticsAddress
    {
        public long SeqId { get; set; }

        public long AddressId { get; set; }

        public string Name { get; set; }

        public string Country { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string County { get; set; }

        public string Street { get; set; }

        public string Postcode { get; set; }

        public string Tel { get; set; }

        public string Mobile { get; set; }

        public string Email { get; set; }

        public string AliIM { get; set; }
    }

    /// <summary>
    /// 平台线上发货的物流服务
    /// </summary>
    public class LogisticsChannelInfo
    {
        public string LogisticsServiceId { get; set; }

        public string LogisticsServiceName { get; set; }

        public string TrialResult { get; set; }

        public string LogisticsTimeliness { get; set; }

        public string DeliveryAddress { get; set; }

        public string Warehouse { get; set; }

        public bool IsExpressLogisticsService { get; set; }
    }

    /// <summary>
    /// 物流规则：满足条件（OrderFilterRule，JSON）的订单按规则提交到物流商并回填平台物流；
    /// 编辑规则的窗口（017 FrmLogisticsRuleDetailViewModel）由它派生，经 OnPropertyChanged 通知界面
    /// </summary>
    public class LogisticsRule : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null invocation. None of this class's setters call it, so
        /// the event fires only when code such as a derived class calls this method itself.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public int SeqId { get; set; }

        public string Name { get; set; }

        public ShopType ShopType { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// 优先级，小的先用
        /// </summary>
        public int PriorityLevel { get; set; }

        public int LogisticsCompany { get; set; }

        /// <summary>
        /// 提交用的物流账号（LogisticsClient.GetAccount）；物流商不需要账号时为 0
        /// </summary>
        public long AccountSeqId { get; set; }

        /// <summary>
        /// Only this JSON text is serialized and sent; the parsed LogisticsRuleFilter is ignored by
        /// Json.NET, so edits made only to the parsed object are not sent unless they are written
        /// back here.
        /// </summary>
        public string OrderFilterRule { get; set; }

        /// <summary>
        /// 由 OrderFilterRule 解析出的条件（不传到服务）
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object LogisticsRuleFilter { get; set; }

        public string LogisticsSubmitParameter { get; set; }

        public string LogisticsPrintParameter { get; set; }

        public string PlatformLogisticsWay { get; set; }

        public string PlatformLogisticsRemark { get; set; }

        public string PlatformTrackingWebsite { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }

    /// <summary>
    /// 物流运费模板
    /// </summary>
    public class LogisticsFreightInfo
    {
        public int SeqId { get; set; }

        public int MemberId { get; set; }

        public string Name { get; set; }

        public List<LogisticsFreightItem> FreightItems { get; set; }
    }

    /// <summary>
    /// 运费模板中一个国家、一段重量的运费
    /// </summary>
    public class LogisticsFreightItem : System.ComponentModel.IDataErrorInfo
    {
        public string CountryCode { get; set; }

        /// <summary>
        /// Together with EndWeight this bounds the band; equal start and end pass validation,
        /// because only an end below the start is rejected.
        /// </summary>
        public decimal StartWeight { get; set; }

        public decimal EndWeight { get; set; }

        /// <summary>
        /// 首重
        /// </summary>
        public double OneWeight { get; set; }

        public double OneWeightFreight { get; set; }

        /// <summary>
        /// 续重
        /// </summary>
        public decimal ContinueWeight { get; set; }

        public double ContinueWeightFreight { get; set; }

        /// <summary>
        /// 挂号费
        /// </summary>
        public double RegisteredFreight { get; set; }

        /// <summary>
        /// 一项的错误：没有国家，结束重量小于开始重量，或重量、运费为负
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Error
        {
            get
            {
                // Fields are checked in this fixed order and only the first message is returned,
                // null when all pass; e.g. CountryCode "US", StartWeight 5, EndWeight 3 passes the
                // country and start checks and stops with the end-weight message.
                foreach (var name in new[] { "CountryCode", "StartWeight", "EndWeight", "OneWeight", "OneWeightFreight", "ContinueWeight", "ContinueWeightFreight", "RegisteredFreight" })
                {
                    string error = this[name];
                    if (!string.IsNullOrEmpty(error))
                        return error;
                }
                return null;
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Returns null both for a valid value and for any name not listed below. Names are
                // matched exactly against the property names, and zero passes every non-negative
                // check.
                switch (columnName)
                {
                    case "CountryCode":
                        return string.IsNullOrWhiteSpace(CountryCode) ? "请选择国家" : null;
                    case "EndWeight":
                        // For example, start 2 and end 2 gives null, while start 2 and end 1.5
                        // gives the message.
                        return EndWeight < StartWeight ? "结束重量不能小于开始重量" : null;
                    case "StartWeight":
                        return StartWeight < 0 ? "开始重量不能为负" : null;
                    case "OneWeight":
                        return OneWeight < 0 ? "首重不能为负" : null;
                    case "OneWeightFreight":
                        return OneWeightFreight < 0 ? "首重运费不能为负" : null;
                    case "ContinueWeight":
                        return ContinueWeight < 0 ? "续重不能为负" : null;
                    case "ContinueWeightFreight":
                        return ContinueWeightFreight < 0 ? "续重单价不能为负" : null;
                    case "RegisteredFreight":
                        return RegisteredFreight < 0 ? "挂号费不能为负" : null;
                }
                return null;
            }
        }
    }
}
