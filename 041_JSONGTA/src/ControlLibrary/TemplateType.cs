/*
 * Byte-backed template kinds: product = 0, then system attribute, custom attribute and mobile
 * description templates, numbered implicitly up to 3.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary
{
    public enum TemplateType : byte
    {
        [Display(Name = "产品模板")]
        ProductTemplate = 0,
        [Display(Name = "系统属性模板")]
        SystemAttrTemplate,
        [Display(Name = "自定义属性模板")]
        CustomAttrTemplate,
        [Display(Name = "手机描述模板")]
        MobilePhoneDescriptionTemplate,
    }
}
