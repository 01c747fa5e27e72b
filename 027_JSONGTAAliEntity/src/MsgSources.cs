using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 消息来源   0:无,1:站内信等
    /// </summary>
    public enum MsgSources : int
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 站内信
        /// </summary>
        [Display(Name = "站内信")]
        MsgCenter = 1,
        /// <summary>
        /// 订单留言
        /// </summary>
        [Display(Name = "订单留言")]
        OrderMsg = 2,
        /// <summary>
        /// The names the older order page and its message windows (017 OrderManage, SendMessage2,
        /// MsgDetailView, AKeyEvaluation, LookMessage) give the two sources: a buyer's conversation
        /// in the message centre, or a message on an order (its channel is the order id).
        /// </summary>
        WW = MsgCenter,
        WW_MEMBER = MsgCenter,
        User = MsgCenter,
        TradeMessage = MsgCenter,
        嘉立德买家留言 = MsgCenter,
        Order = OrderMsg,
        OrderMessage = OrderMsg,
        嘉立德订单留言 = OrderMsg,
        WW_ORDER = OrderMsg,
        AliExpress = OrderMsg,
        OrderManager = OrderMsg,
        Evaluation = OrderMsg,
        Product = OrderMsg,
        givePackEvalue = OrderMsg,
        wxGivePackEvalue = OrderMsg,
        WXIssueOrder = OrderMsg,
        SpecOrder = OrderMsg,
        BuyerView = MsgCenter
    }
}
