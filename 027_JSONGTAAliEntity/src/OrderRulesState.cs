using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// All means no filter, so Enable and Disable are the only real rule states.
    /// </summary>
    public enum OrderRulesState : byte
    {
        /// <summary>
        /// 全部
        /// </summary>
        [Display(Name = "全部状态")]
        All=0,

        /// <summary>
        /// 启用
        /// </summary>
        [Display(Name = "启用")]
        Enable=1,

        /// <summary>
        /// 禁用
        /// </summary>
        [Display(Name = "禁用")]
        Disable = 2
    }
}
