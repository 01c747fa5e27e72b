/*
 * Describes one package handed to online or third-party logistics: its shop, allowed service codes
 * and names, receiver, declared products, status and submission result. The four-argument
 * constructor fixes the shop's service options and starts an empty product list. Most other fields
 * are plain settable properties. NewLogisticsOrderInfo adds validation through the Error and
 * column indexer overrides, which report whole-object and per-field messages. SubmitStatus and
 * Result announce their changes through OnPropertyChange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 新一代物流提交的包裹：一个订单包裹（店铺、可选渠道、收件人、申报商品）交给线上物流或第三方物流商，
    /// 提交后的结果放在 Result，由订单 BLL 写回包裹（Source）。
    /// </summary>
    public partial class LogisticsOrderInfo
    {
        /// <summary>
        /// Leaves DeclareProducts null, so code using this constructor must create the collection
        /// before adding products.
        /// </summary>
        public LogisticsOrderInfo()
        {
        }

        /// <param name="shop">包裹所属店铺</param>
        /// <param name="logisticsCodes">包裹可选的物流服务代码（逗号分隔）</param>
        /// <param name="logisticsNames">包裹可选的物流服务名称（逗号分隔）</param>
        /// <param name="markType">订单标记决定的包裹类型</param>
        public LogisticsOrderInfo(OnlineShop shop, string logisticsCodes, string logisticsNames, OrderMarkType markType)
        {
            this.Shop = shop;
            this.LogisticsCodes = logisticsCodes;
            this.LogisticsNames = logisticsNames;
            this.MarkType = markType;
            // Starts with an empty observable product list, so items can be added and watched.
            this.DeclareProducts = new ObservableCollection<LogisticsOrderProduct>();
        }

        public OnlineShop Shop { get; set; }

        public string LogisticsCodes { get; private set; }

        public string LogisticsNames { get; private set; }

        public OrderMarkType MarkType { get; private set; }

        /// <summary>
        /// 买家选择的物流服务
        /// </summary>
        public List<string> BuyerSelectServiceCode { get; set; }

        /// <summary>
        /// 收货国家的风险等级；表中没有该国时为空
        /// </summary>
        public LogisticsRiskRate RiskRate { get; set; }

        public MarkCollection SystemMarks { get; set; }

        public string CurrencyCode { get; set; }

        /// <summary>
        /// 本批中的序号（从 1 起）
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 包裹原有的投保金额（包裹金额）
        /// </summary>
        public double OldInsurance { get; set; }

        /// <summary>
        /// 收件人
        /// </summary>
        public Addresser Receiver { get; set; }

        /// <summary>
        /// 收件人可以修改（没有平台加密的收件人标识时）
        /// </summary>
        public bool IsEditorConsignee { get; set; }

        /// <summary>
        /// 首选的线上物流服务
        /// </summary>
        public int LogisticsServiceId { get; set; }

        /// <summary>
        /// 包裹编号
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// 收件人税号
        /// </summary>
        public string TaxId { get; set; }

        public string IOSSTax { get; set; }

        /// <summary>
        /// 已有的运单号
        /// </summary>
        public string TrackingNo { get; set; }

        /// <summary>
        /// 订单已发货（等待买家收货）
        /// </summary>
        public bool HasSend { get; set; }

        /// <summary>
        /// Backing field for SubmitStatus. An OrderFinish value also makes NewLogisticsOrderInfo
        /// skip its field checks.
        /// </summary>
        private WarehouseSubmitStatus _submitStatus;

        public WarehouseSubmitStatus SubmitStatus
        {
            get { return _submitStatus; }
            set
            {
                _submitStatus = value;
                this.OnPropertyChange("SubmitStatus");
            }
        }

        /// <summary>
        /// 包裹的来源（订单包裹），提交后把 Result 写回它
        /// </summary>
        public object Source { get; set; }

        public string Hint { get; set; }

        /// <summary>
        /// 投保的那笔订单
        /// </summary>
        public long TradeOrderId { get; set; }

        public DateTime? SendTime { get; set; }

        public ObservableCollection<LogisticsOrderProduct> DeclareProducts { get; set; }

        /// <summary>
        /// Assigning a new result raises a change for Result; changing the existing object's
        /// members does not.
        /// </summary>
        private LogisticsSubmitResult _result;

        /// <summary>
        /// 提交（或刷新）的结果
        /// </summary>
        public LogisticsSubmitResult Result
        {
            get { return _result; }
            set
            {
                _result = value;
                this.OnPropertyChange("Result");
            }
        }
    }

    /// <summary>
    /// 提交线上物流（速卖通线上发货）的包裹：收件人与申报商品必填
    /// </summary>
    public class NewLogisticsOrderInfo : LogisticsOrderInfo
    {
        /// <summary>
        /// Adds no state; only the validation overrides differ from the base.
        /// </summary>
        public NewLogisticsOrderInfo(OnlineShop shop, string logisticsCodes, string logisticsNames, OrderMarkType markType)
            : base(shop, logisticsCodes, logisticsNames, markType)
        {
        }

        /// <summary>
        /// Collects the Receiver and DeclareProducts messages, then each product's own Error, one
        /// per line. An empty string means nothing failed. Product errors are added even when the
        /// indexer skips checks for a sent or finished package.
        /// </summary>
        public override string Error
        {
            get
            {
                var builder = new System.Text.StringBuilder();
                foreach (var name in new[] { "Receiver", "DeclareProducts" })
                {
                    string error = this[name];
                    if (!string.IsNullOrEmpty(error))
                        builder.Append(error).Append(Environment.NewLine);
                }
                // Guards against a null list, which the parameterless base constructor leaves in
                // place.
                if (this.DeclareProducts != null)
                {
                    foreach (var product in this.DeclareProducts)
                    {
                        if (!string.IsNullOrEmpty(product.Error))
                            builder.Append(product.Error).Append(Environment.NewLine);
                    }
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Returns the first failing rule for the named column, or an empty string for valid values
        /// and unknown names.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                // 已发货或已有运单号的包裹不再提交
                if (this.HasSend || this.SubmitStatus == WarehouseSubmitStatus.OrderFinish)
                    return string.Empty;
                switch (columnName)
                {
                    case "Receiver":
                        if (this.Receiver == null || string.IsNullOrWhiteSpace(this.Receiver.Name))
                            return Lang.ConsigneeNameRequired;
                        if (string.IsNullOrWhiteSpace(this.Receiver.Country))
                            return Lang.DestinationCountryCodeRequired;
                        // The street may be blank only when Oaid is not blank, so a receiver with
                        // neither fails with StreetRequired.
                        if (string.IsNullOrWhiteSpace(this.Receiver.StreetAddress) && string.IsNullOrWhiteSpace(this.Receiver.Oaid))
                            return Lang.StreetRequired;
                        break;
                    case "DeclareProducts":
                        // A null or empty list fails with a fixed message. The products' own
                        // checks run in Error, not here.
                        if (this.DeclareProducts == null || this.DeclareProducts.Count == 0)
                            return "请添加申报商品";
                        break;
                }
                return string.Empty;
            }
        }
    }
}
