using System.Linq;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The product's picture control (126 CustomControls/ProductImages): a picture dragged onto
    /// another takes its place, the first is the main picture, and a removed one leaves the product.
    /// </summary>
    public class ProductImagesTests
    {
        [Fact]
        public void DraggedAndRemovedPicturesRearrangeTheProductsMainAndExtraPictures()
        {
            ProgramHost.Run(Arrange);
        }

        static void Arrange()
        {
            var product = new WishProduct
            {
                MainImage = WishProductImage.Create("http://img/a.jpg"),
                ExtraImage = new[] { WishProductImage.Create("http://img/b.jpg"), WishProductImage.Create("http://img/c.jpg") }
            };
            var viewModel = new ProductImagesViewModel((title, message) => true) { Product = product };
            Assert.Equal(3, viewModel.Items.Count);

            // c dropped onto a: c becomes the main picture
            viewModel.Drop(viewModel.Items[2], viewModel.Items[0]);
            Assert.Equal("http://img/c.jpg", product.MainImage.ImageUri);
            Assert.Equal(new[] { "http://img/a.jpg", "http://img/b.jpg" }, product.ExtraImage.Select(i => i.ImageUri).ToArray());

            // the main picture removed: the next one takes its place
            viewModel.RemoveImg(viewModel.Items[0]);
            Assert.Equal("http://img/a.jpg", product.MainImage.ImageUri);
            Assert.Equal(new[] { "http://img/b.jpg" }, product.ExtraImage.Select(i => i.ImageUri).ToArray());
        }
    }
}
