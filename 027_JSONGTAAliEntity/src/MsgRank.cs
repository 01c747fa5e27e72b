using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 售后消息级别
    /// </summary>
    public enum MsgRank : byte
    {
        /// <summary>
        /// 白
        /// </summary>
        [Display(Name="白")]
        White = 0,

        /// <summary>
        /// 红
        /// </summary>
        [Display(Name = "红")]
        Red = 1,

        /// <summary>
        /// 橙
        /// </summary>
        [Display(Name = "橙")]
        Orange = 2,

        /// <summary>
        /// 绿
        /// </summary>
        [Display(Name = "绿")]
        Green = 3,

        /// <summary>
        /// 蓝
        /// </summary>
        [Display(Name = "蓝")]
        Blue = 4,

        /// <summary>
        /// 紫
        /// </summary>
        [Display(Name = "紫")]
        Purple = 5
    }
}
