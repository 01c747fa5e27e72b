using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Byte-backed template kind: system property (0) or custom property (1).
    /// </summary>
    public enum TemplateType : byte
    {
        /// <summary>
        /// 系统属性
        /// </summary>
        [Display(Name = "系统属性")]
        SysProperty = 0,

        /// <summary>
        /// 自定义属性
        /// </summary>
        [Display(Name = "自定义属性")]
        CustomProperties = 1
    }
}
