using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// Listing states for a product. Values are fixed by number, not by order: unknown is 5
    	/// though declared last, and 6 and 7 follow it, so keep existing numbers when adding
    	/// members.
    	/// </summary>
    	public enum ProductOnlineState
    	{
    	    /// <summary>
    	    /// onSelling
    	    /// </summary>
    	    [Display(ResourceType = typeof(RSEntity), Name = "ProductOnlineStateForOnSelling")]
    		onSelling=0,
    	    /// <summary>
    	    /// offline
    	    /// </summary>
    	    [Display(ResourceType = typeof(RSEntity), Name = "ProductOnlineStateForOffline")]
    		offline=1,
    	    /// <summary>
    	    /// auditing
    	    /// </summary>
    	    [Display(ResourceType = typeof(RSEntity), Name = "ProductOnlineStateForAuditing")]
    		auditing=2,
    	    /// <summary>
    	    /// editingRequired
    	    /// </summary>
    	    [Display(ResourceType = typeof(RSEntity), Name = "ProductOnlineStateForEditingRequired")]
    		editingRequired=3,
    	    /// <summary>
    	    /// service_delete
    	    /// </summary>
    	    [Display(Name  = "违规删除")]
    		service_delete=4,
            /// <summary>
            /// draft_box 草稿箱
            /// </summary>
    		[Display(Name = "草稿箱")]
    		draft_box = 6,
            /// <summary>
            /// draft_1688box 1688专供产品 ， 此类型产品 不需要 修改 ，
            /// </summary>
            [Display(Name = "1688专供产品")]
    		draft_1688box=7,
    	    /// <summary>
    	    /// unknown 未知
    	    /// </summary>
    	    [Display(Name = "未知")]
    		unknown=5,
    	}
}
