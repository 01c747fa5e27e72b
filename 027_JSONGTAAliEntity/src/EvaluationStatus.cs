using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Stored as a byte. Error and NotEvaluation are distinct: one records a failed attempt, the
    /// other a deliberate skip.
    /// </summary>
    public enum EvaluationStatus : byte
    {
        /// <summary>
        /// 待评价
        /// </summary>
        [Display(Name = "待评价")]
        Wait = 0,
        /// <summary>
        /// 已评价
        /// </summary>
        [Display(Name = "已评价")]
        Completed = 1,
        /// <summary>
        /// 评价出错
        /// </summary>
        [Display(Name = "评价出错")]
        Error = 2,
        /// <summary>
        /// 暂不评价
        /// </summary>
        [Display(Name = "暂不评价")]
        NotEvaluation = 3
    }
}
