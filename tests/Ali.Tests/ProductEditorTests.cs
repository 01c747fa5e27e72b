using System.IO;
using JSON.GTA.Ali.ViewModels;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The product editor's picture upload (017 ALiImages): local pictures go into the shop's photo bank
    /// and come back as its URLs, pictures already online are kept, and a full bank stops the upload.
    /// </summary>
    [Collection("stand-in")]
    public class ProductEditorTests
    {
        [Fact]
        public void LocalPicturesGoIntoThePhotoBankAndAFullBankStopsTheUpload()
        {
            using (var standIn = new StandIn())
            {
                string picture = Path.Combine(standIn.Folder, "red.jpg");
                File.WriteAllBytes(picture, new byte[] { 1, 2, 3, 4 });
                var images = new ALiImages(standIn.Shop);

                string[] uploaded = images.Aliimages(new[] { picture, "https://ae01.example/online.jpg" });

                Assert.StartsWith("https://", uploaded[0]);
                Assert.NotEqual(picture, uploaded[0]);
                Assert.Equal("https://ae01.example/online.jpg", uploaded[1]);
                Assert.Single(standIn.Server.GetShop(StandIn.ShopIdentity).Photos);
                standIn.Server.GetShop(StandIn.ShopIdentity).PhotoCapacity = 5;
                File.WriteAllBytes(picture, new byte[] { 5, 6 });
                Assert.Throws<JSON.GTA.Ali.Exceptions.ImageBankFullException>(() => images.Aliimages(new[] { picture }));
            }
        }
    }
}
