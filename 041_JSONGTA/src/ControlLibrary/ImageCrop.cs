using System;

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
    }
}
