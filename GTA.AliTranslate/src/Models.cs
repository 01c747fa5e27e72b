/*
 * Plain data types for a translation service client: a usage-type enum with display names, records
 * for usage amounts and account balance, and the request and result items of a white-background
 * image task.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GTA.AliTranslate.Models.Enums;

namespace GTA.AliTranslate.Models.Enums
{
    /// <summary>
    /// 翻译服务的用量类型
    /// </summary>
    public enum TranslateEnum
    {
        /// <summary>
        /// Each Display name gives the text shown for that usage type.
        /// </summary>
        [Display(Name = "文本翻译")]
        Text,
        [Display(Name = "图片翻译")]
        Image,
        [Display(Name = "标题诊断")]
        DiagnosisTitle,
        [Display(Name = "标题优化")]
        OptimizationTitle,
        [Display(Name = "图片白底")]
        MattingImage,
        [Display(Name = "翻译")]
        Translate,
        [Display(Name = "eBay翻译")]
        Ebay,
        [Display(Name = "淘宝翻译")]
        TaobaoTranslate,
        [Display(Name = "人工翻译")]
        TranslateByHand,
        [Display(Name = "阿里词库")]
        WordByAli,
        [Display(Name = "记忆库")]
        WordByMemory,
        [Display(Name = "总词库")]
        WordByTotal,
        [Display(Name = "修正")]
        BlastingMachine,
    }
}

namespace GTA.AliTranslate.Models
{
    /// <summary>
    /// 一次（或一天）的翻译用量
    /// </summary>
    public class SummaryModel
    {
        /// <summary>
        /// The moment or day this usage amount belongs to.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Which kind of usage Quantity counts.
        /// </summary>
        public TranslateEnum Type { get; set; }

        /// <summary>
        /// 字符数（图片为张数）
        /// </summary>
        public int Quantity { get; set; }
    }

    /// <summary>
    /// 翻译服务的余额
    /// </summary>
    public class UserDepositModel
    {
        /// <summary>
        /// 余额（万分之一元）
        /// </summary>
        public long Deposit { get; set; }

        /// <summary>
        /// 已使用的字符数
        /// </summary>
        public long CharactersUsed { get; set; }

        /// <summary>
        /// Divided by 10000 as a double and printed with four decimals: 123456 gives "12.3456" and
        /// 5 gives "0.0005".
        /// </summary>
        public override string ToString()
        {
            return (Deposit / 10000d).ToString("0.0000");
        }
    }
}

namespace GTA.AliTranslate.SdkModel
{
    /// <summary>
    /// 一张做白底的图片：原图和处理后的图（先为提交后的键，完成后为本地文件）
    /// </summary>
    public class PicturesOfWhiteEntity
    {
        /// <summary>
        /// Address of the source image sent for processing.
        /// </summary>
        public string ImageUrl { get; set; }

        public string OpaqueUrl { get; set; }

        /// <summary>
        /// 图片的类别（白底图任务处理的是产品实拍图，默认 PhotographedImage）
        /// </summary>
        public ImageTpye Type { get; set; }
    }

    /// <summary>
    /// 白底图任务中图片的类别
    /// </summary>
    public enum ImageTpye
    {
        /// <summary>
        /// 产品实拍图（做成白底图的原图）
        /// </summary>
        PhotographedImage = 0,
    }

    /// <summary>
    /// 白底图任务中一张图片的结果
    /// </summary>
    public class PicturesOfWhiteResult
    {
        /// <summary>
        /// 提交的原图的键
        /// </summary>
        public string InitialOssKey { get; set; }

        /// <summary>
        /// The processed image for the original named by InitialOssKey.
        /// </summary>
        public string WhiteIImageUrl { get; set; }

        /// <summary>
        /// 失败的原因，成功时为空
        /// </summary>
        public string Exception { get; set; }
    }
}
