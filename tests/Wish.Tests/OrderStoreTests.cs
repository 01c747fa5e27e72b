using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AppContext = JSON.GTA.AppContext;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// Orders downloaded from the stand-in into the shop's order store (044's WishOrder schema,
    /// 131's OrderDAL) through 128's OrderBLL, as the order screen's download runs it
    /// </summary>
    [Collection("WishServer")]
    public class OrderStoreTests
    {
        private const string Merchant = "merchant-store";
        private readonly WishServerFixture _fixture;

        public OrderStoreTests(WishServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void DownloadedOrdersLandInTheStoreAndReadBack()
        {
            _fixture.Server.AddMerchant(Merchant, "code-store");
            _fixture.AddOrder(Merchant, "s-open", "CONFIRMED", 3);
            ProgramHost.Run(DownloadIntoStore, "token", _fixture.Server.IssueToken(Merchant));
        }

        static void DownloadIntoStore()
        {
            string data = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data");
            if (Directory.Exists(data))
                Directory.Delete(data, true);
            WishServerFixture.SignIn();
            Maintainer.UserDBCreateOrUpgrade();
            new Maintainer().CreateOrUpgrade();
            var shop = new OnlineShop(72, ShopType.Wish, "72") { Nickname = "wish-store", Setting = new ShopSetting() };
            new Maintainer().CreateOrUpgrade(shop);
            // the account's Wish sub-shop as the program's server lists it
            var subShop = new OnlineShop(73, ShopType.Wish, Merchant) { Nickname = "wish-02", WishLocalId = 2, IsDisplay = true, Authrized = true, AccessToken = ProgramHost.Arg("token") };
            AppContext.SetAccount(new MemberInfo(1, "seller01", "pass-01", new List<ShopInfo>()) { Marks = new ReadOnlyCollection<MemberMark>(new MemberMark[0]) }, null, new[] { shop, subShop });
            var shops = ShopBLL.CreateInstance(shop);
            shops.EndInitialize(shops.BeginInitialize());
            var bll = OrderBLL.CreateInstance(shop);
            bll.EndInitialize(bll.BeginInitialize());
            var task = new GTATask("download", new Action(() => { }));

            bll.HighDownloadOrder(shops.EnableShop.ToArray(), null, null, new[] { WishOrderOnlineState.APPROVED }, false, task);

            WishInvoice invoice = bll.BeginInitialize().Single();
            WishOrder order = invoice.OrderList.Single();
            Assert.Equal("s-open", order.OrderID);
            Assert.Equal("SKU-s-open", order.SKU);
            Assert.Equal(WishOrderOnlineState.APPROVED, order.OnlineState);
            Assert.True(order.ReferencenNo > 0);
            Assert.Equal("Ann Lee", invoice.Receiver.ReceiverName);
            Assert.Equal(WishOrderLocalStatus.WaitingOrder, invoice.LocalStatus);
            Assert.Equal("wish-02", invoice.ShopName);
        }
    }
}
