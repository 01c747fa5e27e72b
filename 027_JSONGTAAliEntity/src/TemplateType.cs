/*
 * Kinds of property template, stored in a byte; several names share one value.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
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
        CustomProperties = 1,

        /// <summary>
        /// 目的国模板
        /// </summary>
        目的国模板 = 2,

        // 调用方所用的名字
        SystemTemplate = SysProperty,
        /// <summary>
        /// Aliases compare equal to their target, e.g. 系统属性 == SysProperty, so ToString on a shared
        /// value may return any of its names.
        /// </summary>
        SysPropertyTemplate = SysProperty,
        系统属性 = SysProperty,
        CustomTemplate = CustomProperties,
        CustomAttr = CustomProperties,
        自定义属性 = CustomProperties
    }
}
