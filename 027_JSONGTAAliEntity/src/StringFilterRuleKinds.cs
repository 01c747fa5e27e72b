using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 筛选类型,(自动生成的枚举值,于 2016年4月19日 7:52:21 创建，正常情况下请不要修改此文件，如果你知道你在做什么,你可以修改，防止重复生成时被覆盖)
    /// </summary>
    [DataContract]
    public enum StringFilterRuleKinds : byte
    {
        /// <summary>
        /// 包含
        /// </summary>
        [Display(Name = "包含")] // 包含
        Include = 0,
        /// <summary>
        /// 不包含
        /// </summary>
        [Display(Name = "不包含")] // 不包含
        Exclusive = 1,
    }
}
