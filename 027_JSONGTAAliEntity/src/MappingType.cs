/*
 * Picks how a buyer's chosen shipping option is matched to a service; zero keeps the buyer's
 * choice, and Auto is labelled as lowest freight cost.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum MappingType : int
    {
        /// <summary>
        /// 买家所选
        /// </summary>
        [Display(Name = "买家所选")]
        Manual = 0,
        /// <summary>
        /// 自动匹配
        /// </summary>
        [Display(Name = "运费最低")]
        Auto = 1,
        /// <summary>
        /// 按渠道名称匹配（买家所选物流名去掉“-”前的物流商后，找名称含它与发货城市的服务）
        /// </summary>
        [Display(Name = "按名称匹配")]
        ByPrefix = 2,
    }
}
