using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    ///     打印状态
    /// </summary>
    public enum PrintState : byte
    {
        /// <summary>
        ///     等待中
        /// </summary>
        [Display(Name = "等待中")]
        Await = 0,

        /// <summary>
        ///     成功
        /// </summary>
        [Display(Name = "成功")]
        Succeed,

        /// <summary>
        ///     异常
        /// </summary>
        [Display(Name = "异常")]
        Abnormal,

        /// <summary>
        ///     取消
        /// </summary>
        [Display(Name = "取消")]
        Cancel,

        /// <summary>
        ///     全部状态
        /// </summary>
        [Display(Name = "全部状态")]
        All
    }
}
