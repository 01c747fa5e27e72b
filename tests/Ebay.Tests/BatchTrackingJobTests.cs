/*
 * Tests saving tracking data from the batch input. An order is downloaded from the server into the
 * shop's store, one LogisticsInfo row is filled for its package, and the batch view model saves
 * it. Reading the invoice back then shows the values on the stored package.
 */
using System.Linq;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The order page's batch tracking input (BatchInputLogistics) as it saves the rows it was given.
    /// </summary>
    public class BatchTrackingJobTests
    {
        [Fact]
        public void TrackingNumbersEnteredInTheBatchAreStoredWithTheirPackages()
        {
            ProgramHost.Run(EnterAndReadBack);
        }

        static void EnterAndReadBack()
        {
            var shop = ProgramHost.CreateShop();
            using (var server = ProgramHost.StartServer())
            {
                server.AddListing(Fixtures.Listing());
                server.AddOrder(Fixtures.Order("ORD-7"));
                var bll = OrderBLL.CreateInstance(shop);
                // The BLL is initialised before any download, by passing BeginInitialize's result
                // to EndInitialize.
                bll.EndInitialize(bll.BeginInitialize());
                bll.DownloadOrder(null, null, new[] { EbayOrderStatusCodeType.All }, null, false, null, null, null);
                var package = bll.BeginInitialize().Single().ContainPackage.Single();

                var row = new LogisticsInfo(bll, package) { TrackingNumber = "LX987654321CN", BuyerSelectLogistics = "China Post", Weight = 0.35 };
                var batch = new BatchInputLogisticsViewModel(bll, new[] { row });
                bool finished = false;
                // The handler is attached before SaveLogistics and checked right after it, so the
                // save must be done by the time SaveLogistics returns.
                batch.SaveFinish += (s, e) => finished = true;
                batch.SaveLogistics();

                Assert.True(finished);
                var stored = bll.BeginInitialize().Single().ContainPackage.Single();
                Assert.Equal("LX987654321CN", stored.TrackingNumber);
                // BuyerSelectLogistics is stored as ShippingCarrierUsed and Weight as GrossWeight.
                Assert.Equal("China Post", stored.ShippingCarrierUsed);
                Assert.Equal(0.35, stored.GrossWeight);
            }
        }
    }
}
