using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// 提交状态
    	/// </summary>
    	public enum SubmitStatus : byte
    	{
    	    /// <summary>
    	    /// 等待提交
    	    /// </summary>
    	    [Display(Name = "等待提交")]
    		Wait=0,
    	    /// <summary>
    	    /// 提交成功
    	    /// </summary>
    	    [Display(Name = "提交成功")]
    		Success=1,
    	    /// <summary>
    	    /// 提交失败
    	    /// </summary>
    	    [Display(Name = "提交失败")]
    		Fail=2,

            /// <summary>
            /// 已出库
            /// </summary>
            [Display(Name = "已出库")]
            Deliveried = 3
        }
}
