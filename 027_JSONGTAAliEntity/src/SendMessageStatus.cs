using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// 发送留言状态
    	/// </summary>
    	public enum SendMessageStatus
    	{
    	    /// <summary>
    	    /// 不发留言
    	    /// </summary>
    		[Display(Name = "不发留言")]
    		NotSend=0,
    	    /// <summary>
    	    /// 等待发留言
    	    /// </summary>
    		[Display(Name = "等待发留言")]
    		WaitSend=1,
    	    /// <summary>
    	    /// 留言发送成功
    	    /// </summary>
    		[Display(Name = "留言发送成功")]
    		SendSuccess=2,
    	    /// <summary>
    	    /// 留言发送失败
    	    /// </summary>
    		[Display(Name = "留言发送失败")]
    		SendFail=3,
    	}
}
