using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    ///     标记方式
    /// </summary>
    public enum SubmitType
    {
        /// <summary>
        ///     提交速卖通并留言
        /// </summary>
        [Display(Name = "提交速卖通并留言", Description = "留言")]
        SubmitSmtAndMessage = 0,

        /// <summary>
        ///     提交速卖通并标记虚假发货
        /// </summary>
        [Display(Name = "提交速卖通并标记虚假发货", Description = "虚假发货")]
        SubmitSmtAndMark = 1
    }
}
