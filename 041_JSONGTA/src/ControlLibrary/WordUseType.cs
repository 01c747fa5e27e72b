using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 把白名单词用到店铺的方式
    /// </summary>
    public enum WordUseType
    {
        /// <summary>
        /// 仅补充词库（店铺已有的词保留）
        /// </summary>
        [Display(Name = "仅补充词库")]
        append,
        /// <summary>
        /// 全部替换
        /// </summary>
        [Display(Name = "全部替换")]
        replace
    }
}
