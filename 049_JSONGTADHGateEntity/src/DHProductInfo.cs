/*
 * Enums describing listing and shipping choices and order states. Display names give the UI
 * labels, and on the order-status enum each EnumMember value is the decimal text of the member's
 * number, so serialized text and numeric value agree. DHOrderStatus holds six-digit platform codes
 * plus two negative members that have no EnumMember or Display attribute. No member of
 * DHOrderStatus, DelvieryMode or CollectType has the value 0, so default instances of those enums
 * match no named member.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// 商品定价形式：sellByLot（按批出售）、sellByPiece（按件出售）
    /// </summary>
    public enum SoldInEnum
    {
        /// <summary>
        /// The values are explicit, so a stored or serialized integer keeps its meaning even if the
        /// members are reordered.
        /// </summary>
        sellByLot = 0,
        /// <summary>
        /// No other value is named, so an integer other than 0 or 1 casts to an unnamed SoldInEnum
        /// without any error.
        /// </summary>
        sellByPiece = 1
    }
    /// <summary>
    /// 无法投递订单的处理方式：0，退回给发货人；1，销毁
    /// </summary>
    public enum UndeliverableDecision : byte
    {

        /// <summary>
        /// The Display names are labels only; the stored value is the byte 0 or 1 stated in the
        /// summary.
        /// </summary>
        [Display(Name = "退回")]
        Sendback = 0,
        /// <summary>
        /// Destruction is 1, and a zeroed byte field therefore reads as Sendback.
        /// </summary>
        [Display(Name = "销毁")]
        Destruction = 1
    }
    /// <summary>
    /// 投递模式分：all:订单全投,part:拆分投递
    /// </summary>
    public enum  DelvieryMode:byte
    {
      /// <summary>
      /// The numbering starts at 1, so an unset DelvieryMode field holds 0, which is neither All
      /// nor Part, and callers must treat it as not chosen.
      /// </summary>
      All = 1,
      /// <summary>
      /// Part is 2; the byte base type means anything that stores these values needs only a single
      /// byte.
      /// </summary>
      Part =2
    }

    
    /// <summary>
    /// 揽件方式1	上门揽收，2	自送
    /// </summary>
    public enum CollectType : byte
    {
        /// <summary>
        /// The numbering starts at 1 here as well, so default(CollectType) is 0 and has no Display
        /// label.
        /// </summary>
        [Display(Name="上门揽收")]
        LanShou=	1,
        /// <summary>
        /// Value 2 stands for self-delivery, and any lookup by Display name gives the label shown
        /// here.
        /// </summary>
        [Display(Name = "自送")]
          SinceSend=	2
    }

    /// <summary>
    /// 订单状态
    /// 100全部111100订单撤销101003等待买卖家付款（物流收件时）102001买家已付款，等待平台确认（物流收件时）103001等待发货（物流收件时）105001买家申请退款，等待协商结果（物流收件时）103002已部分发货（物流收件时）105002退款协议已达成110001已发货（物流收件时）111001
    /// 订单取消101009等待买家确认收货（物流收件时）106001退款/退货协商中，等待协议达成（物流收件时）105003部分退款后，等待发货（物流收件时）111002交易取消102006已确认收货（物流收件时）106002买家投诉到平台（物流收件时）105004买家取消退款申请（物流收件时）111003卖家取消退款申请
    /// 102007超过预定期限，自动付款（物流收件时）106003协议已达成，执行中（物流收件时）102111交易成功（物流收件时）111004交易成功
    /// </summary>
    public enum DHOrderStatus
    {
        /// <summary>
        /// 订单取消
        /// </summary>
        [EnumMember(Value = "111000")]
        [Display(Name = "订单取消")]
        OrderCancellation = 111000,
        /// <summary>
        /// 等待买家付款
        /// </summary>
        [EnumMember(Value = "101003")]
        [Display(Name = "等待买家付款")]
        WaitingForBuyersPayShippingDo = 101003,
        /// <summary>
        /// 买家已付款，等待平台确认
        /// </summary>
        [EnumMember(Value="102001")]
        [Display(Name = "买家已付款，等待平台确认")]
        TheBuyerHasPaidButMoneyHasNotBeenToDHgate = 102001,
        /// <summary>
        /// 等待发货
        /// </summary>
        [EnumMember(Value = "103001")]
        [Display(Name = "等待发货")]
        TheSellerShippedReady = 103001,
        /// <summary>
        /// 买家申请退款，等待协商结果
        /// </summary>
        [EnumMember(Value = "105001")]
        [Display(Name = "买家申请退款，等待协商结果")]
        TheSellerBeforeDeliveryWaitingRefundAgreement = 105001,
        /// <summary>
        /// 退款协议已达成
        /// </summary>
        [EnumMember(Value = "105002")]
        [Display(Name = "退款协议已达成")]
        TheSellerBeforeDeliveryRefundAgreementHasBeenReached = 105002,
        /// <summary>
        /// 部分退款后，等待发货
        /// </summary>
        [EnumMember(Value = "105003")]
        [Display(Name = "部分退款后，等待发货")]
        AfterAPartialRefundTheSellerShippedPreparation = 105003,
        /// <summary>
        /// 买家取消退款申请
        /// </summary>
        [EnumMember(Value = "105004")]
        [Display(Name = "买家取消退款申请")]
        BuyersCancelYourRefundRequest = 105004,
        /// <summary>
        /// 已部分发货
        /// </summary>
        [EnumMember(Value = "103002")]
        [Display(Name = "已部分发货")]
        SellerShippedPartially = 103002,
        /// <summary>
        /// 等待买家确认收货
        /// </summary>
        [EnumMember(Value = "101009")]
        [Display(Name = "等待买家确认收货")]
        TheSellerHasShippedWaitingForConfirmation = 101009,
        /// <summary>
        /// 退款/退货协商中，等待协议达成
        /// </summary>
        [EnumMember(Value = "106001")]
        [Display(Name = "退款/退货协商中，等待协议达成")]
        WaitAgreementConfirmed = 106001,
        /// <summary>
        /// 买家投诉到平台
        /// </summary>
        [EnumMember(Value = "106002")]
        [Display(Name = "买家投诉到平台")]
        BuyersComplainedToDHgatePlatform = 106002,
        /// <summary>
        /// 协议已达成，执行中
        /// </summary>
        [EnumMember(Value = "106003")]
        [Display(Name = "协议已达成，执行中")]
        AgreementHasBeenReached = 106003,
        /// <summary>
        /// 已确认收货
        /// </summary>
        [EnumMember(Value = "102006")]
        [Display(Name = "已确认收货")]
        BuyerToConfirmReceiptOfTheGoods = 102006,
        /// <summary>
        /// 超过预定期限，自动付款
        /// </summary>
        [EnumMember(Value = "102007")]
        [Display(Name = "超过预定期限，自动付款")]
        ExceedsAPredeterminedDeadlineAutomaticPayments = 102007,
        /// <summary>
        /// 交易成功
        /// </summary>
        [EnumMember(Value = "102111")]
        [Display(Name = "交易成功")]
        TradingSuccess = 102111,
        /// <summary>
        /// 交易关闭
        /// </summary>
        [EnumMember(Value = "111111")]
        [Display(Name = "交易关闭")]
        TradingClose = 111111,
        /// <summary>
        /// 交易成功，等待评价（DHPackageProduct 视为已发货；这些文件中没有它的平台代码）
        /// </summary>
        TradingWaitingForAppraisal = -1,
        /// <summary>
        /// 拒绝发货（DHPackageProduct 视为已发货；这些文件中没有它的平台代码）
        /// </summary>
        RefusedToSend = -2
    }

    /// <summary>
    /// 平台发货状态 ，0未发货，1已发货，2部分发货
    /// </summary>
    public enum DHShippingStatus : byte
    {
        /// <summary>
        /// 未发货
        /// </summary>
        [Display(Name = "未发货")]
        Unshipped = 0,
        /// <summary>
        /// 已发货
        /// </summary>
        [Display(Name = "已发货")]
        Shipped = 1,
        /// <summary>
        /// 部分发货
        /// </summary>
        [Display(Name = "部分发货")]
        PartShipped = 2,
        /// <summary>
        /// 异常，提交失败
        /// </summary>
        [Display(Name = "提交出错")]
        Error =3
    }

}
