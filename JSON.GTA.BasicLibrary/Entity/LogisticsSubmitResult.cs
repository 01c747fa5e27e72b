/*
 * Data carrier between a logistics submission or refresh and the code that updates the package
 * afterwards. Besides the outcome and message, it holds the channel, carrier and account used, and
 * the numbers a carrier issues. It also holds the weight, declared value, insurance and declared
 * products, the postal account, and the domestic leg with its sender and address ids. The class
 * does no checking, and every field is settable.
 */
using System.Collections.Generic;
using JSON.GTA.Entity.Warehouse;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 一个包裹提交物流（或刷新物流信息）后的结果：成功与否，以及要写回包裹的渠道、运单号、面单号、
    /// 申报、地址等信息。未返回的字段为空，调用方保留包裹原值。
    /// </summary>
    public class LogisticsSubmitResult
    {
        /// <summary>
        /// IsSuccess starts false, so a result filled in field by field reads as failed until
        /// IsSuccess is set.
        /// </summary>
        public LogisticsSubmitResult()
        {
        }

        /// <summary>
        /// For example, new LogisticsSubmitResult(false, message) gives a failure whose other
        /// fields keep their defaults, with DomesticLogisticsCompanyId still -1.
        /// </summary>
        public LogisticsSubmitResult(bool isSuccess, string errorMessage)
        {
            this.IsSuccess = isSuccess;
            this.ErrorMessage = errorMessage;
        }

        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        #region 渠道
        /// <summary>
        /// 速卖通发货的物流方式（卖家物流方式的 SeqId），大于 0 时优先于渠道代码
        /// </summary>
        public long AliShippingWayId { get; set; }

        /// <summary>
        /// 渠道代码（线上发货时为线上物流服务代码；境外段为“境内&amp;境外”）
        /// </summary>
        public string ChnanelCode { get; set; }

        public string ChannelName { get; set; }

        /// <summary>
        /// 线上物流服务（首选渠道）Id
        /// </summary>
        public int LogisticsServiceId { get; set; }

        /// <summary>
        /// 物流方式为 Other 时的追踪网址
        /// </summary>
        public string OtherShippingInfo { get; set; }

        public string LogisticsCarrier { get; set; }
        #endregion

        #region 物流商
        /// <summary>
        /// 物流商编号（线上发货的物流商为 MSOrderBLL.MaxPageCount）
        /// </summary>
        public int LogisticsCompanyId { get; set; }

        public string LogisticsCompanyName { get; set; }

        public string LogisticsCompanyCode { get; set; }

        /// <summary>
        /// 提交所用的物流商账号
        /// </summary>
        public int ForecastCompanysAccountId { get; set; }
        #endregion

        #region 单号
        public long TradeOrderId { get; set; }

        public string TrackingNo { get; set; }

        public string PrintNo { get; set; }

        public string RefreshNo { get; set; }

        /// <summary>
        /// 物流商内部单号（线上物流订单号）
        /// </summary>
        public string InsideNo { get; set; }

        public string MoreReferenceNo { get; set; }
        #endregion

        #region 重量、申报、保险
        public double? Weight { get; set; }

        public double? DeclareValue { get; set; }

        public bool IsInsure { get; set; }

        /// <summary>
        /// Unlike Weight and DeclareValue, this is not nullable, so an unset insurance value reads
        /// as 0.
        /// </summary>
        public double InsuranceValue { get; set; }

        /// <summary>
        /// This is null unless a caller assigns a list.
        /// </summary>
        public List<DeclareProduct> Products { get; set; }
        #endregion

        #region 邮政账号
        public string PostAccountId { get; set; }

        public string PostAccountName { get; set; }

        public string PostAccountAddress { get; set; }

        public string PostReturnAddress { get; set; }
        #endregion

        #region 线上发货的国内段与地址
        public string SendName { get; set; }

        public string SendPhone { get; set; }

        public string DomesticTrackingNo { get; set; }

        /// <summary>
        /// -1 表示用 DomesticLogisticsCompany 的名字
        /// </summary>
        public long DomesticLogisticsCompanyId { get; set; } = -1;

        public string DomesticLogisticsCompany { get; set; }

        /// <summary>
        /// The three address ids and TradeOrderId default to 0 when not set.
        /// </summary>
        public long SendAddressId { get; set; }

        public long PickupAddressId { get; set; }

        public long RefundAddressId { get; set; }

        public bool IsPickup { get; set; }

        /// <summary>
        /// 无法投递时退回（否则销毁）
        /// </summary>
        public bool IsRefund { get; set; }
        #endregion
    }
}
