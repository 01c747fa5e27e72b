using System;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单信息实体
    /// </summary>
    public class TradeOrder
    {
        /// <summary>
        /// The shop is fixed here because its setter is private. TradeProdcuts and TradeLogisticss
        /// stay null until assigned, so callers must handle null as well as empty arrays.
        /// </summary>
        public TradeOrder(OnlineShop shop)
        {
            this.CurrentShop = shop;
        }

        /// <summary>
        /// 当前交易订单所在店铺
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public Int64 OrderId { get; set; }

        /// <summary>
        /// 买家会员登录ID
        /// </summary>
        public string BuyerLoginId { get; set; }

        /// <summary>
        /// 收件人姓名
        /// </summary>
        public string BuyerName { get; set; }

        /// <summary>
        /// 收货国家
        /// </summary>
        public string BuyerCountry { get; set; }

        /// <summary>
        /// 冻结状态
        /// </summary>
        public FrozenStatus FrozenStatus { get; set; }

        /// <summary>
        /// 订单资金状态
        /// </summary>
        public MoneyState FundStatus { get; set; }

        /// <summary>
        /// 订单创建时间
        /// </summary>
        public DateTime GmtCreate { get; set; }

        /// <summary>
        /// 支付成功时间
        /// </summary>
        public DateTime? GmtPaySuccessTime { get; set; }

        /// <summary>
        /// 交易关闭时间
        /// </summary>
        public DateTime? GmtTradeEnd { get; set; }

        /// <summary>
        /// 订单是否是手机单，true为手机单，false不是
        /// </summary>
        public Boolean IsPhone { get; set; }

        /// <summary>
        /// 售后状态
        /// </summary>
        public IssueStatus IssueStatus { get; set; }

        /// <summary>
        /// 是否申请海外联拓放款
        /// </summary>
        public String LoanStatus { get; set; }

        /// <summary>
        /// 订单状态
        /// </summary>
        public AliOrderState OrderStatus { get; set; }

        /// <summary>
        /// 联拓申请额度
        /// </summary>
        public Double LoanAmount { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        public Double PayAmount { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public string Currency { get; set; }

        /// <summary>
        /// 订单整单完成状态
        /// </summary>
        public Boolean IsFinish { get; set; }

        /// <summary>
        /// 速卖通订单产品
        /// </summary>
        public TradeProduct[] TradeProdcuts { get; set; }

        /// <summary>
        /// 速卖通物流信息
        /// </summary>
        public TradeLogistics[] TradeLogisticss { get; set; }
    }
}
