/*
 * Describes one watermark template and the nine anchor positions it can use, with defaults for a
 * white 24-pixel text mark at the bottom right. Watermarker draws an image mark when ImageFile is
 * set and otherwise draws Text, clamping Opacity and placing the mark by Position and Margin.
 * ReadSetting loads a template from an Xml file.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 水印在图片上的位置
    /// </summary>
    public enum WatermarkPosition
    {
        /// <summary>
        /// Order matters: Watermarker.Locate takes value % 3 as the column and value / 3 as the
        /// row, so BottomRight (8) gives column 2, row 2.
        /// </summary>
        TopLeft,
        TopMiddle,
        TopRight,
        MiddleLeft,
        Center,
        MiddleRight,
        BottomLeft,
        BottomMiddle,
        BottomRight
    }

    /// <summary>
    /// 水印模板：文字水印（Text 及字体）或图片水印（ImageFile），画在 Position 处，透明度 Opacity（0～100）
    /// </summary>
    [Serializable]
    public class WatermarkSetting
    {
        public WatermarkSetting()
        {
            FontName = "宋体";
            // The size is in pixels, because Watermarker builds the font with GraphicsUnit.Pixel.
            FontSize = 24;
            FontColor = "#FFFFFF";
            Position = WatermarkPosition.BottomRight;
            Opacity = 100;
            // Margin applies only to the edges a position touches; a centred axis ignores it.
            Margin = 10;
        }

        public int Id { get; set; }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName { get; set; }

        /// <summary>
        /// 保存图片时自动加水印
        /// </summary>
        public bool AutoWatermark { get; set; }

        /// <summary>
        /// 加水印的图片种类（主图、SKU图片、描述图片）
        /// </summary>
        public string[] ImagePeciess { get; set; }

        /// <summary>
        /// 水印图片（为空时画文字）
        /// </summary>
        public string ImageFile { get; set; }

        /// <summary>
        /// 水印文字
        /// </summary>
        public string Text { get; set; }

        public string FontName { get; set; }

        public float FontSize { get; set; }

        public bool Bold { get; set; }

        /// <summary>
        /// 文字颜色（#RRGGBB）
        /// </summary>
        public string FontColor { get; set; }

        public WatermarkPosition Position { get; set; }

        /// <summary>
        /// 不透明度（0～100）
        /// </summary>
        [Range(0, 100)]
        public int Opacity { get; set; }

        /// <summary>
        /// 与图片边缘的距离（像素）
        /// </summary>
        public int Margin { get; set; }

        /// <summary>
        /// 读取保存的水印设置（Xml）
        /// </summary>
        public static WatermarkSetting ReadSetting(string fileName)
        {
            return fileName.Deserialize<WatermarkSetting>(SerializeType.Xml);
        }
    }
}
