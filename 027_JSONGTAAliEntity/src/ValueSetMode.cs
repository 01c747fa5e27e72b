namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// 赋值模式
    	/// </summary>
    	public enum ValueSetMode
    	{
    	    /// <summary>
    	    /// 更改
    	    /// </summary>
    		Update=0,
    	    /// <summary>
    	    /// 添加
    	    /// </summary>
    		Add=1,
    	    /// <summary>
    	    /// 移除
    	    /// </summary>
    		Remove=2,
    	}
}
