/*
 * Defines the submission states of warehouse (online shipping) orders as values 0 to 7, each with
 * a display name. The extra names are aliases that compile to the same number, and only the first
 * name of each value carries the Display attribute.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Entity.Warehouse
{
    /// <summary>
    /// 仓库（线上发货）订单的提交状态；其余名字是各处调用的同义名。
    /// </summary>
    public enum WarehouseSubmitStatus
    {
        [Display(Name = "未提交")]
        NoSubmit = 0,
        /// <summary>
        /// None and Waiting equal NoSubmit (0). Enum.ToString on 0 may return any of the three
        /// names, so a reflection lookup by that name can land on a member without a Display
        /// attribute.
        /// </summary>
        None = NoSubmit,
        Waiting = NoSubmit,
        [Display(Name = "提交成功")]
        Success = 1,
        SubmitSuccess = Success,
        Submited = Success,
        OnlineSuccess = Success,
        [Display(Name = "提交失败")]
        Failed = 2,
        SubmitFaile = Failed,
        Failure = Failed,
        [Display(Name = "已有运单号")]
        HasSubmitedTrackingNoSFG = 3,
        [Display(Name = "订单已完成")]
        OrderFinish = 4,
        [Display(Name = "已上传记录")]
        UploadRecorded = 5,
        [Display(Name = "未上传记录")]
        UploadNotRecord = 6,
        [Display(Name = "上传异常")]
        UploadException = 7,
    }
}
