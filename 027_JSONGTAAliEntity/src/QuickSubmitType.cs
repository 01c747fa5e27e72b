using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// Byte-backed; QuickSubmit is 0, so an unset value means the preferred submit rather than
    	/// creating an online shipment.
    	/// </summary>
    	public enum QuickSubmitType : byte
        {
            /// <summary>
            /// 优选提交（发货单提交）
            /// </summary>
            [Display(Name = "优选提交")]
            QuickSubmit = 0,

            /// <summary>
            /// 创建线上发货
            /// </summary>
            [Display(Name = "创建线上发货")]
            QuickSubmitOld = 1
        }
}
