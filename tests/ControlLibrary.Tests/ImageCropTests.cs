using System.Linq;
using JSON.GTA.ControlLibrary;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The batch image editor's crop: the default crop, the crop placed in the editor, and the
    /// crop sizes offered.
    /// </summary>
    public class ImageCropTests
    {
        [Fact]
        public void AWidePictureIsCroppedToTheTargetProportionsInTheMiddle()
        {
            // 1600x800 to a square: the middle 800x800
            Assert.Equal(new[] { 400d, 0d, 800d, 800d }, ImageCrop.DefaultRect(1600, 800, 800, 800));
            // 1000x1000 to 750x1000 (portrait): full height, 750 wide, centred
            Assert.Equal(new[] { 125d, 0d, 750d, 1000d }, ImageCrop.DefaultRect(1000, 1000, 750, 1000));
            // 800x1200 to 800x600: full width, 600 high, centred
            Assert.Equal(new[] { 0d, 300d, 800d, 600d }, ImageCrop.DefaultRect(800, 1200, 800, 600));
        }

        [Fact]
        public void APlacedCropIsTurnedFromScreenUnitsIntoPixels()
        {
            // at 72 DPI one screen unit (1/96 inch) is 0.75 pixel; at 0 DPI units are pixels
            Assert.Equal(new[] { 75d, 15d, 300d, 150d }, ImageCrop.ToPixels(100, 20, 400, 200, 72, 72));
            Assert.Equal(new[] { 100d, 20d, 400d, 200d }, ImageCrop.ToPixels(100, 20, 400, 200, 0, 0));
        }

        [Fact]
        public void AnEmptyPictureOrSizeIsRefused()
        {
            Assert.Throws<System.ArgumentException>(() => ImageCrop.DefaultRect(0, 800, 800, 800));
            Assert.Throws<System.ArgumentException>(() => ImageCrop.DefaultRect(800, 800, 800, 0));
        }

        [Fact]
        public void SizesComeFromTheSavedListWithOneSelectedAndTheCallersSizeFirst()
        {
            var saved = new[]
            {
                new ImgSizeInfo { Width = 800, Height = 800 },
                new ImgSizeInfo { Width = 800, Height = 600, IsSelect = true },
                new ImgSizeInfo { Width = 800, Height = 600 },
                new ImgSizeInfo { Width = 0, Height = 600 },
            };

            var kept = BatchEditImageViewModel.ChooseSizes(saved, null);
            Assert.Equal(new[] { "800×800", "800×600" }, kept.Select(s => s.FormatSize).ToArray());
            Assert.Equal("4:3", kept.Single(s => s.IsSelect).Radio);

            var withCaller = BatchEditImageViewModel.ChooseSizes(saved, new ImgSizeInfo { Width = 750, Height = 1000 });
            Assert.Equal("750×1000", withCaller[0].FormatSize);
            Assert.Equal(1, withCaller.Count(s => s.IsSelect));
            Assert.True(withCaller[0].IsSelect);

            var defaults = BatchEditImageViewModel.ChooseSizes(null, null);
            Assert.Equal(BatchEditImageViewModel.DefaultSizes.Length, defaults.Count);
            Assert.True(defaults[0].IsSelect);
        }
    }
}
