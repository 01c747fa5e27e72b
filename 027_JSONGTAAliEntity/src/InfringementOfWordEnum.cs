using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 知识产权词检查
    /// </summary>
    public enum InfringementOfWordEnum :int
    {
        /// <summary>
        /// 服务器
        /// </summary>
        [Display(Name = "服务器")]
        Server=0,

        /// <summary>
        /// 本地
        /// </summary>
        [Display(Name = "本地")]
        Locality = 1

    }
}
