/*
 * Lists the ID document types that can be chosen at registration, each with a display name.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 注册时的证件类型
    /// </summary>
    public enum IDType : byte
    {
        [Display(Name = "身份证")]
        IdentityCard,
        [Display(Name = "营业执照")]
        CompanyCard,
    }
}
