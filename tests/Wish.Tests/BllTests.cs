/*
 * Runs two Wish jobs end to end through the business layer: publishing and then renaming a
 * product, and listing and replying to a customer ticket. Each test body is a static method that
 * the shared WishServer fixture runs. Any server data the body needs is registered on the
 * fixture's server before the run, as with the ticket. Store and product data are built inside the
 * body. Because both classes share the xUnit collection, their tests don't run in parallel with
 * other WishServer classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The Wish jobs through 128's BLL, the shop's local stores (044's maintainers) and the stand-in
    /// </summary>
    [Collection("WishServer")]
    public class BllTests
    {
        private readonly WishServerFixture _fixture;

        public BllTests(WishServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ProductIsPublishedUpdatedAndKeptInTheShopsStore()
        {
            // The body runs through the fixture's Run rather than directly on this test object.
            _fixture.Run(PublishAndUpdateProduct);
        }

        static void PublishAndUpdateProduct()
        {
            // The user database and this shop's store are created or upgraded first, because
            // ProductBLL.CreateInstances(shop) and the DAL read-back below work on them.
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(71, ShopType.Wish, "71") { Nickname = "wish" };
            new Maintainer().CreateOrUpgrade(shop);
            WishShop wishShop = WishServerFixture.NewShop();
            var product = new WishProduct { Shop = wishShop, Name = "Mug", Description = "A mug", Currency = "USD", MainImage = WishProductImage.Create("https://img.example/mug.jpg") };
            // Variants[0] is set without adding a variant, so a new WishProduct already holds one;
            // the read-back later expects that SKU to be its single variant.
            product.Variants[0].SKU = "MUG-2";
            product.Variants[0].Price = 9.9;
            var bll = ProductBLL.CreateInstances(shop);

            // UploadProduct must come before UpdateOnlineProduct: the read-back by
            // product.ProductID expects the upload to have filled in the ID on this same object.
            bll.UploadProduct(product, wishShop);
            product.Name = "Big mug";
            bll.UpdateOnlineProduct(product, wishShop);

            // Reads from the local store, not the BLL, to show the rename was kept there; Single
            // also fails if the product was stored twice under one ID.
            WishProduct saved = DALFactory.CreateProductDAL(shop).GetAllProduct(new[] { wishShop }).Single(p => p.ProductID == product.ProductID);
            Assert.Equal("Big mug", saved.Name);
            // After a successful online update the stored status is expected to be None rather
            // than Changed.
            Assert.Equal(WSProductLocalStatus.None, saved.ProductLocaStatus);
            Assert.Equal("MUG-2", saved.Variants.Single().SKU);
            // Fetches the product from the server through ProductAPI to show the rename reached
            // the marketplace, not only the store.
            Assert.Equal("Big mug", new JSON.GTA.Wish.API.ProductAPI().GetOneProduct(product, wishShop).Name);
        }

        [Fact]
        public void TicketIsListedAndRepliedTo()
        {
            DateTime opened = DateTime.UtcNow.AddDays(-1);
            // The ticket is put on the server for the fixture's merchant before Run, since the
            // body only lists and replies. Its keys are the ones the listing parses; for example,
            // items[0].Order.order_id becomes the ticket's OrderID "o-t1".
            _fixture.Server.AddTicket(WishServerFixture.MerchantId, JObject.FromObject(new Dictionary<string, object>
            {
                ["id"] = "t-1", ["subject"] = "Where is my order?", ["label"] = "Shipping", ["state"] = "Awaiting your response",
                ["open_date"] = opened, ["last_update_date"] = opened,
                ["UserInfo"] = new { name = "Ann Lee", id = "u-1" },
                ["items"] = new[] { new { Order = new { order_id = "o-t1", product_name = "Mug", color = "red", size = "M", quantity = 1, order_total = 12.5, product_image_url = "https://img.example/mug.jpg" } } },
                ["replies"] = new object[0]
            }));
            _fixture.Run(ReplyToTicket);
        }

        static void ReplyToTicket()
        {
            WishShop wishShop = WishServerFixture.NewShop();
            var bll = TicketBLL.CreateInstance(new OnlineShop(71, ShopType.Wish, "71"));

            // Asks for the first 20 tickets from offset 0 and picks "t-1" by ID, so other tickets
            // on the shared server don't disturb it.
            WishTicket ticket = bll.GetAllTicket(0, 20, wishShop).Single(t => t.ID == "t-1");
            Assert.Equal("o-t1", ticket.OrderID);
            Assert.True(bll.ReplyTicket(ticket.ID, "It ships today.", wishShop));

            // GetTicketRetrieve reloads the ticket's replies; exactly one, the message just
            // posted, is expected.
            WishTicket replied = bll.GetTicketRetrieve(ticket, wishShop);
            Assert.Equal("It ships today.", replied.WishTicketRetrieves.Single().Message);
        }
    }
}
