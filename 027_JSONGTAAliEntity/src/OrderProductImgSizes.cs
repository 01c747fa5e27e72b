/*
 * Size of an order product's main image; the values 1 and 2 are ordinals for 100 and 200 pixels,
 * not pixel counts.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单产品主图尺寸
    /// </summary>
    public enum OrderProductImgSizes : byte
    {
        [Display(Name="默认")]
        Default=0,

        [Display(Name="100像素")]
        PixelsFor100=1,

        [Display(Name = "200像素")]
        PixelsFor200=2,

        /// <summary>
        /// Original is Byte.MaxValue, which is 255, and is labelled as needing more network
        /// resources.
        /// </summary>
        [Display(Name="原图(需要更多网络资源)")]
        Original=Byte.MaxValue
    }
}
