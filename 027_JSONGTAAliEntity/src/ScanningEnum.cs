using System;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    ///     出库扫描枚举
    /// </summary>
    [Serializable]
    public enum ScanningOrder
    {
        /// <summary>
        ///     手动输入
        /// </summary>
        [Display(Name = "手动输入")]
        ManuallyEnter = 0,

        /// <summary>
        ///     运单号
        /// </summary>
        [Display(Name = "运单号")]
        OnlyTracking = 1,

        /// <summary>
        ///     运单号和重量
        /// </summary>
        [Display(Name = "运单号和重量")]
        TrackingNumber = 2,

        /// <summary>
        ///     条形码扫描枪：包裹号和重量
        /// </summary>
        [Display(Name = "包裹号和重量")]
        packAndWeigth = 3,

        /// <summary>
        ///     条形码扫描枪 ：包裹号和追踪号
        /// </summary>
        [Display(Name = "包裹号和追踪号")]
        packAndTrack = 4,


        /// <summary>
        ///     条形码扫描枪 ：包裹号、追踪号和重量
        /// </summary>
        [Display(Name = "包裹号、追踪号和重量")]
        packAndTrackAndWeigth = 5
    }

    /// <summary>
    ///     扫描类型枚举
    /// </summary>
    public enum ScanningType
    {
        /// <summary>
        /// Scan by logistics tracking number. Members have no explicit values, so this is 0 and the
        /// next is 1; reordering changes stored values.
        /// </summary>
        物流单号,

        /// <summary>
        /// Scan by package number, value 1.
        /// </summary>
        包裹号
    }
}
