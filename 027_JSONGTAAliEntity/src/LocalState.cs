/*
 * Local editing state of a product; None carries no display label, while the others are labelled
 * changed, draft, recycle bin, publish failures and other.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum LocalState : int
    {
        None = 0,
        [Display(Name = "修改过")]
        Changed = 1,
         [Display(Name ="草稿")]
        Draft = 2,
          [Display(Name="回收站")]
        Delete = 3,
         [Display(Name = "发布失败")]
        PublishFail = 4,
         [Display(Name = "发布失败-活动中")]
        PublishFailError = 5,
         [Display(Name = "其他")]
        Other = 6
    }

}
