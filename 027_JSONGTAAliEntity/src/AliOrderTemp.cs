using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单信息
    /// </summary>
    [Serializable]
    public class AliOrderTemp
    {
        /// <summary>
        /// 订单Id
        /// </summary>
        public long SeqId { get; set; }
        /// <summary>
        /// 店铺Id
        /// </summary>
        public int ShopId { get; set; }
        /// <summary>
        /// [订单标志]所属子订单是否满足合并条件（同一个买家，地址相同）
        /// 订单标签.合并订单标签(含子订单G-S-01)
        /// </summary>
        public bool MergeFlag { get; set; }
        /// <summary>
        /// Own identifier kept as text next to the numeric SeqId and OrderID. The three are
        /// separate values and are not kept in step here.
        /// </summary>
        public string OwnID { get; set; }
        /// <summary>
        /// 订单状态
        /// 服务端订单状态
        /// </summary>
        public int LocalState { get; set; }
        /// <summary>
        /// 异常信息
        /// </summary>
        public string ExceptionInfo { get; set; }
        /// <summary>
        /// 是否异常
        /// </summary>
        public bool IsException { get; set; }
        /// <summary>
        /// 父订单
        /// </summary>
        public long OrderID { get; set; }
        /// <summary>
        /// 子订单
        /// </summary>
        public long[] ChildOrderIds { get; set; }
        /// <summary>
        /// Child orders as full objects, the same type nested one level down. ChildOrderIds holds
        /// only their ids, and nothing here keeps the two lists in step.
        /// </summary>
        public List<AliOrderTemp> ChildOrder { get; set; }
        /// <summary>
        /// 商品总额
        /// </summary>
        public double ProductAmount { get; set; }
        /// <summary>
        /// 运费，OpenAPI未返回
        /// </summary>
        public double ShippingCost { get; set; }
        /// <summary>
        /// 调整费用
        /// </summary>

        public double AdjustPrice { get; set; }
        /// <summary>
        /// 订单总额
        /// </summary>
        public double OrderAmount { get; set; }
        /// <summary>
        /// 交易佣金,OpenAPI未返回
        /// </summary>		
        public double EscrowFee { get; set; }
        /// <summary>
        /// 卖家实收.(OpenAPI未返回)
        /// </summary>
        public double PayToYou { get; set; }
        /// <summary>
        /// 实付金额
        /// </summary>
        public double PayAmount { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public string PaymentMethod { get; set; }
        /// <summary>
        /// OpenAPI未返回，信保订单登录帐号
        /// </summary>
        public string IBAN { get; set; }
        /// <summary>
        /// 下单时间
        /// </summary>
        public DateTime OrderBeginDate { get; set; }
        /// <summary>
        /// 付款时间
        /// </summary>
        public DateTime? OrderPayTime { get; set; }
        /// <summary>
        /// 退款时间
        /// </summary>
        public DateTime? RefundDate { get; set; }
        /// <summary>
        /// 订单到期时间，OpenAPI未返回
        /// </summary>
        public DateTime? ExpiredDate { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public double RefundAmount { get; set; }
        /// <summary>
        /// 退款原因
        /// </summary>
        public string RefundRemark { get; set; }
        /// <summary>
        /// 订单当前状态
        /// </summary>
        public int OrderState { get; set; }
        /// <summary>
        /// 卖家操作员登录ID
        /// </summary>
        public string SellerOperatorLoginId { get; set; }
        /// <summary>
        /// 操作员登录名
        /// </summary>
        public string SellerOperator { get; set; }
        /// <summary>
        /// 订单贷款状态,OpenAPI未返回
        /// </summary>
        public int LoanStatus { get; set; }
        /// <summary>
        /// 贷款时间，OpenAPI未返回
        /// </summary>
        public DateTime LoanTime { get; set; }
        /// <summary>
        /// 贷款金额，OpenAPI未返回
        /// </summary>
        public double LoanAmount { get; set; }
        /// <summary>
        /// 买家收货地址
        /// </summary>
        public string DetailAddress { get; set; }
        /// <summary>
        /// 运送地址（省、市、区）
        /// </summary>
        public string DetailAddress1 { get; set; }
        /// <summary>
        /// 城市
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// 省或州
        /// </summary>
        public string Province { get; set; }
        /// <summary>
        /// 国家
        /// </summary>
        public string Country { get; set; }
        /// <summary>
        /// 邮政编码
        /// </summary>
        public string ZIP { get; set; }
        /// <summary>
        /// 买家联系人
        /// </summary>
        public string ContactName { get; set; }
        /// <summary>
        /// 买家手机国际编号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 买家传真号
        /// </summary>
        public string Fax { get; set; }
        /// <summary>
        /// 初始订单总额,OpenAPI未返回
        /// </summary>
        public double InitOrderAmount { get; set; }
        /// <summary>
        /// 冻结状态
        /// </summary>
        public byte FrozenStatus { get; set; }
        /// <summary>
        /// 争议状态
        /// </summary>
        public byte IssueStatus { get; set; }
        /// <summary>
        /// Kept as received, with no conversion or check in this class.
        /// </summary>
        public string Oaid { get; set; }
        /// <summary>
        /// 订单打款状态
        /// </summary>
        public int FundStatus { get; set; }
        /// <summary>
        /// 发货时间
        /// </summary>
        public DateTime? SendGoodsTime { get; set; }
        /// <summary>
        /// 包裹签收时间
        /// </summary>
        public DateTime? OrderGmtReceived { get; set; }
        /// <summary>
        /// 包裹签收状态
        /// </summary>
        public string OrderReceivedStatus { get; set; }
        /// <summary>
        /// 买家
        /// </summary>
        public string BuyerLoginId { get; set; }
        /// <summary>
        /// 买家手机国家
        /// </summary>
        public string PhoneCountry { get; set; }
        /// <summary>
        /// 买家手机区号
        /// </summary>
        public string PhoneArea { get; set; }
        /// <summary>
        /// 买家手机
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDelete { get; set; }
        /// <summary>
        /// 联系人国家
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// 本地备注
        /// </summary>
        public string LocalRemark { get; set; }
        /// <summary>
        /// 订单留言消息数
        /// </summary>
        public int MsgCount { get; set; }
        /// <summary>
        /// 查阅过的消息数
        /// </summary>
        public int MsgReadCount { get; set; }
        /// <summary>
        /// 订单结束交易时间
        /// </summary>
        public DateTime? GmtTradeEnd { get; set; }

        /// <summary>
        /// 预估运费
        /// </summary>
        public double EstimateFreight { get; set; }
        /// <summary>
        /// 包裹币种信息
        /// </summary>
        public string CurrencyCode { get; set; }
        /// <summary>
        /// Stored as a plain double. No currency or rounding is applied here, so it takes the
        /// meaning of CurrencyCode on this order.
        /// </summary>
        public double EuVat { get; set; }
        /// <summary>
        /// Free-text seller mark, stored separately from LocalRemark.
        /// </summary>
        public string SellerMark { get; set; }
        /// <summary>
        /// cod
        /// </summary>
        public bool IsCod { get; set; }

        /// <summary>
        /// Kept as received text. Nothing in this class validates it.
        /// </summary>
        public string DutyCpf { get; set; }

        /// <summary>
        /// 包裹税额
        /// </summary>
        public double TaxAmount { get; set; }
        /// <summary>
        /// 包裹不含税额
        /// </summary>
        public double NoTaxAmount { get; set; }
        /// <summary>
        /// buyerInfo,买家信息
        /// </summary>
        public AliBuyerPersonInfoTemp BuyerInfo { get; set; }
        /// <summary>
        /// orderProduct，订单商品
        /// </summary>
        public AliOrderProductTemp[] OrderProduct { get; set; }
        /// <summary>
        /// orderPackage，订单包
        /// </summary>
        public AliOrderPackageTemp[] OrderPackage { get; set; }
        /// <summary>
        /// 操作记录
        /// </summary>
        [XmlIgnore]
        public OperatingRecordClass[] OperatingRecords { get; set; }

    }
}
