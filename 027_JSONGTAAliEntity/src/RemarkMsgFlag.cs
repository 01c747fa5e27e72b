namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// 备注和留言类型
    	/// </summary>
    	public enum RemarkMsgFlag
    	{
    		/// <summary>
    		/// None
    		/// </summary>
    		None=0,
    		/// <summary>
    		/// Remark
    		/// </summary>
    		Remark=1,
    		/// <summary>
    		/// Msg
    		/// </summary>
    		Msg=2,
    		/// <summary>
    		/// RemarkAndMsg
    		/// </summary>
    		RemarkAndMsg=3,
    	}
}
