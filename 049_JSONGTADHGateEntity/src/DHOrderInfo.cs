using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.DHGate.Entity
{
    public enum DHOrderLocalStatus:byte
    {
        /// <summary>
        /// 其它订单
        /// </summary>
        [Display(Name = "其它订单")]
        Other = 0,

        /// <summary>
        /// 等待发货
        /// </summary>
        [Display(Name = "等待发货")]
        WaitSend=1,
        /// <summary>
        /// 打包发货
        /// </summary>
        [Display(Name="打包发货")]
        PackDelivery=2,

        /// <summary>
        /// 已发货
        /// </summary>
        [Display(Name = "已发货")]
        SendOff=3,

        /// <summary>
        /// 已完成
        /// </summary>
        [Display(Name = "已完成订单")]
        Finish=4
    }
    public static class DataBaseType
    {
         public const int OrderDB=1;
    }
}
