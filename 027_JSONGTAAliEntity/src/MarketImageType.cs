/*
 * Kind of marketing image; None is zero and has no label, one is a white-background image and two
 * is a scene image.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum MarketImageType : int
    {
        None=0,
        /// <summary>
        /// 白底图
        /// </summary>
        [Display(Name = "白底图")]
        WhiteImage=1,

        /// <summary>
        /// 场景图
        /// </summary>
        [Display(Name = "场景图")]
        MarketImage=2
    }
}
