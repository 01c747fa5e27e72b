/*
 * Data model for promotion watermarks. A style gives a canvas size, a background and text areas
 * placed on that canvas, and a promotion supplies the logo, discount and custom texts that fill
 * them. Watermarker scales each area from the canvas to the target image. GetStyle is excluded
 * from Xml and Json serialization, so a loaded promotion draws nothing until the loader assigns
 * it. WatermarkPromotion validates itself through IDataErrorInfo for data binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace JSON.GTA.WatermarkTemplate
{
    /// <summary>
    /// 营销水印样式中的一块文字区域（位置与大小以样式画布的像素计）
    /// </summary>
    public class Marketing_StyleItem
    {
        public Marketing_StyleItem()
        {
            // These defaults give white 24-pixel Arial text.
            FontName = "Arial";
            FontSize = 24;
            FontColor = "#FFFFFF";
        }

        /// <summary>
        /// 样式给出的默认文字
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// X, Y, Width and Height are on the style canvas; Watermarker multiplies them by the
        /// image-to-canvas ratios.
        /// </summary>
        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public string FontName { get; set; }

        /// <summary>
        /// When drawn, this is scaled by the vertical ratio only.
        /// </summary>
        public float FontSize { get; set; }

        /// <summary>
        /// 文字颜色（#RRGGBB）
        /// </summary>
        public string FontColor { get; set; }

        public bool Bold { get; set; }
    }

    /// <summary>
    /// 营销水印样式中的自定义文字区域，Index 为它在 WatermarkPromotion.Customs 中的键
    /// </summary>
    public class Marketing_StyleCustom : Marketing_StyleItem
    {
        /// <summary>
        /// This must equal a key in WatermarkPromotion.Customs for the area to be drawn.
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// 营销水印样式：画布（Width×Height，缩放到整张图片上）、背景图（透明的边框图，文件或网址）与各文字区域
    /// </summary>
    public class Marketing_Style
    {
        public Marketing_Style()
        {
            // Watermarker iterates Customs without a null check, so a new style can be drawn as it
            // is.
            Customs = new List<Marketing_StyleItem>();
        }

        /// <summary>
        /// Watermarker ignores the whole style when Width or Height is zero or less.
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

        public string Background { get; set; }

        /// <summary>
        /// 标志（文字，或营销水印的标志图片画在这块区域）
        /// </summary>
        public Marketing_StyleItem Logo { get; set; }

        /// <summary>
        /// 折扣（如 20 表示 20% OFF）
        /// </summary>
        public Marketing_StyleItem Discount { get; set; }

        /// <summary>
        /// 价格（加水印时给出的最低价）
        /// </summary>
        public Marketing_StyleItem Price { get; set; }

        /// <summary>
        /// 自定义文字区域（元素为 Marketing_StyleCustom）
        /// </summary>
        public List<Marketing_StyleItem> Customs { get; set; }
    }

    /// <summary>
    /// 营销水印：按样式（StyleId，GetStyle 取得样式）画出标志、折扣、价格与自定义文字
    /// </summary>
    public class WatermarkPromotion : IDataErrorInfo
    {
        public WatermarkPromotion()
        {
            // The dictionary starts empty, so lookups by Index work on a new promotion;
            // Watermarker also accepts null here.
            Customs = new Dictionary<int, string>();
        }

        public int Id { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TempName { get; set; }

        public int StyleId { get; set; }

        /// <summary>
        /// 标志文字
        /// </summary>
        public string LogoTxt { get; set; }

        /// <summary>
        /// 标志图片（文件或网址；有图片时不画标志文字）
        /// </summary>
        public string LogoImg { get; set; }

        /// <summary>
        /// 折扣（百分数）
        /// </summary>
        public int Discount { get; set; }

        /// <summary>
        /// 自定义文字，键为样式中自定义区域的 Index
        /// </summary>
        public Dictionary<int, string> Customs { get; set; }

        /// <summary>
        /// 最后保存的时间（选择营销水印时新的在前）
        /// </summary>
        public DateTime Updatetime { get; set; }

        /// <summary>
        /// 取得本水印的样式（由加载水印的一方设置）
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public Func<Marketing_Style> GetStyle { get; set; }

        [XmlIgnore, JsonIgnore]
        public string Error
        {
            get
            {
                string error = this["TempName"];
                // Only the first failing rule is reported, the name before the style; null or
                // empty means the promotion is valid.
                return string.IsNullOrEmpty(error) ? this["StyleId"] : error;
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "TempName":
                        // A name that is only whitespace is rejected too.
                        return string.IsNullOrWhiteSpace(TempName) ? "请输入模板名称" : null;
                    case "StyleId":
                        return StyleId <= 0 ? "请选择样式" : null;
                    default:
                        // Any other property has no rule and is always valid.
                        return null;
                }
            }
        }
    }
}
