/*
 * Enumerations that select the kind of mail number, how orders are picked when mail numbers are
 * filled in bulk, and how logistics method names are displayed. Display attributes carry the
 * Chinese labels.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 邮件号的种类
    /// </summary>
    public enum ChinaPostNumberType
    {
        /// <summary>
        /// 平常小包
        /// </summary>
        [Display(Name = "平常小包")]
        PS = 0,
        /// <summary>
        /// 挂号小包
        /// </summary>
        [Display(Name = "挂号小包")]
        Serial = 1,
    }

    /// <summary>
    /// 批量填写邮件号时选取订单的方式
    /// </summary>
    public enum ChinaPostNumberFillType
    {
        [Display(Name = "未填写的")]
        Empty = 0,
        [Display(Name = "未分配的")]
        NonAssigned = 1,
        [Display(Name = "全部")]
        All = 2,
        [Display(Name = "全部重新填写")]
        Force = 3,
        [Display(Name = "随机")]
        Random = 4,
        /// <summary>
        /// The aliases from here on reuse existing values. Default, NoFilled, NoneNuber, HasNone
        /// and 仅填写单号为空的订单 all equal Empty (0), while AllPackage and 全部物流方式 equal All (2). Anything
        /// that sees only the number cannot tell aliases apart, and Enum.ToString may return any of
        /// the names for a shared value.
        /// </summary>
        Default = Empty,
        NoFilled = Empty,
        /// <summary>
        /// 13 is a separate value, not an alias of Empty.
        /// </summary>
        NumberIsEmpty = 13,
        NoneNuber = Empty,
        HasNone = Empty,
        HasNoneAndBuyerCancel = 5,
        HasNoneBuyerCancel = HasNoneAndBuyerCancel,
        AllPackage = All,
        AllPackageButException = 6,
        ChinaPostAirMail = 7,
        ShippingCarrierUsedIsChinaPost = ChinaPostAirMail,
        TrackingNumber = 8,
        Provider = 9,
        TrackingNumberProvider = 10,
        仅填写单号为空的订单 = Empty,
        仅填写已选中的物流方式 = 11,
        仅填写已选中的物流方式且为空的订单 = 12,
        全部物流方式 = All,
    }

    /// <summary>
    /// 物流方式名称的显示方式
    /// </summary>
    public enum LogisticsShowType
    {
        [Display(Name = "中文")]
        Chinese = 0,
        [Display(Name = "中英文")]
        ChineseEnglish = 1,
        [Display(Name = "中西文")]
        ChineseSpanish = 2,
        [Display(Name = "中法文")]
        ChineseFrench = 3,
        [Display(Name = "自定义")]
        Custom = 4,
        [Display(Name = "默认")]
        Default = 5,
        [Display(Name = "都显示")]
        Both = 6,
        [Display(Name = "唯一")]
        Unique = 7,
        [Display(Name = "不重复")]
        NoRepeat = 8,
        [Display(Name = "不显示")]
        Disable = 9,
    }
}
