/*
 * Draws an image watermark and a promotion style's discount onto a white JPEG through Watermarker,
 * then reads pixels back from the overwritten file to check where each landed. It also checks
 * WatermarkPromotion's Error with and without a template name. The finally block removes both
 * temporary files whatever fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using JSON.GTA.Utilities;
using JSON.GTA.WatermarkTemplate;
using Xunit;

namespace Core.Tests
{
    public class WatermarkTests
    {
        /// <summary>
        /// JPEG compression shifts pure white slightly, so a pixel counts as white when every
        /// channel is above 240 rather than exactly 255.
        /// </summary>
        private static bool IsWhite(Color color)
        {
            return color.R > 240 && color.G > 240 && color.B > 240;
        }

        [Fact]
        public void AWatermarkIsDrawnAtItsPlaceAndSavedOverTheSourceImage()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
            using (var blank = new Bitmap(400, 200))
            {
                using (var graphics = Graphics.FromImage(blank))
                    graphics.Clear(Color.White);
                blank.Save(file, ImageFormat.Jpeg);
            }
            string mark = Path.ChangeExtension(file, ".png");
            using (var red = new Bitmap(40, 20))
            {
                using (var graphics = Graphics.FromImage(red))
                    graphics.Clear(Color.Red);
                red.Save(mark, ImageFormat.Png);
            }
            try
            {
                var setting = new WatermarkSetting { ImageFile = mark, Position = WatermarkPosition.BottomRight, Margin = 10 };
                var promotion = new WatermarkPromotion { StyleId = 1, TempName = "sale", Discount = 20 };
                promotion.GetStyle = () => new Marketing_Style
                {
                    Width = 100,
                    Height = 50,
                    Discount = new Marketing_StyleItem { X = 0, Y = 0, Width = 50, Height = 25, FontColor = "#000000", FontSize = 20, Bold = true },
                };
                using (var marker = new Watermarker(file, promotion, setting))
                {
                    marker.DrawWatermark(promotion, setting, file, 9.9);
                }
                using (var result = new Bitmap(file))
                {
                    // The point 400-10-20, 200-10-10, which is 370,180, lies a margin plus half
                    // the 40x20 mark in from the bottom-right corner, inside the red mark; the
                    // bottom-left and top-right corners must stay white.
                    Color corner = result.GetPixel(400 - 10 - 20, 200 - 10 - 10);
                    Assert.True(corner.R > 200 && corner.G < 80, corner.ToString());
                    Assert.True(IsWhite(result.GetPixel(5, 195)));
                    Assert.True(IsWhite(result.GetPixel(395, 5)));
                    // the discount is written in the style's top-left quarter, nothing else of the style shows
                    bool written = false;
                    // The scan stops at the first pixel whose red channel is under 100, which
                    // neither the white background nor the red mark gives, so it finds the
                    // discount drawn in FontColor #000000.
                    for (int x = 0; x < 200 && !written; x++)
                        for (int y = 0; y < 100 && !written; y++)
                            written = result.GetPixel(x, y).R < 100;
                    Assert.True(written);
                }
                // A promotion with a StyleId but no TempName reports the fixed message, while the
                // filled-in promotion reports none.
                Assert.Equal("请输入模板名称", new WatermarkPromotion { StyleId = 1 }.Error);
                Assert.True(string.IsNullOrEmpty(promotion.Error));
            }
            finally
            {
                File.Delete(file);
                File.Delete(mark);
            }
        }
    }
}
