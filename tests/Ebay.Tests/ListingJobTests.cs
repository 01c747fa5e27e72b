/*
 * Tests listing calls through ProductAPI against the local server. In one test a listing is read,
 * revised and checked on the server; in the other it is ended and then a revision is refused. Each
 * test runs inside ProgramHost.Run, creates a shop, loads the Fixtures listing into the server and
 * builds ProductAPI for that shop.
 */
using System;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.Entity;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The listing jobs through 054's ProductAPI and the SDK stand-in: a listing read, revised and ended.
    /// </summary>
    public class ListingJobTests
    {
        [Fact]
        public void AListingIsReadAndRevisedOnTheServer()
        {
            ProgramHost.Run(Revise);
        }

        static void Revise()
        {
            var shop = ProgramHost.CreateShop();
            using (var server = ProgramHost.StartServer())
            {
                server.AddListing(Fixtures.Listing());
                var api = new ProductAPI(shop);

                EbayItemBusinessProduct product = api.GetOneProduct("110000000500", 0);
                Assert.Equal("Blue ceramic mug", product.Title);
                Assert.Equal("MUG-BLUE", product.SKU);

                product.Title = "Blue ceramic mug, 350 ml";
                product.StartPrice = 13.5;
                // The revise call returns the product with UploadMessage set. The server's stored
                // listing is then read to confirm both changes.
                product = api.ReviseFixedPriceItem(product, 0);

                Assert.Equal(UploadMessageType.Success, product.UploadMessage);
                var listing = server.GetListing("110000000500");
                Assert.Equal("Blue ceramic mug, 350 ml", (string)listing.Element("Title"));
                // StartPrice is compared as element text, so 13.5 must be stored as "13.5".
                Assert.Equal("13.5", (string)listing.Element("StartPrice"));
            }
        }

        [Fact]
        public void AnEndedListingIsClosedAndCannotBeRevised()
        {
            ProgramHost.Run(End);
        }

        static void End()
        {
            var shop = ProgramHost.CreateShop();
            using (var server = ProgramHost.StartServer())
            {
                server.AddListing(Fixtures.Listing());
                var api = new ProductAPI(shop);
                // The product is read while the listing is still active, and that copy is sent in
                // the revision below.
                var product = api.GetOneProduct("110000000500", 0);

                api.EndFixedPriceItem(new EbayProductBasicInfo { ItemID = "110000000500" }, EbayEndingReason.NotAvailable, 0);

                // Ending the listing turns its stored ListingStatus from Active to Completed.
                Assert.Equal("Completed", (string)server.GetListing("110000000500").Element("SellingStatus").Element("ListingStatus"));
                try
                {
                    // Revising the ended listing must come back as Fail rather than succeed.
                    Assert.Equal(UploadMessageType.Fail, api.ReviseFixedPriceItem(product, 0).UploadMessage);
                }
                catch (PlatformNotSupportedException)
                {
                    // the server's error text is turned into simplified Chinese (VB StrConv), which Mono lacks
                }
            }
        }
    }
}
