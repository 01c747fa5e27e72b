/*
 * Tracking coverage of a shipping method: whole route, domestic leg only, or none.
 */
using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// Starts at 1, so a default value of 0 matches no member.
    	/// </summary>
    	public enum TogisticsTrack
        {
            /// <summary>
            /// 全程有追踪
            /// </summary>
            [Display(Name = "全程有追踪")]
            Whole = 1,
            /// <summary>
            /// 国内有追踪
            /// </summary>
            [Display(Name = "国内有追踪")]
            Internal = 2,
            /// <summary>
            /// 全程无追踪
            /// </summary>
            [Display(Name = "全程无追踪")]
            No = 3,
        }
}
