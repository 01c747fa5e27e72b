/*
 * Downloads one order from the eBay server into the shop's order store and splits its single
 * package so that one piece moves to a new package. It then merges the two packages back into one.
 * Each check reloads the store with BeginInitialize, so the assertions see what was stored rather
 * than the objects held in memory.
 */
using System.Linq;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The order page's package list: split a package (SpiltPackage window) and merge packages back.
    /// </summary>
    public class PackageJobTests
    {
        [Fact]
        public void APackageSplitByQuantityIsStoredAsTwoPackagesAndMergesBackIntoOne()
        {
            ProgramHost.Run(SplitAndMerge);
        }

        static void SplitAndMerge()
        {
            var shop = ProgramHost.CreateShop();
            using (var server = ProgramHost.StartServer())
            {
                server.AddListing(Fixtures.Listing());
                server.AddOrder(Fixtures.Order("ORD-9"));
                var bll = OrderBLL.CreateInstance(shop);
                // The store is loaded through BeginInitialize and EndInitialize before the
                // download. Every later BeginInitialize call reads the store again.
                bll.EndInitialize(bll.BeginInitialize());
                bll.DownloadOrder(null, null, new[] { EbayOrderStatusCodeType.All }, null, false, null, null, null);
                var invoice = bll.BeginInitialize().Single();
                var package = invoice.ContainPackage.Single();

                // as the window hands it on: every line, and the selected line with 1 of its 2 pieces
                var rows = SplitItem<EbayPackageProduct>.CreateInstances(package.PackageProduct);
                // The fixture's line holds 2 pieces. Taking 1 for the new package leaves 1 in the
                // old one, so each package ends up with a single line of quantity 1.
                rows[0].Quantity = 1;
                bll.SpiltPackage(invoice, package, rows, new[] { rows[0] });

                var stored = bll.BeginInitialize().Single();
                Assert.Equal(new[] { 1, 1 }, stored.ContainPackage.Select(p => p.PackageProduct.Single().Quantity));
                // Two distinct PackageIds show that the split created a second package, not a
                // second line inside the same package.
                Assert.Equal(2, stored.ContainPackage.Select(p => p.PackageId).Distinct().Count());

                // Merging all the invoice's packages sums the line back to 1 + 1 = 2 in a single
                // package.
                bll.MeregPackage(stored, stored.ContainPackage);
                var merged = bll.BeginInitialize().Single().ContainPackage.Single();
                Assert.Equal(2, merged.PackageProduct.Single().Quantity);
            }
        }
    }
}
