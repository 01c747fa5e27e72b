using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// Shipping service level; Standard is 0 and so is the default for an unset field.
    	/// </summary>
    	public enum ServiceRank
    	{
    	    /// <summary>
    	    /// 标准
    	    /// </summary>
    	    [Display(Name = "标准")]
    		Standard=0,
    	    /// <summary>
    	    /// 经济
    	    /// </summary>
    	    [Display(Name = "经济")]
    		Economy=1,
    	    /// <summary>
    	    /// 快速
    	    /// </summary>
    	    [Display(Name = "快速")]
    		Quick=2,
    	}
}
