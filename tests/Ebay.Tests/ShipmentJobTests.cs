/*
 * Checks UploadLogistics against the eBay server. A package with a tracking number and a carrier
 * marks the order shipped and records the tracking number. No packages, or a package without a
 * tracking number, leaves the order unshipped. Each test creates its own shop and server in a
 * separate program domain.
 */
using System;
using System.Linq;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.Entity;
using Xunit;
using Lang = JSON.GTA.Ebay.API.Lang;

namespace Ebay.Tests
{
    public class ShipmentJobTests
    {
        [Fact]
        public void AShipmentIsCompletedWithItsTrackingNumber()
        {
            ProgramHost.Run(CompleteWithTracking);
        }

        static void CompleteWithTracking()
        {
            var shop = ProgramHost.CreateShop();
            using (var server = ProgramHost.StartServer())
            {
                server.AddOrder(Fixtures.Order("ORD-2"));
                var package = new EbayPackage { TrackingNumber = "LX123456789CN", ShippingCarrierUsed = "China Post" };

                // The result is a message string, compared with Lang constants rather than a flag.
                string result = new UploadLogisticsAPI(shop).UploadLogistics("ORD-2", null, new[] { package });

                Assert.Equal(Lang.UploadPackageSuccess, result);
                var order = server.GetOrder("ORD-2");
                Assert.NotNull(order.Element("ShippedTime"));
                // The uploaded number is checked on the last ShipmentTrackingDetails element of
                // the order's ShippingDetails.
                Assert.Equal("LX123456789CN", (string)order.Element("ShippingDetails").Elements("ShipmentTrackingDetails").Last().Element("ShipmentTrackingNumber"));
            }
        }

        [Fact]
        public void AShipmentWithoutPackagesOrTrackingIsRefused()
        {
            ProgramHost.Run(RefuseWithoutTracking);
        }

        static void RefuseWithoutTracking()
        {
            var shop = ProgramHost.CreateShop();
            using (var server = ProgramHost.StartServer())
            {
                server.AddOrder(Fixtures.Order("ORD-3"));
                var api = new UploadLogisticsAPI(shop);

                // no packages: the call is not sent
                Assert.Equal(Lang.UploadPackageError, api.UploadLogistics("ORD-3", null, null));
                // a package without its tracking number: the server refuses it
                try
                {
                    // This package has a carrier but no TrackingNumber, so only the server's
                    // answer decides the outcome.
                    string refused = api.UploadLogistics("ORD-3", null, new[] { new EbayPackage { ShippingCarrierUsed = "China Post" } });
                    Assert.NotEqual(Lang.UploadPackageSuccess, refused);
                }
                catch (PlatformNotSupportedException)
                {
                    // the server's error text is turned into simplified Chinese (VB StrConv), which Mono lacks
                }
                // Whichever way the refused call ended, the order must still have no ShippedTime.
                Assert.Null(server.GetOrder("ORD-3").Element("ShippedTime"));
            }
        }
    }
}
