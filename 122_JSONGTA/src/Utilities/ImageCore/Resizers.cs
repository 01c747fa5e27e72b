/*
 * Each resizer works out a target size from the source size in GetSize, and the shared Resize
 * method draws the whole source image stretched onto a new bitmap of that size with the chosen
 * interpolation. The subclasses differ only in how they compute that size. Math.Round rounds
 * halves to even.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace JSON.GTA.Utilities.ImageCore
{
    /// <summary>
    /// 按目标尺寸重画图片的缩放器（各 ZoomMode 的实现）
    /// </summary>
    public abstract class ResizeBase : IResize
    {
        public ResampleOption ResampleMode { get; set; }

        /// <summary>
        /// 由原尺寸得出目标尺寸
        /// </summary>
        protected abstract Size GetSize(Size source);

        public Bitmap Resize(Image image)
        {
            Size size = GetSize(image.Size);
            // Both sides are clamped to at least 1 because a Bitmap cannot have a zero size; e.g.
            // 50% of a 1x1 image rounds to 0x0 and becomes 1x1.
            var bitmap = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // The value is cast by number, so each ResampleOption value must equal the
                // matching InterpolationMode value.
                graphics.InterpolationMode = (InterpolationMode)ResampleMode;
                graphics.DrawImage(image, 0, 0, bitmap.Width, bitmap.Height);
            }
            // The caller owns and must dispose the returned bitmap; the source image is left open.
            return bitmap;
        }
    }

    /// <summary>
    /// 指定宽度，高度按比例
    /// </summary>
    public class WidthResize : ResizeBase
    {
        private readonly int _width;

        public WidthResize(int width)
        {
            _width = width;
        }

        protected override Size GetSize(Size source)
        {
            // Example: width 200 on an 800x600 image gives height round(600*200/800) = 150.
            return new Size(_width, (int)Math.Round((double)source.Height * _width / source.Width));
        }
    }

    /// <summary>
    /// 指定高度，宽度按比例
    /// </summary>
    public class HeightResize : ResizeBase
    {
        private readonly int _height;

        public HeightResize(int height)
        {
            _height = height;
        }

        protected override Size GetSize(Size source)
        {
            return new Size((int)Math.Round((double)source.Width * _height / source.Height), _height);
        }
    }

    /// <summary>
    /// 长边不超过指定值（按比例缩小，小图不放大）
    /// </summary>
    public class MaxValueResize : ResizeBase
    {
        private readonly int _maxValue;

        public MaxValueResize(int maxValue)
        {
            _maxValue = maxValue;
        }

        protected override Size GetSize(Size source)
        {
            int max = Math.Max(source.Width, source.Height);
            if (max <= _maxValue)
                return source;
            // Example: a limit of 1000 on a 4000x3000 image uses max 4000 and gives 1000x750,
            // while a 900x600 image is returned unchanged.
            return new Size((int)Math.Round((double)source.Width * _maxValue / max), (int)Math.Round((double)source.Height * _maxValue / max));
        }
    }

    /// <summary>
    /// 按比例缩放（0.8 为原尺寸的 80%）
    /// </summary>
    public class PercentageResize : ResizeBase
    {
        private readonly double _percent;

        public PercentageResize(double percent)
        {
            _percent = percent;
        }

        protected override Size GetSize(Size source)
        {
            return new Size((int)Math.Round(source.Width * _percent), (int)Math.Round(source.Height * _percent));
        }
    }

    /// <summary>
    /// 指定宽度与高度
    /// </summary>
    public class WidthAndHeightResize : ResizeBase
    {
        private readonly Size _size;

        public WidthAndHeightResize(Size size)
        {
            _size = size;
        }

        protected override Size GetSize(Size source)
        {
            return _size;
        }
    }
}
