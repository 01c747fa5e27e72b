using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// 自动归档时间
    	/// </summary>
    	public enum SeparateOrderTime
    	{
    	    /// <summary>
    	    /// 不归档
    	    /// </summary>
    		[Display(Name="不自动归档")]
    		Not=0,
    	    /// <summary>
    	    /// 所有
    	    /// </summary>
    		[Display(Name = "所有订单")]
    		All=1,
    		/// <summary>
    		/// day10前
    		/// </summary>
    		[Display(Name = "十天以前")]
    		Day10=10,
    		/// <summary>
    		/// 1个月前
    		/// </summary>
    		[Display(Name = "1个月以前")]
    		Month1=11,

    	    /// <summary>
    	    /// 3月
    	    /// </summary>
    		[Display(Name = "3个月以前")]
    		Month3=3,
    	    /// <summary>
    	    /// 6月
    	    /// </summary>
    		[Display(Name = "6个月以前")]
    		Month6=6,
    		/// <summary>
    		/// 1年
    		/// </summary>
    		[Display(Name = "1年以前")]
    		Year1=12,
    	    /// <summary>
    	    /// 2年
    	    /// </summary>
    		[Display(Name = "2年以前")]
    		Year2=24,
    	    /// <summary>
    	    /// 5年
    	    /// </summary>
    		[Display(Name = "5年以前")]
    		Year5=60,
    	}
}
