/*
 * Drives the Wish API classes against a server that WishServerFixture owns and shares across the
 * WishServer collection. The tests seed orders and read the server's state through the fixture in
 * the test process, while the API calls run inside _fixture.Run. So seeding happens before Run and
 * checks of the server's orders happen after it. The server is shared, so each test uses its own
 * order ids. The token test runs through ProgramHost with arguments naming a token the server does
 * not know.
 */
using System;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The Wish jobs through 127's API classes against the stand-in server
    /// </summary>
    [Collection("WishServer")]
    public class ApiTests
    {
        private readonly WishServerFixture _fixture;

        /// <summary>
        /// xUnit injects the one fixture instance shared by the WishServer collection.
        /// </summary>
        public ApiTests(WishServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Every seeded order belongs to the fixture's MerchantId; daysAgo sets how old the order
        /// is.
        /// </summary>
        private void AddOrder(string id, string state, int daysAgo)
        {
            _fixture.AddOrder(WishServerFixture.MerchantId, id, state, daysAgo);
        }

        /// <summary>
        /// The server's own JSON for an order, used after Run to see what the API changed.
        /// </summary>
        private JObject Online(string orderId)
        {
            return _fixture.Server.GetOrder(WishServerFixture.MerchantId, orderId);
        }

        [Fact]
        public void OrdersAreDownloadedByStateAndTime()
        {
            AddOrder("o-open", "CONFIRMED", 2);
            AddOrder("o-shipped", "SHIPPED", 2);
            // Of the three orders, only o-open matches: o-shipped has the wrong state and o-old is
            // outside the 7-day window passed below.
            AddOrder("o-old", "CONFIRMED", 60);
            _fixture.Run(DownloadOrders);
        }

        static void DownloadOrders()
        {
            var shop = WishServerFixture.NewShop();
            var api = new OrderAPI();

            // Creates a server-side download job for the last 7 days and APPROVED orders; its id
            // is used to fetch the result.
            string job = api.CreateDownloadOrder(shop, DateTime.UtcNow.AddDays(-7), DateTime.UtcNow, false, WishOrderOnlineState.APPROVED);
            OrderDownloadJobResult result = api.GetDownloadJob(shop, job);

            Assert.Equal(JobTaskStatus.success, result.TaskStatus);
            WishOrder order = Assert.Single(result.Orders);
            Assert.Equal("o-open", order.OrderID);
            // The server's CONFIRMED state comes back as the APPROVED online state.
            Assert.Equal(WishOrderOnlineState.APPROVED, order.OnlineState);
            Assert.Equal(37.5, order.OrderTotal);
            Assert.Equal("1 5550100", order.Receiver.PhoneNumber);
            Assert.Equal("Apt 2 Floor 3", order.Receiver.Street2);
        }

        [Fact]
        public void TrackingIsSubmittedForEveryOrderOfTheInvoice()
        {
            AddOrder("o-ship", "CONFIRMED", 1);
            _fixture.Run(SubmitTracking);
            // After Run the server order is SHIPPED, and its first TrackingInformation entry holds
            // the pushed number.
            Assert.Equal("SHIPPED", (string)Online("o-ship")["State"]);
            Assert.Equal("LX123456789CN", (string)Online("o-ship")["TrackingInformation"][0]["TrackingNumber"]);
        }

        static void SubmitTracking()
        {
            var shop = WishServerFixture.NewShop();
            WishOrder order = new OrderAPI().GetOneOrder("o-ship", shop);
            var invoice = new WishInvoice(order, shop) { TrackingNumber = "LX123456789CN", ShippingProvider = "WishPost", ShipNote = "note" };

            new UploadLogisticsAPI().UploadLogistics(invoice, shop);

            // After a successful push the invoice waits for confirmation, and each order in it
            // gets the provider and a shipping date.
            Assert.Equal(WishOrderLocalStatus.WaitingToConfirmAfterPush, invoice.LocalStatus);
            Assert.Equal("WishPost", invoice.OrderList[0].ShippingProvider);
            Assert.NotNull(invoice.OrderList[0].ShippingDate);
        }

        [Fact]
        public void TrackingRefusedByTheServerIsKeptAsTheInvoiceError()
        {
            // The server refuses tracking for a REFUNDED order, so its state stays as seeded.
            AddOrder("o-refunded", "REFUNDED", 1);
            _fixture.Run(SubmitRefusedTracking);
            Assert.Equal("REFUNDED", (string)Online("o-refunded")["State"]);
        }

        static void SubmitRefusedTracking()
        {
            var shop = WishServerFixture.NewShop();
            WishOrder order = new OrderAPI().GetOneOrder("o-refunded", shop);
            var invoice = new WishInvoice(order, shop) { TrackingNumber = "LX1", ShippingProvider = "WishPost" };
            // Captured before the upload to show that a refusal leaves the local status untouched.
            var status = invoice.LocalStatus;

            new UploadLogisticsAPI().UploadLogistics(invoice, shop);

            // The refusal arrives as the invoice's ShippingError text, not as an exception out of
            // UploadLogistics.
            Assert.Contains("can't be shipped", invoice.ShippingError);
            Assert.Equal(status, invoice.LocalStatus);
        }

        private static WishProduct NewProduct(WishShop shop, string name)
        {
            // A new WishProduct already has one variant with one inventory entry, which the lines
            // below fill in.
            var product = new WishProduct { Shop = shop, Name = name, Description = "A mug", Currency = "USD", MainImage = WishProductImage.Create("https://img.example/mug.jpg") };
            var variant = product.Variants[0];
            variant.SKU = "MUG-1";
            variant.Price = 9.9;
            variant.Inventories[0].Inventory = 5;
            return product;
        }

        [Fact]
        public void ProductIsCreatedThenUpdated()
        {
            _fixture.Run(CreateAndUpdateProduct);
        }

        static void CreateAndUpdateProduct()
        {
            var shop = WishServerFixture.NewShop();
            var product = NewProduct(shop, "Mug");
            var api = new ProductAPI();

            // On success, CreateProduct also writes the server's variant id back into the local
            // product, as checked below.
            Assert.True(api.CreateProduct(product, shop));
            WishProduct online = api.GetOneProduct(product, shop);
            Assert.Equal("Mug", online.Name);
            Assert.False(string.IsNullOrEmpty(product.Variants[0].VariantsID));
            Assert.Equal(online.Variants[0].VariantsID, product.Variants[0].VariantsID);
            Assert.Equal(9.9, online.Variants[0].Price);

            product.Name = "Big mug";
            Assert.True(api.UpdateProduct(product, shop));

            Assert.Equal("Big mug", api.GetOneProduct(product, shop).Name);
        }

        [Fact]
        public void ProductWithoutNameIsRefused()
        {
            _fixture.Run(CreateProductWithoutName);
        }

        static void CreateProductWithoutName()
        {
            var shop = WishServerFixture.NewShop();
            // A name of only a space counts as missing on the server, which answers "Name is
            // required".
            var product = NewProduct(shop, " ");

            var ex = Assert.ThrowsAny<Exception>(() => new ProductAPI().CreateProduct(product, shop));

            Assert.Contains("Name is required", ex.Message);
            // After the refusal no ProductID is set, and the indexer keyed by the property name
            // gives a non-empty string for Name.
            Assert.Null(product.ProductID);
            Assert.False(string.IsNullOrEmpty(product[nameof(WishProduct.Name)]));
        }

        [Fact]
        public void AnUnknownTokenIsRefused()
        {
            ProgramHost.Run(GetOrderWithUnknownToken, "token", "not-a-token");
        }

        static void GetOrderWithUnknownToken()
        {
            var ex = Assert.ThrowsAny<Exception>(() => new OrderAPI().GetOneOrder("o-any", WishServerFixture.NewShop()));

            // The refusal must surface as an exception whose message names the invalid token.
            Assert.Contains("invalid access token", ex.Message);
        }
    }
}
