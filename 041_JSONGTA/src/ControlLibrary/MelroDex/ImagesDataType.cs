/*
 * Image set kinds with Chinese Display labels: edited (Translate = 0), original and main image.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    public enum ImagesDataType
    {
        [Display(Name = "已编辑")]
        Translate,
        [Display(Name = "原图")]
        Initial,
        [Display(Name = "主图")]
        Main,
    }
}
