/*
 * Lists the custom arguments that can be inserted into a sent message, such as order ids, buyer
 * name, tracking numbers or order count. Each member carries an English Display name as its key.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views.Message {
    /// <summary>
    /// 发送消息自定义参数
    /// </summary>
    public enum ArgumentsEnum {
      [Display(Name="NickName")] 网店别名,
      [Display(Name="DisplayName")] 网店附加信息, 
      [Display(Name = "OrderIds")]订单号,
      [Display(Name = "BuyerName")]买家名称, 
      [Display(Name = "LogisticsCompanys")]物流公司, 
      [Display(Name = "TrackingNumbers")]追踪号, 
      [Display(Name = "PostAccountId")]协议账号, 
      [Display(Name="PackageStatus")]包裹状态, 
      [Display(Name="PackageLaseEventTime")]包裹最新事件时间, 
      [Display(Name="PackageLaseEventMessage")]包裹最新事件, 
      [Display(Name = "BuyerId")]买家Id,
      [Display(Name="OrderCount")]订单数
    }
}
