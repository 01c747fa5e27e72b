using System.Linq;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The products page's search tree (ProductSearchItem.CreateNodeList) and the filter the page lists with.
    /// </summary>
    public class ProductSearchTreeTests
    {
        static ProductSearchItem Node(ProductSearchItem root, params string[] path)
        {
            var node = root;
            foreach (var title in path)
                node = node.ChildNodes.Single(c => c.Title == title);
            return node;
        }

        static bool Shows(ProductSearchItem node, ProductLocalStatus local, ProductOnLineStatus online)
        {
            var product = new EbayProductBasicInfo { Title = "Blue mug", Site = "US", LocalStatus = local, ListingStatus = online };
            return node.Filter(product, null, "所有站点");
        }

        [Fact]
        public void ListingsAreSortedIntoToPublishOnlineAndRecycleBin()
        {
            var root = ProductSearchItem.CreateNodeList();
            ProductSearchItem selected;
            Assert.True(root.TryGetSelectedItem(out selected));
            Assert.Same(root, selected);

            // a draft never published: all, to publish / draft; not online
            Assert.True(Shows(root, ProductLocalStatus.Draft, ProductOnLineStatus.None));
            Assert.True(Shows(Node(root, "待发布产品", "草稿"), ProductLocalStatus.Draft, ProductOnLineStatus.None));
            Assert.False(Shows(Node(root, "线上产品"), ProductLocalStatus.Draft, ProductOnLineStatus.None));
            // a listing on sale: online / on sale, not ended
            Assert.True(Shows(Node(root, "线上产品", "销售中"), ProductLocalStatus.None, ProductOnLineStatus.Active));
            Assert.False(Shows(Node(root, "线上产品", "已下架"), ProductLocalStatus.None, ProductOnLineStatus.Active));
            // a deleted listing is only in the recycle bin
            Assert.False(Shows(root, ProductLocalStatus.Delete, ProductOnLineStatus.Ended));
            Assert.True(Shows(Node(root, "回收站"), ProductLocalStatus.Delete, ProductOnLineStatus.Ended));
        }
    }
}
