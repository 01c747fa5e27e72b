using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 是否已引用图片
    /// </summary>
    public enum HasReferenceImage : byte
    {
        /// <summary>
        /// 所有图片
        /// </summary>
        [Display(Name="所有图片")]
       ALL=0,

       /// <summary>
       /// 已引用图片
       /// </summary>
       [Display(Name="已引用图片")]
        ReferenceImage=1,

       /// <summary>
       /// 未引用图片
       /// </summary>
       [Display(Name="未引用图片")]
        NotReferenceImage=2 
    }
}
