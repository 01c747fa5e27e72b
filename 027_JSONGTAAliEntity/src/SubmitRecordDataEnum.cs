using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 发货记录提交数据枚举
    /// </summary>
    public enum SubmitRecordDataEnum
    {
        /// <summary>
        /// 物流方式
        /// </summary>
        [Display(Name = "物流方式")]
        LogisticsMode = 1,

        /// <summary>
        /// 物流公司
        /// </summary>
        [Display(Name = "物流公司")]
        LogisticsCompany = 20,

        /// <summary>
        /// 报关总价
        /// </summary>
        [Display(Name = "报关总价")]
        CustomsPrice = 30,


        /// <summary>
        /// 报关总重
        /// </summary>
        [Display(Name = "报关总重")]
        CustomsWeight = 40,

        /// <summary>
        /// 是否为上门揽收
        /// </summary>
        [Display(Name = "是否为上门揽收")]
        IsPickup = 50,

        /// <summary>
        /// 发货方式
        /// </summary>
        [Display(Name = "发货方式")]
        PickupType = 51,

        /// <summary>
        /// 国内快递运单号
        /// </summary>
        [Display(Name = "国内快递运单号")]
        DomesticTrackingNo = 60,

        /// <summary>
        /// 国内快递公司
        /// </summary>
        [Display(Name = "国内快递公司")]
        DomesticLogisticsCompany = 70,

        /// <summary>
        /// 销毁或者退回
        /// </summary>
        [Display(Name = "销毁或者退回")]
        IsRefund = 80
    }
}
