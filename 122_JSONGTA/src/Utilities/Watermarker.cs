/*
 * Draws watermarks onto an in-memory copy of an image. A promotion frame is scaled from its style
 * canvas over the whole picture, then a template's text or image is anchored at one of nine
 * positions. The untouched source bitmap lets ResetImage rebuild the working Image, while
 * DrawWatermark keeps drawing onto the current Image, so repeated calls stack marks. WebpConvrtJpg
 * turns data that System.Drawing cannot decode into an Image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using JSON.GTA.WatermarkTemplate;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 给图片加水印：营销水印（WatermarkPromotion，按其样式画在整张图片上）与水印模板（WatermarkSetting，文字或图片画在其位置上），
    /// 两者为空的不画。图片在构造时读入内存，所以可以保存回原文件。
    /// </summary>
    public class Watermarker : IDisposable
    {
        /// <summary>
        /// Pristine copy that drawing never touches; ResetImage clones it to start over.
        /// </summary>
        private readonly Bitmap _source;

        public Watermarker(string imageFile, WatermarkSetting setting)
            : this(imageFile, null, setting)
        {
        }

        public Watermarker(string imageFile, WatermarkPromotion promotion, WatermarkSetting setting)
        {
            // All bytes are read first and then copied into a new Bitmap, so the file is not held
            // open and the image can be saved back to the same path.
            using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(imageFile))))
            {
                _source = new Bitmap(image);
            }
            ResetImage();
        }

        /// <summary>
        /// 给内存中的图片加水印（图片被复制，原图不变）
        /// </summary>
        public Watermarker(Image image, WatermarkPromotion promotion, WatermarkSetting setting)
        {
            _source = new Bitmap(image);
            ResetImage();
        }

        /// <summary>
        /// System.Drawing 读不了的图片（WebP 等）：以 SkiaSharp 解码，转成 JPG 的图片
        /// </summary>
        public static Image WebpConvrtJpg(byte[] data)
        {
            using (SkiaSharp.SKBitmap bitmap = SkiaSharp.SKBitmap.Decode(data))
            {
                // SkiaSharp returns null for data it cannot decode, and that case becomes an
                // ArgumentException here.
                if (bitmap == null)
                    throw new ArgumentException("不支持的图片格式");
                using (SkiaSharp.SKImage image = SkiaSharp.SKImage.FromBitmap(bitmap))
                using (SkiaSharp.SKData jpg = image.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 100))
                {
                    // The MemoryStream is not disposed, because GDI+ needs the stream to stay open
                    // for the whole life of an image read from it.
                    return Image.FromStream(new MemoryStream(jpg.ToArray()));
                }
            }
        }

        /// <summary>
        /// 当前的图片（加过水印后为加了水印的图片）
        /// </summary>
        public Image Image { get; private set; }

        /// <summary>
        /// 回到没有水印的原图
        /// </summary>
        public void ResetImage()
        {
            // Disposing the old bitmap before it is replaced stops repeated resets from piling up
            // GDI handles.
            if (Image != null)
                Image.Dispose();
            Image = new Bitmap(_source);
        }

        /// <summary>
        /// 在当前图片上画水印，返回当前图片
        /// </summary>
        public Image DrawWatermark(WatermarkPromotion promotion, WatermarkSetting setting, double minPrice = 0)
        {
            using (Graphics graphics = Graphics.FromImage(Image))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                // The promotion is drawn first, so the template mark lands on top of the frame.
                // Either argument may be null, and that part is then skipped.
                if (promotion != null)
                    DrawPromotion(graphics, promotion, minPrice);
                if (setting != null)
                    DrawSetting(graphics, setting);
            }
            return Image;
        }

        public Image DrawWatermark(WatermarkPromotion promotion, WatermarkSetting setting)
        {
            return DrawWatermark(promotion, setting, 0d);
        }

        /// <summary>
        /// 加水印并保存为 JPG 文件
        /// </summary>
        public void DrawWatermark(WatermarkPromotion promotion, WatermarkSetting setting, string saveFile, double minPrice = 0)
        {
            DrawWatermark(promotion, setting, minPrice);
            Image.Save(saveFile, ImageFormat.Jpeg);
        }

        public void DrawWatermark(WatermarkSetting setting, string saveFile, ImageFormat format)
        {
            DrawWatermark(null, setting, 0d);
            Image.Save(saveFile, format);
        }

        private void DrawPromotion(Graphics graphics, WatermarkPromotion promotion, double minPrice)
        {
            Marketing_Style style = promotion.GetStyle == null ? null : promotion.GetStyle();
            // A missing style or a canvas with zero size draws nothing, which also keeps the scale
            // ratios below finite.
            if (style == null || style.Width <= 0 || style.Height <= 0)
                return;
            // These are the canvas-to-image ratios: an 800×800 canvas on a 1000×500 image gives
            // scaleX 1.25 and scaleY 0.625.
            float scaleX = (float)Image.Width / style.Width, scaleY = (float)Image.Height / style.Height;
            if (!string.IsNullOrEmpty(style.Background))
            {
                // The background is stretched over the full image and drawn before any text.
                using (Image background = LoadImage(style.Background))
                    graphics.DrawImage(background, 0, 0, Image.Width, Image.Height);
            }
            if (style.Logo != null)
            {
                // A logo image, when one is given, replaces the logo text in the same area.
                if (!string.IsNullOrEmpty(promotion.LogoImg))
                {
                    using (Image logo = LoadImage(promotion.LogoImg))
                        graphics.DrawImage(logo, Scale(style.Logo, scaleX, scaleY));
                }
                else
                {
                    DrawText(graphics, style.Logo, promotion.LogoTxt, scaleX, scaleY);
                }
            }
            if (style.Discount != null && promotion.Discount > 0)
                DrawText(graphics, style.Discount, promotion.Discount + "% OFF", scaleX, scaleY);
            if (style.Price != null && minPrice > 0)
                DrawText(graphics, style.Price, minPrice.ToString("0.00", CultureInfo.InvariantCulture), scaleX, scaleY);
            foreach (Marketing_StyleItem item in style.Customs)
            {
                var custom = item as Marketing_StyleCustom;
                string text;
                // An area is drawn only if it is a Marketing_StyleCustom and its Index has an
                // entry in promotion.Customs; that entry supplies the text.
                if (custom != null && promotion.Customs != null && promotion.Customs.TryGetValue(custom.Index, out text))
                    DrawText(graphics, item, text, scaleX, scaleY);
            }
        }

        private void DrawSetting(Graphics graphics, WatermarkSetting setting)
        {
            // Opacity is clamped to 0..100 and turned into a fraction: 40 gives 0.4, and 150 gives
            // 1.0.
            float opacity = Math.Max(0, Math.Min(100, setting.Opacity)) / 100f;
            if (!string.IsNullOrEmpty(setting.ImageFile))
            {
                using (Image mark = LoadImage(setting.ImageFile))
                using (var attributes = new ImageAttributes())
                {
                    // A new ColorMatrix is the identity, so setting only Matrix33 multiplies each
                    // pixel's alpha by the opacity.
                    attributes.SetColorMatrix(new ColorMatrix { Matrix33 = opacity });
                    Point point = Locate(setting, mark.Size);
                    graphics.DrawImage(mark, new Rectangle(point, mark.Size), 0, 0, mark.Width, mark.Height, GraphicsUnit.Pixel, attributes);
                }
            }
            else if (!string.IsNullOrEmpty(setting.Text))
            {
                // The font size is in pixels, and the brush alpha is 255 × opacity, so 0.4 gives
                // 102.
                using (Font font = new Font(setting.FontName, setting.FontSize, setting.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel))
                using (Brush brush = new SolidBrush(Color.FromArgb((int)(255 * opacity), ColorTranslator.FromHtml(setting.FontColor))))
                {
                    SizeF size = graphics.MeasureString(setting.Text, font);
                    // The measured size is rounded up to whole pixels before the mark is
                    // positioned.
                    graphics.DrawString(setting.Text, font, brush, Locate(setting, Size.Ceiling(size)));
                }
            }
        }

        /// <summary>
        /// 水印左上角的位置：按 Position 贴在图片的角、边或中间，离边缘 Margin 像素
        /// </summary>
        private Point Locate(WatermarkSetting setting, Size size)
        {
            int column = (int)setting.Position % 3, row = (int)setting.Position / 3;
            // Example: BottomRight on an 800-pixel-wide image with a 200-pixel mark and Margin 10
            // gives x = 800 − 200 − 10 = 590. A mark wider than the image gives a negative x.
            int x = column == 0 ? setting.Margin : column == 1 ? (Image.Width - size.Width) / 2 : Image.Width - size.Width - setting.Margin;
            int y = row == 0 ? setting.Margin : row == 1 ? (Image.Height - size.Height) / 2 : Image.Height - size.Height - setting.Margin;
            return new Point(x, y);
        }

        private static RectangleF Scale(Marketing_StyleItem item, float scaleX, float scaleY)
        {
            return new RectangleF(item.X * scaleX, item.Y * scaleY, item.Width * scaleX, item.Height * scaleY);
        }

        private static void DrawText(Graphics graphics, Marketing_StyleItem item, string text, float scaleX, float scaleY)
        {
            if (string.IsNullOrEmpty(text))
                return;
            // The font size follows only the vertical scale, so 24 with scaleY 0.625 becomes 15
            // pixels.
            using (Font font = new Font(item.FontName, item.FontSize * scaleY, item.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel))
            using (Brush brush = new SolidBrush(ColorTranslator.FromHtml(item.FontColor)))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.DrawString(text, font, brush, Scale(item, scaleX, scaleY), format);
            }
        }

        private static Image LoadImage(string fileOrUrl)
        {
            // Any string that is not an existing file path is passed to
            // ImageUtility.DownloadImage.
            return Image.FromStream(new MemoryStream(File.Exists(fileOrUrl) ? File.ReadAllBytes(fileOrUrl) : ImageUtility.DownloadImage(fileOrUrl)));
        }

        public void Dispose()
        {
            if (Image != null)
                Image.Dispose();
            _source.Dispose();
        }
    }
}
