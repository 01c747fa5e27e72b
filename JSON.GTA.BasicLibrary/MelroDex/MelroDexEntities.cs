/*
 * Defines the request and result shapes for the translation and image service. TranslateModel
 * carries one piece of text, its place in the product, its format and a language pair.
 * Imagetranslate names one image of an image task with its product and platform, and TaskResult
 * returns one item's outcome. TitleGenerate holds the inputs for a generated title.
 */
using JSON.GTA.API.Contract;

// 图片与文字翻译服务（MelroDex）的请求与结果
namespace JSON.GTA.BasicLibrary.MelroDex.Entity
{
    /// <summary>
    /// 要翻译的内容在商品中的位置
    /// </summary>
    public enum TaskTypeEnum
    {
        Title,
        Description,
        Attribute,
        Sku,
    }

    /// <summary>
    /// 原文格式
    /// </summary>
    public enum SourceTypeEnum
    {
        Text,
        Html,
    }

    public class TranslateModel
    {
        public TaskTypeEnum FieldType { get; set; }

        public SourceTypeEnum SourceFormat { get; set; }

        public string SourceText { get; set; }

        public LanguagesEnum SourceLang { get; set; }

        public LanguagesEnum TargetLang { get; set; }
    }

    /// <summary>
    /// 图片翻译任务中的一张图片；Idx 在任务中唯一，结果按它对回
    /// </summary>
    public class Imagetranslate
    {
        public int Idx { get; set; }

        public string ImageUrl { get; set; }

        public string ProductId { get; set; }

        public LanguagesEnum SourceLang { get; set; }

        public LanguagesEnum TargetLang { get; set; }

        public ShopType Platform { get; set; }
    }

    /// <summary>
    /// 任务中一项的结果（翻译后的图片地址或标题）；未完成时 result 为 null
    /// </summary>
    public class TaskResult
    {
        public int idx { get; set; }

        public string result { get; set; }
    }

    /// <summary>
    /// AI 生成标题的请求（字段名为服务的参数名）
    /// </summary>
    public class TitleGenerate
    {
        public long category_id { get; set; }

        public string language { get; set; }

        /// <summary>
        /// Unlike Imagetranslate.Platform, this is a plain string, not ShopType.
        /// </summary>
        public string Platform { get; set; }

        public string title { get; set; }

        /// <summary>
        /// 商品属性（JSON 对象）
        /// </summary>
        public string attributes { get; set; }

        public string CNAccount { get; set; }
    }

    /// <summary>
    /// 标题诊断的结果
    /// </summary>
    public class DiagnosisTitle
    {
    }
}
