/*
 * Byte-backed image options with Chinese Display labels: WatermarkType chooses a text or image
 * watermark, and DownloadImagesType names four image actions.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary.Watermark
{
    ///<summary>  
    /// 图片类别  
    /// </summary>  
    public enum WatermarkType : byte
    {
        [Display(Name = "文字")]
        Text = 0,
        [Display(Name = "图片")]
        Image = 1
    }

    //1:下载,2:一键美图,3:翻译图片,4:编辑图片
    public enum DownloadImagesType : byte
    {
        /// <summary>
        /// DownloadImagesType starts at 1, so its default value of zero matches none of its
        /// members.
        /// </summary>
        [Display(Name = "下载图片")]
        DownloadImage = 1,
        [Display(Name = "一键美图")]
        PrettyPictures = 2,
        [Display(Name = "翻译图片")]
        TranslationImage = 3,
        [Display(Name = "编辑图片")]
        EditorImage = 4
    }
}
