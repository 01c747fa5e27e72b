using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using JSON.GTA.ControlLibrary;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// EditImage, the crop window: its view model reads the picture's size, and its crop area cuts
    /// the part under the frame of the chosen proportion, the picture moved and turned.
    /// </summary>
    public class EditImageTests
    {
        private static byte[] Picture(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.Blue);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        [Fact]
        public void TheViewModelReadsThePicturesSize()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, Picture(1000, 800));
            try
            {
                var viewModel = new EditImageViewModel(new Uri(file).AbsoluteUri);
                var watch = Stopwatch.StartNew();
                while (viewModel.IsWaiting && watch.ElapsedMilliseconds < 10000)
                {
                    Thread.Sleep(20);
                }
                Assert.False(viewModel.IsWaiting);
                Assert.Equal(1000, viewModel.Width);
                Assert.Equal(800, viewModel.Height);
                Assert.Equal("1000\u200A×\u200A800", viewModel.SourceSize);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TheCropTakesThePartUnderTheFrameAtThePicturesResolution()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                byte[] picture = Picture(1000, 800);
                // shown at half size in a 500×400 view: the square frame is the view's middle
                // 400×400, i.e. 800×800 of the picture
                using (var cut = Image.FromFile(ImageCrop.CutInFrame(picture, 0, 500, 400, 0, 0, ImageProportionType.Square, folder)))
                {
                    Assert.Equal(new Size(800, 800), cut.Size);
                }
                // the 3:4 frame is 300×400 of the view: 600×800 of the picture
                using (var cut = Image.FromFile(ImageCrop.CutInFrame(picture, 0, 500, 400, 0, 0, ImageProportionType.SKU, folder)))
                {
                    Assert.Equal(new Size(600, 800), cut.Size);
                }
                // turned left it is 800×1000, shown at 0.4 (320×400) and moved 100 to the right:
                // the frame (x 50-450) starts 140 left of the picture (x 190-510), which is white
                using (var cut = new Bitmap(ImageCrop.CutInFrame(picture, 1, 500, 400, 100, 0, ImageProportionType.Square, folder)))
                {
                    Assert.Equal(new Size(1000, 1000), cut.Size);
                    Color outside = cut.GetPixel(100, 500);
                    Color inside = cut.GetPixel(600, 500);
                    Assert.True(outside.R > 200 && outside.G > 200 && outside.B > 200);
                    Assert.True(inside.B > 200 && inside.R < 50);
                }
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
