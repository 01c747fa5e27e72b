using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// The crop arithmetic of the batch image editor, in the picture's pixels.
    /// </summary>
    public static class ImageCrop
    {
        /// <summary>
        /// The default crop ImgEditor starts from: the largest part of the picture with the target's
        /// proportions, centred. Returns { x, y, width, height }.
        /// </summary>
        public static double[] DefaultRect(double imageWidth, double imageHeight, int targetWidth, int targetHeight)
        {
            if (imageWidth <= 0 || imageHeight <= 0 || targetWidth <= 0 || targetHeight <= 0)
            {
                throw new ArgumentException("the picture and the target size must not be empty");
            }
            if ((double)targetWidth / targetHeight > imageWidth / imageHeight)
            {
                double height = targetHeight * imageWidth / targetWidth;
                return new[] { 0d, (imageHeight - height) / 2, imageWidth, height };
            }
            double width = targetWidth * imageHeight / targetHeight;
            return new[] { (imageWidth - width) / 2, 0d, width, imageHeight };
        }

        /// <summary>
        /// A view box in the picture's 96-DPI units (as ImgEditor keeps it) in pixels.
        /// </summary>
        public static double[] ToPixels(double x, double y, double width, double height, double dpiX, double dpiY)
        {
            double sx = dpiX > 0 ? dpiX / 96d : 1d;
            double sy = dpiY > 0 ? dpiY / 96d : 1d;
            return new[] { x * sx, y * sy, width * sx, height * sy };
        }

        /// <summary>
        /// EditImage's crop (ImageDealerUnsafe.CutImage): the picture turned left leftTurns
        /// quarters, shown whole (uniformly) in a view of viewWidth×viewHeight moved by
        /// (offsetX, offsetY); the frame is the largest
        /// rectangle of the proportion in the middle of the view. The part under it is saved at the
        /// picture's own resolution (white where the frame passes the picture) into folder.
        /// </summary>
        public static string CutInFrame(byte[] datas, int leftTurns, double viewWidth, double viewHeight, double offsetX, double offsetY, ImageProportionType proportion, string folder)
        {
            using (var source = ImageUtility.GetImageSize(datas))
            {
                for (int i = 0; i < leftTurns % 4; i++)
                {
                    source.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
                double[] frame = FrameOf(viewWidth, viewHeight, proportion);
                double scale = Math.Min(viewWidth / source.Width, viewHeight / source.Height);
                double left = (viewWidth - source.Width * scale) / 2 + offsetX;
                double top = (viewHeight - source.Height * scale) / 2 + offsetY;
                var rect = new RectangleF((float)((frame[0] - left) / scale), (float)((frame[1] - top) / scale),
                    (float)(frame[2] / scale), (float)(frame[3] / scale));
                int width = Math.Max(1, (int)Math.Round(rect.Width));
                int height = Math.Max(1, (int)Math.Round(rect.Height));

                Directory.CreateDirectory(folder);
                string target = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".jpg");
                using (var bitmap = new Bitmap(width, height))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(source, new RectangleF(0, 0, width, height), rect, GraphicsUnit.Pixel);
                    bitmap.Save(target, ImageFormat.Jpeg);
                }
                return target;
            }
        }

        /// <summary>
        /// The frame in the view: { x, y, width, height }.
        /// </summary>
        public static double[] FrameOf(double viewWidth, double viewHeight, ImageProportionType proportion)
        {
            return proportion == ImageProportionType.SKU
                ? ImageCrop.DefaultRect(viewWidth, viewHeight, 3, 4)
                : ImageCrop.DefaultRect(viewWidth, viewHeight, 1, 1);
        }
    }
}
