using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Message list filters. All and Custom are filter modes rather than message states. NoReply
    /// means unhandled, which is separate from Read and Unread, so one message can fit both.
    /// </summary>
    public enum MsgCategoryState : byte
    {
        /// <summary>
        /// 所有
        /// </summary>
        [Display(Name = "所有留言")]
        All = 0,

        /// <summary>
        /// 未读
        /// </summary>
        [Display(Name = "未读留言")]
        Unread = 1,

        /// <summary>
        /// 已读
        /// </summary>
        [Display(Name = "已读留言")]
        Read = 2,

        /// <summary>
        /// 未处理
        /// </summary>
        [Display(Name = "未处理留言")]
        NoReply = 3,

        /// <summary>
        /// 自定义
        /// </summary>
        [Display(Name = "自定义")]
        Custom = 4
    }
}
