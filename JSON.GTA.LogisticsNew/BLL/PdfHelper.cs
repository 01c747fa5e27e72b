/*
 * Draws a Code 128 barcode with iTextSharp as a one-pixel-high, one-bit image, then stretches it
 * to 30 points tall.
 */
using System;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace JSON.GTA.LogisticsNew.BLL
{
    /// <summary>
    /// 面单与发票上用的 PDF 小工具
    /// </summary>
    public static class PdfHelper
    {
        /// <summary>
        /// 文本的 Code 128 条码图（黑白一位图，可放进任何文档的表格单元）；每个模块宽 1 点，高 30 点
        /// </summary>
        public static Image CreateBarCode(string text)
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException("text");
            byte[] bars = Barcode128.GetBarsCode128Raw(Barcode128.GetRawText(text, false));
            // The raw values alternate bar and space widths in modules, starting with a bar, so
            // their sum is the image width in pixels.
            int width = bars.Sum(b => (int)b);
            // 一行：条为 0（黑），空为 1（白），按位从高到低
            var row = new byte[(width + 7) / 8];
            // Every bit starts white (1), so only bar modules need clearing, and padding bits past
            // the width stay white.
            for (int i = 0; i < row.Length; i++)
                row[i] = 0xFF;
            int x = 0;
            for (int i = 0; i < bars.Length; i++)
            {
                for (int k = 0; k < bars[i]; k++, x++)
                {
                    // Even indices are bars. For example, module x = 10 clears bit 0x80 >> 2 =
                    // 0x20 of byte 1.
                    if (i % 2 == 0)
                        row[x / 8] &= (byte)~(0x80 >> (x % 8));
                }
            }
            // The image is width by 1 pixel, with one component of one bit, so the same row
            // repeats down the whole height when scaled.
            Image image = Image.GetInstance(width, 1, 1, 1, row);
            image.ScaleAbsolute(width, 30f);
            image.Alignment = Element.ALIGN_CENTER;
            return image;
        }
    }
}
