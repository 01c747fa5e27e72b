/*
 * Tests downloading, merging, splitting, scanning and tracking-number import for Wish orders kept
 * in the shop's local order store. Each test first adds a merchant and its orders on the fixture's
 * server. It then passes ProgramHost.Run a static body plus merchant and token arguments. Every
 * body starts with OpenOrderStore, which wipes the Data folder, signs in, builds the stores, sets
 * the account and initializes ShopBLL and then OrderBLL. Invoices are then downloaded or saved
 * into the store. Calling BeginInitialize again reads back what the store holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using AppContext = JSON.GTA.AppContext;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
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
        private readonly WishServerFixture _fixture;

        public OrderStoreTests(WishServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void DownloadedOrdersLandInTheStoreAndReadBack()
        {
            _fixture.Server.AddMerchant("merchant-store");
            _fixture.AddOrder("merchant-store", "s-open", "CONFIRMED", 3);
            ProgramHost.Run(DownloadIntoStore, "merchant", "merchant-store", "token", _fixture.Server.IssueToken("merchant-store"));
        }

        /// <summary>
        /// A signed-in account whose Wish sub-shop (as the program's server lists it) is the
        /// stand-in's merchant, its order store created, and the order page's BLLs initialized as
        /// the page does.
        /// </summary>
        static OrderBLL OpenOrderStore(out WishShop wishShop)
        {
            // Deleting the Data folder under the program's base directory starts each run with an
            // empty store, so the later Single() reads see only this test's invoices.
            string data = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data");
            if (Directory.Exists(data))
                Directory.Delete(data, true);
            // Sign-in and both Maintainer calls come before SetAccount and the BLLs, which need
            // the user database and the shop's store to exist.
            WishServerFixture.SignIn();
            Maintainer.UserDBCreateOrUpgrade();
            new Maintainer().CreateOrUpgrade();
            var shop = new OnlineShop(72, ShopType.Wish, "72") { Nickname = "wish-store", Setting = new ShopSetting() };
            new Maintainer().CreateOrUpgrade(shop);
            // The sub-shop carries the merchant and token passed to ProgramHost.Run; ShopBLL's
            // initialization is expected to turn it into the single enabled WishShop read below.
            var subShop = new OnlineShop(73, ShopType.Wish, ProgramHost.Arg("merchant")) { Nickname = "wish-02", WishLocalId = 2, IsDisplay = true, Authrized = true, AccessToken = ProgramHost.Arg("token") };
            // Both shops are given to the account; the download test expects invoices to carry the
            // sub-shop's nickname "wish-02".
            AppContext.SetAccount(new MemberInfo(1, "seller01", "pass-01", new List<ShopInfo>()) { Marks = new ReadOnlyCollection<MemberMark>(new MemberMark[0]) }, null, new[] { shop, subShop });
            var shops = ShopBLL.CreateInstance(shop);
            // BeginInitialize's result goes straight into EndInitialize. The bodies repeat this
            // pair after each direct store write so the BLL holds the new data.
            shops.EndInitialize(shops.BeginInitialize());
            wishShop = shops.EnableShop.Single();
            var bll = OrderBLL.CreateInstance(shop);
            bll.EndInitialize(bll.BeginInitialize());
            return bll;
        }

        static void DownloadIntoStore()
        {
            WishShop wishShop;
            var bll = OpenOrderStore(out wishShop);
            // The task's action does nothing; it only fills HighDownloadOrder's task argument.
            var task = new GTATask("download", new Action(() => { }));

            // Downloads for this one shop, asking for APPROVED orders. The server holds "s-open"
            // as CONFIRMED, yet the stored order is expected to read APPROVED.
            bll.HighDownloadOrder(new[] { wishShop }, null, null, new[] { WishOrderOnlineState.APPROVED }, false, task);

            WishInvoice invoice = bll.BeginInitialize().Single();
            WishOrder order = invoice.OrderList.Single();
            Assert.Equal("s-open", order.OrderID);
            Assert.Equal("SKU-s-open", order.SKU);
            Assert.Equal(WishOrderOnlineState.APPROVED, order.OnlineState);
            // Storing is expected to give the order a positive ReferencenNo.
            Assert.True(order.ReferencenNo > 0);
            Assert.Equal("Ann Lee", invoice.Receiver.ReceiverName);
            // A freshly downloaded invoice is expected to start as WaitingOrder.
            Assert.Equal(WishOrderLocalStatus.WaitingOrder, invoice.LocalStatus);
            Assert.Equal("wish-02", invoice.ShopName);
        }

        [Fact]
        public void InvoicesOfOneReceiverAreMergedAndSplitBackInTheStore()
        {
            _fixture.Server.AddMerchant("merchant-merge");
            _fixture.AddOrder("merchant-merge", "m-1", "CONFIRMED", 2);
            _fixture.AddOrder("merchant-merge", "m-2", "CONFIRMED", 1);
            ProgramHost.Run(MergeAndSplit, "merchant", "merchant-merge", "token", _fixture.Server.IssueToken("merchant-merge"));
        }

        static void MergeAndSplit()
        {
            WishShop wishShop;
            var bll = OpenOrderStore(out wishShop);
            var api = new JSON.GTA.Wish.API.OrderAPI();
            // Both invoices are saved straight through the order DAL rather than downloaded, and
            // the BLL is then re-initialized so it holds both.
            var dal = DALFactory.CreateOrderDAL(AppContext.AssociatedShops[0]);
            foreach (string id in new[] { "m-1", "m-2" })
                dal.SaveInvoice(new WishInvoice(api.GetOneOrder(id, wishShop), wishShop));
            bll.EndInitialize(bll.BeginInitialize());

            // Merging is expected to join the two invoices of the same receiver into one invoice
            // holding orders m-1 and m-2.
            bll.MergerInvoice(null, false);

            WishInvoice merged = bll.BeginInitialize().Single();
            // Sorting the IDs keeps the check independent of the order the merge lists them in.
            Assert.Equal(new[] { "m-1", "m-2" }, merged.OrderList.Select(o => o.OrderID).OrderBy(i => i));

            // The BLL is handed the merged invoice first, so SplitInvoice works on the store's
            // current state.
            bll.EndInitialize(new[] { merged });
            bll.SplitInvoice(new[] { merged });

            WishInvoice[] split = bll.BeginInitialize();
            Assert.Equal(2, split.Length);
            // Splitting gives back one invoice per order: two invoices with one order each.
            Assert.All(split, i => Assert.Single(i.OrderList));
        }

        [Fact]
        public void ScannedTrackingNumberFindsItsPackage()
        {
            _fixture.Server.AddMerchant("merchant-scan");
            _fixture.AddOrder("merchant-scan", "s-1", "CONFIRMED", 1);
            ProgramHost.Run(ScanPackage, "merchant", "merchant-scan", "token", _fixture.Server.IssueToken("merchant-scan"));
        }

        static void ScanPackage()
        {
            WishShop wishShop;
            var bll = OpenOrderStore(out wishShop);
            // The tracking number is set on the invoice before saving, and the scan must find the
            // invoice by it.
            var invoice = new WishInvoice(new JSON.GTA.Wish.API.OrderAPI().GetOneOrder("s-1", wishShop), wishShop) { TrackingNumber = "LX123456789CN" };
            DALFactory.CreateOrderDAL(AppContext.AssociatedShops[0]).SaveInvoice(invoice);
            bll.EndInitialize(bll.BeginInitialize());
            // CurrentShop is set before the DataInfo objects are created, and they search for the
            // package without further calls.
            AppContext.CurrentShop = AppContext.AssociatedShops[0];

            var found = new JSON.GTA.Wish.ViewModels.DataInfo("LX123456789CN", JSON.GTA.Wish.ViewModels.ScanningType.运单号);
            var missing = new JSON.GTA.Wish.ViewModels.DataInfo("LX000000000CN", JSON.GTA.Wish.ViewModels.ScanningType.运单号);
            // DataInfo fills Invoice or Message later rather than in its constructor. The loop
            // polls every 50 ms for up to 100 rounds, about 5 seconds, until the found entry has
            // an invoice and the missing one has a message.
            for (int i = 0; i < 100 && (found.Invoice == null || missing.Message == null); i++)
                System.Threading.Thread.Sleep(50);

            Assert.Equal(new[] { "s-1" }, found.Invoice.OrderList.Select(o => o.OrderID).ToArray());
            Assert.Null(found.Message);
            Assert.Null(missing.Invoice);
            // An unknown tracking number yields no invoice and the NotFoundPackage text.
            Assert.Equal(JSON.GTA.Lang.NotFoundPackage, missing.Message);
        }

        [Fact]
        public void ImportedTrackingNumbersReachTheStore()
        {
            _fixture.Server.AddMerchant("merchant-import");
            _fixture.AddOrder("merchant-import", "i-1", "CONFIRMED", 1);
            ProgramHost.Run(ImportTrackingNumbers, "merchant", "merchant-import", "token", _fixture.Server.IssueToken("merchant-import"));
        }

        /// <summary>
        /// A sheet row (package id, tracking number, shipping way, weight) read into a
        /// LogisticsInfo as ImprotPackageTrackingNumber reads it, then saved by the batch window's
        /// view model that the order page opens with the import's result.
        /// </summary>
        static void ImportTrackingNumbers()
        {
            WishShop wishShop;
            var bll = OpenOrderStore(out wishShop);
            var invoice = new WishInvoice(new JSON.GTA.Wish.API.OrderAPI().GetOneOrder("i-1", wishShop), wishShop);
            DALFactory.CreateOrderDAL(AppContext.AssociatedShops[0]).SaveInvoice(invoice);
            bll.EndInitialize(bll.BeginInitialize());
            AppContext.CurrentShop = AppContext.AssociatedShops[0];
            // the seller answers yes when the store's logistics differ from the marketplace's
            typeof(UserInterfaceFactory).GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Confirming());

            var row = new JSON.GTA.Wish.ViewModels.LogisticsInfo();
            // PackageId is taken from the saved invoice, and setting it is expected to link the
            // row to that invoice, as the NotNull check confirms.
            row.PackageId = invoice.PackageID;
            row.TrackingNumber = "RR987654321CN";
            row.ShippingType = "ChinaAirPost";
            row.GrossWeight = 0.25;
            Assert.NotNull(row.Invoice);
            // SaveLogistics finishes later and raises SaveFinish, so the test waits up to 10
            // seconds on the event before reading the store.
            var model = new JSON.GTA.Wish.ViewModels.BatchInputLogisticsViewModels(new[] { row });
            var saved = new System.Threading.ManualResetEvent(false);
            model.SaveFinish += (sender, e) => saved.Set();

            model.SaveLogistics();

            Assert.True(saved.WaitOne(10000));
            // A new OrderBLL reads the store afresh, so the checked values come from what was
            // saved rather than from the row object.
            WishInvoice stored = OrderBLL.CreateInstance(AppContext.AssociatedShops[0]).BeginInitialize().Single();
            Assert.Equal("RR987654321CN", stored.TrackingNumber);
            Assert.Equal("ChinaAirPost", stored.ShippingProvider);
            Assert.Equal(0.25, stored.Weight);
        }

        /// <summary>
        /// Answers every yes/no or confirm prompt with true and a button dialog with its default
        /// button. Plain and error messages throw, so an unexpected message fails the test instead
        /// of waiting for a user.
        /// </summary>
        class Confirming : MarshalByRefObject, JSON.GTA.IUserInterface.IMessage
        {
            public void ShowMessage(string message) { throw new InvalidOperationException(message); }
            public void ShowMessage(Exception ex) { throw ex; }
            public void ShowErrorMessage(string message) { throw new InvalidOperationException(message); }
            public void ShowMessage(string title, string message) { throw new InvalidOperationException(message); }
            public void ShowDialogMessage(string message) { }
            public void ShowDialogMessage(string title, string message) { }
            public bool Confirm(string title, string message) { return true; }
            public bool Confirm(string message) { return true; }
            public bool ConfirmYesNo(string title, string message) { return true; }
            public bool ConfirmYesNo(string message) { return true; }
            public bool? ConfirmYesNoCancel(string title, string message) { return true; }
            public bool? ConfirmYesNoCancel(string message) { return true; }
            public string ShowDialogWindow(string title, string message, string[] buttons, string defaultButton, string cancelButton) { return defaultButton; }
        }
    }
}
