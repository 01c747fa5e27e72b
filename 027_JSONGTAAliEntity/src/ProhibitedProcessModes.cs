using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// 禁运处理方式
    	/// </summary>
    	public enum ProhibitedProcessModes
    	{
    	    /// <summary>
    	    /// 忽略
    	    /// </summary>
    		Ignore=0,
    	    /// <summary>
    	    /// 提醒
    	    /// </summary>
    		Remind=1,
    	    /// <summary>
    	    /// 禁运
    	    /// </summary>
    		Exception=2,
    	    /// <summary>
    	    /// 过滤（去掉违禁词后发布）
    	    /// </summary>
    		Filter=3,
    	}
}
