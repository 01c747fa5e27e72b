/*
 * Plain UI models: a tracking event whose description can be replaced, the flags enum of email
 * template parameters, an image entry for batch editing, a failed print record and inventory alert
 * settings. EmailParameters is the part other code depends on. Each single value is one bit whose
 * display name forms a placeholder, and named combinations describe what a sending context
 * supplies.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 包裹轨迹中的一条
    /// </summary>
    public class LogisticsTrackingResult
    {
        public LogisticsTrackingResult(DateTime eventDate, string eventDesc, LogisticsTrackingStatus status)
        {
            EventDate = eventDate;
            EventDesc = eventDesc;
            Status = status;
        }

        public DateTime EventDate { get; private set; }

        /// <summary>
        /// 事件说明（可换成译文）
        /// </summary>
        public string EventDesc { get; set; }

        public LogisticsTrackingStatus Status { get; private set; }
    }

    /// <summary>
    /// 邮件模板中可插入的参数；各发信处以组合值给出它提供的参数
    /// </summary>
    [Flags]
    public enum EmailParameters : long
    {
        /// <summary>
        /// Single values take bits 0 through 19, one each; SendEmailTask.AllParameters keeps
        /// exactly these, and the Display name is the text inside the {…} placeholder.
        /// </summary>
        [Display(Name = "买家名称")]
        UserName = 1,
        [Display(Name = "买家邮箱")]
        EmailAddress = 1 << 1,
        [Display(Name = "买家信息")]
        BuyerInfo = 1 << 2,
        [Display(Name = "订单号")]
        OrderId = 1 << 3,
        [Display(Name = "产品")]
        Product = 1 << 4,
        [Display(Name = "国家")]
        Country = 1 << 5,
        [Display(Name = "收货地址")]
        ReceiveAddress = 1 << 6,
        [Display(Name = "收货公司")]
        ReceiveCompany = 1 << 7,
        [Display(Name = "收货手机")]
        ReceiveMobile = 1 << 8,
        [Display(Name = "收货电话")]
        ReceivePhone = 1 << 9,
        [Display(Name = "物流方式")]
        LogisticName = 1 << 10,
        [Display(Name = "物流公司")]
        LogisticsCompany = 1 << 11,
        [Display(Name = "跟踪号")]
        TrackNumber = 1 << 12,
        [Display(Name = "运单号")]
        TrackingNumber = 1 << 13,
        [Display(Name = "物流轨迹")]
        TrackInfomation = 1 << 14,
        [Display(Name = "物流信息")]
        LogisticInfo = 1 << 15,
        [Display(Name = "店铺信息")]
        ShopInfo = 1 << 16,
        [Display(Name = "落款")]
        Side = 1 << 17,
        [Display(Name = "正文")]
        Content = 1 << 18,
        [Display(Name = "当前日期")]
        CurrentDate = 1 << 19,

        /// <summary>
        /// Each combination lists what one sending context provides; AliOrder, for example, covers
        /// buyer, order and address fields but none of the logistics ones.
        /// </summary>
        AliOrder = OrderId | UserName | EmailAddress | BuyerInfo | Product | Country | ReceiveAddress | ReceiveCompany | ReceiveMobile | ReceivePhone | ShopInfo | Side | Content | CurrentDate,
        AliBuyerManage = UserName | EmailAddress | BuyerInfo | Country | ShopInfo | Side | Content | CurrentDate,
        TradeTaggingManage = UserName | EmailAddress | BuyerInfo | OrderId | Country | ShopInfo | Side | Content | CurrentDate,
        /// <summary>
        /// (1 &lt;&lt; 20) - 1 equals 1048575, which sets bits 0 through 19, that is, every single
        /// value above; a new single value at bit 20 would need this bound raised.
        /// </summary>
        All = (1 << 20) - 1,
    }

    /// <summary>
    /// 批量编辑的一张图片；IsLowQuality 为平台标出的低质量图
    /// </summary>
    public class EditImageInfoModel
    {
        public EditImageInfoModel(string imageUrl, bool isLowQuality)
        {
            ImageUrl = imageUrl;
            IsLowQuality = isLowQuality;
        }

        public string ImageUrl { get; private set; }

        public bool IsLowQuality { get; private set; }
    }

    /// <summary>
    /// 打印失败的一个订单包裹
    /// </summary>
    public class PrintFailedOrderDetail
    {
        public string OrderId { get; set; }

        public string TrackNumber { get; set; }

        /// <summary>包裹号</summary>
        public string PacketId { get; set; }

        /// <summary>物流商与渠道</summary>
        public string Channel { get; set; }

        /// <summary>失败原因</summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// 库存预警设置：按最近 AvgDay 天的日均销量与采购周期 ProcurementDay 预警
    /// </summary>
    public class InventorySetting
    {
        public InventorySetting()
        {
            // Both windows default to 7 days when a setting is created.
            AvgDay = 7;
            ProcurementDay = 7;
        }

        public int AvgDay { get; set; }

        public int ProcurementDay { get; set; }
    }
}
