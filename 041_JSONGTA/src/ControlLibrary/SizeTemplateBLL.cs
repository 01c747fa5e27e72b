/*
 * Draws a size template as a PNG size chart. The chart has a title row with the template name and
 * unit, then one row per table row, with the first table row shaded and bold as the header. The
 * image is written to the temp images folder under a name built from the template id, the target
 * and the current ticks, and its path is returned. TemplateBLL is the shared instance callers use.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using GTA.Collect.Model.SizeTempalte;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 尺码模板的业务：把模板画成尺码表图片，放进商品详情（选择尺码模板、尺码模板预览）
    /// </summary>
    public class SizeTemplateBLL
    {
        private static readonly SizeTemplateBLL _templateBLL = new SizeTemplateBLL();

        public static SizeTemplateBLL TemplateBLL
        {
            get { return _templateBLL; }
        }

        /// <summary>
        /// 把尺码模板画成一张 PNG（标题行是模板名和单位，其下是尺码表，首行为表头），返回图片路径（_temp\Images）。
        /// isMobile 为真时画成手机详情的宽度（750），否则为电脑详情的宽度（950）。
        /// </summary>
        public string SizeTemplateConverter(SizeTemplateInfo template, bool isMobile)
        {
            if (template == null)
                return null;
            // A null table still gives an image, with only the title row.
            var table = template.Table ?? new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
            // The column count is the longest row, so shorter rows are padded with empty cells; an
            // empty table uses 1 so the cell width is never divided by zero.
            var columns = table.Count == 0 ? 1 : table.Max(row => row.Count);
            var width = isMobile ? 750 : 950;
            const int rowHeight = 40;
            // One extra row holds the title, and one extra pixel keeps the bottom border inside
            // the bitmap; for example, 3 table rows give 40 × 4 + 1 = 161 pixels.
            var height = rowHeight * (table.Count + 1) + 1;
            // Width minus one keeps the right border in the image: at 950 wide with 4 columns,
            // each cell is 949 / 4 = 237.25 pixels.
            var cellWidth = (width - 1) / (float)columns;

            // The ticks make file names differ between calls, so repeated drawings of the same
            // template don't overwrite each other.
            var path = Path.Combine(AppUtility.Temp_Images, string.Format("SizeTemplate_{0}_{1}_{2}.png", template.TemplateId, isMobile ? "m" : "pc", DateTime.Now.Ticks));
            using (var bitmap = new Bitmap(width, height))
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 14f, GraphicsUnit.Pixel))
            using (var bold = new Font(FontFamily.GenericSansSerif, 16f, FontStyle.Bold, GraphicsUnit.Pixel))
            using (var line = new Pen(Color.FromArgb(204, 204, 204)))
            using (var header = new SolidBrush(Color.FromArgb(242, 242, 242)))
            using (var center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.Clear(Color.White);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                var title = string.IsNullOrWhiteSpace(template.Unit) ? template.TemplateName : string.Format("{0} ({1})", template.TemplateName, template.Unit);
                g.DrawString(title ?? string.Empty, bold, Brushes.Black, new RectangleF(0, 0, width, rowHeight), center);
                for (var r = 0; r < table.Count; r++)
                {
                    var top = rowHeight * (r + 1);
                    if (r == 0)
                        g.FillRectangle(header, 0, top, width - 1, rowHeight);
                    for (var c = 0; c < columns; c++)
                    {
                        var cell = new RectangleF(c * cellWidth, top, cellWidth, rowHeight);
                        g.DrawRectangle(line, cell.X, cell.Y, cell.Width, cell.Height);
                        var text = c < table[r].Count ? table[r][c] : string.Empty;
                        g.DrawString(text ?? string.Empty, r == 0 ? bold : font, Brushes.Black, cell, center);
                    }
                }
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }
    }
}
